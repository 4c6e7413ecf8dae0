using System;
using Trace.Clients.Tracker.Users;

namespace Trace.Clients.Tracker.Records.Models
{
    /// <summary>
    /// A record search: the owner, the date range or relative time frame, and the filters. Saved
    /// searches and worklists store it deflated and binary serialized (Favorites.EncodeQuery).
    /// </summary>
    [Serializable]
    public class SearchQuery
    {
        private FilterOption _filters = new FilterOption();

        public string UserID { get; set; }

        /// <summary>
        /// With NotRelative the search runs from SearchBeginDate to SearchEndDate; any other time
        /// frame counts back from the current time.
        /// </summary>
        public SearchRelativeTimeFrameEnum TimeFrame { get; set; }

        public DateTime SearchBeginDate { get; set; }

        public DateTime SearchEndDate { get; set; }

        public FilterOption Filters
        {
            get { return _filters; }
            set { _filters = value ?? new FilterOption(); }
        }

        /// <summary>
        /// Makes the query belong to the given user, as when a worklist is copied to that user.
        /// </summary>
        public void UpdateWithCurrentUser(User currentUser)
        {
            UserID = currentUser.UserID;
        }
    }
}
