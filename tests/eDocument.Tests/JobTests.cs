using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web.Http;
using System.Web.Http.Results;
using Autofac;
using eDocument.Api.Controllers;
using eDocument.Model;
using Quartz;
using Quartz.Impl.Matchers;
using Xunit;

namespace eDocument.Tests
{
    public class JobTests : IClassFixture<JobsFixture>
    {
        private readonly JobsFixture _api;

        public JobTests(JobsFixture api)
        {
            _api = api;
        }

        [Fact]
        public void Start_PutsEachJobOnTheSchedulerWithItsTrigger()
        {
            var expected = new Dictionary<JobKey, string>
            {
                [new JobKey("SynchronizeTemplateRepositoryJob", "SynchronizeTemplateRepositoryJob")] = "0 0 3 * * ?",
                [new JobKey("WorkflowTimeoutCheckerJob", "WorkflowTimeoutCheckerJob")] = "0 0/5 * * * ?",
                [new JobKey("AbortedProcessRestartCheckerJob", "AbortedProcessRestartCheckerJob")] = "0 0/15 * * * ?",
                [new JobKey("ReminderCheckerJob", "ReminderCheckerJob")] = "0 0 7 ? * MON-FRI",
                [new JobKey("CaseMessageFetcherJob", "CaseMessageFetcherJob")] = JobsFixture.CaseImapCron,
                [new JobKey("ZipCodeUpdaterJob", "ZipCodeUpdaterJob")] = "0 0 2 1/1 * ? *",
                [new JobKey("paymentJob", "paymentJob")] = "0 0 0/1 ? * *",
                [new JobKey("DeleteInstancesJob_job")] = "every 1.00:00:00",
                [new JobKey("SignPoller", "SignPoller")] = "0 0/5 * * * ?",
            };

            Assert.True(_api.Scheduler.IsStarted);
            Assert.Equal(expected.Count, _api.Scheduler.GetJobKeys(GroupMatcher<JobKey>.AnyGroup()).Result.Count);
            foreach (KeyValuePair<JobKey, string> job in expected)
            {
                ITrigger trigger = Assert.Single(_api.Scheduler.GetTriggersOfJob(job.Key).Result);
                string schedule = trigger is ICronTrigger cron ? cron.CronExpressionString : "every " + ((ISimpleTrigger)trigger).RepeatInterval;
                Assert.True(job.Value == schedule, $"{job.Key}: {schedule}");
            }
        }

        [Fact]
        public void CaseMailJob_TurnsAReplyWithTheCaseRefIdIntoACaseMessage()
        {
            var instance = new Instance { Id = Guid.NewGuid(), RefId = "QWERTY" };
            var @case = new Case { Id = Guid.NewGuid(), InstanceId = instance.Id };
            _api.Db.Table<Instance>().Add(instance);
            _api.Db.Table<Case>().Add(@case);
            _api.Imap.Deliver("Ola Nordmann <ola@example.org>", "SV: Soknad om parkering [QWERTY]",
                              "Her er vedlegget.\r\n\r\n-----Original Message-----\r\nFrom: saksbehandler\r\nSend vedlegget.\r\n");
            _api.Imap.Deliver("ola@example.org", "Uten saksnummer", "Hei\r\n");
            _api.Imap.Deliver("ola@example.org", "Ukjent sak [ZZZZZZ]", "Hei\r\n");

            Assert.Null(_api.RunJob(new JobKey("CaseMessageFetcherJob", "CaseMessageFetcherJob")));

            CaseMessage message = Assert.Single(_api.Db.Table<CaseMessage>());
            Assert.Equal(@case.Id, message.CaseId);
            Assert.Equal("Her er vedlegget.", message.Message);
            Assert.False(message.IsFromCaseAdmin);
            Assert.Null(message.AdminUserId);
            // Only the message that became a case message is marked as read.
            Assert.Equal(new[] { true, false, false }, _api.Imap.Inbox.Select(m => m.Flags.Contains("\\Seen")).ToArray());
        }

