/*
 * Holds one search criterion on a custom field, with a separate value slot for each supported
 * kind, and FieldType decides which slot matters. ToString renders only that slot as text.
 * GetFieldType maps a search field format onto the FieldTypeEnum value that picks the slot.
 */
using System;
using System.Globalization;
using Trace.Common;
using Trace.Common.CustomFields;
using LandaRen.Core;
using LandaRen.Core.Utilities;

namespace Trace.Clients.Tracker.Records.Models
{
    [Serializable()]
    public class CustomFieldSearchItem
    {
        public bool IsInclusive { get; set; } //used for searches when determining begin date/begin time - end date/end time constraitns - not used in the most of the other searches

        public FieldTypeEnum FieldType { get; set; }

        public int FieldID { get; set; }

        /// <summary>
        /// ToString shows only BeginDateValue for a date criterion; EndDateValue is not used there.
        /// </summary>
        public DateTime BeginDateValue { get; set; }

        public DateTime EndDateValue { get; set; }

        public double DoubleValue { get; set; }

        public string TextValue { get; set; }

        public bool BooleanValue { get; set; }


        /// <summary>
        /// Picks the value slot by FieldType. Dates are formatted as month/day/year from
        /// BeginDateValue. Dropdown, large list and text return TextValue unchanged, which may be
        /// null. Any unlisted type returns the literal "Error" instead of throwing.
        /// </summary>
        public override string ToString()
        {
            switch (FieldType)
            {
                case FieldTypeEnum.BOOLEAN:
                    return BooleanValue.ToString();
                case FieldTypeEnum.DATE:
                    return BeginDateValue.ToString("MM/dd/yyyy");
                case FieldTypeEnum.DROPDOWN:
                case FieldTypeEnum.LARGELIST:
                case FieldTypeEnum.TEXT:
                    return TextValue;
                case FieldTypeEnum.NUMBER:
                    // When NumUtil.IsInteger accepts the value, Convert.ToInt32 rounds it and
                    // prints it without decimals; it throws OverflowException outside the Int32
                    // range. Otherwise the invariant culture prints the value, so 2.5 stays "2.5"
                    // under any locale.
                    return NumUtil.IsInteger(DoubleValue)
                        ? Convert.ToInt32(DoubleValue).ToString()
                        : DoubleValue.ToString(CultureInfo.InvariantCulture);
                default:
                    return "Error";
            }
        }

        /// <summary>
        /// Phone is searched as text, and Integer and Number both become NUMBER. Any other format
        /// throws ArgumentException naming the format parameter.
        /// </summary>
        public static FieldTypeEnum GetFieldType(SearchFieldFormatEnum format)
        {
            FieldTypeEnum fieldType;
            switch (format)
            {
                case SearchFieldFormatEnum.Text:
                case SearchFieldFormatEnum.Phone:
                    fieldType = FieldTypeEnum.TEXT;
                    break;
                case SearchFieldFormatEnum.Date:
                    fieldType = FieldTypeEnum.DATE;
                    break;
                case SearchFieldFormatEnum.Boolean:
                    fieldType = FieldTypeEnum.BOOLEAN;
                    break;
                case SearchFieldFormatEnum.Dropdown:
                    fieldType = FieldTypeEnum.DROPDOWN;
                    break;
                case SearchFieldFormatEnum.LargeList:
                    fieldType = FieldTypeEnum.LARGELIST;
                    break;
                case SearchFieldFormatEnum.Integer:
                case SearchFieldFormatEnum.Number:
                    fieldType = FieldTypeEnum.NUMBER;
                    break;
                default:
                    throw new ArgumentException(@"Unexpected search field format found!", nameof(format));
            }

            return fieldType;
        }
    }
}
