/*
 * Gives team lookups and edits through TeamDataAccess. It has the same two constructors as
 * Hospital, but the instance methods split into two groups. GetTeamList, GetTeamsBySecurityGroups,
 * GetTeamsBySecurityGroupsForQuality, GetTeamDescription, GetAllTeams and GetFlagValueForTeam use
 * ConnectionString. The rest read CurrentServer.AldavoDb, which is null when the object was built
 * from a string. Static helpers sanitize their own connection string. AddTeam and Update turn the
 * "!NONE!" department or hospital marker into null before writing.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Trace.Common.Setup.DataAccess;
using Trace.Common.Setup.Models;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;

namespace Trace.Common.Setup
{
    public class Team
    {
        public Team (string connectionString)
        {
            ConnectionString = StringExtensions.SanitizeConnectionString ( connectionString );
        }

        /// <summary>
        /// AldavoDb is copied once. Methods using ConnectionString keep that value, while
        /// CurrentServer methods read the live one.
        /// </summary>
        public Team (Server curServer)
        {
            CurrentServer = curServer;
            ConnectionString = CurrentServer.AldavoDb;
        }

        private string ConnectionString { get; set; }

        protected Server CurrentServer { get; set; }

        /// <summary>
        /// The returned DataSet is whatever the data layer leaves in the ref parameter after it has
        /// been filled for the given hospital and department lists.
        /// </summary>
        public DataSet GetTeamList (List<string> hospitalList, List<string> departmentList)
        {
            var dataSet = new DataSet ();
            var data = new TeamDataAccess ( ConnectionString );
            data.GetTeamList ( hospitalList, departmentList, ref dataSet );

            return dataSet;
        }

        public TeamsDataSet.TeamsDataTable GetTeamsBySecurityGroups (string userID)
        {
            var data = new TeamDataAccess ( ConnectionString );
            return data.GetTeamsBySecurityGroups ( userID );
        }

        public TeamsDataSet.TeamsDataTable GetTeamsBySecurityGroupsForQuality (string userID)
        {
            var data = new TeamDataAccess ( ConnectionString );
            return data.GetTeamsBySecurityGroupsForQuality ( userID );
        }

        /// <summary>
        /// A null or empty team returns an empty string at once, without opening a data-access
        /// object. For example, GetTeamDescription("") returns "".
        /// </summary>
        public string GetTeamDescription (string team)
        {
            if ( string.IsNullOrEmpty ( team ) )
            {
                return string.Empty;
            }

            var data = new TeamDataAccess ( ConnectionString );
            return data.GetTeamDescription ( team );
        }

        public TeamsDataSet.TeamsDataTable GetAllTeams ()
        {
            var data = new TeamDataAccess ( ConnectionString );
            return data.GetAllTeams ();
        }

        /// <summary>
        /// Unlike the list-filtered overload, this one returns TeamItem objects rather than a
        /// DataSet.
        /// </summary>
        public IEnumerable<TeamItem> GetTeamList ()
        {
            var data = new TeamDataAccess ( ConnectionString );
            return data.GetTeamList ();
        }

        public IEnumerable<TeamItem> GetTeamList (string hospitalId)
        {
            var data = new TeamDataAccess ( ConnectionString );
            return data.GetTeamList ( hospitalId );
        }

        /// <summary>
        /// Collects the Team column of each row in GetAllTeams, keeping the table's order and any
        /// repeats. An empty table gives an empty list, not null.
        /// </summary>
        public static List<string> GetAllTeamIDs (string connectionString)
        {
            var teamIds = new List<string> ();
            var data = new TeamDataAccess ( StringExtensions.SanitizeConnectionString ( connectionString ) );
            foreach (TeamsDataSet.TeamsRow row in data.GetAllTeams())
            {
                teamIds.Add ( row.Team );
            }
            
            return teamIds;
        }

        public TeamsDataSet.TeamDetailsDataTable GetTeams ()
        {
            var data = new TeamDataAccess ( CurrentServer.AldavoDb );
            return data.GetTeams ();
        }

        public TeamsDataSet.TeamDetailsDataTable GetTeams (string hospitalID)
        {
            var data = new TeamDataAccess ( CurrentServer.AldavoDb );
            return data.GetTeams ( hospitalID );
        }

        /// <summary>
        /// The id is passed unchanged; any pattern matching happens in TeamDataAccess.
        /// </summary>
        public TeamsDataSet.TeamsDataTable GetTeamsWithTeamIDLike (string id)
        {
            var data = new TeamDataAccess ( CurrentServer.AldavoDb );
            return data.GetTeamsWithTeamIDLike ( id );
        }

        public string GetSiteIdForTeam (string id)
        {
            var data = new TeamDataAccess ( CurrentServer.AldavoDb );
            return data.GetSiteIdForTeam ( id );
        }

        /// <summary>
        /// Takes the first column of each row as a string, so a DBNull cell becomes "". The list is
        /// sized to the row count, and the Collection wraps it rather than copying it.
        /// </summary>
        public System.Collections.ObjectModel.Collection<string> GetUsersForTeam(string teamID)
        {
            var data = new TeamDataAccess(CurrentServer.AldavoDb);
            DataTable dt = data.GetUsersForTeam(teamID);
            var list = new List<string>(dt.Rows.Count);
            foreach (DataRow row in dt.Rows)
            {
                list.Add(row[0].ToString());
            }
            return new System.Collections.ObjectModel.Collection<string>(list);
        }

        public string GetHomeTeamDescriptionForUser (string userId)
        {
            var data = new TeamDataAccess ( CurrentServer.AldavoDb );
            return data.GetHomeTeamDescriptionForUser ( userId );
        }

        /// <summary>
        /// Instance form using CurrentServer; the static overload below does the same lookup with a
        /// sanitized caller-supplied string.
        /// </summary>
        public string GetHomeTeamIDForUser (string userId)
        {
            var data = new TeamDataAccess ( CurrentServer.AldavoDb );
            return data.GetHomeTeamIDForUser ( userId );
        }

        public static string GetHomeTeamIDForUser (string userId, string connectionString)
        {
            var data = new TeamDataAccess ( StringExtensions.SanitizeConnectionString ( connectionString ) );
            return data.GetHomeTeamIDForUser ( userId );
        }

        /// <summary>
        /// "!NONE!" is the only value mapped to null; empty strings and other values pass
        /// unchanged. For example, deptId "!NONE!" with hospId "H1" reaches AddTeam as null and
        /// "H1".
        /// </summary>
        public bool AddTeam (string teamId, string teamDescription, string teamActive, string teamDemClnFlag,
            string deptId, string hospId)
        {
            if ( deptId == "!NONE!" )
            {
                deptId = null;
            }

            if ( hospId == "!NONE!" )
            {
                hospId = null;
            }

            var data = new TeamDataAccess ( CurrentServer.AldavoDb );
            return data.AddTeam ( teamId, teamDescription, teamActive, teamDemClnFlag, deptId, hospId );
        }

        public void Delete (string teamId)
        {
            var data = new TeamDataAccess ( CurrentServer.AldavoDb );
            data.Delete ( teamId );
        }

        /// <summary>
        /// Applies the same "!NONE!"-to-null mapping as AddTeam before the update. teamId and
        /// addedTeam are both passed through in that order.
        /// </summary>
        public bool Update (string teamId, string addedTeam, string teamDescription, string teamActive,
            string teamDemClnFlag, string deptId, string hospId)
        {
            if ( deptId == "!NONE!" )
            {
                deptId = null;
            }

            if ( hospId == "!NONE!" )
            {
                hospId = null;
            }

            var data = new TeamDataAccess ( CurrentServer.AldavoDb );
            return data.Update ( teamId, addedTeam, teamDescription, teamActive, teamDemClnFlag, deptId, hospId );
        }

        /// <summary>
        /// Static twin of the instance GetTeamDescription, with the same empty-string short cut
        /// before the connection string is touched.
        /// </summary>
        public static string GetTeamDescription (string teamId, string connectionString)
        {
            if ( string.IsNullOrEmpty ( teamId ) )
            {
                return string.Empty;
            }

            var data = new TeamDataAccess ( StringExtensions.SanitizeConnectionString ( connectionString ) );
            return data.GetTeamDescription ( teamId );
        }

        /// <summary>
        /// Returns the data layer's DataTable untyped; callers must know its columns.
        /// </summary>
        public DataTable GetUsersMatchingHospital (string hospitalId)
        {
            var data = new TeamDataAccess ( CurrentServer.AldavoDb );
            return data.GetUsersMatchingHospital ( hospitalId );
        }

        public DataTable GetTeamsMatchingHospital (string hospitalId)
        {
            var data = new TeamDataAccess ( CurrentServer.AldavoDb );
            return data.GetTeamsMatchingHospital ( hospitalId );
        }

        public IEnumerable<string> GetTeamsForHospital (string hospitalId)
        {
            var data = new TeamDataAccess ( CurrentServer.AldavoDb );
            return data.GetTeamsForHospital ( hospitalId );
        }

        /// <summary>
        /// Typed alternative to GetUsersMatchingHospital, yielding UserItemPair objects.
        /// </summary>
        public IEnumerable<UserItemPair> GetUsersForHospital (string hospitalId)
        {
            var data = new TeamDataAccess ( CurrentServer.AldavoDb );
            return data.GetUsersForHospital ( hospitalId );

        }

        /// <summary>
        /// Uses ConnectionString, so it works on either constructor. It is keyed by an int
        /// trackingNumber rather than a team ID.
        /// </summary>
        public string GetFlagValueForTeam (int trackingNumber, string flagName)
        {
            var data = new TeamDataAccess ( ConnectionString );
            return data.GetFlagValueForTeam ( trackingNumber, flagName );
        }
    }
}
