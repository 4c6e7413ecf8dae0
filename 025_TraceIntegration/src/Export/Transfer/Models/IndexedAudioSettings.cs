/*
 * Internal property bag for exporting one indexed audio item: the queue entry and its id, output
 * and stylesheet locations, tag file name, the transaction's patient XML and the exported file
 * name.
 */
namespace Trace.Integration.Export.Transfer.Models
{
    using System.Xml;
    using System.Xml.Xsl;
    using Trace.Common.Auditing;
    using LandaRen.Core;
    using LandaRen.Core.Utilities;

    internal class IndexedAudioSettings
    {
        public TransferQueue transferQueue { get; set; }

        public int transferQueueId { get; set; }

        public string outputPath { get; set; }

        public string styleSheetPath { get; set; }

        public string selectedStyleSheetName { get; set; }

        public string tagFileName { get; set; }

        public XmlDocument transactionPatient { get; set; }

        public string exportedItemFileName { get; set; }
    }
}
