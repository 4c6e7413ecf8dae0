/*
 * Pairs a policy number and insurance company name with an integer sequence number.
 */
namespace Trace.Common.Patients.Models
{
    public class PatientInsuranceSummmary
    {
        public string PolicyNumber { get; set; }
        public string InsuranceCompanyName { get; set; }
        public int SequenceNumber { get; set; }
    }
}
