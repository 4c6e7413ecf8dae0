using eDocument.Model;
using eDocument.Server.Common;

namespace eDocument.Server.BLL.AbstractionLayer
{
    /// <summary>Creates the processes of workflow forms.</summary>
    public static class DynamicProcessCreator
    {
        public static IServiceFactory ServiceFactory { get; private set; }
        public static IDbFactory DbFactory { get; private set; }

        public static void Setup(IServiceFactory serviceFactory, IDbFactory dbFactory)
        {
            ServiceFactory = serviceFactory;
            DbFactory = dbFactory;
        }
    }
}
