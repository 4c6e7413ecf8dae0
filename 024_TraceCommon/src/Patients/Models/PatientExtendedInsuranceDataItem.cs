/*
 * Describes one insurance coverage: company, policy and group numbers, and effective and
 * expiration dates, either of which may be null.
 */
using System;

namespace Trace.Common.Patients.Models
{
    public class PatientExtendedInsuranceDataItem
    {
        public string CompanyName { get; set; }
        public string PolicyNumber { get; set; }
        public string GroupNumber { get; set; }
        public DateTime? EffectiveDate { get; set; }
        public DateTime? ExpirationDate { get; set; }
    }
}
