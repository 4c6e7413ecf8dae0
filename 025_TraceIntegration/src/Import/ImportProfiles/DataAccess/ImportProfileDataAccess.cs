/*
 * Reads and writes import profile rows through Dapper, opening a new SQL connection from the
 * sanitized connection string in every method. Two probes check the ImportProfiles table for
 * optional columns. SaveImportProfile uses the indexing probe to decide which parameter set to
 * send to a single insert-or-update procedure, so it works on schemas with or without that column.
 * Lookups map result columns onto ImportProfile properties by name.
 */
namespace Trace.Integration.Import.ImportProfiles.DataAccess
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;

    using Dapper;

    using LandaRen.Core.Utilities;

    public static class ImportProfileDataAccess
    {
        /// <summary>
        /// Checks for a TransactionSubType column on ImportProfiles through sys.columns. The
        /// IF/ELSE always returns exactly one row of 1 or 0, which lets Single() succeed and Dapper
        /// map the value to true or false.
        /// </summary>
        public static bool IsDynamicImportProfileSupported(string connectionString)
        {
            // Despite the name, this holds inline SQL, which is run with CommandType.Text.
            const string procName =
                @"
                IF (EXISTS (SELECT *
                 FROM sys.columns 
          WHERE Name = N'TransactionSubType'
          AND Object_ID = Object_ID(N'ImportProfiles')))
                    SELECT 1
                ELSE
	                SELECT 0";

            using (var cnn = new SqlConnection(connectionString.SanitizeConnectionString()))
            {
                // The positional arguments are parameters, transaction, buffered, command timeout
                // and command type. With buffered set to true, all rows are read before the using
                // block disposes the connection.
                return cnn.Query<bool>(procName, null, null, true, null, CommandType.Text).Single();
            }
        }

        /// <summary>
        /// Same probe as above, for the IsDocumentIndexingEnabled column; SaveImportProfile depends
        /// on it.
        /// </summary>
        public static bool IsDocumentIndexingSupported(string connectionString)
        {
            const string procName =
                @"
                IF (EXISTS (SELECT *
                 FROM sys.columns 
          WHERE Name = N'IsDocumentIndexingEnabled'
          AND Object_ID = Object_ID(N'ImportProfiles')))
                    SELECT 1
                ELSE
	                SELECT 0";

            using (var cnn = new SqlConnection(connectionString.SanitizeConnectionString()))
            {
                return cnn.Query<bool>(procName, null, null, true, null, CommandType.Text).Single();
            }
        }

        public static List<ImportProfile> GetAllImportProfiles(string connectionString)
        {
            const string procName = "ImportProfiles_GetAllProfiles";

            using (var cnn = new SqlConnection(connectionString.SanitizeConnectionString()))
            {
                // An empty table yields an empty list, not null.
                return cnn.Query<ImportProfile>(procName, null, null, true, null, CommandType.StoredProcedure).ToList();
            }
        }

        public static List<ImportProfile> GetProfilesByType(
            ImportProfileTypes profileType,
            string connectionString)
        {
            const string procName = "ImportProfiles_GetProfilesByType";

            using (var cnn = new SqlConnection(connectionString.SanitizeConnectionString()))
            {
                // The enum is sent as its integer value under the ProfileTypeID parameter name.
                var values = new { ProfileTypeID = (int)profileType };

                return cnn.Query<ImportProfile>(procName, values, null, true, null, CommandType.StoredProcedure)
                    .ToList();
            }
        }

        public static List<ImportProfile> GetActiveProfilesByType(
            ImportProfileTypes profileType,
            string connectionString)
        {
            // Differs from GetProfilesByType only in the stored procedure called; that procedure
            // decides which profiles count as active.
            const string procName = "ImportProfiles_GetActiveProfilesByType";

            using (var cnn = new SqlConnection(connectionString.SanitizeConnectionString()))
            {
                var values = new { ProfileTypeID = (int)profileType };

                return cnn.Query<ImportProfile>(procName, values, null, true, null, CommandType.StoredProcedure)
                    .ToList();
            }
        }

        public static ImportProfile GetImportProfileByID(Guid profileId, string connectionString)
        {
            const string procName = "ImportProfiles_GetProfileByID";

            using (var cnn = new SqlConnection(connectionString.SanitizeConnectionString()))
            {
                var values = new { ImportProfileID = profileId };

                // FirstOrDefault returns null when no profile has this ID and ignores any extra
                // rows.
                return cnn.Query<ImportProfile>(procName, values, null, true, null, CommandType.StoredProcedure)
                    .FirstOrDefault();
            }
        }

        public static void SaveImportProfile(ImportProfile importProfile, string connectionString)
        {
            using (var cnn = new SqlConnection(connectionString.SanitizeConnectionString()))
            {
                // The probe opens its own connection before this one is used. When the column
                // exists, IsDocumentIndexingEnabled is sent; otherwise the same procedure receives
                // the shorter parameter set.
                if (IsDocumentIndexingSupported(connectionString))
                {
                    const string procedureName = "ImportProfiles_InsertOrUpdate";

                    // Anonymous-type property names become the procedure's parameter names, so
                    // renaming one breaks the call; enum values are cast to int.
                    var values = new
                    {
                        ImportProfileID = importProfile.ProfileID,
                        ProfileName = importProfile.ProfileName,
                        Description = importProfile.ProfileDescription,
                        ShareDirectory = importProfile.ShareDirectory,
                        MetadataFileFilter = importProfile.MetadataFileFilter,
                        TransactionType = importProfile.TransactionType,
                        TransactionSubType = importProfile.TransactionSubType,
                        TraceApplicationCode = importProfile.TraceApplicationCode,
                        TransactionInitialStatusCode = importProfile.TransactionInitialStatus,
                        ProfileTypeID = (int)importProfile.ProfileType,
                        PostProcessor = (int)importProfile.PostProcessor,
                        IsActive = importProfile.IsActive,
                        IsDocumentIndexingEnabled = importProfile.IsDocumentIndexingEnabled
                    };

                    cnn.Execute(procedureName, values, commandType: CommandType.StoredProcedure);
                }
                else
                {
                    const string procedureName = "ImportProfiles_InsertOrUpdate";

                    var values = new
                    {
                        ImportProfileID = importProfile.ProfileID,
                        ProfileName = importProfile.ProfileName,
                        Description = importProfile.ProfileDescription,
                        ShareDirectory = importProfile.ShareDirectory,
                        MetadataFileFilter = importProfile.MetadataFileFilter,
                        TransactionType = importProfile.TransactionType,
                        TransactionSubType = importProfile.TransactionSubType,
                        TraceApplicationCode = importProfile.TraceApplicationCode,
                        TransactionInitialStatusCode = importProfile.TransactionInitialStatus,
                        ProfileTypeID = (int)importProfile.ProfileType,
                        PostProcessor = (int)importProfile.PostProcessor,
                        IsActive = importProfile.IsActive
                    };

                    cnn.Execute(procedureName, values, commandType: CommandType.StoredProcedure);
                }
            }
        }

        public static bool ProfileExists(Guid profileId, string connectionString)
        {
            const string procName = "ImportProfiles_ProfileExists";

            using (var cnn = new SqlConnection(connectionString.SanitizeConnectionString()))
            {
                // The @ prefix is only C# verbatim-identifier syntax, so the parameter is still
                // named ImportProfileID.
                var values = new { @ImportProfileID = profileId };

                // SingleOrDefault gives 0 when the procedure returns no row and throws if it
                // returns more than one; any positive count means the profile exists.
                int count = cnn.Query<int>(procName, values, null, true, null, CommandType.StoredProcedure)
                    .SingleOrDefault();

                return count > 0;
            }
        }
    }
}
