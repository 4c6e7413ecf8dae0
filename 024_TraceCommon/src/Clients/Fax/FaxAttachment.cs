/*
 * Links one document to the position it takes within a fax.
 */
namespace Trace.Common.Clients.Fax {
    using Trace.Common.Transactions.Faxes;

    public class FaxAttachment {
        public int DocumentID { get; set; }
        public FaxAttachmentPositions FaxAttachmentPosition { get; set; }
    }
}
