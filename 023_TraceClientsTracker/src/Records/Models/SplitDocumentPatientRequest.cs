/*
 * Input for splitting one tracking number into several documents. Each Document gives its pages
 * both as PageRange text and as the ParsedPages list, and lists the patients to carry over with
 * their own page ranges. TransactionSplitter.SplitToDocuments rejects a request whose Documents or
 * any ParsedPages is null or empty.
 */
using System;
using System.Collections.Generic;

namespace Trace.Clients.Tracker.Records.Models
{
    public class SplitDocumentPatientRequest
    {
        public int TrackingNumber { get; set; }
        public bool IsNewInboundFax { get; set; }
        public List<Document> Documents { get; set; }
        public SourceDocumentOptions Options { get; set; }

        public class Document
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public string PageRange { get; set; }
            /// <summary>
            /// SplitToDocuments builds the new file and audit entries from ParsedPages and does not
            /// read PageRange.
            /// </summary>
            public List<int> ParsedPages { get; set; }
            public List<Patient> AssociatedPatients { get; set; }
            public string Type { get; set; }
            public string CreatedFromPatient { get; set; }

            public class Patient
            {
                public int TrackNo { get; set; }
                public int PatientNo { get; set; }
                public string AccountNumber { get; set; }
                public string PatientName { get; set; }
                public string PageRanges { get; set; }
                public string Type { get; set; }
            }
        }

        public class SourceDocumentOptions
        {
            public bool ClearFromList { get; set; }
            public string Action { get; set; }
        }

    }
}
