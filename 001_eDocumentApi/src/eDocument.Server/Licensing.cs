using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Common.Logging;
using eDocument.Api.Common;
using eDocument.Core.Private;
using eDocument.Model;
using Newtonsoft.Json;

namespace eDocument.Server
{
    /// <summary>The licence information of a customer, as the master licence API gives it.</summary>
    public class LicenseInfo
    {
        public string LicenseKey { get; set; }
        public string CustomerUsername { get; set; }
        public bool IsActive { get; set; }
        public DateTime? ValidTo { get; set; }

        /// <summary>Licensed modules separated by '|'.</summary>
        public string Modules { get; set; }

        /// <summary>The request the information was asked for with, where the caller attaches it.</summary>
        public LicenseRequest LicenseRequest { get; set; }

        /// <summary>An inactive or expired licence holds no module.</summary>
        public bool ContainsModule(string module)
        {
            if (!IsActive || (ValidTo.HasValue && ValidTo.Value < DateTime.Now)) return false;
            return Modules != null && Modules.Split('|').Any(m => m.Trim().Equals(module, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// The licences of the customers. Licences are decided by the master licence API alone (through
    /// <see cref="ILicenseInfoProvider"/>); a customer whose licence it does not give has no modules.
    /// </summary>
    public class LicenseHandler : IApiService
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(LicenseHandler).FullName);

        private readonly IDbFactory _dbFactory;
        private readonly ILicenseInfoProvider _licenseInfoProvider;
        private readonly IConfigurationSettings _configurationSettings;

        public LicenseHandler(IDbFactory dbFactory, ILicenseInfoProvider licenseInfoProvider, IConfigurationSettings configurationSettings)
        {
            _dbFactory = dbFactory;
            _licenseInfoProvider = licenseInfoProvider;
            _configurationSettings = configurationSettings;
        }

        public Task<LicenseInfo> GetLicenseInfo(string customerUsername, bool useCache = true)
        {
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                Customer customer = db.Customers.AsNoTracking().SingleOrDefault(c => c.Username == customerUsername)
                                    ?? throw new Exception($"Customer with username {customerUsername} does not exist.");
                return GetLicenseInfo(customer, null, useCache);
            }
        }

        public Task<LicenseInfo> GetLicenseInfo(Guid customerId, string adminUserEmail, bool useCache)
        {
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                Customer customer = db.Customers.AsNoTracking().SingleOrDefault(c => c.Id == customerId)
                                    ?? throw new Exception($"Customer with id {customerId} does not exist.");
                return GetLicenseInfo(customer, adminUserEmail, useCache);
            }
        }

        public LicenseRequest CreateLicenseRequest(string key, string adminUserEmail)
        {
            return new LicenseRequest
            {
                LicenseKey = key,
                AdminUserEmail = adminUserEmail,
                InstallationType = _configurationSettings.IsCloud ? LicensingInstallationType.Cloud : LicensingInstallationType.OnPremise,
                ApiVersion = typeof(LicenseHandler).Assembly.GetName().Version.ToString(),
                MachineName = Environment.MachineName,
                RequestedOn = DateTime.UtcNow
            };
        }

        /// <summary>
        /// The cloud API's answer to an on-premise API's licence request: the master licence API's answer to it, null
        /// when it gives none.
        /// </summary>
        public Task<LicenseInfo> GetLicenseResponseFromRequest(LicenseRequest licenseRequest)
        {
            if (string.IsNullOrWhiteSpace(licenseRequest?.LicenseKey)) return Task.FromResult<LicenseInfo>(null);
            return _licenseInfoProvider.GetLicenseFromMasterApi(licenseRequest.LicenseKey, licenseRequest.AdminUserEmail, false, licenseRequest);
        }

        private async Task<LicenseInfo> GetLicenseInfo(Customer customer, string adminUserEmail, bool useCache)
        {
            LicenseInfo licenseInfo = null;
            if (!string.IsNullOrWhiteSpace(customer.LicenseKey))
                licenseInfo = await _licenseInfoProvider.GetLicenseFromMasterApi(customer.LicenseKey, adminUserEmail, useCache,
                    CreateLicenseRequest(customer.LicenseKey, adminUserEmail)).ConfigureAwait(false);
            if (licenseInfo == null)
            {
                Log.Warn($"No licence for customer {customer.Username}.");
                licenseInfo = new LicenseInfo { LicenseKey = customer.LicenseKey, IsActive = false };
            }
            licenseInfo.CustomerUsername = customer.Username;
            return licenseInfo;
        }
    }

    /// <summary>The master licence API.</summary>
    public interface ILicenseInfoProvider
    {
        /// <summary>The licence of the key, or null when the master licence API gives none.</summary>
        Task<LicenseInfo> GetLicenseFromMasterApi(string key, string adminUserEmail, bool useCache, LicenseRequest licenseRequest);
    }

    /// <summary>
    /// Asks the master licence API at the setting LicenseMasterApiUrl (POST license with the licence request); its
    /// answers are kept for an hour per key. A refusal, or no answer, gives no licence.
    /// </summary>
    public class LicenseInfoProvider : ILicenseInfoProvider
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(LicenseInfoProvider).FullName);
        private static readonly HttpClient HttpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private static readonly ConcurrentDictionary<string, Tuple<LicenseInfo, DateTime>> Cache = new ConcurrentDictionary<string, Tuple<LicenseInfo, DateTime>>();

        private readonly IConfigurationSettings _configurationSettings;

        public LicenseInfoProvider(IConfigurationSettings configurationSettings)
        {
            _configurationSettings = configurationSettings;
        }

        public async Task<LicenseInfo> GetLicenseFromMasterApi(string key, string adminUserEmail, bool useCache, LicenseRequest licenseRequest)
        {
            if (string.IsNullOrWhiteSpace(key)) return null;
            if (useCache && Cache.TryGetValue(key, out Tuple<LicenseInfo, DateTime> cached) && cached.Item2 > DateTime.UtcNow) return cached.Item1;

            string masterApiUrl = _configurationSettings.LicenseMasterApiUrl;
            if (string.IsNullOrWhiteSpace(masterApiUrl))
            {
                Log.Error("Missing setting: LicenseMasterApiUrl; no licence can be had.");
                return null;
            }

            var content = new StringContent(JsonConvert.SerializeObject(licenseRequest), Encoding.UTF8, "application/json");
            HttpResponseMessage response;
            try
            {
                response = await HttpClient.PostAsync(masterApiUrl.TrimEnd('/') + "/license", content).ConfigureAwait(false);
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                Log.Error($"The master licence API at {masterApiUrl} did not answer: {e.Message}");
                return null;
            }

            using (response)
            {
                string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    Log.Warn($"The master licence API refused the licence of key {key}: {(int)response.StatusCode} {body}");
                    return null;
                }

                LicenseInfo licenseInfo = JsonConvert.DeserializeObject<LicenseInfo>(body);
                if (licenseInfo != null) Cache[key] = Tuple.Create(licenseInfo, DateTime.UtcNow.AddHours(1));
                return licenseInfo;
            }
        }
    }
}
