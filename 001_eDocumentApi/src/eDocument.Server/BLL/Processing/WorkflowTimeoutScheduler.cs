using System;
using System.Threading.Tasks;
using eDocument.Api.Common;
using Quartz;

namespace eDocument.Server.BLL.Processing
{
    public class WorkflowTimeoutScheduler : IApiService
    {
        public void ScheduleJob(IScheduler scheduler)
        {
        }

        public class WorkflowTimeoutCheckerJob : IJob
        {
            public Task Execute(IJobExecutionContext context)
            {
                throw new NotImplementedException();
            }
        }
    }
}
