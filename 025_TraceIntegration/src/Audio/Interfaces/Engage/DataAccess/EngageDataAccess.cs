namespace Trace.Integration.Audio.Interfaces.Engage.DataAccess {
    using System.Linq;
    using System.Data;
    using System.Data.SqlClient;
    using System.Collections.Generic;

    using Dapper;

    /// <summary>
    /// This class has database access functions needed to support the Engage interface manager of the audio wrapper service. 
    /// </summary>
    public static class EngageDataAccess {

        /// <summary>
        /// Retrieves a list of all Engage agent/user IDs the trace database references.
        /// </summary>
        /// <param name="aldavoDb"></param>
        /// <returns></returns>
        internal static List<string> GetEngageAgentIdList (string aldavoDb) {
            string query = @"SELECT DeviceID FROM CallCopyUserLookup";

            using (var conn = new SqlConnection(aldavoDb)) {
                return conn.Query<string>(query,
                    commandType: CommandType.Text).ToList();
            }
        }

        /// <summary>
        /// Retrieves the first linked Trace userid reference for a given Engage user/agent based on the CallCopyUserLookup table.
        /// </summary>
        /// <param name="engageAgentId"></param>
        /// <param name="aldavoDb"></param>
        /// <returns></returns>
        internal static string GetTraceUserFromMapping(string engageAgentId, string aldavoDb) {
            // A device may map to several users; ORDER BY makes the chosen user fixed, namely the
            // lowest UserID. Null is returned when the device has no mapping.
            string query = 
                @"SELECT
                    TOP 1 UserID
                FROM CallCopyUserLookup
                WHERE DeviceID = @AgentID
                ORDER BY UserID";

            using (var conn = new SqlConnection(aldavoDb)) {
                return conn.Query<string>(query,
                    new { AgentID = engageAgentId },
                    commandType: CommandType.Text).FirstOrDefault();
            }
        }

        /// <summary>
        /// This query retrieves incomplete audio records from the Engage database.
        /// </summary>
        /// <param name="agentIdList"></param>
        /// <param name="engageConnectionString"></param>
        /// <param name="maxRecordPerPool"></param>
        /// <returns></returns>
        internal static List<EngageAudioRecord> GetEngageRecordsToProcess(List<string> agentIdList, string engageConnectionString, int maxRecordPerPool) {
            // An empty list is returned first because a Dapper list expansion with no items would
            // produce an empty IN clause.
            if(agentIdList.Count == 0) { return new List<EngageAudioRecord>(); }

            // The count is formatted in as an int, so no string value enters the SQL text. The
            // agent list is passed as a Dapper list parameter.
            var query = string.Format(@"SELECT 
                                            TOP {0} 
                                            DN AS UserAgent, 
                                            Dur, 
                                            Time, 
                                            EndTime, 
                                            uid, 
                                            CallDuration,
                                            PORT 
                                        FROM Records 
                                        WHERE 
                                            (DN IN @AgentIds) 
                                            AND (Generic16 = '' OR Generic16 IS NULL) 
                                            AND (uid <> '' AND uid IS NOT NULL)
                                            AND (Dur > 0)
                                        ORDER BY Time ASC", maxRecordPerPool);

            using (var conn = new SqlConnection(engageConnectionString)) {
                return conn.Query<EngageAudioRecord>(query,
                    new { AgentIds = agentIdList },
                    commandType: CommandType.Text).ToList();
            }
        }

        /// <summary>
        /// This method updates the Engage database, flagging a given record as complete.
        /// </summary>
        /// <param name="status"></param>
        /// <param name="statusDescription"></param>
        /// <param name="recordingId"></param>
        /// <param name="engageConnectionString"></param>
        internal static void CloseEngageRecord(string status, string statusDescription, string recordingId, string engageConnectionString) {
            using (var conn = new SqlConnection(engageConnectionString)) {
                // The status is written to Generic16, the description to Generic15 and a
                // "g"-format local time to Generic14. All rows with the given uid are updated.
                conn.Execute(@"UPDATE Records SET Generic16 = @Status, Generic15 = @StatusDescription, Generic14 = @TimeStamp WHERE uid = @RecordingID",
                    new {
                        Status = status,
                        StatusDescription = statusDescription,
                        TimeStamp = System.DateTime.Now.ToString("g"),
                        RecordingID = recordingId
                    },
                    commandType: CommandType.Text);
            }
        }
    }
}
