using System;
using System.ComponentModel;

namespace RenbeTra.SmartFieldPackEditor.LatitudeLongitude
{
    /// <summary>
    /// Editor of a longitude in decimal degrees (-180 to 180, West negative), shown as sign, degrees, minutes and
    /// seconds as VisibleFields says, with Precision decimals of the last unit.
    /// </summary>
    public class LatLongEditor : FieldPackEditor
    {
        /// <summary>Which units are shown.</summary>
        public enum VisibleFieldsMode
        {
            /// <summary>Degrees only.</summary>
            Deg,
            /// <summary>Degrees and minutes.</summary>
            DegMin,
            /// <summary>Degrees, minutes and seconds.</summary>
            DegMinSec
        }

        private readonly LongitudeFieldPack m_fieldPack;

        public event EventHandler ValueChanged;

        public LatLongEditor()
        {
            m_fieldPack = new LongitudeFieldPack(VisibleFieldsMode.DegMinSec, 0);
            AddFieldPack(m_fieldPack);
            m_fieldPack.ValueChanged += OnFieldPackValueChanged;
            Text = GetText();
        }

        /// <summary>Gets or sets the longitude in decimal degrees, or null.</summary>
        [Category("Data"), Bindable(true)]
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

        [Category("Appearance"), DefaultValue(VisibleFieldsMode.DegMinSec)]
        public VisibleFieldsMode VisibleFields
        {
            get { return m_fieldPack.VisibleFields; }
            set { m_fieldPack.VisibleFields = value; }
        }

        [Category("Appearance"), DefaultValue(0)]
        public int Precision
        {
            get { return m_fieldPack.Precision; }
            set { m_fieldPack.Precision = value; }
        }

        private void OnFieldPackValueChanged(object sender, EventArgs e)
        {
            Text = GetText();
            if (ValueChanged != null)
                ValueChanged(this, e);
        }
    }
}
