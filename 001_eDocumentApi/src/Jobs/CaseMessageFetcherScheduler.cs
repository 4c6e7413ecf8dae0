/*
 * Polls a configured IMAP inbox on a cron schedule and turns replies about cases into stored case
 * messages. ScheduleJob registers CaseMessageFetcherJob with Quartz only when an IMAP host is set.
 * Each run connects, logs in and walks every message summary in the inbox, skipping those already
 * flagged Seen. An unseen message whose subject carries a bracketed six-letter reference is
 * matched to a case through its instance's RefId. Its text is cut before any quoted original and
 * saved as a CaseMessage. Only saved messages are flagged Seen after the loop, so unmatched
 * messages stay unseen and are examined again on every run.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Autofac.Extras.Quartz;
using Common.Logging;
using eDocument.Api.Common;
using eDocument.Model;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using MimeKit;
using Quartz;

#endregion

namespace eDocument.Api.Jobs
{
    internal class
        CaseMessageFetcherScheduler : IApiService
    {
        private readonly IConfigurationSettings _configurationSettings;

        /// <summary>
        /// The logger is named after the nested job type and is shared by the scheduler and the
        /// job, which uses it without qualification.
        /// </summary>
        private static readonly ILog Log =
            LogManager.GetLogger(typeof(CaseMessageFetcherJob));

        public CaseMessageFetcherScheduler(IConfigurationSettings configurationSettings)
        {
            _configurationSettings = configurationSettings;
        }


        public void ScheduleJob(IScheduler scheduler)
        {
            Log.Debug($"CaseMessageFetcherScheduler.Setup() start");
            #region reading cron from config

            // A blank host disables the feature: nothing is scheduled, and Execute makes the same
            // check, so a run does nothing either.
            var imapHost = _configurationSettings.CaseImapHost;
            if (string.IsNullOrWhiteSpace(imapHost))
                return;

            // The job uses the job class name as both name and group, while the trigger below uses
            // the scheduler class name; the cron expression comes from configuration and must be
            // valid Quartz syntax or the trigger cannot be built.
            IJobDetail job = JobBuilder.Create<CaseMessageFetcherJob>()
                                       .WithIdentity(nameof(CaseMessageFetcherJob), nameof(CaseMessageFetcherJob))
                                       .Build();

            // cron-schedules
            var cron = _configurationSettings.CaseImapCronSchedule;
            ITrigger trigger = TriggerBuilder.Create()
                                             .WithIdentity(nameof(CaseMessageFetcherScheduler),
                                                           nameof(CaseMessageFetcherScheduler))
                                             .WithCronSchedule(cron)
                                             .Build();

            scheduler.ScheduleJob(job, trigger);
            Log.Debug($"CaseMessageFetcherScheduler.Setup() end");
            #endregion
        }

        public class CaseMessageFetcherJob : IJob
        {
            private readonly IDbFactory _dbFactory;
            private readonly IConfigurationSettings _configurationSettings;

            public CaseMessageFetcherJob(IDbFactory dbFactory, IConfigurationSettings configurationSettings)
            {
                _dbFactory = dbFactory;
                _configurationSettings = configurationSettings;
            }

            /// <summary>
            /// Runs synchronously and returns a completed task; connection, login and database
            /// errors are not caught here and propagate out of Execute.
            /// </summary>
            public Task Execute(IJobExecutionContext context)
            {
                Log.Debug($"CaseMessageFetcherJob.Execute() start");
                var imapHost = _configurationSettings.CaseImapHost;
                if (string.IsNullOrWhiteSpace(imapHost))
                    return Task.CompletedTask;

                using (var client = new ImapClient())
                {
                    var imapPort = _configurationSettings.CaseImapPort;
                    var useSsl = _configurationSettings.CaseImapUseSsl;
                    var ignoreCert = _configurationSettings.CaseImapIgnoreCert;
                    if (ignoreCert)
                    {
                        // Configured to accept all SSL certificates
                        client.ServerCertificateValidationCallback =
                            (s, c, h, e) => true;
                    }

                    client.Connect(imapHost, imapPort, useSsl);

                    var imapUsername = _configurationSettings.CaseImapUsername;
                    var imapPassword = _configurationSettings.CaseImapPassword;
                    client.Authenticate(imapUsername, imapPassword);

                    var inbox = client.Inbox;
                    // Read-write access is needed because matched messages get the Seen flag at
                    // the end of the run.
                    inbox.Open(FolderAccess.ReadWrite);
                    Log.DebugFormat("Total messages: {0}", inbox.Count);

                    // Indexes 0 to -1 fetch summaries for the whole folder; Flags is requested
                    // because the Seen check below reads it.
                    var messages = inbox.Fetch(0, -1,
                        MessageSummaryItems.Envelope |
                        MessageSummaryItems.BodyStructure |
                        MessageSummaryItems.Flags);

                    var markAsSeenUids = new List<UniqueId>();

                    // Matches a bracketed run of exactly six uppercase ASCII letters; matching is
                    // case-sensitive, so a subject with [abcdef] is not a case message.
                    string subjectRegEx = @"(\[[A-Z]{6}\])";
                    var regex = new Regex(subjectRegEx);

                    using (var db = _dbFactory.CreateDbContext())
                    {
                        foreach (var summary in messages)
                        {
                            // A summary returned without flags is treated as unseen and processed.
                            if (summary.Flags.HasValue && summary.Flags.Value.HasFlag(MessageFlags.Seen))
                                continue;

                            // The full message is downloaded by UID only for summaries that passed
                            // the Seen check.
                            var message = inbox.GetMessage(summary.UniqueId);
                            Log.Debug(message.Subject);

                            // Non-case messages are neither saved nor flagged, so they are read
                            // again each run while they stay unseen.
                            if (!IsCaseMessage(message, regex, out var refId)) 
                                continue;

                            // Joins cases to instances on InstanceId and filters by the instance
                            // RefId; SingleOrDefault yields null when no case matches and throws
                            // when more than one does.
                            var @case = db.Cases
                                          .Join(db.Instances,
                                                c => c.InstanceId,
                                                instance => instance.Id,
                                                (c, instance) => new {c, instance})
                                          .Where(h => h.instance.RefId == refId)
                                          .Select(h => h.c)
                                          .SingleOrDefault();
                            if (@case == null)
                            {
                                Log.DebugFormat("Unable to find case for refId {0}", refId);
                                continue;

                            }

                            // Only the plain-text body is used; a message without one stores a
                            // null Message, since GetMessageText returns null input unchanged.
                            var messageText = GetMessageText(message.TextBody);

                            // CreatedOn is the message's Date header converted to local time; a
                            // null AdminUserId and IsFromCaseAdmin false record the message as not
                            // sent by a case admin.
                            var caseMessage = new CaseMessage
                            {
                                 AdminUserId = null,
                                 Id = Guid.NewGuid(),
                                 CreatedOn = message.Date.LocalDateTime,
                                 Message = messageText,
                                 CaseId = @case.Id,
                                 IsFromCaseAdmin = false,
                            };

                            db.CaseMessages.Add(caseMessage);
                            // Each message is saved on its own before its UID is queued for
                            // flagging.
                            db.SaveChanges();
                            markAsSeenUids.Add(summary.UniqueId);
                        }
                    }
                    // Only UIDs whose message was saved get the Seen flag, which is what the skip
                    // check at the top of the loop relies on in the next run.
                    inbox.AddFlags(markAsSeenUids, MessageFlags.Seen, null, false);
                    inbox.Expunge(markAsSeenUids);
                    // Disconnect(true) logs out from the server before the client is disposed.
                    client.Disconnect(true);        
                }

                Log.Debug($"CaseMessageFetcherJob.Execute() end");
                return Task.CompletedTask;

            }

            /// <summary>
            /// Returns true and the reference from the first match only. Example: the subject "Re:
            /// [ABCDEF] [GHIJKL]" matches twice, group 1 of the first match is "[ABCDEF]", and
            /// Substring(1, 6) drops the brackets to give "ABCDEF". Blank subjects and subjects
            /// with no match return false with refId null.
            /// </summary>
            private static bool IsCaseMessage(MimeMessage message, Regex regex, out string refId)
            {
                refId = null;
                if (string.IsNullOrWhiteSpace(message.Subject))
                    return false;

                var result = regex.Matches(message.Subject);

                if (result.Count == 0)
                    return false;

                refId = result[0].Groups[1].Value;
                refId = refId.Substring(1, 6);
                return true;
            }

            /// <summary>
            /// Keeps only the new text of a reply by cutting at the first quoted-message separator.
            /// The "Original Message" separator is searched first, case-insensitively, and the
            /// second separator is tried only when it is absent. Example: "Thanks\r\n-----Original
            /// Message-----\r\nFrom: ..." is cut to "Thanks\r\n" and trimmed to "Thanks". Null or
            /// whitespace input is returned as is, untrimmed.
            /// </summary>
            private string GetMessageText(string textBody)
            {
                if (string.IsNullOrWhiteSpace(textBody)) return textBody;

                var ix = textBody.IndexOf("-----Original Message-----", StringComparison.OrdinalIgnoreCase);

                if (ix != -1)
                    textBody = textBody.Substring(0, ix);
                else
                {
                    ix = textBody.IndexOf("-----Opprinnelig melding-----", StringComparison.OrdinalIgnoreCase);
                    if (ix != -1)
                        textBody = textBody.Substring(0, ix);
                }

                textBody = textBody.Trim();

                return textBody;
            }
        }
    }
}
