/*
 * Links each imported patient to an existing HL7 visit found by account number alone, then indexes
 * the patient against that visit on this transaction. One indexing service and one data-access
 * object are shared by the loop. A patient whose lookup gives no positive visit ID is skipped
 * without logging. A failure while indexing one patient is logged and the loop continues.
 */
namespace Trace.Integration.Import.ImportPostProcessorDerivations
{
    using System;
    using System.Collections.Generic;

    using Trace.Common.CustomFields;
    using Trace.Common.Indexing;
    using Trace.Common.Indexing.Models;
    using Trace.Integration.Import.BaseClasses;
    using Trace.Integration.Import.DataAccess;

    using LandaRen.Core;
    using LandaRen.Core.Utilities;

    public class ImportPostProcessor89 : ImportPostProcessor
    {
        internal override void DoPostProcessing()
        {
            // An empty list returns before any service is built or log entry written.
            if (this.FileInfo.PatientList.Count == 0)
            {
                return;
            }

            IndexingService indexingService = new IndexingService(this.CurrentServer.AldavoDb);

            // n counts only successfully indexed patients, so patient numbers run 1, 2, 3 without
            // gaps. For example, with patients A (no visit), B and C, B becomes 1 and C becomes 2.
            var n = 0;

            Log.LogDetail(ApplicationEnum.AldavoIntegration, "ImportPostProcessor89.DoPostProcessing",
                $"Processing HL7 patient indexing for {TrackingNumber}; {this.FileInfo.PatientList.Count} patients listed.",
                TrackingNumber, System.Diagnostics.TraceEventType.Information);

            DocumentTransactionDataAccess documentTransactionDataAccess =
                new DocumentTransactionDataAccess(CurrentServer.AldavoDb);

            foreach (ImportPatient pat in this.FileInfo.PatientList)
            {
                Log.LogDetail(ApplicationEnum.AldavoIntegration, "ImportPostProcessor89.DoPostProcessing",
                    $"Processing patient; tracking number: {TrackingNumber}; id={pat.PrimaryPatientID}; site id={this.FileInfo.SiteID}; account={pat.AccountNumber}.",
                    TrackingNumber, System.Diagnostics.TraceEventType.Information);

                // Only the account number is used here, unlike ImportPostProcessorHL7, which also
                // keys the lookup by patient ID and site.
                int visitID =
                    documentTransactionDataAccess.GetPatientHL7VisitIDByAccountNumberOnly(pat.AccountNumber);

                // A zero or negative result means no visit, and the patient is skipped.
                if (visitID > 0)
                {
                    try
                    {
                        var customFields = new System.Collections.Generic.List<CustomFieldEntry>();
                        foreach (ImportPatientField fld in pat.FieldList)
                        {
                            customFields.Add(
                                documentTransactionDataAccess.SetCustomField(fld.FieldID, fld.FieldValue));
                        }

                        // The user comes from FileInfo.AssignmentUserID, and LinkPatientInfo ties
                        // the index to the found HL7 visit rather than to new demographics.
                        var indexParameters = new PatientCreateIndexParams(){
                            TrackingNumber = TrackingNumber,
                            PatientNumber = n + 1, 
                            UserId = this.FileInfo.AssignmentUserID,
                            TraceUserId = -1, 
                            EventProcessorType =
                                TransactionActivityEventProcessorTypes.HL7, 
                            ApplicationId = ApplicationEnum.AldavoIntegration,
                            LinkPatientInfo = new IndexLinkedPatient()
                                                    {
                                                        IsHl7 = true, 
                                                        VisitId = visitID 
                                                    },
                            CustomFieldData = customFields
                        };
                        indexingService.CreateIndexedPatient(indexParameters);

                        // n advances only after CreateIndexedPatient returns, so a failed
                        // patient's number goes to the next one.
                        n++;
                    }
                    catch (Exception exc)
                    {
                        // The exception is logged and swallowed, and the remaining patients are
                        // still processed.
                        Log.LogException(ApplicationEnum.AldavoIntegration, "ImportPostProcessor89.DoPostProcessing",
                            "Error post processing, see exception", exc, System.Diagnostics.TraceEventType.Error);
                    }
                }
            }
        }
    }
}
