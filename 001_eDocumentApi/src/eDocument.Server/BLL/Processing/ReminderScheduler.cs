using System;
using System.Threading.Tasks;
using eDocument.Api.Common;
using Quartz;

namespace eDocument.Server.BLL.Processing
{
    public class ReminderScheduler : IApiService
    {
        public void ScheduleJob(IScheduler scheduler)
        {
        }

        public class ReminderCheckerJob : IJob
        {
            public Task Execute(IJobExecutionContext context)
            {
                throw new NotImplementedException();
            }
        }
    }
}
