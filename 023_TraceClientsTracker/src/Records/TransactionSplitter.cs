using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LandaRen.Core;
using LandaRen.Core.Utilities;
using Trace.Common.Transactions;
using Trace.Common.Records;
using Trace.Common.Patients;
using Trace.Clients.Tracker.Patients.Models;
using Trace.Clients.Tracker.Records.Models;
using Trace.Clients.Tracker.Records.DataAccess;
using Trace.Clients.Tracker.Auditing;
using LandaRen.Core.Servers;
using LandaRen.Core.Configuration.Interfaces;
using System.Diagnostics;
using Trace.Clients.Tracker.Reports;

namespace Trace.Clients.Tracker.Records
{
    /// <summary>
    /// Creates child transactions from a parent tracking number in one of three ways: one child per
    /// page range, one child per patient print element, or one child per requested document. Each
    /// child gets a new tracking number, a split lookup row, a source marker, audit history and its
    /// own page file.
    /// </summary>
    public class TransactionSplitter
    {
        private ITrackerConfiguration Config { get; }

        private Server CurrentServer { get; }

        private TrackerTransaction _transaction { get; }

        /// <summary>
        /// Both arguments are required. The TrackerTransaction built here uses the same server and
        /// configuration, and every split call on this instance reuses it.
        /// </summary>
        public TransactionSplitter(Server curServer, ITrackerConfiguration config)
        {
            CurrentServer = curServer ?? throw new ArgumentNullException(nameof(curServer));
            Config = config ?? throw new ArgumentNullException(nameof(config));
            _transaction = new TrackerTransaction(CurrentServer, Config);
        }

        /// <summary>
        /// this code takes a list of Trace.Clients.Tracker.Records.TransactionSplitPageRange
        /// and a tracking number passed in
        /// the page range contains a list of the pages that need to be split out of the transaction passed in
        /// </summary>
        /// <returns>the new tracking numbers after the split</returns>
        public List<int> SplitTransaction(string userId, int trackingNumber, List<TransactionSplitPageRange> pageRanges, ApplicationEnum tranType)
        {
            // Holds one new tracking number per page range, in the same order as pageRanges. That
            // is the order returned to the caller.
            var newTrackingNumbers = new List<int>(pageRanges.Count);

            var da = new TransactionsDataAccess(CurrentServer.AldavoDb);
            for (var i = 0; i < pageRanges.Count; i++)
            {
                // A fresh tracking number is issued for every range, so N ranges always yield N
                // children, even when two ranges list the same pages.
                var newTrackingNumber = Transaction.GetTrackingNumber(userId, CurrentServer.AldavoDb);
                newTrackingNumbers.Add(newTrackingNumber);

                // Copies the base transaction without patients, so this overload never links a
                // patient to the child.
                da.CopyBaseTransactionInformationNoPatients(trackingNumber, newTrackingNumber);//populates Records_Transcribed
                da.InsertSplitLookup(trackingNumber, newTrackingNumber);//populates SplitList

                // Marks the child as a plain Split with the parent as its origin. The per-patient
                // overload uses SplitPerPatient instead.
                Transaction.SetTransactionSource(CurrentServer.AldavoDb, TransactionSourceEnum.Split, newTrackingNumber, trackingNumber);

                var tracker = new TrackerAudit(CurrentServer);

                // Two history entries are written, one from the parent's side and one from the
                // child's side, and both carry the same page list.
                tracker.SplitTransactionToChild(userId, trackingNumber, newTrackingNumber, pageRanges[i].Pages);
                tracker.SplitTransactionFromParent(userId, trackingNumber, newTrackingNumber, pageRanges[i].Pages);



                //now call the WELTAVIK (and their usual way of getting document pages) to BuildNewTransactionFile
                //which will put the document pages onto the filesystem for the new document
                _transaction.BuildNewTransactionFile(trackingNumber, newTrackingNumber, pageRanges[i].Pages);
                //this code (above) will tell the WELTAVIK to extract off the pages it needs for the new tracking number and the new .pdf
                //and to not touch the old tracking number anymore
            }

            return newTrackingNumbers;
        }

