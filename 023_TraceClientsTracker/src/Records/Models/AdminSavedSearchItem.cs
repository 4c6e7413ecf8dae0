/*
 * Holds one saved search as seen by an administrator: the stored search bytes and label together
 * with the owning user, team and hospital names, a type, and a short display position.
 */
using System;

namespace Trace.Clients.Tracker.Records.Models
{
    public class AdminSavedSearchItem
    {
        public string UserID { get; set; }
        public string UserName { get; set; }
        public string UserTeam { get; set; }
        public string HospitalName { get; set; }
        public string SearchLabel { get; set; }
        public byte[] SearchEntry { get; set; }
        public Guid ID { get; set; }
        public string Type { get; set; }
        public string TeamID { get; set; }
        public Int16 Position { get; set; }
    }
}
