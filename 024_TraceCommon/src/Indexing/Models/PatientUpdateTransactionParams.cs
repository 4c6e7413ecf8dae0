using System.Collections.Generic;
using Trace.Common.CustomFields;

namespace Trace.Common.Indexing.Models
{
    public class PatientUpdateTransactionParams
    {
        /// <summary>
        /// Optional list of field values. If they are included, they will overwrite the existing values.
        /// </summary>
        public List<CustomFieldEntry> CustomFieldEntries { set; get; }

        /// <summary>
        /// Selects how the update is attributed in history. TraceUser requires TraceUserId.
        /// </summary>
        public TransactionActivityEventProcessorTypes EventProcessorType { set; get; }

        /// <summary>
        /// Specifies if the transaction was from HL7 to further specify the history tracking of the change
        /// </summary>
        public bool IsHl7 { set; get; }

        /// <summary>
        /// The fields that will be updated for the transaction
        /// </summary>            
        public PatientStandardFields PatientInfo { get; set; }

        /// <summary>
        /// The unique number that represents this patient for the specified TrackingNumber
        /// </summary>
        public int PatientNumber { set; get; }

        /// <summary>
        /// Id of the user[s] for data audit tracking. Required if EventProcessorType = Trace User
        /// </summary>
        public int TraceUserId { set; get; }

        /// <summary>
        /// The transcription team the patient belongs to
        /// </summary>
        public int TrackingNumber { set; get; }

        /// <summary>
        /// The user updating the patient. Required for history tracking AuditType = User
        /// </summary>
        public string UserId { set; get; }

        /// <summary>
        /// The unique ID for this transaction
        /// </summary>
        public int VisitId { set; get; }

        /// <summary>
        /// Forced to true when the team has indexing rules enabled. A caller's true value is kept
        /// either way.
        /// </summary>
        public bool RunRulesAndValidation { get; set; }
    }
}
