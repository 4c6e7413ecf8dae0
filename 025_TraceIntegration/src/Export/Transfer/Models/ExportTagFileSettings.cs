/*
 * Bundles the settings for producing one export's output and optional tag file. It holds queue
 * identifiers, document and field type, naming patterns, output and stylesheet locations, export
 * file type, transfer method with FTP target and credentials, fax confirmation options and
 * transaction type codes. It is a plain property bag with no behaviour.
 */
namespace Trace.Integration.Export.Transfer.Models
{
    using System.IO;
    using Trace.Common.CustomFields;
    using Trace.Integration.Export.Admin.Profiles;
    using Trace.Integration.Export.Models;

    public class ExportTagFileSettings
    {
        public TransferQueue transferQueue { get; set; }

        /// <summary>
        /// The tracking and patient numbers are strings here, while TransferQueueDataAccess takes
        /// them as int and int?, so callers must convert between the two.
        /// </summary>
        public string trackingNumber { get; set; }

        public DirectoryInfo mediaDirectory { get; set; }

        public string patientNumber { get; set; }

        public int transferQueueId { get; set; }

        public int? docTypeId { get; set; }

        public FieldTypeEnum? fieldType { get; set; }

        public string tagFileNamingPattern { get; set; }

        public string imageNamingPattern { get; set; }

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

        public bool includeTagFile { get; set; }

        public string tranType { get; set; }

        public string subTranType { get; set; }
    }
}