        [Fact]
        public void CaseMailJob_ImportsAReplyOnce()
        {
            var instance = new Instance { Id = Guid.NewGuid(), RefId = "ASDFGH" };
            var @case = new Case { Id = Guid.NewGuid(), InstanceId = instance.Id };
            _api.Db.Table<Instance>().Add(instance);
            _api.Db.Table<Case>().Add(@case);
            _api.Imap.Deliver("ola@example.org", "SV: Klage [ASDFGH]", "Takk.\r\n");

            Assert.Null(_api.RunJob(new JobKey("CaseMessageFetcherJob", "CaseMessageFetcherJob")));
            Assert.Null(_api.RunJob(new JobKey("CaseMessageFetcherJob", "CaseMessageFetcherJob")));

            int imported = _api.Db.Table<CaseMessage>().RemoveAll(m => m.CaseId == @case.Id);
            _api.Imap.Inbox.RemoveAll(m => m.Text.Contains("[ASDFGH]"));
            Assert.Equal(1, imported);
        }

        [Fact]
        public void DifiSignReturn_RedirectsByTheJobStatusReadFromDifi()
        {
            var job = new DifiSignJob { Id = Guid.NewGuid(), InstanceId = Guid.NewGuid(), RefId = "SIGNME", SignatureJobId = 7001 };
            _api.Db.Table<DifiSignJob>().Add(job);
            _api.Difi.DirectJobs[(7001, "signed-token")] = ("COMPLETED_SUCCESSFULLY", "SIGNED");
            _api.Difi.DirectJobs[(7001, "rejected-token")] = ("FAILED", "REJECTED");
            const string viewer = "https://viewer.example/form";
            var controller = _api.ApiState.RootScope.Resolve<DifiSignController>();

            RedirectResult signed = controller.GetSignJob("signed-token", viewer, job.InstanceId.ToString());
            Assert.Equal(viewer + "?signJobToken=signed-token#_edoc_operation=submit", signed.Location.OriginalString);
            Assert.Equal("COMPLETED_SUCCESSFULLY", controller.GetSignJobStatus("SIGNME").Status);

            Assert.Equal(viewer + "?difiSignError=REJECTED", controller.GetSignJob("rejected-token", viewer, job.InstanceId.ToString()).Location.OriginalString);
            Assert.Equal("FAILED", job.Status);
            // A token DIFI does not know for the job, and an instance without a job.
            Assert.Equal(viewer + "?difiSignError=ERROR", controller.GetSignJob("forged", viewer, job.InstanceId.ToString()).Location.OriginalString);
            Assert.Equal(viewer + "?difiSignError=UNKNOWN_JOB", controller.GetSignJob("signed-token", viewer, Guid.NewGuid().ToString()).Location.OriginalString);
            // A viewer on an origin that is neither this host nor allowed to call the API.
            var refused = Assert.Throws<HttpResponseException>(() => controller.GetSignJob("signed-token", "https://elsewhere.example/form", job.InstanceId.ToString()));
            Assert.Equal(HttpStatusCode.BadRequest, refused.Response.StatusCode);
        }

        [Fact]
        public void SignPoller_KeepsThePortalStatusAndStoresTheSignedDocumentEncrypted()
        {
            _api.Db.Table<Customer>().Add(new Customer { Id = Guid.NewGuid(), Username = "signing", OrgNo = "920000002", AdditionalModules = "sign|" });
            var job = new DifiSignJob { Id = Guid.NewGuid(), InstanceId = Guid.NewGuid(), SignatureJobId = 8001, EncryptionKey = "job-key" };
            _api.Db.Table<DifiSignJob>().Add(job);
            _api.Difi.PortalChanges["920000002"] = new ConcurrentQueue<(long, string)>(new[] { (8001L, "COMPLETED_SUCCESSFULLY") });

            Assert.Null(_api.RunJob(new JobKey("SignPoller", "SignPoller")));

            Assert.Equal("COMPLETED_SUCCESSFULLY", job.Status);
            Assert.Contains(8001L, _api.Difi.Confirmed);
            byte[] stored = File.ReadAllBytes(Path.Combine(_api.Folder, "AttachmentRepository", $"{job.InstanceId}_{job.Id}"));
            using (Aes aes = Aes.Create())
            using (SHA256 sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes("job-key"));
                aes.IV = job.InstanceId.ToByteArray();
                Assert.Equal(DifiStandIn.SignedDocument(8001), aes.CreateDecryptor().TransformFinalBlock(stored, 0, stored.Length));
            }
        }

