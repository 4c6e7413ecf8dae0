using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Web.Http;
using Common.Logging;
using Common.Logging.Simple;
using eDocument.Api;
using eDocument.Api.Common;
using eDocument.Api.Core;
using eDocument.Model;
using Moq;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Matchers;
using Quartz.Listener;

namespace eDocument.Tests
{
    /// <summary>
    /// The API started as the program starts it, without mocking, so the scheduler runs with every job on it; settings
    /// point at a temporary folder and at the stand-ins of the tests, and the database is held in memory by EF6 test
    /// doubles of the sets.
    /// </summary>
    public sealed class JobsFixture : IDisposable
    {
        public JobsFixture()
        {
            LogManager.Adapter = Log;
            Folder = Path.Combine(Path.GetTempPath(), "edoc-jobs-" + Guid.NewGuid().ToString("N"));
            Imap = new ImapStandIn("case@example.org", "secret");
            Difi = new DifiStandIn();

            string folder(string name) => Path.Combine(Folder, name) + "/";
            Settings = new Mock<IConfigurationSettings>();
            Settings.Setup(s => s.BaseFolder).Returns(Folder);
            Settings.Setup(s => s.AttachmentRepositoryFolder).Returns(Path.Combine(Folder, "AttachmentRepository"));
            Settings.Setup(s => s.CoreModelFolder).Returns(folder("CoreModel"));
            Settings.Setup(s => s.CoreModelKeyPath).Returns(Path.Combine(Folder, "Keys", "CoreModel.key"));
            Settings.Setup(s => s.PaymentModelFolder).Returns(Path.Combine(Folder, "PaymentModel"));
            Settings.Setup(s => s.ResourceFolder).Returns(folder("Resources"));
            Settings.Setup(s => s.TemplateVersionFolder).Returns(Path.Combine(Folder, "TemplateVersion"));
            Settings.Setup(s => s.CaseImapHost).Returns("127.0.0.1");
            Settings.Setup(s => s.CaseImapPort).Returns(Imap.Port);
            Settings.Setup(s => s.CaseImapUsername).Returns("case@example.org");
            Settings.Setup(s => s.CaseImapPassword).Returns("secret");
            Settings.Setup(s => s.CaseImapCronSchedule).Returns(CaseImapCron);
            Settings.Setup(s => s.DifiSignUrl).Returns(Difi.Url + "api/");
            Settings.Setup(s => s.DifiSignOrganizationNumber).Returns(DifiStandIn.Broker);
            Settings.Setup(s => s.CorsOrigins).Returns("https://viewer.example");

            Assembly[] assemblies = { typeof(Startup).Assembly };
            ApiState = new ApiState(Db, Settings.Object, new System.IO.Abstractions.FileSystem(), new DefaultClock(), assemblies, false);
            ApiState.CreateDirectories();
            WebApiApplication.Application_Start(new HttpConfiguration(), ApiState, false, assemblies);
            Scheduler = new StdSchedulerFactory().GetScheduler().Result;
        }

        public const string CaseImapCron = "0 0/7 * * * ?";

        public string Folder { get; }
        public CapturingLoggerFactoryAdapter Log { get; } = new CapturingLoggerFactoryAdapter();
        public ImapStandIn Imap { get; }
        public DifiStandIn Difi { get; }
        public Mock<IConfigurationSettings> Settings { get; }
        public TestDb Db { get; } = new TestDb();
        public ApiState ApiState { get; }
        public IScheduler Scheduler { get; }

        /// <summary>Fires the job on the scheduler and waits for its end; the exception it ended with, if any.</summary>
        public JobExecutionException RunJob(JobKey key)
        {
            var listener = new EndListener(key.ToString());
            Scheduler.ListenerManager.AddJobListener(listener, KeyMatcher<JobKey>.KeyEquals(key));
            try
            {
                Scheduler.TriggerJob(key).Wait();
                if (!listener.Ended.Wait(TimeSpan.FromSeconds(60)))
                    throw new TimeoutException(key + " did not end.");
                return listener.Exception;
            }
            finally
            {
                Scheduler.ListenerManager.RemoveJobListener(listener.Name);
            }
        }

        public string Logged => string.Join("\n", Log.LoggerEvents.ToArray().Select(e => e.Level + " " + e.RenderedMessage + " " + e.Exception));

        public void Dispose()
        {
            Scheduler.Shutdown().Wait();
            Imap.Dispose();
            Difi.Dispose();
            Directory.Delete(Folder, true);
        }

        private sealed class EndListener : JobListenerSupport
        {
            public EndListener(string name)
            {
                Name = name + Guid.NewGuid();
            }

            public override string Name { get; }
            public ManualResetEventSlim Ended { get; } = new ManualResetEventSlim();
            public JobExecutionException Exception { get; private set; }

            public override System.Threading.Tasks.Task JobWasExecuted(IJobExecutionContext context, JobExecutionException jobException, CancellationToken cancellationToken = default)
            {
                Exception = jobException;
                Ended.Set();
                return System.Threading.Tasks.Task.CompletedTask;
            }
        }
    }

    /// <summary>The rows of the tables in lists; each context made over them has a <see cref="MemorySet{T}"/> for each set.</summary>
    public sealed class TestDb : IDbFactory
    {
        private readonly Dictionary<Type, IList> _tables = new Dictionary<Type, IList>();

        public int SaveCount;

        public List<T> Table<T>() => (List<T>)Table(typeof(T));

        public EdocContext CreateDbContext() => new Context(this);

        private IList Table(Type type)
        {
            lock (_tables)
            {
                if (!_tables.TryGetValue(type, out IList table))
                    _tables[type] = table = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
                return table;
            }
        }

        private sealed class Context : EdocContext
        {
            private readonly TestDb _db;

            public Context(TestDb db)
            {
                _db = db;
                foreach (PropertyInfo set in typeof(EdocContext).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)))
                {
                    Type entity = set.PropertyType.GetGenericArguments()[0];
                    set.SetValue(this, Activator.CreateInstance(typeof(MemorySet<>).MakeGenericType(entity), db.Table(entity)));
                }
            }

            public override int SaveChanges() => Interlocked.Increment(ref _db.SaveCount);
        }
    }
}
