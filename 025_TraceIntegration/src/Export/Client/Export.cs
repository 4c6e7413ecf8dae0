/*
 * Decides which transfer profile applies to one exporting user, answers export questions against
 * that profile's settings, and queues, audits and reports exports. The constructor finds the
 * user's home team, looking it up when none is passed, and maps that team to a profile id that
 * every later call reads. If no profile is found, the id stays Guid.Empty. Submit writes a
 * transfer queue entry and then an audit record. The eligibility methods read the profile's first
 * settings row and test its bit flags of allowed transaction and patient types. Each call creates
 * its own data access objects over the current server.
 */
using Trace.Common;
using Trace.Common.Patients.Models;
using Trace.Integration.Export.Admin.Profiles;
using Trace.Integration.Export.Admin.Profiles.DataAccess;
using Trace.Integration.Export.Models;
using Trace.Integration.Export.Transactions.DataAccess;
using Trace.Integration.Export.Transfer;
using Trace.Integration.Export.Transfer.DataAccess;
using Trace.Integration.Export.Utilities;
using LandaRen.Core;
using LandaRen.Core.Configuration.Interfaces;
using LandaRen.Core.Servers;
using System;
using System.Collections.Generic;
using System.Linq;
using Settings = Trace.Integration.Export.Admin.Profiles.Settings;

// ReSharper disable once CheckNamespace
namespace Trace.Integration.Export.Client
{
    public class Export
    {
        /// <summary>
        /// Id of the exporting user; it is stored as the submitter of queue entries and as the user
        /// in audit records.
        /// </summary>
        private readonly string userId;

        /// <summary>
        /// When exportUserHomeTeam is null or empty, the home team stored for exportUserId is used,
        /// so callers that already know the team skip that database read. The profile is resolved
        /// here, so TransferProfileId reflects the team at construction time only.
        /// </summary>
        public Export(Server currentServer, IExportConfiguration config, string exportUserId, string exportUserHomeTeam = null)
        {
            CurrentServer = currentServer;
            Config = config;
            userId = exportUserId;

            // Empty is the "no profile" value that the checks test for, and it stays so when no
            // profile matches the team.
            TransferProfileId = Guid.Empty;

            string teamId;

            if (string.IsNullOrEmpty(exportUserHomeTeam))
            {
                var teamData = new Common.Setup.DataAccess.TeamDataAccess(CurrentServer.AldavoDb);
                teamId = teamData.GetHomeTeamIDForUser(userId);
            }
            else
            {
                teamId = exportUserHomeTeam;
            }

            DetermineProfileId(teamId);
        }

        private IExportConfiguration Config { get; }
        /// <summary>
        /// The public setter lets a caller replace the profile chosen in the constructor; submit
        /// and all eligibility methods read the current value.
        /// </summary>
        public Guid TransferProfileId { get; set; }
        private Server CurrentServer { get; set; }

        private void DetermineProfileId(string teamId)
        {
            var profileAccess = new Profile(CurrentServer);
            var profile = profileAccess.GetProfileForTeam(teamId); // Team determines Profile
            // A team with no profile gives a null profile, which becomes Guid.Empty here rather
            // than an exception.
            TransferProfileId = profile?.TransferProfileID ?? Guid.Empty;
        }

        /// <summary>
        /// The queue row is written first, then the visit is looked up and the audit is written, so
        /// no audit entry is made if the queue insert throws.
        /// </summary>
        public void Submit(ApplicationEnum application, int trackingNumber, int? patientNumber)
        {
            var queue = new TransferQueue(CurrentServer, Config);
            queue.InsertTransferQueueEntry(userId, trackingNumber, patientNumber, TransferProfileId);

            var patient = new Common.Patients.Patient(CurrentServer);
            // A null patient number is passed as -1; the boolean result of the lookup is not
            // checked, and whatever the out values hold goes into the audit.
            patient.TryGetPatientVisit(trackingNumber, patientNumber ?? -1, out var patientID, out var hl7VisitId);

            var audit = new Auditing(CurrentServer);
            audit.AuditExport(userId, trackingNumber, application, patientNumber, patientID, hl7VisitId);
        }

        /// <summary>
        /// Answers from the transfer queue alone, keyed by tracking number and optional patient
        /// number; profile settings play no part.
        /// </summary>
        public bool IsTransactionAlreadyExported(int trackingNumber, int? patientNumber)
        {
            var queue = new TransferQueue(CurrentServer, Config);
            return queue.IsAlreadyExported(trackingNumber, patientNumber);
        }

