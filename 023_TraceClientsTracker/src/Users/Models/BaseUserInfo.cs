/*
 * User.GetBaseUserInfo returns this type. When no match is found it returns an empty instance with
 * IsFound false, never null.
 */
using System.Diagnostics.CodeAnalysis;

namespace Trace.Clients.Tracker.Users.Models;

[ExcludeFromCodeCoverage]
public class BaseUserInfo {
    public int TraceUserId { get; set; }
    public string UserId { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public bool IsFound { get; set; }
    public string TeamId { get; set; }
    public string TeamName { get; set; }
    public string Active { get; set; }
    public bool TvarLicense { get; set; }
}
