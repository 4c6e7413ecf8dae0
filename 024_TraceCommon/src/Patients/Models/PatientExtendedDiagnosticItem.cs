namespace Trace.Common.Patients.Models
{
    /// <summary>
    /// Zero or more PatientExtendedDiagnosticItem code(s) may exist for a PatientDataItem.DataID.
    /// </summary>
    public class PatientExtendedDiagnosticItem
    {
        /// <summary>
        /// Diagnostic code and its description.
        /// </summary>
        public string DiagnosticCode { get; set; }
        public string DiagnosticDescription { get; set; }
    }
}
