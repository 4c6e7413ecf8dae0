/*
 * Serializable shape of one note row as read by CommentDataAccess.GetComments, with who entered it
 * and when. DeletedOn is nullable, so rows without a deletion date can still be mapped.
 */
using System;

namespace Trace.Clients.Tracker.Records.Models
{
    [Serializable]
    public class CommentItem
    {
        public int NoteID { get; set; }
        public int TrackNo { get; set; }
        public int PatientNo { get; set; }
        public string NoteType { get; set; }
        public string Note { get; set; }
        public DateTime EnteredOn { get; set; }
        public string EnteredUserID { get; set; }
        public string EnteredName { get; set; }
        public DateTime? DeletedOn { get; set; }
        public string DeletedUserID { get; set; }
        public string DeletedName { get; set; }
    }
}
