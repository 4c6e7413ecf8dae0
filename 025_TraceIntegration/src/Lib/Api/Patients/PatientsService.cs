/*
 * Forwards patient lookups to the Patient access object and index creation to IndexingService. It
 * keeps no state beyond these two objects and adds no validation or caching. Most methods pass
 * their arguments through unchanged. SearchForPatient fixes the three extra search arguments, and
 * GetPatientAsync fixes the lookup to use the HL7 visit id only.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Trace.Common.Indexing;
using Trace.Common.Indexing.Models;
using Trace.Common.Patients;
using Trace.Common.Patients.Models;

namespace Trace.Integration.Lib.Api.Patients
{
    public class PatientsService
    {
        /// <summary>
        /// Both dependencies are get-only, set once in the constructor.
        /// </summary>
        private Patient _patientAccess { get; }
        private IndexingService _indexingService { get; }

        public PatientsService(Patient patientAccess, IndexingService indexingService)
        {
            _patientAccess = patientAccess;
            _indexingService = indexingService;
        }

        public int GetPatientVisitId(int trackingNumber, int patientNumber)
        {
            return _patientAccess.GetPatientVisitId(trackingNumber, patientNumber);
        }

        public string GetPatientPageAssignment(int trackingNumber, int patientNumber)
        {
            return _patientAccess.GetPatientPageAssignment(trackingNumber, patientNumber);
        }

        public IEnumerable<IndexedPatientItem> GetPatientVisitIds(int trackingNumber)
        {
            return _patientAccess.GetPatientVisitIds(trackingNumber);
        }

        public List<PatientSearchMatchItem> SearchForPatient(PatientQuery patientSearch)
        {
            // Every search passes the same fixed values, false, -1 and -1, for the remaining
            // parameters, so callers cannot change them through this method.
            return _patientAccess.SearchPatients(patientSearch, false, -1, -1);
        }

        public async Task<PatientDataItemSimple> GetPatientAsync(int hl7VisitId)
        {
            // Looks up by HL7 visit id only. The internal visit id is explicitly null, so the
            // result depends solely on hl7VisitId.
            return await _patientAccess.GetPatientCoreDataAsync(visitId: null, hl7VisitId: hl7VisitId);
        }

        public async Task<PatientFullVisitData> GetFullPatientVisitDetail(int visitId)
        {
            return await _patientAccess.GetFullPatientVisitDetail(visitId);
        }

        public async Task<List<PatientFullMasterData>> GetFullPatientMasterDetail(string primaryPatId)
        {
            return await _patientAccess.GetFullPatientMasterDetail(primaryPatId);
        }

        /// <summary>
        /// The only write in this service. Any failure comes straight from IndexingService.
        /// </summary>
        public void IndexToVisit(PatientCreateIndexParams indexing)
        {
            _indexingService.CreateIndexedPatient(indexing);
        }
    }
}
