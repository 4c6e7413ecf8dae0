/*
 * Row from Tracker_RHA_GetAccountDetails when it runs against VCTWeb. It is read by
 * GetVctUserAccountDetails and its async form, and missing dates stay null.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Trace.Clients.Tracker.Users.Models
{
    [ExcludeFromCodeCoverage]
    internal class VctwebUserAccountData
    {
        public string AcctNo { get; set; }
        public string DomainLogon { get; set; }
        public int SessionDuration { get; set; }
        public DateTime? SessionExpires { get; set; }
        public string Active { get; set; }
        public bool IsTrackerActive { get; set; }
        public bool MustChangePassword { get; set; }
        public DateTime? LastPasswordChange { get; set; }
    }
}
