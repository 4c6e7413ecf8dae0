/*
 * Internal property bag describing one output file: the patient data XML, source file and output
 * locations, page range, stylesheet, tag file name, export type, fax confirmation options and the
 * tracking number.
 */
namespace Trace.Integration.Export.Transfer.Models
{
    using System.Xml;
    using System.Xml.Xsl;
    using Trace.Common.Auditing;
    using Trace.Integration.Export.Admin.Profiles;
    using Trace.Integration.Export.Transfer.DataAccess;
    using LandaRen.Core;
    using LandaRen.Core.Utilities;

    internal class FileOutputSettings
    {
        public XmlDocument transactionXmlDocPatientData { get; set; }

        public string outputPath { get; set; }

        public string originatingFullFilePath { get; set; }

        public string outputFileName { get; set; }

        /// <summary>
        /// Kept as free text; the code that fills and reads it sets its format.
        /// </summary>
        public string pageRange { get; set; }

        public string styleSheetPath { get; set; }

        public string selectedStyleSheetName { get; set; }

        public string outputTagFileName { get; set; }

        public ExportFileTypeEnum exportType { get; set; }

        public bool isFaxConfirmationSheetRequired { get; set; }

        public bool isIncludeOutboundFaxConfirmationAndFirstPageOnly { get; set; }

        public string trackingNumber { get; set; }

        public bool includeTagFile { get; set; }
    }
}