        [Fact]
        public void DeleteInstancesJob_InDryRun_SelectsWhatTheProfileSaysAndDeletesNothing()
        {
            var customer = new Customer { Id = Guid.NewGuid(), Username = "retention", AdditionalModules = string.Empty };
            _api.Db.Table<Customer>().Add(customer);
            _api.Db.Table<DeleteProfile>().Add(new DeleteProfile { Id = Guid.NewGuid(), CustomerId = customer.Id, LoggedIn_DeleteSaved = 60, LoggedIn_DeleteSubmitted = 60 });
            var workflow = new TemplateVersion { Id = Guid.NewGuid(), TemplateId = Guid.NewGuid() };
            _api.Db.Table<TemplateVersion>().Add(workflow);
            _api.Db.Table<Subscription>().Add(new Subscription { Id = Guid.NewGuid(), TemplateId = workflow.TemplateId, SubscribedByCustomerId = customer.Id, FlowProcessId = Guid.NewGuid() });
            var files = new List<string>();
            Instance add(string refId, bool submitted, string user, int minutesAgo, bool executed = true)
            {
                var instance = new Instance { Id = Guid.NewGuid(), CustomerId = customer.Id, RefId = refId, IsSubmitted = submitted, SubmituserUsername = user, CreatedOn = DateTime.Now.AddMinutes(-minutesAgo) };
                _api.Db.Table<Instance>().Add(instance);
                if (executed)
                    _api.Db.Table<ExecutedProcessListItem>().Add(new ExecutedProcessListItem { Id = Guid.NewGuid(), InstanceId = instance.Id, Name = "delivery" });
                files.Add(_api.Settings.Object.CoreModelFolder + instance.Id);
                files.Add(Path.Combine(_api.Settings.Object.AttachmentRepositoryFolder, instance.Id + "_1"));
                return instance;
            }

            add("SAVEDA", false, "user", 120);
            add("SAVEDB", false, "user", 10);
            add("SUBMIT", true, "user", 120);
            add("NOEXEC", true, "user", 120, executed: false);
            add("ANONYM", true, null, 120);
            add("FLOWXX", false, "user", 120).TemplateVersionId = workflow.Id;
            Instance aborted = add("ABORTD", true, "user", 120);
            _api.Db.Table<AbortedProcess>().Add(new AbortedProcess { Id = Guid.NewGuid(), InstanceId = aborted.Id, Message = "destination down" });
            foreach (string file in files)
                File.WriteAllText(file, "data");
            int saves = _api.Db.SaveCount;

            Assert.Null(_api.RunJob(new JobKey("DeleteInstancesJob_job")));

            Assert.Contains("retention: dry run, would delete 2 [SAVEDA, SUBMIT], kept 5 [SAVEDB (TimeoutForSavedInstanceNotElapsed), NOEXEC (NoExecutedProcesses), " +
                            "ANONYM (TimeoutForAnonSubmittedInstanceNotElapsed), FLOWXX (IsPartOfWorkflow), ABORTD (HasAbortedProcesses)]", _api.Logged);
            Assert.All(files, file => Assert.True(File.Exists(file), file));
            Assert.All(_api.Db.Table<Instance>().Where(i => i.CustomerId == customer.Id), i => Assert.False(i.IsCoreModelDeleted || i.NotDeletedReasonCode != null));
            Assert.Equal(7, _api.Db.Table<Instance>().Count(i => i.CustomerId == customer.Id));
            Assert.Equal(saves, _api.Db.SaveCount);
        }

