/*
 * Grants users or groups access to a transaction through a PermissionDataAccess built from the
 * server's AldavoDb. The collection overload reads a one-character type prefix from each entry and
 * runs the entries in parallel; the string overload grants a single user directly.
 */
namespace Trace.Common.Transactions
{
    #region Directive
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using Trace.Common.Transactions.DataAccess;
    using LandaRen.Core.Servers;
    #endregion
    public class Permission
    {
        public Server CurrentServer { get; set; }

        public Permission(Server currentServer)
        {
            CurrentServer = currentServer;
        }

        public void EnsurePermissions(Collection<string> usersGroups, int trackingNumber)
        {
            var dataAccess = new PermissionDataAccess(CurrentServer.AldavoDb);
            // Entries run concurrently, in no set order, and share one dataAccess instance.
            // Example: "R|abc" has type 'R', and removing every "R|" leaves id "abc" for
            // EnsurePermissionUser; any other first character goes to EnsurePermissionGroup.
            Parallel.ForEach(usersGroups, (usersGroup) =>
            {
                var permissionType = usersGroup[0];
                var permissionId = usersGroup.Replace(string.Format("{0}|", permissionType), string.Empty);

                switch (permissionType)
                {
                    case 'R':
                        dataAccess.EnsurePermissionUser(permissionId, trackingNumber);
                        break;
                    default:
                        dataAccess.EnsurePermissionGroup(permissionId, trackingNumber);
                        break;
                }
            });
        }

        public void EnsurePermissions(string userID, int trackingNumber)
        {
            var dataAccess = new PermissionDataAccess(CurrentServer.AldavoDb);
            dataAccess.EnsurePermissionUser(userID, trackingNumber);
        }
    }
}
