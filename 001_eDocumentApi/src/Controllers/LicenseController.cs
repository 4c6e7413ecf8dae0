using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using eDocument.Api.Common;
using eDocument.Api.Filters;
using eDocument.Core.Private;
using eDocument.Core.Web;
using eDocument.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Controllers
{
    /// <summary>
    /// Serves license lookups for both installation types. IsCloud decides which endpoints answer.
    /// Several actions are also exposed under a second route that forwards to the primary action.
    /// </summary>
    public class LicenseController : ApiController
    {
        private readonly LicenseHandler _licenseHandler;
        private readonly ILicenseInfoProvider _licenseInfoProvider;

        private readonly IConfigurationSettings _configurationSettings;

        public LicenseController(LicenseHandler licenseHandler, ILicenseInfoProvider licenseInfoProvider, IConfigurationSettings configurationSettings)
        {
            _licenseHandler = licenseHandler;
            _licenseInfoProvider = licenseInfoProvider;
            _configurationSettings = configurationSettings;
        }

        /// <summary>
        /// Duplicated due to issue with Swagger-file
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="adminUserEmail"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("licenses/licenseByCustomerId")]
        [CacheControl(false)]
        public async Task<HttpResponseMessage> AdminGetLicenseByCustomerId2(Guid customerId, string adminUserEmail)
        {
            // Forwards unchanged, so both routes return identical bodies and status codes.
            return await AdminGetLicenseByCustomerId(customerId ,adminUserEmail).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the license-info even if some license off some customer is expired. If somthing goes very wrong, can return status 500 - so applications should be very sure they have a license before roll-outs
        /// </summary>
        /// <remarks>
        /// If license-info is not available, it tries to obtain it from the master-api
        /// </remarks>
        /// <param name="customerId"></param>
        /// <param name="adminUserEmail"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("license")]
        [CacheControl(false)]
        public async Task<HttpResponseMessage> AdminGetLicenseByCustomerId(Guid customerId, string adminUserEmail)
        {
            // This GET shares the "license" route with AdminGetLicenseByKey. Web API tells them
            // apart by the customerId or key query parameter. The info is returned with 200 as it
            // comes, null included.
            var licenseInfo = await _licenseHandler.GetLicenseInfo(customerId, adminUserEmail, false).ConfigureAwait(false);


            return Request.CreateResponse(HttpStatusCode.OK, licenseInfo);
        }

        /// <summary>
        /// Duplicated due to issue with Swagger-file
        /// </summary>
        /// <param name="key"></param>
        /// <param name="adminUserEmail"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("licenses/licenseByKey")]
        [CacheControl(false)]
        public async Task<HttpResponseMessage> AdminGetLicenseByKey2(string key, string adminUserEmail)
        {
            return await AdminGetLicenseByKey(key, adminUserEmail).ConfigureAwait(false);
        }

        /// <summary>
        /// Creates a license-request-object that describes the apiInstance and can be supplied to the master-api when requesting for a license-response. Also tries to get license-info from master-api by includeing the licenseRequest directly to reduce amount of requests needed.
        /// </summary>
        /// <remarks>
        /// This API call is only supported for on-premise installations
        /// </remarks>
        /// <param name="key"></param>
        /// <param name="adminUserEmail"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("license")]
        [CacheControl(false)]
        public async Task<HttpResponseMessage> AdminGetLicenseByKey(string key, string adminUserEmail)
        {
            var licenseRequest = _licenseHandler.CreateLicenseRequest(key, adminUserEmail);
            
            // In cloud this throws instead of returning an error response. The caller then sees
            // the framework's error status, not the 400 that ApiGetLicense sends on-premise.
            if (_configurationSettings.IsCloud)
                throw new Exception("This method is only supported on-premise (not in cloud).");

            // The license request travels with the lookup, so the master API can answer in one
            // round trip.
            var licenseInfo = await _licenseInfoProvider.GetLicenseFromMasterApi(key, adminUserEmail, false, licenseRequest).ConfigureAwait(false);
            // A null result still goes out with 200 and an empty body. The request is attached
            // only when info came back.
            if (licenseInfo != null)
                licenseInfo.LicenseRequest = licenseRequest; //Attach the license-request

            return Request.CreateResponse(HttpStatusCode.OK, licenseInfo);
        }

        /// <summary>
        /// Takes as request-body a license-request (described by the licensing handler) and returns the license-response
        /// </summary>
        /// <remarks>
        /// This API call is only supported for the cloud installations
        /// </remarks>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("license")]
        [CacheControl(false)]
        public async Task<HttpResponseMessage> ApiGetLicense([FromBody] JObject request)
        {
            // This mirrors AdminGetLicenseByKey: only a cloud instance issues license responses,
            // and an on-premise API rejects the call with 400.
            if (!_configurationSettings.IsCloud)
                return Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Can only retrieve license-info from cloud-api (not from another on-premise api).");

            // The JObject is re-serialized and parsed into LicenseRequest. Fields missing from the
            // body keep their defaults.
            var licenseRequest = JsonConvert.DeserializeObject<LicenseRequest>(request.ToString());

            var licenseResponse = await _licenseHandler.GetLicenseResponseFromRequest(licenseRequest).ConfigureAwait(false);

            return Request.CreateResponse(HttpStatusCode.OK, licenseResponse);
        }

        /// <summary>
        /// Returns the installation type (0 = Cloud, 1 = On-premise)
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("licenses/installationType")]
        [CacheControl(false)]
        public HttpResponseMessage GetInstallationType2()
        {
            return GetInstallationType();
        }

        /// <summary>
        /// Returns the installation type (0 = Cloud, 1 = On-premise)
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("license/installationType")]
        [CacheControl(false)]
        public HttpResponseMessage GetInstallationType()
        {
            // Cast to int so the body is 0 or 1 rather than the enum name, matching the documented
            // values.
            return Request.CreateResponse(HttpStatusCode.OK, _configurationSettings.IsCloud? (int)LicensingInstallationType.Cloud : (int)LicensingInstallationType.OnPremise);
        }
    }
}
