using eDocument.Server.Common;

namespace eDocument.Api.Core.WebServices
{
    public class AdministratorService
    {
        public static IServiceFactory ServiceFactory { get; private set; }

        public static void SetServiceFactory(IServiceFactory serviceFactory)
        {
            ServiceFactory = serviceFactory;
        }
    }
}