        [Fact]
        public void WorkflowTimeoutJob_MovesOnlyTheCasesWhoseStatusTimedOut()
        {
            var waiting = new FlowStatus { Id = Guid.NewGuid(), TimeoutMinutes = 60, TimeoutFlowStatusId = Guid.NewGuid() };
            _api.Db.Table<FlowStatus>().Add(waiting);
            var late = new Case { Id = Guid.NewGuid(), FlowStatusId = waiting.Id, FlowStatusChangedOn = DateTime.Now.AddMinutes(-61) };
            var onTime = new Case { Id = Guid.NewGuid(), FlowStatusId = waiting.Id, FlowStatusChangedOn = DateTime.Now.AddMinutes(-50) };
            _api.Db.Table<Case>().AddRange(new[] { late, onTime });

            Assert.Null(_api.RunJob(new JobKey("WorkflowTimeoutCheckerJob", "WorkflowTimeoutCheckerJob")));

            Assert.Equal(waiting.TimeoutFlowStatusId, late.FlowStatusId);
            Assert.True(late.FlowStatusChangedOn > DateTime.Now.AddMinutes(-1));
            Assert.Equal(waiting.Id, onTime.FlowStatusId);
        }

        [Fact]
        public void TemplateRepositoryJob_RemovesTheOldFilesOfVersionsTheDatabaseHasNot()
        {
            var version = new TemplateVersion { Id = Guid.NewGuid(), TemplateId = Guid.NewGuid() };
            _api.Db.Table<TemplateVersion>().Add(version);
            Guid removed = Guid.NewGuid(), fresh = Guid.NewGuid();
            string json(Guid id) => Path.Combine(_api.Settings.Object.TemplateVersionFolder, id + ".json");
            string resx(Guid id) => _api.Settings.Object.ResourceFolder + $"{version.TemplateId}#{id}_nb-NO.resx";
            foreach (string file in new[] { json(version.Id), resx(version.Id), json(removed), resx(removed), json(fresh) })
            {
                File.WriteAllText(file, "{}");
                File.SetLastWriteTime(file, file.Contains(fresh.ToString()) ? DateTime.Now : DateTime.Now.AddDays(-2));
            }

            Assert.Null(_api.RunJob(new JobKey("SynchronizeTemplateRepositoryJob", "SynchronizeTemplateRepositoryJob")));

            Assert.True(File.Exists(json(version.Id)) && File.Exists(resx(version.Id)) && File.Exists(json(fresh)));
            Assert.False(File.Exists(json(removed)) || File.Exists(resx(removed)));
        }

        [Fact]
        public void ZipCodeJob_MakesThePostalCodesEqualToTheRegister()
        {
            byte[] register = Encoding.GetEncoding("ISO-8859-1").GetBytes("0001\tOSLO\t0301\tOSLO\tP\r\n1440\tDRØBAK\t3212\tFROGN\tB\r\n");
            using (var server = new HttpStandIn(c => { c.Response.OutputStream.Write(register, 0, register.Length); c.Response.Close(); }))
            {
                _api.Settings.Setup(s => s.ZipCodeRegisterUrl).Returns(server.Url + "postnummerregister-ansi.txt");
                _api.Db.Table<ZipCode>().AddRange(new[] { new ZipCode { Code = "0001", Place = "OLD" }, new ZipCode { Code = "9999", Place = "GONE" } });
                Assert.Null(_api.RunJob(new JobKey("ZipCodeUpdaterJob", "ZipCodeUpdaterJob")));
            }

            Assert.Equal(new[] { "0001 OSLO 0301", "1440 DRØBAK 3212" }, _api.Db.Table<ZipCode>().Select(z => $"{z.Code} {z.Place} {z.MunicipalityNumber}").OrderBy(z => z).ToArray());
        }
    }
}
