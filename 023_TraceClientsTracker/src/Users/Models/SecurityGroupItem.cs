/*
 * Plain record of one security group: an id, a name, a description and four boolean flags, with no
 * behaviour.
 */
using System.Diagnostics.CodeAnalysis;

namespace Trace.Clients.Tracker.Users.Models;

[ExcludeFromCodeCoverage]
public class SecurityGroupItem {
    public string SecGroupID { get; set; }
    public string GroupName { get; set; }
    public string Description { get; set; }
    public bool IsActive { get; set; }
    public bool IsShownInList { get; set; }
    public bool IsShowInAssign { get; set; }
    public bool IsShownInResults { get; set; }
}
