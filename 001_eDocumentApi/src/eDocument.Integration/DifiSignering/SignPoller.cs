using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Quartz;

namespace eDocument.Integration.DifiSignering
{
    /// <summary>Polls DIFI for the status of the signing jobs of the customers entitled to signing.</summary>
    public class SignPoller : IJob
    {
        /// <summary>The organisations whose signing jobs are polled.</summary>
        public interface ICustomerRepository
        {
            IEnumerable<string> GetOrgs();
        }

        public Task Execute(IJobExecutionContext context)
        {
            throw new NotImplementedException();
        }
    }

    public static class PortalSignScheduler
    {
        public static void ScheduleJob(IScheduler scheduler)
        {
        }
    }
}
