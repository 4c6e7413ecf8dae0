/*
 * Forwards team-to-profile link operations to a TransferTeamDataAccess, building a new one from
 * CurrentServer.AldavoDb on every call.
 */
using System;
using System.Collections.Generic;
using Trace.Integration.Export.Admin.Profiles.DataAccess;
using LandaRen.Core.Servers;

namespace Trace.Integration.Export.Admin.Profiles
{
    public class Teams
    {
        public Teams(Server currentServer)
        {
            CurrentServer = currentServer;
        }

        public Server CurrentServer { get; set; }

        public List<TransferProfileTeamItem> GetTeams(Guid transferProfileId)
        {
            var da = new TransferTeamDataAccess(CurrentServer.AldavoDb);

            return da.GetTeams(transferProfileId);
        }

        /// <summary>
        /// Uses a different procedure from GetTeams for the same profile id, so which fields are
        /// filled depends on the columns that procedure returns.
        /// </summary>
        public List<TransferProfileTeamItem> GetTeamsEx(Guid transferProfileId)
        {
            var da = new TransferTeamDataAccess(CurrentServer.AldavoDb);

            return da.GetTeamsEx(transferProfileId);
        }

        /// <summary>
        /// Returns the Guid that the create procedure selects; the call throws if none comes back.
        /// </summary>
        public Guid Create(Guid transferProfileID, string teamID)
        {
            var da = new TransferTeamDataAccess(CurrentServer.AldavoDb);

            return da.Create(transferProfileID, teamID);
        }

        public void Delete(Guid transferProfileTeamId)
        {
            var da = new TransferTeamDataAccess(CurrentServer.AldavoDb);
            da.Delete(transferProfileTeamId);
        }

        /// <summary>
        /// Returns true when the team is linked to at least one profile, using the count test in
        /// the data layer.
        /// </summary>
        public bool IsInUseOnAnyProfile(string teamId)
        {
            var da = new TransferTeamDataAccess(CurrentServer.AldavoDb);
            return da.IsInUseOnAnyProfile(teamId);
        }
    }
}
