using System.Threading.Tasks;

namespace Trace.Integration.Lib.Api.AutoIndexEvents
{
    public interface IAutoIndexEventService
    {
        Task Create(AutoIndexEvent newEventData);
    }
}
