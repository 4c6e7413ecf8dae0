using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using Trace.Common.CustomFields.Models;
using Trace.VoiceOnDemand.Windows.AppCode;
using Trace.VoiceOnDemand.Windows.Models;
using RenbeTra.SmartFieldPackEditor;
using LandaRen.Core.Utilities;
using LandaRen.TraceVoice.Lib;
using LandaRen.TraceVoice.Lib.ServiceObjects;
using DateTimePicker = RenbeTra.SmartFieldPackEditor.DateTimePack.DateTimePicker;

namespace Trace.VoiceOnDemand.Windows.Controllers
{
    /// <summary>
    /// Singleton controller that manages the Indexing container which will populate custom fields and standard fields for creating new recordings
    /// </summary>
    class IndexingController
    {
        /// <summary>
        /// Occurs when a patient is selected
        /// </summary>
        public event EventHandler SelectedPatient;

        /// <summary>
        /// Instance of the Indexing Controller
        /// </summary>
        public static IndexingController Instance { get; } = new IndexingController();

        /// <summary>
        /// Gets the current visit id
        /// </summary>
        public int VisitId { get; private set; }

        /// <summary>
        /// Gets the current visit indexing type - when a patient is selected this value will 
        /// reflect that state, otherwise it will be set to New if only the default user or programmatically created visit
        /// is being used
        /// </summary>
        public PatientIndexingType VisitIndexingType { get; private set; }

        /// <summary>
        /// Gets or sets the panel that will contain the Indexing content
        /// </summary>
        private TableLayoutPanel IndexingContainerPanel { get; set; }

        /// <summary>
        /// Gets or sets the standard field first name control
        /// </summary>
        private TextBox StandardFirstName { get; set; }

        /// <summary>
        /// Gets or sets the standard field last name control
        /// </summary>
        private TextBox StandardLastName { get; set; }

        /// <summary>
        /// Gets or sets te standard field account number control
        /// </summary>
        private TextBox StandardAccountNumber { get; set; }

        /// <summary>
        /// Gets or sets the standard field mrn control
        /// </summary>
        private TextBox StandardMrn { get; set; }

        /// <summary>
        /// Gets or sets the standard field insurance control
        /// </summary>
        private TextBox StandardInsuranceId { get; set; }

        /// <summary>
        /// Gets or sets the standard field date of birth control
        /// </summary>
        private DateTimePicker StandardDob { get; set; }

        /// <summary>
        /// Gets or sets the standard field admit date control
        /// </summary>
        private DateTimePicker StandardAdmitted { get; set; }

        /// <summary>
        /// Gets or sets the standard field payer combobox
        /// </summary>
        private ComboBox StandardPayers { get; set; }

        const string CUSTOM_NUMBER = "N";
        const string CUSTOM_TEXT = "T";
        const string CUSTOM_DROPDOWN_LIST = "S";
        const string CUSTOM_DATE = "D";
        const string CUSTOM_DATETIME = "A";
        const string CUSTOM_LARGE_LIST = "L";

        const int DEFAULT_WIDTH = 173;
        Dictionary<string, Control> _controlCache;

        Font _labelFont;
        Font _textBoxFont;
        Font _comboBoxFont;
        Font _datePickerFont;

        ~IndexingController()
        {
            // dispose of cached fonts
            _labelFont?.Dispose();
            _textBoxFont?.Dispose();
            _comboBoxFont?.Dispose();
            _datePickerFont?.Dispose();
        }

        /// <summary>
        /// Gets the comments from the Indexing container control
        /// </summary>
        /// <returns>string</returns>
        public string GetComments()
        {
            Control comments;
            if (_controlCache != null && _controlCache.TryGetValue("transactionComments", out comments))
                return ((TextBox)comments).Text;

            return ((TextBox)IndexingContainerPanel.Controls.Find("transactionComments", true)[0]).Text;
        }

        /// <summary>
        /// Gets a CustomFields object populated with the values from the Indexing container of controls
        /// </summary>
        /// <returns>CustomFields</returns>
        public CustomFields GetIndexedCustomFields()
        {
            // Round-trips the shared custom field definitions through JSON to get a deep copy, so
            // writing SavedValue and MissingRequiredFields never changes
            // GlobalVar.Instance.IndexingCustomFields.
            var customFields = JsonConvert.DeserializeObject<CustomFields>(JsonConvert.SerializeObject(GlobalVar.Instance.IndexingCustomFields));
            customFields.MissingRequiredFields = false;

            // Every field is checked whether or not it is required. Only required ones can set
            // MissingRequiredFields.
            foreach (var field in customFields.Fields)
            {
                var missingRequiredField = false;

                switch (field.FieldType)
                {
                    case CUSTOM_DROPDOWN_LIST:
                    case CUSTOM_LARGE_LIST:
                    case CUSTOM_TEXT:
                    case CUSTOM_NUMBER:
                        field.SavedValue = GetCustomFieldValue(IndexingContainerPanel, field.FieldType, field.FieldID);
                        if (field.Required)
                        {
                            missingRequiredField = string.IsNullOrEmpty(field.SavedValue);
                        }
                        break;
                    case CUSTOM_DATE:
                    case CUSTOM_DATETIME:
                        field.SavedValue = GetCustomFieldValue(IndexingContainerPanel, field.FieldType, field.FieldID);
                        if (field.Required)
                        {
                            // if marked required but missing value or date is equal to min
                            if (string.IsNullOrEmpty(field.SavedValue))
                            {
                                missingRequiredField = true;
                            }
                            else
                            {
                                // Parses with the current culture, which matches the
                                // Convert.ToString call in GetCustomFieldValue that produced the
                                // string.
                                var standardDate = DateTime.Parse(field.SavedValue);
                                // Counts any date before 1901-01-01 as not filled in. The pickers
                                // allow dates from 1900-01-01, so a date in 1900 shows as set but
                                // still fails the required check.
                                if (standardDate < new DateTime(1901, 1, 1))
                                    missingRequiredField = true;
                            }
                        }
                        break;
                }

                if (missingRequiredField)
                {
                    customFields.MissingRequiredFields = true;
                    // Stops at the first required field found empty. Fields after it keep whatever
                    // SavedValue the copied definitions carried and are not read from their
                    // controls, so callers should treat the result as a failed check rather than a
                    // full snapshot.
                    break;
                }
            }

            return customFields;
        }

