/*
 * Row of a user listing with identity, contact, team and account fields. Active and ActiveDetail,
 * and LastUsedDate and LastUsedDateDetail, are separate properties; nothing here derives one from
 * the other.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Trace.Clients.Tracker.Users.Models;

[ExcludeFromCodeCoverage]
public class UserListItem {
    public string RHA_ID { get; set; }
    public string PIN { get; set; }
    public string Active { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string UserDomainName { get; set; }
    public string Phone { get; set; }
    /// <summary>
    /// Unlike CreateDate and LastUpdate, this is a string, so it holds whatever text the source
    /// gives and orders as text, not by date.
    /// </summary>
    public string LastUsedDate { get; set; }
    public string HomeTeam { get; set; }
    public DateTime? CreateDate { get; set; }
    public DateTime? LastUpdate { get; set; }
    public string HomeTeamDescription { get; set; }
    public string ACAcctNo { get; set; }
    public string ACPinno { get; set; }
    public string HospitalID { get; set; }
    public string ActiveDetail { get; set; }
    public string LastUsedDateDetail { get; set; }
}
