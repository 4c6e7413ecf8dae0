/*
 * Authenticates a request by a shared app token instead of a user login. The X-EDOC-APP-TOKEN
 * header must equal the key configured for the route's customer and for the category given to the
 * attribute, and that customer must exist and have an active license. The checks run in a fixed
 * order, and the first one that fails sets a 401 error result and stops. On success the customer
 * row is stored in the per-request HttpContext items, where GetCustomer reads it back. The static
 * ConfigurationSettings and the database factory set through SetDbFactory are shared by every
 * instance and must be assigned before the first request.
 */
using System;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http.Filters;
using eDocument.Core.Web.Filters;
using eDocument.Model;

namespace eDocument.Api.Controllers
{
    public class AppAuthenticateAttribute : Attribute, IAuthenticationFilter
    {
        /// <summary>
        /// This category is used together with the customer username to look up the trusted app
        /// key.
        /// </summary>
        private readonly string _category;
        private static string KEY_CUSTOMER = "__customer";

        public static eDocument.Api.Common.IConfigurationSettings ConfigurationSettings;

        public AppAuthenticateAttribute(string category)
        {
            _category = category;
        }

        public bool AllowMultiple => false;

        private static IDbFactory _dbFactory;

        public Task AuthenticateAsync(HttpAuthenticationContext context, CancellationToken cancellationToken)
        {
            var req = context.Request;
            var customerUsername = (string) context.ActionContext.RequestContext.RouteData.Values["customerUsername"];
            // A missing route value is a setup fault rather than a client error, so it throws
            // instead of returning 401.
            if (string.IsNullOrWhiteSpace(customerUsername))
                throw new Exception("Unable to find customerUsername in RouteData - verify that route contains 'customerUsername'.");

            var isAppToken = req.Headers.Contains("X-EDOC-APP-TOKEN");

            string errorMessage = null;
            if (!isAppToken)
            {
                errorMessage = "Missing http header X-EDOC-APP-TOKEN";
                context.ErrorResult = new AuthenticationFailureResult(errorMessage, req, System.Net.HttpStatusCode.Unauthorized);
                return Task.CompletedTask;
            }

            var appTokenList = req.Headers.GetValues("X-EDOC-APP-TOKEN");
            // If the header is sent more than once, only its first value is used.
            var appToken = appTokenList.FirstOrDefault();
            if (string.IsNullOrWhiteSpace(appToken))
            {
                errorMessage = "Http header X-EDOC-APP-TOKEN has no value.";
                context.ErrorResult = new AuthenticationFailureResult(errorMessage, req, System.Net.HttpStatusCode.Unauthorized);
                return Task.CompletedTask;
            }

            var tokenAppKey = ConfigurationSettings.TrustedTokenAppKey(customerUsername, this._category);
            if (string.IsNullOrWhiteSpace(tokenAppKey))
            {
                errorMessage = $"No trusted-app is configured for category {this._category}.";
                context.ErrorResult = new AuthenticationFailureResult(errorMessage, req, System.Net.HttpStatusCode.Unauthorized);
                return Task.CompletedTask;
            }

            // This is an ordinal string comparison, so the token must match exactly, including
            // case.
            if (tokenAppKey != appToken)
            {
                errorMessage = $"Given app-token is not valid for category {this._category}.";
                context.ErrorResult = new AuthenticationFailureResult(errorMessage, req, System.Net.HttpStatusCode.Unauthorized);
                return Task.CompletedTask;
            }

            //return customer
            using (var db = _dbFactory.CreateDbContext())
            {
                // AsNoTracking loads the customer read-only, and SingleOrDefault throws if more
                // than one customer has this username.
                var customer = db.Customers.AsNoTracking().SingleOrDefault(c => c.Username == customerUsername);

                if (customer == null)
                {
                    errorMessage = $"Customer with username {customerUsername} does not exist.";
                    context.ErrorResult = new AuthenticationFailureResult(errorMessage, req, System.Net.HttpStatusCode.Unauthorized);
                    return Task.CompletedTask;
                }

                if (!customer.IsLicenseActive)
                {
                    errorMessage = $"Customer with username {customerUsername} does not have an active license.";
                    context.ErrorResult = new AuthenticationFailureResult(errorMessage, req, System.Net.HttpStatusCode.Unauthorized);
                    return Task.CompletedTask;
                }
                // The customer is saved only after every check passes, so GetCustomer returns null
                // for a request that failed or never ran this filter.
                HttpContext.Current.Items[KEY_CUSTOMER] = customer;
            }

            return Task.CompletedTask;
        }

        public static void SetDbFactory(IDbFactory dbFactory)
        {
            if (dbFactory == null)
                throw new ArgumentNullException(nameof(dbFactory));

            _dbFactory = dbFactory;
        }

        /// <summary>
        /// No challenge is added, and failures are reported only through the ErrorResult set above.
        /// </summary>
        public Task ChallengeAsync(HttpAuthenticationChallengeContext context, CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Hent kunden som ble satt av AuthenticateAsync
        /// </summary>
        /// <returns></returns>
        public static Customer GetCustomer()
        {
            return HttpContext.Current.Items[KEY_CUSTOMER] as Customer;
        }
    }
}
