using System;
using System.Collections.Generic;
using System.Linq;

namespace Trace.Common.Clients
{
    /// <summary>
    /// What a client sends to create a transaction: who made it, when, and the documents it holds.
    /// </summary>
    public class TransactionMetadata
    {
        public int TrackingNumber { get; set; }
        public Guid TransactionGuid { get; set; }
        public string UserID { get; set; }
        public int ServerID { get; set; }
        public string TransactionType { get; set; }
        public string TransactionSubType { get; set; }
        public string PayloadSource { get; set; }
        public string PayloadDate { get; set; }
        public DateTime TransactionDate { get; set; }
        public List<DocumentMetadata> DocumentList { get; set; } = new List<DocumentMetadata>();

        /// <summary>
        /// The lengths of all documents added up (seconds of audio, pages of an image).
        /// </summary>
        public int GetTotalDocumentLength() => DocumentList.Sum(document => document.Length);

        public int GetTotalDocumentAltLength() => DocumentList.Sum(document => document.AltLength);
    }

    /// <summary>
    /// One document of a transaction: where it came from, how it was captured and its length.
    /// </summary>
    public class DocumentMetadata
    {
        public string DocumentSource { get; set; }
        public CaptureTypes CaptureType { get; set; }
        public int Length { get; set; }
        public int AltLength { get; set; }
    }
}
