using eDocument.Server.Common;

namespace eDocument.Server.Services
{
    public class DesignerService
    {
        public static IServiceFactory ServiceFactory { get; set; }
    }

    public class ServerService
    {
        public static IServiceFactory ServiceFactory { get; set; }
    }
}
