/*
 * Declares how audit events are written, through a blocking method and a task-returning method
 * that take the same arguments; every id except the user id is nullable.
 */
using System.Threading.Tasks;
using System.Data.SqlClient;

namespace Trace.Common.Auditing
{
    public interface IAudit
    {
        void InsertAuditEvent(AuditChangeType changeType, bool isChangingData, string userId, int? trackingNumber, LandaRen.Core.ApplicationEnum? application, int? visitId, int? hl7VisitId, System.Xml.XmlNode xml);
        Task InsertAuditEventAsync(AuditChangeType changeType, bool isChangingData, string userId, int? trackingNumber, LandaRen.Core.ApplicationEnum? application, int? visitId, int? hl7VisitId, System.Xml.XmlNode xml);
    }
}
