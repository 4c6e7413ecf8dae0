/*
 * Checks and fills in the request objects for patient indexing operations (create, copy,
 * reconcile, remove, custom field saves, transaction updates and event activity) and then hands
 * each one to IndexingRepository. Most methods follow the same order: reject a null request, set
 * RunRulesAndValidation to true when the team flag is on, resolve a missing TraceUserId through
 * the repository, then call the repository method of the same name. The request object is changed
 * in place, so callers see the filled-in values afterwards. Only reconcile does further work after
 * the repository call, by raising patient index events through the shared Server.
 */
using System;
using Trace.Common.Indexing.DataAccess;
using Trace.Common.Indexing.Models;
using Trace.Common.Patients;
using Trace.Common.Patients.Models;
using Trace.Common.Setup;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;

namespace Trace.Common.Indexing
{
    /// <summary>
    /// The service for creating, linking indexed patients along with CRUD operatios of PatientCustomFields and PatientVariables
    /// </summary>
    public class IndexingService
    {
        private readonly IndexingRepository _indexingRepository;
        /// <summary>
        /// _server is static and shared by all instances, and is created once. _team is held per
        /// instance, so each instance reads flags through its own connection string.
        /// </summary>
        private static Server _server;
        /// <summary>
        /// Built from the same connection string as the repository, so flag lookups and data writes
        /// go to the same database.
        /// </summary>
        private readonly Team _team;

        public IndexingService(string aldavoConnectionString)
        {
            _indexingRepository = new IndexingRepository(aldavoConnectionString);
            // Only the first instance constructed creates the Server, and every later instance
            // reuses it.
            if (_server == null)
            {
                _server = new Server();
            }
            _team = new Team(aldavoConnectionString);
        }

        public void CopyIndexing(PatientCopyIndexingParams info)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            // A TraceUserId below 1 is treated as unset. Here it is looked up from AuditUserId,
            // while the other methods look it up from UserId.
            if (info.TraceUserId < 1)
            {
                info.TraceUserId = _indexingRepository.GetTraceUserId(info.AuditUserId);
            }
            _indexingRepository.CopyIndexing(info);
        }

        public void CreateIndexedPatient(PatientCreateIndexParams info)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            // At least one of the two must be present. If both are set, both are passed to the
            // repository unchanged.
            if (info.NewPatientInfo == null && info.LinkPatientInfo == null)
            {
                throw new ArgumentNullException("NewPatientInfo and LinkPatientInfo cannot both be null");
            }

            // The flag can only turn RunRulesAndValidation on. If the caller already set it to
            // true, it stays true even when the flag is off.
            if (IsTeamEnabledForRules(info.TrackingNumber))
            {
                info.RunRulesAndValidation = true;
            }

            if (info.TraceUserId < 1)
            {
                info.TraceUserId = _indexingRepository.GetTraceUserId(info.UserId);
            }

            _indexingRepository.CreateIndexedPatient(info);
        }

        public int GetNextAvailablePatientNumber(int trackingNumber)
        {
            return _indexingRepository.GetNextAvailablePatientNumber(trackingNumber);
        }

        public int GetPatientCount(int trackingNumber)
        {
            return _indexingRepository.GetPatientCount(trackingNumber);
        }

        public void ReconcilePatient(PatientReconcileParams info)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }
            // Checked before any repository call, so a missing string fails without touching the
            // database.
            if (String.IsNullOrEmpty(info.AppPerformanceConnectionString))
            {
                throw new ArgumentNullException(nameof(info.AppPerformanceConnectionString));
            }

            if (info.TraceUserId < 1)
            {
                info.TraceUserId = _indexingRepository.GetTraceUserId(info.UserId);
            }
            _indexingRepository.ReconcilePatient(info);
            // The override flag is read only after the reconcile has run. Event processing happens
            // only when the flag is on, and it runs outside the repository call.
            if (_indexingRepository.IsPatientReconcileEventOverrideEnabled(info.TrackingNumber))
            {
                PatientEventHelper.ProcessPatientIndexEventsForPatientWithTrackingNumber(info.TrackingNumber, info.PatientNumber, _server, 2);
            }
        }

        public void RemovePatientIndexing(PatientDeleteParams info)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }
            if (info.TraceUserId < 1)
            {
                info.TraceUserId = _indexingRepository.GetTraceUserId(info.UserId);
            }
            _indexingRepository.RemovePatientIndexing(info);
        }

        /// <summary>
        /// Save custom field values for an indexed patient
        /// </summary>
        /// <param name="info"></param>
        public void SaveCustomFieldInfo(PatientCustomDataExtendedSaveParams info)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }
            if (IsTeamEnabledForRules(info.TrackingNumber))
            {
                info.RunRulesAndValidation = true;
            }
            if (info.TraceUserId < 1)
            {
                info.TraceUserId = _indexingRepository.GetTraceUserId(info.UserId);
            }
            _indexingRepository.SaveCustomFieldInfo(info);
        }

        /// <summary>
        /// Saves a transaction event without a modify.
        /// </summary>
        /// <param name="activity"></param>
        public void SaveEventActivity(TransactionEventActivityParams activity)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            // A null UserId passes this check. Only a set value below 1 is rejected. For example,
            // TraceUser with UserId 0 throws, while TraceUser with UserId null goes on to be
            // saved.
            if(activity.EventProcessorTypeId == TransactionActivityEventProcessorTypes.TraceUser && (activity.UserId != null && activity.UserId < 1))
            {
                throw new ArgumentException("UserId is improperly set. It must specify a user Id for this event processing type");
            }

            // Every other processor type has its UserId cleared, so a user id is never stored for
            // those types.
            if (activity.EventProcessorTypeId != TransactionActivityEventProcessorTypes.TraceUser)
            {
                activity.UserId = null;
            }

            _indexingRepository.SaveEventActivity(activity, null);
        }

        /// <summary>
        /// Update the PatientVisit and Patient transaction information using tracking number and transaction id. To manually update a patient record
        /// </summary>                     
        /// <param name="info">Information to be updated</param>
        public void UpdateManualPatientInfo(PatientManualUpdateParams info)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            // Unlike the other update paths, this one applies no rules flag and resolves no
            // TraceUserId.
            _indexingRepository.UpdateManualPatientInfo(info);
        }

        /// <summary>
        /// Update the PatientVisit and Patient transaction information using tracking number and transaction id.
        /// </summary>                     
        /// <param name="info">Information to be updated</param>
        public void UpdatePatientTransactionData(PatientUpdateTransactionParams info)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            if (IsTeamEnabledForRules(info.TrackingNumber))
            {
                info.RunRulesAndValidation = true;
            }

            if (info.TraceUserId < 1)
            {
                info.TraceUserId = _indexingRepository.GetTraceUserId(info.UserId);
            }
            _indexingRepository.UpdatePatientTransactionData(info);
        }

        private bool IsTeamEnabledForRules(int trackingNumber)
        {
            // The flag is read per tracking number on every call. It falls back to false when
            // ToBool cannot produce a value.
            return _team.GetFlagValueForTeam(trackingNumber, "VCT-UserIndexingAndValidationRulesEnabled").ToBool(false);
        }
    }
}
