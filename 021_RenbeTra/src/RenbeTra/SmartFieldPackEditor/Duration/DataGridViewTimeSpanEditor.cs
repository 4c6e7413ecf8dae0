namespace RenbeTra.SmartFieldPackEditor.Duration
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Editing control of a TimeSpanEditorCell: a FieldPackEditor holding one TimeSpanFieldPack whose format is
    /// the cell style Format, limited to MinDuration and MaxDuration. With a check box, Nullify mode clears the
    /// value when unchecked and restores the previous one when checked again; Disable mode disables the fields.
    /// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    public class DataGridViewTimeSpanEditor : FieldPackEditor, IDataGridViewEditingControl
    {
        /// <summary>Format used until a cell style gives one.</summary>
        public static readonly string DefaultFormat = "H:mm:ss";

        private readonly TimeSpanFieldPack m_fieldPack;
        private CheckBoxModes m_checkBoxMode = CheckBoxModes.Disable;
        private DataGridView m_dataGridView;
        private int m_rowIndex;
        private bool m_valueChanged;

        public DataGridViewTimeSpanEditor()
        {
            m_fieldPack = new TimeSpanFieldPack(DefaultFormat, TimeSpan.Zero, TimeSpan.MaxValue);
            AddFieldPack(m_fieldPack);
            m_fieldPack.ValueChanged += OnFieldPackValueChanged;
            m_fieldPack.Value = TimeSpan.Zero;
        }

        /// <summary>Gets or sets the duration (a TimeSpan), or null.</summary>
        public object Value
        {
            get { return m_fieldPack.Value; }
            set
            {
                bool wasNull = m_fieldPack.IsNull;
                m_fieldPack.Value = value;
                if (wasNull != m_fieldPack.IsNull)
                    SelectFirstEditableField();
            }
        }

        public TimeSpan MinDuration
        {
            get { return (TimeSpan)m_fieldPack.MinValue; }
            set { m_fieldPack.MinValue = value; }
        }

        /// <summary>The fields are built again, since the largest unit shown holds up to the whole maximum.</summary>
        public TimeSpan MaxDuration
        {
            get { return (TimeSpan)m_fieldPack.MaxValue; }
            set
            {
                m_fieldPack.MaxValue = value;
                m_fieldPack.RecreateFields();
            }
        }

        public bool ChangeValueAtFieldBounds
        {
            get { return m_fieldPack.ChangeValueAtFieldBounds; }
            set { m_fieldPack.ChangeValueAtFieldBounds = value; }
        }

        public bool AcceptsDeleteKey
        {
            get { return m_fieldPack.AcceptsDeleteKey; }
            set { m_fieldPack.AcceptsDeleteKey = value; }
        }

        public bool AcceptsBackSpaceKey
        {
            get { return m_fieldPack.AcceptsBackSpaceKey; }
            set { m_fieldPack.AcceptsBackSpaceKey = value; }
        }

        public CheckBoxModes CheckBoxMode
        {
            get { return m_checkBoxMode; }
            set
            {
                if (m_checkBoxMode != value)
                {
                    m_checkBoxMode = value;
                    if (ShowCheckBox)
                    {
                        ShowCheckBox = false;
                        ShowCheckBox = true;
                    }
                }
            }
        }

        /// <summary>Adds (before the durations) or removes the check box pack that fits CheckBoxMode.</summary>
        public override bool ShowCheckBox
        {
            get { return base.ShowCheckBox; }
            set
            {
                if (ShowCheckBox == value)
                    return;
                int index = (ShowDropDown || ShowUpDown) ? 1 : 0;
                if (value)
                {
                    CheckBoxFieldPack checkBoxFieldPack = m_checkBoxMode == CheckBoxModes.Disable ? new DisablingCheckBoxFieldPack() : new CheckBoxFieldPack();
                    checkBoxFieldPack.Value = !m_fieldPack.IsNull;
                    checkBoxFieldPack.CheckedChanged += OnCheckedChanged;
                    InsertFieldPack(checkBoxFieldPack, index);
                }
                else
                {
                    ((CheckBoxFieldPack)GetFieldPack(CheckBoxFieldPack.FieldPackName)).CheckedChanged -= OnCheckedChanged;
                    RemoveFieldPack(index);
                }
                base.ShowCheckBox = value;
            }
        }

        private void OnCheckedChanged(object sender, EventArgs e)
        {
            if (m_checkBoxMode == CheckBoxModes.Nullify)
                Value = (bool)((CheckBoxFieldPack)sender).Value ? m_fieldPack.PreviousValue : null;
        }

        private void OnFieldPackValueChanged(object sender, EventArgs e)
        {
            CheckBoxFieldPack checkBoxFieldPack = GetFieldPack(CheckBoxFieldPack.FieldPackName) as CheckBoxFieldPack;
            if (m_checkBoxMode == CheckBoxModes.Nullify && checkBoxFieldPack != null)
            {
                checkBoxFieldPack.CheckedChanged -= OnCheckedChanged;
                checkBoxFieldPack.Value = !m_fieldPack.IsNull;
                checkBoxFieldPack.CheckedChanged += OnCheckedChanged;
            }

            m_valueChanged = true;
            if (m_dataGridView != null)
                m_dataGridView.NotifyCurrentCellDirty(true);
        }

        #region IDataGridViewEditingControl

        public DataGridView EditingControlDataGridView
        {
            get { return m_dataGridView; }
            set { m_dataGridView = value; }
        }

        /// <summary>The text shown by the fields; a text set here is read with the format of the fields.</summary>
        public object EditingControlFormattedValue
        {
            get { return GetEditingControlFormattedValue(DataGridViewDataErrorContexts.Formatting); }
            set
            {
                string text = value as string;
                if (string.IsNullOrEmpty(text))
                    Value = null;
                else
                    Value = m_fieldPack.Parse(text);
            }
        }

        public int EditingControlRowIndex
        {
            get { return m_rowIndex; }
            set { m_rowIndex = value; }
        }

        public bool EditingControlValueChanged
        {
            get { return m_valueChanged; }
            set { m_valueChanged = value; }
        }

        public Cursor EditingPanelCursor
        {
            get { return Cursor; }
        }

        public bool RepositionEditingControlOnValueChange
        {
            get { return false; }
        }

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            Font = dataGridViewCellStyle.Font;
            ForeColor = dataGridViewCellStyle.ForeColor;
            if (dataGridViewCellStyle.BackColor.A == 255)
                BackColor = dataGridViewCellStyle.BackColor;
            if (!string.IsNullOrEmpty(dataGridViewCellStyle.Format))
                m_fieldPack.CustomFormat = dataGridViewCellStyle.Format;
        }

        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                case Keys.Home:
                case Keys.End:
                case Keys.Delete:
                case Keys.Back:
                    return true;
            }
            return !dataGridViewWantsInputKey;
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return m_fieldPack.IsNull ? "" : m_fieldPack.Text;
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
            SelectFirstEditableField();
        }

        #endregion IDataGridViewEditingControl
    }
}
