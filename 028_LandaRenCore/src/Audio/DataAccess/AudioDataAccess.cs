/*
 * Reads and writes audio interface profiles and their settings through stored procedures, using
 * Dapper. Each method opens its own SqlConnection, runs one procedure and disposes the connection.
 * Any exception is logged and swallowed, so readers return an empty list, saves return 0 and
 * deletes return silently. Callers therefore cannot tell a database failure from an empty result
 * except through the log.
 */
namespace LandaRen.Core.Audio.DataAccess {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using Dapper;
    using LandaRen.Core.Utilities;

    public static class AudioDataAccess
    {
        public static List<AudioInterfaceProfile> GetAllAudioProfiles(string connectionString)
        {
            try
            {
                // Dapper opens a closed connection itself, so no Open call is needed; the using
                // block disposes the connection.
                using (var conn = new SqlConnection(connectionString))
                {
                    // Dapper maps result columns to AudioInterfaceProfile properties by name.
                    return conn.Query<AudioInterfaceProfile>("AudioInterfaceProfiles_GetAllAudioProfiles", commandType: CommandType.StoredProcedure).ToList();
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ApplicationEnum.CoreLibrary, "AudioDataAccess.GetAllAudioProfiles", "SQL Error", ex, System.Diagnostics.TraceEventType.Error);
                return new List<AudioInterfaceProfile>();
            }
        }

        public static List<AudioInterfaceProfile> GetActiveAudioProfiles(string connectionString)
        {
            try
            {
                using (var conn = new SqlConnection(connectionString))
                {
                    // Uses the same mapping as GetAllAudioProfiles; the stored procedure decides
                    // which profiles count as active.
                    return conn.Query<AudioInterfaceProfile>("AudioInterfaceProfiles_GetActiveAudioProfiles", commandType: CommandType.StoredProcedure).ToList();
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ApplicationEnum.CoreLibrary, "AudioDataAccess.GetActiveAudioProfiles", "SQL Error", ex, System.Diagnostics.TraceEventType.Error);
                return new List<AudioInterfaceProfile>();
            }
        }

        /// <summary>
        /// Returns the first column of the first row the save procedure produces; a failed call
        /// also returns 0.
        /// </summary>
        public static int SaveAudioProfile(AudioInterfaceProfile audioProfile, string connectionString)
        {
            try
            {
                using (var conn = new SqlConnection(connectionString))
                {
                    // InterfaceID is passed explicitly as an int; the other members become
                    // parameters named after their properties.
                    return conn.ExecuteScalar<int>("AudioInterfaceProfiles_SaveProfile", new { audioProfile.ProfileID, audioProfile.ProfileName, audioProfile.IsActive, InterfaceID = (int)audioProfile.InterfaceID }, commandType: System.Data.CommandType.StoredProcedure);
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ApplicationEnum.CoreLibrary, "AudioDataAccess.SaveAudioProfile", "SQL Error", ex, System.Diagnostics.TraceEventType.Error);
                return 0;
            }
        }

        /// <summary>
        /// This method does not call DeleteAudioProfileSettings; a profile's settings are deleted
        /// by that separate call.
        /// </summary>
        public static void DeleteAudioProfile(int profileId, string connectionString)
        {
            try
            {
                using (var conn = new SqlConnection(connectionString))
                {
                    conn.Execute("AudioInterfaceProfiles_DeleteProfile", new { ProfileID = profileId }, commandType: System.Data.CommandType.StoredProcedure);
                }
            }
            catch (Exception ex)
            {
                // The error is only logged, and the caller gets no sign that the delete failed.
                Log.LogException(ApplicationEnum.CoreLibrary, "AudioDataAccess.DeleteAudioProfile", "SQL Error", ex, System.Diagnostics.TraceEventType.Error);
            }
        }

        public static void DeleteAudioProfileSettings(int profileId, string connectionString)
        {
            try
            {
                using (var conn = new SqlConnection(connectionString))
                {
                    conn.Execute("AudioInterfaceSettings_DeleteProfileSettings", new { ProfileID = profileId }, commandType: System.Data.CommandType.StoredProcedure);
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ApplicationEnum.CoreLibrary, "AudioDataAccess.DeleteAudioProfileSettings", "SQL Error", ex, System.Diagnostics.TraceEventType.Error);
            }
        }

        /// <summary>
        /// Returns an empty list both when the profile has no settings and when the query fails.
        /// </summary>
        public static List<AudioInterfaceSetting> GetAllSettingsForAudioProfile(int profileId, string connectionString)
        {
            try
            {
                using (var conn = new SqlConnection(connectionString))
                {
                    return conn.Query<AudioInterfaceSetting>("AudioInterfaceSettings_GetAllSettingsForAudioProfile", new { ProfileID = profileId }, commandType: CommandType.StoredProcedure).ToList();
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ApplicationEnum.CoreLibrary, "AudioDataAccess.GetAllSettingsForAudioProfile", "SQL Error", ex, System.Diagnostics.TraceEventType.Error);
                return new List<AudioInterfaceSetting>();
            }
        }

        /// <summary>
        /// Like SaveAudioProfile, returns the procedure's scalar result, or 0 after a logged
        /// failure; SettingID, ProfileID, SettingName and SettingValue are sent as parameters of
        /// the same names.
        /// </summary>
        public static int SaveAudioInterfaceSetting(AudioInterfaceSetting interfaceSetting, string connectionString)
        {
            try
            {
                using (var conn = new SqlConnection(connectionString))
                {
                    return conn.ExecuteScalar<int>("AudioInterfaceSettings_SaveSetting", new {interfaceSetting.SettingID, interfaceSetting.ProfileID, interfaceSetting.SettingName, interfaceSetting.SettingValue}, commandType: System.Data.CommandType.StoredProcedure);
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ApplicationEnum.CoreLibrary, "AudioDataAccess.SaveAudioInterfaceSetting", "SQL Error", ex, System.Diagnostics.TraceEventType.Error);
                return 0;
            }
        }
    }
}
