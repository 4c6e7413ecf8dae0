/*
 * A WinForms date and time editor built from field packs: one DateTimeFieldPack holds the date,
 * and an optional checkbox pack can be inserted in front of it. Writes to Value, Text, MinDate and
 * MaxDate are normalized, range-checked and passed to that date pack, whose ValueChanged,
 * DataBindingsUpdated and CustomFormatChanged events come back through this class to refresh the
 * text, layout and public events. Checked and CheckBoxMode tie the checkbox to the value: in
 * Nullify mode, unchecking sets Value to null and checking restores the pack's PreviousValue. The
 * m_InSetValue guard and the temporary unhooking of CheckedChanged keep these two-way links from
 * looping. Calendar colors, font and labels are only stored here and are copied into the drop-down
 * MonthCalendar by InitDropDownContent.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing.Design;
using Cryptography;

#pragma warning disable 1591

namespace RenbeTra.SmartFieldPackEditor.DateTimePack
{
    [LicenseProvider(typeof(IpAddressEditorLicenseProvider))]
    public class DateTimePicker : FieldPackEditor
    {
        /// <summary>
        /// Field initializers run before this body, so CustomFormat is already "D" when the date
        /// pack is built, which matches the Long default of Format.
        /// </summary>
        public DateTimePicker()
        {
            fieldPack = new DateTimeFieldPack(CustomFormat);
            // Handlers are attached before MinDate, MaxDate and the initial value are set, so any
            // events those assignments raise already reach this control.
            AddFieldPack(fieldPack);
            fieldPack.FieldSeparatorWidth = 0;
            fieldPack.ValueChanged += fieldPack_ValueChanged;
            fieldPack.DataBindingsUpdated += fieldPack_DataBindingsUpdated;
            fieldPack.CustomFormatChanged += fieldPack_CustomFormatChanged;

            // MinDate is set before MaxDate, and each setter checks the new bound against the
            // other one, so this order decides which of the two checks can fail.
            MinDate = System.Windows.Forms.DateTimePicker.MinimumDateTime;
            MaxDate = System.Windows.Forms.DateTimePicker.MaximumDateTime;
            fieldPack.Value = DateTime.Now;
            
            // The MinDate and MaxDate setters may clamp the value through the Value setter, which
            // sets this flag; resetting it here makes the starting state count as unchanged for
            // ShouldSerializeValueInternal.
            m_InChangingValue = false;
            ShowDropDown = true;
        }

        /// <summary>
        /// A null calendarFont means the calendar follows the control's own Font; the getter
        /// returns Font in that case, and ShouldSerializeCalendarFont writes the property only when
        /// a font has been set.
        /// </summary>
        [AmbientValue(null), Category("Appearance"), Description("Font used by the dropdown calendar.")]
        [Localizable(true)]
        public Font CalendarFont
        {
            get
            {
                if (calendarFont == null)
                    return Font;
                return calendarFont;
            }
            set
            {
                // Stores only when null changes to non-null or the reverse, or when two non-null
                // fonts differ by Equals; assigning the same font again does nothing.
                if ((value == null && calendarFont != null) || (value != null && !value.Equals(calendarFont)))
                {
                    calendarFont = value;
                }
            }
        }

        /// <summary>
        /// The calendar color properties all share one pattern: Color.Empty throws
        /// ArgumentException and an equal color is ignored. The values reach a calendar only when
        /// InitDropDownContent copies them into it.
        /// </summary>
        [Category("Appearance"), Description("Color used to display the day numbers in the dropdown month calendar."), DefaultValue(typeof(System.Drawing.Color), "ControlText")]
        public Color CalendarForeColor
        {
            get
            {
                return calendarForeColor;
            }
            set
            {
                if (value.IsEmpty)
                {
                    throw new ArgumentException("A transparent Color is invalid.");
                }
                if (!value.Equals(calendarForeColor))
                {
                    calendarForeColor = value;
                }
            }
        }

        [Description("The background color displayed withing the dropdown month calendar."), Category("Appearance"), DefaultValue(typeof(System.Drawing.Color), "Window")]
        public Color CalendarMonthBackground
        {
            get
            {
                return calendarMonthBackground;
            }
            set
            {
                if (value.IsEmpty)
                {
                    throw new ArgumentException("A transparent Color is invalid.");
                }
                if (!value.Equals(calendarMonthBackground))
                {
                    calendarMonthBackground = value;
                }
            }
        }

        [Description("The color used to paint the background of the dropdown month calendar's header."), Category("Appearance"), DefaultValue(typeof(System.Drawing.Color), "ActiveCaption")]
        public Color CalendarTitleBackColor
        {
            get
            {
                return calendarTitleBackColor;
            }
            set
            {
                if (value.IsEmpty)
                {
                    throw new ArgumentException("A transparent Color is invalid.");
                }
                if (!value.Equals(calendarTitleBackColor))
                {
                    calendarTitleBackColor = value;
                }
            }
        }

        [DefaultValue(typeof(System.Drawing.Color), "ActiveCaptionText"), Description("The color used to display the month and year strings in the dropdown month calendar's header."), Category("Appearance")]
        public Color CalendarTitleForeColor
        {
            get
            {
                return calendarTitleForeColor;
            }
            set
            {
                if (value.IsEmpty)
                {
                    throw new ArgumentException("A transparent Color is invalid.");
                }
                if (!value.Equals(calendarTitleForeColor))
                {
                    calendarTitleForeColor = value;
                }
            }
        }

        [DefaultValue(typeof(System.Drawing.Color), "WindowText"), Category("Appearance"), Description("The Color used to display the days of the week labels in the dropdown month calendar.")]
        public Color CalendarDayNamesForeColor
        {
            get
            {
                return calendarDayNamesForeColor;
            }
            set
            {
                if (value.IsEmpty)
                {
                    throw new ArgumentException("A transparent Color is invalid.");
                }
                if (!value.Equals(CalendarDayNamesForeColor))
                {
                    calendarDayNamesForeColor = value;
                }
            }
        }

        [Description("The color used to display the day numbers (of the previous and next months) in the dropdown month calendar."), Category("Appearance"), DefaultValue(typeof(System.Drawing.Color), "GrayText")]
        public Color CalendarTrailingForeColor
        {
            get
            {
                return calendarTrailingForeColor;
            }
            set
            {
                if (value.IsEmpty)
                {
                    throw new ArgumentException("A transparent Color is invalid.");
                }
                if (!value.Equals(calendarTrailingForeColor))
                {
                    calendarTrailingForeColor = value;
                }
            }
        }

        [DefaultValue(typeof(System.Drawing.Color), "Highlight"), Category("Appearance"), Description("The color used to paint the background of the selected date in the dropdown month calendar.")]
        public Color CalendarSelectedDateBackColor
        {
            get
            {
                return calendarSelectedDateBackColor;
            }
            set
            {
                if (value.IsEmpty)
                {
                    throw new ArgumentException("A transparent Color is invalid.");
                }
                if (!value.Equals(calendarSelectedDateBackColor))
                {
                    calendarSelectedDateBackColor = value;
                }
            }
        }

        [Category("Appearance"), Description("The color used to paint the text of the selected date in the dropdown month calendar."), DefaultValue(typeof(System.Drawing.Color), "HighlightText")]
        public Color CalendarSelectedDateForeColor
        {
            get
            {
                return calendarSelectedDateForeColor;
            }
            set
            {
                if (value.IsEmpty)
                {
                    throw new ArgumentException("A transparent Color is invalid.");
                }
                if (!value.Equals(calendarSelectedDateForeColor))
                {
                    calendarSelectedDateForeColor = value;
                }
            }
        }

        [Category("Appearance"), DefaultValue(typeof(System.Drawing.Color), "Red"), Description("The color used to paint the rectangle around the today date in the dropdown month calendar.")]
        public Color CalendarTodayRectColor
        {
            get
            {
                return calendarTodayRectColor;
            }
            set
            {
                if (value.IsEmpty)
                {
                    throw new ArgumentException("A transparent Color is invalid.");
                }
                if (!value.Equals(calendarTodayRectColor))
                {
                    calendarTodayRectColor = value;
                }
            }
        }
        [DefaultValue(true), Bindable(true), Category("Behavior")]
        public bool Checked
        {
            get
            {
                // A visible checkbox pack is the source of truth for the checked state; m_Checked
                // is used only while no checkbox is shown.
                FieldPack fp = GetFieldPack(CheckBoxFieldPack.FieldPackName);
                if (fp != null)
                {
                    CheckboxField f = (CheckboxField) fp.GetField(CheckboxField.CheckboxFieldName);
                    return f.Checked;
                }
                return m_Checked;
            }
            set
            {
                // The comparison uses the getter, so with a checkbox visible it is made against
                // the checkbox field and not against m_Checked.
                if (Checked != value)
                {
                    m_Checked = value;

                    // In Nullify mode the checkbox stands for "has a value". Unchecking clears
                    // Value, and checking restores fieldPack.PreviousValue. When this runs from
                    // inside the Value setter, the m_InSetValue guard turns these nested
                    // assignments into no-ops.
                    if (CheckBoxMode == CheckBoxModes.Nullify)
                    {
                        if (m_Checked)
                            Value = fieldPack.PreviousValue;
                        else Value = null;
                    }

                    // The checkbox field is updated after Value, so its own change event sees a
                    // value that already matches the new state.
                    FieldPack fp = GetFieldPack(CheckBoxFieldPack.FieldPackName);
                    if (fp != null)
                    {
                        CheckboxField f = (CheckboxField) fp.GetField(CheckboxField.CheckboxFieldName);
                        f.Checked = value;
                    }

                    if (onCheckedChangedEvent != null)
                        onCheckedChangedEvent(this, EventArgs.Empty);

                    // DataBindingsUpdated is raised as well, so bindings to Checked learn about
                    // changes made in code and not only those made through the checkbox.
                    if (dataBindingsUpdated != null)
                        dataBindingsUpdated(this, EventArgs.Empty);
                }
            }
        }

        [DefaultValue(CheckBoxModes.Disable), Category("Behavior")]
        public CheckBoxModes CheckBoxMode
        {
            get { return m_CheckBoxMode; }
            set
            {
                // Setting the same mode again does nothing: no value sync and no rebuild of the
                // checkbox.
                if (m_CheckBoxMode != value)
                {
                    m_CheckBoxMode = value;
                    // Switching to Nullify makes the value agree with the current check state at
                    // once. For example, an unchecked picker showing a date becomes null, and a
                    // checked one with a null value gets its PreviousValue back.
                    if (m_CheckBoxMode == CheckBoxModes.Nullify)
                    {
                        if (Checked)
                        {
                            if (Value == null)
                                Value = fieldPack.PreviousValue;
                        }
                        else if (!Checked)
                        {
                            if (Value != null)
                                Value = null;
                        }
                    }

                    // The kind of checkbox pack is chosen when it is created, so a visible
                    // checkbox is hidden and shown again to rebuild it for the new mode.
                    // BeginUpdate and EndUpdate bracket this so it counts as a single update.
                    if (ShowCheckBox)
                    {
                        BeginUpdate();
                        ShowCheckBox = false;
                        ShowCheckBox = true;
                        EndUpdate();
                    }
                }
            }
        }

        [Category("Appearance"), DefaultValue(false)]
        public override bool ShowCheckBox
        {
            get
            {
                return base.ShowCheckBox;
            }
            set
            {
                if (ShowCheckBox != value)
                {
                    // On hide, handlers are detached from the existing pack before it is removed.
                    // This needs a checkbox pack to be present whenever ShowCheckBox is true, or
                    // the cast result is null.
                    if (!value)
                    {
                        CheckBoxFieldPack checkBoxFieldPack =
                            (CheckBoxFieldPack) GetFieldPack(CheckBoxFieldPack.FieldPackName);
                        checkBoxFieldPack.DataBindingsUpdated -= fieldPack_DataBindingsUpdated;
                        checkBoxFieldPack.CheckedChanged -= checkBoxFieldPack_CheckedChanged;
                    }

                    if (value)
                    {
                        CheckBoxFieldPack checkBoxFieldPack;

                        // Disable mode gets a DisablingCheckBoxFieldPack. Every other mode,
                        // Nullify included, gets a plain CheckBoxFieldPack.
                        if (CheckBoxMode == CheckBoxModes.Disable)
                            checkBoxFieldPack = new DisablingCheckBoxFieldPack();
                        else checkBoxFieldPack = new CheckBoxFieldPack();

                        checkBoxFieldPack.DataBindingsUpdated += fieldPack_DataBindingsUpdated;
                        checkBoxFieldPack.CheckedChanged += checkBoxFieldPack_CheckedChanged;
                        // The checkbox goes at index 1 when ShowDropDown or ShowUpDown is set, and
                        // at 0 otherwise. Removal computes the index the same way, so those flags
                        // must not change between showing and hiding the checkbox, or a different
                        // pack is removed.
                        InsertFieldPack(checkBoxFieldPack, (ShowDropDown || ShowUpDown) ? 1 : 0);
                    }
                    else RemoveFieldPack(((ShowDropDown || ShowUpDown) ? 1 : 0));

                    base.ShowCheckBox = value;

                    // A freshly created checkbox has its own initial state. Pushing m_Checked into
                    // it keeps the state the control had before the checkbox appeared. When
                    // hiding, the getter has already fallen back to m_Checked, so nothing is
                    // reassigned.
                    if (m_Checked != Checked)
                        Checked = m_Checked;
                }
            }
        }

        [DefaultValue(true)]
        public override bool ShowDropDown
        {
            get
            {
                return base.ShowDropDown;
            }
            set
            {
                base.ShowDropDown = value;
            }
        }

        [DefaultValue(false), Category("Appearance")]
        public bool ShowCalendarTodayButton
        {
            get
            {
                return showCalendarTodayButton;
            }
            set
            {
                showCalendarTodayButton = value;
            }
        }

        [DefaultValue("Today"), Category("Appearance"), Description("Label of the Today button in the dropdown calendar.")]
        public string CalendarTodayLabel
        {
            get
            {
                return calendarTodayLabel;
            }
            set
            {
                calendarTodayLabel = value;
            }
        }

        [DefaultValue(false), Category("Appearance")]
        public bool ShowCalendarClearButton
        {
            get
            {
                return showCalendarClearButton;
            }
            set
            {
                showCalendarClearButton = value;
            }
        }

        [DefaultValue("Clear"), Category("Appearance"), Description("Label of the Clear button in the dropdown calendar.")]
        public string CalendarClearLabel
        {
            get
            {
                return calendarClearLabel;
            }
            set
            {
                calendarClearLabel = value;
            }
        }
        
        [DefaultValue(true), Category("Appearance")]
        public bool FixedWidth
        {
            get
            {
                return fieldPack.FixedWidth;
            }
            set
            {
                fieldPack.FixedWidth = value;
            }
        }

        /// <summary>
        /// The null text is stored here and also given to the date pack, so both show the same text
        /// for an empty value.
        /// </summary>
        [DefaultValue(""), Category("Appearance")]
        public string NullString
        {
            get
            {
                return m_NullString;
            }
            set
            {
                m_NullString = value;
                fieldPack.NullString = m_NullString;
            }
        }
        
        [DefaultValue(false), Category("Behavior")]
        public bool AcceptsDeleteKey
        {
            get
            {
                return fieldPack.AcceptsDeleteKey;
            }
            set
            {
                fieldPack.AcceptsDeleteKey = value;
            }
        }

        [DefaultValue(false), Category("Behavior")]
        public bool AcceptsBackSpaceKey
        {
            get
            {
                return fieldPack.AcceptsBackSpaceKey;
            }
            set
            {
                fieldPack.AcceptsBackSpaceKey = value;
            }
        }

        /// <summary>
        /// The default width is a fixed 200 pixels, and the height follows PreferredHeight so the
        /// default size tracks the font.
        /// </summary>
        protected override Size DefaultSize
        {
            get
            {
                return new Size(200, PreferredHeight);
            }
        }

        [Category("Data"), Bindable(true), RefreshProperties(RefreshProperties.All), TypeConverter(typeof(DateTimeValueConverter)), Editor("System.ComponentModel.Design.DateTimeEditor, System.Design", typeof(UITypeEditor))]
        public object Value
        {
            get
            {
                return fieldPack.Value;
            }
            set
            {
                // Setting Checked in Nullify mode, or a ValueChanged handler, can assign Value
                // again while this setter is running. The flag makes that inner call return at
                // once instead of recursing, and the finally block clears it even when the pack
                // throws.
                if (m_InSetValue) return;

                m_InSetValue = true;

                try
                {
                    object valueCopy = value;
                    // Several forms of "no value" are mapped to null: a string that is empty or
                    // equal to NullString, DBNull, and DateTime.MinValue, which has 0 ticks. For
                    // example, both "" and DBNull.Value end up clearing the picker.
                    if ((value is string && ((NullString == value as string) || ((value as string).Length == 0))) ||
                        (value is DateTime && ((DateTime.MinValue == (DateTime) value) || ((DateTime) valueCopy).Ticks == 0)) ||
                        value == DBNull.Value)
                    {
                        valueCopy = null;
                    }

                    // Only null or a DateTime within MinDate..MaxDate inclusive is passed on. A
                    // non-empty string, any other type or an out-of-range date is dropped without
                    // error. For example, with MinDate = 1753-01-01, assigning 1700-01-01 leaves
                    // Value unchanged.
                    if (((valueCopy is DateTime) && (((DateTime) valueCopy >= MinDate) && ((DateTime) valueCopy <= MaxDate))) || (valueCopy == null || valueCopy == DBNull.Value))
                    {
                        if (valueCopy != fieldPack.Value)
                        {
                            // Once set here, this flag is not reset by any shown code except the
                            // constructor. From then on, ShouldSerializeValueInternal reports that
                            // the value should be serialized.
                            m_InChangingValue = true;
                            // The checkbox is synced before the pack receives the value. The
                            // Checked setter's own Value assignment hits the m_InSetValue guard,
                            // so it cannot overwrite valueCopy.
                            if (CheckBoxMode == CheckBoxModes.Nullify)
                            {
                                if ((valueCopy == null) && (Checked))
                                    Checked = false;
                                else if ((valueCopy != null) && (!Checked))
                                    Checked = true;
                            }

                            // Whether the pack was null is recorded first, so that a change
                            // between null and a date can be detected after the assignment.
                            bool wasNull = fieldPack.IsNull;

                            fieldPack.Value = valueCopy;


                            // When the pack goes from null to a date, or from a date to null, the
                            // editable fields change, so the caret is moved back to the first
                            // editable field.
                            if (wasNull && !fieldPack.IsNull ||
                                !wasNull && fieldPack.IsNull)
                            {
                                SelectFirstEditableField();
                            }
                        }
                    }
                }
                finally
                {
                    m_InSetValue = false;
                }
            }
        }

        [Category("Data"), RefreshProperties(RefreshProperties.All), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                try
                {
                    // Null, empty or NullString text clears the value. Any other text must match
                    // fieldPack.CustomFormat exactly in the pack's culture. For example, with the
                    // "d" format and en-US, "3/14/2024" parses. The typed text is then kept as the
                    // control text.
                    if ((value == null) || (value.Length == 0) || value.Equals(NullString))
                        Value = null;
                    else Value = DateTime.ParseExact(value, fieldPack.CustomFormat, fieldPack.CultureInfo);
                    // If the exact parse is dropped by the Value setter because it is out of
                    // range, the given text is still stored here even though Value stays
                    // unchanged.
                    base.Text = value;
                }
                catch (Exception)
                {
                    // When the exact parse throws, a looser DateTime.Parse in the same culture is
                    // tried, and the text is regenerated from the value in the current format. If
                    // that parse fails too, the exception is swallowed and both Text and Value
                    // stay as they were.
                    try
                    {
                        Value = DateTime.Parse(value, fieldPack.CultureInfo);
                        base.Text = GetText();
                    }
                    catch { }
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DateTime AbsoluteMinDate
        {
            // These hard limits come from the calendar of the control's culture, so they can
            // differ between cultures.
            get { return CultureInfo.Calendar.MinSupportedDateTime; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public DateTime AbsoluteMaxDate
        {
            get { return CultureInfo.Calendar.MaxSupportedDateTime; }
        }

        [TypeConverter(typeof(DateTimeValueConverter)), Category("Behavior")]
        public DateTime MinDate
        {
            get
            {
                return (DateTime) fieldPack.MinValue;
            }
            set
            {
                if (value != MinDate)
                {
                    // A new minimum must be strictly below MaxDate and no earlier than
                    // AbsoluteMinDate. Otherwise the assignment is ignored without error, so
                    // MinDate == MaxDate can never be set.
                    if (value < MaxDate && (value >= AbsoluteMinDate))
                    {
                        fieldPack.MinValue = value;

                        // A current value below the new minimum is raised to it through the Value
                        // setter. For example, moving MinDate to 2024-01-01 while Value is
                        // 2023-06-01 changes Value to 2024-01-01.
                        if (Value != null)
                        {
                            if (((DateTime) Value) < MinDate)
                                Value = MinDate;
                        }
                    }
                }
            }
        }

        [TypeConverter(typeof(DateTimeValueConverter)), Category("Behavior")]
        public DateTime MaxDate
        {
            get
            {
                return (DateTime) fieldPack.MaxValue;
            }
            set
            {
                if (value != MaxDate)
                {
                    // The mirror of the MinDate rule: the new maximum must be strictly above
                    // MinDate and no later than AbsoluteMaxDate. A current value above it is
                    // lowered to MaxDate.
                    if ((value > MinDate) && (value <= AbsoluteMaxDate))
                    {
                        fieldPack.MaxValue = value;
                        if (Value != null)
                        {
                            if (((DateTime) Value) > MaxDate)
                                Value = MaxDate;
                        }
                    }
                }
            }
        }

        [Category("Appearance"), DefaultValue(DateTimePickerFormat.Long), RefreshProperties(RefreshProperties.All)]
        public DateTimePickerFormat Format
        {
            get
            {
                return dataTimePickerFormat;
            }
            set
            {
                if (dataTimePickerFormat != value)
                {
                    dataTimePickerFormat = value;

                    // The built-in formats map to the .NET standard patterns "D", "d" and "T".
                    // Only Custom uses the stored customFormat, so a CustomFormat set earlier
                    // takes effect only when Format becomes Custom.
                    if (dataTimePickerFormat == DateTimePickerFormat.Long)
                        fieldPack.CustomFormat = "D";
                    else if (dataTimePickerFormat == DateTimePickerFormat.Short)
                        fieldPack.CustomFormat = "d";
                    else if (dataTimePickerFormat == DateTimePickerFormat.Time)
                        fieldPack.CustomFormat = "T";

                    else fieldPack.CustomFormat = customFormat;

                    // The displayed text is regenerated because the same value now renders
                    // differently.
                    base.Text = GetText();
                }
            }
        }

        [DefaultValue("D"), TypeConverter(typeof(CustomFormatStringTypeConverter)), RefreshProperties(RefreshProperties.All), Category("Appearance")]
        public virtual string CustomFormat
        {
            get
            {
                return customFormat;
            }
            set
            {
                // The change test lets null replace a string, and a string replace null, but
                // ignores null over null and equal strings.
                if (((value == null) || !value.Equals(customFormat)) && ((value != null) || (customFormat != null)))
                {
                    customFormat = value;
                    // customFormat is always stored, but it reaches the date pack only while
                    // Format is Custom; under Long, Short or Time it is kept for later.
                    if (dataTimePickerFormat == DateTimePickerFormat.Custom)
                        fieldPack.CustomFormat = customFormat;
                    base.Text = GetText();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Hiding the checkbox detaches this control's handlers from the checkbox pack
                // before the base class disposes the field packs.
                ShowCheckBox = false;
            }
            base.Dispose(disposing);
        }

        public override string GetText()
        {
            // A null value renders as an empty string here. The base text is used only for a real
            // date.
            if (Value == null) return "";
            return base.GetText();
        }

        protected virtual void OnValueChanged(FieldPack fieldPack, EventArgs eventargs)
        {
            // The text is refreshed before the public event is raised, so handlers that read Text
            // see the new value. The sender passed on is the field pack, not this control.
            base.Text = GetText();
            if (onValueChangedEvent != null)
                onValueChangedEvent(fieldPack, eventargs);
        }

        void fieldPack_ValueChanged(object sender, EventArgs e)
        {
            if (CheckBoxMode == CheckBoxModes.Nullify)
            {
                CheckBoxFieldPack checkBoxFieldpack =
                    (CheckBoxFieldPack) GetFieldPack(CheckBoxFieldPack.FieldPackName);

                // The checkbox handler is detached while Checked is synced. Otherwise, the
                // checkbox change would call checkBoxFieldPack_CheckedChanged, which would assign
                // Value again from inside this value-change notification.
                if (checkBoxFieldpack != null)
                    checkBoxFieldpack.CheckedChanged -= checkBoxFieldPack_CheckedChanged;

                // In Nullify mode the checkbox follows the value: a date means checked and null
                // means unchecked.
                Checked = !fieldPack.IsNull;

                if (checkBoxFieldpack != null)
                    checkBoxFieldpack.CheckedChanged += checkBoxFieldPack_CheckedChanged;
            }

            OnValueChanged((FieldPack) sender, e);
        }

        protected virtual void OnDataBindingsUpdated(FieldPack fieldPack, EventArgs eventargs)
        {
            if (dataBindingsUpdated != null)
                dataBindingsUpdated(fieldPack, eventargs);
        }

        void fieldPack_DataBindingsUpdated(object sender, EventArgs e)
        {
            OnDataBindingsUpdated((FieldPack) sender, e);
        }

        public bool IsDroppedDown
        {
            get { return m_IsDroppedDown; }
        }

        protected override void OnCloseUp(DropDownEventArgs eventargs)
        {
            m_IsDroppedDown = false;
            base.OnCloseUp(eventargs);
        }

        protected override void OnDropDown(DropDownEventArgs eventargs)
        {
            // The drop-down content is expected to be a MonthCalendarDropDown; it receives the
            // control's RightToLeft setting before the base class shows it.
            IDropDownContent c = eventargs.DropDownContainer.DropDownContent;
            if (RightToLeft == RightToLeft.Yes)
                (c as MonthCalendarDropDown).RightToLeft = RightToLeft.Yes;
            else (c as MonthCalendarDropDown).RightToLeft = RightToLeft.No;

            // The flag is set before the base call, so anything run during the open already sees
            // IsDroppedDown as true; OnCloseUp clears it in the same order.
            m_IsDroppedDown = true;
            base.OnDropDown(eventargs);
        }

        // Methods
        private bool ShouldSerializeCalendarFont()
        {
            // ShouldSerializeX methods are found by name by the WinForms designer. A null font
            // means "follow Font", so it is not written.
            return (this.calendarFont != null);
        }

        private bool ShouldSerializeCalendarForeColor()
        {
            // The color is written only when it differs from Control.DefaultForeColor, the value
            // this field starts with.
            return !this.calendarForeColor.Equals(Control.DefaultForeColor);
        }

        public event EventHandler CheckedChanged
        {
            add
            {
                // Handlers are added without a lock. The current delegate is read, a combined copy
                // is built, and the copy is swapped in only if the field still holds the delegate
                // that was read; otherwise the loop retries. The other event accessors in this
                // class follow the same pattern.
                do
                {
                    var prevHandler = onCheckedChangedEvent;
                    var newHandler = (EventHandler)Delegate.Combine(prevHandler, value);
                    if (Interlocked.CompareExchange(ref onCheckedChangedEvent, newHandler, prevHandler) == prevHandler)
                        break;
                } while (true);
            }
            remove
            {
                do
                {
                    var prevHandler = onCheckedChangedEvent;
                    var newHandler = (EventHandler)Delegate.Remove(prevHandler, value);
                    if (Interlocked.CompareExchange(ref onCheckedChangedEvent, newHandler, prevHandler) == prevHandler)
                        break;
                } while (true);
            }
        }

        void checkBoxFieldPack_CheckedChanged(object sender, EventArgs e)
        {
            // A user click on the checkbox arrives here. The pack's Value is a boxed bool and
            // becomes the remembered state, which keeps m_Checked current while the checkbox is
            // visible.
            m_Checked = (bool) ((CheckBoxFieldPack) sender).Value;
            // In Nullify mode the click drives the value, the same as setting Checked: unchecking
            // clears it and checking restores PreviousValue.
            if (CheckBoxMode == CheckBoxModes.Nullify)
            {
                if (m_Checked)
                    Value = fieldPack.PreviousValue;
                else Value = null;
            }

            if (onCheckedChangedEvent != null)
                onCheckedChangedEvent(sender, EventArgs.Empty);
        }

        public event EventHandler ValueChanged
        {
            add
            {
                do
                {
                    var prevHandler = onValueChangedEvent;
                    var newHandler = (EventHandler)Delegate.Combine(prevHandler, value);
                    if (Interlocked.CompareExchange(ref onValueChangedEvent, newHandler, prevHandler) == prevHandler)
                        break;
                } while (true);
            }
            remove
            {
                do
                {
                    var prevHandler = onValueChangedEvent;
                    var newHandler = (EventHandler)Delegate.Remove(prevHandler, value);
                    if (Interlocked.CompareExchange(ref onValueChangedEvent, newHandler, prevHandler) == prevHandler)
                        break;
                } while (true);
            }
        }

        /// <summary>
        /// The delegate is nested in this class, so subscribers refer to it as
        /// DateTimePicker.CalendarValueChangingEventHandler.
        /// </summary>
        public delegate void CalendarValueChangingEventHandler(object sender, ValueChangingEventArgs e);

        public event CalendarValueChangingEventHandler ValueChanging
        {
            add
            {
                do
                {
                    var prevHandler = onValueChangingEvent;
                    var newHandler = (CalendarValueChangingEventHandler)Delegate.Combine(prevHandler, value);
                    if (Interlocked.CompareExchange(ref onValueChangingEvent, newHandler, prevHandler) == prevHandler)
                        break;
                } while (true);
            }
            remove
            {
                do
                {
                    var prevHandler = onValueChangingEvent;
                    var newHandler = (CalendarValueChangingEventHandler)Delegate.Remove(prevHandler, value);
                    if (Interlocked.CompareExchange(ref onValueChangingEvent, newHandler, prevHandler) == prevHandler)
                        break;
                } while (true);
            }
        }

        public event EventHandler DataBindingsUpdated
        {
            add
            {
                do
                {
                    var prevHandler = dataBindingsUpdated;
                    var newHandler = (EventHandler)Delegate.Combine(prevHandler, value);
                    if (Interlocked.CompareExchange(ref dataBindingsUpdated, newHandler, prevHandler) == prevHandler)
                        break;
                } while (true);
            }
            remove
            {
                do
                {
                    var prevHandler = dataBindingsUpdated;
                    var newHandler = (EventHandler)Delegate.Remove(prevHandler, value);
                    if (Interlocked.CompareExchange(ref dataBindingsUpdated, newHandler, prevHandler) == prevHandler)
                        break;
                } while (true);
            }
        }

        protected internal virtual void OnValueChanging(object sender, ValueChangingEventArgs eventargs)
        {
            // This method is protected internal, so code in the same assembly can raise
            // ValueChanging on this control; the shown code has no caller of its own.
            if (onValueChangingEvent != null)
                onValueChangingEvent(sender, eventargs);
        }

        public override void InitDropDownContent(IDropDownContent content)
        {
            // Content that is not a MonthCalendar is left untouched. Otherwise every stored
            // calendar font, color, culture and label setting is copied into the calendar each
            // time this runs.
            MonthCalendar monthCalendar = content as MonthCalendar;
            if (monthCalendar != null)
            {
                monthCalendar.Font = CalendarFont;
                monthCalendar.ForeColor = CalendarForeColor;
                monthCalendar.BackColor = CalendarMonthBackground;

                monthCalendar.TitleBackColor = CalendarTitleBackColor;
                monthCalendar.TitleForeColor = CalendarTitleForeColor;

                monthCalendar.TrailingForeColor = CalendarTrailingForeColor;
                monthCalendar.DayNamesForeColor = CalendarDayNamesForeColor;

                monthCalendar.SelectedDateBackColor = CalendarSelectedDateBackColor;
                monthCalendar.SelectedDateForeColor = CalendarSelectedDateForeColor;

                monthCalendar.TodayRectColor = CalendarTodayRectColor;

                monthCalendar.CultureInfo = CultureInfo;

                monthCalendar.TodayLabel = CalendarTodayLabel;
                monthCalendar.ClearLabel = CalendarClearLabel;
                monthCalendar.ShowTodayButton = ShowCalendarTodayButton;
                monthCalendar.ShowClearButton = ShowCalendarClearButton;

                // The calendar is given a clone of DrawManager instead of the control's own
                // instance, so its drawing setup is kept apart from the control's.
                monthCalendar.DrawManager = (CustomDrawManager) DrawManager.Clone();
            }
        }

        private bool ShouldSerializeMinDate()
        {
            // MinDate and MaxDate are written only when they differ from the WinForms
            // DateTimePicker limits that the constructor assigns as defaults.
            return (MinDate != System.Windows.Forms.DateTimePicker.MinimumDateTime);
        }

        private bool ShouldSerializeMaxDate()
        {
            return (MaxDate != System.Windows.Forms.DateTimePicker.MaximumDateTime);
        }
        
        void fieldPack_CustomFormatChanged(object sender, EventArgs e)
        {
            // A new format changes the number and width of the fields. They are repositioned with
            // a temporary Graphics, which the using block disposes.
            using (Graphics g = CreateGraphics())
            {
                RepositionFields(g);
            }

            // The selection is reset before the horizontal offset is recalculated, so the offset
            // is computed for the newly selected field and the new layout.
            SelectFirstEditableField();
            CalculateHorizontalOffset();
        }

        private bool ShouldSerializeValueInternal()
        {
            // used for serializing
            return m_InChangingValue;
        }

        // Fields
        private Font calendarFont;
        /// <summary>
        /// The defaults below match the DefaultValue attributes on the calendar properties, except
        /// this one, which starts from Control.DefaultForeColor.
        /// </summary>
        private Color calendarForeColor = Control.DefaultForeColor;
        private Color calendarMonthBackground = SystemColors.Window;
        private Color calendarTitleBackColor = SystemColors.ActiveCaption;
        private Color calendarTitleForeColor = SystemColors.ActiveCaptionText;
        private Color calendarTrailingForeColor = SystemColors.GrayText;
        private Color calendarSelectedDateBackColor = SystemColors.Highlight;
        private Color calendarSelectedDateForeColor = SystemColors.HighlightText;
        private Color calendarTodayRectColor = Color.Red;
        private Color calendarDayNamesForeColor = SystemColors.WindowText;
        /// <summary>
        /// The single date pack, created in the constructor and used by nearly every member; it
        /// holds the value, its bounds, the format and the culture.
        /// </summary>
        private DateTimeFieldPack fieldPack;
        /// <summary>
        /// The remembered check state. It is what Checked returns while no checkbox pack exists,
        /// and it is pushed into a new checkbox when one is shown.
        /// </summary>
        private bool m_Checked = true;
        /// <summary>
        /// Starts as "D" so that it matches the Long default of dataTimePickerFormat.
        /// </summary>
        private string customFormat = "D";
        /// <summary>
        /// This flag is read only by ShouldSerializeValueInternal: false after construction, true
        /// once the Value setter has passed a change to the pack.
        /// </summary>
        private bool m_InChangingValue = false;
        /// <summary>
        /// Re-entrancy guard for the Value setter; it is true only while that setter is running.
        /// </summary>
        private bool m_InSetValue = false;
        private string m_NullString = "";
        private CheckBoxModes m_CheckBoxMode = CheckBoxModes.Disable;
        private bool m_IsDroppedDown = false;
        private bool showCalendarClearButton;
        private bool showCalendarTodayButton;
        private string calendarTodayLabel = "Today";
        private string calendarClearLabel = "Clear";
        /// <summary>
        /// Backing delegates for the lock-free event accessors; raisers test them for null first,
        /// so an event with no subscribers does nothing.
        /// </summary>
        private EventHandler onCheckedChangedEvent;
        private EventHandler onValueChangedEvent;
        private CalendarValueChangingEventHandler onValueChangingEvent;
        private EventHandler dataBindingsUpdated;
        /// <summary>
        /// The current display mode. The Format setter changes fieldPack.CustomFormat only when
        /// this value actually changes.
        /// </summary>
        private DateTimePickerFormat dataTimePickerFormat = DateTimePickerFormat.Long;
    }
}
