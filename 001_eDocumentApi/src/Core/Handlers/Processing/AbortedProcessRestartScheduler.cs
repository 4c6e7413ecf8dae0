using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Common.Logging;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers.Instance;
using eDocument.Core.Model;
using eDocument.Core.Web;
using eDocument.Model;
using Newtonsoft.Json.Linq;
using Quartz;

namespace eDocument.Api.Core.Handlers.Processing
{
    public class AbortedProcessRestartScheduler : IApiService
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(AbortedProcessRestartScheduler));

        public void ScheduleJob(IScheduler scheduler)
        {
            IJobDetail job = JobBuilder.Create<AbortedProcessRestartCheckerJob>()
                                       .WithIdentity(nameof(AbortedProcessRestartCheckerJob), nameof(AbortedProcessRestartCheckerJob))
                                       .Build();

            // Every quarter of an hour.
            ITrigger trigger = TriggerBuilder.Create()
                                             .WithIdentity(nameof(AbortedProcessRestartScheduler), nameof(AbortedProcessRestartScheduler))
                                             .WithCronSchedule("0 0/15 * * * ?")
                                             .Build();

            scheduler.ScheduleJob(job, trigger);
        }

        /// <summary>
        /// Submits the models of aborted processes again, as the payment job does for paid models: a process that
        /// goes through is removed, one that fails again counts the restart and keeps the failure's message.
        /// </summary>
        public class AbortedProcessRestartCheckerJob : IJob
        {
            /// <summary>After this many failed restarts a process is left to the administrators.</summary>
            private const int MaxRestarts = 5;

            private readonly IDbFactory _dbFactory;
            private readonly SubmitInstanceHandler _submitInstanceHandler;
            private readonly RSACryptoServiceProvider _privateKey;

            public AbortedProcessRestartCheckerJob(IDbFactory dbFactory, SubmitInstanceHandler submitInstanceHandler, ICoreModelKeyStore coreModelKeyStore)
            {
                _dbFactory = dbFactory;
                _submitInstanceHandler = submitInstanceHandler;
                _privateKey = coreModelKeyStore.GetKey();
            }

            public async Task Execute(IJobExecutionContext context)
            {
                List<AbortedProcess> processes;
                using (EdocContext db = _dbFactory.CreateDbContext())
                    processes = db.AbortedProcesses.AsNoTracking().Where(p => p.RestartCount < MaxRestarts).ToList();

                foreach (AbortedProcess process in processes)
                {
                    string failure = null;
                    try
                    {
                        JObject model = JObject.Parse(process.Model);
                        var customerId = new Guid(model["customerId"].Value<string>());
                        var instanceId = new Guid(model["instanceId"].Value<string>());
                        CoreModel.VerifySubmitToken(instanceId, model, out ApiUser apiUser, _privateKey,
                                                    model["submitToken"].Value<string>(), DateTime.Now);
                        await _submitInstanceHandler.Submit(customerId.ToString(), apiUser, model, false, null, null, null)
                                                    .ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        failure = e.Message;
                        Log.Error($"Restart of aborted process {process.Id} of instance {process.InstanceId} failed: {e.Message}", e);
                    }

                    using EdocContext db = _dbFactory.CreateDbContext();
                    AbortedProcess stored = db.AbortedProcesses.Single(p => p.Id == process.Id);
                    if (failure == null)
                    {
                        db.AbortedProcesses.Remove(stored);
                    }
                    else
                    {
                        stored.RestartCount++;
                        stored.Message = failure;
                    }
                    db.SaveChanges();
                }
            }
        }
    }
}
