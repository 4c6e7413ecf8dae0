/*
 * An IP address editor control wrapping one IpAddrSegmentFieldPack, which holds the value. The
 * Value and Text setters reduce their input (empty text, NullString, DBNull or a dotted quad) to a
 * uint or null and push it into the pack. The pack's ValueChanged event comes back through
 * OnValueChanged, which refreshes base.Text and then forwards the event to subscribers. Guard
 * flags drop assignments made from inside a running setter. Addresses are packed big-endian, with
 * the first octet in the top byte.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.ComponentModel;
using Cryptography;

namespace RenbeTra.SmartFieldPackEditor.IpAddressPack
{
    [LicenseProvider(typeof(IpAddressEditorLicenseProvider))]
    public class IpAddressEditor : FieldPackEditor
    {
        private IpAddrSegmentFieldPack m_ipAddrSegmentFieldPack;
        /// <summary>
        /// Becomes true once Text has been assigned outside a Value update; ShouldSerializeText
        /// returns it.
        /// </summary>
        private bool m_bModifyingByCode = false;
        /// <summary>
        /// Guards the Value setter; while it is set, nested assignments, for example from a
        /// ValueChanged handler, are discarded rather than queued.
        /// </summary>
        private bool m_modifyingValueByCode = false;
        /// <summary>
        /// The same kind of guard, applied to the Text setter.
        /// </summary>
        private bool m_setTextInProgress = false;
        private EventHandler m_valueChanged;
        /// <summary>
        /// Kept equal to the pack's NullString by the NullString setter.
        /// </summary>
        private string m_nullString = "";

        public IpAddressEditor()
        {
            m_ipAddrSegmentFieldPack = new IpAddrSegmentFieldPack();
            this.AddFieldPack(m_ipAddrSegmentFieldPack);

            // Subscribing before the initial assignment means any change event raised by it
            // already reaches OnValueChanged.
            this.m_ipAddrSegmentFieldPack.ValueChanged += new EventHandler(m_ipAddrSegmentFieldPackValueChanged);

            this.Value = 0;
        }

        /// <summary>
        /// Following the WinForms ShouldSerialize convention, the designer never persists Value;
        /// Text is persisted only as ShouldSerializeText allows.
        /// </summary>
        private bool ShouldSerializeValue()
        {
            return false;
        }

        private bool ShouldSerializeText()
        {
            return this.m_bModifyingByCode;
        }

        //---------------
        // Properties
        //---------------

        /// <summary>
        /// Gets or sets a value indicating whether if the field pack will have a constant width.
        /// </summary>
        [Category("Appearance"), DefaultValue(true)]
        public bool FixedWidth
        {
            get
            {
                return m_ipAddrSegmentFieldPack.FixedWidth;
            }
            set
            {
                m_ipAddrSegmentFieldPack.FixedWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets the null string.
        /// </summary>
        [Category("Appearance"), DefaultValue("")]
        public string NullString
        {
            get
            {
                return m_nullString;
            }
            set
            {
                m_nullString = value;
                m_ipAddrSegmentFieldPack.NullString = m_nullString;
            }
        }

        [Category("Behavior"), DefaultValue(false)]
        public bool AcceptsDeleteKey
        {
            get
            {
                return m_ipAddrSegmentFieldPack.AcceptsDeleteKey;
            }
            set
            {
                m_ipAddrSegmentFieldPack.AcceptsDeleteKey = value;
            }
        }

        [DefaultValue(false), Category("Behavior")]
        public bool AcceptsBackSpaceKey
        {
            get
            {
                return m_ipAddrSegmentFieldPack.AcceptsBackSpaceKey;
            }
            set
            {
                m_ipAddrSegmentFieldPack.AcceptsBackSpaceKey = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of this IP address.
        /// </summary>
        [TypeConverter(typeof(IpAddress.IpAddressValueConverter))]
        [RefreshProperties(RefreshProperties.All), Category("Data")]
        public object Value
        {
            get
            {
                return m_ipAddrSegmentFieldPack.Value;
            }
            set
            {
                // Concern that in ValueChanged user will assign a new value to the property
                // Value
                if (this.m_modifyingValueByCode)
                {
                    return;
                }

                this.m_modifyingValueByCode = true;

                try
                {
                    // The null state is captured before the write, so a switch between null and
                    // non-null can be detected afterwards.
                    bool isNull = m_ipAddrSegmentFieldPack.IsNull;

                    object v = value;

                    // An empty string, the pack's NullString and DBNull.Value all become null; any
                    // other value passes through unchanged.
                    if ((value is string && (this.m_ipAddrSegmentFieldPack.NullString.Equals(value) || (value as string).Length == 0)) ||
                        value == DBNull.Value)
                    {
                        v = null;
                    }

                    // The pack is written only when the value differs: null against non-null in
                    // either direction, or two non-null values that aren't Equal. Assigning the
                    // current value again does nothing.
                    if ((v == null && !m_ipAddrSegmentFieldPack.IsNull) ||
                        (v != null && m_ipAddrSegmentFieldPack.IsNull) ||
                        (v != null && !v.Equals(m_ipAddrSegmentFieldPack.Value)))
                    {
                        m_ipAddrSegmentFieldPack.Value = v;

                        // Selection jumps to the first editable field only when the value switches
                        // between null and non-null.
                        if ((isNull && !m_ipAddrSegmentFieldPack.IsNull) ||
                            (!isNull && m_ipAddrSegmentFieldPack.IsNull))
                        {
                            this.SelectFirstEditableField();
                        }
                    }
                }
                finally
                {
                    // Resetting the guard in finally keeps the Value setter usable even if writing
                    // to the pack throws.
                    this.m_modifyingValueByCode = false;
                }
            }
        }

        public event EventHandler ValueChanged
        {
            add
            {
                // Delegate.Combine and Delegate.Remove accept null, so the first add and the last
                // remove need no special case.
                m_valueChanged = (EventHandler)Delegate.Combine(m_valueChanged, value);
            }
            remove
            {
                m_valueChanged = (EventHandler)Delegate.Remove(m_valueChanged, value);
            }
        }

        //--------------
        // Methods
        //--------------

        public override string GetText()
        {
            if (this.Value == null)
            {
                return "";
            }
            else
            {
                return base.GetText();
            }
        }

        protected virtual void OnValueChanged(FieldPack fieldPack, EventArgs eventargs)
        {
            // base.Text is updated before handlers run, so subscribers see the new text. The
            // sender they receive is the field pack, not the editor.
            base.Text = this.GetText();

            if (m_valueChanged != null)
            {
                m_valueChanged(fieldPack, eventargs);
            }
        }

        void m_ipAddrSegmentFieldPackValueChanged(object sender, EventArgs e)
        {
            this.OnValueChanged((FieldPack)sender, e);
        }

        //--------------------
        // Text
        //--------------------

        /// <summary>
        /// Gets or sets the text in the FieldPackEditor.
        /// </summary>
        [RefreshProperties(RefreshProperties.All), Category("Data")]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // Concern that in ValueChanged user will assign a new value to the property
                // Text
                if (this.m_setTextInProgress)
                {
                    return;
                }

                // A null string is treated as "", so the checks below never dereference null.
                if (value == null)
                {
                    value = "";
                }

                this.m_setTextInProgress = true;

                // Empty text or NullString clears the value. Execution then falls through to the
                // regex, where "" finds no match and sets null again, which changes nothing.
                if (value.Length == 0 || value.Equals(this.NullString))
                {
                    this.Value = null;
                    base.Text = value;

                    if (!this.m_modifyingValueByCode)
                    {
                        this.m_bModifyingByCode = true;
                    }
                }

                Regex r = new Regex(@"(\d{1,3})\.(\d{1,3})\.(\d{1,3})\.(\d{1,3})");
                MatchCollection m = r.Matches(value);

                if (m.Count == 1 && OctetsInRange(m[0]))
                {
                    uint address = 0;
                    address += Convert.ToUInt32(m[0].Groups[1].Value) << 24;
                    address += Convert.ToUInt32(m[0].Groups[2].Value) << 16;
                    address += Convert.ToUInt32(m[0].Groups[3].Value) << 8;
                    address += Convert.ToUInt32(m[0].Groups[4].Value);

                    this.Value = address;
                    // Assigning Value may already have set base.Text to the formatted address
                    // through OnValueChanged; this line then overwrites it with the input string
                    // as typed.
                    base.Text = value;
                }
                else
                {
                    // base.Text isn't assigned on this path, so it keeps whatever OnValueChanged
                    // last wrote.
                    this.Value = null;
                }

                if (!this.m_modifyingValueByCode)
                {
                    this.m_bModifyingByCode = true;
                }

                this.m_setTextInProgress = false;
            }
        }

        private static bool OctetsInRange(Match match)
        {
            // Each of groups 1–4 must be at most 255. The regex allows at most three digits, so a
            // group never exceeds 999 and the conversion cannot overflow.
            for (int i = 1; i <= 4; i++)
            {
                if (Convert.ToUInt32(match.Groups[i].Value) > 255)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Sets the limits of the numeric field designated by fieldNumber.
        /// </summary>
        [CLSCompliant(false)]
        public void SetFieldRange(int fieldNumber, uint minValue, uint maxValue)
        {
            // fieldNumber is zero-based while the field names are one-based, so field 0 is looked
            // up as "IpAddrSegmentField1".
            NumericField f = (NumericField)m_ipAddrSegmentFieldPack.GetField(OctetField.FieldNamePrefix + (fieldNumber + 1));
            uint v = Convert.ToUInt32(f.Value);

            // The new range is applied only if the field's current value already lies inside it;
            // otherwise the call changes nothing.
            if (v >= minValue && v <= maxValue)
            {
                f.MinValue = (int)minValue;
                f.MaxValue = (int)maxValue;
            }
        }

        /// <summary>
        /// Sets the values in the IP address.
        /// </summary>
        public void SetAddress(byte field0, byte field1, byte field2, byte field3)
        {
            uint address = 0;
            // Big-endian packing: (192, 168, 1, 10) gives 3221225472 + 11010048 + 256 + 10 =
            // 3232235786.
            address += ((uint)field0) << 24;
            address += ((uint)field1) << 16;
            address += ((uint)field2) << 8;
            address += (uint)field3;

            SetAddress(address);
        }

        /// <summary>
        /// Sets the values in the IP address.
        /// </summary>
        [CLSCompliant(false)]
        public void SetAddress(uint value)
        {
            this.Value = value;
        }

        /// <summary>
        /// Gets the address in the IP address control.
        /// </summary>
        [CLSCompliant(false)]
        public uint GetAddress()
        {
            // Value must hold a boxed uint; unboxing throws when it is null or boxed as another
            // type.
            return (uint)this.Value;
        }

        /// <summary>
        /// Gets the values in the IP address.
        /// </summary>
        public void GetAddress(
            out byte field0,
            out byte field1,
            out byte field2,
            out byte field3)
        {
            uint uiValue = GetAddress();

            // The masks and shifts undo the packing, so 3232235786 yields 192, 168, 1 and 10.
            field0 = (byte)((uiValue & 0xff000000) >> 24);
            field1 = (byte)((uiValue & 0x00ff0000) >> 16);
            field2 = (byte)((uiValue & 0x0000ff00) >> 8);
            field3 = (byte)(uiValue & 0x000000ff);
        }

        public void ClearAddress()
        {
            // Calling this always throws; assigning Value = null or Text = "" is what clears the
            // address.
            throw new NotSupportedException();
        }
    }
}
