/*
 * Exposes transfer group permissions to callers that hold a Server. Each method builds a
 * TransferGroupPermissionsDataAccess from CurrentServer.AldavoDb and forwards one call to it,
 * adding no checks or caching. CurrentServer must be set before any call, or reading AldavoDb
 * throws.
 */
using System;
using System.Collections.Generic;
using Trace.Integration.Export.Admin.Profiles.DataAccess;
using LandaRen.Core.Servers;

namespace Trace.Integration.Export.Admin.Profiles
{
    public class GroupAccess
    {
        /// <summary>
        /// Every method opens a fresh data-access object against CurrentServer.AldavoDb, so
        /// setting CurrentServer later redirects all following calls.
        /// </summary>
        public GroupAccess(Server currentServer)
        {
            CurrentServer = currentServer;
        }

        public Server CurrentServer { get; set; }

        /// <summary>
        /// Each returned row's TransferGroupPermissionID is the value that Delete expects.
        /// </summary>
        public List<TransferGroupPermissionItem> GetGroups(Guid transferProfileID)
        {
            var da = new TransferGroupPermissionsDataAccess(CurrentServer.AldavoDb);
            return da.GetGroups(transferProfileID);
        }

        public List<TransferGroupPermissionUserItem> GetGroupUsers(Guid transferProfileID)
        {
            var da = new TransferGroupPermissionsDataAccess(CurrentServer.AldavoDb);
            return da.GetGroupUsers(transferProfileID);
        }

        /// <summary>
        /// Returns only users whose Active flag is 'Y', ordered by last name and then first name.
        /// </summary>
        public List<TransferGroupPermissionUserItem> GetActiveGroupUsers(Guid transferProfileID)
        {
            var da = new TransferGroupPermissionsDataAccess(CurrentServer.AldavoDb);
            return da.GetActiveGroupUsers(transferProfileID);
        }

        /// <summary>
        /// The permission id is generated in the data layer and not returned, so a caller needs
        /// GetGroups to find it for Delete.
        /// </summary>
        public void Create(Guid transferProfileID, string securityGroupID)
        {
            var da = new TransferGroupPermissionsDataAccess(CurrentServer.AldavoDb);
            da.Create(transferProfileID, securityGroupID);
        }

        public void Delete(Guid transferGroupPermissionID)
        {
            var da = new TransferGroupPermissionsDataAccess(CurrentServer.AldavoDb);
            da.Delete(transferGroupPermissionID);
        }

        /// <summary>
        /// Delegates to IsUserPermitted, so true means the permission procedure returned a nonzero
        /// value for this user; the call throws if no row comes back.
        /// </summary>
        public bool IsAuthenticated(string userID)
        {
            var da = new TransferGroupPermissionsDataAccess(CurrentServer.AldavoDb);
            return da.IsUserPermitted(userID);
        }
    }
}
