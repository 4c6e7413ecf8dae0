/*
 * Entry in the tracker user lists built by User; CombinedName is stored, not computed.
 */
using System.Diagnostics.CodeAnalysis;

namespace Trace.Clients.Tracker.Users.Models {
    [ExcludeFromCodeCoverage]
    public class TrackerUserItem {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string UserID { get; set; }
        public string CombinedName { get; set; }
    }
}
