using System.Collections.Generic;
using Trace.Common.CustomFields;
using LandaRen.Core;

namespace Trace.Common.Indexing.Models
{
    /// <summary>
    /// Input for CreateIndexedPatient. At least one of LinkPatientInfo and NewPatientInfo must be
    /// set, or the service throws.
    /// </summary>
    public class PatientCreateIndexParams
    {       
        /// <summary>
        /// The application creating the indexed patient.
        /// </summary>
        public ApplicationEnum? ApplicationId { set; get; }
        /// <summary>
        /// Optional list of field values
        /// </summary>
        public List<CustomFieldEntry> CustomFieldData { set; get; }

        public TransactionActivityEventProcessorTypes EventProcessorType { set; get; }

        /// <summary>
        /// The information needed to link an existing patient to this new patient. Either LinkPatientInfo OR NewPatientInfo is required.
        /// </summary>
        public IndexLinkedPatient LinkPatientInfo { get; set; }

        /// <summary>
        /// The information needed to create a new indexed patient. Either LinkPatientInfo OR NewPatientInfo is required.
        /// </summary>
        public PatientStandardFields NewPatientInfo { get; set; }
        /// <summary>
        /// The unique number that represents this patient for the specified TrackingNumber
        /// </summary>
        public int PatientNumber { set; get; }
        /// <summary>
        /// The id of the user[s] for audit tracking
        /// </summary>
        public int TraceUserId { set; get; }
        /// <summary>
        /// The transcription team the patient belongs to
        /// </summary>
        public int TrackingNumber { set; get; }
        /// <summary>
        /// The user that created the new patient. Required for history tracking AuditType = User
        /// </summary>
        public string UserId { set; get; }

        /// <summary>
        /// Forced to true when the team flag for indexing and validation rules is enabled.
        /// </summary>
        public bool RunRulesAndValidation { get; set; }
    }
}
