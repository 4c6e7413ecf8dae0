namespace LandaRen.Core.Configuration.Models
{
    /// <summary>
    /// Flags for which groups of API endpoints are enabled.
    /// </summary>
    public class TraceApiEndpointsEnabled
    {
        /// <summary>
        /// All flags default to false, so a group stays off unless it is set.
        /// </summary>
        public bool fileGetOperations { get; set; }
        public bool image { get; set; }
        public bool imageRotation { get; set; }
        public bool patientHandling { get; set; }
    }
}
