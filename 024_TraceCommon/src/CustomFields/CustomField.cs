/*
 * Loads custom field definitions through CustomFieldsDataAccess and turns each returned row into a
 * CustomField. Each public lookup builds a new data-access object from the connection string after
 * passing it through SanitizeConnectionString, then sends its rows through LoadFromRow, so every
 * result gets the same null handling and empty-string defaults. Nothing is cached between calls.
 */
using System.Collections.Generic;
using Trace.Common.CustomFields.DataAccess;
using Trace.Common.CustomFields.Models;
using LandaRen.Core.Utilities;

namespace Trace.Common.CustomFields
{
    public class CustomField
    {
        public int FieldID { get; set; }
        public string FieldType { get; set; }
        public string FieldName { get; set; }
        public string DefaultValue { get; set; }
        public bool IsRequired { get; set; }
        public string RecordType { get; set; }

        /// <summary>
        /// Returns null when the data layer gives back no row, because LoadFromRow passes null
        /// through.
        /// </summary>
        public static CustomField GetCustomFieldByID(int fieldId, string connectionString) =>
            LoadFromRow(new CustomFieldsDataAccess(connectionString.SanitizeConnectionString()).GetSingleField(fieldId));

        public static List<CustomField> GetCustomFieldsByUser(string userId, string connectionString)
        {
            var retVal = new List<CustomField>();
            var conFieldList = new CustomFieldsDataAccess(connectionString.SanitizeConnectionString()).GetFieldList(userId);

            // Null rows are skipped, so the list holds only populated fields and is empty, not
            // null, when no row comes back.
            foreach (var field in conFieldList)
            {
                var myField = LoadFromRow(field);
                if (myField != null)
                {
                    retVal.Add(myField);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Works like GetCustomFieldsByUser, except that the rows come from the team-based query.
        /// </summary>
        public static List<CustomField> GetCustomFieldsByTeam(string teamId, string connectionString)
        {
            var retVal = new List<CustomField>();
            var conFieldList = new CustomFieldsDataAccess(connectionString.SanitizeConnectionString()).GetConfirmationFieldListByTeam(teamId);

            foreach (var field in conFieldList)
            {
                var myField = LoadFromRow(field);
                if (myField != null)
                {
                    retVal.Add(myField);
                }
            }
            return retVal;
        }

        /// <summary>
        /// DefaultValue and RecordType become string.Empty when null or empty, while FieldName and
        /// FieldType are copied unchanged and may stay null.
        /// </summary>
        private static CustomField LoadFromRow(CustomFieldsAssignedtem field)
        {
            if (field == null)
            {
                return null;
            }

            return new CustomField
            {
                DefaultValue = string.IsNullOrEmpty(field.DefaultValue) ? string.Empty : field.DefaultValue,
                FieldID = field.FieldID,
                FieldName = field.FieldName,
                FieldType = field.FieldType,
                IsRequired = field.Required,
                RecordType = string.IsNullOrEmpty(field.RecordType) ? string.Empty : field.RecordType
            };
        }
    }
}
