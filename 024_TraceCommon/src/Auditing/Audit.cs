using System.Data;
using System.Data.SqlClient;
using System.Xml;
using Dapper;
using LandaRen.Core;
using LandaRen.Core.Utilities;

namespace Trace.Common.Auditing
{
    /// <summary>
    /// Writes rows of the audit trail through the Auditing_Insert procedure. The xml is the
    /// &lt;Changes&gt; document that describes the change; the tracking number, application and
    /// visit ids are optional.
    /// </summary>
    public static class Audit
    {
        public static void InsertAuditEvent(string connectionString, AuditChangeType changeType, bool isChangingData, string userId, int? trackingNumber,
            ApplicationEnum? application, int? visitId, int? hl7VisitId, XmlNode xml)
        {
            using (var connection = new SqlConnection(connectionString.SanitizeConnectionString()))
            {
                connection.Execute("Auditing_Insert", GetParameters(changeType, isChangingData, userId, trackingNumber, application, visitId, hl7VisitId, xml),
                    commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Writes the row inside the caller's transaction, so it is kept only if that commits.
        /// </summary>
        public static void InsertAuditEvent(SqlTransaction transaction, AuditChangeType changeType, bool isChangingData, string userId, int? trackingNumber,
            ApplicationEnum? application, int? visitId, int? hl7VisitId, XmlNode xml)
        {
            transaction.Connection.Execute("Auditing_Insert", GetParameters(changeType, isChangingData, userId, trackingNumber, application, visitId, hl7VisitId, xml),
                transaction, commandType: CommandType.StoredProcedure);
        }

        private static object GetParameters(AuditChangeType changeType, bool isChangingData, string userId, int? trackingNumber,
            ApplicationEnum? application, int? visitId, int? hl7VisitId, XmlNode xml)
        {
            return new
            {
                DataElementId = (short)changeType,
                IsRecon = false,
                IsChangingData = isChangingData,
                AuditUserId = userId,
                TrackingNumber = trackingNumber,
                ApplicationId = (short?)application,
                VisitId = visitId,
                HL7VisitId = hl7VisitId,
                ChangeSet = xml?.OuterXml
            };
        }
    }
}
