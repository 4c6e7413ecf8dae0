using System;
using System.Collections.Generic;
using System.Net.Mail;
using Newtonsoft.Json;
using Trace.Common.Queues;
using Trace.Common.Queues.Messages;

namespace Trace.Common.Email
{
    /// <summary>
    /// Sends mail over SMTP. Without a server name the SMTP settings of the program's
    /// configuration file are used (system.net/mailSettings: host, port, credentials, or a pickup
    /// directory).
    /// </summary>
    public class Email
    {
        private readonly MailMessage template = new MailMessage();
        private readonly string server;

        public Email(string emailServer, bool useEmailServer)
        {
            server = useEmailServer ? emailServer : null;
        }

        public void AddRecipient(MailAddress recipient)
        {
            template.To.Add(recipient);
        }

        public void SetSender(MailAddress sender)
        {
            template.From = sender;
        }

        public MailMessage GetMailMessage(string message, string subject, bool isHtml)
        {
            var mail = new MailMessage { From = template.From, Subject = subject, Body = message, IsBodyHtml = isHtml };
            foreach (var recipient in template.To)
            {
                mail.To.Add(recipient);
            }

            return mail;
        }

        public void SendSync(MailMessage message)
        {
            using (var client = server == null ? new SmtpClient() : new SmtpClient(server))
            {
                client.Send(message);
            }
        }

        /// <summary>
        /// Hands the mail to the e-mail service through the "SimpleEmailMessage" queue of the
        /// database, as a SimpleEmailMessage in JSON.
        /// </summary>
        public static void QueueSimpleEmail(string connectionString, string subject, string body, List<string> recipients, bool isHtml, string sender)
        {
            var queue = MessageQueue.GetMessageQueue(nameof(SimpleEmailMessage), connectionString);
            if (queue == null)
            {
                throw new InvalidOperationException("The message queue SimpleEmailMessage does not exist.");
            }

            queue.SendMessage(JsonConvert.SerializeObject(new SimpleEmailMessage
            {
                Subject = subject,
                Body = body,
                IsHtml = isHtml,
                SenderEmail = sender,
                RecipientEmails = recipients
            }));
        }

        /// <summary>
        /// Sends one mail through the SMTP interface of the cloud mail service, whose host and
        /// credentials are the SMTP settings of the configuration file.
        /// </summary>
        public static void SendAmazonEmail(string toAddress, string fromAddress, string subject, string body, bool isHtml)
        {
            using (var client = new SmtpClient())
            using (var mail = new MailMessage(fromAddress, toAddress, subject, body) { IsBodyHtml = isHtml })
            {
                client.Send(mail);
            }
        }
    }
}
