/*
 * Holds the identifiers and source media directory for one queued export item, and classifies the
 * item as audio from its transaction type code.
 */
namespace Trace.Integration.Export.Models
{
    using System.IO;

    public class ExportData
    {
        public string TrackingNumber { get; set; }

        public DirectoryInfo OriginatingMediaDirectory { get; set; }

        public int TransferQueueId { get; set; }

        public string PatientNumber { get; set; }

        public string TranType { get; set; }

        /// <summary>
        /// True only for the exact, case-sensitive codes "MC", "CCM" or "AV"; any other code,
        /// including null, gives false.
        /// </summary>
        public bool IsAudioExport
        {
            get { return this.TranType == "MC" || this.TranType == "CCM" || this.TranType == "AV"; }
        }

        public bool MarkFaxInDoneAfterExport { get; set; }
    }
}