        /// <summary>
        /// Gets the string value for a custom field
        /// </summary>
        /// <param name="container">TableLayout container</param>
        /// <param name="fieldType">Custom field type</param>
        /// <param name="fieldId">Custom field identifier</param>
        /// <returns>String value of the field</returns>
        string GetCustomFieldValue(TableLayoutPanel container, string fieldType, int fieldId)
        {
            // Control names are the type code followed by the field id. For example, a text field
            // with id 12 is named "T12". Building, reading, reset and reload all depend on this
            // name.
            var controlName = fieldType + fieldId;

            // Uses the cache filled by the builder methods. If the cache was cleared by Cleanup,
            // it falls back to a recursive search by name, which throws if the control is not
            // found.
            if (_controlCache != null && _controlCache.TryGetValue(controlName, out var cachedControl))
            {
                switch (fieldType)
                {
                    case CUSTOM_DATE:
                    case CUSTOM_DATETIME:
                        // A picker with no date gives a null Value, and Convert.ToString turns
                        // that into an empty string, so it counts as missing.
                        return Convert.ToString(((DateTimePicker)cachedControl).Value);
                    case CUSTOM_LARGE_LIST:
                        return ((ComboBox)cachedControl).Text;
                    case CUSTOM_DROPDOWN_LIST:
                        return Convert.ToString(((ComboBox)cachedControl).SelectedItem);
                    case CUSTOM_TEXT:
                    case CUSTOM_NUMBER:
                        return ((TextBox)cachedControl).Text;
                }
            }

            switch (fieldType)
            {
                case CUSTOM_DATE:
                case CUSTOM_DATETIME:
                    return Convert.ToString(((DateTimePicker)container.Controls.Find(controlName, true)[0]).Value);
                case CUSTOM_LARGE_LIST:
                    return ((ComboBox)container.Controls.Find(controlName, true)[0]).Text;
                case CUSTOM_DROPDOWN_LIST:
                    return Convert.ToString(((ComboBox)container.Controls.Find(controlName, true)[0]).SelectedItem);
                case CUSTOM_TEXT:
                case CUSTOM_NUMBER:
                    return ((TextBox)container.Controls.Find(controlName, true)[0]).Text;
                // An unknown type code gives an empty string, so GetIndexedCustomFields leaves
                // that field's value blank and never flags it.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gets a StandardFields object populated with the values from the Indexing container of controls
        /// </summary>
        /// <returns>StandardFields</returns>
        public StandardFields GetIndexedStandardFields()
        {
            // When standard fields are not in display mode, an empty StandardFields is returned
            // and the standard controls are never read. Those controls may not exist in that case.
            if (!GlobalVar.Instance.IndexingStandardFields.IsStandardFieldDisplayMode)
                return new StandardFields();

            var standardFields = new StandardFields
            {
                MissingRequiredFields = false,
                Fields = new List<StandardField>(8),
                Succeeded = false
            };
            // A deep copy, as for the custom fields, so that a saved recording keeps its values
            // when the table is read again for the next one.
            standardFields.Fields.AddRange(JsonConvert.DeserializeObject<List<StandardField>>(JsonConvert.SerializeObject(GlobalVar.Instance.IndexingStandardFields.Fields)));

            foreach (var field in standardFields.Fields)
            {
                // Reads every configured standard field into SavedValue before the required
                // checks. LookupPatients uses these values even when nothing is required.
                field.SavedValue = GetStandardFieldValue((StandardFieldEnum)field.FieldID);

                switch (field.FieldID)
                {
                    case (int)StandardFieldEnum.Account:
                    case (int)StandardFieldEnum.MRN:
                    case (int)StandardFieldEnum.LastName:
                    case (int)StandardFieldEnum.FirstName:
                    case (int)StandardFieldEnum.Payer:
                    case (int)StandardFieldEnum.Insurance:
                    case (int)StandardFieldEnum.AdmitDate:
                        // Once a missing required field is found, the flag stays true. Later
                        // fields still get their SavedValue filled.
                        if (!standardFields.MissingRequiredFields)
                            standardFields.MissingRequiredFields = field.Required && string.IsNullOrEmpty(field.SavedValue);
                        break;
                    // DOB has no guard like the one above. A required, filled DOB on or after 1901
                    // leaves the flag as it was, and an empty one sets it to true.
                    case (int)StandardFieldEnum.DateOfBirth:
                        if (field.Required)
                        {
                            if (string.IsNullOrEmpty(field.SavedValue))
                            {
                                standardFields.MissingRequiredFields = true;
                            }
                            else
                            {
                                // The parse accepts the current-culture form that
                                // GetStandardFieldValue returns, including for a future DOB.
                                var standardDate = DateTime.Parse(field.SavedValue);
                                if (standardDate < new DateTime(1901, 1, 1))
                                    standardFields.MissingRequiredFields = true;
                            }
                        }
                        break;
                }
            }

            return standardFields;
        }

        /// <summary>
        /// Gets the string value of a standard field
        /// </summary>
        /// <param name="fieldType">Standard field type</param>
        /// <returns>String value of the field</returns>
        string GetStandardFieldValue(StandardFieldEnum fieldType)
        {
            switch (fieldType)
            {
                case StandardFieldEnum.LastName:
                    return StandardLastName.Text;
                case StandardFieldEnum.FirstName:
                    return StandardFirstName.Text;
                case StandardFieldEnum.Account:
                    return StandardAccountNumber.Text;
                case StandardFieldEnum.MRN:
                    return StandardMrn.Text;
                case StandardFieldEnum.DateOfBirth:
                    // A DOB more than one day ahead of now is replaced by the current time in
                    // the current culture. For example, with now = 2 March, a picked 10 March is
                    // replaced, but a picked 2 March is kept.
                    return Convert.ToDateTime(StandardDob.Value) > DateTime.Now.AddDays(1)
                        ? Convert.ToString(DateTime.Now)
                        : Convert.ToString(StandardDob.Value);
                case StandardFieldEnum.Payer:
                    return Convert.ToString(StandardPayers.SelectedItem);
                case StandardFieldEnum.Insurance:
                    return StandardInsuranceId.Text;
                case StandardFieldEnum.AdmitDate:
                    // An empty admit date picker gives an empty string, so a required admit date
                    // fails only the null-or-empty check. It has no 1901 floor.
                    return Convert.ToString(StandardAdmitted.Value);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Manages the population of indexing controls for each standard and custom field that should 
        /// be displayed
        /// </summary>
        /// <param name="container">Container to hold the controls in a tabular layout</param>
        /// <returns>Task</returns>
        public async Task AddIndexing(TableLayoutPanel container)
        {
            // Layout is suspended while many rows are added and resumed once at the end, so the
            // table is not re-laid out for each control.
            container.SuspendLayout();
            IndexingContainerPanel = container;
            int row = 0;
            // A new cache is made for each build, so entries from a container built earlier are
            // never reused.
            _controlCache = new Dictionary<string, Control>();

            // The fonts are created once for the lifetime of the singleton and shared by every
            // control built afterwards. They are disposed only in the finalizer.
            if (_labelFont == null)
            {
                _labelFont = GlobalVar.Instance.GetFont("opensans", 8f);
                _textBoxFont = GlobalVar.Instance.GetFont("opensans", 10f);
                _comboBoxFont = GlobalVar.Instance.GetFont("opensans", 9f);
                _datePickerFont = GlobalVar.Instance.GetFont("opensans", 10f);
            }

            // Standard rows come first, then custom rows, then comments. Each builder returns the
            // next free row index.
            if (GlobalVar.Instance.IsStandardFieldDisplayed)
                row = await AddStandardControls(IndexingContainerPanel, row);

            // Row order follows the order of the custom field list. Each field takes exactly one
            // row, even when its type code is unknown.
            row = AddCustomControls(IndexingContainerPanel, row);
            AddComments(IndexingContainerPanel, row);
            container.ResumeLayout(true);
        }

        /// <summary>
        /// Resets the values from the Indexing container of controls
        /// </summary>
        /// <param name="container">Container to hold the controls in a tabular layout</param>
        public void ResetIndexing(TableLayoutPanel container)
        {
            container.SuspendLayout();
            VisitId = 0;
            // A reset marks the visit as Manual, while ClearSelectedPatient marks it as New.
            VisitIndexingType = PatientIndexingType.Manual;

            // Only top-level children of the container are visited. Controls nested inside other
            // controls are not reset.
            foreach (Control control in container.Controls)
            {
                switch (control)
                {
                    case TextBox textBox:
                        textBox.Text = string.Empty;
                        break;
                    case ComboBox comboBox:
                        comboBox.Text = string.Empty;
                        break;
                    case DateTimePicker datePicker:
                        datePicker.Text = string.Empty;
                        break;
                }

                // After a control is cleared, its custom field default, if one is set, is written
                // back through Text. A value the control rejects is ignored, so that control stays
                // cleared.
                foreach (var cf in GlobalVar.Instance.IndexingCustomFields.Fields)
                {
                    var cfControlName = $"{cf.FieldType}{cf.FieldID}";

                    if (control.Name == cfControlName && !string.IsNullOrEmpty(cf.DefaultValue))
                    {
                        try
                        {
                            control.Text = cf.DefaultValue;
                        }
                        catch
                        {
                            // ignore
                        }
                    }
                }
            }

            container.ResumeLayout();
        }

        /// <summary>
        /// Clears the cached references to the indexing controls
        /// </summary>
        public void Cleanup()
        {
            // After cleanup, all reads and reloads fall back to searching the container by name.
            _controlCache?.Clear();
            _controlCache = null;
        }

        ////////////////////////////////////////////////////////////////////
        /// Control Builder Methods
        ////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Creates the comments label and textbox controls, and adds them to the container
        /// </summary>
        /// <param name="container">Container to hold the controls in a tabular layout</param>
        /// <param name="row">Row number to add controls</param>
        void AddComments(TableLayoutPanel container, int row)
        {
            var label = new Label
            {
                Name = "transactionCommentsLabel",
                TextAlign = ContentAlignment.MiddleLeft,
                Text = "Comments",
                Font = _labelFont
            };
            container.Controls.Add(label, 0, row);

            var textBox = new TextBox
            {
                Name = "transactionComments",
                Width = DEFAULT_WIDTH,
                Height = 100,
                Multiline = true,
                Font = _textBoxFont
            };
            container.Controls.Add(textBox, 1, row);

            // The comments textbox is cached under its control name. GetComments and
            // ReloadSavedIndexing look it up by that same name.
            if (_controlCache != null)
                _controlCache["transactionComments"] = textBox;
        }

        /// <summary>
        /// Loops over each standard field and adds controls to be displayed in the Indexing container
        /// </summary>
        /// <param name="container">Container to hold the controls in a tabular layout</param>
        /// <param name="currentRow">Row index to start adding the standard fields to</param>
        /// <returns>Task</returns>
        async Task<int> AddStandardControls(TableLayoutPanel container, int currentRow)
        {
            var standardFieldList = GlobalVar.Instance.IndexingStandardFields.Fields;

            // Build lookup by field ID
            var fieldLookup = standardFieldList.ToDictionary(f => (StandardFieldEnum)f.FieldID);

            // The display order is fixed here and ignores the order of the configured list. Only
            // fields that are present get a row, and currentRow advances only for those.
            if (fieldLookup.TryGetValue(StandardFieldEnum.LastName, out var lastNameField))
                BuildStandardFieldTextBoxRow(container, currentRow++, lastNameField, addKeyHandler: true);

            if (fieldLookup.TryGetValue(StandardFieldEnum.FirstName, out var firstNameField))
                BuildStandardFieldTextBoxRow(container, currentRow++, firstNameField, addKeyHandler: true);

            if (fieldLookup.TryGetValue(StandardFieldEnum.DateOfBirth, out var dobField))
                BuildStandardFieldDateRow(container, currentRow++, dobField, addKeyHandler: true);

            if (fieldLookup.TryGetValue(StandardFieldEnum.Account, out var accountField))
                BuildStandardFieldTextBoxRow(container, currentRow++, accountField, addKeyHandler: true);

            if (fieldLookup.TryGetValue(StandardFieldEnum.MRN, out var mrnField))
                BuildStandardFieldTextBoxRow(container, currentRow++, mrnField, addKeyHandler: true);

            if (fieldLookup.TryGetValue(StandardFieldEnum.Insurance, out var insuranceField))
                BuildStandardFieldTextBoxRow(container, currentRow++, insuranceField);

            // This is the only awaited step. The payer list is fetched from the server while
            // layout is suspended.
            if (fieldLookup.TryGetValue(StandardFieldEnum.Payer, out var payerField))
                await BuildStandardFieldComboBoxRow(container, currentRow++, payerField);

            if (fieldLookup.TryGetValue(StandardFieldEnum.AdmitDate, out var admitField))
                BuildStandardFieldDateRow(container, currentRow++, admitField);

            return currentRow;
        }

        /// <summary>
        /// Loops over each of the custom fields and adds controls to be displayed in the Indexing container
        /// </summary>
        /// <param name="container">Container to hold the controls in a tabular layout</param>
        /// <param name="currentRow">Row index to start adding the custom fields to</param>
        /// <returns>Row index following custom fields</returns>
        int AddCustomControls(TableLayoutPanel container, int currentRow)
        {
            foreach (var field in GlobalVar.Instance.IndexingCustomFields.Fields)
            {
                switch (field.FieldType)
                {
                    case CUSTOM_DATETIME:
                        BuildCustomFieldDateRow(container, field, currentRow, true);
                        break;
                    case CUSTOM_DATE:
                        BuildCustomFieldDateRow(container, field, currentRow);
                        break;
                    case CUSTOM_TEXT:
                        BuildCustomFieldTextRow(container, field, currentRow);
                        break;
                    case CUSTOM_NUMBER:
                        BuildCustomFieldNumberRow(container, field, currentRow);
                        break;
                    case CUSTOM_DROPDOWN_LIST:
                        BuildCustomFieldDropdownRow(container, field, currentRow);
                        break;
                    case CUSTOM_LARGE_LIST:
                        BuildCustomFieldDropdownRow(container, field, currentRow, true);
                        break;
                }

                // The row advances even for an unknown type code, which leaves an empty row.
                currentRow++;
            }

            return currentRow;
        }

        /// <summary>
        /// Builds the standard field combobox for payer and adds it to the container
        /// </summary>
        /// <param name="container">Container to hold the controls in a tabular layout</param>
        /// <param name="row">Row number to add controls</param>
        /// <param name="field">StandardField the control is being built for</param>
        /// <returns>Task</returns>
        async Task BuildStandardFieldComboBoxRow(TableLayoutPanel container, int row, StandardField field)
        {
            container.Controls.Add(BuildStandardFieldLabel((StandardFieldEnum)field.FieldID), 0, row);

            var comboBox = new ComboBox
            {
                Name = ((StandardFieldEnum)field.FieldID).ToString(),
                DropDownStyle = ComboBoxStyle.DropDown,
                FlatStyle = FlatStyle.System,
                AutoCompleteMode = AutoCompleteMode.Suggest,
                AutoCompleteSource = AutoCompleteSource.ListItems,
                Font = _comboBoxFont,
                Width = DEFAULT_WIDTH
            };

            var values = await VoiceApi.Instance.GetInsuranceValuesAsync(GlobalVar.Instance.CurrentTraceUser.UserID);
            // A blank first entry lets the payer be left unselected, and ClearSelectedPatient
            // selects it again by setting string.Empty.
            var insuranceDataSource = new List<string>(values.Length + 1) { string.Empty };
            insuranceDataSource.AddRange(values);
            // DataSource binding selects the first entry, the blank one, when the list is set.
            comboBox.DataSource = insuranceDataSource;
            container.Controls.Add(comboBox, 1, row);

            if (field.Required)
                container.Controls.Add(BuildRequiredFieldLabel(field.FieldID, row), 2, row);

            // The payer combobox is not put in _controlCache. It is reached only through
            // StandardPayers.
            StandardPayers = comboBox;
        }

        /// <summary>
        /// Builds the standard field datetimepicker and adds it to the container
        /// </summary>
        /// <param name="container">Container to hold the controls in a tabular layout</param>
        /// <param name="row">Row number to add controls</param>
        /// <param name="field">StandardField the control is being built for</param>
        /// <param name="addKeyHandler">Indicates if the control requires a keyhandler</param>
        void BuildStandardFieldDateRow(TableLayoutPanel container, int row, StandardField field, bool addKeyHandler = false)
        {
            container.Controls.Add(BuildStandardFieldLabel((StandardFieldEnum)field.FieldID), 0, row);

            // Standard date pickers use the enum name as the control name, such as "DateOfBirth".
            // Custom pickers use the type code plus id.
            var dateControl = BuildDateTimePicker(((StandardFieldEnum)field.FieldID).ToString(), false, true);

            if (addKeyHandler)
            {
                dateControl.KeyDown += (sender, args) =>
                {
                    if (args.KeyCode == Keys.Return)
                    {
                        // Marking the key handled keeps the Enter key from reaching the picker
                        // after the lookup dialog is shown.
                        args.Handled = true;
                        LookupPatients();
                    }
                };
            }

            container.Controls.Add(dateControl, 1, row);

            if (field.Required)
                container.Controls.Add(BuildRequiredFieldLabel(field.FieldID, row), 2, row);

            // DOB and admit date are held in separate properties. SetStandardFieldData and
            // ClearSelectedPatient use these properties, so both must exist before those methods
            // are called.
            if (field.FieldID == (int)StandardFieldEnum.DateOfBirth)
                StandardDob = dateControl;

            if (field.FieldID == (int)StandardFieldEnum.AdmitDate)
                StandardAdmitted = dateControl;
        }

        /// <summary>
        /// Builds a standard field textbox control and adds it to the container
        /// </summary>
        /// <param name="container">Container to hold the controls in a tabular layout</param>
        /// <param name="row">Row number to add controls</param>
        /// <param name="field">StandardField the control is being built for</param>
        /// <param name="addKeyHandler">Indicates if the control requires a keyhandler</param>
        void BuildStandardFieldTextBoxRow(TableLayoutPanel container, int row, StandardField field, bool addKeyHandler = false)
        {
            container.Controls.Add(BuildStandardFieldLabel((StandardFieldEnum)field.FieldID), 0, row);

            var textBox = new TextBox
            {
                Name = ((StandardFieldEnum)field.FieldID).ToString(),
                Width = DEFAULT_WIDTH,
                Font = _textBoxFont
            };

            if (addKeyHandler)
            {
                textBox.KeyDown += (sender, args) =>
                {
                    if (args.KeyCode == Keys.Return)
                    {
                        args.Handled = true;
                        LookupPatients();
                    }
                };
            }

            container.Controls.Add(textBox, 1, row);

            if (field.Required)
                container.Controls.Add(BuildRequiredFieldLabel(field.FieldID, row), 2, row);

            // Only the five text fields get a backing property. Other standard ids produce a
            // textbox that nothing reads.
            switch ((StandardFieldEnum)field.FieldID)
            {
                case StandardFieldEnum.LastName:
                    StandardLastName = textBox;
                    break;
                case StandardFieldEnum.FirstName:
                    StandardFirstName = textBox;
                    break;
                case StandardFieldEnum.Account:
                    StandardAccountNumber = textBox;
                    break;
                case StandardFieldEnum.MRN:
                    StandardMrn = textBox;
                    break;
                case StandardFieldEnum.Insurance:
                    StandardInsuranceId = textBox;
                    break;
            }
        }

        /// <summary>
        /// Builds the standard field label
        /// </summary>
        /// <param name="fieldId">StandardFieldEnum id of the field</param>
        /// <returns>Label</returns>
        Label BuildStandardFieldLabel(StandardFieldEnum fieldId)
        {
            var labelName = string.Empty;
            switch (fieldId)
            {
                case StandardFieldEnum.LastName:
                    labelName = "Last Name";
                    break;
                case StandardFieldEnum.FirstName:
                    labelName = "First Name";
                    break;
                case StandardFieldEnum.Account:
                    labelName = "Account #";
                    break;
                case StandardFieldEnum.MRN:
                    labelName = "MRN";
                    break;
                case StandardFieldEnum.DateOfBirth:
                    labelName = "DOB";
                    break;
                case StandardFieldEnum.Payer:
                    labelName = "Payer";
                    break;
                case StandardFieldEnum.Insurance:
                    labelName = "Insurance ID";
                    break;
                case StandardFieldEnum.AdmitDate:
                    labelName = "Admit Date";
                    break;
            }

            // Labels are named by the numeric enum value, for example "standardlabel_3" for an id
            // of 3. This keeps them apart from the custom "customlabel_" names.
            return new Label
            {
                Name = $"standardlabel_{(int)fieldId}",
                TextAlign = ContentAlignment.MiddleLeft,
                Text = labelName,
                Font = _labelFont
            };
        }

        /// <summary>
        /// Builds the custom field label
        /// </summary>
        /// <param name="fieldId">Integer id of the field</param>
        /// <param name="label">Fieldname</param>
        /// <returns>Label</returns>
        Label BuildCustomFieldLabel(int fieldId, string label)
        {
            return new Label
            {
                Name = $"customlabel_{fieldId}",
                TextAlign = ContentAlignment.MiddleLeft,
                Text = label,
                Font = _labelFont
            };
        }

        /// <summary>
        /// Builds the custom field combobox and adds it to the container
        /// </summary>
        /// <param name="container">Container to hold the controls in a tabular layout</param>
        /// <param name="field">CustomField the control is being built for</param>
        /// <param name="row">Row number to add controls</param>
        /// <param name="setupLargeList">Indicates if this control is for a large list field type</param>
        void BuildCustomFieldDropdownRow(TableLayoutPanel container, CustomField field, int row, bool setupLargeList = false)
        {
            container.Controls.Add(BuildCustomFieldLabel(field.FieldID, field.FieldName), 0, row);

            var comboBox = new ComboBox
            {
                Name = $"{field.FieldType}{field.FieldID}",
                DropDownStyle = setupLargeList ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList,
                FlatStyle = FlatStyle.Flat,
                AutoCompleteMode = AutoCompleteMode.None,
                Font = _comboBoxFont,
                Width = DEFAULT_WIDTH
            };

            if (field.ComboItems?.Count > 0)
            {
                // Puts a blank entry at index 0 of the combobox items, so a blank choice is
                // available.
                comboBox.Items.Add(string.Empty);
                foreach (var item in field.ComboItems)
                {
                    comboBox.Items.Add(item);
                }

                // Large lists never get a default selected, because their items are replaced by
                // search results.
                if (!setupLargeList && !string.IsNullOrEmpty(field.DefaultValue))
                {
                    try
                    {
                        // IndexOf returns -1 when the default is not in the list, and setting
                        // SelectedIndex to -1 leaves nothing selected.
                        comboBox.SelectedIndex = comboBox.Items.IndexOf(field.DefaultValue);
                    }
                    catch
                    {
                        // ignore
                    }
                }
            }
            else
            {
                // A field with no items still gets one blank entry, so the combobox is never
                // empty.
                comboBox.Items.Add(string.Empty);
            }

            if (setupLargeList)
            {
                comboBox.TextUpdate += (sender, e) =>
                {
                    var box = (ComboBox)sender;
                    // Tag is used as a reentrancy flag. Clearing Items and adding results can
                    // raise TextUpdate again, and the guard skips those nested calls.
                    if (box.Tag != null && Convert.ToBoolean(box.Tag))
                        return;

                    string itemText;
                    try
                    {
                        itemText = box.Text;
                    }
                    catch
                    {
                        itemText = null;
                    }

                    // Empty text closes the dropdown and runs no search, so clearing the box never
                    // calls the server.
                    if (string.IsNullOrEmpty(itemText))
                    {
                        box.DroppedDown = false;
                        Cursor.Current = Cursors.Default;
                        return;
                    }

                    box.Tag = true;
                    box.Items.Clear();
                    // The search runs on the UI thread for every text change. The typed text is
                    // the search term, scoped to the current user and this field.
                    var searchResults = GlobalVar.Instance.ClientApiBridge.SearchCustomFieldLongList(
                        GlobalVar.Instance.CurrentTraceUser.UserID,
                        field.FieldID,
                        itemText);
                    // Items.Clear can change the selection, so the caret is moved back to the end
                    // to let typing continue.
                    box.Select(box.Text.Length, 0);
                    box.DroppedDown = true;
                    Cursor.Current = Cursors.Default;

                    // The flag is reset on both paths. If it were left true, every later keystroke
                    // would be ignored.
                    if (searchResults == null || !searchResults.Any())
                    {
                        box.Tag = false;
                        return;
                    }

                    // Only SelectValue from each result is shown, so that value is also what
                    // GetCustomFieldValue reads back.
                    box.Items.AddRange(searchResults.Select(value => value.SelectValue).ToArray());
                    box.Select(box.Text.Length, 0);
                    box.Tag = false;
                };
            }

            container.Controls.Add(comboBox, 1, row);

            if (field.Required)
                container.Controls.Add(BuildRequiredFieldLabel(field.FieldID, row), 2, row);

            if (_controlCache != null)
                _controlCache[comboBox.Name] = comboBox;
        }

        /// <summary>
        /// Builds the custom field date or datetime picker and adds it to the container
        /// </summary>
        /// <param name="container">Container to hold the controls in a tabular layout</param>
        /// <param name="field">CustomField the control is being built for</param>
        /// <param name="row">Row number to add controls</param>
        /// <param name="includeTime">Indicates that the controls should be for a datetime field type</param>
        void BuildCustomFieldDateRow(TableLayoutPanel container, CustomField field, int row, bool includeTime = false)
        {
            container.Controls.Add(BuildCustomFieldLabel(field.FieldID, field.FieldName), 0, row);

            // Custom pickers are named with the type code, so a date field and a datetime field
            // with the same id get different names ("D5" and "A5").
            var dateControl = BuildDateTimePicker($"{field.FieldType}{field.FieldID}", includeTime, true);
            container.Controls.Add(dateControl, 1, row);

            // A default is applied only to date-only fields. It is parsed with the current
            // culture, and a value the culture cannot parse throws during the build.
            if (!includeTime && !string.IsNullOrEmpty(field.DefaultValue))
                dateControl.Value = DateTime.Parse(field.DefaultValue);

            if (field.Required)
                container.Controls.Add(BuildRequiredFieldLabel(field.FieldID, row), 2, row);

            if (_controlCache != null)
                _controlCache[dateControl.Name] = dateControl;
        }

        /// <summary>
        /// Builds the custom field textbox and adds it to the container
        /// </summary>
        /// <param name="container">Container to hold the controls in a tabular layout</param>
        /// <param name="field">CustomField the control is being built for</param>
        /// <param name="row">Row number to add controls</param>
        void BuildCustomFieldTextRow(TableLayoutPanel container, CustomField field, int row)
        {
            container.Controls.Add(BuildCustomFieldLabel(field.FieldID, field.FieldName), 0, row);

            var textBox = new TextBox
            {
                Name = $"{field.FieldType}{field.FieldID}",
                Width = DEFAULT_WIDTH,
                Font = _textBoxFont
            };

            if (!string.IsNullOrEmpty(field.DefaultValue))
                textBox.Text = field.DefaultValue;

            container.Controls.Add(textBox, 1, row);

            if (field.Required)
                container.Controls.Add(BuildRequiredFieldLabel(field.FieldID, row), 2, row);

            if (_controlCache != null)
                _controlCache[textBox.Name] = textBox;
        }

        /// <summary>
        /// Builds the custom field number textbox and adds it to the container
        /// </summary>
        /// <param name="container">Container to hold the controls in a tabular layout</param>
        /// <param name="field">CustomField the control is being built for</param>
        /// <param name="row">Row number to add controls</param>
        void BuildCustomFieldNumberRow(TableLayoutPanel container, CustomField field, int row)
        {
            container.Controls.Add(BuildCustomFieldLabel(field.FieldID, field.FieldName), 0, row);

            var numberTextBox = new TextBox
            {
                Name = $"{field.FieldType}{field.FieldID}",
                Width = DEFAULT_WIDTH,
                Font = _textBoxFont
            };

            if (!string.IsNullOrEmpty(field.DefaultValue))
                numberTextBox.Text = field.DefaultValue;

            numberTextBox.KeyPress += (sender, e) =>
            {
                // Blocks letters, symbols, whitespace and punctuation as they are typed. Digits
                // and control characters such as Backspace still get through. This also blocks '-'
                // and '.', so only whole non-negative numbers can be typed.
                if (char.IsLetter(e.KeyChar) || char.IsSymbol(e.KeyChar) || char.IsWhiteSpace(e.KeyChar) || char.IsPunctuation(e.KeyChar))
                    e.Handled = true;
            };

            numberTextBox.KeyDown += (sender, e) =>
            {
                switch (e.KeyCode)
                {
                    // Navigation keys and Delete are always allowed through before the key code
                    // checks below.
                    case Keys.PageUp:
                    case Keys.PageDown:
                    case Keys.Left:
                    case Keys.Right:
                    case Keys.Up:
                    case Keys.Down:
                    case Keys.Delete:
                        e.SuppressKeyPress = false;
                        return;
                }

                // This casts a virtual key code to a char. For example, Keys.A is 65, which
                // becomes 'A' and counts as a letter. Keys such as the number pad keys fall
                // outside the letter range and get through.
                var pressedKey = (char)e.KeyCode;
                // With Ctrl, Alt or Shift held, the key is not suppressed here, so Ctrl+V can
                // reach the paste check below.
                var isSpecialKey = e.Control || e.Alt || e.Shift;
                var isCharIn = char.IsLetter(pressedKey) || char.IsSymbol(pressedKey) ||
                               char.IsWhiteSpace(pressedKey) || char.IsPunctuation(pressedKey);

                if (!isSpecialKey && isCharIn)
                {
                    e.SuppressKeyPress = true;
                }

                // A paste keeps only the digits from the clipboard. For example, "12-34" becomes
                // "1234", replaces the selection and leaves the caret after the inserted text. A
                // clipboard that is all digits is pasted normally.
                if (e.Control && e.KeyCode == Keys.V)
                {
                    var clipboard = Clipboard.GetText();
                    var allowed = "";
                    for (var i = 0; i < clipboard.Length; i++)
                    {
                        if (Char.IsDigit(clipboard[i]))
                            allowed += clipboard[i];
                    }

                    if (allowed != clipboard)
                    {
                        e.SuppressKeyPress = true;

                        // paste the allowed text in
                        var textBox = (TextBox)sender;
                        // The caret position is saved before Text is set, because setting Text
                        // resets SelectionStart.
                        var preSelected = textBox.SelectionStart;
                        var current = textBox.Text;
                        current = current.Remove(textBox.SelectionStart, textBox.SelectionLength);
                        current = current.Insert(textBox.SelectionStart, allowed);
                        textBox.Text = current;
                        textBox.SelectionStart = preSelected + allowed.Length;
                    }
                    else
                    {
                        e.SuppressKeyPress = false;
                    }
                }
            };

            container.Controls.Add(numberTextBox, 1, row);

            if (field.Required)
                container.Controls.Add(BuildRequiredFieldLabel(field.FieldID, row), 2, row);

            if (_controlCache != null)
                _controlCache[numberTextBox.Name] = numberTextBox;
        }

        /// <summary>
        /// Builds the required field custom control label
        /// </summary>
        /// <param name="fieldId">Id of the field</param>
        /// <param name="row">Row index the control will be placed in</param>
        /// <returns>Label</returns>
        Label BuildRequiredFieldLabel(int fieldId, int row)
        {
            // The name includes both the field id and the row, because a standard field and a
            // custom field can share an id.
            return new Label
            {
                Name = $"required_{fieldId}_{row}",
                Text = "*",
                ForeColor = Color.Red,
                Font = _comboBoxFont,
                TextAlign = ContentAlignment.MiddleLeft
            };
        }

        /// <summary>
        /// Builds the standard or custom datetimepicker
        /// </summary>
        /// <param name="controlName">Name of the control</param>
        /// <param name="includeTime">Indicates if the control requires time</param>
        /// <param name="isEnabled">Indicates if the control should be enabled</param>
        /// <returns>DateTimePicker</returns>
        DateTimePicker BuildDateTimePicker(string controlName, bool includeTime, bool isEnabled)
        {
            var dateControl = new DateTimePicker
            {
                Name = controlName,
                Value = null,
                NullString = "__/__/____",
                AcceptsDeleteKey = true,
                AcceptsBackSpaceKey = true,
                HighlightPackWhenDroppedDown = true,
                JumpToNextFieldOnEdition = true,
                Format = DateTimePickerFormat.Short,
                MaxDate = new DateTime(9998,12,31),
                MinDate = new DateTime(1900,01,01),
                Enabled = isEnabled,
                Height = 26,
                Font = _datePickerFont
            };

            if (!includeTime)
                return dateControl;

            dateControl.Format = DateTimePickerFormat.Custom;
            // "g" is the general short date and short time pattern of the current culture.
            dateControl.CustomFormat = "g";

            return dateControl;
        }

        ////////////////////////////////////////////////////////////////////
        /// End Control Builder Methods
        ////////////////////////////////////////////////////////////////////

        /////////////////////////////////////////////////////////////
        ///  Lookup and load patient methods

        /// <summary>
        /// Gathers the standard field data, packages it and displays the patient search window
        /// </summary>
        public void LookupPatients()
        {
            // Search fields come from the same reader used for saving, so a DOB more than a day in
            // the future is searched as today.
            var dynamicFields = GetIndexedStandardFields();
            // The indexer below throws if any of the eight standard fields is not configured. This
            // lookup also expects the display mode branch of GetIndexedStandardFields.
            var fieldLookup = dynamicFields.Fields.ToDictionary(f => (StandardFieldEnum)f.FieldID);

            var searchItem = new PatientSearchItem
            {
                LastName = fieldLookup[StandardFieldEnum.LastName].SavedValue,
                FirstName = fieldLookup[StandardFieldEnum.FirstName].SavedValue,
                DateOfBirth = fieldLookup[StandardFieldEnum.DateOfBirth].SavedValue,
                AccountNumber = fieldLookup[StandardFieldEnum.Account].SavedValue,
                MedicalRecordNumber = fieldLookup[StandardFieldEnum.MRN].SavedValue,
                AdmitDate = fieldLookup[StandardFieldEnum.AdmitDate].SavedValue,
                InsurancePolicyNumber = fieldLookup[StandardFieldEnum.Insurance].SavedValue,
                InsuranceProvider = fieldLookup[StandardFieldEnum.Payer].SavedValue
            };

            var performLookup = false;
            // With minimum fields enforced, a search needs last name, first name and DOB together,
            // or an account number other than "unassigned" in any case, or an MRN.
            if (GlobalVar.Instance.IsPatientSearchEnforceMinimumFields)
            {
                // Check enforced fields
                if (!string.IsNullOrEmpty(searchItem.LastName) &&
                    !string.IsNullOrEmpty(searchItem.FirstName) &&
                    !string.IsNullOrEmpty(searchItem.DateOfBirth))
                {
                    performLookup = true;
                }
                else if (!string.IsNullOrEmpty(searchItem.AccountNumber) &&
                         string.Compare(searchItem.AccountNumber, "unassigned",
                             StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    performLookup = true;
                }
                else if (!string.IsNullOrEmpty(searchItem.MedicalRecordNumber))
                {
                    performLookup = true;
                }
            }
            else
            {
                // Without enforcement, any one of name, DOB, account or MRN is enough. Payer,
                // insurance and admit date alone do not start a search.
                performLookup = true;

                // check for at least one field
                if (string.IsNullOrEmpty(searchItem.LastName) &&
                    string.IsNullOrEmpty(searchItem.FirstName) &&
                    string.IsNullOrEmpty(searchItem.DateOfBirth) &&
                    string.IsNullOrEmpty(searchItem.AccountNumber) &&
                    string.IsNullOrEmpty(searchItem.MedicalRecordNumber))
                {
                    performLookup = false;
                }
            }

            if (performLookup)
            {
                var window = new Forms.PatientWindow
                {
                    SearchItem = searchItem
                };
                if (window.ShowDialog() == DialogResult.OK)
                {
                    // The server VisitId wins when present. Otherwise the HL7 visit id is used,
                    // and the type records which source was used.
                    VisitId = string.IsNullOrEmpty(window.SelectedPatient.VisitId)
                        ? Change.ToInt(window.SelectedPatient.Hl7VisitId)
                        : Change.ToInt(window.SelectedPatient.VisitId);
                    VisitIndexingType = string.IsNullOrEmpty(window.SelectedPatient.VisitId)
                        ? PatientIndexingType.PatientSystem
                        : PatientIndexingType.ServerTransfer;

                    // A picked patient locks the standard fields until ClearSelectedPatient or a
                    // reload enables them again.
                    SetStandardFieldData(window.SelectedPatient, false);
                    // The event is raised only after the fields are filled, so handlers see the
                    // selected patient's values.
                    OnSelectedPatient();
                }
            }
        }

        /// <summary>
        /// Set standard field data based on a patient search item
        /// </summary>
        /// <param name="patient">PatientSearchItem</param>
        /// <param name="enableField">Indicates if the standard field controls should be enabled</param>
        void SetStandardFieldData(PatientSearchItem patient, bool enableField)
        {
            StandardLastName.Text = patient.LastName;
            StandardLastName.Enabled = enableField;

            StandardFirstName.Text = patient.FirstName;
            StandardFirstName.Enabled = enableField;

            StandardAccountNumber.Text = patient.AccountNumber;
            StandardAccountNumber.Enabled = enableField;

            StandardMrn.Text = patient.MedicalRecordNumber;
            StandardMrn.Enabled = enableField;

            StandardInsuranceId.Text = patient.InsurancePolicyNumber;
            StandardInsuranceId.Enabled = enableField;

            // Dates are parsed with the current culture. An empty string clears the picker instead
            // of throwing.
            StandardDob.Value = !string.IsNullOrEmpty(patient.DateOfBirth)
                ? (DateTime?)DateTime.Parse(patient.DateOfBirth)
                : null;
            StandardDob.Enabled = enableField;

            StandardAdmitted.Value = !string.IsNullOrEmpty(patient.AdmitDate)
                ? (DateTime?)DateTime.Parse(patient.AdmitDate)
                : null;
            StandardAdmitted.Enabled = enableField;

            // A payer that is not in the list leaves the current selection unchanged.
            StandardPayers.SelectedItem = patient.InsuranceProvider;
            StandardPayers.Enabled = enableField;
        }

        /// <summary>
        /// Resets the selected patient
        /// </summary>
        public void ClearSelectedPatient()
        {
            VisitId = 0;
            // Clearing marks the visit as New, unlike ResetIndexing, which uses Manual.
            VisitIndexingType = PatientIndexingType.New;

            StandardLastName.Text = string.Empty;
            StandardLastName.Enabled = true;

            StandardFirstName.Text = string.Empty;
            StandardFirstName.Enabled = true;

            StandardAccountNumber.Text = string.Empty;
            StandardAccountNumber.Enabled = true;

            StandardMrn.Text = string.Empty;
            StandardMrn.Enabled = true;

            StandardInsuranceId.Text = string.Empty;
            StandardInsuranceId.Enabled = true;

            StandardDob.Value = null;
            StandardDob.Enabled = true;

            StandardAdmitted.Value = null;
            StandardAdmitted.Enabled = true;

            StandardPayers.SelectedItem = string.Empty;
            StandardPayers.Enabled = true;
        }

        /// <summary>
        /// Passes an MRN value to a patient lookup
        /// </summary>
        /// <param name="mrn">MRN value</param>
        public void LookupPatients(string mrn)
        {
            // The search sends only the MRN and skips the minimum field rules that
            // LookupPatients() applies.
            var searchItem = new PatientSearchItem
            {
                MedicalRecordNumber = mrn
            };

            var window = new Forms.PatientWindow
            {
                SearchItem = searchItem
            };
            if (window.ShowDialog() == DialogResult.OK)
            {
                VisitId = string.IsNullOrEmpty(window.SelectedPatient.VisitId)
                    ? Change.ToInt(window.SelectedPatient.Hl7VisitId)
                    : Change.ToInt(window.SelectedPatient.VisitId);
                VisitIndexingType = string.IsNullOrEmpty(window.SelectedPatient.VisitId)
                    ? PatientIndexingType.PatientSystem
                    : PatientIndexingType.ServerTransfer;

                SetStandardFieldData(window.SelectedPatient, false);
                OnSelectedPatient();
            }
        }

        /// <summary>
        /// Gathers the account number and MRN and performs the quickindex lookup
        /// </summary>
        /// <param name="accountNumber">Account number value</param>
        /// <param name="mrn">MRN value</param>
        /// <returns>True when a patient visit was found</returns>
        public async Task<bool> LookupPatient(string accountNumber, string mrn)
        {
            var result = await VoiceApi.Instance.QuickIndexSearchAsync(accountNumber, mrn, GlobalVar.Instance.CurrentTraceUser.UserID);

            // An empty HL7 visit id means no match, and the form is left unchanged. This is the
            // only path that never raises SelectedPatient.
            if (!string.IsNullOrEmpty(result.Hl7VisitId))
            {
                // A quick index match is always treated as a patient system visit, so the fields
                // are filled but locked.
                VisitId = Change.ToInt(result.Hl7VisitId);
                VisitIndexingType = PatientIndexingType.PatientSystem;

                SetStandardFieldData(result, false);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Raises selected patient event
        /// </summary>
        private void OnSelectedPatient()
        {
            SelectedPatient?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gathers standard and custom fields with values from a saved recording and populates the Indexing controls
        /// </summary>
        /// <param name="container">Container that should hold the controls for visual display</param>
        /// <param name="savedRecording">SavedRecording to display the values for</param>
        public void ReloadSavedIndexing(TableLayoutPanel container, SavedRecording savedRecording)
        {
            // Clearing first enables the standard fields and sets a New state. The values and
            // state below then replace it.
            ClearSelectedPatient();

            var dynamicFields = savedRecording.RecordingData.StandardFieldsList.Fields;
            // The saved standard fields must contain all eight ids, or the indexer throws.
            var fieldLookup = dynamicFields.ToDictionary(f => (StandardFieldEnum)f.FieldID);

            var patient = new PatientSearchItem
            {
                FirstName = fieldLookup[StandardFieldEnum.FirstName].SavedValue,
                LastName = fieldLookup[StandardFieldEnum.LastName].SavedValue,
                AccountNumber = fieldLookup[StandardFieldEnum.Account].SavedValue,
                MedicalRecordNumber = fieldLookup[StandardFieldEnum.MRN].SavedValue,
                InsurancePolicyNumber = fieldLookup[StandardFieldEnum.Insurance].SavedValue,
                InsuranceProvider = fieldLookup[StandardFieldEnum.Payer].SavedValue,
                DateOfBirth = fieldLookup[StandardFieldEnum.DateOfBirth].SavedValue,
                AdmitDate = fieldLookup[StandardFieldEnum.AdmitDate].SavedValue
            };

            // Fields stay editable only when the recording has no HL7 visit id. A visit from the
            // patient system is reloaded locked.
            SetStandardFieldData(patient, string.IsNullOrEmpty(savedRecording.RecordingData.HL7VisitID));

            // Without an HL7 id, the reload is treated as a server transfer with the saved
            // VisitID. With one, it is treated as a patient system visit with the HL7 id.
            VisitIndexingType = string.IsNullOrEmpty(savedRecording.RecordingData.HL7VisitID)
                ? PatientIndexingType.ServerTransfer
                : PatientIndexingType.PatientSystem;
            VisitId = string.IsNullOrEmpty(savedRecording.RecordingData.HL7VisitID)
                ? Change.ToInt(savedRecording.RecordingData.VisitID)
                : Change.ToInt(savedRecording.RecordingData.HL7VisitID);

            foreach (var customField in savedRecording.RecordingData.CustomFieldsList.Fields)
            {
                var controlName = customField.FieldType + customField.FieldID;
                switch (customField.FieldType)
                {
                    case CUSTOM_DATETIME:
                    case CUSTOM_DATE:
                        // An empty saved value gives null, which clears the picker. Otherwise the
                        // value is parsed with the current culture.
                        DateTime? cfDate = !string.IsNullOrEmpty(customField.SavedValue)
                            ? DateTime.Parse(customField.SavedValue)
                            : default(DateTime?);
                        if (_controlCache != null && _controlCache.TryGetValue(controlName, out var cachedDateControl))
                        {
                            ((DateTimePicker)cachedDateControl).Value = cfDate;
                        }
                        else
                        {
                            // Throws if the saved recording names a custom field the current form
                            // does not show.
                            var dateControl = (DateTimePicker)container.Controls.Find(controlName, true)[0];
                            dateControl.Value = cfDate;
                        }

                        break;
                    case CUSTOM_LARGE_LIST:
                    case CUSTOM_DROPDOWN_LIST:
                        if (_controlCache != null && _controlCache.TryGetValue(controlName, out var cachedComboControl))
                        {
                            ((ComboBox)cachedComboControl).Text = customField.SavedValue;
                        }
                        else
                        {
                            var comboBox = (ComboBox)container.Controls.Find(controlName, true)[0];
                            comboBox.Text = customField.SavedValue;
                        }

                        break;
                    case CUSTOM_TEXT:
                    case CUSTOM_NUMBER:
                        if (_controlCache != null && _controlCache.TryGetValue(controlName, out var cachedTextControl))
                        {
                            ((TextBox)cachedTextControl).Text = customField.SavedValue;
                        }
                        else
                        {
                            var textBox = (TextBox)container.Controls.Find(controlName, true)[0];
                            textBox.Text = customField.SavedValue;
                        }

                        break;
                }
            }

            // The comments box is always built last by AddIndexing, so it is expected to exist in
            // the cache or in the container.
            if (_controlCache != null && _controlCache.TryGetValue("transactionComments", out var cachedComments))
            {
                ((TextBox)cachedComments).Text = savedRecording.RecordingData.Comment;
            }
            else
            {
                var comments = (TextBox)IndexingContainerPanel.Controls.Find("transactionComments", true)[0];
                comments.Text = savedRecording.RecordingData.Comment;
            }
        }
    }
}
