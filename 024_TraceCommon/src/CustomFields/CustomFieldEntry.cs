/*
 * Holds one custom field's definition together with its saved value, with a separate nullable slot
 * for each kind of value. SetFieldType turns a one-letter type code into FieldTypeEnum, and
 * DeepCopy gives an independent copy.
 */
using System;

namespace Trace.Common.CustomFields
{
	[Serializable]
	public class CustomFieldEntry
	{
        public FieldTypeEnum FieldType { get; set; }
        public int FieldID { get; set; }
        public string DocumentIndexingName { get; set; }
        public string Label { get; set; }

        public bool? SavedBoolValue { get; set; }
        public string SavedTextValue { get; set; }
        public double? SavedNumberValue { get; set; }
        public string SavedDropDownValue { get; set; }
        public DateTime? SavedDateValue { get; set; }
        public string DefaultValue { get; set; }
        public bool IsRequired { get; set; }
        public bool IsFieldBlank { get; set; }
        public string RecordType { get; set; }

		/// <summary>
		/// A copy with the same field and values; every member is a value or an immutable string,
		/// so a member-wise copy shares nothing with the original.
		/// </summary>
		public CustomFieldEntry DeepCopy() => (CustomFieldEntry)MemberwiseClone();

		/// <summary>
		/// Matching is exact and case-sensitive, so "S" gives Dropdown. A lowercase "s", null or
		/// any unlisted code matches no case, and FieldType keeps whatever value it already had.
		/// </summary>
		public void SetFieldType(string type)
		{
			switch (type)
			{
				case "S":
					FieldType = FieldTypeEnum.Dropdown;
					break;
				case "B":
					FieldType = FieldTypeEnum.Boolean;
					break;
				case "T":
					FieldType = FieldTypeEnum.Text;
					break;
				case "A":
					FieldType = FieldTypeEnum.DateTime;
					break;
				case "D":
					FieldType = FieldTypeEnum.Date;
					break;
				case "N":
					FieldType = FieldTypeEnum.Number;
					break;
				case "L":
					FieldType = FieldTypeEnum.LargeList;
					break;
				case "C":
					FieldType = FieldTypeEnum.Connector;
					break;
			}
        }
	}
}
