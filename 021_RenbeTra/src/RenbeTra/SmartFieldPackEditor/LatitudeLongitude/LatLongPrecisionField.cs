/*
 * Fractional digits of a latitude/longitude, with a width set by the MaxChars argument. Committed
 * values display zero-padded to that width and always left-aligned. Committing scales the typed
 * number by the positions not yet typed before passing it to the owning pack.
 */
using System;

using System.Windows.Forms;

namespace RenbeTra.SmartFieldPackEditor.LatitudeLongitude
{
    /// <summary>
    /// Summary description for LatLongPrecisionField.
    /// </summary>

    public class LatLongPrecisionField : NumericField
    {
        public static readonly string FieldName = "PrecisionField";

        /// <summary>
        /// The upper bound is the largest number with MaxChars digits. For example, MaxChars 3
        /// gives 0 through 999.
        /// </summary>
        public LatLongPrecisionField(int MaxChars)
            : base(FieldName, MaxChars, 0, (int) Math.Pow(10, MaxChars) - 1)
        {
        }

        public override string Text
        {
            get
            {
                if (EditionInProgress)
                    return base.Text;
                else
                {
                    // Builds a custom format of MaxChars zeros. With 3, the format is "{0:000}"
                    // and value 7 displays as "007".
                    string s = new string('0', MaxChars);
                    s = "{0:" + s + "}";
                    return String.Format(s, Value);
                }
            }
        }

        public override TextAlignments TextAlignment
        {
            get
            {
                // Always aligned left
                return Field.TextAlignments.Left;
            }
        }

        protected override void CommitChanges()
        {
            // Worked example: with MaxChars 3 and CurrentTypePos 1, an edit value of 5 is sent as
            // 5 × 10^2 = 500. When CurrentTypePos equals MaxChars, the value is sent unscaled.
            OwnerFieldPack.ComputeAndSetValueFromField(
                this, ValueCurrentlyInEdition *
                (int)Math.Pow(10, this.MaxChars - this.CurrentTypePos));
            EditionInProgress = false;
        }
    }
}
