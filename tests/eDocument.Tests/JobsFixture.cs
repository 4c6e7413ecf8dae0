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
    /// point at a temporary folder and at the stand-ins of the tests, and the database is held in memory by EF's test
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

            var dbFactory = new Mock<IDbFactory>();
            dbFactory.Setup(f => f.CreateDbContext()).Returns(() => Db.CreateContext());
            Assembly[] assemblies = { typeof(Startup).Assembly };
            ApiState = new ApiState(dbFactory.Object, Settings.Object, new System.IO.Abstractions.FileSystem(), new DefaultClock(), assemblies, false);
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

    /// <summary>The rows of the tables in lists; each context made over them has EF's test doubles of its sets.</summary>
    public sealed class TestDb
    {
        private readonly Dictionary<Type, IList> _tables = new Dictionary<Type, IList>();

        public int SaveCount;

        public List<T> Table<T>()
        {
            lock (_tables)
            {
                if (!_tables.TryGetValue(typeof(T), out IList table))
                    _tables[typeof(T)] = table = new List<T>();
                return (List<T>)table;
            }
        }

        public EdocContext CreateContext()
        {
            var context = new Mock<EdocContext>();
            context.Setup(c => c.SaveChanges()).Returns(() => Interlocked.Increment(ref SaveCount));
            EdocContext db = context.Object;
            MethodInfo createSet = typeof(TestDb).GetMethod(nameof(CreateSet), BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (PropertyInfo set in typeof(EdocContext).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)))
                set.SetValue(db, createSet.MakeGenericMethod(set.PropertyType.GetGenericArguments()).Invoke(this, null));
            return db;
        }

        private DbSet<T> CreateSet<T>() where T : class
        {
            List<T> rows = Table<T>();
            var set = new Mock<DbSet<T>>();
            IQueryable<T> query() { lock (rows) return rows.ToList().AsQueryable(); }
            set.As<IQueryable<T>>().Setup(q => q.Provider).Returns(() => query().Provider);
            set.As<IQueryable<T>>().Setup(q => q.Expression).Returns(() => query().Expression);
            set.As<IQueryable<T>>().Setup(q => q.ElementType).Returns(typeof(T));
            set.As<IQueryable<T>>().Setup(q => q.GetEnumerator()).Returns(() => query().GetEnumerator());
            set.Setup(s => s.AsNoTracking()).Returns(() => set.Object);
            set.Setup(s => s.Add(It.IsAny<T>())).Returns<T>(row => { lock (rows) rows.Add(row); return row; });
            set.Setup(s => s.AddRange(It.IsAny<IEnumerable<T>>())).Returns<IEnumerable<T>>(added => { lock (rows) rows.AddRange(added); return added; });
            set.Setup(s => s.Remove(It.IsAny<T>())).Returns<T>(row => { lock (rows) rows.Remove(row); return row; });
            set.Setup(s => s.RemoveRange(It.IsAny<IEnumerable<T>>())).Returns<IEnumerable<T>>(removed => { lock (rows) rows.RemoveAll(removed.ToList().Contains); return removed; });
            return set.Object;
        }
    }
}
