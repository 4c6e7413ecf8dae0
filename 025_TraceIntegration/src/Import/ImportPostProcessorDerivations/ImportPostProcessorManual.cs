/*
 * Creates new indexed patients on the transaction from each imported patient's demographics (name,
 * date of birth, account number and medical record number), then processes patient index events
 * for each one. No existing visit is looked up, so every patient in FileInfo.PatientList is
 * attempted. The data-access object and Transaction are shared across the loop. Each patient runs
 * in its own try, so a failure is logged with the tracking number and the loop continues.
 */
namespace Trace.Integration.Import.ImportPostProcessorDerivations
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    using Trace.Common.CustomFields;
    using Trace.Common.Indexing;
    using Trace.Common.Indexing.Models;
    using Trace.Common.Patients;
    using Trace.Common.Transactions;
    using Trace.Integration.Import.BaseClasses;
    using Trace.Integration.Import.DataAccess;

    using LandaRen.Core;
    using LandaRen.Core.Utilities;

    public class ImportPostProcessorManual : ImportPostProcessor
    {
        internal override void DoPostProcessing()
        {
            // An empty list returns before the data-access object or Transaction is built.
            if (this.FileInfo.PatientList.Count == 0)
            {
                return;
            }

            var patientNo = 0;

            DocumentTransactionDataAccess dataAccess = new DocumentTransactionDataAccess(CurrentServer.AldavoDb);
            var transactionObj = new Transaction(CurrentServer);

            foreach (ImportPatient importedPatient in this.FileInfo.PatientList)
            {
                try
                {
                    // The number advances only after a successful index, so a patient that failed
                    // to index has its number reused by the next patient.
                    var patientNumber = patientNo + 1;

                    // A new indexing service is built for each patient inside the try, so a
                    // failure constructing it is logged per patient.
                    var indexingService = new IndexingService(this.CurrentServer.AldavoDb);

                    var customFields = new System.Collections.Generic.List<CustomFieldEntry>();
                    foreach (ImportPatientField fld in importedPatient.FieldList)
                    {
                        customFields.Add(dataAccess.SetCustomField(fld.FieldID, fld.FieldValue));
                    }
                    
                    // NewPatientInfo is filled from the imported patient instead of
                    // LinkPatientInfo, and the processor type is still HL7, as in the HL7 post
                    // processors.
                    var indexParameters = new PatientCreateIndexParams()
                                              {
                                                  TrackingNumber = this.TrackingNumber,
                                                  PatientNumber = patientNumber,
                                                  EventProcessorType = TransactionActivityEventProcessorTypes.HL7,
                                                  UserId = this.FileInfo.AssignmentUserID,
                                                  TraceUserId = -1,
                                                  ApplicationId = ApplicationEnum.AldavoIntegration,
                                                  CustomFieldData = customFields,
                                                  NewPatientInfo = new PatientStandardFields()
                                                                       {
                                                                           FirstName = importedPatient.FirstName,
                                                                           LastName = importedPatient.LastName,
                                                                           Dob = importedPatient.DOB,
                                                                           AccountNumber = importedPatient.AccountNumber,
                                                                           Mrn = importedPatient.MedicalRecordNumber
                                                                       }
                                              };

                    indexingService.CreateIndexedPatient(indexParameters);
                    // patientNo advances before event processing, so if the events throw, this
                    // number is not reused.
                    patientNo++;

                    // Events use the same patient number as the index call just made.
                    PatientEventHelper.ProcessPatientIndexEvents(
                        transactionObj.GetTransactionTranType(this.TrackingNumber), 
                        this.TrackingNumber, 
                        patientNumber,
                        this.CurrentServer.AldavoDb, 
                        2);
                }
                catch (Exception exc)
                {
                    // Unlike the other loops, this log entry includes the tracking number.
                    Log.LogException(ApplicationEnum.AldavoIntegration, "ImportPostProcessorManual.DoPostProcessing",
                        $"Error post processing TrackNo {TrackingNumber} in loop", 
                        TrackingNumber,
                        exc, TraceEventType.Error);
                }
            }
        }
    }
}
