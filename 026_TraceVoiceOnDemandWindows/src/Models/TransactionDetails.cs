/*
 * Gathers what belongs to one recorded transaction: the recording item, standard and custom
 * fields, comments, visit id, indexing type and assignments.
 */
using System.Collections;
using LandaRen.TraceVoice.Lib;
using LandaRen.TraceVoice.Lib.ServiceObjects;

namespace Trace.VoiceOnDemand.Windows.Models
{
    public class TransactionDetails
    {
        public RecordingItem Transaction { get; set; }
        public StandardFields StandardFields { get; set; }
        public CustomFields CustomFields { get; set; }
        public string Comments { get; set; }
        public int VisitId { get; set; }
        public PatientIndexingType IndexingType { get; set; }
        /// <summary>
        /// An untyped ArrayList, so each element must be cast when it is read.
        /// </summary>
        public ArrayList Assignments { get; set; }
    }
}
