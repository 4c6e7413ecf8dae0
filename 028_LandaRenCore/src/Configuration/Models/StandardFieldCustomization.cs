/*
 * Holds a text label for each of eight standard fields; each starts with a default, so callers set
 * only the labels they want to change.
 */
namespace LandaRen.Core.Configuration.Models
{
    public class StandardFieldCustomization
    {
        public string FirstName { get; set; } = "First Name";
        public string LastName { get; set; } = "Last Name";
        public string Dob { get; set; } = "DOB";
        public string Mrn { get; set; } = "MRN";
        public string AccountNumber { get; set; } = "Account #";
        public string InsuranceId { get; set; } = "Insurance ID";
        public string InsuranceProvider { get; set; } = "Payer";
        public string AdmitDate { get; set; } = "Admit Date";
    }
}
