/*
 * A user's saved search: label, raw entry bytes, position, Guid id, description and a worklist
 * flag.
 */
using System;

namespace Trace.Clients.Tracker.Records.Models
{
    public class SavedSearchItem
    {
        public string UserID { get; set; }
        public int Position { get; set; }
        public string SearchLabel { get; set; }
        public byte[] SearchEntry { get; set; }
        public Guid TrackerSavedSearchID { get; set; }
        public bool IsWorklistSearch { get; set; }
        public string SearchDescription { get; set; }
    }
}
