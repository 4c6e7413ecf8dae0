using System;

namespace eDocument.Model
{
    public class AdminUser
    {
        public Guid Id { get; set; }
        public string Username { get; set; }
        public string DisplayName { get; set; }
        public string Email { get; set; }
        public bool IsSuperAdmin { get; set; }
        /// <summary>The customer the user works for in the admin portal.</summary>
        public Guid? SelectedCustomerId { get; set; }
    }

    public class AdminUserOnCustomer
    {
        public Guid AdminUserId { get; set; }
        public Guid CustomerId { get; set; }
        /// <summary>Role names separated by ','; see <see cref="UserRoles"/>.</summary>
        public string Roles { get; set; }
    }

    public class AdminUserOnFlowEndpoint
    {
        public Guid AdminUserId { get; set; }
        public Guid FlowEndpointId { get; set; }
        /// <summary>What the user may do with the cases at the endpoint (<see cref="CasePermissions"/>).</summary>
        public CasePermissions Permissions { get; set; }
    }

    public static class UserRoles
    {
        public const string Super = "Super";
        public const string Designer = "Designer";
        public const string Redaktor = "Redaktor";
    }
}
