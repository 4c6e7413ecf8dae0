/*
 * Export request naming a collector server port, a unique field and value, a format and a
 * destination path.
 */
namespace Trace.Common.Queues.Messages
{
    public class CallCopyExportMessage
    {
        public string CollectorServerPort { get; set; }
        
        public string UniqueField { get; set; }

        public string UniqueId { get; set; }

        public string Format { get; set; }

        public string DestinationPath { get; set; }
    }
}
