/*
 * Carries the details of one outgoing fax: sender and recipient text, coversheet choice, page
 * count and range, destination numbers, and a single optional attachment.
 */
namespace Trace.Common.Clients.Fax {
    using System;
    using System.Collections.Generic;
    using Trace.Common.Clients.Fax;
    using Trace.Common.Transactions.Faxes;

    public class FaxMetadata {
        public string UserID { get; set; }
        public string Subject { get; set; }
        public string To { get; set; }
        public string ToLocation { get; set; }
        public string From { get; set; }
        public string Company { get; set; }
        public DateTime DateCreated { get; set; }
        public string Comments { get; set; }
        public bool IncludeCoversheet { get; set; }
        public int NumberOfPages { get; set; }
        /// <summary>
        /// This field is stored as free text and is not parsed here.
        /// </summary>
        public string PageRange { get; set; }
        public List<string> FaxNumbers { get; set; }

        public FaxAttachment FaxAttachment { get; set; }
    }
}
