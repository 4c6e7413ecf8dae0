using System.Threading.Tasks;
using Trace.Integration.Lib.Api.AutoIndexEvents.Data;

namespace Trace.Integration.Lib.Api.AutoIndexEvents
{
    public class AutoIndexEventService : IAutoIndexEventService
    {
        private IAutoIndexEventRepository Repository { get; set; }
        
        public AutoIndexEventService(IAutoIndexEventRepository autoIndexEventRepository)
        {
            Repository = autoIndexEventRepository;
        }
        
        /// <summary>
        /// Any failure while storing is swallowed by the repository, so this completes even when
        /// nothing was saved.
        /// </summary>
        public async Task Create(AutoIndexEvent newEventData)
        {
            await Repository.Create(newEventData);
        }
    }
}
