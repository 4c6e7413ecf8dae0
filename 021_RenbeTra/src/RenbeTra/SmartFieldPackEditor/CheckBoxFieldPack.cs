using System;

namespace RenbeTra.SmartFieldPackEditor
{
    /// <summary>
    /// FieldPack holding one CheckboxField; its Value is the check state (a bool). It is not part of the editor
    /// text.
    /// </summary>
    public class CheckBoxFieldPack : FieldPack
    {
        public static readonly string FieldPackName = "CheckBoxFieldPack";

        private readonly CheckboxField m_checkboxField;
        private bool m_value = true;

        /// <summary>Occurs when the check state changes.</summary>
        public event EventHandler CheckedChanged;

        public CheckBoxFieldPack()
        {
            Name = FieldPackName;
            IsValued = false;
            IsNull = false;
            m_checkboxField = new CheckboxField();
            AddField(m_checkboxField);
        }

        public CheckboxField CheckboxField
        {
            get { return m_checkboxField; }
        }

        public override object Value
        {
            get { return m_value; }
            set
            {
                BeginValueSet();
                bool isChecked = Convert.ToBoolean(value);
                if (isChecked != m_value)
                {
                    m_value = isChecked;
                    BeginUpdateFields();
                    m_checkboxField.Checked = isChecked;
                    EndUpdateFields();
                    base.Value = isChecked;
                    if (CheckedChanged != null)
                        CheckedChanged(this, EventArgs.Empty);
                }
                EndValueSet();
            }
        }
    }
}
