using eDocument.Model;

namespace eDocument.Server.Hubs
{
    /// <summary>The connections of the Vapour agents.</summary>
    public interface IVapourHub
    {
    }

    public class VapourHub : IVapourHub
    {
        protected static IDbFactory DbFactory { get; private set; }

        public static void SetDbFactory(IDbFactory dbFactory)
        {
            DbFactory = dbFactory;
        }
    }
}
