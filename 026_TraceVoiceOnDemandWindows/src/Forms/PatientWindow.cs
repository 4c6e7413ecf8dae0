/*
 * Dialog that runs a patient search using the criteria a caller puts in SearchItem, and lets the
 * user pick one result. When the form loads, it sends the criteria and the current user's ID to
 * VoiceApi.Instance.PatientSearchAsync. Each returned patient becomes a PatientBindingItem row in
 * a read-only grid where only one full row can be selected. If nothing matches or the call throws,
 * a red message appears instead. Select or a cell double-click copies the chosen row into
 * SelectedPatient and closes with OK, while Close returns Cancel, so callers set SearchItem before
 * showing the form and read SelectedPatient afterwards.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Trace.VoiceOnDemand.Windows.AppCode;
using Trace.VoiceOnDemand.Windows.Models;
using LandaRen.TraceVoice.Lib.ServiceObjects;
using DataGridViewAutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode;
using DataGridViewCellMouseEventArgs = System.Windows.Forms.DataGridViewCellMouseEventArgs;
using DataGridViewTextBoxColumn = System.Windows.Forms.DataGridViewTextBoxColumn;
using DialogResult = System.Windows.Forms.DialogResult;
using EventArgs = System.EventArgs;

namespace Trace.VoiceOnDemand.Windows.Forms
{
    public partial class PatientWindow : System.Windows.Forms.Form
    {
        public PatientWindow()
        {
            InitializeComponent();
            SetupFontStyles();
            // Turning off auto-generation before OnLoad assigns the DataSource keeps the grid to
            // the designer columns, matched by DataPropertyName; the other item fields (visit IDs,
            // first and last name) stay hidden on the bound item.
            patientResultsGrid.AutoGenerateColumns = false;
        }

        /// <summary>
        /// Only readable inside the form; it must be set before the form loads, because OnLoad
        /// reads every criterion from it.
        /// </summary>
        public PatientSearchItem SearchItem { private get; set; }
        /// <summary>
        /// Set only by ReturnSelectedPatient; stays null when the dialog closes any other way.
        /// </summary>
        public PatientSearchItem SelectedPatient { get; private set; }

        protected override async void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Scrolls by whole rows using the system's wheel setting: with first visible row 10
            // and 3 lines per notch, wheeling up shows row 7 (clamped at 0), and wheeling down
            // shows row 13 only if there are more than 13 rows; otherwise it does not move.
            patientResultsGrid.MouseWheel += (sender, args) =>
            {
                var first = patientResultsGrid.FirstDisplayedScrollingRowIndex;
                var lines = SystemInformation.MouseWheelScrollLines;
                if (args.Delta > 0)
                {
                    patientResultsGrid.FirstDisplayedScrollingRowIndex = Math.Max(0, first - lines);
                }
                else if (args.Delta < 0)
                {
                    if (patientResultsGrid.Rows.Count > (first + lines))
                    {
                        patientResultsGrid.FirstDisplayedScrollingRowIndex = first + lines;
                    }
                }
            };

            // The wait cursor covers the search; every branch below restores it.
            Cursor = Cursors.WaitCursor;
            try
            {
            // The await resumes on the UI thread, so the grid and label can be updated directly
            // below; any exception from the call or the mapping lands in the catch.
            var patients =
                await
                    VoiceApi.Instance.PatientSearchAsync(SearchItem.LastName, SearchItem.FirstName,
                        SearchItem.AccountNumber, SearchItem.MedicalRecordNumber, SearchItem.DateOfBirth,
                        SearchItem.InsurancePolicyNumber, SearchItem.InsuranceProvider,
                        GlobalVar.Instance.CurrentTraceUser.UserID);

            if (patients.Length == 0)
            {
                Cursor = Cursors.Default;
                messages.Text = "No results match the text entered";
            }
            else
            {
                Cursor = Cursors.Default;
                // PatientName is shown as "Last, First", and the first column gets a single glyph
                // only for visits with an HL7 visit ID, drawn in the icon font that
                // SetupFontStyles puts on column 0.
                var patientList = new BindingList<PatientBindingItem>(patients.Select(patient => new PatientBindingItem
                {
                    IsHl7 = string.IsNullOrEmpty(patient.Hl7VisitId) ? string.Empty : "\uF058",
                    PatientName = patient.LastName + ", " + patient.FirstName,
                    DateOfBirth = patient.DateOfBirth,
                    AccountNumber = patient.AccountNumber,
                    MedicalRecordNumber = patient.MedicalRecordNumber,
                    AdmitDate = patient.AdmitDate,
                    InsuranceProvider = patient.InsuranceProvider,
                    InsurancePolicyNumber = patient.InsurancePolicyNumber,
                    VisitID = patient.VisitId,
                    HL7VisitID = patient.Hl7VisitId,
                    SiteId = patient.SiteId,
                    PatientType = patient.PatientType,
                    FirstName = patient.FirstName,
                    LastName = patient.LastName
                }).ToList());
                // Wrapping the BindingList in a BindingSource lets each grid row's DataBoundItem
                // be cast back to PatientBindingItem by the selection handlers.
                patientResultsGrid.DataSource = new BindingSource(patientList, null);

                patientResultsGrid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;
            }
            }
            catch (Exception)
            {
                Cursor = Cursors.Default;
                messages.Text = "The patient search could not be completed";
            }
        }

        private void SetupFontStyles()
        {
            FormHelper.SetFont(closeWindow, "opensans", 10);
            FormHelper.SetFont(selectPatient, "opensans_bold", 10);
            FormHelper.SetFont(messages, "opensans_bolditalic", 12);
            FormHelper.SetColors(closeWindow, LandaRen.TraceVoice.Lib.TraceColors.MedicalBlueDarkest, Color.White);
            FormHelper.SetColors(selectPatient, LandaRen.TraceVoice.Lib.TraceColors.MedicalBlueDarkest, Color.White);
            var style = new DataGridViewCellStyle
            {
                Font = GlobalVar.Instance.GetFont("fontawesome", 12),
                ForeColor = Color.DarkGreen,
            };
            // Column 0 is IsHl7, the first column in the designer's AddRange, so its cells use the
            // icon font in dark green.
            patientResultsGrid.Columns[0].DefaultCellStyle = style;
        }

        private void CloseWindow_Click(object sender, EventArgs e)
        {
            // Escape does the same through CancelButton.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void SelectPatient_Click(object sender, EventArgs e)
        {
            // With no selected row, nothing is copied; because the designer gives this button
            // DialogResult.OK, a modal dialog still closes with OK and SelectedPatient stays null.
            if (patientResultsGrid.SelectedRows.Count > 0)
            {
                var patient = (PatientBindingItem)patientResultsGrid.SelectedRows[0].DataBoundItem;
                ReturnSelectedPatient(patient);
            }
        }

        private void PatientResultsGrid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // Suppressing Return stops the grid from moving the selection down a row, so the
                // highlighted row stays the one Select would return.
                e.SuppressKeyPress = true;
            }
        }

        private void PatientResultsGrid_MouseEnter(object sender, EventArgs e)
        {
            // Gives the grid focus when the pointer enters it, so wheel input reaches the grid and
            // its scroll handler.
            patientResultsGrid.Focus();
        }

        void PatientResultsGrid_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Index -1 means the column header row or the row header area, and neither has a
            // patient behind it.
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                PatientBindingItem patient = (PatientBindingItem)patientResultsGrid.Rows[e.RowIndex].DataBoundItem;
                ReturnSelectedPatient(patient);
            }
        }

        void ReturnSelectedPatient(PatientBindingItem patient)
        {
            // Builds a new search item from the row rather than returning the binding item, so the
            // caller gets the visit and HL7 visit IDs along with the displayed fields.
            SelectedPatient = new PatientSearchItem
            {
                DateOfBirth = patient.DateOfBirth,
                AccountNumber = patient.AccountNumber,
                MedicalRecordNumber = patient.MedicalRecordNumber,
                AdmitDate = patient.AdmitDate,
                InsuranceProvider = patient.InsuranceProvider,
                InsurancePolicyNumber = patient.InsurancePolicyNumber,
                VisitId = patient.VisitID,
                Hl7VisitId = patient.HL7VisitID,
                SiteId = patient.SiteId,
                PatientType = patient.PatientType,
                FirstName = patient.FirstName,
                LastName = patient.LastName
            };
            DialogResult = DialogResult.OK;
            Close();
        }

    }
}
