/*
 * Longitude version of LatLongFieldPack, with a range of -180.0 to 180.0 and 'E' for values at or
 * above zero and 'W' below zero. RecreateFields rebuilds the full field list in display order:
 * sign, degrees, and then, depending on VisibleFields, minute and second fields with their
 * separators. Next come an optional fractional field sized by Precision and a closing unit symbol.
 * It also sets Resolution. The owning editor, if any, is held in an update block while the fields
 * are rebuilt and is re-laid out afterwards.
 */
using System;

using System.Windows.Forms;

namespace RenbeTra.SmartFieldPackEditor.LatitudeLongitude
{
    /// <summary>
    /// Summary description for LongitudeFieldPack.
    /// </summary>
    public class LongitudeFieldPack : LatLongFieldPack
    {
        public static readonly string FieldPackName = "LongitudeFieldPack";

        public LongitudeFieldPack(LatLongEditor.VisibleFieldsMode visibleFields,
            int precision)
            : base(visibleFields, precision)
        {
            Name = FieldPackName;
        }

        /// <summary>
        /// One static array is shared by every instance and returned directly by SignChars.
        /// </summary>
        static char[] s_signChars = { 'E', 'W' };

        protected override void RecreateFields()
        {
            if (OwnerEditor != null)
                OwnerEditor.BeginUpdate();

            // Clearing first means repeated calls replace the fields instead of appending a second
            // set.
            ClearFields();

            // The decimal constructor takes (lo, mid, hi, isNegative, scale). With 1800 at scale 1
            // this gives -180.0 and 180.0.
            MinValue = new decimal(1800, 0, 0, true, 1);
            MaxValue = new decimal(1800, 0, 0, false, 1);

            AddField(new LatLongSignField());
            AddField(new LatLongDegreeField(180));
            if (VisibleFields != LatLongEditor.VisibleFieldsMode.Deg)
            {
                AddField(new StaticField("°"));
                AddField(new LatLongMinuteField());

                if (VisibleFields == LatLongEditor.VisibleFieldsMode.DegMinSec)
                {
                    AddField(new StaticField("\'"));
                    AddField(new LatLongSecondField());
                }
            }

            if (Precision > 0)
            {
                AddField(new StaticField("."));
                AddField(new LatLongPrecisionField(Precision));

                // The base step is 1/3600 of a degree, divided by 10^Precision. Precision 2 gives
                // 1/360000 of a degree.
                Resolution = 0.0002777777777777777777777778m / (decimal)Math.Pow(10, Precision);
            }
            else
                Resolution = 0.0002777777777777777777777778m;

            // The closing symbol matches the last unit shown. With Deg and Precision 2 the order
            // is sign, degrees, ".", fraction, "°". With DegMinSec it ends in a double quote after
            // the seconds.
            if (VisibleFields == LatLongEditor.VisibleFieldsMode.Deg)
                AddField(new StaticField("°"));
            else if (VisibleFields == LatLongEditor.VisibleFieldsMode.DegMin)
                AddField(new StaticField("\'"));
            else
                AddField(new StaticField("\""));

            UpdateFields();

            if (OwnerEditor != null)
            {
                // Layout is recalculated while updates are still suspended, so the new field set
                // is laid out before EndUpdate.
                OwnerEditor.RecalcLayout();
                OwnerEditor.EndUpdate();
            }
        }

        public override char SignChar
        {
            get
            {
                if ((decimal)Value >= 0)
                    return 'E';
                else
                    return 'W';
            }
        }

        public override char[] SignChars
        {
            get
            {
                return s_signChars;
            }
        }
    }
}
