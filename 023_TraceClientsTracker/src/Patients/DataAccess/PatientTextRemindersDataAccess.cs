using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using LandaRen.Core.Utilities;

namespace Trace.Clients.Tracker.Patients.DataAccess
{
    /// <summary>
    /// The mobile numbers that patient text reminders are sent to.
    /// </summary>
    public class PatientTextRemindersDataAccess
    {
        public PatientTextRemindersDataAccess(string connectionString)
        {
            ConnectionString = connectionString.SanitizeConnectionString();
        }

        private string ConnectionString { get; }

        /// <summary>
        /// The HL7 mobile number of the visit, or null when it has none.
        /// </summary>
        public string GetMobileNumber(int visitId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<PatientMobileNumber>("PatientMobileNumbers_Retrieve", new { VisitId = visitId },
                    commandType: CommandType.StoredProcedure).FirstOrDefault()?.MobileNumber;
            }
        }
    }
}
