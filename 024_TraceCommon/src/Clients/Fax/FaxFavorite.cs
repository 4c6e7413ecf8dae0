namespace Trace.Common.Clients.Fax {
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using Trace.Common.Clients.DataAccess;
    using LandaRen.Core;
    using LandaRen.Core.Utilities;

    public class FaxFavorite {
        public int FaxFavoriteID { get; set; }
        public string UserID { get; set; }
        public string TeamID { get; set; }
        public string PhoneNumber { get; set; }
        public string DestinationName { get; set; }
        public int ServerID { get; set; }

        /// <summary>
        /// Loads and returns a list of fax favorites. First the favorites of the user and then those of
        /// the user's home team.
        /// </summary>
        /// <returns>Returns an empty collection unable to get a valid list, otherwise the loaded collection</returns>
        public static List<FaxFavorite> GetFaxFavorites(string userId, string connectionString) {
            // The user's own favorites come first and team favorites are appended after them.
            List<FaxFavorite> allFavorites;

            try {
                allFavorites = ClientDataAccess.GetFaxFavoritesForUser(userId, connectionString);

                List<FaxFavorite> teamFaves = ClientDataAccess.GetFaxFavoritesForTeam(ClientDataAccess.GetHomeTeamForUser(userId, connectionString), connectionString);

                if (teamFaves.Count > 0) {
                    allFavorites.AddRange(teamFaves);
                }
            } catch (Exception e) {
                // On any error the partial list is discarded, so the result is all or nothing and
                // never null.
                allFavorites = new List<FaxFavorite>();
                Log.LogException(ApplicationEnum.FaxServices, "FaxFavorite.GetFaxFavorites", "User ID: " + userId, e, System.Diagnostics.TraceEventType.Error);
            }

            return allFavorites;
        }

    }
}
