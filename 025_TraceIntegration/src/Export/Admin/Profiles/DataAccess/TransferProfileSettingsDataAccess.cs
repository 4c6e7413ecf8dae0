/*
 * Stores and loads the export settings of a transfer profile: file type, processing mode, output
 * and file-name patterns, document type field, transfer method with FTP details, and the fax and
 * tag-file flags. Retrieval maps procedure results onto TransferProfileSettingItem by column name,
 * while Create and Update take a TransferProfileParams and spell out each procedure parameter by
 * hand. Each write has a second form that leaves out MarkFaxInDoneAfterExport; Settings calls that
 * form when the full call throws. Every method opens and disposes its own SqlConnection, built
 * from the connection string sanitized once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using LandaRen.Core.Utilities;

namespace Trace.Integration.Export.Admin.Profiles.DataAccess
{
    /// <summary>
    /// The numeric settings here are plain int and int?, while TransferProfileParams carries the
    /// same settings as enums, so code converting between the two must cast.
    /// </summary>
    public class TransferProfileSettingItem
    {
        public Guid TransferProfileSettingID { get; set; }
        public Guid TransferProfileID { get; set; }
        /// <summary>
        /// ExportFileType, ProcessingMode, IncludeTransactionTypes and IncludePatientTypes come
        /// back as raw numbers, so a value outside the enums in TransferProfileParams still reads
        /// without error.
        /// </summary>
        public int ExportFileType { get; set; }
        public int ProcessingMode { get; set; }
        public int IncludeTransactionTypes { get; set; }
        public int IncludePatientTypes { get; set; }
        public string ConversionCSS { get; set; }
        public string OutputDirectory { get; set; }
        public string TagFileNamePattern { get; set; }
        public string ImageFileNamePattern { get; set; }
        /// <summary>
        /// Both doc type fields are nullable, so a NULL column reads as null rather than 0.
        /// </summary>
        public int? DocTypeFieldID { get; set; }
        public int? DocTypeFieldType { get; set; }
        public int TransferMethod { get; set; }
        public string FtpAddress { get; set; }
        public string FtpDirectory { get; set; }
        public string FtpUserID { get; set; }
        public string FtpPassword { get; set; }
        public bool IncludeOutboundFaxConfirmation { get; set; }
        public bool IncludeOutboundFaxConfirmationAndFirstPageOnly { get; set; }
        public bool IncludeTagFile { get; set; }

        /// <summary>
        /// When a result set has no MarkFaxInDoneAfterExport column, Dapper leaves this property at
        /// false.
        /// </summary>
        public bool MarkFaxInDoneAfterExport { get; set; }

    }

    /// <summary>
    /// Holds only a connection string, so one instance can serve many calls, each on its own
    /// connection.
    /// </summary>
    public class TransferProfileSettingsDataAccess
    {
        public TransferProfileSettingsDataAccess(string connectionString)
        {
            // The connection string passes through SanitizeConnectionString only here; assigning
            // ConnectionString later skips that call.
            ConnectionString = connectionString.SanitizeConnectionString();
        }

        public string ConnectionString { get; set; }

        #region Retrieve

        /// <summary>
        /// Returns every row the procedure selects for the profile, and no rows gives an empty
        /// list.
        /// </summary>
        public List<TransferProfileSettingItem> GetProfileSettings(Guid transferProfileId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                
                // buffered: true reads all rows into memory before the using block disposes the
                // connection, and the returned list depends on that.
                return connection
                    .Query<TransferProfileSettingItem>("TransferProfileSettings_RetrieveForTransferProfileID",
                        new
                        {
                            TransferProfileID = transferProfileId
                        },
                        commandType: CommandType.StoredProcedure, buffered: true).ToList();
            }
        }

        /// <summary>
        /// Looks up by the setting id rather than the profile id, yet returns a list, so an unknown
        /// id comes back as an empty list, not null.
        /// </summary>
        public List<TransferProfileSettingItem> GetSettings(Guid transferProfileSettingsId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TransferProfileSettingItem>("TransferProfileSettings_Retrieve", new { TransferProfileSettingID = transferProfileSettingsId }, commandType: CommandType.StoredProcedure, buffered: true).ToList();
            }
        }

        #endregion

        #region Create

        /// <summary>
        /// param.TransferProfileSettingId is sent as given; Settings.Create replaces Guid.Empty
        /// with a new id before calling here, but a direct caller must supply the id itself.
        /// </summary>
        public void Create(TransferProfileParams param)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                // Each anonymous property becomes a procedure parameter of the same name, so
                // renaming one here changes the parameter the procedure receives. Enum values go
                // as their underlying integers, and a null DocTypeFieldType goes as NULL.
                connection.Execute(
                    "TransferProfileSettings_Create",
                    new {
                        TransferProfileSettingID = param.TransferProfileSettingId,
                        TransferProfileID = param.TransferProfileId,
                        ExportFileType = param.ExportFileType,
                        ProcessingMode = param.ProcessingMode,
                        IncludeTransactionTypes = param.IncludeTransactionTypes,
                        IncludePatientTypes = param.IncludePatientTypes,
                        ConversionCSS = param.ConversionCss,
                        OutputDirectory = param.OutputDirectory,
                        TagFileNamePattern = param.TagFileNamePattern,
                        ImageFileNamePattern = param.ImageFileNamePattern,
                        DocTypeFieldID = param.DocTypeFieldId,
                        DocTypeFieldType = param.DocTypeFieldType,
                        TransferMethod = param.TransferMethod,
                        FtpAddress = param.FtpAddress,
                        FtpDirectory = param.FtpDirectory,
                        FtpUserID = param.FtpUserId,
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
        /// Sends the same parameters as Create except MarkFaxInDoneAfterExport, so that flag is not
        /// passed to TransferProfileSettings_Create at all.
        /// </summary>
        public void CreateWithoutMarkFax(TransferProfileParams param)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute(
                    "TransferProfileSettings_Create",
                    new
                    {
                        TransferProfileSettingID = param.TransferProfileSettingId,
                        TransferProfileID = param.TransferProfileId,
                        ExportFileType = param.ExportFileType,
                        ProcessingMode = param.ProcessingMode,
                        IncludeTransactionTypes = param.IncludeTransactionTypes,
                        IncludePatientTypes = param.IncludePatientTypes,
                        ConversionCSS = param.ConversionCss,
                        OutputDirectory = param.OutputDirectory,
                        TagFileNamePattern = param.TagFileNamePattern,
                        ImageFileNamePattern = param.ImageFileNamePattern,
                        DocTypeFieldID = param.DocTypeFieldId,
                        DocTypeFieldType = param.DocTypeFieldType,
                        TransferMethod = param.TransferMethod,
                        FtpAddress = param.FtpAddress,
                        FtpDirectory = param.FtpDirectory,
                        FtpUserID = param.FtpUserId,
                        FtpPassword = param.FtpPassword,
                        IncludeOutboundFaxConfirmation = param.IncludeOutboundFaxConfirmation,
                        IncludeOutboundFaxConfirmationAndFirstPageOnly = param.IncludeOutboundFaxConfirmationAndFirstPageOnly,
                        IncludeTagFile = param.IncludeTagFile,
                    },
                    commandType: CommandType.StoredProcedure);
            }
        }
        #endregion

        #region Update

        /// <summary>
        /// Settings.Update passes its param through unchanged, so an empty TransferProfileSettingId
        /// reaches the procedure as Guid.Empty.
        /// </summary>
        public void Update(TransferProfileParams param)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                // The parameter set matches Create and includes the owning profile id, so the
                // procedure receives the full row each time rather than only the changed fields.
                connection.Execute(
                    "TransferProfileSettings_Update",
                    new {
                        TransferProfileSettingID = param.TransferProfileSettingId,
                        TransferProfileID = param.TransferProfileId,
                        ExportFileType = param.ExportFileType,
                        ProcessingMode = param.ProcessingMode,
                        IncludeTransactionTypes = param.IncludeTransactionTypes,
                        IncludePatientTypes = param.IncludePatientTypes,
                        ConversionCSS = param.ConversionCss,
                        OutputDirectory = param.OutputDirectory,
                        TagFileNamePattern = param.TagFileNamePattern,
                        ImageFileNamePattern = param.ImageFileNamePattern,
                        DocTypeFieldID = param.DocTypeFieldId,
                        DocTypeFieldType = param.DocTypeFieldType,
                        TransferMethod = param.TransferMethod,
                        FtpAddress = param.FtpAddress,
                        FtpDirectory = param.FtpDirectory,
                        FtpUserID = param.FtpUserId,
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
        /// Sends the same parameters as Update without MarkFaxInDoneAfterExport, so the flag value
        /// in param is not sent on this path.
        /// </summary>
        public void UpdateWithoutMarkFax(TransferProfileParams param)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute(
                    "TransferProfileSettings_Update",
                    new {
                        TransferProfileSettingID = param.TransferProfileSettingId,
                        TransferProfileID = param.TransferProfileId,
                        ExportFileType = param.ExportFileType,
                        ProcessingMode = param.ProcessingMode,
                        IncludeTransactionTypes = param.IncludeTransactionTypes,
                        IncludePatientTypes = param.IncludePatientTypes,
                        ConversionCSS = param.ConversionCss,
                        OutputDirectory = param.OutputDirectory,
                        TagFileNamePattern = param.TagFileNamePattern,
                        ImageFileNamePattern = param.ImageFileNamePattern,
                        DocTypeFieldID = param.DocTypeFieldId,
                        DocTypeFieldType = param.DocTypeFieldType,
                        TransferMethod = param.TransferMethod,
                        FtpAddress = param.FtpAddress,
                        FtpDirectory = param.FtpDirectory,
                        FtpUserID = param.FtpUserId,
                        FtpPassword = param.FtpPassword,
                        IncludeOutboundFaxConfirmation = param.IncludeOutboundFaxConfirmation,
                        IncludeOutboundFaxConfirmationAndFirstPageOnly = param.IncludeOutboundFaxConfirmationAndFirstPageOnly,
                        IncludeTagFile = param.IncludeTagFile
                    },
                    commandType: CommandType.StoredProcedure);
            }
        }
        #endregion

        #region Delete

        /// <summary>
        /// Takes only the setting id; no profile id is sent.
        /// </summary>
        public void Delete(Guid transferProfileSettingId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                // The affected-row count is discarded, so deleting an unknown id returns without
                // error unless the procedure raises one.
                connection.Execute(
                    "TransferProfileSettings_Delete",
                    new { TransferProfileSettingID = transferProfileSettingId},
                    commandType: CommandType.StoredProcedure);
            }
        }

        #endregion

    }
}
