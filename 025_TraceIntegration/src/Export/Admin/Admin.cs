/*
 * Resubmits queued transfer items by id against the CurrentServer.AldavoDb database, making one
 * stored procedure call per id through AdminDataAccess.
 */
using System.Collections.ObjectModel;
using Trace.Integration.Export.Admin.Profiles.DataAccess;
using LandaRen.Core.Servers;

namespace Trace.Integration.Export.Admin
{
    public class Admin
    {
        public Server CurrentServer { get; set; }

        public Admin(Server currentServer)
        {
            CurrentServer = currentServer;
        }

        /// <summary>
        /// Ids are sent in collection order; if one call throws, the earlier ids stay resubmitted
        /// and the later ones are not tried.
        /// </summary>
        public void Resubmit(Collection<int> queueIDs)
        {
            var da = new AdminDataAccess(CurrentServer.AldavoDb);
            foreach (var queueId in queueIDs)
            {
                da.ResubmitItem(queueId);
            }
        }
    }
}
