/*
 * Carries one auto-index event: the user, the patient MRN and account, the timestamp as text plus
 * an optional UTC value and local offset, and the custom fields stored with it.
 */
using System;
using System.Collections.Generic;
using Trace.Common.Clients;


namespace Trace.Integration.Lib.Api.AutoIndexEvents
{
    public class AutoIndexEvent
    {
        public string DateStamp { get; set; }
        public string Mrn { get; set; }
        public string UserName { get; set; }
        public string UserId { get; set; }
        public string AccountNumber { get; set; }

        public List<AutoIndexCustomField> CustomFields { get; set; }

        public DateTime? DateStampUtc { get; set; }
        public TimeSpan? LocalTimeOffset { get; set; }
    }
}
