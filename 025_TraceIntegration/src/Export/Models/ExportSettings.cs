/*
 * Holds one export profile's settings, which FileExporter reads: file type, transfer method, fax
 * options, naming patterns, folders, stylesheet, FTP parameters and the queue used for the final
 * status update.
 */
using Trace.Common.CustomFields;
using Trace.Integration.Export.Admin.Profiles;
using Trace.Integration.Export.Transfer;
using LandaRen.Core.Servers;

namespace Trace.Integration.Export.Models
{
    public class ExportSettings
    {
        public TransferQueue TransferQueue { get; set; }
        public ExportFileTypeEnum ExportFileType { get; set; }
        public TransferMethodEnum TransferMethod { get; set; }
        public bool IsFaxConfirmationSheetRequired { get; set; }
        public bool IsIncludeOutboundFaxConfirmationAndFirstPageOnly { get; set; }
        public bool IncludeTagFile { get; set; }
        public Server CurrentServer { get; set; }
        public string StyleSheetFullPath { get; set; }
        public FtpParameters FtpParams { get; set; }
        /// <summary>
        /// Takes the $TRACKNO$, $ACCT$, $MRN$, $GUID$, $TICKS$, $MMDDYY$ and $MMDDYYYY$ tokens that
        /// ResolvePattern replaces.
        /// </summary>
        public string TagFileNamingPattern { get; set; }
        public string ImageNamingPattern { get; set; }
        public string OutputFolder { get; set; }
        /// <summary>
        /// Zip exports stage the document and tag file here before zipping.
        /// </summary>
        public string TemporaryFolder { get; set; }
        public bool IsIndexedMode { get; set; }
        public int? DocTypeId { get; set; }
        public FieldTypeEnum? FieldType { get; set; }
        public bool AreValid { get; set; }
        public bool MarkFaxInDoneAfterExport { get; set; }

    }
}
