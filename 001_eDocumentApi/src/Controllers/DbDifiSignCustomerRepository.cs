/*
 * Supplies the organisation numbers of the customers that the sign poller should serve. It reads
 * customers from the database and, as a fallback, checks their license modules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ICustomerRepository = eDocument.Integration.DifiSignering.SignPoller.ICustomerRepository;
using eDocument.Model;
using eDocument.Server;
using Common.Logging;

namespace eDocument.Api.Controllers
{
    public class DbDifiSignCustomerRepository : ICustomerRepository
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DbDifiSignCustomerRepository).FullName);
        private readonly IDbFactory _dbFactory;

        private readonly LicenseHandler _licenseHandler;

        public DbDifiSignCustomerRepository(IDbFactory dbFactory, LicenseHandler licenseHandler)
        {
            this._dbFactory = dbFactory;
            this._licenseHandler = licenseHandler;
        }


        public IEnumerable<string> GetOrgs()
        {
            using var db = _dbFactory.CreateDbContext();

            var customersWithSignInAppModule = db.Customers
                .Where(c => c.AdditionalModules.Contains("sign|") && !c.AdditionalModules.Contains("|edoc-vault"));
            // The license fallback runs only when no customer matches the AdditionalModules test,
            // so the two sources are never combined.
            if (!customersWithSignInAppModule.Any())
            {
                var customers = db.Customers.Where(c => c.LicenseKey != null);
                var list = new List<string>();
                foreach (var customer in customers)
                {
                    // Each customer with a license key has its license info looked up one at a
                    // time. Its Modules value is logged at debug level and must contain "sign|"
                    // for the OrgNo to be added.
                    var licenseInfo = this._licenseHandler.GetLicenseInfo(customer.Username, false);
                    Log.Debug(licenseInfo.Result.Modules);
                    if (licenseInfo.Result.Modules != null && licenseInfo.Result.Modules.Contains("sign|"))
                        list.Add(customer.OrgNo);
                }

                return list;
            }

            // ToArray runs the query while the database context is still open.
            return customersWithSignInAppModule
                .Select(c => c.OrgNo)
                .ToArray();
        }
    }
}
