using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using Trace.Clients.Tracker.Patients.DataAccess;
using Trace.Clients.Tracker.Patients.Models;
using Trace.Common.Indexing;
using Trace.Common.Indexing.Models;
using Trace.Common.Media;
using Trace.Common.Patients.Models;
using WebAlvetor.ABCpdf12;

using LandaRen.Core;
using LandaRen.Core.Configuration.Interfaces;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;
using Trace.Common.Queues;
using Trace.Common.Queues.Messages;
using Newtonsoft.Json;
using System.Diagnostics;
using Trace.Common.Transactions;
using Trace.Common.CustomFields;
using Trace.Common.Patients;


namespace Trace.Clients.Tracker.Patients
{
    /// <summary>
    /// Thin service over the patient data access layer. Each call builds its own PatientsDataAccess
    /// against the server's AldavoDb, so no connection or state is held between calls.
    /// </summary>
    public class TrackerPatients
    {
        readonly Server currentServer;
        ITrackerConfiguration Config { get; }

        /// <summary>
        /// TrackerPatients Constructor
        /// </summary>
        /// <param name="curServer"></param>
        /// <param name="config"></param>
        public TrackerPatients(Server curServer, ITrackerConfiguration config)
        {
            currentServer = curServer;
            Config = config;
        }

        /// <summary>
        /// This method takes the visitId or hl7visitId and determines
        /// if there is a patient photo for the associated tranasaction.
        /// </summary>
        /// <param name="visitId">the visit id</param>
        /// <param name="hl7VisitId">The hl7 visit id</param>
        /// <returns>True if a photo is available, false if not.</returns>
        public bool IsPhotoAvailable(int? visitId, int? hl7VisitId)
        {
            DataAccess.PatientsDataAccess data = new DataAccess.PatientsDataAccess(currentServer.AldavoDb);
            return data.IsPhotoAvailable(visitId, hl7VisitId);
        }

        /// <summary>
        /// Get's the patient's photo associated with the visitId or hl7VisitId.
        /// </summary>
        /// <param name="visitId">the visit id</param>
        /// <param name="hl7VisitId">The hl7 visit id</param>
        /// <param name="mimeType">The mime type of the patient photo.</param>
        /// <returns>A byte array being the patient image.</returns>
        public byte[] GetPatientPhoto(int? visitId, int? hl7VisitId, out string mimeType)
        {
            DataAccess.PatientsDataAccess data = new DataAccess.PatientsDataAccess(currentServer.AldavoDb);
            return data.GetPatientPhoto(visitId, hl7VisitId, out mimeType);
        }

        /// <summary>
        /// Gets the datetime of when the photo was taken.
        /// </summary>
        /// <param name="visitId">the visit id</param>
        /// <param name="hl7VisitId">The hl7 visit id</param>
        /// <returns>The date the patient photo was taken. </returns>
        public DateTime GetPatientPhotoDate(int? visitId, int? hl7VisitId)
        {
            DataAccess.PatientsDataAccess data = new DataAccess.PatientsDataAccess(currentServer.AldavoDb);
            return data.GetPatientPhotoDate(visitId, hl7VisitId);
        }

