using System.Collections.Generic;
using Trace.Common.Clients.DataAccess;
using LandaRen.Core.Servers;

namespace Trace.Common.Clients
{
    /// <summary>
    /// An e-mail contact saved by the user or the user's home team.
    /// </summary>
    public class StandardEmailFavorite
    {
        public int EmailFavoriteId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }
        public string TeamId { get; set; }
        public string UserId { get; set; }

        public static List<StandardEmailFavorite> GetStandardEmailFavorites(string userId, Server server)
        {
            var teamId = ClientDataAccess.GetHomeTeamForUser(userId, server.AldavoDb);
            return ClientDataAccess.GetStandardEmailFavorites(userId, teamId, server.AldavoDb);
        }
    }
}
