/*
 * Reads and writes the automated document indexing tables in SQL Server by calling stored
 * procedures through Dapper. Each method opens its own SqlConnection from the connection string it
 * is given, runs one procedure, and disposes the connection, so no state is shared between calls
 * and no call order is required. The procedure's parameters come from an anonymous object whose
 * property names become the parameter names. Every method catches any exception, logs it under its
 * own method name, and returns a fallback instead: void methods return quietly, list methods
 * return an empty list, nullable lookups return null and plain bool checks return false. As a
 * result, a caller cannot tell a failed call from a call that found nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using Dapper;
using LandaRen.Core;
using LandaRen.Core.Utilities;
using Trace.Common.AutomatedDocumentIndexing.Models;


namespace Trace.Common.AutomatedDocumentIndexing {
    /// <summary>
    /// Has no fields. Because each method takes its connection string as an argument, separate
    /// calls can target different databases.
    /// </summary>
    public static class AutomatedDocumentIndexingDataAccess {

        /// <summary>
        /// Writes one history row that links a tracking number, a patient number and a form id. The
        /// connection string for this call arrives as apConnectionString. If the call fails, the
        /// row is not written and the caller gets no signal beyond the log entry.
        /// </summary>
        public static void RecordFormHistory(int trackingNumber, int patientNumber, string formId, string apConnectionString) {
            try {
                using (SqlConnection con = new SqlConnection(apConnectionString)) {
                    string sql = "DocumentIndexingFormHistory_Insert";
                    // Dapper sends each property as a parameter with the same name, for example
                    // @trackingNumber. Renaming a local variable here therefore renames the
                    // parameter, and the new name must still match the procedure's parameter list.
                    var parameters = new {
                        trackingNumber,
                        patientNumber,
                        formId,
                    };
                    // Execute returns the number of affected rows, which is discarded here, so
                    // writing zero rows is not reported.
                    con.Execute(
                        sql,
                        parameters,
                        commandType: CommandType.StoredProcedure);
                }
            } catch (Exception e) {
                Log.LogException(ApplicationEnum.Trace_Common, "AutomatedDocumentIndexingDataAccess.RecordFormHistory", "SQL Error", e);
            }
        }

        /// <summary>
        /// Writes one statistics row for a tracking number: total and indexed page counts, the
        /// number of patients indexed, and HL7 eligibility and match counts. The values are passed
        /// through exactly as given. Nothing here checks that they agree, for example that
        /// pageCountIndexed is no larger than pageCountTotal.
        /// </summary>
        public static void Insert(
            int trackingNumber,
            int pageCountTotal,
            int pageCountIndexed,
            int patientCountIndexed,
            int patientsEligibleForHl7,
            int patientsIndexedToHl7,
            int hl7NoMatches,
            int hl7MultipleMatches,
            int documentTypeOnlyMatches,
            string connectionString) {
            try {
                // The using block disposes the connection even when Execute throws, and it does so
                // before the catch block logs the error.
                using (SqlConnection con = new SqlConnection(connectionString)) {
                    string sql = "DocumentIndexingStatistics_Insert";
                    var parameters = new {
                        trackingNumber,
                        pageCountTotal,
                        pageCountIndexed,
                        patientCountIndexed,
                        patientsEligibleForHl7,
                        patientsIndexedToHl7,
                        hl7NoMatches,
                        hl7MultipleMatches,
                        documentTypeOnlyMatches,
                    };
                    con.Execute(
                        sql,
                        parameters,
                        commandType: CommandType.StoredProcedure);
                }
            } catch (Exception e) {
                Log.LogException(ApplicationEnum.Trace_Common, "AutomatedDocumentIndexingDataAccess.Insert", "SQL Error", e);
            }
        }

        /// <summary>
        /// Returns every document type mapping. buffered: true reads all rows while the connection
        /// is still open, and ToList turns them into the list the caller receives. After a failure
        /// the caller gets an empty list, so code that loops over the result sees no mappings and
        /// never sees an exception.
        /// </summary>
        public static List<DocumentTypeMapping> GetDocumentTypeValueMappings(string connectionString) {
            try {
                using (SqlConnection con = new SqlConnection(connectionString)) {
                    string sql = "DocumentIndexing_GetDocumentTypeValueMappings";
                    // Dapper fills DocumentTypeMapping properties by matching column names.
                    // Columns with no matching property are ignored, and properties with no
                    // matching column keep their default values.
                    return con.Query<DocumentTypeMapping>(
                        sql,
                        buffered: true,
                        commandType: CommandType.StoredProcedure).ToList();
                }
            } catch (Exception e) {
                Log.LogException(ApplicationEnum.Trace_Common, "AutomatedDocumentIndexingDataAccess.GetDocumentTypeValueMappings", "SQL Error", e);
                return new List<DocumentTypeMapping>();
            }
        }

        /// <summary>
        /// Looks up the mapping for one form id. Only the first row is used, so extra rows from the
        /// procedure are dropped. Null means either that no row came back or that the call failed.
        /// </summary>
        public static DocumentTypeMapping GetDocumentTypeValueMapping(string formId, string connectionString) {
            try {
                using (SqlConnection con = new SqlConnection(connectionString)) {
                    string sql = "DocumentIndexing_GetDocumentTypeValueMapping";
                    var parameters = new {
                        formId,
                    };
                    return con.Query<DocumentTypeMapping>(
                        sql,
                        parameters,
                        buffered: true,
                        commandType: CommandType.StoredProcedure).FirstOrDefault();
                }
            } catch (Exception e) {
                Log.LogException(ApplicationEnum.Trace_Common, "AutomatedDocumentIndexingDataAccess.GetDocumentTypeValueMapping", "SQL Error", e);
                return null;
            }
        }

        /// <summary>
        /// Deletes the mapping with the given id. The affected-row count is discarded, so this
        /// method does not notice an id that matched nothing unless the procedure itself raises an
        /// error.
        /// </summary>
        public static void RemoveDocumentTypeValueMapping(int id, string connectionString) {
            try {
                using (SqlConnection con = new SqlConnection(connectionString)) {
                    string sql = "DocumentIndexing_DeleteDocumentTypeValueMapping";
                    var parameters = new {
                        id,
                    };
                    con.Execute(
                        sql,
                        parameters,
                        commandType: CommandType.StoredProcedure);
                }
            } catch (Exception e) {
                Log.LogException(ApplicationEnum.Trace_Common, "AutomatedDocumentIndexingDataAccess.RemoveDocumentTypeValueMapping", "SQL Error", e);
            }
        }

        /// <summary>
        /// Overwrites classifierName and traceName on the mapping with the given id. Both values
        /// are sent as given, including null, which Dapper sends as a database NULL.
        /// </summary>
        public static void UpdateDocumentTypeValueMapping(int id, string classifierName, string traceName, string connectionString) {
            try {
                using (SqlConnection con = new SqlConnection(connectionString)) {
                    string sql = "DocumentIndexing_UpdateDocumentTypeValueMapping";
                    var parameters = new {
                        id,
                        classifierName,
                        traceName,
                    };
                    con.Execute(
                        sql,
                        parameters,
                        commandType: CommandType.StoredProcedure);
                }
            } catch (Exception e) {
                Log.LogException(ApplicationEnum.Trace_Common, "AutomatedDocumentIndexingDataAccess.UpdateDocumentTypeValueMapping", "SQL Error", e);
            }
        }

        /// <summary>
        /// Adds a mapping from a classifier name to a trace name. No id is passed, so the new row's
        /// id is not chosen here. This method does not check for an existing mapping with the same
        /// names.
        /// </summary>
        public static void InsertDocumentTypeValueMapping(string classifierName, string traceName, string connectionString) {
            try {
                using (SqlConnection con = new SqlConnection(connectionString)) {
                    string sql = "DocumentIndexing_InsertDocumentTypeValueMapping";
                    var parameters = new {
                        classifierName,
                        traceName,
                    };
                    con.Execute(
                        sql,
                        parameters,
                        commandType: CommandType.StoredProcedure);
                }
            } catch (Exception e) {
                Log.LogException(ApplicationEnum.Trace_Common, "AutomatedDocumentIndexingDataAccess.InsertDocumentTypeValueMapping", "SQL Error", e);
            }
        }

        /// <summary>
        /// Calls Assignments_Create with the tracking number and group id. Whether repeated calls
        /// add rows or replace one depends on that procedure, because this code only executes it.
        /// </summary>
        public static void SetGroupAssignment(int trackingNumber, string groupId, string connectionString) {
            try {
                using (SqlConnection con = new SqlConnection(connectionString)) {
                    string sql = "Assignments_Create";
                    var parameters = new {
                        trackingNumber,
                        groupId,
                    };
                    con.Execute(
                        sql,
                        parameters,
                        commandType: CommandType.StoredProcedure);
                }
            } catch (Exception e) {
                Log.LogException(ApplicationEnum.Trace_Common, "AutomatedDocumentIndexingDataAccess.SetGroupAssignment", "SQL Error", e);
            }
        }

        /// <summary>
        /// Returns the priority text for a form id from the first row's first column. Null covers
        /// three cases: no row came back, the value was NULL, or the call failed.
        /// </summary>
        public static string GetPriorityForFormId(string formId, string connectionString) {
            try {
                using (SqlConnection con = new SqlConnection(connectionString)) {
                    string sql = "DocumentIndexing_GetPriorityForFormId";
                    var parameters = new {
                        formId,
                    };
                    // The ?. guards against a null sequence before FirstOrDefault is called, so
                    // the result is null rather than an exception in that case.
                    return con.Query<string>(
                        sql,
                        parameters,
                        buffered: true,
                        commandType: CommandType.StoredProcedure)?.FirstOrDefault();
                }
            } catch (Exception e) {
                Log.LogException(ApplicationEnum.Trace_Common, "AutomatedDocumentIndexingDataAccess.GetPriorityForFormId", "SQL Error", e);
                return null;
            }
        }

        /// <summary>
        /// The nullable result has three states. true or false means the procedure returned that
        /// value for this form and team. null means no row, a NULL value or a failure, so callers
        /// must decide how to treat null themselves.
        /// </summary>
        public static bool? GetValidationStatusForFormId(string formId, string teamId, string connectionString) {
            try {
                using (SqlConnection con = new SqlConnection(connectionString)) {
                    string sql = "DocumentIndexing_GetValidationStatusForFormId";
                    var parameters = new {
                        formId,
                        teamId,
                    };
                    return con.Query<bool?>(
                        sql,
                        parameters,
                        buffered: true,
                        commandType: CommandType.StoredProcedure)?.FirstOrDefault();
                }
            } catch (Exception e) {
                Log.LogException(ApplicationEnum.Trace_Common, "AutomatedDocumentIndexingDataAccess.GetValidationStatusForFormId", "SQL Error", e);
                return null;
            }
        }

        /// <summary>
        /// Reads the per-form flag for setting a page range. It has the same three-state result as
        /// the validation status lookup and uses only the form id, not a team.
        /// </summary>
        public static bool? GetShouldSetPageRangeForFormId(string formId, string connectionString) {
            try {
                using (SqlConnection con = new SqlConnection(connectionString)) {
                    string sql = "DocumentIndexing_GetShouldSetPageRangeForFormId";
                    var parameters = new {
                        formId,
                    };
                    return con.Query<bool?>(
                        sql,
                        parameters,
                        buffered: true,
                        commandType: CommandType.StoredProcedure)?.FirstOrDefault();
                }
            } catch (Exception e) {
                Log.LogException(ApplicationEnum.Trace_Common, "AutomatedDocumentIndexingDataAccess.GetShouldSetPageRangeForFormId", "SQL Error", e);
                return null;
            }
        }

        /// <summary>
        /// Picks the workflow queue configuration for a form and team. validationInProgress is sent
        /// as a bit, so the same form can map to a different queue depending on that value. Only
        /// the first matching row is returned, and null means no configuration or a failed call.
        /// </summary>
        public static DocumentIndexingWorkflowQueueConfiguration GetWorkflowQueueForFormId(string formId, bool validationInProgress, string teamId, string connectionString) {
            try {
                using (SqlConnection con = new SqlConnection(connectionString)) {
                    string sql = "DocumentIndexing_GetWorkflowQueueForFormId";
                    var parameters = new {
                        formId,
                        validationInProgress,
                        teamId,
                    };
                    return con.Query<DocumentIndexingWorkflowQueueConfiguration>(
                        sql,
                        parameters,
                        buffered: true,
                        commandType: CommandType.StoredProcedure)?.FirstOrDefault();
                }
            } catch (Exception e) {
                Log.LogException(ApplicationEnum.Trace_Common, "AutomatedDocumentIndexingDataAccess.GetWorkflowQueueForFormId", "SQL Error", e);
                return null;
            }
        }

        /// <summary>
        /// Asks whether a document type value may be added for this form and team without a
        /// patient. The result is three-state: null means no answer and is not the same as false.
        /// </summary>
        public static bool? GetShouldAddDocumentTypeWithoutPatient(string formId, string documentTypeValue, string teamId, string connectionString) {
            try {
                using (SqlConnection con = new SqlConnection(connectionString)) {
                    string sql = "DocumentIndexing_GetShouldAddDocumentTypeWithoutPatient";
                    var parameters = new {
                        formId,
                        documentTypeValue,
                        teamId,
                    };
                    return con.Query<bool?>(
                        sql,
                        parameters,
                        buffered: true,
                        commandType: CommandType.StoredProcedure)?.FirstOrDefault();
                }
            } catch (Exception e) {
                Log.LogException(ApplicationEnum.Trace_Common, "AutomatedDocumentIndexingDataAccess.GetShouldAddDocumentTypeWithoutPatient", "SQL Error", e);
                return null;
            }
        }

        /// <summary>
        /// Checks one document type for permission to use HL7 automatic indexing. The lookup has no
        /// team argument, so the answer is the same for every team. null means no row or a failed
        /// call.
        /// </summary>
        public static bool? IsHl7AutoIndexingAllowedForDocumentType(string documentType, string connectionString) {
            try {
                using (SqlConnection con = new SqlConnection(connectionString)) {
                    string sql = "DocumentIndexing_IsHl7AutoIndexingAllowedForDocumentType";
                    var parameters = new {
                        documentType,
                    };
                    return con.Query<bool?>(
                        sql,
                        parameters,
                        buffered: true,
                        commandType: CommandType.StoredProcedure)?.FirstOrDefault();
                }
            } catch (Exception e) {
                Log.LogException(ApplicationEnum.Trace_Common, "AutomatedDocumentIndexingDataAccess.IsHl7AutoIndexingAllowedForDocumentType", "SQL Error", e);
                return null;
            }
        }

        /// <summary>
        /// Unlike the nullable lookups above, this check always returns a plain bool, and it
        /// returns false when there is no answer.
        /// </summary>
        public static bool IsAllowedToClearFromListWithoutWorkflowQueue(string formId, string teamId, string connectionString) {
            try {
                using (SqlConnection con = new SqlConnection(connectionString)) {
                    string sql = "DocumentIndexing_IsAllowedToClearFromListWithoutWorkflowQueue";
                    var parameters = new {
                        formId,
                        teamId,
                    };
                    bool? result = con.Query<bool?>(
                        sql,
                        parameters,
                        buffered: true,
                        commandType: CommandType.StoredProcedure)?.FirstOrDefault();
                    // Turns every case that is not an explicit true into false. For example, no
                    // row gives null and then false, and a NULL value also gives false, so only a
                    // stored true allows the clear.
                    return result ?? false;
                }
            } catch (Exception e) {
                Log.LogException(ApplicationEnum.Trace_Common, "AutomatedDocumentIndexingDataAccess.IsAllowedToClearFromListWithoutWorkflowQueue", "SQL Error", e);
                return false;
            }
        }

        /// <summary>
        /// Returns training requests that the GetNew procedure selects. Which rows count as new is
        /// decided by that procedure. After a failure the result is an empty list, so a loop over
        /// it simply does no work on that run.
        /// </summary>
        public static List<TrainingRequest> GetNewTrainingRequests(string connectionString) {
            try {
                using (SqlConnection con = new SqlConnection(connectionString)) {
                    string sql = "DocumentIndexingTrainingRequests_GetNew";
                    return con.Query<TrainingRequest>(
                        sql,
                        buffered: true,
                        commandType: CommandType.StoredProcedure).ToList();
                }
            } catch (Exception e) {
                Log.LogException(ApplicationEnum.Trace_Common, "AutomatedDocumentIndexingDataAccess.GetNewTrainingRequests", "SQL Error", e);
                return new List<TrainingRequest>();
            }
        }

        /// <summary>
        /// Returns training requests that the GetPending procedure selects, with the same
        /// empty-list fallback as the new-request lookup.
        /// </summary>
        public static List<TrainingRequest> GetPendingTrainingRequests(string connectionString) {
            try {
                using (SqlConnection con = new SqlConnection(connectionString)) {
                    string sql = "DocumentIndexingTrainingRequests_GetPending";
                    return con.Query<TrainingRequest>(
                        sql,
                        buffered: true,
                        commandType: CommandType.StoredProcedure).ToList();
                }
            } catch (Exception e) {
                Log.LogException(ApplicationEnum.Trace_Common, "AutomatedDocumentIndexingDataAccess.GetPendingTrainingRequests", "SQL Error", e);
                return new List<TrainingRequest>();
            }
        }

        /// <summary>
        /// Sets the status and detail text of the training request identified by tracking number
        /// and page number together. Dapper sends the enum as its underlying integer value, so the
        /// procedure receives a number, not the status name.
        /// </summary>
        public static void UpdateTrainingRequestStatus(int trackingNumber, int pageNumber, TrainingRequestStatusEnum status, string statusDetail, string connectionString) {
            try {
                using (SqlConnection con = new SqlConnection(connectionString)) {
                    string sql = "DocumentIndexingTrainingRequests_UpdateStatus";
                    var parameters = new {
                        trackingNumber,
                        pageNumber,
                        status,
                        statusDetail,
                    };
                    // The returned sequence is discarded, and Query is used here only to run the
                    // procedure. buffered: true is what makes it run now. An unbuffered Dapper
                    // query does not execute until it is enumerated, and this result is never
                    // enumerated.
                    con.Query<TrainingRequest>(
                        sql,
                        parameters,
                        buffered: true,
                        commandType: CommandType.StoredProcedure);
                }
            } catch (Exception e) {
                Log.LogException(ApplicationEnum.Trace_Common, "AutomatedDocumentIndexingDataAccess.UpdateTrainingRequestStatus", "SQL Error", e);
            }
        }

        /// <summary>
        /// Stores an external id on the training request keyed by tracking number and page number.
        /// As with the status update, the Query result is ignored and buffering makes the procedure
        /// run.
        /// </summary>
        public static void UpdateTrainingRequestExternalId(int trackingNumber, int pageNumber, string externalId, string connectionString) {
            try {
                using (SqlConnection con = new SqlConnection(connectionString)) {
                    string sql = "DocumentIndexingTrainingRequests_UpdateExternalId";
                    var parameters = new {
                        trackingNumber,
                        pageNumber,
                        externalId,
                    };
                    con.Query<TrainingRequest>(
                        sql,
                        parameters,
                        buffered: true,
                        commandType: CommandType.StoredProcedure);
                }
            } catch (Exception e) {
                Log.LogException(ApplicationEnum.Trace_Common, "AutomatedDocumentIndexingDataAccess.UpdateTrainingRequestExternalId", "SQL Error", e);
            }
        }

        /// <summary>
        /// Stores the raw indexing results for a tracking number as one JSON string. The text is
        /// not parsed or validated here, so malformed JSON is stored as received.
        /// </summary>
        public static void SetDocumentIndexingInitialResults(int trackingNumber, string json, string connectionString) {
            try {
                using (SqlConnection con = new SqlConnection(connectionString)) {
                    string sql = "DocumentIndexingRawResults_Set";
                    var parameters = new {
                        trackingNumber,
                        json,
                    };
                    // The call runs because of buffered: true, and its TrainingRequest result is
                    // discarded.
                    con.Query<TrainingRequest>(
                        sql,
                        parameters,
                        buffered: true,
                        commandType: CommandType.StoredProcedure);
                }
            } catch (Exception e) {
                Log.LogException(ApplicationEnum.Trace_Common, "AutomatedDocumentIndexingDataAccess.SetDocumentIndexingInitialResults", "SQL Error", e);
            }
        }

        /// <summary>
        /// Records one first-pass index entry for a tracking number with patient details, custom
        /// field values and flags. Every nullable argument may be null, and Dapper sends null as a
        /// database NULL. For example, an entry with no matched patient passes patientNumber null.
        /// discardedData is the only flag that cannot be null.
        /// </summary>
        public static void SetDocumentIndexingInitialPatientIndex(int trackingNumber, int? patientNumber, int? pageNumber, bool discardedData, bool? isHl7, string patientFirstName, string patientLastName, DateTime? patientDob, string customFieldDocType, string customFieldFormId, string customFieldPriority, string customFieldStatus, string connectionString) {
            try {
                using (SqlConnection con = new SqlConnection(connectionString)) {
                    string sql = "DocumentIndexingInitialIndexedPatients_Set";
                    var parameters = new {
                        trackingNumber,
                        patientNumber,
                        pageNumber,
                        discardedData,
                        isHl7,
                        patientFirstName,
                        patientLastName,
                        patientDob,
                        customFieldDocType,
                        customFieldFormId,
                        customFieldPriority,
                        customFieldStatus,
                    };
                    // Executed for its side effect only. buffered: true runs the procedure
                    // immediately, and the rows it returns are not used.
                    con.Query<TrainingRequest>(
                        sql,
                        parameters,
                        buffered: true,
                        commandType: CommandType.StoredProcedure);
                }
            } catch (Exception e) {
                Log.LogException(ApplicationEnum.Trace_Common, "AutomatedDocumentIndexingDataAccess.SetDocumentIndexingInitialPatientIndex", "SQL Error", e);
            }
        }

        /// <summary>
        /// Reads one team flag permission to decide whether matching patients are grouped together.
        /// It returns false when the flag is missing, NULL or false, and also when the call fails.
        /// </summary>
        public static bool ShouldCombineMatchingPatients(string team, string connectionString) {
            try {
                using (SqlConnection con = new SqlConnection(connectionString)) {
                    string sql = "Team_GetFlagPermission";
                    // The team argument is sent under the name internalTeamName, which differs
                    // from the local name. The flag name is fixed here, so every call checks the
                    // same flag.
                    var parameters = new {
                        internalTeamName = team,
                        flagName = "VCT-GroupAutoIndexPatients",
                    };
                    bool? result = con.Query<bool?>(
                        sql,
                        parameters,
                        buffered: true,
                        commandType: CommandType.StoredProcedure)?.FirstOrDefault();
                    return result ?? false;
                }
            } catch (Exception e) {
                Log.LogException(ApplicationEnum.Trace_Common, "AutomatedDocumentIndexingDataAccess.ShouldCombineMatchingPatients", "SQL Error", e);
                return false;
            }
        }

        /// <summary>
        /// Looks up the stored value of a custom field that matches the given value for a team. It
        /// returns the first row's text, or null when nothing matches or the call fails.
        /// </summary>
        public static string GetMatchingCustomFieldValue(int customFieldId, string customFieldValue, string teamId, string connectionString) {
            try {
                using (SqlConnection con = new SqlConnection(connectionString)) {
                    string sql = "CustomField_GetMatchingValue";
                    var parameters = new {
                        customFieldId,
                        customFieldValue,
                        teamId,
                    };
                    return con.Query<string>(
                        sql,
                        parameters,
                        buffered: true,
                        commandType: CommandType.StoredProcedure)?.FirstOrDefault();
                }
            } catch (Exception e) {
                Log.LogException(ApplicationEnum.Trace_Common, "AutomatedDocumentIndexingDataAccess.GetMatchingCustomFieldValue", "SQL Error", e);
                return null;
            }
        }

        /// <summary>
        /// Looks up the custom field value that corresponds to a diagnosis code for a team. It
        /// returns the first row's text, or null when nothing matches or the call fails.
        /// </summary>
        public static string GetDiagnosisCodeCustomFieldValue(int customFieldId, string diagnosisCode, string teamId, string connectionString) {
            try {
                using (SqlConnection con = new SqlConnection(connectionString)) {
                    string sql = "CustomField_GetDiagnosisCodeValue";
                    var parameters = new {
                        customFieldId,
                        diagnosisCode,
                        teamId,
                    };
                    return con.Query<string>(
                        sql,
                        parameters,
                        buffered: true,
                        commandType: CommandType.StoredProcedure)?.FirstOrDefault();
                }
            } catch (Exception e) {
                Log.LogException(ApplicationEnum.Trace_Common, "AutomatedDocumentIndexingDataAccess.GetDiagnosisCodeCustomFieldValue", "SQL Error", e);
                return null;
            }
        }

        /// <summary>
        /// Looks up the custom field value for a physician by first and last name for a team. The
        /// names are sent as separate parameters, and the first returned value wins. null means no
        /// match or a failed call.
        /// </summary>
        public static string GetPhysicianCustomFieldValue(int customFieldId, string physicianFirstName, string physicianLastName, string teamId, string connectionString) {
            try {
                using (SqlConnection con = new SqlConnection(connectionString)) {
                    string sql = "CustomField_GetPhysicianValue";
                    var parameters = new {
                        customFieldId,
                        physicianFirstName,
                        physicianLastName,
                        teamId,
                    };
                    return con.Query<string>(
                        sql,
                        parameters,
                        buffered: true,
                        commandType: CommandType.StoredProcedure)?.FirstOrDefault();
                }
            } catch (Exception e) {
                Log.LogException(ApplicationEnum.Trace_Common, "AutomatedDocumentIndexingDataAccess.GetPhysicianCustomFieldValue", "SQL Error", e);
                return null;
            }
        }

    }

}
