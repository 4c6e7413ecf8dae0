using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using eDocument.Model;
using eDocument.Api.Common;
using Microsoft.AspNet.SignalR;

namespace eDocument.Api.Common
{
    /// <summary>The connections of the Vapour agents.</summary>
    public interface IVapourHub
    {
        /// <summary>Tells the agent on the connection to disconnect.</summary>
        void NotifyClientOfDisconnect(string connectionId);

        /// <summary>Marks the agent as not connected; the caller saves the change.</summary>
        void SetConnectionAsStoppedInDatabase(VapourClient vapourClient);
    }
}

namespace eDocument.Server.Hubs
{
    /// <summary>
    /// The hub the Vapour agents keep connected to, with their api token in the query string ("apiToken"). On
    /// (re)connecting, an agent's connection is kept with it, and the pending processes of its form boxes that were
    /// not handed out yet are put in a new bundle, whose token the agent is sent (bundleReady) to download it.
    /// </summary>
    public class VapourHub : Hub, IVapourHub
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(VapourHub));

        protected static IDbFactory DbFactory { get; private set; }

        public static void SetDbFactory(IDbFactory dbFactory)
        {
            DbFactory = dbFactory;
        }

        public override Task OnConnected()
        {
            Connect();
            return base.OnConnected();
        }

        public override Task OnReconnected()
        {
            Connect();
            return base.OnReconnected();
        }

        public override Task OnDisconnected(bool stopCalled)
        {
            using (EdocContext db = DbFactory.CreateDbContext())
            {
                string connectionId = Context.ConnectionId;
                VapourClient client = db.VapourClients.FirstOrDefault(c => c.ConnectionId == connectionId);
                if (client != null)
                {
                    SetConnectionAsStoppedInDatabase(client);
                    db.SaveChanges();
                }
            }
            return base.OnDisconnected(stopCalled);
        }

        public void NotifyClientOfDisconnect(string connectionId)
        {
            GlobalHost.ConnectionManager.GetHubContext<VapourHub>().Clients.All.disconnect(connectionId);
        }

        public void SetConnectionAsStoppedInDatabase(VapourClient vapourClient)
        {
            vapourClient.ConnectionId = null;
        }

        /// <summary>
        /// Queues a submitted instance for the Vapour agent of the form box its subscription delivers to; the agent gets
        /// it in its next bundle. The caller saves. Null when the box has no agent.
        /// </summary>
        public static PendingProcess AddPendingProcess(EdocContext db, eDocument.Model.Instance instance, DateTime now)
        {
            Guid? boxId = (from v in db.TemplateVersions
                           join sub in db.Subscriptions on v.TemplateId equals sub.TemplateId
                           join b in db.FormBoxes on sub.FormBoxId equals (Guid?)b.Id
                           where v.Id == instance.TemplateVersionId && sub.SubscribedByCustomerId == instance.CustomerId && b.VapourClientId != null
                           select (Guid?)b.Id).FirstOrDefault();
            if (boxId == null) return null;
            var process = new PendingProcess { Id = Guid.NewGuid(), InstanceId = instance.Id, FormBoxId = boxId.Value, Status = PendingProcess.StatusPending, CreatedOn = now };
            db.PendingProcesses.Add(process);
            return process;
        }

        private void Connect()
        {
            string apiToken = Context.QueryString["apiToken"];
            using (EdocContext db = DbFactory.CreateDbContext())
            {
                VapourClient client = string.IsNullOrWhiteSpace(apiToken) ? null : db.VapourClients.SingleOrDefault(c => c.Token == apiToken);
                if (client == null)
                {
                    Log.Warn($"Vapour connection {Context.ConnectionId} refused: unknown api token.");
                    Clients.Caller.unauthorized();
                    return;
                }
                client.ConnectionId = Context.ConnectionId;

                var pending = (from p in db.PendingProcesses
                               join b in db.FormBoxes on p.FormBoxId equals b.Id
                               where b.VapourClientId == client.Id && p.Status == PendingProcess.StatusPending && p.BundleToken == null
                               select p).ToList();
                string bundleToken = Guid.NewGuid().ToString("N");
                foreach (PendingProcess process in pending)
                    process.BundleToken = bundleToken;
                db.SaveChanges();
                if (pending.Count > 0)
                    Clients.Caller.bundleReady(bundleToken);
            }
        }
    }
}
