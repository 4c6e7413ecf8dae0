using eDocument.Core.Web;

namespace eDocument.Api.Controllers
{
    /// <summary>
    /// Class used for Api routes which does not use JWT-tokens
    /// </summary>
    public class ApiDriverUserProvider
    {
        private readonly ApiUser _apiUser;
        public ApiDriverUserProvider(ApiUser apiUser)
        {
            _apiUser = apiUser;
        }

        public ApiUser GetUser()
        {
            return _apiUser;
        }
    }
}
