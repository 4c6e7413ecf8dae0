/*
 * Hands each new auto-index event to the injected repository unchanged and awaits it. The service
 * adds no checks, and the caller's task completes only when the repository's write does.
 */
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
        /// A failure while storing is passed on to the caller.
        /// </summary>
        public async Task Create(AutoIndexEvent newEventData)
        {
            await Repository.Create(newEventData);
        }
    }
}
