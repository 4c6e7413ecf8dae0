using System.Threading.Tasks;

namespace Trace.Integration.Lib.Api.AutoIndexEvents.Data
{
    public interface IAutoIndexEventRepository
    {
        Task Create(AutoIndexEvent indexEvent);
    }
}