        /// <summary>
        /// combines patient information to the tracking transaction
        /// </summary>
        /// <param name="trackingNumberToCombine">collection of patient pseudo tracking numbers</param>
        /// <param name="trackingNumber">The tracking number</param>
        /// <param name="userId">The user id</param>
        /// <param name="applicationId">application that indexing the patient</param>
        /// <param name="traceUserId">user id of trace user</param>
        public void CombinePatientInformationToTransaction(Collection<int> trackingNumberToCombine, int trackingNumber, string userId, ApplicationEnum? applicationId, int traceUserId)
        {

            // Both overloads share this flow. Only the way each source entry is read differs.
            Transaction transaction = new Trace.Common.Transactions.Transaction(currentServer);
            Patient patient = new Patient(currentServer);
            IndexingService indexingService= new IndexingService(currentServer.AldavoDb);
            string tranType = transaction.GetTransactionTranType(trackingNumber);
            // patNbr goes up only when a patient is actually indexed. Skipped entries (already
            // indexed, or with no visit id) leave no gap. For example, sources A, B, C where B is
            // already indexed give A patient 1 and C patient 2.
            int patNbr = 1;

            foreach (int tracknbr in trackingNumberToCombine)
            {
                var corePatientData = patient.GetPatientCoreData(tracknbr, null);
                foreach (var pat in corePatientData)
                {
                    int? visitID = pat.VisitID;
                    int? hl7VisitID = pat.HL7_VisitID;
                    // This check runs before the visit id check, so it is also called when both
                    // ids are null.
                    if (IsVisitIndexedToTransaction(visitID, hl7VisitID, trackingNumber) == false)
                    {
                        // This guard is what keeps hl7VisitID.Value below from throwing when
                        // visitID is null.
                        if (visitID.HasValue || hl7VisitID.HasValue)
                        {
                            Common.CustomFields.CustomFields customFields = new Trace.Common.CustomFields.CustomFields(currentServer, userId, true, null);
                            // A -1 patient number is passed when the core data row has no patient
                            // number.
                            customFields.LoadCustomFieldData(pat.TrackNo, pat.PatientNo ?? -1);

                            indexingService.CreateIndexedPatient(new PatientCreateIndexParams
                            {
                                TrackingNumber = trackingNumber,
                                PatientNumber = patNbr,
                                LinkPatientInfo = new IndexLinkedPatient
                                {
                                    VisitId = visitID ?? hl7VisitID.Value, 
                                    IsHl7 = !visitID.HasValue
                                },
                                UserId = userId,
                                CustomFieldData = customFields.FieldList,
                                TraceUserId = traceUserId,
                                ApplicationId = applicationId,
                                EventProcessorType = TransactionActivityEventProcessorTypes.Background

                            });

                            // The event uses the same patNbr just assigned, so it must run before
                            // the increment.
                            PatientEventHelper.ProcessPatientIndexEvents(tranType, trackingNumber, patNbr, currentServer.AldavoDb,
                                (int)LandaRen.Core.Security.EventCategory.IndexingTypeChange);

                            patNbr += 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// combines patient information to the tracking transaction
        /// </summary>
        /// <param name="trackPatientsToCombine">collection of patient pseudo tracking numbers</param>
        /// <param name="trackingNumber">The tracking number</param>
        /// <param name="userId">The user id</param>
        /// <param name="applicationId">application that indexing the patient</param>
        /// <param name="traceUserId">user id of trace user</param>
        public void CombinePatientInformationToTransaction(Collection<string> trackPatientsToCombine, int trackingNumber, string userId, ApplicationEnum? applicationId, int traceUserId)
        {
            Transaction transaction = new Trace.Common.Transactions.Transaction(currentServer);
            Patient patient = new Patient(currentServer);
            IndexingService indexingService = new IndexingService(currentServer.AldavoDb);
            string tranType = transaction.GetTransactionTranType(trackingNumber);
            int patNbr = 1;

            foreach (string tracknbr in trackPatientsToCombine)
            {
                // Each entry is "trackingNumber;patientNumber", for example "1052;-1". int.Parse
                // throws on a non-numeric part. A missing ';' makes splitWorking[1] throw.
                string[] splitWorking = tracknbr.Split(';');
                int useTrackNbr = int.Parse(splitWorking[0]);
                int? usePatNbr = int.Parse(splitWorking[1]);
                // -1 is the marker for an entry with no patient number. It becomes null before the
                // core data lookup.
                if (usePatNbr == -1)
                {
                    usePatNbr = null;
                }
                var corePatientData = patient.GetPatientCoreData(useTrackNbr, usePatNbr);
                foreach (var pat in corePatientData)
                {
                    int? visitID = pat.VisitID;
                    int? hl7VisitID = pat.HL7_VisitID;

                    //for the patient to be deemed worthy of indexing, it must have a 
                    //visit id of either sorts, and not indexed already.
                    if (IsVisitIndexedToTransaction(visitID, hl7VisitID, trackingNumber) == false)
                    {
                        if (visitID.HasValue || hl7VisitID.HasValue)
                        {
                            Common.CustomFields.CustomFields customFields = new Trace.Common.CustomFields.CustomFields(currentServer, userId, true, null);
                            customFields.LoadCustomFieldData(pat.TrackNo, pat.PatientNo ?? -1);

                            indexingService.CreateIndexedPatient(new PatientCreateIndexParams
                            {
                                TrackingNumber = trackingNumber,
                                PatientNumber = patNbr,
                                LinkPatientInfo = new IndexLinkedPatient
                                {
                                    VisitId = visitID ?? hl7VisitID.Value,
                                    IsHl7 = !visitID.HasValue
                                },
                                UserId = userId,
                                CustomFieldData = customFields.FieldList,
                                TraceUserId = traceUserId,
                                ApplicationId = applicationId,
                                EventProcessorType = TransactionActivityEventProcessorTypes.Background

                            });

                            PatientEventHelper.ProcessPatientIndexEvents(tranType, trackingNumber, patNbr, currentServer.AldavoDb,
                                (int)LandaRen.Core.Security.EventCategory.IndexingTypeChange);

                            patNbr += 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Either id may be null. Both are passed through unchanged.
        /// </summary>
        private bool IsVisitIndexedToTransaction(int? visitId, int? hl7VisitId, int trackingNumber)
        {
            Trace.Clients.Tracker.Patients.DataAccess.PatientsDataAccess data = new DataAccess.PatientsDataAccess(currentServer.AldavoDb);
            return data.IsVisitIndexedToTransaction(visitId, hl7VisitId, trackingNumber);
        }

        public async Task<List<PatientListMatchItem>> GetPatientOnlyListingAsync(PatientSearchItem searchItem)
        {
            DataAccess.PatientsDataAccess data = new DataAccess.PatientsDataAccess(currentServer.AldavoDb);
            return await data.GetPatientOnlyListingAsync(searchItem, currentServer.IsHl7Supported);
        }

        public DataTable GetPatientTrackingData(string userId, string[] secGroupList, int? visitId, int? hl7VisitId, int? trackingNumber = null)
        {
            Trace.Clients.Tracker.Patients.DataAccess.PatientsDataAccess data = new DataAccess.PatientsDataAccess(currentServer.AldavoDb);
            return data.GetPatientTrackingData(userId, secGroupList, visitId, hl7VisitId, trackingNumber);
        }

        public List<PatientSearchMatchItem> SearchForReconcileEligiblePatients(PatientQuery query, string userId, bool isReconcilingManualPatient)
        {
            Trace.Clients.Tracker.Patients.DataAccess.PatientsDataAccess data = new DataAccess.PatientsDataAccess(currentServer.AldavoDb);

            // The manual-unassigned setting comes from configuration, not from the caller.
            return data.SearchForReconcileEligiblePatients(query, userId, isReconcilingManualPatient, Config.IsPatientManualUnassignedEnabled);
        }

        public void SetPatientPageRange(int trackingNumber, int patientNumber, string pageAssociations)
        {
            Trace.Clients.Tracker.Patients.DataAccess.PatientsDataAccess data = new DataAccess.PatientsDataAccess(currentServer.AldavoDb);

            data.SetPatientPageRange(trackingNumber, patientNumber, pageAssociations);
        }

        /// <summary>
        /// Returns the stored page range text. Null or empty is treated by the caller as no range,
        /// meaning the whole file.
        /// </summary>
        private string GetPatientPageRange(int trackingNumber, int patientNumber)
        {
            Trace.Clients.Tracker.Patients.DataAccess.PatientsDataAccess data = new DataAccess.PatientsDataAccess(currentServer.AldavoDb);
            return data.PatientPageRangeFound(trackingNumber, patientNumber);
        }

        /// <summary>
        /// get account number
        /// </summary>
        /// <param name="hl7VisitId">The hl7 visit id</param>
        /// <returns>The HL7 ACCOUNT_NUMBER for the visit</returns>
        public string GetAccountNumber(int hl7VisitId)
        {
            DataAccess.PatientsDataAccess data = new DataAccess.PatientsDataAccess(currentServer.AldavoDb);

            return data.GetAccountNumber(hl7VisitId);
        }


        /// <summary>
        /// Get patient merged Pdf
        /// </summary>
        /// <param name="patientTrackingList">The patient tracking list</param>
        /// <returns>get back merged pdf with just all the page ranges to be printed</returns>
        public WebAlvetor.ABCpdf12.Doc GetPatientMergedPdf(Collection<string> patientTrackingList)
        {
            //load list of patients to be printed to hold on to the page range elements and their
            // valid tracking nbr and vertual patinet nbr values for this procedure to function
            List<PatientPrintElement> patientItems = new List<PatientPrintElement>(patientTrackingList.Count);
            foreach (string patTrack in patientTrackingList)
            {
                string[] splitWorking = patTrack.Split(';');
                int? patNbrValue = Change.ToInt(splitWorking[1]);
                if(patNbrValue == -1)
                {
                    patNbrValue = null;
                }
                PatientPrintElement item = new PatientPrintElement
                {
                    TrackingNumber = Change.ToInt(splitWorking[0]),
                    PatientNumber = patNbrValue,
                };
                // Entries without a patient number look up the page range stored for patient 1.
                string pageRange = GetPatientPageRange(item.TrackingNumber, item.PatientNumber ?? 1);
                // A null PageRange marks "print the whole file" and is relied on by the
                // de-duplication below.
                item.PageRange = !string.IsNullOrEmpty(pageRange) ? new Collection<int>(NumUtil.ParsePageRange(pageRange)) : null;
                patientItems.Add(item);
            }

            List<PatientPrintElement> pdfsToRetrieve = new List<PatientPrintElement>();

            //Make sure not to get duplicate files or invalid patient info
            foreach (var item in patientItems)
            {
                int trackingNumber = item.TrackingNumber;
                // An item is skipped once a whole-file entry for its tracking number is queued,
                // because that file already holds all of its pages. Entries that both carry page
                // ranges are not de-duplicated against each other.
                if(!pdfsToRetrieve.Where(element => element.TrackingNumber == trackingNumber && element.PageRange == null).Any())
                {
                    //if virtual patients are not in use just pull in the patient at this point
                    if (!item.PatientNumber.HasValue)
                    {
                        pdfsToRetrieve.Add(item);
                        continue;
                    }

                    //if we have a virtual patient, and there is only one. Pull it in.
                    if (patientItems.Where(element => element.TrackingNumber == trackingNumber).Count() == 1)
                    {
                        pdfsToRetrieve.Add(item);
                        continue;
                    }
                    //if we have a virtual patient, and there are multiple for one tracking number,
                    //and there is a file that has all pdf's being requested, pull that in instead 
                    //as there is no need to pull in multiple pdf's from a given tracking number.
                    if (patientItems.Where(element => element.TrackingNumber == trackingNumber && element.PageRange == null).ToList().Count() > 0)
                    {
                        PatientPrintElement newItem = new PatientPrintElement
                        {
                            TrackingNumber = trackingNumber,
                            PatientNumber = null,
                            PageRange = null
                        };
                        pdfsToRetrieve.Add(newItem);
                        continue;
                    }

                    // Several virtual patients with ranges each add their own pages, so one file
                    // may be read more than once.
                    pdfsToRetrieve.Add(item);
                }
            }

            //Now we have the proper files that need to be pulled in, pull them together into a single pdf document.
            Doc printDoc = new Doc();
            MediaManager mediaManager = new MediaManager(currentServer, null);
            foreach (PatientPrintElement item in pdfsToRetrieve)
            {
                // The pdf is fetched by tracking number only. Virtual patients share that file and
                // differ only by page range. A missing file adds no pages and raises no error.
                MediaItem mediaItem = mediaManager.GetTransactionFileWithExtension(item.TrackingNumber, "pdf", null, false);
                if(mediaItem != null)
                {
                    Doc workingDoc = new Doc();
                    workingDoc.Read(mediaItem.Data);
                    if(item.PageRange == null)
                    {
                        // ABCpdf page numbers are 1-based.
                        for(int i = 1; i <= workingDoc.PageCount; i++)
                        {
                            // PageNumber must be set first, so that MediaBox below reads this
                            // page's size.
                            workingDoc.PageNumber = i;
                            Doc imageDoc = new WebAlvetor.ABCpdf12.Doc();
                            // Each page is drawn into a fresh document sized to the source page.
                            // Mixed page sizes are kept in the output.
                            imageDoc.MediaBox.String = workingDoc.MediaBox.String;
                            imageDoc.Rect.String = imageDoc.MediaBox.String;
                            imageDoc.AddImageDoc(workingDoc, i, null);
                            printDoc.Append(imageDoc);
                            imageDoc.Clear();
                        }
                    }
                    else
                    {
                        foreach(int pageNumber in item.PageRange)
                        {
                            // Range values are used as page numbers without a check against
                            // workingDoc.PageCount.
                            workingDoc.PageNumber = pageNumber;
                            Doc imageDoc = new WebAlvetor.ABCpdf12.Doc();
                            imageDoc.MediaBox.String = workingDoc.MediaBox.String;
                            imageDoc.Rect.String = imageDoc.MediaBox.String;
                            imageDoc.AddImageDoc(workingDoc, pageNumber, null);
                            printDoc.Append(imageDoc);
                            imageDoc.Clear();
                        }
                    }
                }
            }

            // Flatten acts on the current page, so every page is selected in turn.
            for (int i = 1; i <= printDoc.PageCount; i++)
            {
                printDoc.PageNumber = i;
                printDoc.Flatten();
            }

            //Set some values for the printDoc
            int theID = printDoc.AddObject("<< >>");
            printDoc.SetInfo(-1, "/Info:Ref", theID.ToString());
            printDoc.SetInfo(theID, "/Title:Text", "Batch Documents");
            printDoc.SetInfo(theID, "/Author:Text", "Fentelix Medical");
            printDoc.SetInfo(theID, "/Subject:Text", "Trace Combined Records");
            printDoc.SetInfo(theID, "/Creator:Text", "Fentelix Medical");
            printDoc.SetInfo(theID, "/Producer:Text", "Tracker.NET");
            // A PDF date string holding only year, month and day of the current local date.
            printDoc.SetInfo(theID, "/CreationDate:Text",
                string.Format("D:{0}", DateTime.Today.ToString("yyyyMMdd")));

            return printDoc;
        }

        public List<PatientPageRangeItem> GetPatientSplitFaxData(int trackingNumber)
        {
            DataAccess.PatientsDataAccess data = new DataAccess.PatientsDataAccess(currentServer.AldavoDb);

            return data.GetPatientSplitFaxData(trackingNumber);
        }

        /// <summary>
        /// Gets the patient visit's site status for use with reconcile patient.
        /// </summary>
        /// <param name="visitID">The visit ID of the patient</param>
        /// <param name="hL7_VisitID">The hl7 visit id of the patient.</param>
        /// <returns>A PatientSiteStatusClass instance</returns>
        public PatientSiteStatusClass GetVisitExtendedDataForReconcile(int? visitID, int? hL7_VisitID)
        {
            DataAccess.PatientsDataAccess data = new DataAccess.PatientsDataAccess(currentServer.AldavoDb);

            return data.GetVisitExtendedDataForReconcile(visitID, hL7_VisitID);
        }

        /// <summary>
        /// Sends out a patient text notification for recently completed transactions.
        /// </summary>
        /// <param name="trackingNumber">Tracking number of the transaction the text is linked to</param>
        /// <param name="patientNumber">Patient number associated with the text notification</param>
        /// <param name="visitId">Unique visit id associated with this text notification</param>
        /// <param name="useHl7MobileNumberOnly">Bool whether to use the HL7 mobile number only</param>
        /// <param name="customFieldMobileNumber">The custom field mobile number</param>
        public void SendPatientTextNotification(int trackingNumber, int patientNumber, int visitId, bool useHl7MobileNumberOnly, string customFieldMobileNumber)
        {
            // A missing custom number falls back to the HL7 number with a warning. A
            // whitespace-only custom number passes this check, gets no fallback, and is stopped
            // below.
            if(!useHl7MobileNumberOnly && string.IsNullOrEmpty(customFieldMobileNumber))
            {
                Log.LogDetail(ApplicationEnum.Tracker, MethodBase.GetCurrentMethod().Name, "No mobile number provided for text notification. Defaulting to HL7 mobile number", null,
                  TraceEventType.Warning);
                useHl7MobileNumberOnly = true;
            }

            // The custom number is used only when the HL7 lookup is not requested.
            string mobileNumber = customFieldMobileNumber;
            if (useHl7MobileNumberOnly)
            {
                DataAccess.PatientTextRemindersDataAccess data = new DataAccess.PatientTextRemindersDataAccess(currentServer.AldavoDb);
                mobileNumber = data.GetMobileNumber(visitId);
            }

            // Whitespace-only counts as missing here. The method logs an error and returns without
            // queuing anything.
            if (string.IsNullOrWhiteSpace(mobileNumber))
            {
                Log.LogDetail(ApplicationEnum.Tracker, MethodBase.GetCurrentMethod().Name, "Cannot send text. No mobile number found for visit ID: " + visitId.ToString(), null,
                   TraceEventType.Error);

                return;
            }


            // Queuing failures are logged and swallowed, so the caller gets no signal that no text
            // was queued.
            try
            {
                SendToPatientOrderNotificationText message = new SendToPatientOrderNotificationText
                {
                    PhoneNumber = mobileNumber,
                    Message = Config.SendToPatientOrderNotificationText,
                    TrackingNumber = trackingNumber,
                    PatientNumber = patientNumber,
                    VisitId = visitId
                };

                // The queue name matches the message type name. The message is sent as its JSON
                // serialization.
                MessageQueue.GetMessageQueue("SendToPatientOrderNotificationText", currentServer.AldavoDb).
                    SendMessage(JsonConvert.SerializeObject(message), 0, 0);
            }
            catch(Exception ex)
            {
                Log.LogException(ApplicationEnum.Tracker, MethodBase.GetCurrentMethod().Name, "Error queueing up text notification for tracking number: " + trackingNumber + ", patient number: " + patientNumber + ", visit ID: " + visitId, trackingNumber, ex,
                   TraceEventType.Error);

            }
        }
    }
}
