/*
 * Carries one stored mobile number with its row ID and the nullable visit and HL7 visit IDs it
 * belongs to.
 */
namespace Trace.Clients.Tracker.Patients.DataAccess
{
    public class PatientMobileNumber
    {
        public int PatientMobileNumbersID { get; set; }
        public string MobileNumber { get; set; }
        public int? HL7VisitID { get; set; }
        public int? VisitID { get; set; }
    }
}