        /// <summary>
        /// this function takes the passed in tracking number and collection of PatientPrintElement
        /// and for each of the PatientPrintElement in the passed in collection
        /// it splits the tracking number and creates a new tracking number associated with one of the
        /// patients from the list and when finishes with the call returns a list of new tracking number ids 
        /// the following data will apply to the new tracking number: 
        /// pair of associated patients
        /// all of the pages associated with that patient print element that got remapped
        /// the update_clin_data, phone, tran_type, sub_tran_type, tran_status, team fields
        /// from the tracking number that they are being split from
        /// and the letter/order type(P for a split to a patient which has originating_trackno populated with parent tracking number)
        /// </summary>
        /// <returns>the new tracking numbers created</returns>
        public Collection<int> SplitTransaction(string userId, int trackingNumber, Collection<PatientPrintElement> patientList, ApplicationEnum transactionType, bool isHidingOriginal = true)
        {
            // Holds one new tracking number per print element, in the same order as patientList.
            var newTrackingNumbers = new List<int>(patientList.Count);
            // One Patient instance is reused for the visit lookup of every element.
            var patient = new Patient(CurrentServer);

            TransactionsDataAccess da = new TransactionsDataAccess(CurrentServer.AldavoDb);
            for (var i = 0; i < patientList.Count; i++)
            {
                //get the list of tracking numbers that we have to link it to
                int newTrackingNumber = Transaction.GetTrackingNumber(userId, CurrentServer.AldavoDb);
                newTrackingNumbers.Add(newTrackingNumber);

                // Unlike the page-range split, this copy carries the element's patient onto the
                // child.
                da.CopyTransactionToNewTransactionPatient1(trackingNumber, newTrackingNumber, patientList[i]);

                //insert into the split lookup table
                da.InsertSplitLookup(trackingNumber, newTrackingNumber);

                Transaction.SetTransactionSource(CurrentServer.AldavoDb, TransactionSourceEnum.SplitPerPatient, newTrackingNumber, trackingNumber);
                var tracker = new TrackerAudit(CurrentServer);
                //now place a history item on the top tracking number for the transaction split to patient event so that its easily referenced in the Tracker GUI
                //and add the two patients to the new transaction that are involved in this event
                //this code calls the tracker web service
                int? visitNumber;
                int? DRId;
                // A null PatientNumber is sent as -1 to this lookup and to both history calls. The
                // visit number and DRId come back through out parameters and may be null.
                patient.TryGetPatientVisit(trackingNumber, patientList[i].PatientNumber ?? -1, out visitNumber, out DRId);
                // The parent and child history entries both carry the element's PageRange.
                tracker.TransactionSplitToChildWithPatient(userId, trackingNumber, newTrackingNumber, patientList[i].PatientNumber ?? -1, visitNumber, DRId, patientList[i].PageRange);
                tracker.TransactionCreatedFromSplitWithPatient(userId, trackingNumber, newTrackingNumber, patientList[i].PatientNumber ?? -1, visitNumber, DRId, patientList[i].PageRange);

                //now call the WELTAVIK (and their usual way of getting document pages) to BuildNewTransactionFile
                //which will put the document pages onto the filesystem for the new document
                BuildNewTransactionFile(trackingNumber, newTrackingNumber, patientList[i]);
            }

            // The original is hidden only after every child exists. isHidingOriginal defaults to
            // true, so a caller must pass false to keep the original.
            if (isHidingOriginal)
            {
                _transaction.Delete(trackingNumber, transactionType, userId);
            }
            // This runs after the optional hide. Any exception in this block is caught, and the
            // new tracking numbers are still returned.
            if (transactionType == ApplicationEnum.EditConnection)
            {
                try
                {
                    //set index date from the source table in PACS into the new pacs app access data record so that its accurate because some reports use this date
                    //and also delete from the pacs app access table the now archived tracking number so that we don't see it anymore
                    var processingTimes = new ProcessingTimes(CurrentServer, Config);
                    // SetIndexDateFromSource takes a Collection, so the list is wrapped.
                    processingTimes.SetIndexDateFromSource(new Collection<int>(newTrackingNumbers), trackingNumber);
                    processingTimes.DeleteTrackingNumber(trackingNumber);
                }
                catch
                {
                    
                }
            }

            // Returns a Collection copy of the new tracking numbers, in creation order.
            return new Collection<int>(newTrackingNumbers);


        }

        /// <summary>
        /// this code takes the passed in PatientPrintElement elements and
        /// for each of them creates a WELTAVIK-C4 image file based on what WELTAVIK-C4 gives us for the 
        /// patient print element pages, copies that file and puts it in the place where the new document for this trackign number will live
        /// </summary>
        /// <param name="trackingNumber">The Transaction Tracking number</param>
        /// <param name="patientPrintElement">Patient Print Element</param>
        private void BuildNewTransactionFile(int sourceTrackingNumber, int trackingNumber, PatientPrintElement patientPrintElement)
        {
            // Only the element's PageRange is used to build the child's page file.
            _transaction.BuildNewTransactionFile(sourceTrackingNumber, trackingNumber, patientPrintElement.PageRange);
        }

