using System;
using System.Threading.Tasks;
using eDocument.Api.Common;
using Quartz;

namespace eDocument.Server.BLL.AbstractionLayer.Maintenance
{
    public class SynchronizeTemplateRepository : IApiService
    {
        public void ScheduleJob(IScheduler scheduler)
        {
        }
    }

    public class SynchronizeTemplateRepositoryJob : IJob
    {
        public Task Execute(IJobExecutionContext context)
        {
            throw new NotImplementedException();
        }
    }
}
