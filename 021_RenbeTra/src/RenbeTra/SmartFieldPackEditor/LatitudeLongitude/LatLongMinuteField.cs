/*
 * Minute part of a latitude/longitude, a two-character number from 0 to 59. Outside editing in a
 * fixed-width pack it is zero-padded, so 7 shows as "07".
 */
using System;

using System.Windows.Forms;

namespace RenbeTra.SmartFieldPackEditor.LatitudeLongitude
{
    /// <summary>
    /// Summary description for MinuteField.
    /// </summary>
    public class LatLongMinuteField : NumericField
    {
        public static readonly string FieldName = "MinuteField";

        public LatLongMinuteField()
            : base(FieldName, 2, 0, 59)
        {
        }

        public override string Text
        {
            get
            {
                if (!EditionInProgress && this.OwnerFieldPack.FixedWidth)
                    return String.Format("{0:D2}", Value);
                else
                    return base.Text;
            }
        }
    }
}
