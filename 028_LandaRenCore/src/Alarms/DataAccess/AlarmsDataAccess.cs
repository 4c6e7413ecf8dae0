using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using LandaRen.Core.Utilities;

namespace LandaRen.Core.Alarms.DataAccess
{
    /// <summary>
    /// Alarm definitions, parameters, deprecations and the per-server update log of the main
    /// database, through the Alarm* procedures.
    /// </summary>
    public static class AlarmsDataAccess
    {
        public static void LogUpdate(AlarmTypes alarmType, int serverID, DateTime dateUpdated, string connectionString)
        {
            using var connection = Open(connectionString);
            connection.Execute("AlarmUpdates_LogUpdate",
                new { AlarmType = (int)alarmType, ServerID = serverID, DateUpdated = dateUpdated },
                commandType: CommandType.StoredProcedure);
        }

        public static void SaveAlarmDefinition(AlarmDefinition alarmDefinition, string connectionString)
        {
            using var connection = Open(connectionString);
            connection.Execute("AlarmDefinitions_Save",
                new
                {
                    alarmDefinition.AlarmGuid,
                    AlarmType = (int)alarmDefinition.AlarmType,
                    alarmDefinition.AlarmID,
                    alarmDefinition.AlarmSource,
                    alarmDefinition.AlarmMessage,
                    alarmDefinition.SQLScript,
                    alarmDefinition.ThresholdValue,
                    alarmDefinition.SupportsParameters,
                    alarmDefinition.IsActive
                }, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Writes only the alarm's SQLScript, leaving its threshold and active flag as stored.
        /// </summary>
        public static void SaveAlarmDefinitionViaUpdate(AlarmDefinition alarmDefinition, string connectionString)
        {
            using var connection = Open(connectionString);
            connection.Execute("AlarmDefinitions_UpdateScript",
                new { alarmDefinition.AlarmGuid, alarmDefinition.SQLScript },
                commandType: CommandType.StoredProcedure);
        }

        public static bool AlarmExists(Guid alarmGuid, string connectionString)
        {
            using var connection = Open(connectionString);
            return connection.Query<bool>("AlarmDefinitions_Exists", new { AlarmGuid = alarmGuid },
                commandType: CommandType.StoredProcedure).SingleOrDefault();
        }

        public static int GetAlarmThresholdValue(Guid alarmGuid, string connectionString)
        {
            using var connection = Open(connectionString);
            return connection.Query<int?>("AlarmDefinitions_GetThresholdValue", new { AlarmGuid = alarmGuid },
                commandType: CommandType.StoredProcedure).SingleOrDefault() ?? 0;
        }

        public static bool GetAlarmIsActiveStatus(Guid alarmGuid, string connectionString)
        {
            using var connection = Open(connectionString);
            return connection.Query<bool?>("AlarmDefinitions_GetIsActive", new { AlarmGuid = alarmGuid },
                commandType: CommandType.StoredProcedure).SingleOrDefault() ?? false;
        }

        public static void UpdateAlarmThresholdValue(Guid alarmGuid, int thresholdValue, string connectionString)
        {
            using var connection = Open(connectionString);
            connection.Execute("AlarmDefinitions_UpdateThresholdValue", new { AlarmGuid = alarmGuid, ThresholdValue = thresholdValue },
                commandType: CommandType.StoredProcedure);
        }

        public static void UpdateAlarmIsActiveStatus(Guid alarmGuid, bool isActive, string connectionString)
        {
            using var connection = Open(connectionString);
            connection.Execute("AlarmDefinitions_UpdateIsActive", new { AlarmGuid = alarmGuid, IsActive = isActive },
                commandType: CommandType.StoredProcedure);
        }

        public static AlarmsDataSet.AlarmDefinitionsDataTable GetAlarmDefinitionsByType(AlarmTypes alarmType, string connectionString)
        {
            return Fill(new AlarmsDataSet.AlarmDefinitionsDataTable(), "AlarmDefinitions_GetByType", new { AlarmType = (int)alarmType }, connectionString);
        }

        public static AlarmsDataSet.AlarmDefinitionsDataTable GetActiveAlarmDefinitionsByType(AlarmTypes alarmType, string connectionString)
        {
            return Fill(new AlarmsDataSet.AlarmDefinitionsDataTable(), "AlarmDefinitions_GetActiveByType", new { AlarmType = (int)alarmType }, connectionString);
        }

        public static AlarmsDataSet.AlarmParametersDataTable GetAlarmParameters(Guid alarmGuid, string connectionString)
        {
            return Fill(new AlarmsDataSet.AlarmParametersDataTable(), "AlarmParameters_GetForAlarm", new { AlarmGuid = alarmGuid }, connectionString);
        }

        public static void SaveAlarmParameter(AlarmParameter alarmParameter, string connectionString)
        {
            using var connection = Open(connectionString);
            connection.Execute("AlarmParameters_Save",
                new { alarmParameter.ParameterID, alarmParameter.AlarmGuid, alarmParameter.ParameterName, alarmParameter.ParameterValue },
                commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Null when the alarm has no deprecation row.
        /// </summary>
        public static AlarmDeprecation GetAlarmDeprecation(Guid alarmGuid, string connectionString)
        {
            using var connection = Open(connectionString);
            return connection.Query<AlarmDeprecation>("AlarmDeprecations_Get", new { AlarmGuid = alarmGuid },
                commandType: CommandType.StoredProcedure).SingleOrDefault();
        }

        public static void MarkAlarmDeprecationAsProcessed(Guid alarmGuid, string connectionString)
        {
            using var connection = Open(connectionString);
            connection.Execute("AlarmDeprecations_MarkAsProcessed", new { AlarmGuid = alarmGuid, DateProcessed = DateTime.Now },
                commandType: CommandType.StoredProcedure);
        }

        private static SqlConnection Open(string connectionString)
        {
            return new SqlConnection(connectionString.SanitizeConnectionString());
        }

        private static T Fill<T>(T table, string procedure, object parameters, string connectionString) where T : DataTable
        {
            using (var connection = Open(connectionString))
            using (var reader = connection.ExecuteReader(procedure, parameters, commandType: CommandType.StoredProcedure))
            {
                table.Load(reader);
            }

            return table;
        }
    }
}
