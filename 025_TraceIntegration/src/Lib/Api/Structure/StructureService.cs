/*
 * Gives one entry point for hospital, team and user lookups against a single Trace server. The
 * constructor builds the Hospital, Team and User helpers from the same server, so every method
 * reads from that server. Each method passes its argument straight to one helper and returns its
 * result unchanged, with no filtering or caching here.
 */
namespace Trace.Integration.Lib.Api.Structure {
    using System.Collections.Generic;

    using Trace.Common.Setup;
    using Trace.Common.Setup.Models;
    using Trace.Common.Users;
    using Trace.Common.Users.Models;

    using LandaRen.Core.Servers;

    public class StructureService {

        private Server _currentServer;

        private Hospital _hospitals;
        private Team _teams;
        private User _users;

        public StructureService(Server currentServer) {
            this._currentServer = currentServer;
            this._teams = new Team(this._currentServer);
            this._hospitals = new Hospital(this._currentServer);
            this._users = new User(this._currentServer);
        }

        public IEnumerable<HospitalItem> GetHospitals() {
            return this._hospitals.GetHospitalItems();
        }

        public IEnumerable<string> GetHospitalTeams(string hospitalId) {
            return this._teams.GetTeamsForHospital(hospitalId);
        }

        public IEnumerable<UserItemPair> GetHospitalUsers(string hospitalId) {
            // Hospital users come from the Team helper, not the User helper.
            return this._teams.GetUsersForHospital(hospitalId);
        }

        public string GetTeamName(string teamId) {
            return this._teams.GetTeamDescription(teamId);
        }

        public IEnumerable<TeamItem> GetTeams() {
            return this._teams.GetTeamList();
        }

        public IEnumerable<string> GetTeamUsers(string teamId) {
            return this._teams.GetUsersForTeam(teamId);
        }

        public UserItem GetUserById(string userId) {
            return this._users.GetUserById(userId);
        }

        /// <summary>
        /// Unlike the string overload, this one takes the numeric Trace user id; the compile-time
        /// type of the argument decides which User lookup runs.
        /// </summary>
        public UserItem GetUserById(int traceUserId) {
            return this._users.GetUserById(traceUserId);
        }

        public string GetUserHomeTeam(string userId) {
            return this._teams.GetHomeTeamIDForUser(userId);
        }

        /// <summary>
        /// The onlyActive flag is passed through unchanged, so any filtering is done by the User
        /// helper.
        /// </summary>
        public IEnumerable<UserItem> GetUsers(bool onlyActive) {
            return this._users.GetUsers(onlyActive);
        }
    }
}
