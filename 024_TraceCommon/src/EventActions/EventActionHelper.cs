/*
 * Looks up a custom field's current stored value and returns it as a string, for use as the
 * previous value of a change event. It returns null in several cases: the rule engine setting is
 * off, the field or its type is unknown, no value is stored, or the lookup throws. With a
 * transaction, it reads through the transaction's connection using static data access calls.
 * Without one, it builds a data access object from the connection string.
 */
using System;
using System.Data.SqlClient;
using Trace.Common.CustomFields.DataAccess;
using Trace.Common.CustomFields.Models;
using LandaRen.Core;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;

namespace Trace.Common.EventActions
{
    public static class EventActionHelper
    {
        /// <summary>
        /// Separate from the engine's flag but read from the same setting, once per process, and
        /// shared by all callers.
        /// </summary>
        private static bool? _isRuleSystemEnabled;

        public static string GetExistingCustomFieldValueAsString(int fieldId, int trackingNumber, int patientNumber, string aldavoConnectionString, string fieldType = null, SqlTransaction transaction = null)
        {
            try
            {
                // The setting is read on the first call. If reading it throws, the exception is
                // logged and null is returned, the flag stays unset, and the next call tries
                // again.
                if (!_isRuleSystemEnabled.HasValue)
                {
                    ApplicationConfig appConfig = new ApplicationConfig(new Server());
                    _isRuleSystemEnabled = Change.ToBool(appConfig.GetSettingValue(ApplicationConfigTypes.General, "IS_RULE_ENGINE_ENABLED", "false"), false);
                }

                if (!_isRuleSystemEnabled.Value)
                {
                    return null;
                }

                if (transaction != null)
                {
                    // A fieldType passed in by the caller skips this lookup, and a field with no
                    // row returns null.
                    if (fieldType == null)
                    {
                        // Get the field type from the database
                        CustomFieldsAssignedtem customField = CustomFieldsDataAccess.GetSingleField(transaction, fieldId);

                        if (customField == null)
                        {
                            return null;
                        }

                        fieldType = customField.FieldType;
                    }

                    // ToUpper makes the match case-insensitive, so "t" reads as text, and S and L
                    // share the dropdown lookup. Date, boolean and numeric values are converted
                    // with ToString and stay null when nothing is stored. A date's text follows
                    // the current culture's format.
                    switch (fieldType.ToUpper())
                    {
                        case "T":
                            return CustomFieldsDataAccess.GetText(fieldId, trackingNumber, patientNumber, transaction.Connection, transaction);

                        case "D":
                            return CustomFieldsDataAccess.GetDate(fieldId, trackingNumber, patientNumber, transaction.Connection, transaction)?.ToString();

                        case "B":
                            return CustomFieldsDataAccess.GetBoolean(fieldId, trackingNumber, patientNumber, transaction.Connection, transaction)?.ToString();

                        case "S":
                        case "L":
                            return CustomFieldsDataAccess.GetDropdown(fieldId, trackingNumber, patientNumber, transaction.Connection, transaction);

                        case "N":
                            return CustomFieldsDataAccess.GetNumeric(fieldId, trackingNumber, patientNumber, transaction.Connection, transaction)?.ToString();

                        default:
                            Log.LogDetail(ApplicationEnum.AldavoAdmin, "EventActionHelper.GetExistingCustomFieldValueAsString", $"Unexpected custom field type of '{fieldType}' passed in, unable to find matching custom field.", null, System.Diagnostics.TraceEventType.Warning);
                            return null;
                    }
                }

                // Reached only without a transaction, so the transaction passed to the getters
                // below is always null.
                CustomFieldsDataAccess cfDataAccess = new CustomFieldsDataAccess(aldavoConnectionString);

                if (fieldType == null)
                {
                    // Get the field type from the database
                    CustomFieldsAssignedtem customField = cfDataAccess.GetSingleField(fieldId);

                    if (customField == null)
                    {
                        return null;
                    }

                    fieldType = customField.FieldType;
                }

                switch (fieldType.ToUpper())
                {
                    case "T":
                        return cfDataAccess.GetText(fieldId, trackingNumber, patientNumber, transaction);

                    case "D":
                        return cfDataAccess.GetDate(fieldId, trackingNumber, patientNumber, transaction)?.ToString();

                    case "B":
                        return cfDataAccess.GetBoolean(fieldId, trackingNumber, patientNumber, transaction)?.ToString();

                    case "S":
                    case "L":
                        return cfDataAccess.GetDropdown(fieldId, trackingNumber, patientNumber, transaction);

                    case "N":
                        return cfDataAccess.GetNumeric(fieldId, trackingNumber, patientNumber, transaction)?.ToString();

                    default:
                        Log.LogDetail(ApplicationEnum.AldavoAdmin, "EventActionHelper.GetExistingCustomFieldValueAsString", $"Unexpected custom field type of '{fieldType}' passed in, unable to find matching custom field.", null, System.Diagnostics.TraceEventType.Warning);
                        return null;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one in the setting lookup, is logged with the tracking
                // number and then falls through to return null.
                Log.LogException(ApplicationEnum.AldavoAdmin, "EventActionHelper.GetExistingCustomFieldValueAsString", "Unable to lookup previous custom field value. See detail.", trackingNumber, ex);
            }

            return null;
        }
    }
}
