namespace LandaRen.TraceVoice.Lib.ServiceObjects
{
    using System;

    [Serializable]
    public class PatientSearchItem
    {
        public string Hl7VisitId { get; set; }

        public string VisitId { get; set; }

        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string AccountNumber { get; set; }

        public string MedicalRecordNumber { get; set; }

        /// <summary>
        /// Dates are kept as plain strings, so this type neither parses them nor checks their
        /// format.
        /// </summary>
        public string DateOfBirth { get; set; }

        public string AdmitDate { get; set; }

        public string InsuranceProvider { get; set; }

        public string InsurancePolicyNumber { get; set; }

        public string SiteId { get; set; }
        
        public string PatientType { get; set; }
    }
}
