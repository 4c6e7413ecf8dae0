using System.Web.Http;
using eDocument.Model;
using eDocument.Server.Common;

namespace eDocument.Api.Controllers
{
    /// <summary>Log-in through MinID, Feide and ID-porten.</summary>
    public class LogInController : ApiController
    {
        public static IServiceFactory ServiceFactory { get; set; }
        public static IDbFactory DbFactory { get; set; }

        public static void SspMinIdFeideSetup()
        {
        }

        public static void OidcIdPortenSetup()
        {
        }
    }
}
