using System;
using System.Threading.Tasks;
using eDocument.Api.Common;
using Quartz;

namespace eDocument.Api.Core.Handlers.Processing
{
    public class AbortedProcessRestartScheduler : IApiService
    {
        public void ScheduleJob(IScheduler scheduler)
        {
        }

        public class AbortedProcessRestartCheckerJob : IJob
        {
            public Task Execute(IJobExecutionContext context)
            {
                throw new NotImplementedException();
            }
        }
    }
}