        /// <summary>
        /// Splits a given tracking number to multiple documents, along with associated patients and tasks.
        /// </summary>
        /// <param name="request">The request holding the original tracking number and the documents to split into, with associated patient information.</param>
        /// <param name="userId">The user ID initiating the split operation.</param>
        /// <returns>
        /// <c>true</c> if the split operation is successful; otherwise, <c>false</c>.
        /// </returns>
        public bool SplitToDocuments(SplitDocumentPatientRequest request, string userId)
        {
            // A failed validation is logged and reported as false rather than thrown. The caller
            // therefore sees the same false for a bad request and for a failed split.
            try
            {
                if (request == null)
                {
                    throw new ArgumentNullException(nameof(request));
                }

                if (string.IsNullOrWhiteSpace(userId))
                {
                    throw new ArgumentException("User ID cannot be null or empty.", nameof(userId));
                }

                if (request.TrackingNumber <= 0)
                {
                    throw new ArgumentException("Invalid tracking number.", nameof(request.TrackingNumber));
                }

                if (request.Documents == null || request.Documents.Count == 0)
                {
                    throw new ArgumentException("Documents list cannot be null or empty.", nameof(request.Documents));
                }

                // Every document must be non-null and list at least one page before any tracking
                // number is issued. One bad entry rejects the whole request before anything is
                // written.
                foreach (var doc in request.Documents)
                {
                    if (doc == null)
                    {
                        throw new ArgumentException("Document in the documents list cannot be null.", nameof(request.Documents));
                    }

                    if (doc.ParsedPages == null || doc.ParsedPages.Count == 0)
                    {
                        throw new ArgumentException("ParsedPages for a document cannot be null or empty.", "document.ParsedPages");
                    }
                }
            }
            catch (Exception ex)
            {
                // request may be null at this point, hence request?.TrackingNumber.
                Log.LogException(ApplicationEnum.Tracker, "TransactionSplitter.SplitToDocuments", "Error validating request parameters. Returning false to tell user error condition. '" + ex.Message + "'", request?.TrackingNumber, ex, TraceEventType.Error);
                return false;
            }

            try
            {
                // The type is read once, before the loop, and decides whether the EditConnection
                // cleanup below runs.
                var transactionType = Transaction.GetAldavoTransactionType(request.TrackingNumber, CurrentServer.AldavoDb);

                var transactionDataAccess = new TransactionsDataAccess(CurrentServer.AldavoDb);
                var trackerAudit = new TrackerAudit(CurrentServer);
                var newTrackingNumbersForProcessingTimeCleanup = new List<int>(request.Documents.Count); //we need this so we can clean up the processing totals on the old tracking number afterwards

                // Here the page file is built before the database rows. The other two splits build
                // it last.
                foreach (var doc in request.Documents)
                {
                    // Assign new tracking number for each document
                    var newTrackingNumber = Transaction.GetTrackingNumber(userId, CurrentServer.AldavoDb);
                    newTrackingNumbersForProcessingTimeCleanup.Add(newTrackingNumber);

                    // Call BuildNewTransactionFile function to extract specified pages
                    _transaction.BuildNewTransactionFile(request.TrackingNumber, newTrackingNumber, doc.ParsedPages);

                    // Replicate tracking number with specified pages
                    transactionDataAccess.CopyBaseTransactionInformationNoPatients(request.TrackingNumber, newTrackingNumber);

                    // A document with a null or empty patient list becomes a plain Split child.
                    // Any listed patient makes it SplitPerPatient.
                    bool hasAssociatedPatients = (doc.AssociatedPatients != null && doc.AssociatedPatients.Count > 0);

                    transactionDataAccess.InsertSplitLookup(request.TrackingNumber, newTrackingNumber); // populates SplitList

                    Transaction.SetTransactionSource(CurrentServer.AldavoDb, hasAssociatedPatients ? TransactionSourceEnum.SplitPerPatient : TransactionSourceEnum.Split, newTrackingNumber, request.TrackingNumber);
                    //record history and create relationship in application transaction split table
                    trackerAudit.SplitTransactionToChild(userId, request.TrackingNumber, newTrackingNumber, doc.ParsedPages);
                    trackerAudit.SplitTransactionFromParent(userId, request.TrackingNumber, newTrackingNumber, doc.ParsedPages);

                    // Check for associated patients explicitly and handle association separately
                    if (hasAssociatedPatients)
                    {
                        // Associate patients and tasks with the new tracking number
                        foreach (var patient in doc.AssociatedPatients)
                        {
                            var patientNo = patient.PatientNo;
                            // Each listed patient's indexing is copied from the parent and
                            // audited. A patient listed twice is processed twice.
                            transactionDataAccess.CopyPatientIndexingToNewTransactionPatient(request.TrackingNumber, patientNo, newTrackingNumber);
                            trackerAudit.ParentTransactionPatientCopiedToDestination(userId, request.TrackingNumber, patientNo, newTrackingNumber);
                        }
                    }
                }

                // As in the per-patient split, any exception in this cleanup is caught and the
                // method still returns true.
                if (transactionType == ApplicationEnum.EditConnection)
                {
                    try
                    {
                        //set index date from the source table in PACS into the new pacs app access data record so that its accurate because some reports use this date
                        //and also delete from the pacs app access table the now archived tracking number so that we don't see it anymore
                        var processingTimes = new ProcessingTimes(CurrentServer, Config);
                        processingTimes.SetIndexDateFromSource(new Collection<int>(newTrackingNumbersForProcessingTimeCleanup), request.TrackingNumber);
                        processingTimes.DeleteTrackingNumber(request.TrackingNumber);
                    }
                    catch
                    {

                    }
                }

                // An exception for any document stops the loop. The catch below only logs and
                // returns false, so later documents are not processed.
                return true; // Split operation successful
            }
            catch (Exception ex)
            {
                // Handle or log the exception, then return 
                Log.LogException(ApplicationEnum.Tracker, "TransactionSplitter.SplitToDocuments", "Error splitting transaction to documents. Returning false to tell user error condition. '" + ex.Message + "'", request.TrackingNumber, ex, TraceEventType.Error);
                return false;
            }
        }
    }
}
