/*
 * One octet of an IP address: a numeric field named by the shared prefix plus its number, with 0
 * to 255 passed as its range, always center-aligned.
 */
namespace RenbeTra.SmartFieldPackEditor.IpAddressPack
{
    internal class OctetField : NumericField
    {
        public static readonly string FieldNamePrefix = "IpAddrSegmentField";

        public OctetField(int fieldNumber)
            : base(FieldNamePrefix + fieldNumber, 3, 0, 0xff)
        {
        }

        public override Field.TextAlignments TextAlignment
        {
            get
            {
                return TextAlignments.Center;
            }
        }
    }
}
