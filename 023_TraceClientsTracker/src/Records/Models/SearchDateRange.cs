/*
 * Internal pair of begin and end dates bounding a search.
 */
using System;

namespace Trace.Clients.Tracker.Records.Models
{
    internal class SearchDateRange
    {
        public DateTime BeginDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
