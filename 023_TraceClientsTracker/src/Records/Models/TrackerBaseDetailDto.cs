using System;
using LandaRen.Core;
using LandaRen.Core.Utilities;

namespace Trace.Clients.Tracker.Records.Models
{
    /// <summary>
    /// Super lightweight Data Transfer Object used specifically on the Patient screen to get just the absolute minimal amount of information so that the patient screen is less heavy
    /// </summary>
    public class TrackerBaseDetailForPatientDisplayDto
    {
        public string TranType { get; set; }

        public string SubTranType { get; set; }

        public string Status { get; set; }

        public string TeamId { get; set; }

        public string HospitalId { get; set; }

        /// <summary>
        /// Kept as the raw string; call IsIndexingRulesAndValidationEnabled to get the boolean.
        /// </summary>
        public string IndexingRulesAndValidationEnabled { get; set; }

        /// <summary>
        /// Converts the string through Change.ToBool, passing false as the fallback value.
        /// </summary>
        public bool IsIndexingRulesAndValidationEnabled()
        {
            return Change.ToBool(IndexingRulesAndValidationEnabled, false);
        }
    }

    /// <summary>
    /// This function is a Data Transfer Object (DTO) that holds light weight amount of information about a tracker transaction we need to display certain parts of the system
    /// <para>Also see TrackerBaseDetailForPatientDisplayDto which is an even more "lightweight" of this (more lightweight because we don't need all this same amount of detail in all places when we want to show a patient only like the Patients Screen for instance)</para>
    /// </summary>
    public class TrackerTransactionDetailDto
    {
        /// <summary>
        /// Flags and values for a transaction detail view. The page counts, DateSnooze and
        /// DocumentIndexingStatus may be null, while BundledWith is always a plain int.
        /// </summary>
        public bool UserHasAccessPermission { get; set; }

        public bool IsAssignedToAnotherUser { get; set; }

        public bool IsArchived { get; set; }

        public bool IsArchiveHeld { get; set; }

        public bool IsSnoozed { get; set; }

        public bool IsTranscriptRequested { get; set; }

        public bool HasExports { get; set; }

        public bool HasConfirmationProfileForTeam { get; set; }

        public bool IsDocumentSigned { get; set; }

        public string TranType { get; set; }

        public string SubTranType { get; set; }

        public string Status { get; set; }

        public string TranTeam { get; set; }

        public int BundledWith { get; set; }

        public int? GaltatecPageCount { get; set; }

        public int? FaxInPageCount { get; set; }

        public DateTime? DateSnooze { get; set; }

        public int? DocumentIndexingStatus { get; set; }
    }
}