        /// <summary>
        /// Patient-level submit is refused when there is no profile, and otherwise allowed for
        /// every processing mode except Bundle.
        /// </summary>
        public bool IsPatientSubmitAllowed()
        {
            if (TransferProfileId == Guid.Empty)
                return false;

            var access = new Settings(CurrentServer);
            var settings = access.GetProfileSettings(TransferProfileId).First(); //@ ProfileID is unique

            return settings.ProcessingMode != (int)ExportModeEnum.Bundle;
        }

        /// <summary>
        /// Builds one display row per queue record of the transaction: it copies the record fields,
        /// turns the numeric status into a label and, for patient-level records, adds patient
        /// identity fields.
        /// </summary>
        public List<HistoryTransferQueueItem> GetTransactionHistory(int trackingNumber, int? patientNumber)
        {
            var queue = new TransferQueue(CurrentServer, Config);
            var qRecords = queue.GetTransferQueueRecordsByTransaction(trackingNumber, patientNumber);

            // Capacity is preset to the record count because exactly one item is added per record.
            var retVal = new List<HistoryTransferQueueItem>(qRecords.Count);

            foreach (TransferQueueTransactionItem qRecord in qRecords)
            {
                var queueItem = new HistoryTransferQueueItem
                {
                    DateCreated = qRecord.DateCreated,
                    DateFailed = qRecord.DateFailed,
                    DateProcessed = qRecord.DateProcessed,
                    Description = qRecord.Description,
                    SubmitterFirstName = qRecord.FirstName,
                    SubmitterLastName = qRecord.LastName,
                    HomeTeam = qRecord.HomeTeam,
                    PatientNumber = qRecord.PatientNumber,
                    TrackingNumber = qRecord.TrackingNumber,
                    TransferProfileID = qRecord.TransferProfileID,
                    TransferQueueID = qRecord.TransferQueueID,
                    UserID_SubmittedBy = qRecord.UserID_SubmittedBy,
                    FailureReason = qRecord.FailureReason,
                    TransferNotes = qRecord.TransferNotes
                };

                // Status labels are New to Pending, Completed to Completed, Error to Failed,
                // Rejected to Rejected, and PendingIguana to Processing. Any other stored value
                // throws ArgumentOutOfRangeException, so a new queue status needs a case here or
                // the whole history call fails for a transaction that has such a record.
                switch ((TransferQueueStatus)qRecord.Status)
                {
                    case TransferQueueStatus.New:
                        queueItem.Status = "Pending";
                        break;
                    case TransferQueueStatus.Completed:
                        queueItem.Status = "Completed";
                        break;
                    case TransferQueueStatus.Error:
                        queueItem.Status = "Failed";
                        break;
                    case TransferQueueStatus.Rejected:
                        queueItem.Status = "Rejected";
                        break;
                    case TransferQueueStatus.PendingIguana:
                        queueItem.Status = "Processing";
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(qRecord.Status.ToString()
                                , "Unexpected parameter passed in for export queue status");
                }

                // Patient details are read only for records with a patient number, one query per
                // such record. A lookup that returns zero rows or more than one leaves the patient
                // fields unset.
                if (qRecord.PatientNumber.HasValue)
                {
                    var patient = new Common.Patients.Patient(CurrentServer);
                    var patientData = patient.GetPatientCoreData(queueItem.TrackingNumber, queueItem.PatientNumber);
                    if (patientData.Count == 1)
                    {
                        var patientItem = patientData.First();
                        queueItem.PatientLastName = patientItem.PatientLastName;
                        queueItem.PatientFirstName = patientItem.PatientFirstName;
                        queueItem.PatientAccount = patientItem.PatientAccountNumber;
                        queueItem.PatientMrn = patientItem.MedicalRecordNumber;
                        queueItem.PatientDob = patientItem.PatientDob;
                    }
                }

                retVal.Add(queueItem);
            }

            return retVal;
        }

