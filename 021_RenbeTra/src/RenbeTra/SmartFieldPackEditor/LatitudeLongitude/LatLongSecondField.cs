/*
 * Seconds part of a latitude/longitude, a two-character number from 0 to 59. In a fixed-width
 * pack, outside editing, it is shown with two digits, so 4 appears as "04".
 */
using System;

using System.Windows.Forms;

namespace RenbeTra.SmartFieldPackEditor.LatitudeLongitude
{
    /// <summary>
    /// Summary description for SecondField.
    /// </summary>
    public class LatLongSecondField : NumericField
    {
        public static readonly string FieldName = "SecondField";

        public LatLongSecondField()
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
