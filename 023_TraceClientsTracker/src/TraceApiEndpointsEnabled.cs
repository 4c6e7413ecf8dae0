/*
 * Holds four settable on/off flags, one per API endpoint group; each defaults to false.
 */
namespace Trace.Clients.Tracker
{
    public class TraceApiEndpointsEnabled
    {
        public bool fileGetOperations { get; set; }
        public bool image { get; set; }
        public bool imageRotation { get; set; }
        public bool patientHandling { get; set; }
    }
}
