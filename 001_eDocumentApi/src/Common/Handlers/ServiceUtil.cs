using eDocument.Server.Common;

namespace eDocument.Api.Common.Handlers
{
    /// <summary>The service factory that handlers outside the container create their services from.</summary>
    public static class ServiceUtil
    {
        public static IServiceFactory ServiceFactory { get; private set; }

        public static void SetServiceFactory(IServiceFactory serviceFactory)
        {
            ServiceFactory = serviceFactory;
        }
    }
}
