/*
 * Holds one Aldavo account row, with home hospital and team given both as names and as integer
 * ids. SecurityGroups is filled from the procedure's second result set by
 * GetAldavoUserAccountDetails and its async form. It stays null on an instance built any other
 * way.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Trace.Clients.Tracker.Users.Models {
    /// <summary>
    /// Row from Tracker_RHA_GetAccountDetails when run against Aldavo. SecurityGroups is not a
    /// column of that row.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class AldavoUserAccountData {
        public string Active { get; set; }
        public string AlphaPageEmail { get; set; }
        public string EmailAddr { get; set; }
        public string Fax { get; set; }
        public string FirstName { get; set; }
        public string HomeDepartment { get; set; }
        public string HomeHospital { get; set; }
        public int HomeHospitalID { get; set; }
        public string HomeTeam { get; set; }
        public int HomeTeamID { get; set; }
        /// <summary>
        /// A boolean sits beside the text Active field; the two are separate values and neither is
        /// derived from the other.
        /// </summary>
        public bool IsTraceActive { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Nullable, so a user with no recorded use keeps null rather than DateTime.MinValue.
        /// </summary>
        public DateTime? LastUsedDate { get; set; }
        public string Phone { get; set; }
        public string PIN { get; set; }
        public List<string> SecurityGroups { get; set; }
        public string TextMessageEmail { get; set; }
    }
}
