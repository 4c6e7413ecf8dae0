/*
 * Keeps a fixed table of mapping type IDs and names, with lookups in both directions and rules for
 * which field types each mapping type accepts. ID 1 (DateOfService) is treated differently
 * throughout: it takes only date fields and is the one type not counted as a dimension field.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Trace.Common.CustomFields
{
	public class CustomFieldMapping
    {
        #region Variables

        private static readonly Dictionary<int, string> MappingTypes = new Dictionary<int, string>
        {
            { 1, "DateOfService" },
            { 2, "DocumentType" },
            { 3, "Modality" },
            { 4, "Physician" },
            { 5, "CallBack" },
            { 6, "EpicOrderId" },
            { 7, "Priority" },
            { 8, "FormId" },
            { 9, "ValidationStatus" },
            { 10, "Diagnosis Code" },
            { 11, "Diagnosis Code 2" },
            { 12, "Diagnosis Code 3" },
            { 13, "Diagnosis Code 4" },
            { 14, "Diagnosis Code 5" },
            { 15, "MobilePhoneNumberSms" },
			{ 16, "OrmStatus" },
			{ 17, "Gender" }
		};

        #endregion

        #region Properties

        public int MappingTypeID { get; set; }
        public string MappingType { get; set; }
        public int FieldID { get; set; }
        public string FieldName { get; set; }

        public static int MappingTypeCount => MappingTypes.Count;

        #endregion

        #region Methods

        public static string GetMappingType(int mappingTypeID) => MappingTypes.TryGetValue(mappingTypeID, out string result)
                ? result
                : "Unknown mapping type";

        /// <summary>
        /// Convert.ToInt16 returns 0 for null, which gives "Unknown mapping type". Non-numeric text
        /// throws FormatException, and values outside the short range throw OverflowException.
        /// </summary>
        public static string GetMappingType(string mappingTypeID) => GetMappingType(Convert.ToInt16(mappingTypeID));

        public static int GetMappingTypeId(string mappingTypeName)
        {
            if (string.IsNullOrWhiteSpace(mappingTypeName)) return -1;
            var found = MappingTypes.FirstOrDefault(x => x.Value.Equals(mappingTypeName, StringComparison.OrdinalIgnoreCase));
            // FirstOrDefault returns a default pair (0, null) when no name matches, and no table
            // entry has key 0. For example, "modality" gives 3 and "Foo" gives -1.
            return found.Key != 0 || found.Value != null ? found.Key : -1;
        }

        /// <summary>
        /// Returns 0 only for ID 1, and 1 for every other value, including IDs that are not in the
        /// table.
        /// </summary>
        public static int GetIsDimensionField(int mappingTypeID) => mappingTypeID == 1 ? 0 : 1;

        /// <summary>
        /// Boolean, Number and Connector fields are never mappable. Any ID other than 1, whether
        /// known or not, accepts Dropdown, Text or LargeList.
        /// </summary>
        public static bool CanBeMapped(int mappingTypeID, FieldTypeEnum fieldType) => mappingTypeID == 1 ?
                fieldType == FieldTypeEnum.Date || fieldType == FieldTypeEnum.DateTime :
                fieldType == FieldTypeEnum.Dropdown || fieldType == FieldTypeEnum.Text || fieldType == FieldTypeEnum.LargeList;


        #endregion
    }
}
