/*
 * Turns patient events into JSON messages on named message queues. ProcessOrderStatusChangeRequest
 * posts one order-status message. ProcessPatientIndexEvents reads the indexed patient and the
 * event rules for the transaction type. When a MoveToQueue rule exists, it picks the HL7 queue,
 * the manual queue or no queue from the patient's HL7 visit id and account number. The batch
 * methods resolve the tracking number's transaction type and patient numbers, then run that per
 * patient. Both levels retry on a SQL deadlock by calling themselves with one fewer attempt, and
 * they log and swallow other failures.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using Trace.Common.OrderRequests;
using Trace.Common.Patients;
using Trace.Common.Patients.Models;
using Trace.Common.Queues;
using Trace.Common.Queues.Messages;
using Trace.Common.Transactions;
using LandaRen.Core;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;

namespace Trace.Common.Patients
{
    public static class PatientEventHelper
    {
        /// <summary>
        /// This method has no try/catch, unlike the index methods, so a failure in the queue lookup
        /// or send reaches the caller.
        /// </summary>
        public static void ProcessOrderStatusChangeRequest(int trackingNumber, int patientNumber, int orderRequestId, string orderStatus, string connectionString)
        {
            Log.LogDetail(ApplicationEnum.TranscriptionDocuments, "PatientEventHelper.ProcessOrderStatusChangeRequest",
                $@"Running process order status change for Tracking Number {trackingNumber}, Patient Number {patientNumber}, Order {orderRequestId}, Status {orderStatus}"
                , trackingNumber);

            // Send to the queues
            var q = MessageQueue.GetMessageQueue("orderrequeststatuschanges", connectionString);

            var statusChange = new OrderRequestStatusChange
            {
                TrackingNumber = trackingNumber,
                PatientNumber = patientNumber,
                OrderRequestId = orderRequestId,
                OrderStatus = orderStatus
            };

            q.SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(statusChange));
        }

        /// <summary>
        /// The queue choice, traced: HL7VisitID 57 with account "UNASSIGNED" goes to rules
        /// validation and, if that passes, to unassignedpatientindex. HL7VisitID 57 with account
        /// "A1" stops. HL7VisitID 0 with any account goes to manualpatientindex. A negative id
        /// reaches the manual queue only when the account is "UNASSIGNED".
        /// </summary>
        public static void ProcessPatientIndexEvents(string tranType, int trackingNumber, int patientNumber, string connectionString, int retryAttempts = 2)
        {
            // This is the only method that needs to be used when indexing a patient, as from here it will
            // push the required info into the message queue

            try
            {
                Log.LogDetail(ApplicationEnum.TranscriptionDocuments, "PatientEventHelper.ProcessPatientIndexEvents", 
                    $@"Running patient index events for Tran Type {tranType}, Tracking Number {trackingNumber}, Patient Number {patientNumber}",
                    trackingNumber);

                //  first get the patient data
                var patientInfo = ConfirmationPatientOnly.GetIndexedPatient(trackingNumber, patientNumber, connectionString);
                // A missing patient is logged as a warning and the method returns without raising
                // an error.
                if (patientInfo == null)
                {
                    Log.LogDetail(ApplicationEnum.TranscriptionDocuments, "PatientEventHelper.ProcessPatientIndexEvents",
                    $@"Expected patient information for Tran Type {tranType}, Tracking Number {trackingNumber}, Patient Number {patientNumber}, but a patient record was not found.",
                    trackingNumber, TraceEventType.Warning);

                    return;
                }

                // get the rules
                var rules = TransactionEventRule.GetRulesWithProperties(tranType, null, connectionString);
                // A null or empty rule list ends processing with no log entry.
                if (rules == null || rules.Count == 0) { return; }

                // see if any of those rules contain move to queue, if none, then exit
                if (!rules.Any(rule => rule.EventAction == TransactionEventActions.MoveToQueue)) { return; }

                // an HL7 patient with an assigned account is fine, no queue needed
                if (patientInfo.HL7VisitID != 0 && patientInfo.AccountNumber != "UNASSIGNED") { return; }

                // This branch is reached with a positive id only when the account is exactly
                // "UNASSIGNED", compared case-sensitively, because the previous line returned
                // otherwise.
                if (patientInfo.HL7VisitID > 0)
                {
                    // When validation returns false, no message is sent; only a detail log is
                    // written.
                    if (PatientRulesHelper.GetCurrentRulesValidationValue(trackingNumber, patientNumber, connectionString))
                    {
                        //  send to the HL7 queue for further processing when the patient has been proven to need action 
                        var q = MessageQueue.GetMessageQueue("unassignedpatientindex", connectionString);

                        // This message carries the HL7 visit id, while the manual message below
                        // carries VisitID.
                        var msg = new UnassignedHl7PatientIndex
                        {
                            TrackingNumber = trackingNumber,
                            PatientNumber = patientNumber,
                            Hl7PatientVisitId = patientInfo.HL7VisitID,
                        };

                        q.SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(msg));
                    }
                    else
                    {
                        Log.LogDetail(ApplicationEnum.TranscriptionDocuments, "PatientEventHelper.ProcessPatientIndexEvents", message: $@"Rules validation failed for HL7 patient. Skipping queue processing. TrackNo: {trackingNumber}, PatientNo: {patientNumber}", trackingNumber: trackingNumber);
                    }
                }
                else
                {
                    //  send to the manual EMR queue for further processing
                    var q = MessageQueue.GetMessageQueue("manualpatientindex", connectionString);

                    var msg = new ManualPatientIndex
                    {
                        TrackingNumber = trackingNumber,
                        PatientNumber = patientNumber,
                        PatientVisitId = patientInfo.VisitID
                    };

                    q.SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(msg));
                }

            }
            catch(SqlException sql_ex)
            {
                // A deadlock is detected by a substring test for "deadlocked" on the exception
                // message. Any other SqlException is logged and not retried.
                if (!string.IsNullOrWhiteSpace(sql_ex.Message) && sql_ex.Message.Contains("deadlocked"))
                {
                    // retry if there are allowances taking place

                    if (retryAttempts > 0)
                    {
                        LandaRen.Core.Utilities.Log.LogDetail(ApplicationEnum.TranscriptionDocuments, "PatientEventHelper.ProcessPatientIndexEvents", $@"Deadlock detected. Retrying patient number {patientNumber}...", trackingNumber);
                        // The retry reruns the whole method from the start, re-reading the patient
                        // and the rules, immediately and with no delay. With the default of 2,
                        // this gives at most three runs. Any failure in a retry is handled inside
                        // that recursive call.
                        ProcessPatientIndexEvents(tranType, trackingNumber, patientNumber, connectionString, retryAttempts - 1);
                    }
                    else
                    {
                        LandaRen.Core.Utilities.Log.LogException(ApplicationEnum.TranscriptionDocuments, "PatientEventHelper.ProcessPatientIndexEvents", $@"Deadlock retry limit reached. Unable to process events; TrackNo {trackingNumber}; PatientNo {patientNumber}; TranType {tranType}", trackingNumber, sql_ex);
                    }
                }
                else
                {
                    LandaRen.Core.Utilities.Log.LogException(ApplicationEnum.TranscriptionDocuments, "PatientEventHelper.ProcessPatientIndexEvents", $@"Unable to process events; TrackNo {trackingNumber}; PatientNo {patientNumber}; TranType {tranType}", trackingNumber, sql_ex);
                }
            }
            catch(Exception ex)
            {
                // Non-SQL exceptions are logged and swallowed, so the caller gets no signal that
                // processing failed.
                LandaRen.Core.Utilities.Log.LogException(ApplicationEnum.TranscriptionDocuments, "PatientEventHelper.ProcessPatientIndexEvents", $@"Unable to process events; TrackNo {trackingNumber}; PatientNo {patientNumber}; TranType {tranType}", trackingNumber, ex);
            }
        }

        /// <summary>
        /// Loads every PatientNo for the tracking number from VCPatient and hands the list to the
        /// batch method. This query runs outside any try, so its failures reach the caller. This is
        /// also the method that a batch deadlock retry calls.
        /// </summary>
        public static void ProcessPatientIndexEventsForAllPatientsWithTrackingNumber(int trackingNumber, Server currentServer, int retryAttempts = 2)
        {
            List<int> patientNumbers;
            using (var db = new SqlConnection(currentServer.AldavoDb))
            {
                patientNumbers = db.Query<int>(@"SELECT PatientNo FROM VCPatient WHERE TrackNo = @trackingNumber",
                    new { trackingNumber }, commandType: System.Data.CommandType.Text).ToList();
            }
            ProcessPatientIndexEventsForPatientNumbersWithTrackingNumber(trackingNumber, currentServer, retryAttempts, patientNumbers);
        }

        /// <summary>
        /// Wraps the single patient number in a list, so it goes through the batch path, including
        /// the transaction-type lookup.
        /// </summary>
        public static void ProcessPatientIndexEventsForPatientWithTrackingNumber(int trackingNumber, int patientNumber, Server currentServer, int retryAttempts = 2)
        {
            var patientNumbers = new List<int>() { patientNumber };
            ProcessPatientIndexEventsForPatientNumbersWithTrackingNumber(trackingNumber, currentServer, retryAttempts, patientNumbers);
        }

        /// <summary>
        /// A null patientNumbers means every patient on the tracking number, queried the same way
        /// as in the all-patients method. Each patient runs with the per-patient default of two
        /// retries, not this retryAttempts. ProcessPatientIndexEvents catches its own errors, so
        /// one failed patient does not stop the loop, and the catches here see only failures from
        /// the transaction-type lookup or the patient-number query.
        /// </summary>
        public static void ProcessPatientIndexEventsForPatientNumbersWithTrackingNumber(int trackingNumber, Server currentServer, int retryAttempts = 2, List<int> patientNumbers = null)
        {
            try
            {
                Log.LogDetail(ApplicationEnum.TranscriptionDocuments, "PatientEventHelper.ProcessPatientIndexEventsForAllPatientsWithTrackingNumber",
                    message: $"Running patient index events for all patients on Tracking Number {trackingNumber}",
                    trackingNumber: trackingNumber);

                // The transaction type is looked up once and reused for every patient in the loop.
                var tran = new Transaction(currentServer);
                var tranType = tran.GetTransactionTranType(trackingNumber);

                if (patientNumbers == null)
                {

                    using (var db = new SqlConnection(currentServer.AldavoDb))
                    {
                        patientNumbers = db.Query<int>(@"SELECT PatientNo FROM VCPatient WHERE TrackNo = @trackingNumber",
                            new { trackingNumber }, commandType: System.Data.CommandType.Text).ToList();
                    }
                }

                foreach (var patientNumber in patientNumbers)
                {
                    ProcessPatientIndexEvents(tranType, trackingNumber, patientNumber, currentServer.AldavoDb);
                }
            }
            catch (SqlException sql_ex)
            {
                if (!string.IsNullOrWhiteSpace(sql_ex.Message) && sql_ex.Message.Contains("deadlocked"))
                {
                    // retry if there are allowances taking place

                    if (retryAttempts > 0)
                    {
                        Log.LogDetail(ApplicationEnum.TranscriptionDocuments, "PatientEventHelper.ProcessPatientIndexEventsForAllPatientsWithTrackingNumber" 
                            , $@"Deadlock detected. Retrying...", trackingNumber);

                        // A deadlock retry goes through the all-patients method, so it re-queries
                        // and processes every patient on the tracking number, even when this call
                        // was given one patient or a shorter list.
                        ProcessPatientIndexEventsForAllPatientsWithTrackingNumber(trackingNumber, currentServer, retryAttempts - 1);
                    }
                    else
                    {
                        Log.LogException(ApplicationEnum.TranscriptionDocuments, "PatientEventHelper.ProcessPatientIndexEventsForAllPatientsWithTrackingNumber", message: $"Deadlock retry limit reached. Unable to process events for all patients",
                            trackingNumber: trackingNumber, ex: sql_ex);
                    }
                }
                else
                {
                    Log.LogException(ApplicationEnum.TranscriptionDocuments, "PatientEventHelper.ProcessPatientIndexEventsForAllPatientsWithTrackingNumber", message: $"Unable to process events for all patients",
                        trackingNumber: trackingNumber, ex: sql_ex);
                }
            }
            catch (Exception ex)
            {
                // Any other exception is logged and swallowed; the caller sees no failure.
                Log.LogException(ApplicationEnum.TranscriptionDocuments, "PatientEventHelper.ProcessPatientIndexEventsForAllPatientsWithTrackingNumber", message: $"Unable to process events for all patients", trackingNumber: trackingNumber, ex: ex);
            }
        }

    }
}
