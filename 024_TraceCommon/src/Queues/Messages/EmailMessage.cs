/*
 * Queue message for sending a tracked item by email. It carries the page selection, optional
 * attachment placement, destinations, sender details and a coversheet that GetMessageBody renders
 * as text.
 */
using System;
using System.Collections.Generic;

namespace Trace.Common.Queues.Messages
{
    public class EmailMessage
    {
        public int SourceTrackingNumber { get; set; }

        public string SendingTeam { get; set; }

        public bool IsUsingAllPages { get; set; }

        public string PageRange { get; set; }

        public bool IsAddingAttachment { get; set; }

        public int AttachmentId { get; set; }

        public AttachmentPositions AttachmentPosition { get; set; }

        public IEnumerable<string> Destinations { get; set; }

        public EmailMessageBody Coversheet { get; set; }
        
        public bool IsAudio { get; set; }
        
        public string SendingUserId { get; set; }        
        
        public string SendingUserName { get; set; }        
        
        public string SendingUserEmail { get; set; }

        /// <summary>
        /// Coversheet must be set before calling. When IsMessageSelected is true, this writes six
        /// labelled lines, To through Notes, each ending in Environment.NewLine. A null field still
        /// gets its label; for example, a null Subject gives "Subject: ". Otherwise the result is
        /// an empty string.
        /// </summary>
        public string GetMessageBody()
        {
            var result = new System.Text.StringBuilder();
            if (this.Coversheet.IsMessageSelected)
            {
                result.Append("To: " + this.Coversheet.To + Environment.NewLine);
                result.Append("Location: " + this.Coversheet.ToLocation + Environment.NewLine);
                result.Append("Subject: " + this.Coversheet.Subject + Environment.NewLine);
                result.Append("From: " + this.Coversheet.From + Environment.NewLine);
                result.Append("From Location: " + this.Coversheet.FromLocation + Environment.NewLine);
                result.Append("Notes: " + this.Coversheet.Notes + Environment.NewLine);
            }
            else
            {
                result.Append(String.Empty);
            }

            return result.ToString();
        }
    }

    /// <summary>
    /// Marked [Serializable]; IsMessageSelected decides whether GetMessageBody outputs any of these
    /// fields.
    /// </summary>
    [Serializable()]
    public class EmailMessageBody
    {
        public string From { get; set; }

        public string To { get; set; }

        public string ToLocation { get; set; }

        public string Subject { get; set; }

        public string FromLocation { get; set; }

        public string Notes { get; set; }

        public bool IsMessageSelected { get; set; }
    }
}
