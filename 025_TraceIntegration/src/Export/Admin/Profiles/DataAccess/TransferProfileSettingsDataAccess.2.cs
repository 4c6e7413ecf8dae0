/*
 * Reads and writes export transfer-profile settings rows through stored procedures, using Dapper
 * over a new SqlConnection for each call. The constructor stores a sanitized connection string
 * that every method reads, and no other state is kept, so calls need no particular order. The two
 * reads differ only in the key they filter by. The create and update pairs send the same parameter
 * set, except that the WithoutMarkFax variants leave out the mark-fax flag. DocTypeFieldType is
 * the one value changed before sending: it becomes a nullable integer.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Trace.Integration.Export.Admin.Profiles;
using LandaRen.Core.Utilities;

namespace Trace.Integration.Export.Admin.Profiles.DataAccess
{
    public class TransferProfileSettingsDataAccess
    {
        public TransferProfileSettingsDataAccess(string connectionString)
        {
            // The string passes through SanitizeConnectionString only here; because the property
            // setter is public, a value assigned later is stored as given and used unchanged by
            // the next call.
            ConnectionString = connectionString.SanitizeConnectionString();
        }

        #region Properties

        public string ConnectionString { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Returns every settings row for one transfer profile through the Retrieve2 procedure
        /// keyed by profile ID; when no row matches, the result is an empty list rather than null,
        /// since ToList always yields a list.
        /// </summary>
        public List<TransferProfileSettingItem> GetProfileSettings(Guid transferProfileID)
        {
            // Dapper opens the closed connection for the query, and the using block disposes it,
            // so no connection outlives the call even when the query throws.
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<TransferProfileSettingItem>(sql: "TransferProfileSettings_Retrieve2",
                                                      param: new { TransferProfileID = transferProfileID },
                                                      commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// Looks rows up by the settings record's own ID through the Retrieve procedure, whereas
        /// GetProfileSettings keys by the owning profile; the result is still a list of whatever
        /// rows the procedure returns.
        /// </summary>
        public List<TransferProfileSettingItem> GetSettings(Guid transferProfileSettingsID)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<TransferProfileSettingItem>(sql: "TransferProfileSettings_Retrieve",
                                                      param: new { TransferProfileSettingsID = transferProfileSettingsID },
                                                      commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// Inserts a settings row with every value from param, including MarkFaxInDoneAfterExport;
        /// the caller must supply TransferProfileSettingId, since nothing here generates one,
        /// unlike TransferTeamDataAccess.Create.
        /// </summary>
        public void Create(TransferProfileParams param)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                // Each anonymous-object property becomes a procedure parameter of the same name,
                // so renaming a property here changes the parameter the procedure receives.
                conn.Execute(sql: "TransferProfileSettings_Create",
                             param: new
                             {
                                 TransferProfileSettingId = param.TransferProfileSettingId,
                                 TransferProfileId = param.TransferProfileId,
                                 ExportFileType = param.ExportFileType,
                                 ProcessingMode = param.ProcessingMode,
                                 IncludeTransactionTypes = param.IncludeTransactionTypes,
                                 IncludePatientTypes = param.IncludePatientTypes,
                                 ConversionCss = param.ConversionCss,
                                 OutputDirectory = param.OutputDirectory,
                                 TagFileNamePattern = param.TagFileNamePattern,
                                 ImageFileNamePattern = param.ImageFileNamePattern,
                                 DocTypeFieldId = param.DocTypeFieldId,
                                 DocTypeFieldType = param.DocTypeFieldType != null ? Convert.ToInt32(param.DocTypeFieldType) : (int?)null,
                                 TransferMethod = param.TransferMethod,
                                 FtpAddress = param.FtpAddress,
                                 FtpDirectory = param.FtpDirectory,
                                 FtpUserId = param.FtpUserId,
                                 FtpPassword = param.FtpPassword,
                                 IncludeOutboundFaxConfirmation = param.IncludeOutboundFaxConfirmation,
                                 IncludeOutboundFaxConfirmationAndFirstPageOnly = param.IncludeOutboundFaxConfirmationAndFirstPageOnly,
                                 IncludeTagFile = param.IncludeTagFile,
                                 MarkFaxInDoneAfterExport = param.MarkFaxInDoneAfterExport
                             },
                             commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Calls the same create procedure as Create with an identical parameter set minus
        /// MarkFaxInDoneAfterExport, so the stored flag depends on how the procedure handles a
        /// missing parameter; keep both parameter lists in step when adding a column.
        /// </summary>
        public void CreateWithoutMarkFax(TransferProfileParams param)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute(sql: "TransferProfileSettings_Create",
                             param: new
                             {
                                 TransferProfileSettingId = param.TransferProfileSettingId,
                                 TransferProfileId = param.TransferProfileId,
                                 ExportFileType = param.ExportFileType,
                                 ProcessingMode = param.ProcessingMode,
                                 IncludeTransactionTypes = param.IncludeTransactionTypes,
                                 IncludePatientTypes = param.IncludePatientTypes,
                                 ConversionCss = param.ConversionCss,
                                 OutputDirectory = param.OutputDirectory,
                                 TagFileNamePattern = param.TagFileNamePattern,
                                 ImageFileNamePattern = param.ImageFileNamePattern,
                                 DocTypeFieldId = param.DocTypeFieldId,
                                 DocTypeFieldType = param.DocTypeFieldType != null ? Convert.ToInt32(param.DocTypeFieldType) : (int?)null,
                                 TransferMethod = param.TransferMethod,
                                 FtpAddress = param.FtpAddress,
                                 FtpDirectory = param.FtpDirectory,
                                 FtpUserId = param.FtpUserId,
                                 FtpPassword = param.FtpPassword,
                                 IncludeOutboundFaxConfirmation = param.IncludeOutboundFaxConfirmation,
                                 IncludeOutboundFaxConfirmationAndFirstPageOnly = param.IncludeOutboundFaxConfirmationAndFirstPageOnly,
                                 IncludeTagFile = param.IncludeTagFile
                             },
                             commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Updates the settings row named by TransferProfileSettingId with every value in param,
        /// including the mark-fax flag; the parameters match those of Create, so one
        /// TransferProfileParams can serve both.
        /// </summary>
        public void Update(TransferProfileParams param)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute(sql: "TransferProfileSettings_Update",
                             param: new
                             {
                                 TransferProfileSettingId = param.TransferProfileSettingId,
                                 TransferProfileId = param.TransferProfileId,
                                 ExportFileType = param.ExportFileType,
                                 ProcessingMode = param.ProcessingMode,
                                 IncludeTransactionTypes = param.IncludeTransactionTypes,
                                 IncludePatientTypes = param.IncludePatientTypes,
                                 ConversionCss = param.ConversionCss,
                                 OutputDirectory = param.OutputDirectory,
                                 TagFileNamePattern = param.TagFileNamePattern,
                                 ImageFileNamePattern = param.ImageFileNamePattern,
                                 DocTypeFieldId = param.DocTypeFieldId,
                                 DocTypeFieldType = param.DocTypeFieldType != null ? Convert.ToInt32(param.DocTypeFieldType) : (int?)null,
                                 TransferMethod = param.TransferMethod,
                                 FtpAddress = param.FtpAddress,
                                 FtpDirectory = param.FtpDirectory,
                                 FtpUserId = param.FtpUserId,
                                 FtpPassword = param.FtpPassword,
                                 IncludeOutboundFaxConfirmation = param.IncludeOutboundFaxConfirmation,
                                 IncludeOutboundFaxConfirmationAndFirstPageOnly = param.IncludeOutboundFaxConfirmationAndFirstPageOnly,
                                 IncludeTagFile = param.IncludeTagFile,
                                 MarkFaxInDoneAfterExport = param.MarkFaxInDoneAfterExport
                             },
                             commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Runs the same update as Update without sending MarkFaxInDoneAfterExport, leaving that
        /// column to the procedure's handling of an omitted parameter.
        /// </summary>
        public void UpdateWithoutMarkFax(TransferProfileParams param)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute(sql: "TransferProfileSettings_Update",
                             param: new
                             {
                                 TransferProfileSettingId = param.TransferProfileSettingId,
                                 TransferProfileId = param.TransferProfileId,
                                 ExportFileType = param.ExportFileType,
                                 ProcessingMode = param.ProcessingMode,
                                 IncludeTransactionTypes = param.IncludeTransactionTypes,
                                 IncludePatientTypes = param.IncludePatientTypes,
                                 ConversionCss = param.ConversionCss,
                                 OutputDirectory = param.OutputDirectory,
                                 TagFileNamePattern = param.TagFileNamePattern,
                                 ImageFileNamePattern = param.ImageFileNamePattern,
                                 DocTypeFieldId = param.DocTypeFieldId,
                                 DocTypeFieldType = param.DocTypeFieldType != null ? Convert.ToInt32(param.DocTypeFieldType) : (int?)null,
                                 TransferMethod = param.TransferMethod,
                                 FtpAddress = param.FtpAddress,
                                 FtpDirectory = param.FtpDirectory,
                                 FtpUserId = param.FtpUserId,
                                 FtpPassword = param.FtpPassword,
                                 IncludeOutboundFaxConfirmation = param.IncludeOutboundFaxConfirmation,
                                 IncludeOutboundFaxConfirmationAndFirstPageOnly = param.IncludeOutboundFaxConfirmationAndFirstPageOnly,
                                 IncludeTagFile = param.IncludeTagFile
                             },
                             commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Deletes by settings ID, passed under the parameter name TransferProfileSettingsID that
        /// GetSettings also uses, not the TransferProfileSettingId spelling used by the create and
        /// update calls.
        /// </summary>
        public void Delete(Guid transferProfileSettingId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute(sql: "TransferProfileSettings_Delete",
                             param: new { TransferProfileSettingsID = transferProfileSettingId },
                             commandType: CommandType.StoredProcedure);
            }
        }

        #endregion

    }
}
