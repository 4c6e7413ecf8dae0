/*
 * Schedules a nightly zip code refresh with Quartz: ScheduleJob registers ZipCodeUpdaterJob under
 * a fixed cron trigger, and each firing calls ZipCodeService.UpdateZipCodes once and then returns
 * a completed task.
 */
#region

using System.Threading.Tasks;
using eDocument.Api.Common;
using eDocument.Server;
using eDocument.Server.BLL;
using Quartz;

#endregion

namespace eDocument.Api.Jobs
{
    public class
        ZipCodeUpdateScheduler : IApiService
    {
        private static readonly global::Common.Logging.ILog Log =
            global::Common.Logging.LogManager.GetLogger(typeof(ZipCodeUpdateScheduler));

        public void
            ScheduleJob(IScheduler
                               scheduler)
        {
            Log.Debug($"Setup() start");

            #region reading cron from config

            IJobDetail job = JobBuilder.Create<ZipCodeUpdaterJob>()
                                       .WithIdentity("ZipCodeUpdaterJob", "ZipCodeUpdaterJob")
                                       .Build();

            // cron-schedules
            string
                cron = "0 0 2 1/1 * ? *";

            ITrigger trigger = TriggerBuilder.Create()
                                             .WithIdentity("ZipCodeUpdater", "ZipCodeUpdater")
                                             .WithCronSchedule(cron)
                                             .Build();

            scheduler.ScheduleJob(job, trigger);
            Log.Debug($"Setup() end");

            #endregion
        }

        public class
            ZipCodeUpdaterJob : IJob
        {
            private readonly ZipCodeService _zipCodeService;

            public ZipCodeUpdaterJob(ZipCodeService zipCodeService)
            {
                _zipCodeService = zipCodeService;
            }

            /// <summary>
            /// UpdateZipCodes runs synchronously before the completed task is returned, and its
            /// exceptions are not caught here; logging uses the outer class's static logger.
            /// </summary>
            public Task Execute(IJobExecutionContext context)
            {
                Log.Debug($"Execute() start");
                _zipCodeService.UpdateZipCodes();
                return Task.CompletedTask;
            }
        }
    }
}
