using System.Globalization;

namespace RenbeTra.SmartFieldPackEditor.LatitudeLongitude
{
    /// <summary>
    /// Whole degrees of a latitude or longitude, from 0 to the largest value of the pack (90 or 180).
    /// </summary>
    public class LatLongDegreeField : NumericField
    {
        public static readonly string FieldName = "DegreeField";

        public LatLongDegreeField(int maxDegrees)
            : base(FieldName, maxDegrees.ToString(CultureInfo.InvariantCulture).Length, 0, maxDegrees)
        {
        }
    }
}
