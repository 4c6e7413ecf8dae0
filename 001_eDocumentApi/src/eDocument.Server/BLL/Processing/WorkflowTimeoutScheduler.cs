using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using eDocument.Api.Common;
using eDocument.Model;
using Quartz;

namespace eDocument.Server.BLL.Processing
{
    public class WorkflowTimeoutScheduler : IApiService
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(WorkflowTimeoutScheduler));

        public void ScheduleJob(IScheduler scheduler)
        {
            IJobDetail job = JobBuilder.Create<WorkflowTimeoutCheckerJob>()
                                       .WithIdentity(nameof(WorkflowTimeoutCheckerJob), nameof(WorkflowTimeoutCheckerJob))
                                       .Build();

            // Every five minutes.
            ITrigger trigger = TriggerBuilder.Create()
                                             .WithIdentity(nameof(WorkflowTimeoutScheduler), nameof(WorkflowTimeoutScheduler))
                                             .WithCronSchedule("0 0/5 * * * ?")
                                             .Build();

            scheduler.ScheduleJob(job, trigger);
        }

        /// <summary>Moves the cases that stayed in a flow status longer than its timeout on to the status it names.</summary>
        public class WorkflowTimeoutCheckerJob : IJob
        {
            private readonly IDbFactory _dbFactory;
            private readonly IClock _clock;

            public WorkflowTimeoutCheckerJob(IDbFactory dbFactory, IClock clock)
            {
                _dbFactory = dbFactory;
                _clock = clock;
            }

            public Task Execute(IJobExecutionContext context)
            {
                DateTime now = _clock.Now;
                using EdocContext db = _dbFactory.CreateDbContext();
                var timedOut = (from c in db.Cases
                                join s in db.FlowStatuses on c.FlowStatusId equals (Guid?)s.Id
                                where s.TimeoutMinutes != null && s.TimeoutFlowStatusId != null && c.FlowStatusChangedOn != null
                                select new { Case = c, s.TimeoutMinutes, s.TimeoutFlowStatusId })
                               .ToList()
                               .Where(x => x.Case.FlowStatusChangedOn.Value.AddMinutes(x.TimeoutMinutes.Value) <= now)
                               .ToList();
                foreach (var x in timedOut)
                {
                    Log.Info($"Case {x.Case.Id} timed out in status {x.Case.FlowStatusId}; moved to {x.TimeoutFlowStatusId}.");
                    x.Case.FlowStatusId = x.TimeoutFlowStatusId;
                    x.Case.FlowStatusChangedOn = now;
                }
                if (timedOut.Count > 0)
                    db.SaveChanges();
                return Task.CompletedTask;
            }
        }
    }
}
