using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web;
using eDocument.Api.Common;
using eDocument.Core.Web;
using eDocument.Model;

namespace eDocument.Api.Core.Handlers.Vapour
{
    /// <summary>The admin user of the request (its principal) must work for the customer, or be a super admin.</summary>
    public class AdminAuthorizeHandler : IApiService
    {
        private readonly IDbFactory _dbFactory;

        public AdminAuthorizeHandler(IDbFactory dbFactory)
        {
            _dbFactory = dbFactory;
        }

        /// <summary>The customer; 404 when there is none, 403 when the user may not administer it.</summary>
        public eDocument.Model.Customer Authorize(string customerUsername)
        {
            ApiUser apiUser = ApiUser.FromPrincipal(Thread.CurrentPrincipal) ?? ApiUser.FromPrincipal(HttpContext.Current?.User);
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                eDocument.Model.Customer customer = db.Customers.SingleOrDefault(c => c.Username == customerUsername)
                                                    ?? throw new ApiException(HttpStatusCode.NotFound, $"Fant ikke kunden {customerUsername}.");
                if (!Guid.TryParse(apiUser?.AdminUserId, out Guid adminUserId))
                    throw new ApiException(HttpStatusCode.Forbidden, "Kun for administratorer.");
                bool allowed = db.AdminUsers.Any(u => u.Id == adminUserId && u.IsSuperAdmin)
                               || db.AdminUserOnCustomer.Any(a => a.AdminUserId == adminUserId && a.CustomerId == customer.Id);
                if (!allowed) throw new ApiException(HttpStatusCode.Forbidden, $"Du administrerer ikke kunden {customerUsername}.");
                return customer;
            }
        }
    }
}
