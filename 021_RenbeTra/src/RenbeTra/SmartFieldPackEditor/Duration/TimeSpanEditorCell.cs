using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace RenbeTra.SmartFieldPackEditor.Duration
{
    /// <summary>
    /// Cell used by a <see cref="T:RenbeTra.SmartFieldPackEditor.Duration.TimeSpanEditorColumn"/>
    /// </summary>
    public class TimeSpanEditorCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TimeSpanEditorCell()
            : base()
        {
            Style.NullValue = "";
        }

        /// <summary>
        /// Click on the delete or back space key
        /// </summary>
        /// <param name="e">Key information</param>
        /// <returns>True if action to be done</returns>
        public override bool KeyEntersEditMode(KeyEventArgs e)
        {
            // Delete and Backspace start editing only when the column allows them. Otherwise the
            // base rules apply.
            if (e.KeyCode == Keys.Delete)
            {
                TimeSpanEditorColumn theColumn = (TimeSpanEditorColumn)DataGridView.Columns[ColumnIndex];
                if (theColumn.AcceptsDeleteKey)
                    return true;
            }
            else if (e.KeyCode == Keys.Back)
            {
                TimeSpanEditorColumn theColumn = (TimeSpanEditorColumn)DataGridView.Columns[ColumnIndex];
                if (theColumn.AcceptsBackSpaceKey)
                    return true;
            }
            return base.KeyEntersEditMode(e);
        }

        /// <summary>
        /// Mouse click
        /// </summary>
        /// <param name="e">Information</param>
        protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
        {
            // The edit state is read before the base call, because the click itself can enter edit
            // mode.
            bool wasInEditMode = IsInEditMode;

            base.OnMouseClick(e);

            if (DataGridView.EditingControl != null)
            {
                // On the click that opened the editor, a mouse down and up are sent to the new
                // control, so the same click also acts inside it at those coordinates.
                if (wasInEditMode == false)
                {
                    IntPtr lParam = (IntPtr)Win32Calls.MakeLong(e.Location.X, e.Location.Y);
                    Win32Calls.SendMessage(DataGridView.EditingControl.Handle, Win32Calls.WM_LBUTTONDOWN, System.IntPtr.Zero, lParam);
                    Win32Calls.SendMessage(DataGridView.EditingControl.Handle, Win32Calls.WM_LBUTTONUP, System.IntPtr.Zero, lParam);
                }
            }
        }

        /// <summary>
        /// Initialize the editor
        /// </summary>
        /// <param name="rowIndex">Index of the row that contains the cell</param>
        /// <param name="initialFormattedValue">Cell value</param>
        /// <param name="dataGridViewCellStyle">Cell style, in this cell context, may be a row style or a default style. This argument is never null.</param>
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            // Mono's DataGridViewTextBoxCell puts its own text box in place of the editing control; there the
            // grid has already added this cell's editor.
            if (Type.GetType("Mono.Runtime") == null)
                base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            DataGridViewTimeSpanEditor editingControl = (DataGridViewTimeSpanEditor)DataGridView.EditingControl;

            // A DBNull cell opens the editor with no value.
            if (Value == DBNull.Value || Value == null)
            {
                editingControl.Value = null;
                //When we will get back the zero value (that correspond to null), we don't want the editor to think it is corresponding to an null value
                editingControl.GetFieldPack(TimeSpanFieldPack.FieldPackName).PreviousValue = TimeSpan.Zero;
            }
            else
                editingControl.Value = ValueToTimeSpan(Value);

            // Column settings are copied to the editor on every edit, because the editing control
            // is a single instance.
            TimeSpanEditorColumn theColumn = (TimeSpanEditorColumn)DataGridView.Columns[ColumnIndex];

            editingControl.AcceptsDeleteKey = theColumn.AcceptsDeleteKey;
            editingControl.AcceptsBackSpaceKey = theColumn.AcceptsBackSpaceKey;
            editingControl.ShowUpDown = theColumn.ShowUpDown;
            editingControl.MinDuration = theColumn.MinDuration;
            editingControl.MaxDuration = theColumn.MaxDuration;
            editingControl.ChangeValueAtFieldBounds = theColumn.ChangeValueAtFieldBounds;
            editingControl.ShowCheckBox = theColumn.ShowCheckBox;

            // With a checkbox, unchecking sets the value to null.
            if (theColumn.ShowCheckBox)
                editingControl.CheckBoxMode = FieldPackEditor.CheckBoxModes.Nullify;
        }

        /// <summary>
        /// Type of the editing control, i.e. DataGridViewTimeSpanEditor
        /// </summary>
        public override Type EditType
        {
            // Return the control that is hosted in this cell.
            get { return typeof(DataGridViewTimeSpanEditor); }
        }

        /// <summary>
        /// Gets the type of the cell's value
        /// </summary>
        public override Type ValueType
        {
            get
            {
                return typeof(TimeSpan);
            }
        }

        private TimeSpan ValueToTimeSpan(object value)
        {
            try
            {
                // ValueType is always TimeSpan here, so only the last branch can be taken unless a
                // derived class changes ValueType. The double and long branches read seconds and
                // ticks.
                if (ValueType == typeof(double))
                    return TimeSpan.FromSeconds((double)value);
                else if (ValueType == typeof(long))
                    return TimeSpan.FromTicks((long)value);
                else if (ValueType == typeof(TimeSpan))
                    return (TimeSpan)value;
            }
            catch
            {
                ;
            }
            throw new NotSupportedException("unable to convert the type " + value.GetType().Name + " to TimeSpanEditor.ValueType");
        }

        /// <summary>
        /// Gets the value that is used for a new row's cell (DBNull.Value)
        /// </summary>
        public override object DefaultNewRowValue
        {
            get
            {
                //Return value will be formatted to an empty string by GetFormattedValue
                return DBNull.Value;
            }
        }

        /// <summary>
        /// Converts the value of the editing control to the value type of the cell
        /// </summary>
        /// <param name="formattedValue">Displayed value</param>
        /// <param name="cellStyle">Cell style</param>
        /// <param name="formattedValueTypeConverter">TypeConverter for the displayed value, if any</param>
        /// <param name="valueTypeConverter">TypeConverter for the cell value, if any</param>
        /// <returns>Cell value, or DBNull.Value if the editor has no value</returns>
        public override Object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            DataGridViewTimeSpanEditor editingControl = (DataGridViewTimeSpanEditor)DataGridView.EditingControl;
            // An empty editor is stored as DBNull, so it is shown again as NullValue, which is an
            // empty string.
            if (editingControl.Value == null)
                return DBNull.Value;

            if (ValueType == typeof(double))
            {
                return ((TimeSpan)editingControl.Value).TotalSeconds;
            }
            else if (ValueType == typeof(long))
                return ((TimeSpan)editingControl.Value).Ticks;
            else if (ValueType == typeof(TimeSpan))
                return editingControl.Value;
            else
                throw new NotSupportedException(ValueType.ToString() + " is not a supported value type");
        }

        /// <summary>
        /// Formats a value to be displayed on the cell
        /// </summary>
        /// <param name="value">Cell value</param>
        /// <param name="rowIndex">Current row index</param>
        /// <param name="cellStyle">Cell style, in this cell context, may be a row style or a default style.  This argument is never null</param>
        /// <param name="valueTypeConverter">TypeConverter if any</param>
        /// <param name="formattedValueTypeConverter">TypeConverter if any</param>
        /// <param name="context">Error context in which the method is called. The set of context is a bit wider than CellFormatting event wants.</param>
        /// <returns>Formatted value</returns>
        protected override Object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            // Both null and DBNull show the style NullValue. The constructor sets this to an empty
            // string.
            if (value == DBNull.Value || value == null)
                return cellStyle.NullValue;

            TimeSpanEditorColumn theColumn = (TimeSpanEditorColumn)DataGridView.Columns[ColumnIndex];

            // A throwaway field pack is built so the display matches the editor's format and
            // limits. This happens for each formatted cell.
            TimeSpanFieldPack fieldPack = new TimeSpanFieldPack(cellStyle.Format, theColumn.MinDuration, theColumn.MaxDuration);
            fieldPack.Value = ValueToTimeSpan(value);
            return fieldPack.Text;
        }
    }
}
