using System;
using System.Globalization;

namespace RenbeTra.SmartFieldPackEditor.IpAddressPack
{
    /// <summary>
    /// FieldPack of an IPv4 address: four octet fields separated by dots. Its Value is the address as a UInt32
    /// (first octet in the high byte), or null.
    /// </summary>
    public class IpAddrSegmentFieldPack : FieldPack
    {
        public static readonly string FieldPackName = "IpAddrSegmentFieldPack";

        private object m_value;

        public IpAddrSegmentFieldPack()
        {
            Name = FieldPackName;
            for (int i = 1; i <= 4; i++)
            {
                if (i > 1)
                    AddField(new StaticField("."));
                AddField(new OctetField(i));
            }
        }

        /// <summary>Gets or sets the address (any integer value is taken as a UInt32), or null.</summary>
        public override object Value
        {
            get { return m_value; }
            set
            {
                BeginValueSet();
                object newValue = (value == null || value == DBNull.Value) ? null : (object)Convert.ToUInt32(value);
                if (newValue == null ? m_value != null : !newValue.Equals(m_value))
                {
                    m_value = newValue;
                    IsNull = newValue == null;
                    UpdateFields();
                    base.Value = newValue;
                }
                EndValueSet();
            }
        }

        /// <summary>Shift of the octet shown by a field (24 for the first one).</summary>
        private static int GetShift(Field field)
        {
            int number = int.Parse(field.Name.Substring(OctetField.FieldNamePrefix.Length), CultureInfo.InvariantCulture);
            return 8 * (4 - number);
        }

        protected override void UpdateFields()
        {
            BeginUpdateFields();
            if (!IsNull)
            {
                uint address = (uint)m_value;
                foreach (Field field in this)
                {
                    if (field is OctetField)
                        field.Value = (int)((address >> GetShift(field)) & 0xff);
                }
            }
            EndUpdateFields();
        }

        /// <summary>Replaces the octet shown by a field.</summary>
        public override bool ComputeAndSetValueFromField(Field editedField, object value)
        {
            if (m_value == null || !(editedField is OctetField))
                return false;
            int shift = GetShift(editedField);
            uint address = ((uint)m_value & ~(0xffu << shift)) | ((uint)Convert.ToInt32(value) << shift);
            if (address == (uint)m_value)
                return false;
            Value = address;
            return true;
        }
    }
}
