using System;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using Common.Logging;
using eDocument.Api.Common;
using eDocument.Model;
using Quartz;

namespace eDocument.Server.BLL.Processing
{
    public class ReminderScheduler : IApiService
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ReminderScheduler));

        public void ScheduleJob(IScheduler scheduler)
        {
            IJobDetail job = JobBuilder.Create<ReminderCheckerJob>()
                                       .WithIdentity(nameof(ReminderCheckerJob), nameof(ReminderCheckerJob))
                                       .Build();

            // Working days at 07:00.
            ITrigger trigger = TriggerBuilder.Create()
                                             .WithIdentity(nameof(ReminderScheduler), nameof(ReminderScheduler))
                                             .WithCronSchedule("0 0 7 ? * MON-FRI")
                                             .Build();

            scheduler.ScheduleJob(job, trigger);
        }

        /// <summary>
        /// Mails the case administrators of a flow endpoint the reference numbers of their cases whose last message
        /// came from the applicant more than a day ago, so still waits for an answer.
        /// </summary>
        public class ReminderCheckerJob : IJob
        {
            private const int AnswerWithinHours = 24;
            private readonly IDbFactory _dbFactory;
            private readonly IConfigurationSettings _configurationSettings;
            private readonly IClock _clock;

            public ReminderCheckerJob(IDbFactory dbFactory, IConfigurationSettings configurationSettings, IClock clock)
            {
                _dbFactory = dbFactory;
                _configurationSettings = configurationSettings;
                _clock = clock;
            }

            public Task Execute(IJobExecutionContext context)
            {
                var host = _configurationSettings.SmtpHost;
                if (string.IsNullOrWhiteSpace(host))
                {
                    Log.Error("Missing setting: Server.Common.Constants.CONFIG_SMTPHOST; no reminders sent.");
                    return Task.CompletedTask;
                }

                DateTime before = _clock.Now.AddHours(-AnswerWithinHours);
                using EdocContext db = _dbFactory.CreateDbContext();
                var waiting = from m in db.CaseMessages
                              group m by m.CaseId into messages
                              let last = messages.OrderByDescending(m => m.CreatedOn).FirstOrDefault()
                              where !last.IsFromCaseAdmin && last.CreatedOn <= before
                              select messages.Key;
                var reminders = (from caseId in waiting
                                 join c in db.Cases on caseId equals c.Id
                                 join i in db.Instances on c.InstanceId equals i.Id
                                 join s in db.FlowStatuses on c.FlowStatusId equals (Guid?)s.Id
                                 join e in db.AdminUsersOnFlowEndpoint on s.ParentEndpointId equals e.FlowEndpointId
                                 join u in db.AdminUsers on e.AdminUserId equals u.Id
                                 where u.Email != null
                                 select new { u.Email, i.RefId })
                                .ToList();

                foreach (var user in reminders.GroupBy(r => r.Email))
                {
                    try
                    {
                        var mail = new MailMessage
                        {
                            From = new MailAddress("noreply@forms-portal.example", "forms-portal.example"),
                            Subject = "Påminnelse - saker venter på svar",
                            Body = "Disse sakene har meldinger som venter på svar:\n" + string.Join("\n", user.Select(r => r.RefId).Distinct())
                        };
                        mail.To.Add(new MailAddress(user.Key));
                        using var smtp = new SmtpClient(host);
                        smtp.Send(mail);
                    }
                    catch (Exception ex)
                    {
                        Log.Error($"Reminder to {user.Key} not sent: {ex.Message}", ex);
                    }
                }
                return Task.CompletedTask;
            }
        }
    }
}
