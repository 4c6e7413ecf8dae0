/*
 * Acts both as a service over transfer profiles and as a small value holding one profile's id,
 * name and enabled flag. The service methods build a TransferProfileDataAccess from
 * CurrentServer.AldavoDb on each call and forward to it; GetProfileForTeam also turns the returned
 * row into a new Profile. Instances made with the parameterless constructor, or returned by
 * GetProfileForTeam, have no CurrentServer, so their service methods cannot be called until it is
 * set.
 */
using System;
using System.Collections.Generic;
using Trace.Integration.Export.Admin.Profiles.DataAccess;
using LandaRen.Core.Servers;

namespace Trace.Integration.Export.Admin.Profiles
{
    public class Profile
    {
        public Profile(Server currentServer)
        {
            CurrentServer = currentServer;
        }

        public Profile()
        {
        }

        public Server CurrentServer { get; set; }

        public Guid TransferProfileID { get; set; }
        public string TransferProfileName { get; set; }
        public bool IsEnabled { get; set; }

        public bool TeamHasActiveProfile(string teamId)
        {
            var da = new TransferProfileDataAccess(CurrentServer.AldavoDb);
            return da.TeamHasActiveProfile(teamId);
        }

        /// <summary>
        /// Returns null when the team has no profile; otherwise the returned Profile carries only
        /// the id, name and enabled flag.
        /// </summary>
        public Profile GetProfileForTeam(string teamId)
        {
            var da = new TransferProfileDataAccess(CurrentServer.AldavoDb);
            return LoadProfileFromRow(da.GetProfileForTeam(teamId));
        }

        public bool ProfileExistsForTeam(string teamId)
        {
            var da = new TransferProfileDataAccess(CurrentServer.AldavoDb);
            return da.ProfileExistsForTeam(teamId);
        }
        public List<TransferProfileItem> GetProfiles()
        {
            var da = new TransferProfileDataAccess(CurrentServer.AldavoDb);
            return da.GetProfiles();
        }

        /// <summary>
        /// The argument is sent to the data layer as TransferProfileID.
        /// </summary>
        public List<TransferProfileItem> GetProfile(Guid transferProcessId)
        {
            var da = new TransferProfileDataAccess(CurrentServer.AldavoDb);
            return da.GetProfile(transferProcessId);
        }

        public List<TransferProfileItem> GetProfilesAdmin()
        {
            var da = new TransferProfileDataAccess(CurrentServer.AldavoDb);
            return da.GetProfilesAdmin();
        }

        /// <summary>
        /// The two overloads differ only in who chooses the id: here the data layer generates one
        /// and does not return it.
        /// </summary>
        public void CreateProfile(string transferProfileName, bool isEnabled)
        {
            var da = new TransferProfileDataAccess(CurrentServer.AldavoDb);
            da.CreateProfile(transferProfileName, isEnabled);
        }

        public void CreateProfile(Guid transferProfileId, string transferProfileName, bool isEnabled)
        {
            var da = new TransferProfileDataAccess(CurrentServer.AldavoDb);
            da.CreateProfile(transferProfileId, transferProfileName, isEnabled);
        }

        public void UpdateProfile(Guid transferProfileId, string transferProfileName, bool isEnabled)
        {
            var da = new TransferProfileDataAccess(CurrentServer.AldavoDb);
            da.UpdateProfile(transferProfileId, transferProfileName, isEnabled);
        }

        /// <summary>
        /// Copies three fields from the row; HospitalName is dropped and CurrentServer is left
        /// unset.
        /// </summary>
        private Profile LoadProfileFromRow(TransferProfileItem profileSettings)
        {
            // A null from SingleOrDefault means the team has no profile row, and it is passed on
            // as null.
            if(profileSettings == null)
            {
                return null;
            }

            return new Profile
                   {
                       TransferProfileID = profileSettings.TransferProfileID,
                       TransferProfileName = profileSettings.TransferProfileName,
                       IsEnabled = profileSettings.IsEnabled
                   };
        }
    }
}
