/*
 * Pairs an HL7 patient id with an account number; no behavior.
 */
namespace Trace.Integration.Lib.Api.Models
{
    public class Visit
    {
        public int Hl7PatientId { get; set; }
        public string AccountNumber { get; set; }
    }
}
