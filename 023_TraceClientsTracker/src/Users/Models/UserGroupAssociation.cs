/*
 * Links one user to one security group, carrying the user's name, home team and a single-letter
 * status code. ActiveStatus turns that code into display text.
 */
using System.Diagnostics.CodeAnalysis;

namespace Trace.Clients.Tracker.Users.Models;

[ExcludeFromCodeCoverage]
public class UserGroupAssociation {
    public int SecGroupMemberId { get; set; }

    public string SecGroupId { get; set; }

    public string UserId { get; set; }

    public string FirstName { get; set; }

    public string LastName { get; set; }

    public string Active { get; set; }

    /// <summary>
    /// The match is exact and case-sensitive. "T" and "X" both give "Terminated", while null, "y"
    /// or any other code gives "Unknown".
    /// </summary>
    public string ActiveStatus {
        get {
            switch (Active) {
                case "Y":
                    return "Active";
                case "N":
                    return "Inactive";
                case "T":
                case "X":
                    return "Terminated";
                default:
                    return "Unknown";
            }
        }
    }

    public string HomeTeamId { get; set; }

    public string HomeTeam { get; set; }
}
