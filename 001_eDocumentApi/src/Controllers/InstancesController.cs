/*
 * Exposes the HTTP routes for form instances: creating, resuming, saving, submitting, copying and
 * deleting them, reading their info, models and PDFs, and uploading or removing attachments. Each
 * action gathers route and query values plus the caller, usually through
 * ApiUser.FromPrincipal(User), and passes them to the injected IInstanceApi, returning its task
 * unchanged. The app routes pass the X-EDOC-APP-TOKEN header value, read by GetAppToken, instead
 * of the principal. The GET forms of new and resume call their POST counterparts with a null body.
 * The attachment upload hands IInstanceApi a callback that writes the multipart body to disk once
 * encryption settings are known.
 */
using eDocument.Api.Core;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Net;
using System.Web;
using Common.Logging;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers;
using eDocument.Api.Filters;
using eDocument.Api.Hubs;
using eDocument.Core.Web;
using eDocument.Api.Core.Handlers.Instance;

namespace eDocument.Api.Controllers
{
    [CacheControl(false)]
    [ApiFilter]
    public class InstancesController : ApiController
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(InstancesController).FullName);

        /// <summary>
        /// The instance API does all the real work; every action delegates to it.
        /// </summary>
        private readonly IInstanceApi _instanceApi;
        /// <summary>
        /// Supplies the JWT cookie name and the attachment repository folder.
        /// </summary>
        private readonly IConfigurationSettings _configurationSettings;

        public InstancesController(IInstanceApi instanceApi, IConfigurationSettings configurationSettings)
        {
            _instanceApi = instanceApi;
            _configurationSettings = configurationSettings;
        }

        [HttpGet]
        [Route("autosave/disconnect")]
        public HttpResponseMessage CloseSignalRConnections()
        {
            // No customer or user is passed, so the disconnect is not limited to the caller's own
            // connections.
            ModelHub.DisconnectAll();
            return Request.CreateResponse(HttpStatusCode.OK);
        }

        [HttpGet]
        [Route("{customerId}/instances/info/{refId}")]
        public Task<Result<JObject>> GetInfo(string customerId, string refId, bool submitted = true, string culture = null)
        {           
            return _instanceApi.GetInstanceInfo(customerId, ApiUser.FromPrincipal(User), refId, submitted, culture);
        }

        [HttpGet]
        [Route("{customerId}/instances/")]
        public Task<Result<JObject>> GetInstances(string customerId, string culture = null)
        {
            return _instanceApi.GetInstances(ApiUser.FromPrincipal(User), culture);
        }       

        /// <summary>
        /// This route must exactly mirror the "submitted" XML as retreived by the API proxy.
        /// </summary>
        [AcceptVerbs("GET", "POST")]
        [Route("{customerUsername}/instances/pdf2/{refId}")]
        public Task<AttachmentResult<byte[]>> GetPdfSubmitted(string customerUsername, string refId)
        {
            // The JWT cookie, found under the configured name, and the exact original request URI
            // are both forwarded, so the instance API receives the caller's credentials and
            // address exactly as they were sent.
            var jwtCookie = JwtCookie.Get(Request, _configurationSettings.JwtCookieName);
            var requestUri = Request.RequestUri.OriginalString;
            return _instanceApi.GetInstancePdf(customerUsername, ApiUser.FromPrincipal(User), refId, jwtCookie, requestUri);
        }

        /// <summary>
        /// This route is used when fetching pdf from model. Used for both temporary saved instances and posted json-model.
        /// </summary>
        [AcceptVerbs("GET", "POST")]
        [Route("{customerUsername}/instances/pdfDraft")]
        public Task<AttachmentResult<byte[]>> GetPdfDraft([FromBody] JObject jsonModel, string customerUsername)
        {
            // Here the posted model stands in for a refId; on a GET request there is no body, so
            // jsonModel arrives as null.
            return _instanceApi.GetInstancePdf(customerUsername, ApiUser.FromPrincipal(User), jsonModel);
        }

        [HttpPost]
        [Route("{customerUsername}/app/instances/save/{formId}")]
        public Task<Result<JObject>> AppSave(string customerUsername, string formId, [FromBody] JObject jsonModel)
        {
            // The token is null when the header is missing or blank, and the instance API receives
            // that null.
            return _instanceApi.AppSaveInstance(customerUsername, GetAppToken(Request), formId, jsonModel);
        }

        [HttpPost]
        [Route("{customerUsername}/app/instances/submit/{formId}")]
        public Task<Result<JObject>> AppSubmit(string customerUsername, string formId, [FromBody] JObject jsonModel)
        {
            return _instanceApi.AppSubmitInstance(customerUsername, GetAppToken(Request), formId, jsonModel);
        }

        /// <summary>
        /// Returns the first value of the app token header, or null when the header is absent or
        /// only whitespace. For example, a single value "  " gives null, and two values "a" and "b"
        /// give "a". It is public and static so other code can read the token the same way.
        /// </summary>
        public static string GetAppToken(HttpRequestMessage request)
        {
            // This check must come first, because HttpHeaders.GetValues throws when the header is
            // not present.
            if (!request.Headers.Contains("X-EDOC-APP-TOKEN"))
            {
                return null;
            }

            var tokens = request.Headers.GetValues("X-EDOC-APP-TOKEN");
            var token = tokens.FirstOrDefault();

            if (string.IsNullOrWhiteSpace(token))
            {
                return null;
            }

            return token;
        }

        [HttpPost]
        [Route("{customerUsername}/instances/new/{formId}")]
        public Task<NewInstanceHandler.Result> NewPost([FromBody] JObject newData, string customerUsername, string formId,
            string viewerUrl = null, bool isPreview = false, bool logIn = false, string newMode = null)
        {
            // ViewerUrl falls back to this request's own URL. HttpContext.Current can be null when
            // no ASP.NET context is attached, so HttpRequest may be null.
            var task = _instanceApi.NewInstance(customerUsername, formId, ApiUser.FromPrincipal(User),
                new NewInstanceHandler.Options()
                {
                    NewData = newData,
                    RequestUrl = Request.RequestUri.OriginalString,
                    ViewerUrl = viewerUrl ?? Request.RequestUri.OriginalString,
                    IsPreview = isPreview,
                    LogIn = logIn,
                    NewMode = newMode,
                    HttpRequest = HttpContext.Current?.Request
                });
            return task;
        }

        [HttpGet]
        [Route("{customerUsername}/instances/new/{formId}")]
        public Task<NewInstanceHandler.Result> NewGet(string customerUsername, string formId,
            string viewerUrl = null, bool isPreview = false, bool logIn = false, string newMode = null)
        {
            // Passing a null body makes GET behave like a POST without NewData.
            return NewPost(null, customerUsername, formId, viewerUrl, isPreview, logIn, newMode);                        
        }

        [HttpPost]
        [Route("{customerId}/instances/save")]
        public Task<SaveInstanceHandler.Result> Save([FromBody] JObject jsonModel, string customerId)
        {
            // IsAdmin is always false on this route, so saves made through it never use the admin
            // options.
            return _instanceApi.SaveInstance(customerId, ApiUser.FromPrincipal(User), jsonModel, new SaveInstanceHandler.Options()
            {
                IsAdmin = false
            });
        }

        [HttpGet]
        [Route("{customerId}/app/instances/delete/{externalRefId}")]
        public Task<Result<JObject>> AppDelete(string customerId, string externalRefId)
        {    
            // The caller is identified only by the app token, which may be null.
            return _instanceApi.AppDeleteInstance(customerId,GetAppToken(Request), externalRefId);
        }

        [HttpGet]
        [Route("{customerId}/instances/delete/{id}")]
        public Task<Result<JObject>> Delete(string customerId, string id)
        {
            return _instanceApi.DeleteInstance(customerId, ApiUser.FromPrincipal(User), id);
        }

        [HttpGet]
        [Route("{customerUsername}/instances/resume/{refId}")]
        public Task<ResumeInstanceHandler.Result> ResumeGet(string customerUsername, string refId, string culture = null)
        {
            // Same pattern as NewGet: a GET resume is a POST resume with no ResumeData.
            return ResumePost(null, customerUsername, refId, culture);
        }

        [HttpPost]
        [Route("{customerUsername}/instances/resume/{refId}")]
        public Task<ResumeInstanceHandler.Result> ResumePost([FromBody] JObject resumeData, string customerUsername, string refId, string culture = null)
        {
            return _instanceApi.ResumeInstance(customerUsername, refId, ApiUser.FromPrincipal(User), new ResumeInstanceHandler.Options()
            {
                ResumeData = resumeData,
                Culture = culture
            });
        }

        [AcceptVerbs("GET", "POST")]
        [Route("{customerUsername}/instances/model/{id}")]
        public Task<Result<JObject>> GetModel(string customerUsername, string id)
        {
            return _instanceApi.GetInstanceModel(customerUsername, ApiUser.FromPrincipal(User), id);
        }

        [AcceptVerbs("GET", "POST")]
        [Route("{customerId}/instances/copy/{id}")]
        public Task<Result<JObject>> CopyInstance(string customerId, string id)
        {
            return _instanceApi.CopyInstance(customerId, ApiUser.FromPrincipal(User), id);
        }

        [AcceptVerbs("GET", "POST")]
        [Route("{customerId}/instances/submit")]
        public Task<SubmitInstanceHandler.Result> Submit([FromBody] JObject json, string customerId, string viewerUrl = null, bool logIn = false, string paymentId = null, string signJobToken = null)
        {
            // As in NewPost, the request's own URL is the default viewer URL.
            viewerUrl = viewerUrl ?? Request.RequestUri.OriginalString;

            return _instanceApi.SubmitInstance(customerId, ApiUser.FromPrincipal(User), json, new SubmitInstanceHandler.Options()
            {
                LogIn = logIn,
                ViewerUrl = viewerUrl,
                PaymentId = paymentId,
                SignJobToken = signJobToken
            });
        }


        [HttpPost]
        [Route("{customerId}/instances/saveattachment")]
        public Task<Result> SaveAttachment(string attachmentId, string customerId)
        {
            // Bodies that are not multipart are rejected with 415 before any callback is built or
            // the instance API is called.
            if (!Request.Content.IsMimeMultipartContent())
                throw new HttpResponseException(HttpStatusCode.UnsupportedMediaType);

            // Nothing runs here. The instance API invokes this callback with (encryptAttachments,
            // instanceId, encryptionKey), and it chooses the encrypted or plain provider. Both use
            // the repository folder and a 4096 buffer size. It reads the whole multipart body into
            // that provider and returns the folder, a "/" and the stored file name. For example,
            // folder "files" and file name "a.dat" give "files/a.dat".
            var getFileName = new System.Func<bool, System.Guid, string, Task<string>>(async (encryptAttachments, instanceId, encryptionKey) =>
            {
                LocalFilenameMultipartFormDataStreamProvider provider;
                if (encryptAttachments)
                {
                    // With encryption on, a missing or blank key throws instead of falling back to
                    // the unencrypted provider.
                    if (string.IsNullOrWhiteSpace(encryptionKey))
                        throw new System.Exception("Encryption enabled, but no encryptionKey found in model.");

                    provider = new EncryptedLocalFilenameMultipartFormDataStreamProvider(encryptionKey, _configurationSettings.AttachmentRepositoryFolder, 4096, instanceId, attachmentId);
                }
                else
                {
                    provider = new LocalFilenameMultipartFormDataStreamProvider(_configurationSettings.AttachmentRepositoryFolder, 4096, instanceId, attachmentId);
                }

                // Code after the await uses only captured fields and the provider, not the request
                // context, so it need not resume on the original context.
                await Request.Content.ReadAsMultipartAsync(provider).ConfigureAwait(false);
                return _configurationSettings.AttachmentRepositoryFolder + "/" + provider.GetFileName();
            });

            string encryptValue = null;
            // The header is optional, and encryptValue stays null when it is absent.
            // SingleOrDefault throws if the header carries more than one value.
            if (Request.Headers.Contains("X-edoc-api-meta"))
                encryptValue = Request.Headers.GetValues("X-edoc-api-meta").SingleOrDefault();
            return _instanceApi.SaveInstanceAttachment(attachmentId, getFileName, encryptValue);
        }


        [AcceptVerbs("GET", "POST")]
        [Route("{customerId}/instances/deleteattachment")]
        public Task<Result> DeleteAttachment(string attachmentId, string customerId)
        {
            // Only the customerId and attachmentId are forwarded; no user identity or token is
            // passed.
            return _instanceApi.DeleteInstanceAttachment(customerId, attachmentId);
        }
    }
}
