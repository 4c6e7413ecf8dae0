using System.Threading.Tasks;

namespace Trace.Integration.Lib.Api.Users
{
    public interface IUserService
    {
        Task<string> LookupUserIdFromIdentifier(string userIdentifier);
    }
}
