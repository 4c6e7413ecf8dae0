/*
 * Decides whether the server holds an unexpired Trace license and which requested products a user
 * may use. ValidateLicense checks the server license once on the VCTWeb database. It then asks the
 * data-access layer about each product and records last use for every product that passes.
 * IsTraceServerLicensed decrypts the stored license with AES, reads ExpirationDate from the JSON
 * and compares it with the local clock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using Dapper;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Trace.Common.Users.DataAccess;
using LandaRen.Core;
using LandaRen.Core.Configuration;
using LandaRen.Core.Encryption;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;
using AesEncryption = LandaRen.Core.Encryption.AesEncryption;

namespace Trace.Common.Users
{
    public static class TraceLicense
    {
        #region " Public Methods "

        /// <summary>
        /// Validate LicenseType requested against all Trace licenses the user has
        /// </summary>
        /// <param name="productLicenseType"></param>
        /// <param name="traceInternalUserId"></param>
        public static bool ValidateLicense(List<TraceProductLicenses> productLicenseType, string traceInternalUserId, out List<TraceProductLicenses> validatedLicenses)
        {
            // Created before any check, so callers always receive a non-null list that is empty
            // whenever false is returned early.
            validatedLicenses = new List<TraceProductLicenses>();

            if (String.IsNullOrWhiteSpace(traceInternalUserId))
                return false;

            // Check that server's VCTWeb license is valid
            Server curServer = new Server();
            // An unlicensed server rejects every product, even ones the user holds.
            if (!IsTraceServerLicensed(curServer.VCTWebDb))
                return false;

            // Validate each product license
            foreach(TraceProductLicenses license in productLicenseType)
            {
                // Example: requesting [A, B] where only B validates leaves validatedLicenses = [B]
                // and returns true. An empty request list returns false, and a null list throws at
                // the foreach.
                if (ValidateLicenseForProduct(license, traceInternalUserId))
                {
                    validatedLicenses.Add(license);
                }
            }

            // Return true if there is at least one valid license
            return validatedLicenses.Count > 0;
        }

        /// <summary>
        /// Validate LicenseType requested against all Trace licenses the user has
        /// </summary>
        /// <param name="productLicenseType"></param>
        /// <param name="traceInternalUserId"></param>
        private static bool ValidateLicenseForProduct(TraceProductLicenses productLicenseType, string traceInternalUserId)
        {
            UserDataAccess userDataAccessClient = new UserDataAccess(new Server().VCTWebDb);
            var isLicenseValid = userDataAccessClient.ValidateLicenseForProduct(productLicenseType, traceInternalUserId);
            // Last-used is written only for valid licenses, so a successful check costs one extra
            // database write per passing product.
            if (isLicenseValid)
            {
                userDataAccessClient.UpdateLicenseLastUsedForProduct(productLicenseType, traceInternalUserId);
            }

            return isLicenseValid;
        }

        /// <summary>
        /// Check whether the Trace server license stored on the VCTWeb server has expired
        /// </summary>
        public static bool IsTraceServerLicensed(string vctWebConnectionString)
        {
            string licenseInDb;

            try
            {
                UserDataAccess userDataAccessClient = new UserDataAccess(vctWebConnectionString);
                licenseInDb = userDataAccessClient.GetTraceServerLicense();
            }
            catch (Exception e)
            {
                // A failure reading the license from the database is logged and counted as
                // licensed.
                Log.LogException(ApplicationEnum.API2_RestService, "TraceLicense.IsTraceServerLicensed",
                    "Error when trying to check license information. Returning as acceptable.", e, TraceEventType.Error);
                return true;
            }

            string key = "<LICENSE_AES_KEY_BASE64>";
            string iv = "<LICENSE_AES_IV_BASE64>";

            bool isLicensed = true;

            // A null or empty stored license counts as licensed. Any failure to decode, decrypt,
            // parse or compare the stored value counts as unlicensed.
            if (!string.IsNullOrEmpty(licenseInDb))
            {
                try
                {
                    AesEncryption decryptor = new AesEncryption();

                    dynamic license = JsonConvert.DeserializeObject(System.Text.Encoding.UTF8.GetString(decryptor.Decrypt(Convert.FromBase64String(licenseInDb), Convert.FromBase64String(key), Convert.FromBase64String(iv))));

                    // Expiry is compared with DateTime.Now, the machine's local time.
                    if (license.ExpirationDate < DateTime.Now)
                        isLicensed = false;
                }
                catch
                {
                    isLicensed = false;
                }
            }

            return isLicensed;
        }

        #endregion
    }
}
