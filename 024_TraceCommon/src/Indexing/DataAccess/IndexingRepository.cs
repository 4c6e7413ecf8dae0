/*
 * Records patient indexing changes for a tracking number: creating, copying, reconciling, removing
 * and updating patients and their custom field values. Each public write opens one SqlConnection
 * and begins a SqlTransaction. It runs stored procedures through Dapper, then writes an event
 * activity row and an XML audit event on that same transaction before committing; on failure it
 * logs, rolls back and rethrows. Custom field writes go through SaveCustomFieldInfo, which reads
 * each old value, stores the new one and passes the before/after pair to an EventActionEngine.
 * When asked, the fields are checked against a rules JSON held in static fields shared by every
 * instance, and the true/false/null outcome is stored on the patient row. Auto-fill steps, gated
 * by per-user flags, turn values found for a visit into extra custom field entries saved in the
 * same transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Dapper;
using Trace.Common.Auditing;
using Trace.Common.CustomFields;
using Trace.Common.EventActions;
using Trace.Common.Indexing.Models;
using Trace.Common.Patients.Models;
using Trace.Common.Patients.Rules;
using LandaRen.Core;
using LandaRen.Core.Utilities;


namespace Trace.Common.Indexing.DataAccess
{
  /// <summary>
  /// Instances hold only a connection string, while the rules JSON and its refresh time are static
  /// and shared by all instances and threads.
  /// </summary>
  internal class IndexingRepository
  {
    /// <summary>
    /// Main database connection string, used by every query here except the reconcile history
    /// insert, which gets its own connection string from its parameters.
    /// </summary>
    private readonly string _connectionString;
    /// <summary>
    /// Shared rules JSON: null means not loaded yet (or no setting row was found), and an empty
    /// string means the last load failed and was logged.
    /// </summary>
    private static string _rulesJson;
    /// <summary>
    /// Starts at type initialization rather than at the first load, so the first timed reload can
    /// happen five minutes after the type is first touched.
    /// </summary>
    private static DateTime _lastRulesJsonRefresh = DateTime.Now;
    /// <summary>
    /// Serializes reloads in RefreshRulesJson so that only one thread queries the setting when the
    /// cache goes stale.
    /// </summary>
    private static readonly object _rulesLock = new object();

    public IndexingRepository(string connectionString)
    {
      _connectionString = connectionString;
      // Loads the rules on construction only while the shared value is null, so later instances
      // skip the query; if the setting has no row the value stays null and each new instance
      // queries again.
      if (_rulesJson == null)
      {
        _rulesJson = GetIndexingRulesJson();
      }
    }

    public void CopyIndexing(PatientCopyIndexingParams info)
    {
      using (var cn = new SqlConnection(_connectionString))
      {
        if (cn.State != ConnectionState.Open)
        {
          cn.Open();
        }

        // Every step below runs on this one transaction, so the copy, the event row and the audit
        // entry commit or roll back together.
        SqlTransaction transaction = cn.BeginTransaction();

        try
        {
          // The target tracking number is bound to the procedure parameter named
          // SelectCheckMarkedPatients; source tracking and patient numbers are passed under their
          // own names.
          transaction.Connection.Execute("Patients_CopyIndexing", new { info.SourceTrackingNumber, info.SourcePatientNumber, SelectCheckMarkedPatients = info.TargetTrackingNumber }, transaction, commandType: CommandType.StoredProcedure);

          // The activity row is filed under the target tracking number, because that is the
          // transaction receiving the copied indexing.
          SaveEventActivity(
            new TransactionEventActivityParams
            {
              TrackingNumber = info.TargetTrackingNumber,
              EventProcessorTypeId = TransactionActivityEventProcessorTypes.CopyFromTransaction,
              EventTypeId = TransactionActivityEventTypes.CopiedFromTransaction,
              EventTime = DateTime.Now,
              UserId = info.TraceUserId
            },
            transaction);

          // The audit entry carries the source numbers in its XML and is stored against the target
          // tracking number.
          PatientCopyAudit(new AuditPatientCopyParams
          {
            AuditUserId = info.AuditUserId,
            SourcePatientNumber = info.SourcePatientNumber,
            SourceTrackingNumber = info.SourceTrackingNumber,
            TrackingNumber = info.TargetTrackingNumber,
            Transaction = transaction
          });

          transaction.Commit();
        }
        catch (Exception catEx)
        {
          // Logs against the source tracking number, then rolls back and rethrows with `throw;` so
          // the caller still gets the original exception and stack.
          Log.LogException(ApplicationEnum.DotNetPortalGateway, "IndexingRepository.CopyIndexing",
                           "Unable to copy indexing", info.SourceTrackingNumber, catEx);

          transaction.Rollback();
          throw;
        }
      }
    }

    public void CreateIndexedPatient(PatientCreateIndexParams info)
    {
      using (var cn = new SqlConnection(_connectionString))
      {
        if (cn.State != ConnectionState.Open)
        {
          cn.Open();
        }

        SqlTransaction transaction = cn.BeginTransaction();

        try
        {
          // visitId is set on both branches below: a new visit row, or the existing visit being
          // linked.
          int visitId;
          // Stays false when a new patient record is inserted; only a linked visit supplies its
          // own HL7 marker.
          bool isHl7 = false;
          // A non-null NewPatientInfo means the demographics are typed in and inserted as a new
          // visit; otherwise LinkPatientInfo must be present and names an existing visit.
          if (info.NewPatientInfo != null)
          {
            var insertParams = new DynamicParameters();
            insertParams.Add("NewLastName", info.NewPatientInfo.LastName, DbType.AnsiString, ParameterDirection.Input);
            insertParams.Add("NewFirstName", info.NewPatientInfo.FirstName, DbType.AnsiString, ParameterDirection.Input);
            insertParams.Add("NewAccountNo", info.NewPatientInfo.AccountNumber, DbType.AnsiString, ParameterDirection.Input);
            insertParams.Add("NewMRNo", info.NewPatientInfo.Mrn, DbType.AnsiString, ParameterDirection.Input);
            insertParams.Add("NewDOB", info.NewPatientInfo.Dob, DbType.DateTime, ParameterDirection.Input);
            insertParams.Add("NewPolicyNo", info.NewPatientInfo.PayerPolicyNumber, DbType.AnsiString, ParameterDirection.Input);
            insertParams.Add("NewInsCompName", info.NewPatientInfo.Payer, DbType.AnsiString, ParameterDirection.Input);
            insertParams.Add("NewAdmitDate", info.NewPatientInfo.AdmitDate, DbType.DateTime, ParameterDirection.Input);
            // Output parameter filled by InsertPatientData with the new visit id, read back once
            // Execute returns.
            insertParams.Add("NewVisitID", dbType: DbType.Int32, direction: ParameterDirection.Output);
            insertParams.Add("UserID", info.UserId, DbType.AnsiString, ParameterDirection.Input);

            transaction.Connection.Execute("InsertPatientData", insertParams, transaction, commandType: CommandType.StoredProcedure);

            visitId = insertParams.Get<int>("NewVisitID");
          }
          else
          {
            visitId = info.LinkPatientInfo.VisitId;
            isHl7 = info.LinkPatientInfo.IsHl7;
          }

          var indexParams = new DynamicParameters();
          indexParams.Add("TrackingNumber", info.TrackingNumber, DbType.Int32, ParameterDirection.Input);
          indexParams.Add("PatientNumber", info.PatientNumber, DbType.Int32, ParameterDirection.Input);
          indexParams.Add("VisitID", visitId, DbType.Int32, ParameterDirection.Input);
          indexParams.Add("ApplicationId", info.ApplicationId, DbType.Int16, ParameterDirection.Input);
          // Patients_Index hands back the patient number it actually assigned through this output
          // parameter.
          indexParams.Add("NewPatientNumber", dbType: DbType.Int32, direction: ParameterDirection.Output);


          transaction.Connection.Execute("Patients_Index", indexParams, transaction, commandType: CommandType.StoredProcedure);

          // Overwrites the caller's PatientNumber with the assigned number, so every later step
          // here and the caller after return use the stored number, not the requested one.
          info.PatientNumber = indexParams.Get<int>("NewPatientNumber");

          // Records the first indexer for the patient, inside the same transaction as the indexing
          // itself.
          transaction.Connection.Execute("Patients_AuditFirstIndexer", new { info.TrackingNumber, info.PatientNumber, UserID = info.UserId }, transaction, commandType: CommandType.StoredProcedure);

          SaveEventActivity(new
            TransactionEventActivityParams
          {
            TrackingNumber = info.TrackingNumber,
            EventProcessorTypeId = info.EventProcessorType,
            EventTypeId = TransactionActivityEventTypes.AddPatient,
            EventTime = DateTime.Now,
            UserId = info.TraceUserId
          }, transaction);

          PatientIndexingCreateAudit(new AuditPatientIndexingCreateParams
          {
            AuditUserId = info.UserId,
            TrackingNumber = info.TrackingNumber,
            PatientNumber = info.PatientNumber,
            Transaction = transaction,
            VisitId = visitId,
            IsHl7 = isHl7
          });

          // Returns at once when CustomFieldData is null or empty, so a patient can be created
          // with no custom fields.
          SaveCustomFieldInfo(new PatientCustomDataSaveParams
          {
            TrackingNumber = info.TrackingNumber,
            PatientNumber = info.PatientNumber,
            UserId = info.UserId,
            CustomFieldEntries = info.CustomFieldData,
          }, transaction);

          PatientIndexingCustomFieldsChangeAudit(new AuditPatientIndexingCustomFieldsChangeParams
          {
            Transaction = transaction,
            UserId = info.UserId,
            TrackingNumber = info.TrackingNumber,
            PatientNumber = info.PatientNumber,
            VisitId = visitId,
            IsHl7 = isHl7
          });

          // The user flag is read on a separate connection outside the transaction; auto-filled
          // values are saved after the user's entries, so when both set the same field the
          // auto-filled value is written last.
          if (IsAutoFillFieldsOnCreate(info.UserId))
          {
            CreateIndexedPatient_AutoFillFields(info, transaction, visitId);
          }

          // Validate indexing rules for the entire transaction
          if (info.RunRulesAndValidation)
          {
            // Only the caller's CustomFieldData is checked here, not the auto-filled entries; the
            // result is null when no rules are loaded or no fields were given.
            bool? rulesResult = AreRulesAndValidationSatisfied(
            info.CustomFieldData);
            UpdatePatientTableWithRuleResult(info.TrackingNumber, info.PatientNumber, rulesResult, transaction);
          }

          transaction.Commit();
        }
        catch (Exception pciEx)
        {
          // Any failure, including one from the auto-fill lookups, undoes the visit insert,
          // indexing, audits and field writes together.
          Log.LogException(ApplicationEnum.DotNetPortalGateway, "IndexingRepository.CreateIndexedPatient",
                           "Unable to create a new patient and save auditing", info.TrackingNumber, pciEx);

          transaction.Rollback();
          throw;
        }
      }
    }

    public bool IsPatientReconcileEventOverrideEnabled(int trackingNumber)
    {
      using (var cn = new SqlConnection(_connectionString))
      {
        // The SQL finds the team for the tracking number, then the hospital for that team, then
        // one flag row that matches the team or '!ALL' and the hospital or '!ALL'. Sorting Team
        // then HospitalID descending picks a single row when several match. TRUE, Y, 1 or YES in
        // any case gives 1; a missing row or any other value gives 0. The final SELECT always
        // yields one row, so Single does not fail for lack of rows.
        return cn
        .Query<bool>(
          "DECLARE @TeamID varchar(10), @HospitalID varchar(10), @FlagValue varchar (50);\r\n\r\nSET @TeamID = (SELECT TranTeam FROM Aldavo.dbo.Aldavo WHERE TrackNo = @TrackingNumber);\r\nSET @HospitalID = (SELECT HospitalID FROM Aldavo.dbo.TeamMaster WHERE Team = @TeamID);\r\n\r\nSET @FlagValue = (SELECT TOP 1 Value_1\r\n\tFROM aldavo.dbo.FlagMaster\r\n\tWHERE Flag = 'PatientReconcileEventOverrideEnabled'\r\n\t\tAND (\r\n\t\t\tHospitalID = '!ALL'\r\n\t\t\tOR HospitalID = @HospitalID\r\n\t\t\t)\r\n\t\tAND (\r\n\t\t\tTeam = '!ALL'\r\n\t\t\tOR Team = @TeamID\r\n\t\t\t)\r\n\tORDER BY Team DESC\r\n\t\t,HospitalID DESC);\r\n\r\nDECLARE @OutputVal bit;\r\n\r\nIF @FlagValue IS NULL\r\n\tSET @OutputVal = 0\r\nELSE\r\n\tBEGIN\r\n\t\tIF UPPER(@FlagValue) = 'TRUE' OR UPPER(@FlagValue) = 'Y' OR UPPER(@FlagValue) = '1' OR UPPER(@FlagValue) = 'YES'\r\n\t\t\tSET @OutputVal = 1;\r\n\t\tELSE\r\n\t\t\tSET @OutputVal = 0\r\n\tEND\r\n\r\nSELECT @OutputVal;",
          new { TrackingNumber = trackingNumber },
          commandType: CommandType.Text)
        .Single();
      }
    }

    /// <summary>
    /// Returns 0 when the procedure yields no row, since SingleOrDefault gives the int default.
    /// </summary>
    public int GetNextAvailablePatientNumber(int trackingNumber)
    {
      using var cn = new SqlConnection(_connectionString);
      return cn
        .Query<int>(
          "Patients_GetNextPatientNumber",
          new { TrackingNumber = trackingNumber },
          commandType: CommandType.StoredProcedure)
        .SingleOrDefault();
    }

    /// <summary>
    /// Counts the patient rows stored under the tracking number; 0 means none are indexed.
    /// </summary>
    internal int GetPatientCount(int trackingNumber)
    {
      using var cn = new SqlConnection(_connectionString);
      return cn
        .Query<int>(
          "select count(1) from aldavo.dbo.aldavo where TrackNo = @TrackingNumber",
          new { TrackingNumber = trackingNumber },
          commandType: CommandType.Text)
        .SingleOrDefault();
    }


    /// <summary>
    /// Returns -1 when the procedure yields no row or a null id, so callers can tell an unknown
    /// user from a real id.
    /// </summary>
    public int GetTraceUserId(string userId)
    {
      using var cn = new SqlConnection(_connectionString);
      return cn
        .Query<int?>(
          "User_GetTraceUserId",
          new { UserID = userId },
          commandType: CommandType.StoredProcedure)
        .SingleOrDefault() ?? -1;
    }

    /// <summary>
    /// Repoints the patient at the HL7 visit, records the event and the audit, and optionally
    /// auto-fills fields, all in one transaction; the history row follows afterwards.
    /// </summary>
    public void ReconcilePatient(PatientReconcileParams info)
    {
      using (var cn = new SqlConnection(_connectionString))
      {
        if (cn.State != ConnectionState.Open)
        {
          cn.Open();
        }

        SqlTransaction transaction = cn.BeginTransaction();

        try
        {
          // The procedure parameter vID receives the updated (HL7) visit id; the original visit id
          // is only used in the audit and history rows.
          transaction.Connection.Execute(
            "Patients_SetVisitToHL7",
            new { info.TrackingNumber, vID = info.UpdatedVisitId, info.PatientNumber },
            transaction,
            commandType: CommandType.StoredProcedure);

          SaveEventActivity(new TransactionEventActivityParams
          {
            TrackingNumber = info.TrackingNumber,
            EventProcessorTypeId = TransactionActivityEventProcessorTypes.TraceUser,
            EventTypeId = TransactionActivityEventTypes.ReconcileTransaction,
            EventTime = DateTime.Now,
            UserId = info.TraceUserId
          },
            transaction);

          PatientReconcileAudit(new AuditPatientReconcileParams
          {
            Transaction = transaction,
            UserId = info.UserId,
            TrackingNumber = info.TrackingNumber,
            PatientNumber = info.PatientNumber,
            OriginalVisitId = info.OriginalVisitId,
            UpdatedVisitId = info.UpdatedVisitId
          });

          // Auto-fill values are looked up for the updated visit id, so they come from the visit
          // the patient now points at.
          if (IsAutoFillFieldOnReconcile(info.UserId))
          {
            ReconcilePatient_AutoFillFields(info, transaction);
          }

          transaction.Commit();
        }
        catch (Exception pciEx)
        {
          Log.LogException(ApplicationEnum.DotNetPortalGateway, "IndexingRepository.ReconcilePatient",
                           $"Unable to reconcile patient: {info.TrackingNumber}-#{info.PatientNumber}", info.TrackingNumber, pciEx);
          transaction.Rollback();
          throw;
        }
      }

      // The history row goes to a separate database on its own connection, after the transaction
      // above has committed. A rolled-back reconcile throws above and writes no row; the row's own
      // failure is only logged.
      try
      {
        // This connection string comes from the parameters rather than the instance field, so this
        // is a different database from the indexing tables.
        using (var cn = new SqlConnection(info.AppPerformanceConnectionString))
        {
          cn.Execute(
            "ReconciliationHistory_Insert",
            new
            {
              TrackNo = info.TrackingNumber,
              PatNo = info.PatientNumber,
              OriginalVisitID = info.OriginalVisitId,
              HL7VisitID = info.UpdatedVisitId
            },
            commandType: CommandType.StoredProcedure);
        }
      }
      catch (Exception pciEx)
      {
        Log.LogException(ApplicationEnum.DotNetPortalGateway, "IndexingRepository.ReconcilePatient",
                         $"Unable to log reconcile patient history: {info.TrackingNumber}-#{info.PatientNumber}: {info.OriginalVisitId}->{info.UpdatedVisitId}", info.TrackingNumber, pciEx);
      }
    }

    /// <summary>
    /// Removes one patient from a transaction and writes the delete event and the remove audit in
    /// the same transaction; no custom field or rules steps run.
    /// </summary>
    public void RemovePatientIndexing(PatientDeleteParams info)
    {
      using (var cn = new SqlConnection(_connectionString))
      {
        if (cn.State != ConnectionState.Open)
        {
          cn.Open();
        }

        // Failures here are logged without the tracking number, then rolled back and rethrown.
        SqlTransaction transaction = cn.BeginTransaction();

        try
        {
          transaction.Connection.Execute(
            "Patients_RemoveFromTransaction",
            new { info.TrackingNumber, info.PatientNumber },
            transaction,
            commandType: CommandType.StoredProcedure);

          SaveEventActivity(new TransactionEventActivityParams
          {
            TrackingNumber = info.TrackingNumber,
            EventProcessorTypeId = info.EventProcessorType,
            EventTypeId = TransactionActivityEventTypes.DeletePatient,
            EventTime = DateTime.Now,
            UserId = info.TraceUserId
          }, transaction);

          PatientIndexingRemoveChangeAudit(new AuditPatientIndexingRemoveChangeParams
          {
            Transaction = transaction,
            UserId = info.UserId,
            TrackingNumber = info.TrackingNumber,
            PatientNumber = info.PatientNumber
          });

          transaction.Commit();
        }
        catch (Exception pciEx)
        {
          Log.LogException(ApplicationEnum.DotNetPortalGateway, "IndexingRepository.RemovePatientIndexing",
                           "Unable to remove patient and save auditing", pciEx);
          transaction.Rollback();
          throw;
        }
      }
    }

    /// <summary>
    /// Public overload that owns its connection and transaction: it saves fields, records an
    /// UpdatePatient event, audits the field change and optionally stores the rules result. No
    /// catch surrounds these steps; if one throws, Commit is never reached and disposing the
    /// connection discards the uncommitted work.
    /// </summary>
    public void SaveCustomFieldInfo(PatientCustomDataExtendedSaveParams info)
    {
      using (var cn = new SqlConnection(_connectionString))
      {
        if (cn.State != ConnectionState.Open)
        {
          cn.Open();
        }

        SqlTransaction transaction = cn.BeginTransaction();

        SaveCustomFieldInfo(
          new PatientCustomDataSaveParams
          {
            TrackingNumber = info.TrackingNumber,
            PatientNumber = info.PatientNumber,
            UserId = info.UserId,
            CustomFieldEntries = info.CustomFieldEntries
          },
          transaction);

        SaveEventActivity(new TransactionEventActivityParams
        {
          TrackingNumber = info.TrackingNumber,
          EventProcessorTypeId = info.EventProcessorType,
          EventTypeId = TransactionActivityEventTypes.UpdatePatient,
          EventTime = DateTime.Now,
          UserId = info.TraceUserId
        }, transaction);

        // VisitId and IsHl7 come straight from the caller here, since no visit is created or
        // looked up.
        PatientIndexingCustomFieldsChangeAudit(new AuditPatientIndexingCustomFieldsChangeParams
        {
          Transaction = transaction,
          UserId = info.UserId,
          TrackingNumber = info.TrackingNumber,
          PatientNumber = info.PatientNumber,
          VisitId = info.VisitId,
          IsHl7 = info.IsHl7
        });

        // Validate indexing rules for the entire transaction
        if (info.RunRulesAndValidation)
        {
          // Checks only the entries passed in, so fields stored earlier but not included in this
          // call do not count toward the result.
          bool? rulesResult = AreRulesAndValidationSatisfied(
          info.CustomFieldEntries);
          UpdatePatientTableWithRuleResult(info.TrackingNumber, info.PatientNumber, rulesResult, transaction);
        }

        transaction.Commit();
      }
    }

    /// <summary>
    /// With no transaction, the row is written on its own short-lived connection and takes effect
    /// at once, independent of any other work. Given a transaction, it joins it and is undone if
    /// that transaction rolls back.
    /// </summary>
    public void SaveEventActivity(TransactionEventActivityParams activity, SqlTransaction transaction = null)
    {
      if (transaction == null)
      {
        using (var cn = new SqlConnection(_connectionString))
        {
          cn.Execute(
            "TransactionActivityEvents_Create", activity
            , commandType: CommandType.StoredProcedure);
        }
      }
      else
      {
        transaction.Connection.Execute(
          "TransactionActivityEvents_Create", activity,
          transaction,
          commandType: CommandType.StoredProcedure);
      }
    }

    /// <summary>
    /// Updates only the visit's demographic columns plus an audit entry; unlike
    /// UpdatePatientTransactionData it writes no event activity and touches no custom fields.
    /// </summary>
    public void UpdateManualPatientInfo(PatientManualUpdateParams info)
    {
      using (var cn = new SqlConnection(_connectionString))
      {
        if (cn.State != ConnectionState.Open)
        {
          cn.Open();
        }

        SqlTransaction transaction = cn.BeginTransaction();

        try
        {
          transaction.Connection.Execute(
            "UpdatePatientData",
            new
            {
              info.PatientInfo.LastName,
              info.PatientInfo.FirstName,
              AccountNo = info.PatientInfo.AccountNumber,
              MRNo = info.PatientInfo.Mrn,
              info.PatientInfo.Dob,
              PolicyNo = info.PatientInfo.PayerPolicyNumber,
              InsCompName = info.PatientInfo.Payer,
              info.PatientInfo.AdmitDate,
              info.VisitId,
            },
            transaction,
            commandType: CommandType.StoredProcedure);

          // The audit helper receives no tracking number, so this entry is stored against the
          // visit id alone.
          PatientIndexingChangeAudit(new AuditPatientIndexingChangeParams { Transaction = transaction, UserId = info.UserId, VisitId = info.VisitId, IsHl7 = info.IsHl7 });

          transaction.Commit();
        }
        catch (Exception pciEx)
        {
          Log.LogException(ApplicationEnum.DotNetPortalGateway, "IndexingRepository.UpdatePatientData",
                           "Unable to update patient and save auditing", pciEx);
          transaction.Rollback();
          throw;
        }
      }
    }

    /// <summary>
    /// Combined save: optional demographic update, update event, custom field save and audit, and
    /// optionally the rules check with event actions, all committed together.
    /// </summary>
    public void UpdatePatientTransactionData(PatientUpdateTransactionParams info)
    {
      using (var cn = new SqlConnection(_connectionString))
      {
        if (cn.State != ConnectionState.Open)
        {
          cn.Open();
        }

        SqlTransaction transaction = cn.BeginTransaction();

        try
        {
          // A null PatientInfo skips both the demographic update and its audit, so a call can
          // carry only custom fields.
          if (info.PatientInfo != null)
          {
            transaction.Connection.Execute(
              "UpdatePatientData",
              new
              {
                info.PatientInfo.LastName,
                info.PatientInfo.FirstName,
                AccountNo = info.PatientInfo.AccountNumber,
                MRNo = info.PatientInfo.Mrn,
                info.PatientInfo.Dob,
                PolicyNo = info.PatientInfo.PayerPolicyNumber,
                InsCompName = info.PatientInfo.Payer,
                info.PatientInfo.AdmitDate,
                info.VisitId
              },
              transaction,
              commandType: CommandType.StoredProcedure);

            PatientIndexingChangeAudit(new AuditPatientIndexingChangeParams { Transaction = transaction, UserId = info.UserId, VisitId = info.VisitId, IsHl7 = info.IsHl7 });
          }

          SaveEventActivity(
            new TransactionEventActivityParams
            {
              TrackingNumber = info.TrackingNumber,
              EventProcessorTypeId = info.EventProcessorType,
              EventTypeId = TransactionActivityEventTypes.UpdatePatient,
              EventTime = DateTime.Now,
              UserId = info.TraceUserId
            },
            transaction);

          #region SaveCustomFieldInfo
          //Custom Field data save
          SaveCustomFieldInfo(new PatientCustomDataSaveParams
          {
            TrackingNumber = info.TrackingNumber,
            PatientNumber = info.PatientNumber,
            UserId = info.UserId,
            CustomFieldEntries = info.CustomFieldEntries
          }, transaction);

          PatientIndexingCustomFieldsChangeAudit(new AuditPatientIndexingCustomFieldsChangeParams
          {
            Transaction = transaction,
            UserId = info.UserId,
            TrackingNumber = info.TrackingNumber,
            PatientNumber = info.PatientNumber,
            VisitId = info.VisitId,
            IsHl7 = info.IsHl7
          });
          #endregion SaveCustomFieldInfo

          // Validate indexing rules for the entire transaction
          if (info.RunRulesAndValidation)
          {
            // The stored result has to be read before UpdatePatientTableWithRuleResult overwrites
            // it, so the change from failing to passing can be detected below.
            bool currentValidation = GetCurrentRulesValidationValue(info.TrackingNumber, info.PatientNumber, transaction);
            bool? rulesResult = AreRulesAndValidationSatisfied(
            info.CustomFieldEntries);
            UpdatePatientTableWithRuleResult(info.TrackingNumber, info.PatientNumber, rulesResult, transaction);

            // Event actions fire only on a change from failing to passing. Example: stored false
            // and new result true runs them; a stored null reads back as true and never does; a
            // new result of null or false never does either.
            if (!currentValidation && rulesResult == true)
            {
              RunEventActionsInsertMessages(info, transaction);
            }
          }

          transaction.Commit();
        }
        catch (Exception pciEx)
        {
          Log.LogException(ApplicationEnum.DotNetPortalGateway, "IndexingRepository.UpdatePatientData",
                           "Unable to update patient and save auditing", info.TrackingNumber, pciEx);
          transaction.Rollback();
          throw;
        }
      }
    }

    /// <summary>
    /// Replays every non-blank entry to a fresh EventActionEngine with a null old value, so each
    /// one is reported as newly set. Each call runs inside the caller's transaction.
    /// </summary>
    private void RunEventActionsInsertMessages(PatientUpdateTransactionParams info, SqlTransaction transaction)
    {
      var engine = new EventActionEngine(_connectionString);

      foreach (var cfe in info.CustomFieldEntries)
      {
        // Blank entries are skipped here, unlike in SaveCustomFieldInfo, where they are reported
        // as cleared.
        if (cfe.IsFieldBlank)
        {
          continue;
        }

        switch (cfe.FieldType)
        {
          case FieldTypeEnum.Date:
          case FieldTypeEnum.DateTime:

            // Date values are turned into text with the current culture's default format.
            engine.CustomFieldValueChanged(info.TrackingNumber, info.PatientNumber, cfe.FieldID, cfe.SavedDateValue.ToString(), null, transaction);
            break;

          case FieldTypeEnum.Boolean:

            engine.CustomFieldValueChanged(info.TrackingNumber, info.PatientNumber, cfe.FieldID, cfe.SavedBoolValue.ToString(), null, transaction);
            break;

          case FieldTypeEnum.Text:
          case FieldTypeEnum.Dropdown:
          case FieldTypeEnum.LargeList:

            engine.CustomFieldValueChanged(info.TrackingNumber, info.PatientNumber, cfe.FieldID, cfe.SavedTextValue, null, transaction);
            break;

          case FieldTypeEnum.Number:

            engine.CustomFieldValueChanged(info.TrackingNumber, info.PatientNumber, cfe.FieldID, cfe.SavedNumberValue.ToString(), null, transaction);
            break;
        }
      }
    }

    /// <summary>
    /// Builds a Changes document naming the source tracking and patient numbers plus a readable
    /// note, and stores it under the target tracking number. With a transaction it writes inside
    /// that transaction; otherwise it writes through the connection string on its own.
    /// </summary>
    internal void PatientCopyAudit(AuditPatientCopyParams info)
    {
      XElement xml = new XElement("Changes",
                                  new XElement("Change",
                                               new XAttribute("group", "Patient"),
                                               new XElement("Patient",
                                                            new XAttribute("sourceTrackingNumber",
                                                                           info.SourceTrackingNumber.ToString()),
                                                            new XAttribute("sourcePatientNumber",
                                                                           info.SourcePatientNumber.ToString()))),
                                  new XElement("Notes",
                                               $"Indexing copied from TN#{info.SourceTrackingNumber}-{info.SourcePatientNumber}"));

      if (info.Transaction != null)
      {
        Audit.InsertAuditEvent(info.Transaction, AuditChangeType.PatientCopy,
                               true, info.AuditUserId, info.TrackingNumber, ApplicationEnum.Trace,
                               null, null, xml.GetXmlNode());
      }
      else
      {
        Audit.InsertAuditEvent(_connectionString, AuditChangeType.PatientCopy,
                               true, info.AuditUserId, info.TrackingNumber, ApplicationEnum.Trace,
                               null, null, xml.GetXmlNode());
      }
    }

    /// <summary>
    /// The audit's tracking number is null; the visit id fills both visit arguments, and the note
    /// text depends on whether the visit is HL7.
    /// </summary>
    internal void PatientIndexingChangeAudit(AuditPatientIndexingChangeParams info)
    {
      XElement xml = new XElement("Changes",
                    new XElement("Change",
                     new XAttribute("group", "Patient"),
                     new XElement("Patient",
                      new XAttribute("visitID", info.VisitId),
                        new XAttribute("ishl7", info.IsHl7))),
                        new XElement("Notes", info.IsHl7 ? "Updating HL7 Patient Information" : "Updating User Entered Patient Information"));

      if (info.Transaction != null)
      {
        Audit.InsertAuditEvent(info.Transaction, AuditChangeType.PatientUpdate,
                               true, info.UserId, null, ApplicationEnum.Trace,
                               info.VisitId, info.VisitId, xml.GetXmlNode());
      }
      else
      {
        Audit.InsertAuditEvent(_connectionString, AuditChangeType.PatientUpdate,
                               true, info.UserId, null, ApplicationEnum.Trace,
                               info.VisitId, info.VisitId, xml.GetXmlNode());
      }
    }

    /// <summary>
    /// Records the assigned patient number, visit id and HL7 marker; the visit id again fills both
    /// visit arguments of the audit call.
    /// </summary>
    internal void PatientIndexingCreateAudit(AuditPatientIndexingCreateParams info)
    {
      XElement xml = new XElement("Changes",
                    new XElement("Change",
                     new XAttribute("group", "Patient"),
                     new XElement("Patient", new XAttribute("number", info.PatientNumber.ToString()),
                      new XAttribute("visitId", info.VisitId),
                        new XAttribute("ishl7", info.IsHl7))),
                        new XElement("Notes", "Adding patient to transaction"));

      if (info.Transaction != null)
      {
        Audit.InsertAuditEvent(info.Transaction, AuditChangeType.PatientAdd,
                               true, info.AuditUserId, info.TrackingNumber, ApplicationEnum.Trace,
                               info.VisitId, info.VisitId, xml.GetXmlNode());
      }
      else
      {
        Audit.InsertAuditEvent(_connectionString, AuditChangeType.PatientAdd,
                               true, info.AuditUserId, info.TrackingNumber, ApplicationEnum.Trace,
                               info.VisitId, info.VisitId, xml.GetXmlNode());
      }
    }

    /// <summary>
    /// In this document the Notes element sits inside Change, whereas the other audit builders here
    /// place it beside Change under Changes.
    /// </summary>
    internal void PatientIndexingCustomFieldsChangeAudit(AuditPatientIndexingCustomFieldsChangeParams info)
    {
      XElement xml = new XElement("Changes",
                    new XElement("Change",
                     new XAttribute("group", "Patient"),
                     new XElement("Patient", new XAttribute("number", info.PatientNumber),
                      new XAttribute("visitID", info.VisitId),
                        new XAttribute("ishl7", info.IsHl7)),
                        new XElement("Notes", "Updating custom field data in transaction for patient")));

      if (info.Transaction != null)
      {
        Audit.InsertAuditEvent(info.Transaction, AuditChangeType.PatientUpdateCustomFields,
                               true, info.UserId, info.TrackingNumber, ApplicationEnum.Trace,
                               info.VisitId, info.VisitId, xml.GetXmlNode());
      }
      else
      {
        Audit.InsertAuditEvent(_connectionString, AuditChangeType.PatientUpdateCustomFields,
                               true, info.UserId, info.TrackingNumber, ApplicationEnum.Trace,
                               info.VisitId, info.VisitId, xml.GetXmlNode());
      }
    }

    /// <summary>
    /// Only the patient number is recorded, and no visit id is passed for removals.
    /// </summary>
    internal void PatientIndexingRemoveChangeAudit(AuditPatientIndexingRemoveChangeParams info)
    {
      XElement xml = new XElement("Changes",
                    new XElement("Change",
                     new XAttribute("group", "Patient"),
                     new XElement("Patient", new XAttribute("number", info.PatientNumber))),
                        new XElement("Notes", "Removing patient from transaction"));

      if (info.Transaction != null)
      {
        Audit.InsertAuditEvent(info.Transaction, AuditChangeType.PatientRemove,
                               true, info.UserId, info.TrackingNumber, ApplicationEnum.Trace,
                               null, null, xml.GetXmlNode());
      }
      else
      {
        Audit.InsertAuditEvent(_connectionString, AuditChangeType.PatientRemove,
                               true, info.UserId, info.TrackingNumber, ApplicationEnum.Trace,
                               null, null, xml.GetXmlNode());
      }
    }

    /// <summary>
    /// Records the patient number with the original and HL7 visit ids, so the audit shows which
    /// visit the patient was moved from and to.
    /// </summary>
    internal void PatientReconcileAudit(AuditPatientReconcileParams info)
    {
      XElement xml = new XElement("Changes",
                    new XElement("Change",
                     new XAttribute("group", "Patient"),
                     new XElement("Reconcile", new XAttribute("patientNumber", info.PatientNumber),
                      new XAttribute("visitID", info.OriginalVisitId),
                        new XAttribute("hl7VisitID", info.UpdatedVisitId))),
                        new XElement("Notes", "Reconciled patient to HL7 Record"));

      if (info.Transaction != null)
      {
        Audit.InsertAuditEvent(info.Transaction, AuditChangeType.PatientCopy,
                               true, info.UserId, info.TrackingNumber, ApplicationEnum.Trace,
                               null, null, xml.GetXmlNode());
      }
      else
      {
        Audit.InsertAuditEvent(_connectionString, AuditChangeType.PatientCopy,
                               true, info.UserId, info.TrackingNumber, ApplicationEnum.Trace,
                               null, null, xml.GetXmlNode());
      }
    }

    /// <summary>
    /// Save the custom field info
    /// </summary>
    /// <param name="info">Parameters for the operation</param>
    /// <param name="transaction">The SQL transaction in-progress (used for indexing)</param>
    internal void SaveCustomFieldInfo(PatientCustomDataSaveParams info, SqlTransaction transaction)
    {
      // Returns without writing anything, or creating an engine, when there are no entries.
      if (info == null ||
          info.CustomFieldEntries == null ||
          !info.CustomFieldEntries.Any())
      {
        return;
      }

      // One engine, tied to the caller's transaction, is shared by every entry in this call.
      var eventActionEngine = new EventActionEngine(transaction, _connectionString);

      foreach (var customFieldEntry in info.CustomFieldEntries)
      {
        // A failure on any entry is logged with its FieldID and rethrown; entries written before
        // it stay pending in the transaction until the caller rolls back.
        try
        {
        //-------------------------
        //Final save to the database
        //-------------------------
        //Save each of the field entries
        //Call the SP to save (or clear) the fields

        if (!customFieldEntry.IsFieldBlank)
        {
          // Each type uses its own code in Custom.SetFieldValue: Text T, Date and DateTime D,
          // Boolean B, Dropdown S, LargeList L, Number N; the same code is used to read the old
          // value.
          switch (customFieldEntry.FieldType)
          {
            case FieldTypeEnum.Text:
              // The old value is read before writing so the engine receives a true before/after
              // pair. Example: a text field going from "A" to "B" is reported as new "B", old "A".
              var existingTextValue = EventActionHelper.GetExistingCustomFieldValueAsString(customFieldEntry.FieldID, info.TrackingNumber, info.PatientNumber, null, "T", transaction);

              transaction.Connection.Execute("Custom.SetFieldValue",
                                             new { info.TrackingNumber, info.PatientNumber, FieldID = customFieldEntry.FieldID, FieldType = 'T', RawValue = customFieldEntry.SavedTextValue, UpdatedBy = info.UserId },
                                             transaction,
                                             commandType: CommandType.StoredProcedure);

              eventActionEngine.CustomFieldValueChanged(info.TrackingNumber, info.PatientNumber, customFieldEntry.FieldID, customFieldEntry.SavedTextValue, existingTextValue, transaction);

              break;

            case FieldTypeEnum.Date:
            case FieldTypeEnum.DateTime:
              var existingDateValue = EventActionHelper.GetExistingCustomFieldValueAsString(customFieldEntry.FieldID, info.TrackingNumber, info.PatientNumber, null, "D", transaction);

              transaction.Connection.Execute("Custom.SetFieldValue",
                                             new { info.TrackingNumber, info.PatientNumber, FieldID = customFieldEntry.FieldID, FieldType = 'D', RawValue = customFieldEntry.SavedDateValue, UpdatedBy = info.UserId },
                                             transaction,
                                                commandType: CommandType.StoredProcedure);

              // The date is turned into text with the current culture, while the old value comes
              // back from the helper already as a string.
              eventActionEngine.CustomFieldValueChanged(info.TrackingNumber, info.PatientNumber, customFieldEntry.FieldID, customFieldEntry.SavedDateValue.ToString(), existingDateValue, transaction);

              break;

            case FieldTypeEnum.Boolean:
              var existingBooleanValue = EventActionHelper.GetExistingCustomFieldValueAsString(customFieldEntry.FieldID, info.TrackingNumber, info.PatientNumber, null, "B", transaction);

              transaction.Connection.Execute("Custom.SetFieldValue",
                                             new { info.TrackingNumber, info.PatientNumber, FieldID = customFieldEntry.FieldID, FieldType = 'B', RawValue = customFieldEntry.SavedBoolValue, UpdatedBy = info.UserId },
                                               transaction,
                                             commandType: CommandType.StoredProcedure);

              eventActionEngine.CustomFieldValueChanged(info.TrackingNumber, info.PatientNumber, customFieldEntry.FieldID, customFieldEntry.SavedBoolValue.ToString(), existingBooleanValue, transaction);

              break;

            case FieldTypeEnum.Dropdown:
              //the existing dropdown value
              var existingDropdownValue = EventActionHelper.GetExistingCustomFieldValueAsString(customFieldEntry.FieldID, info.TrackingNumber, info.PatientNumber, null, "S", transaction);

              transaction.Connection.Execute("Custom.SetFieldValue",
                                             new { info.TrackingNumber, info.PatientNumber, FieldID = customFieldEntry.FieldID, FieldType = 'S', RawValue = customFieldEntry.SavedDropDownValue, UpdatedBy = info.UserId },
                                               transaction,
                                             commandType: CommandType.StoredProcedure);

              eventActionEngine.CustomFieldValueChanged(info.TrackingNumber, info.PatientNumber, customFieldEntry.FieldID, customFieldEntry.SavedDropDownValue, existingDropdownValue, transaction);

              break;

            case FieldTypeEnum.LargeList:
              //the existing large list value
              var existingLargeListValue = EventActionHelper.GetExistingCustomFieldValueAsString(customFieldEntry.FieldID, info.TrackingNumber, info.PatientNumber, null, "L", transaction);

              // LargeList values are read from SavedDropDownValue, the same property Dropdown
              // uses, but are stored under code L.
              transaction.Connection.Execute("Custom.SetFieldValue",
                                             new { info.TrackingNumber, info.PatientNumber, FieldID = customFieldEntry.FieldID, FieldType = 'L', RawValue = customFieldEntry.SavedDropDownValue, UpdatedBy = info.UserId },
                                               transaction,
                                             commandType: CommandType.StoredProcedure);

              eventActionEngine.CustomFieldValueChanged(info.TrackingNumber, info.PatientNumber, customFieldEntry.FieldID, customFieldEntry.SavedDropDownValue, existingLargeListValue, transaction);

              break;
            case FieldTypeEnum.Number:
              var existingDecimalValue = EventActionHelper.GetExistingCustomFieldValueAsString(customFieldEntry.FieldID, info.TrackingNumber, info.PatientNumber, null, "N", transaction);

              transaction.Connection.Execute("Custom.SetFieldValue",
                                             new { info.TrackingNumber, info.PatientNumber, FieldID = customFieldEntry.FieldID, FieldType = 'N', RawValue = customFieldEntry.SavedNumberValue, UpdatedBy = info.UserId },
                                               transaction,
                                             commandType: CommandType.StoredProcedure);

              eventActionEngine.CustomFieldValueChanged(info.TrackingNumber, info.PatientNumber, customFieldEntry.FieldID, customFieldEntry.SavedNumberValue.ToString(), existingDecimalValue, transaction);

              break;

            default:
              // An unknown type stops the whole save here, and the catch below logs and rethrows.
              throw new ApplicationException(string.Format("Custom field type '{0}' not recognized", customFieldEntry.FieldType));
          }
        }
        else
        {
          //-------------------------
          //Blank or Clear Field
          //-------------------------
          //Clear the custom fields
          var fieldType = new char();

          switch (customFieldEntry.FieldType)
          {
            case FieldTypeEnum.Text:
              fieldType = 'T';
              break;

            case FieldTypeEnum.Date:
            case FieldTypeEnum.DateTime:
              fieldType = 'D';
              break;

            case FieldTypeEnum.Boolean:
              fieldType = 'B';
              break;

            case FieldTypeEnum.Dropdown:
              fieldType = 'S';
              break;

            case FieldTypeEnum.LargeList:
              fieldType = 'L';
              break;

            case FieldTypeEnum.Number:
              fieldType = 'N';
              break;

            default:
              throw new ApplicationException(string.Format("Custom field type '{0}' not recognized", customFieldEntry.FieldType));
          }

          var fieldOldValue = EventActionHelper.GetExistingCustomFieldValueAsString(customFieldEntry.FieldID, info.TrackingNumber, info.PatientNumber, null, fieldType.ToString(), transaction);

          // No RawValue is sent, which is how a field is cleared; the old value is still read
          // first for the engine.
          transaction.Connection.Execute("Custom.SetFieldValue",
                                         new { info.TrackingNumber, info.PatientNumber, FieldID = customFieldEntry.FieldID, FieldType = fieldType, UpdatedBy = info.UserId },
                                           transaction,
                                         commandType: CommandType.StoredProcedure);

          // A cleared field is reported to the engine with an empty string as its new value.
          eventActionEngine.CustomFieldValueChanged(info.TrackingNumber, info.PatientNumber, customFieldEntry.FieldID, string.Empty, fieldOldValue, transaction);
        }
      }
      catch (Exception ex)
      {
          Log.LogException(ApplicationEnum.DotNetPortalGateway, "IndexingRepository.SaveCustomFieldInfo", $"Unable to save custom field data; TrackNo: {info.TrackingNumber}; Patient: {info.PatientNumber}; FieldID: {customFieldEntry.FieldID}", info.TrackingNumber, ex);
          //Rethrow for details to bubble up to the user
          throw;
      }
      }
    }

    /// <summary>
    /// Reads the user's create-time auto-fill flag on its own connection; a missing or empty value
    /// means off, and anything else is interpreted by ToBool.
    /// </summary>
    internal bool IsAutoFillFieldsOnCreate(string userId)
    {
      using var cn = new SqlConnection(_connectionString);
      var flagValue = cn
        .Query<string>(
          "User_GetFlagPermission",
          new { UserID = userId, FlagName = "HL7-AutoFillFieldsOnCreate" },
          commandType: CommandType.StoredProcedure)
        .SingleOrDefault();

      return !string.IsNullOrEmpty(flagValue) && flagValue.ToBool();
    }

    /// <summary>
    /// Same lookup as the create-time flag, but for the flag that governs auto-fill during
    /// reconcile.
    /// </summary>
    internal bool IsAutoFillFieldOnReconcile(string userId)
    {
      using var cn = new SqlConnection(_connectionString);
      var flagValue = cn
        .Query<string>(
          "User_GetFlagPermission",
          new { UserID = userId, FlagName = "HL7-AutoFillFieldsOnReconcile" },
          commandType: CommandType.StoredProcedure)
        .SingleOrDefault();

      return !string.IsNullOrEmpty(flagValue) && flagValue.ToBool();
    }

    internal void CreateIndexedPatient_AutoFillFields(PatientCreateIndexParams info, SqlTransaction transaction, int visitId)
    {
      // Throws when the visit lacks identifiers; callers reach this inside their try, so the whole
      // create rolls back.
      var autoFillFields = ProcessAutoFillFields(visitId);

      // Saves only when the lookup produced entries, so visits with no auto-fill data write
      // nothing extra.
      if (autoFillFields.Any())
      {
        SaveCustomFieldInfo(new PatientCustomDataSaveParams
        {
          TrackingNumber = info.TrackingNumber,
          PatientNumber = info.PatientNumber,
          UserId = info.UserId,
          CustomFieldEntries = autoFillFields
        }, transaction);
      }
    }

    internal void ReconcilePatient_AutoFillFields(PatientReconcileParams info, SqlTransaction transaction)
    {
      var autoFillFields = ProcessAutoFillFields(info.UpdatedVisitId);

      if (autoFillFields.Any())
      {
        SaveCustomFieldInfo(new PatientCustomDataSaveParams
        {
          TrackingNumber = info.TrackingNumber,
          PatientNumber = info.PatientNumber,
          UserId = info.UserId,
          CustomFieldEntries = autoFillFields
        }, transaction);
      }
    }

    /// <summary>
    /// Builds one custom field entry per auto-fill row found for the visit's patient id and account
    /// number, typing each value by its field definition.
    /// </summary>
    internal List<CustomFieldEntry> ProcessAutoFillFields(int visitId)
    {
      List<CustomFieldEntry> customFields = new List<CustomFieldEntry>();

      var visitDetail = GetFullPatientVisitDetail(visitId);

      // Both identifiers are required to look up auto-fill rows; either one null or empty aborts
      // with an exception instead of returning an empty list.
      if (string.IsNullOrEmpty(visitDetail.PrimaryPatID) || string.IsNullOrEmpty(visitDetail.PatAcctNo))
      {
        throw new ArgumentNullException($"Unable to retrieve details for VisitID: {visitId}");
      }

      var autoFillFields = GetAutoFillFields(visitDetail.PrimaryPatID, visitDetail.PatAcctNo);

      if (autoFillFields.Any())
      {
        foreach (var autoFillField in autoFillFields)
          {
            // Each field costs one more query, since SetCustomField looks up that field's type
            // separately.
            var customFieldEntry = SetCustomField(autoFillField.CustomFieldID, autoFillField.CustomFieldValue);

            customFields.Add(customFieldEntry);
          }
        }

      return customFields;
    }

    /// <summary>
    /// Single throws unless the procedure returns exactly one row for the visit id.
    /// </summary>
    internal PatientFullVisitData GetFullPatientVisitDetail(int visitId)
    {
      using (var cn = new SqlConnection(_connectionString))
      {
        return cn
          .Query<PatientFullVisitData>(
            "Patients_GetFullVisitRecord",
          new { VisitID = visitId },
          commandType: CommandType.StoredProcedure)
          .Single();
      }
    }

    internal List<AutoFillField> GetAutoFillFields(string primaryPatId, string patAcctNo)
    {
      using (var cn = new SqlConnection(_connectionString))
      {
        return cn
          .Query<AutoFillField>(
            "HL7_GetAutoFillFields",
            new { PrimaryPatID = primaryPatId, PatAcctNo = patAcctNo },
            commandType: CommandType.StoredProcedure)
          .ToList();
      }
    }

    /// <summary>
    /// Converts the stored type text to FieldTypeEnum, then puts the string value into the matching
    /// Saved property; a type not listed gets an entry with no value set.
    /// </summary>
    internal CustomFieldEntry SetCustomField(int fieldId, string fieldStringValue)
    {
      FieldTypeEnum fieldType = CustomFields.CustomFields.ConvertFieldType(GetCustomFieldType(fieldId));

      CustomFieldEntry customFieldEntry = new CustomFieldEntry { FieldID = fieldId, FieldType = fieldType };

      switch (fieldType)
      {
        case FieldTypeEnum.Text:
          customFieldEntry.SavedTextValue = fieldStringValue;
          break;

        case FieldTypeEnum.Dropdown:
        case FieldTypeEnum.LargeList:
          customFieldEntry.SavedDropDownValue = fieldStringValue;
          break;

        case FieldTypeEnum.Number:
          double numberValue;
          // Parsing uses the invariant culture, so "12.5" becomes 12.5 wherever the code runs. If
          // parsing fails the value stays 0, so "abc" is saved as 0 rather than raising an error.
          double.TryParse(fieldStringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out numberValue);
          customFieldEntry.SavedNumberValue = numberValue;
          break;

        case FieldTypeEnum.Date:
        case FieldTypeEnum.DateTime:
          // Unlike the number case, this uses the current culture and throws on unparseable text,
          // which fails the enclosing operation.
          customFieldEntry.SavedDateValue = DateTime.Parse(fieldStringValue);
          break;

        case FieldTypeEnum.Boolean:
          customFieldEntry.SavedBoolValue = fieldStringValue.ToBool();
          break;
      }

      return customFieldEntry;
    }

    internal string GetCustomFieldType(int fieldId)
    {
      using (var cn = new SqlConnection(_connectionString))
      {
        // Single throws unless exactly one field definition matches the id.
        return cn
          .Query<CustomField>(
            "Confirmation_GetSingleCustomField",
            new { FieldID = fieldId },
            commandType: CommandType.StoredProcedure)
          .Single()
          .FieldType;
      }
    }

    /// <summary>
    /// Gets the indexing rules JSON from the database.
    /// </summary>
    /// <returns>The JSON string if found, otherwise null; empty string if it could not be read</returns>
    private string GetIndexingRulesJson()
    {
      using (var cn = new SqlConnection(_connectionString))
      {
        // The connection is opened outside the try, so a connection failure propagates to the
        // caller instead of producing an empty string.
        cn.Open();

        try
        {
          return cn
            .Query<string>(
            "ApplicationConfig_GetSettingValue",
            new { Application_ID = 27, SettingName = "INDEXING_RULES_AND_VALIDATION" },
            commandType: CommandType.StoredProcedure)
            .SingleOrDefault();
        }
        catch (Exception ex)
        {
          Log.LogException(ApplicationEnum.DotNetPortalGateway, "IndexingRepository.GetIndexingRulesJson",
                           "Unable to get rules JSON. Returning no rules so we don't cause indexing misses.", ex);
          return string.Empty;
        }
        finally
        {
          cn.Close();
        }
      }
    }

    /// <summary>
    /// Double-checked timing: the first test avoids the lock on most calls, and the second, made
    /// under the lock, stops threads that were waiting from reloading again.
    /// </summary>
    private void RefreshRulesJson()
    {
      //Allow the rules JSON application config setting to be update every 5 minutes if there are changes from the rules manager
      if (DateTime.Now - _lastRulesJsonRefresh >= TimeSpan.FromMinutes(5))
      {
        lock (_rulesLock)
        {
          // Example: loaded at 10:00, a call at 10:04 does nothing, and one at 10:06 reloads and
          // stamps 10:06. The stamp is set even when the load returned empty, so a failed load is
          // not retried for another five minutes.
          if (DateTime.Now - _lastRulesJsonRefresh >= TimeSpan.FromMinutes(5))
          {
            _rulesJson = GetIndexingRulesJson();
            _lastRulesJsonRefresh = DateTime.Now;
          }
        }
      }
    }

    /// <summary>
    /// Returns whether or not the rules and validation are satisfied, considering:
    /// 1. PatientField value combinations
    /// 2. Required fields (based on PatientField value combinations and the field itself being required)
    /// 3. Valid data types
    /// </summary>
    /// <param name="customFields">List of custom fields to compare against rules and validation</param>
    /// <returns>true if rules and validation are satisfied, false if not, null if there are no rules or custom fields</returns>
    private bool? AreRulesAndValidationSatisfied(List<CustomFieldEntry> customFields)
    {
      RefreshRulesJson();
      // Null signals that no check was possible; it is stored as-is, which is distinct from false.
      if (string.IsNullOrEmpty(_rulesJson) || customFields == null || !customFields.Any())
      {
        Log.LogDetail(ApplicationEnum.DotNetPortalGateway, "IndexingRepository.AreRulesAndValidationSatisfied",
                      "No rules JSON or custom fields provided. Returning null for rules validation.");
        return null;
      }

      // A new processor is built from the cached JSON on every call.
      var processor = new RuleProcessor(_rulesJson);

      //Validate rules
      List<PatientField> patientFields = new List<PatientField>();
      // Only Text, Dropdown and LargeList fields go to the rule processor; number, date and
      // boolean fields are checked just for being required, further down.
      var customFieldsForRules = customFields.Where(cf =>
        cf.FieldType == FieldTypeEnum.Text ||
        cf.FieldType == FieldTypeEnum.Dropdown ||
        cf.FieldType == FieldTypeEnum.LargeList)
        .ToList();

      if (customFieldsForRules.Any())
      {
        foreach (var cf in customFieldsForRules)
        {
          string fieldValue;
          switch (cf.FieldType)
          {
          case FieldTypeEnum.Text:
            fieldValue = cf.SavedTextValue ?? string.Empty;
            break;
          case FieldTypeEnum.Dropdown:
          case FieldTypeEnum.LargeList:
            fieldValue = cf.SavedDropDownValue ?? string.Empty;
            break;
          default:
            fieldValue = string.Empty;
            break;
          }
          // The display name falls back from Label to DocumentIndexingName to the field id as
          // text.
          patientFields.Add(new PatientField(
            cf.FieldID,
            cf.Label ?? cf.DocumentIndexingName ?? cf.FieldID.ToString(),
            fieldValue,
            cf.IsRequired));
        }

        // Returns the fields with IsNowRequired set by the rules for the "trace" context.
        var updatedPatientFields = processor.ProcessRequirementRules(patientFields, "trace");

        // Fail if rules processor couldn't resolve required market inclusion/exclusion fields
        if (processor.MissingFieldCount > 0)
          return false;

        // Required fields (modified from rules)
        foreach (PatientField pf in updatedPatientFields)
        {
          // A field the rules made required fails the check when its value is empty or only
          // whitespace.
          if (pf.IsNowRequired && string.IsNullOrWhiteSpace(pf.FieldValue))
            return false;
        }

        // Validation rules
        if (processor.ProcessValidation(updatedPatientFields, "trace").Count > 0)
          return false;
      }

      //Check for required fields
      foreach (var cf in customFields)
      {
        // Every field, whatever its type, goes through this required check, so a required number,
        // date or boolean with no value fails. A boolean set to false becomes "False", which
        // counts as filled.
        string cfValue;
        switch (cf.FieldType)
        {
        case FieldTypeEnum.Text:
          cfValue = cf.SavedTextValue ?? string.Empty;
          break;
        case FieldTypeEnum.Dropdown:
        case FieldTypeEnum.LargeList:
          cfValue = cf.SavedDropDownValue ?? string.Empty;
          break;
        case FieldTypeEnum.Number:
          cfValue = cf.SavedNumberValue?.ToString() ?? string.Empty;
          break;
        case FieldTypeEnum.Date:
        case FieldTypeEnum.DateTime:
          cfValue = cf.SavedDateValue?.ToString() ?? string.Empty;
          break;
        case FieldTypeEnum.Boolean:
          cfValue = cf.SavedBoolValue.HasValue ? cf.SavedBoolValue.Value.ToString() : string.Empty;
          break;
        default:
          cfValue = string.Empty;
          break;
        }

        if (cf.IsRequired && string.IsNullOrWhiteSpace(cfValue))
          return false;
      }

      // Reached only when the rule processor and the required checks found nothing wrong.
      return true;
    }

    private void UpdatePatientTableWithRuleResult(int trackingNumber, int patientNumber, bool? ruleResult, SqlTransaction transaction)
    {
      // Runs inside the caller's transaction; a null result is sent as-is, so the stored value can
      // be set to null.
      transaction.Connection.Execute(
          "VCPatient_SetRuleValidationValue",
          new { TrackingNumber = trackingNumber, PatientNumber = patientNumber, RuleResult = ruleResult },
          transaction,
          commandType: CommandType.StoredProcedure);
    }

    private bool GetCurrentRulesValidationValue(int trackingNumber, int patientNumber, SqlTransaction transaction)
    {
      // SingleOrDefault gives null both when no row comes back and when the stored value is null.
      var searchResult = transaction.Connection.Query<bool?>(
          "VCPatient_GetRuleValidationValue",
          new { TrackingNumber = trackingNumber, PatientNumber = patientNumber },
          transaction,
          commandType: CommandType.StoredProcedure)
        .SingleOrDefault();

      // Null counts as already passing, so a patient with no stored result never triggers the
      // failing-to-passing event actions.
      return searchResult ?? true;
    }
  }
}
