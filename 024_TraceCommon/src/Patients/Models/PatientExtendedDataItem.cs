using System.Collections.Generic;

namespace Trace.Common.Patients.Models
{
    /// <summary>
    /// Extended HL7 data of a visit: its insurance coverages and diagnoses.
    /// </summary>
    public class PatientExtendedDataItem
    {
        public List<PatientExtendedInsuranceDataItem> Insurance { get; set; }
        public List<PatientExtendedDiagnosticItem> Diagnosis { get; set; }
    }
}
