/*
 * Groups the values needed to export one tracked item's files: the queue and item identity, the
 * output path, the transfer method with its FTP address, directory and credentials, and the fax
 * confirmation options. It is a plain property bag with no logic.
 */
using System.IO;
using Trace.Integration.Export.Admin.Profiles;

namespace Trace.Integration.Export.Transfer.Models
{
    class ExportFileSettings
    {
        public TransferQueue transferQueue { get; set; }
        public string trackingNumber { get; set; }
        public DirectoryInfo mediaDirectory { get; set; }
        public int transferQueueId { get; set; }
        public string outputPath { get; set; }
        public TransferMethodEnum transferMethod { get; set; }
        public string ftpAddress { get; set; }
        public string ftpDirectory { get; set; }
        public string ftpUserId { get; set; }
        public string ftpPassword { get; set; }
        public bool isFaxConfirmationSheetRequired { get; set; }
        public bool isIncludeOutboundFaxConfirmationAndFirstPageOnly { get; set; }
        public string outputAttachmentFileNameRoot { get; set; }
    }
}
