using System;
using LandaRen.Core.Servers;
using Trace.Clients.Tracker.Users.DataAccess;

namespace Trace.Clients.Tracker.Users
{
    /// <summary>
    /// Where the user sits in the organisation (home hospital, department and team), from the
    /// Aldavo account details. A user without an Aldavo row gets empty values.
    /// </summary>
    [Serializable]
    public class AccountDetails
    {
        public string HomeHospital { get; private set; }

        public string HomeDepartment { get; private set; }

        public string HomeTeam { get; private set; }

        public static AccountDetails GetAccountDetails(Server currentServer, string userId)
        {
            var dataAccess = new AccountDetailsDataAccess(currentServer.AldavoDb);
            var data = dataAccess.GetAldavoUserAccountDetails(userId);

            return new AccountDetails
            {
                HomeHospital = data?.HomeHospital ?? string.Empty,
                HomeDepartment = data?.HomeDepartment ?? string.Empty,
                HomeTeam = data?.HomeTeam ?? string.Empty
            };
        }
    }
}
