/*
 * Provides patient reads, searches, patient creation and an EMR create request. Most methods open
 * a fresh PatientDataAccess on the server's AldavoDb connection string and pass their arguments
 * straight through. A few methods add logic of their own. GetExtendedPatientInformation fills one
 * item from three lookups. SearchPatients can switch a user's team around the search and turns any
 * failure into an empty list. PatientFirstLastDOBHasChanged compares the stored name and birth
 * date with given values. CreatePatientInEmr reads a gender custom field and posts a JSON request
 * to a named message queue. Nothing is cached, so each call reads current database state.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Dapper;
using Newtonsoft.Json;
using LandaRen.Core;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;
using Trace.Common.Patients.DataAccess;
using Trace.Common.Patients.Models;
using Trace.Common.Queues;
using Trace.Common.Queues.Messages;

namespace Trace.Common.Patients
{
    /// <summary>
    /// Thin service over PatientDataAccess: each call builds a new data-access object on the
    /// server's AldavoDb connection, so no state is held between calls beyond the server
    /// reference.
    /// </summary>
    public class Patient
    {
        /// <summary>
        /// Only AldavoDb is read from this server, and it is read again on every call, so whatever
        /// value the server holds at call time is the one used.
        /// </summary>
        private readonly Server currentServer;
        /// <summary>
        /// The reference is stored without a check, so a null server fails only when a method first
        /// reads AldavoDb.
        /// </summary>
        public Patient(Server curServer)
        {
            currentServer = curServer;
        }

        /// <summary>
        /// The data-access task is awaited here, so database errors surface as exceptions from the
        /// returned task.
        /// </summary>
        public async Task<PatientFullVisitData> GetFullPatientVisitDetail(int visitId)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return await da.GetFullPatientVisitDetail(visitId);
        }

        public async Task<List<PatientFullMasterData>> GetFullPatientMasterDetail(string primaryPatId)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return await da.GetFullPatientMasterDetail(primaryPatId);
        }


        public IEnumerable<IndexedPatientItem> GetPatientVisitIds(int trackingNumber)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return da.GetPatientVisitIds(trackingNumber);
        }

        public int GetPatientVisitId(int trackingNumber, int patientNumber)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return da.GetPatientVisitId(trackingNumber, patientNumber);
        }

        /// <summary>
        /// Returns the int produced by the data-access create call; all nine values, including the
        /// nullable dates, pass through unchanged.
        /// </summary>
        public int CreatePatientForInternalTranscriptionProcess(string firstName, string lastName, DateTime? dateBirth,
            string mrnNumber, DateTime? admitDate, string insuranceId, string payerInfo, string accountNumber, string userId)
        {
            var da  = new PatientDataAccess(currentServer.AldavoDb);
            return da.CreatePatientForInternalTranscriptionProcess(firstName, lastName, dateBirth, 
                mrnNumber, admitDate, insuranceId, payerInfo, accountNumber, userId);
        }

        public string GetPatientPageAssignment(int trackingNumber, int patientNumber)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return da.GetPatientPageAssignment(trackingNumber, patientNumber);
        }

        /// <summary>
        /// This overload looks up by HL7 visit id; the next one looks up by primary patient id plus
        /// account number instead.
        /// </summary>
        public List<PatientInsuranceSummmary> GetAdditionalInsuranceSummaries(int hl7VisitId)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return da.GetAdditionalInsuranceSummaries(hl7VisitId);
        }

        public List<PatientInsuranceSummmary> GetAdditionalInsuranceSummaries(string primaryPatientId, string accountNumber)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return da.GetAdditionalInsuranceSummaries(primaryPatientId, accountNumber);
        }

        /// <summary>
        /// Builds one item from three queries on the same data-access object: the base record
        /// first, then the insurance and diagnosis lists attached as its properties. It relies on
        /// the first lookup returning an object, because the next two lines assign into it.
        /// </summary>
        public PatientExtendedDataItem GetExtendedPatientInformation(int hl7VisitId)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            var retVal = da.GetExtendedPatientInformation(hl7VisitId);
            retVal.Insurance = da.GetExtendedPatientInsuranceInformation(hl7VisitId);
            retVal.Diagnosis = da.GetExtendedPatientDiagnosisInformation(hl7VisitId);
            return retVal;
        }

        public Hl7ExtendedPatientData GetHl7ExtendedData(int hL7VisitId)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return da.GetHl7ExtendedData(hL7VisitId);
        }

        /// <summary>
        /// Either id may be null here; the overload below takes a tracking number with an optional
        /// patient index and returns a list instead of one item.
        /// </summary>
        public PatientDataItemSimple GetPatientCoreData(int? visitId, int? hl7VisitId)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return da.GetPatientCoreData(visitId, hl7VisitId);
        }

        public List<PatientDataItemDetail> GetPatientCoreData(int trackingNumber, int? patientIndex)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return da.GetPatientCoreData(trackingNumber, patientIndex);
        }

        /// <summary>
        /// Async form of the GetPatientCoreData overload that takes visitId and hl7VisitId, awaited
        /// so errors surface from the returned task.
        /// </summary>
        public async Task<PatientDataItemSimple> GetPatientCoreDataAsync(int? visitId, int? hl7VisitId)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return await da.GetPatientCoreDataAsync(visitId, hl7VisitId);
        }

        public List<PatientSystemIndexedItem> GetPatientDemographicsByHL7Visit(int hl7VisitId)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return da.GetPatientDemographicsByHl7Visit(hl7VisitId);
        }

        /// <summary>
        /// Queries only when visitId is null and hl7VisitId is set. For example, (5, 9) returns
        /// null without a query, while (null, 9) queries with 9.
        /// </summary>
        public DateTime? GetPatientDischargeDate(int? visitId, int? hl7VisitId)
        {
            if (visitId != null) {return null;}
            if (hl7VisitId == null) { return null; }

            var da = new PatientDataAccess(currentServer.AldavoDb);
            // The cast cannot fail here because the line above already returned when hl7VisitId
            // was null.
            return da.GetPatientDischargeDate((int)hl7VisitId);
        }

        public List<PatientSummaryItem> GetPatientSummaryData(int trackingNumber)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return da.GetPatientSummaryData(trackingNumber);
        }

        public PatientSummaryItem GetPatientSummaryData(int trackingNumber, int patientNumber)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return da.GetPatientSummaryData(trackingNumber, patientNumber);
        }

        public bool IsPatientIndexedToHl7(int trackingNumber, int patientNumber)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return da.IsPatientIndexedToHl7(trackingNumber, patientNumber);
        }

        public async Task<List<PatientSummaryItem>> GetPatientSummaryDataAsync(int trackingNumber)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return await da.GetPatientSummaryDataAsync(trackingNumber);
        }

        /// <summary>
        /// Also used by PatientFirstLastDOBHasChanged below to read the stored name and birth date.
        /// </summary>
        public PatientDataItemSimple GetTransactionPatientCoreData(int? visitId, int? hl7VisitId)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return da.GetTransactionPatientCoreData(visitId, hl7VisitId);
        }

        /// <summary>
        /// Returns true when the stored record differs from the given values, when no record is
        /// found, or when the lookup throws, so any doubt reads as a change. Strings compare
        /// exactly and case-sensitively, so a stored "Ann" against a given "ann" returns true. The
        /// date compares including its time part, and two nulls count as equal.
        /// </summary>
        public bool PatientFirstLastDOBHasChanged(int visitId, string firstName, string lastName, DateTime? dob)
        {
            try
            {
                // Looks up by visit id alone, passing null for the HL7 visit id.
                var patInfo = GetTransactionPatientCoreData(visitId, null);
                if (patInfo == null) { return true; }
                return patInfo.PatientFirstName != firstName || patInfo.PatientLastName != lastName || patInfo.PatientDob != dob;

            }
            catch (Exception)
            {
                return true;
            }
        }

        public PatientSearchMatchItem QuickSearchPatientsToIndex(string mrn, string accountNo)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return da.QuickSearchPatientsToIndex(mrn, accountNo);
        }

        /// <summary>
        /// Passes the query, userId and siteId to the data layer; siteId defaults to null.
        /// </summary>
        public List<PatientSearchMatchItem> SearchHl7Patients(PatientQuery query, bool changeTransactionForUser, string userId, string siteId = null)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return da.SearchHl7Patients(query, userId, siteId);
        }

        /// <summary>
        /// Runs the search, optionally calling ChangeTeamForUser before it and RestoreTeamForUser
        /// after it. Any exception is logged with the query serialized as JSON and an empty list is
        /// returned, so an empty result can mean either no match or a failure. The -1 defaults for
        /// traceUserId and trackingNumber are passed on only when changeTransactionForUser is true.
        /// </summary>
        public List<PatientSearchMatchItem> SearchPatients(PatientQuery query, bool changeTransactionForUser = false, int traceUserId = -1, int trackingNumber = -1)
        {
            try
            {
                var da = new PatientDataAccess(currentServer.AldavoDb);
                if (changeTransactionForUser)
                {
                    // This call sits outside the inner try. If it throws, RestoreTeamForUser does
                    // not run, and the outer catch returns an empty list.
                    da.ChangeTeamForUser(traceUserId, trackingNumber);
                }

                List<PatientSearchMatchItem> retVal;
                try
                {
                    retVal = da.SearchPatients(query);
                }
                finally
                {
                    if (changeTransactionForUser)
                    {
                        // Runs whether or not the search throws, so the user is returned to the
                        // original team.
                        da.RestoreTeamForUser(traceUserId);
                    }
                }

                return retVal;
            }
            catch (Exception ex)
            {
                Log.LogException(ApplicationEnum.Common, "Patient.SearchPatients", message: $@"Error searching patients, returning empty list instead of error. Query: {JsonConvert.SerializeObject(query)}", ex);
                return new List<PatientSearchMatchItem>();
            }
            
        }

        /// <summary>
        /// A patientNumber of -1 returns false without a database call.
        /// </summary>
        public bool TryGetPatientVisit(int trackingNumber, int patientNumber, out int? visitId, out int? hl7VisitId)
        {
            // Both outs start null and are copied from the data layer only when it reports
            // success, so on false they stay null whatever the data layer wrote.
            visitId = null;
            hl7VisitId = null;

            if (patientNumber == -1)
            {
                return false;
            }

            var da = new PatientDataAccess(currentServer.AldavoDb);
            var success = da.TryGetPatientVisit(trackingNumber, patientNumber, out int? v, out int? hv);
            if (success)
            {
                visitId = v;
                hl7VisitId = hv;
            }
            return success;
        }

        /// <summary>
        /// The order searches below differ only in their key: order id, MRN, MRN with account,
        /// account, or name with birth date. Each also passes teamId through.
        /// </summary>
        public List<PatientOrderMatchItem> SearchOrdersById(string orderID, string teamId)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return da.SearchOrdersById(orderID, teamId);
        }

        public List<PatientOrderMatchItem> SearchOrdersByMrn(string mrn, string teamId)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return da.SearchOrdersByMrn(mrn, teamId);
        }

        public List<PatientOrderMatchItem> SearchOrdersByMrnAcct(string mrn, string accountNumber, string teamId)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return da.SearchOrdersByMrnAcct(mrn, accountNumber, teamId);
        }

        public List<PatientOrderMatchItem> SearchOrdersByAcct(string accountNumber, string teamId)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return da.SearchOrdersByAcct(accountNumber, teamId);
        }

        public List<PatientOrderMatchItem> SearchOrdersByName(string firstName, string lastName, DateTime dob, string teamId)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return da.SearchOrdersByName(firstName, lastName, dob, teamId);
        }


        /// <summary>
        /// Two overloads search for signature matches for a user, one by MRN and one by first and
        /// last name. Both return the item type from the Vendors.Docubee.Models namespace.
        /// </summary>
        public List<Vendors.Docubee.Models.TracePatientPhysicianMatchItem> SearchPatientsForSignature(string userId, string mrn)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return da.SearchPatientsForSignature(userId, mrn);
        }
        public List<Vendors.Docubee.Models.TracePatientPhysicianMatchItem> SearchPatientsForSignature(string userId, string firstName, string lastName)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return da.SearchPatientsForSignature(userId, firstName, lastName);
        }

        /// <summary>
        /// The same lookup is used by CreatePatientInEmr to read the gender field.
        /// </summary>
        public string GetCustomFieldValue(int trackingNumber, int patientNumber, int fieldId)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return da.GetCustomFieldValue(trackingNumber, patientNumber, fieldId);
        }

        public int GetOrderRequest(int trackingNumber, int patientNumber)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            return da.GetOrderRequest(trackingNumber, patientNumber);
        }

        /// <summary>
        /// Reads the patient's custom field with id customFieldId_GenderId, puts it with the given
        /// identity values into a request, and posts that request as JSON to the
        /// QueuePatientCreateToEmr queue. The field read happens before the queue lookup, so a
        /// missing queue still costs one query. Then InvalidOperationException is thrown and
        /// nothing is sent.
        /// </summary>
        public void CreatePatientInEmr(int trackingNumber, int patientNumber, int? hl7VisitId, int? visitId, string firstName, string lastName, DateTime? dateOfBirth, string medicalRecordNumber, string accountNumber, int customFieldId_GenderId)
        {
            var da = new PatientDataAccess(currentServer.AldavoDb);
            // The custom field's string value goes into Gender as it is, with no mapping.
            var genderId = da.GetCustomFieldValue(trackingNumber, patientNumber, customFieldId_GenderId);

            var msg = new QueuePatientCreateToEmrRequest
            {
                TrackingNumber = trackingNumber,
                PatientNumber = patientNumber,
                Hl7VisitId = hl7VisitId,
                VisitId = visitId,
                FirstName = firstName,
                LastName = lastName,
                DateOfBirth = dateOfBirth,
                AccountNumber = accountNumber,
                MedicalRecordNumber = medicalRecordNumber,
                Gender =  genderId
            };

            // The queue is looked up by name on the same connection string on every call; a null
            // result means no queue by that name is registered.
            var queue = MessageQueue.GetMessageQueue("QueuePatientCreateToEmr", currentServer.AldavoDb);
            if (queue == null)
            {
                throw new InvalidOperationException("A queue by the name 'QueuePatientCreateToEmr' has not been created. Add to the message queuing system.");
            }
            else
            {
                var request = JsonConvert.SerializeObject(msg);
                queue.SendMessage(request);
            }
        }
    }
}
