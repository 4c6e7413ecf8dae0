/*
 * Holds the process-wide engine license. The License getter loads the string stored in
 * ProductRegistry on first use. InstallLicense parses and validates a string under a lock before
 * storing it. InstallLicenseOnSystem installs a string and then saves it back to ProductRegistry.
 */
using System;
using WebAlvetor.TaskGarden.Core;
using WebAlvetor.TaskGarden.Product;
namespace WebAlvetor.TaskGarden { internal static class Settings {
        
        // Field
        private static License _license;

        /// <summary>
        /// Set after the first load attempt whether it worked or not, so a bad stored string is
        /// read only once and later reads return null.
        /// </summary>
        private static bool _triedRegLicense = false;

        private static readonly object _sync = new object();
        
        public static License License { // Property
            get {
                if (_license == null && !_triedRegLicense)
                {
                    // Any failure here is swallowed, leaving _license null.
                    try
                    {
                        InstallLicense(ProductRegistry.LicenseString);
                    }
                    catch (Exception)
                    {
                    }
                    _triedRegLicense = true;
                }

                return _license;
            }
        }

        public static void InstallLicense(string license)
        {
            lock (_sync)
            {
                License license2 = LicenseManager.Instance.ReadLicenseString(license);
                if (license2 == null || !LicenseManager.Instance.Validate(license2))
                {
                    // _license is assigned only after this check, so a rejected string keeps the
                    // license already installed.
                    throw new InvalidLicenseException();
                }
                _license = license2;
            }
        }

        internal static void InstallLicenseOnSystem(string license)
        {
            InstallLicense(license);
            if (License == null)
            {
                throw new CoreException("engine license error");
            }
            // Reached only after a successful install, so a rejected string is never saved.
            ProductRegistry.LicenseString = license;
        }
    }
}
