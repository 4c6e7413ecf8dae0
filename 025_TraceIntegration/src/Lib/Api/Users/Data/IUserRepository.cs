using System.Threading.Tasks;

namespace Trace.Integration.Lib.Api.Users.Data
{
    public interface IUserRepository
    {
        Task<string> LookupUserIdFromIdentifier(string userIdentifier);
    }
}
