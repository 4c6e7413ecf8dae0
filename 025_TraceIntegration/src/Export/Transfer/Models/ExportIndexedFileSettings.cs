/*
 * Carries the settings for an indexed export of one item. Beyond the plain file settings, it holds
 * the stylesheet folder and chosen stylesheet name, the export file type, the patient transaction
 * as an XmlDocument, a page range and the tag file options. Like its counterpart, it only holds
 * values and runs no code.
 */
using System.IO;
using System.Xml;
using Trace.Integration.Export.Admin.Profiles;

namespace Trace.Integration.Export.Transfer.Models
{
    class ExportIndexedFileSettings
    {
        public TransferQueue transferQueue { get; set; }
        public string trackingNumber { get; set; }
        public DirectoryInfo mediaDirectory { get; set; }
        public int transferQueueId { get; set; }
        public string outputPath { get; set; }
        public string styleSheetPath { get; set; }
        public string selectedStyleSheetName { get; set; }
        public ExportFileTypeEnum exportFileType { get; set; }
        public TransferMethodEnum transferMethod { get; set; }
        public string ftpAddress { get; set; }
        public string ftpDirectory { get; set; }
        public string ftpUserId { get; set; }
        public string ftpPassword { get; set; }
        public bool isFaxConfirmationSheetRequired { get; set; }
        public bool isIncludeOutboundFaxConfirmationAndFirstPageOnly { get; set; }
        public string attachmentFileNameRoot { get; set; }
        public XmlDocument transactionPatient { get; set; }
        public string pageRange { get; set; }
        public string tagFileName { get; set; }
        public bool includeTagFile { get; set; }

    }
}
