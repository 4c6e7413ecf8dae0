using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Trace.Common.CustomFields;
using LandaRen.Core.Utilities;

namespace Trace.Integration.Export.Transactions.DataAccess
{
    /// <summary>
    /// Patient data of a queued transaction for the export.
    /// </summary>
    public class PatientDataAccess
    {
        public PatientDataAccess(string connectionString)
        {
            ConnectionString = connectionString.SanitizeConnectionString();
        }

        public string ConnectionString { get; set; }

        /// <summary>
        /// Every row indexed under this patient number; DocType holds the value of the document type
        /// custom field when one is given.
        /// </summary>
        public List<TransferPatientInfoItem> GetPatientInfo(int trackingNumber, int patientNumber, int? docTypeFieldId, FieldTypeEnum? docTypeFieldType)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TransferPatientInfoItem>("TransferQueue_GetPatientInfo",
                    new
                    {
                        TrackingNumber = trackingNumber,
                        PatientNumber = patientNumber,
                        DocTypeFieldID = docTypeFieldId,
                        DocTypeFieldType = (int?)docTypeFieldType
                    },
                    commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// The patient with every standard field, for the XML-only export; null when not indexed.
        /// </summary>
        public TransferPatientInfoItem GetFullPatientInfo(int trackingNumber, int patientNumber)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TransferPatientInfoItem>("TransferQueue_GetFullPatientInfo",
                    new { TrackingNumber = trackingNumber, PatientNumber = patientNumber },
                    commandType: CommandType.StoredProcedure).FirstOrDefault();
            }
        }
    }
}
