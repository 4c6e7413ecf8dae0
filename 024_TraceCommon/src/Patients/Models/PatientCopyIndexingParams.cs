/*
 * Groups the inputs of one copy: an audit user text ID, the source patient, source and target
 * tracking numbers, and a numeric user ID.
 */
namespace Trace.Common.Patients.Models
{
    public class PatientCopyIndexingParams
    {
        public string AuditUserId { get; set; }
        public int SourcePatientNumber { get; set; }
        public int SourceTrackingNumber { get; set; }
        public int TargetTrackingNumber { get; set; }
        public int TraceUserId { get; set; }
    }
}
