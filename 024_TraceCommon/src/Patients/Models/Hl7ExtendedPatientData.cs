/*
 * Holds two text values for a patient, a patient type and a service.
 */
namespace Trace.Common.Patients.Models
{
    public class Hl7ExtendedPatientData
    {
        public string PatientType { get; set; }
        public string Service { get; set; }
    }
}
