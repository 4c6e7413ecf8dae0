/*
 * Exposes administrative HTTP endpoints and passes each request straight to AdminApi, which does
 * the actual work. Each action binds route, query or body values, and most also pass the caller as
 * ApiUser.FromPrincipal(User). That user is built from the principal that ApiFilter's
 * AuthenticateAsync attaches to the request. CacheControl(false) makes every response
 * non-cacheable, and ApiFilter turns any Result value an action returns into the HTTP response
 * that Result describes.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using eDocument.Core.Web;
using eDocument.Core.Web.Filters;
using eDocument.Api.Core.Handlers;
using eDocument.Api.Core.Handlers.Admin;
using eDocument.Api.Filters;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Controllers
{
	[CacheControl(false)]
	[ApiFilter]
    [TokenFilterConfig(true)]
    public class AdminController : ApiController
    {
        private readonly AdminApi _adminApi;

        public AdminController(AdminApi adminApi)
        {
            _adminApi = adminApi;
        }

        [HttpPost]
        [Route("{customerUsername}/instances/pdfFromAdmin/{refId}")]
        public Task<AttachmentResult<byte[]>> GetPdfSubmittedFromAdmin(string customerUsername, string refId, [FromBody] JObject request)
        {
            return _adminApi.GetInstancePdf(customerUsername, ApiUser.FromPrincipal(User), refId, request);
        }

        [HttpGet]
        [Route("{customerUsername}/admin/instance/delete/{instanceId}")]
        public Task DeleteInstance(string customerUsername, Guid instanceId)
        {
            // The instanceId route segment must bind to a Guid, and this action is reached with an
            // HTTP GET.
            return _adminApi.DeleteInstance(customerUsername, ApiUser.FromPrincipal(User), instanceId);
        }

        [HttpPost]
        [Route("customers/deleteInstances")]
        public Task DeleteCustomerInstances([FromBody] JObject request)
        {
            // Unlike the other actions, this one passes no caller identity, so AdminApi receives
            // only the request body.
            return _adminApi.DeleteCustomerInstances(request);
        }

        [HttpPost]
        [Route("{customerUsername}/downloadFormData")]
        public Task<JsonResult> DownloadFormData(string customerUsername, [FromBody] JObject request)
        {
            return _adminApi.DownloadFormData(customerUsername, request, ApiUser.FromPrincipal(User));
        }

        [HttpGet]
        [Route("admin/adminUser")]
        public Task<Result<JObject>> GetAdminUser()
        {
            return _adminApi.GetAdminUser(ApiUser.FromPrincipal(User));
        }

        [HttpPut]
        [Route("admin/selectedCustomer")]
        public Task<Result<JObject>> SetSelectedCustomer([FromBody] JObject request)
        {
            return _adminApi.SetSelectedCustomer(request, ApiUser.FromPrincipal(User));
        }

        [HttpGet]
        [Route("{customerUsername}/admin/templatesourcefile")]
        public Task<Result<JObject>> GetTemplateSourceFile(string customerUsername, string templateId)
        {
            // templateId is not part of the route template, so Web API binds it from the query
            // string, as in .../admin/templatesourcefile?templateId=abc.
            return _adminApi.GetTemplateSourceFile(customerUsername, templateId, ApiUser.FromPrincipal(User));
        }

        [HttpPost]
        [Route("{customerUsername}/renew-token")]
        public Task<Result<AdminApi.TokenRenewalResult>> RenewToken(string customerUsername)
        {
            // Takes no body: the customer comes from the route and the caller from the current
            // principal.
            return _adminApi.RenewToken(customerUsername, ApiUser.FromPrincipal(User));
        }
    }
}