        /// <summary>
        /// Three gates apply in order. First, the application must be one of five exportable kinds.
        /// Second, the profile must have settings whose transaction-type flags admit the
        /// application. Third, the given team must be one of the profile's teams. Any failing gate
        /// returns false.
        /// </summary>
        public bool IsTransactionEligibleForExport(ApplicationEnum application, string teamId)
        {
            if ((application != ApplicationEnum.Radiology)
                    && (application != ApplicationEnum.Inpatient)
                    && (application != ApplicationEnum.Outpatient)
                    && (application != ApplicationEnum.Cardiology)
                    && (application != ApplicationEnum.Telephony)
                )
                return false;

            var settingAccess = new Settings(CurrentServer);
            var settings = settingAccess.GetProfileSettings(TransferProfileId);

            // An empty settings list, as for a profile with nothing stored, counts as not
            // eligible.
            if (settings.Count == 0)
                return false;

            var allowedByTransactionType = false;

            var transactionTypes = settings[0].IncludeTransactionTypes;

            // IncludeTransactionTypes is a bit mask, and a flag counts only if all its bits are
            // set. The Inpatient flag admits both Inpatient and Outpatient applications: a mask
            // holding only that flag lets an Outpatient transaction through but not a Radiology
            // one.
            if ((transactionTypes & (int)AllowedTransactionType.Inpatient) == (int)AllowedTransactionType.Inpatient)
                if ((application == ApplicationEnum.Inpatient) || (application == ApplicationEnum.Outpatient))
                    allowedByTransactionType = true;

            if ((((transactionTypes & (int)AllowedTransactionType.Radiology) == (int)AllowedTransactionType.Radiology) && (application == ApplicationEnum.Radiology)))
                allowedByTransactionType = true;

            if ((((transactionTypes & (int)AllowedTransactionType.Telephony) == (int)AllowedTransactionType.Telephony) && (application == ApplicationEnum.Telephony)))
                allowedByTransactionType = true;

            if ((((transactionTypes & (int)AllowedTransactionType.Cardiology) == (int)AllowedTransactionType.Cardiology) && (application == ApplicationEnum.Cardiology)))
                allowedByTransactionType = true;

            if (!allowedByTransactionType)
                return false;

            var teamAccess = new Teams(CurrentServer);
            var transferProfileTeams = teamAccess.GetTeams(TransferProfileId);

            // Both ids are trimmed before comparing, so padded stored ids still match; the
            // comparison stays case-sensitive.
            return transferProfileTeams.Any(item => item.TeamID.Trim() == teamId.Trim());
        }

        /// <summary>
        /// Uses the same five applications and flag mapping as IsTransactionEligibleForExport, but
        /// also requires the profile's processing mode to be Manual, and it does not check team
        /// membership.
        /// </summary>
        public bool IsManualExport(ApplicationEnum application)
        {
            if ((application != ApplicationEnum.Radiology)
                    && (application != ApplicationEnum.Inpatient)
                    && (application != ApplicationEnum.Outpatient)
                    && (application != ApplicationEnum.Cardiology)
                    && (application != ApplicationEnum.Telephony))
                return false;

            var settingAccess = new Settings(CurrentServer);
            var settings = settingAccess.GetProfileSettings(TransferProfileId);

            if (settings.Count == 0)
                return false;

            if (settings[0].ProcessingMode != (int)ExportModeEnum.Manual)
                return false;

            var allowedByTransactionType = false;
            var transactionTypes = settings[0].IncludeTransactionTypes;

            if ((transactionTypes & (int)AllowedTransactionType.Inpatient) == (int)AllowedTransactionType.Inpatient)
                if ((application == ApplicationEnum.Inpatient) || (application == ApplicationEnum.Outpatient))
                    allowedByTransactionType = true;

            if ((((transactionTypes & (int)AllowedTransactionType.Radiology) == (int)AllowedTransactionType.Radiology) && (application == ApplicationEnum.Radiology)))
                allowedByTransactionType = true;

            if ((((transactionTypes & (int)AllowedTransactionType.Telephony) == (int)AllowedTransactionType.Telephony) && (application == ApplicationEnum.Telephony)))
                allowedByTransactionType = true;

            if ((((transactionTypes & (int)AllowedTransactionType.Cardiology) == (int)AllowedTransactionType.Cardiology) && (application == ApplicationEnum.Cardiology)))
                allowedByTransactionType = true;

            return allowedByTransactionType;
        }

