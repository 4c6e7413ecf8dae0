using Dapper;
using System;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using LandaRen.Core;
using LandaRen.Core.Utilities;

namespace Trace.Common.Patients
{
    public static class PatientRulesHelper
    {
        /// <summary>
        /// Gets the rules validation value for a patient
        /// </summary>
        /// <param name="trackingNumber">Tracking number</param>
        /// <param name="patientNumber">Patient number</param>
        /// <param name="connectionString">Connection string</param>
        /// <returns>Current rules validation value; defaults to true if unable to retrieve</returns>
        public static bool GetCurrentRulesValidationValue(int trackingNumber, int patientNumber, string connectionString)
        {
            // Any failure, including a database error, falls back to true so the caller never
            // receives an exception.
            try
            {
                using (var connection = new SqlConnection(connectionString))
                {
                    // SingleOrDefault throws if the procedure returns more than one row; the catch
                    // below then turns that into true. A NULL value or no row also yields true.
                    return connection.Query<bool?>("VCPatient_GetRuleValidationValue",
                        new { TrackingNumber = trackingNumber, PatientNumber = patientNumber },
                        commandType: CommandType.StoredProcedure).SingleOrDefault() ?? true;
                }
            }
            catch (Exception ex)
            {
                // Log and return true as default
                LandaRen.Core.Utilities.Log.LogException(ApplicationEnum.Web, "PatientRulesHelper.GetCurrentRulesValidationValue", 
                    $"Unable to get rules validation value for TrackNo {trackingNumber}, PatientNo {patientNumber}", trackingNumber, ex,
                    System.Diagnostics.TraceEventType.Error);
                // After a failure true is returned, the same value used when no row comes back.
                return true;
            }
        }
    }
}
