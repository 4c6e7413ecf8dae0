/*
 * Pairs a patient number with a visit ID as two integers.
 */
namespace Trace.Common.Patients.Models
{
    public class IndexedPatientItem
    {
        public int PatientNumber { get; set; }
        public int VisitID { get; set; }
    }
}
