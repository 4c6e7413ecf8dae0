/*
 * Passes user, team, department and hospital flag reads and writes straight through to
 * FlagDataAccess, adding no checks or defaults of its own. Flags can be read for one user, one
 * team, one flag name or all flags, and can be inserted, updated, deleted and copied between
 * users. Most getters return tables from the local FlagDataSet. The two Tvod getters return the
 * LandaRen.Core.Flags table type. No call depends on an earlier one.
 */
using Trace.Common.Setup.DataAccess;
using LandaRen.Core.Servers;

namespace Trace.Common.Setup
{
    /// <summary>
    /// Thin facade over FlagDataAccess for user and team settings flags. Every call builds a fresh
    /// data-access object from CurrentServer.AldavoDb, so no connection or state is held between
    /// calls.
    /// </summary>
    public class Flags
    {
        /// <summary>
        /// Must be set before any method runs; each method reads AldavoDb from it, and a null
        /// server throws on the first call.
        /// </summary>
        public Server CurrentServer { get; set; }

        /// <summary>
        /// The Server reference is stored, not its connection string, so a change to its AldavoDb
        /// is picked up by the next call.
        /// </summary>
        public Flags (Server curServer)
        {
            CurrentServer = curServer;
        }

        /// <summary>
        /// Writes a flag keyed only by user; the three values are passed in the order given.
        /// </summary>
        public void InsertUserSpecificFlag (string userID, string flagName, string flagValue1, string flagValue2,
            string flagValue3)
        {
            var flag = new DataAccess.FlagDataAccess (CurrentServer.AldavoDb);
            flag.InsertUserSpecificFlag (userID, flagName, flagValue1, flagValue2, flagValue3);
        }

        public void UpdateUserSpecificFlag (string userID, string flagName, string flagValue1, string flagValue2,
            string flagValue3)
        {
            var flag = new DataAccess.FlagDataAccess (CurrentServer.AldavoDb);
            flag.UpdateUserSpecificFlag (userID, flagName, flagValue1, flagValue2, flagValue3);
        }

        /// <summary>
        /// Returns a table of HDT flag rows for the user; GetUserFlag narrows it to one flag name.
        /// </summary>
        public FlagDataSet.UserHDTFlagsDataTable GetAllUserHDTFlags (string userID)
        {
            var flag = new DataAccess.FlagDataAccess (CurrentServer.AldavoDb);
            return flag.GetAllHDTFlagsForUser (userID);
        }

        /// <summary>
        /// Returns a table rather than a single value, so callers read the flag's values from its
        /// rows.
        /// </summary>
        public FlagDataSet.UserHDTFlagsDataTable GetUserFlag (string userID, string flagName)
        {
            var flag = new DataAccess.FlagDataAccess (CurrentServer.AldavoDb);
            return flag.RetrieveUserFlag (userID, flagName);
        }

        /// <summary>
        /// Calls the eight-argument InsertUserSpecificFlag overload on the data layer, which adds
        /// team, department and hospital scope to the user-only form. Here flagName comes after the
        /// four scope IDs. Delete and Update take the flag first, so argument order differs between
        /// these methods.
        /// </summary>
        public void InsertFlag (string userID, string teamID, string departmentID, string hospitalID, string flagName,
            string flagValue1, string flagValue2, string flagValue3)
        {
            var flagData = new DataAccess.FlagDataAccess (CurrentServer.AldavoDb);
            flagData.InsertUserSpecificFlag (userID, teamID, departmentID, hospitalID, flagName, flagValue1, flagValue2,
                flagValue3);
        }

        public FlagDataSet.ApplicationFlagsDataTable GetFlagsAssignedDirectlyToUser(string userID)
        {
            var data = new DataAccess.FlagDataAccess(CurrentServer.AldavoDb);
            return  data.GetFlagsAssignedDirectlyToUser(userID);
        }

        public FlagDataSet.ApplicationFlagsDataTable GetFlagsAssignedDirectlyToTeam(string teamID)
        {
            var data = new DataAccess.FlagDataAccess(CurrentServer.AldavoDb);
            return data.GetFlagsAssignedDirectlyToTeam ( teamID );
        }

        public FlagDataSet.ApplicationFlagsDataTable GetFlagsByFlagName(string flagName)
        {
            var data = new DataAccess.FlagDataAccess(CurrentServer.AldavoDb);
            return data.GetFlagsByFlagName(flagName);
        }

        public FlagDataSet.ApplicationFlagsDataTable GetAllFlags()
        {
            var data = new DataAccess.FlagDataAccess(CurrentServer.AldavoDb);
            return data.GetAllFlags();
        }

        /// <summary>
        /// Identifies the flag by name plus all four scope IDs, the same key that Update uses.
        /// </summary>
        public void Delete(string flag, string userID, string teamID, string departmentID, string hospitalID)
        {
            var data = new DataAccess.FlagDataAccess(CurrentServer.AldavoDb);
            data.Delete(flag, userID, teamID, departmentID, hospitalID);
        }

        /// <summary>
        /// The three values follow the same five key arguments as Delete, in the order used by
        /// InsertFlag.
        /// </summary>
        public void Update(string flag, string userID, string teamID, string departmentID, string hospitalID, string value1, string value2, string value3)
        {
            var data = new DataAccess.FlagDataAccess(CurrentServer.AldavoDb);
            data.Update(flag, userID, teamID, departmentID, hospitalID, value1, value2, value3);
        }

        /// <summary>
        /// Argument order matters: flags are read from fromUserID and written for toUserID.
        /// </summary>
        public void CopyUserFlags(string fromUserID, string toUserID)
        {
            var flag = new DataAccess.FlagDataAccess(CurrentServer.AldavoDb);
            flag.CopyUserFlags(fromUserID, toUserID);
        }
        /// <summary>
        /// Returns the ApplicationFlags table type from LandaRen.Core.Flags, not the local
        /// FlagDataSet type the other getters use, so the results are not interchangeable.
        /// </summary>
        public LandaRen.Core.Flags.DataAccess.FlagDataSet.ApplicationFlagsDataTable GetTvodFlagsAssignedDirectlyToUser (string userID)
        {
            var data = new DataAccess.FlagDataAccess (CurrentServer.AldavoDb);
            return data.GetTvodFlagsAssignedDirectlyToUser ( userID );
        }

        /// <summary>
        /// Team counterpart of the user Tvod getter; it returns the same LandaRen.Core table type.
        /// </summary>
        public LandaRen.Core.Flags.DataAccess.FlagDataSet.ApplicationFlagsDataTable GetTvodFlagsAssignedDirectlyToTeam (string teamID) 
        {
            var data = new DataAccess.FlagDataAccess (CurrentServer.AldavoDb);
            return data.GetTvodFlagsAssignedDirectlyToTeam ( teamID );
        }
    }
}
