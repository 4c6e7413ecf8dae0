/*
 * Standalone email message: a subject, a body with an HTML flag, one sender address and a list of
 * recipients.
 */
using System.Collections.Generic;

namespace Trace.Common.Queues.Messages
{
    public class SimpleEmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public bool IsHtml { get; set; }
        public string SenderEmail { get; set; }
        public List<string> RecipientEmails { get; set; }
    }
}
