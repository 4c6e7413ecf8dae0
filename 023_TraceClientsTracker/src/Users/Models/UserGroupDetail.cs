/*
 * Pairs a full name with a group name, both as plain text.
 */
using System.Diagnostics.CodeAnalysis;

namespace Trace.Clients.Tracker.Users.Models
{
    [ExcludeFromCodeCoverage]
    internal class UserGroupDetail
    {
        public string FullName { get; set; }
        public string GroupName { get; set; }  
    }
}
