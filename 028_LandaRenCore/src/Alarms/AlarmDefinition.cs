/*
 * Holds one alarm's settings and offers static calls that pass straight to AlarmsDataAccess for
 * saving, lookups and single-field updates, each taking the connection string to use. The two list
 * readers fetch a typed table of definition rows, turn each row into an AlarmDefinition through
 * LoadDefinitionFromRow, and dispose the table once the rows are copied. Saving branches on
 * AlarmType: library alarms are written only when their Guid is not stored yet, and SQL alarms are
 * written on every call.
 */
namespace LandaRen.Core.Alarms
{
    using System;
    using System.Collections.Generic;
    using LandaRen.Core.Alarms.DataAccess;

    public class AlarmDefinition
    {
        public Guid AlarmGuid { get; set; }
        public AlarmTypes AlarmType { get; set; }
        public string AlarmID { get; set; }
        public string AlarmSource { get; set; }
        public string AlarmMessage { get; set; }
        public string SQLScript { get; set; }
        public int ThresholdValue { get; set; }
        public bool SupportsParameters { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// LoadDefinitionFromRow does not set this, so definitions from the list readers carry null
        /// here; AlarmParameter.GetAlarmParameters reads the parameters by AlarmGuid.
        /// </summary>
        public List<AlarmParameter> AlarmParameters { get; set; }

        public static void LogUpdate(AlarmTypes alarmType, int serverID, DateTime dateUpdated, string connectionString)
        {
            AlarmsDataAccess.LogUpdate(alarmType, serverID, dateUpdated, connectionString);
        }

        public static void SaveAlarmDefinition(AlarmDefinition alarmDefinition, string connectionString)
        {
            // Any AlarmType other than Library or SQL falls through the switch, and nothing is
            // written.
            switch (alarmDefinition.AlarmType)
            {
                case AlarmTypes.Library:
                    // A library alarm is inserted once: if its Guid already exists, the call
                    // returns without touching the stored row, so later changes to that definition
                    // are not written by this method.
                    if (AlarmExists(alarmDefinition.AlarmGuid, connectionString))
                        return;
                    AlarmsDataAccess.SaveAlarmDefinition(alarmDefinition, connectionString);
                    break;
                case AlarmTypes.SQL:
                    // SQL alarms skip the existence check and go to the data layer every time.
                    AlarmsDataAccess.SaveAlarmDefinition(alarmDefinition, connectionString);
                    break;
            }
        }

        /// <summary>
        /// This only updates the SQL alarm's SQLScript property.
        /// The purpose of this method is so alarms can be updated without having to save IsActive and ThresholdValue.
        /// (Why, you might ask? Because the GUI relys on the server name for saving these settings and the server name might not match the alarm's ID.
        /// </summary>
        public static void SaveAlarmDefinitionViaUpdate(AlarmDefinition alarmDefinition, string connectionString)
        {
            // Definitions of any other type are ignored without error.
            if(alarmDefinition.AlarmType == AlarmTypes.SQL)
                AlarmsDataAccess.SaveAlarmDefinitionViaUpdate(alarmDefinition, connectionString);
        }

        public static bool AlarmExists(Guid alarmGuid, string connectionstring)
        {
            return AlarmsDataAccess.AlarmExists(alarmGuid, connectionstring);
        }

        public static int GetAlarmThresholdValue(Guid alarmGuid, string connectionstring)
        {
            return AlarmsDataAccess.GetAlarmThresholdValue(alarmGuid, connectionstring);
        }

        public static bool GetAlarmIsActiveStatus(Guid alarmGuid, string connectionstring)
        {
            return AlarmsDataAccess.GetAlarmIsActiveStatus(alarmGuid, connectionstring);
        }

        public static void UpdateAlarmThresholdValue(Guid alarmGuid, int thresholdValue, string connectionstring)
        {
            AlarmsDataAccess.UpdateAlarmThresholdValue(alarmGuid, thresholdValue, connectionstring);
        }

        public static void UpdateAlarmIsActiveStatus(Guid alarmGuid, bool isActive, string connectionstring)
        {
            AlarmsDataAccess.UpdateAlarmIsActiveStatus(alarmGuid, isActive, connectionstring);
        }

        public static List<AlarmDefinition> GetAlarmDefinitionsByType(AlarmTypes alarmType, string connectionstring)
        {
            var returnValue = new List<AlarmDefinition>();

            // The table is disposed when the using block ends, but each row has already been
            // copied into a new object, so the returned list does not depend on it.
            using (var table = AlarmsDataAccess.GetAlarmDefinitionsByType(alarmType, connectionstring))
            {
                foreach (var row in table)
                {
                    var def = LoadDefinitionFromRow(row);

                    // Null results from LoadDefinitionFromRow are dropped; an empty table yields
                    // an empty list, not null.
                    if (def != null)
                    {
                        returnValue.Add(def);
                    }
                }
            }

            return returnValue;
        }

        public static List<AlarmDefinition> GetActiveAlarmDefinitionsByType(AlarmTypes alarmType, string connectionstring)
        {
            var returnValue = new List<AlarmDefinition>();

            // No filtering happens here; which rows count as active is decided by
            // AlarmsDataAccess.GetActiveAlarmDefinitionsByType.
            using (var table = AlarmsDataAccess.GetActiveAlarmDefinitionsByType(alarmType, connectionstring))
            {
                foreach (var row in table)
                {
                    var def = LoadDefinitionFromRow(row);

                    if (def != null)
                    {
                        returnValue.Add(def);
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Replaces null columns with defaults: a missing message or script becomes an empty
        /// string, a missing threshold becomes 0, and a missing SupportsParameters or IsActive
        /// becomes false. For example, a row with a null ThresholdValue and a null IsActive gives
        /// ThresholdValue 0 and IsActive false. AlarmType is cast straight from the column value.
        /// </summary>
        private static AlarmDefinition LoadDefinitionFromRow(Alarms.DataAccess.AlarmsDataSet.AlarmDefinitionsRow row)
        {
            if (row == null)
                return null;

            return new AlarmDefinition
                       {
                           AlarmGuid = row.AlarmGuid,
                           AlarmType = (AlarmTypes)row.AlarmType,
                           AlarmID = row.AlarmID,
                           AlarmSource = row.AlarmSource,
                           AlarmMessage = row.IsAlarmMessageNull() ? string.Empty : row.AlarmMessage,
                           SQLScript = row.IsSQLScriptNull() ? string.Empty : row.SQLScript,
                           ThresholdValue = row.IsThresholdValueNull() ? 0 : row.ThresholdValue,
                           SupportsParameters = !row.IsSupportsParametersNull() && row.SupportsParameters,
                           IsActive = !row.IsIsActiveNull() && row.IsActive
                       };
        }
    }
}
