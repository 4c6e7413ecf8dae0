/*
 * Indexes each imported patient against an existing HL7 visit and then processes patient index
 * events for it. The visit lookup key joins the patient's primary ID and FileInfo.SiteID, paired
 * with the account number, and it retries with "UNASSIGNED" when the first lookup returns 0. The
 * indexing service, data-access object and Transaction are created once and shared across the
 * loop. Each patient runs in its own try, so one failure is logged and the rest continue.
 */
namespace Trace.Integration.Import.ImportPostProcessorDerivations
{
    using System;
    using System.Collections.Generic;

    using Trace.Common.CustomFields;
    using Trace.Common.Indexing;
    using Trace.Common.Indexing.Models;
    using Trace.Common.Patients;
    using Trace.Common.Transactions;
    using Trace.Integration.Import.BaseClasses;
    using Trace.Integration.Import.DataAccess;

    using LandaRen.Core;
    using LandaRen.Core.Utilities;

    public class ImportPostProcessorHL7 : ImportPostProcessor
    {
        internal override void DoPostProcessing()
        {
            // An empty patient list returns before anything is created or logged.
            if (this.FileInfo.PatientList.Count == 0)
            {
                return;
            }

            IndexingService indexingService = new IndexingService(this.CurrentServer.AldavoDb);

            var n = 0;

            Log.LogDetail(ApplicationEnum.AldavoIntegration, "ImportPostProcessorHL7.DoPostProcessing",
                $"Processing HL7 patient indexing for {TrackingNumber}; {this.FileInfo.PatientList.Count} patients listed.",
                TrackingNumber, System.Diagnostics.TraceEventType.Information);

            DocumentTransactionDataAccess documentTransactionDataAccess =
                new DocumentTransactionDataAccess(CurrentServer.AldavoDb);

            var transactionObj = new Transaction(CurrentServer);

            foreach (ImportPatient pat in this.FileInfo.PatientList)
            {
                // For a PrimaryPatientID of "12345" and a SiteID of 7, the key is "12345-7".
                var concatenatedId = pat.PrimaryPatientID + "-" + this.FileInfo.SiteID;

                Log.LogDetail(ApplicationEnum.AldavoIntegration, "ImportPostProcessorHL7.DoPostProcessing",
                    $"Processing patient; tracking number={TrackingNumber}; id={pat.PrimaryPatientID}; site id={this.FileInfo.SiteID}; account={pat.AccountNumber}; concatenated id={concatenatedId}.",
                    TrackingNumber, System.Diagnostics.TraceEventType.Information);

                // A result of exactly 0 triggers the retry below.
                int visitID = documentTransactionDataAccess.GetPatientHL7VisitID(concatenatedId, pat.AccountNumber);

                // if no visit id found, try with "unassigned", which is sometimes
                // sent rather than a blank account number
                if (visitID == 0)
                {
                    visitID = documentTransactionDataAccess.GetPatientHL7VisitID(concatenatedId, "UNASSIGNED");
                }

                // Only a positive ID from either lookup is indexed; otherwise the patient is
                // skipped without a log entry.
                if (visitID > 0)
                {
                    try
                    {
                        // The number is captured before n advances, so the index call and the
                        // event call use the same value, counting 1, 2, 3 over successful patients
                        // only.
                        var patientNumber = n + 1;

                        var customFields = new System.Collections.Generic.List<CustomFieldEntry>();
                        foreach (ImportPatientField fld in pat.FieldList)
                        {
                            customFields.Add(
                                documentTransactionDataAccess.SetCustomField(fld.FieldID, fld.FieldValue));
                        }
                        
                        var indexParameters = new PatientCreateIndexParams()
                                                  {
                                                      TrackingNumber = TrackingNumber,
                                                      PatientNumber = patientNumber,
                                                      UserId = this.FileInfo.AssignmentUserID,
                                                      TraceUserId = -1,
                                                      EventProcessorType =
                                                          TransactionActivityEventProcessorTypes.HL7,
                                                      ApplicationId = ApplicationEnum.AldavoIntegration,
                                                      LinkPatientInfo = 
                                                             new IndexLinkedPatient()
                                                                 {
                                                                     IsHl7 = true,
                                                                     VisitId = visitID,
                                                                 },
                                                      CustomFieldData = customFields
                                                  };

                        indexingService.CreateIndexedPatient(indexParameters);
                        // n advances before event processing, so if the events throw, this number
                        // is still used up and the next patient gets the following one.
                        n++;

                        // The transaction type is looked up again for each patient, and the events
                        // are tied to the patient number just indexed.
                        PatientEventHelper.ProcessPatientIndexEvents(
                            transactionObj.GetTransactionTranType(TrackingNumber),
                            TrackingNumber,
                            patientNumber,
                            this.CurrentServer.AldavoDb,
                            2);
                    }
                    catch (Exception exc)
                    {
                        // The exception is logged without the tracking number, and the loop moves
                        // on to the next patient.
                        Log.LogException(ApplicationEnum.AldavoIntegration, "ImportPostProcessorHL7.DoPostProcessing",
                            "Error post processing in loop", exc, System.Diagnostics.TraceEventType.Error);
                    }
                }
            }
        }
    }
}