        /// <summary>
        /// Accepts a wider set of nine applications, then hands the flag test to
        /// IsTypeEligibleForExport with the profile's first settings row.
        /// </summary>
        public bool IsTransactionEligibleForManualExport(ApplicationEnum application)
        {
            if ((application != ApplicationEnum.Radiology)
                    && (application != ApplicationEnum.Inpatient)
                    && (application != ApplicationEnum.Outpatient)
                    && (application != ApplicationEnum.Cardiology)
                    && (application != ApplicationEnum.Telephony)
                    && (application != ApplicationEnum.ClinicalGeneral)
                    && (application != ApplicationEnum.CodeStatus)
                    && (application != ApplicationEnum.Plan)
                    && (application != ApplicationEnum.Progress)
               )
                return false;

            var settingAccess = new Settings(CurrentServer);
            var settings = settingAccess.GetProfileSettings(TransferProfileId);

            if (settings.Count == 0)
                return false;

            return IsTypeEligibleForExport(settings[0], application);
        }

        /// <summary>
        /// A check against an already loaded settings item, with no database access. Each flag
        /// admits its matching application: Inpatient covers Inpatient and Outpatient, Nutrition
        /// covers ClinicalNutrition, and General covers ClinicalGeneral. Several flags may be set,
        /// and the result is true if any one matches.
        /// </summary>
        public bool IsTypeEligibleForExport(TransferProfileSettingItem transferSettings, ApplicationEnum application)
        {
            var allowedByTransactionType = false;

            var transactionTypes = transferSettings.IncludeTransactionTypes;

            if ((transactionTypes & (int)AllowedTransactionType.Inpatient) == (int)AllowedTransactionType.Inpatient)
                if ((application == ApplicationEnum.Inpatient) || (application == ApplicationEnum.Outpatient))
                    allowedByTransactionType = true;

            if ((((transactionTypes & (int)AllowedTransactionType.Radiology) == (int)AllowedTransactionType.Radiology) && (application == ApplicationEnum.Radiology)))
                allowedByTransactionType = true;

            if ((((transactionTypes & (int)AllowedTransactionType.Telephony) == (int)AllowedTransactionType.Telephony) && (application == ApplicationEnum.Telephony)))
                allowedByTransactionType = true;

            if ((((transactionTypes & (int)AllowedTransactionType.Cardiology) == (int)AllowedTransactionType.Cardiology) && (application == ApplicationEnum.Cardiology)))
                allowedByTransactionType = true;

            if ((((transactionTypes & (int)AllowedTransactionType.CodeStatus) == (int)AllowedTransactionType.CodeStatus) && (application == ApplicationEnum.CodeStatus)))
                allowedByTransactionType = true;

            if ((((transactionTypes & (int)AllowedTransactionType.Plan) == (int)AllowedTransactionType.Plan) && (application == ApplicationEnum.Plan)))
                allowedByTransactionType = true;

            if ((((transactionTypes & (int)AllowedTransactionType.Progress) == (int)AllowedTransactionType.Progress) && (application == ApplicationEnum.Progress)))
                allowedByTransactionType = true;

            if ((((transactionTypes & (int)AllowedTransactionType.Nutrition) == (int)AllowedTransactionType.Nutrition) && (application == ApplicationEnum.ClinicalNutrition)))
                allowedByTransactionType = true;

            if ((((transactionTypes & (int)AllowedTransactionType.General) == (int)AllowedTransactionType.General) && (application == ApplicationEnum.ClinicalGeneral)))
                allowedByTransactionType = true;

            return allowedByTransactionType;
        }

        /// <summary>
        /// Filters patients by the profile's patient-type flags. A patient with a VisitID counts as
        /// inpatient and one without counts as outpatient.
        /// </summary>
        public List<PatientDataItemDetail> GetEligiblePatientList(List<PatientDataItemDetail> patientData)
        {
            var settingAccess = new Settings(CurrentServer);
            var settings = settingAccess.GetProfileSettings(TransferProfileId);

            var patientTypes = settings[0].IncludePatientTypes;

            var includeInpatient = false;
            var includeOutpatient = false;

            if ((patientTypes & (int)AllowedPatientType.Inpatient) == (int)AllowedPatientType.Inpatient)
                includeInpatient = true;

            if ((patientTypes & (int)AllowedPatientType.Outpatient) == (int)AllowedPatientType.Outpatient)
                includeOutpatient = true;

            // When both types are allowed, the caller's own list instance is returned rather than
            // a copy; when neither is allowed, a new empty list is returned.
            if (includeInpatient & includeOutpatient)
                return patientData;

            if ((!includeInpatient) & (!includeOutpatient))
                return new List<PatientDataItemDetail>();

            // only outpatient included
            if (!includeInpatient)
                return patientData.Where(item => !item.VisitID.HasValue).ToList();

            // only inpatient included
            return patientData.Where(item => item.VisitID.HasValue).ToList();
        }
    }
}
