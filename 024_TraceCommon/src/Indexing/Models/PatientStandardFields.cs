/*
 * Core patient demographic and billing fields used for creating and updating indexed patients. The
 * dates are nullable, so a date can be left unset.
 */
using System;

namespace Trace.Common.Indexing.Models
{
    public class PatientStandardFields
    {
        public string AccountNumber { get; set; }
        public DateTime? AdmitDate { set; get; }
        public DateTime? Dob { set; get; }
        public string FirstName { set; get; }
        public string LastName { set; get; }
        public string Mrn { set; get; }
        public string Payer { set; get; }
        public string PayerPolicyNumber { set; get; }
    }
}
