/*
 * Declares operations on a transaction keyed by its tracking number. These include hiding and
 * unhiding it, setting its indexing status, reading and writing its files by extension, and
 * storing raw indexing results and metrics. Others look up its team and site, index patients to
 * manual or HL7 records, and assign it to a group or a workflow queue.
 */
using System;
using System.Collections.Generic;
using Trace.Common.Auditing;
using Trace.Common.CustomFields;
using Trace.Common.Documents;
using Trace.Common.EventActions;
using Trace.Common.Indexing;
using Trace.Common.Media;
using Trace.Common.Patients.Models;
using Trace.Common.Queues.Messages;
using Trace.Common.Transactions.Archiving;
using Trace.Common.Transactions.Faxes;
using Trace.Common.Transactions.Queues.Models.Transaction;
using Trace.Common.Transactions.Transcriptions;
using Trace.Common.Users;
using LandaRen.Core;

namespace Trace.Common.Transactions
{
    public interface ITransactionManager
    {

        // Management

        void HideTransaction(int trackingNumber);




        void SetAutomatedDocumentIndexingStatus(int trackingNumber, DocumentIndexingStatus documentIndexingStatus);
        void UnhideTransaction(int trackingNumber);


        // Files
        byte[] GetTransactionFileBytes(int trackingNumber, string extension);
        /// <summary>
        /// Takes the bytes before the tracking number and extension, unlike the read method, which
        /// starts with the tracking number.
        /// </summary>
        void WriteTransactionFile(byte[] bytes, int trackingNumber, string extension);
        void WriteDocIndexRawResultsToDatabase(string json, int trackingNumber);
        /// <summary>
        /// All eight counts are plain ints in a fixed order, so two swapped arguments, such as the
        /// no-match and multiple-match counts, would still compile.
        /// </summary>
        void WriteTransactionAutoIndexingMetrics(int trackingNumber,
            int pageCountTotal, int pageCountIndexed, int patientCountIndexed,
            int patientsEligibleForHl7,
            int patientsIndexedToHl7, int hl7NoMatches, int hl7MultipleMatches,
            int documentTypeOnlyMatches);
        void RecordFormHistory(int trackingNumber, int patientNumber, string formId);

        string GetTeamForTransaction(int trackingNumber);

        bool IsHl7AutoIndexingAllowedForTransaction(int trackingNumber);

        string GetSiteIdForTransaction(int trackingNumber);

        int GetNextPatientNumber(int trackingNumber);

        List<PatientSearchMatchItem> SearchHl7Patients(PatientQuery query);

        void IndexToManualPatient(CreatePatientDataItem patientData);
        
        /// <summary>
        /// Both visit ids are nullable, while the tracking number and patient number are required.
        /// </summary>
        void IndexToHl7Patient(int? visitId, int? hl7VisitId, int trackingNumber, int patientNumber, List<CustomFieldEntry> customFieldData, LandaRen.Core.ApplicationEnum application);

        /// <summary>
        /// Patient number, page number, HL7 flag and birth date are nullable and the rest are
        /// strings, so a row can be written with only part of the data.
        /// </summary>
        void InsertOrUpdateInitialDocumentIndexingValues(int trackingNumber,
            int? patientNumber,
            int? pageNumber,
            bool discardedData,
            bool? isHl7,
            string first,
            string last,
            DateTime? dob,
            string docType,
            string formId,
            string priority,
            string status);

        List<CustomFieldEntry> GetCustomFields();

        /// <summary>
        /// The page range is passed as a single string, so its format is set by the implementation.
        /// </summary>
        void SetPatientPageRange(int trackingNumber, int patientNumber, string pageRange);



        void ClearFromList(int trackingNumber);
        void AssignToGroup(int trackingNumber, string groupId);

        void AssignToWorkflowQueue(TransactionQueueAssignmentItem item);


        string GetCustomFieldMatchedValue(int customFieldId, string teamId, string valueToMatch);
    }
}
