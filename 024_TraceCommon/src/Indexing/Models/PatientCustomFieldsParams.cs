/*
 * Request shapes for saving custom field values. The base class identifies the team, patient, user
 * and entries. The extended class adds TraceUserId, visit, HL7 flag and processor type.
 * IndexingService.SaveCustomFieldInfo takes the extended class and may set RunRulesAndValidation
 * and TraceUserId on it in place.
 */
using Trace.Common.CustomFields;
using System.Collections.Generic;

namespace Trace.Common.Indexing.Models
{
    public class PatientCustomDataSaveParams
    {
        public int TrackingNumber { set; get; }
        public int PatientNumber { set; get; }
        public string UserId { set; get; }
        public List<CustomFieldEntry> CustomFieldEntries { set; get; }
        public bool RunRulesAndValidation { get; set; }
    }
    public class PatientCustomDataExtendedSaveParams : PatientCustomDataSaveParams
    {
        public int TraceUserId { set; get; }
        public int VisitId { set; get; }
        public bool IsHl7 { set; get; }
        public TransactionActivityEventProcessorTypes EventProcessorType { set; get; }
    }
}
