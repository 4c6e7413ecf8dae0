using System;

namespace Trace.Common.Patients.Models
{
    /// <summary>
    /// Full master (person) record of a patient from the patient data source, keyed by the primary
    /// patient id that the visit records refer to.
    /// </summary>
    public class PatientFullMasterData
    {
        public string PrimaryPatID { get; set; }
        public string PatLName { get; set; }
        public string PatFName { get; set; }
        public string PatMName { get; set; }
        public DateTime? PatDOB { get; set; }
        public string PatSex { get; set; }
        public string SiteID { get; set; }
        public short PatientDataSourceId { get; set; }
        public DateTime? DateCreated { get; set; }
        public DateTime? DateModified { get; set; }
    }
}
