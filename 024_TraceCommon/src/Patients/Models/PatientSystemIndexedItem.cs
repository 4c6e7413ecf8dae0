namespace Trace.Common.Patients.Models
{
    /// <summary>
    /// A transaction patient that is indexed to an HL7 visit.
    /// </summary>
    public class PatientSystemIndexedItem
    {
        public int TrackingNumber { get; set; }
        public int PatientNumber { get; set; }
        public int VisitID { get; set; }
        public int HL7_VisitID { get; set; }
    }
}
