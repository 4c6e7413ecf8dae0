/*
 * Queue message for forwarding a tracked item by fax. It names the sender and team, the pages, an
 * optional attachment and its position, the target fax numbers and a coversheet. Flags choose
 * between all pages and PageRange, and decide whether AttachmentId is used.
 */
using System.Collections.Generic;
using Trace.Common.Transactions.Faxes;

namespace Trace.Common.Queues.Messages
{
    public class FaxForwardMessage
    {
        public int SourceTrackingNumber { get; set; }

        public string SendingUser { get; set; }

        public string SendingTeam { get; set; }

        public bool IsConfirmationFax { get; set; }

        public bool IsUsingAllPages { get; set; }

        public string PageRange { get; set; }

        public bool IsAddingAttachment { get; set; }

        public int AttachmentId { get; set; }

        public AttachmentPositions AttachmentPosition { get; set; }

        public IEnumerable<string> FaxNumbers { get; set; }

        public FaxCoverSheet Coversheet { get; set; }

    }
}
