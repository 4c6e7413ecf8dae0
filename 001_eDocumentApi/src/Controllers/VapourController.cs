/*
 * Exposes HTTP endpoints for vapour clients. A client is identified by the X-edoc-apiToken request
 * header and can fetch bundles, forms, XML, XSL, XSL parameters, JSON, PDFs and attachment lists,
 * or confirm and reject pending processes. One admin endpoint disconnects a client. Most actions
 * read only the token header and, where present, the raw request body as a string, then pass both
 * to a handler for that endpoint and wrap its result in a response with a fixed content type.
 * DisconnectVapourClient and DownloadXsl instead open their own database context, and the static
 * authentication and box-authorization helpers can be called without a controller instance.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using System.Xml;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers;
using eDocument.Api.Core.Handlers.Vapour;
using eDocument.Api.Filters;
using eDocument.Core.Web.Filters;
using eDocument.DOM;
using eDocument.Model;
using eDocument.Server.BLL;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Controllers
{
    /// <summary>
    /// No route prefix is declared on the class, so each action carries its full route; the vapour
    /// routes start with vapour/, while the disconnect route is scoped under a customer username.
    /// </summary>
    [CacheControl(false)]
    public class VapourController : ApiController
    {
        /// <summary>
        /// Used only by DownloadXsl, which loads an XSL document by id after checking the token
        /// itself.
        /// </summary>
        private readonly XslRepository _xslRepositoryBll;
        /// <summary>
        /// Used only by DisconnectVapourClient to resolve the customer from the URL username before
        /// any client record is read.
        /// </summary>
        private readonly AdminAuthorizeHandler _adminAuthorizeHandler;
        /// <summary>
        /// Each use creates a context inside a using block, so no context outlives the action that
        /// opened it.
        /// </summary>
        private readonly IDbFactory _dbFactory;
        /// <summary>
        /// Marks a client's connection as stopped in the database and notifies that connection, in
        /// that order.
        /// </summary>
        private readonly IVapourHub _vapourHub;

        /// <summary>
        /// One handler per endpoint; each receives the raw apiToken and request body, so the
        /// controller itself performs no token check for these endpoints.
        /// </summary>
        private readonly DownloadBundleHandler _downloadBundleHandler;
        private readonly DownloadFormHandler _downloadFormHandler;
        private readonly ReplaceWithFieldValuesHandler _replaceWithFieldValuesHandler;
        private readonly ConfirmPendingProcessHandler _confirmPendingProcessHandler;
        private readonly RejectPendingProcessHandler _rejectPendingProcessHandler;
        private readonly DownloadXmlHandler _downloadXmlHandler;
        private readonly GetAttachmentListHandler _getAttachmentListHandler;
        private readonly DownloadJsonHandler _downloadJsonHandler;
        private readonly DownloadPdfHandler _downloadPdfHandler;
        private readonly DownloadXslParamsHandler _downloadXslParams;

        /// <summary>
        /// Every dependency is supplied here and stored without null checks, so each handler type
        /// must be constructible by whatever builds the controller.
        /// </summary>
        public VapourController(XslRepository xslRepositoryBll, AdminAuthorizeHandler adminAuthorizeHandler, IDbFactory dbFactory, IVapourHub vapourHub, DownloadBundleHandler downloadBundleHandler, DownloadFormHandler downloadFormHandler, ReplaceWithFieldValuesHandler replaceWithFieldValuesHandler, ConfirmPendingProcessHandler confirmPendingProcessHandler, RejectPendingProcessHandler rejectPendingProcessHandler, DownloadXmlHandler downloadXmlHandler, GetAttachmentListHandler getAttachmentListHandler, DownloadJsonHandler downloadJsonHandler, DownloadPdfHandler downloadPdfHandler, DownloadXslParamsHandler downloadXslParams)
        {
            _xslRepositoryBll = xslRepositoryBll;
            _adminAuthorizeHandler = adminAuthorizeHandler;
            _dbFactory = dbFactory;
            _vapourHub = vapourHub;

            _downloadBundleHandler = downloadBundleHandler;
            _downloadFormHandler = downloadFormHandler;
            _replaceWithFieldValuesHandler = replaceWithFieldValuesHandler;
            _confirmPendingProcessHandler = confirmPendingProcessHandler;
            _rejectPendingProcessHandler = rejectPendingProcessHandler;
            _downloadXmlHandler = downloadXmlHandler;
            _getAttachmentListHandler = getAttachmentListHandler;
            _downloadJsonHandler = downloadJsonHandler;
            _downloadPdfHandler = downloadPdfHandler;
            _downloadXslParams = downloadXslParams;
        }

        /// <summary>
        /// Requires token authentication through the filter, then admin authorization for the
        /// customer; Single throws when no client with that id belongs to the customer, so another
        /// customer's client cannot be disconnected through this route.
        /// </summary>
        [AcceptVerbs("GET")]
        [Route("{customerUsername}/vapour/client/disconnect")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage DisconnectVapourClient(string customerUsername, string clientId)
        {
            var customer = _adminAuthorizeHandler.Authorize(customerUsername);
            using (var db = _dbFactory.CreateDbContext())
            {
                // new Guid throws FormatException for a malformed clientId and
                // ArgumentNullException when the query parameter is absent.
                var clientGuid = new Guid(clientId);
                var vapourClient = db.VapourClients.Where(client => client.CustomerId == customer.Id && client.Id == clientGuid)
                    .OrderBy(client => client.Name)
                    .Single();

                // Captured into a local before the hub updates the entity, so the later
                // notification uses the connection id the client held when the request arrived.
                string connectionId = vapourClient.ConnectionId;
                // A blank connection id means no live connection, so both the stopped marker and
                // the notification are skipped and only SaveChanges runs.
                if (!string.IsNullOrWhiteSpace(connectionId))
                    _vapourHub.SetConnectionAsStoppedInDatabase(vapourClient);

                // Saved before notifying, so the client is told to disconnect only after the
                // stopped state is persisted; if SaveChanges throws, no notification is sent.
                db.SaveChanges();

                if (!string.IsNullOrWhiteSpace(connectionId))
                    _vapourHub.NotifyClientOfDisconnect(connectionId);

                return Request.CreateResponse(HttpStatusCode.OK);
            }
        }


        /// <summary>
        /// Three outcomes: a missing or blank header gives false with a null client; an unknown
        /// token gives true with a null client and a 401; a match gives true with the client and no
        /// error. Callers therefore test client for null rather than the return value alone.
        /// </summary>
        internal static bool AuthenticateVapourClient(EdocContext db, out VapourClient client, out HttpResponseMessage errorResponse, HttpRequestMessage request)
        {
            IEnumerable<string> apiTokenValues;
            // TryGetValues avoids an exception when the header is absent; if the header repeats,
            // only its first value is used.
            var apiToken = request.Headers.TryGetValues("X-edoc-apiToken", out apiTokenValues) ? apiTokenValues?.FirstOrDefault() : null;
            client = null;
            errorResponse = null;
            if (String.IsNullOrWhiteSpace(apiToken))
            {
                errorResponse = request.CreateErrorResponse(HttpStatusCode.Unauthorized, "no apiToken header");
                return false;
            }

            // SingleOrDefault returns null when no client has this token and throws if two clients
            // share it.
            client = db.VapourClients
                .Where(vapourClient => vapourClient.Token == apiToken)
                .SingleOrDefault();

            if (client == null)
            {
                errorResponse = request.CreateErrorResponse(HttpStatusCode.Unauthorized, "invalid apiToken");
                return true; // Because if the client's apiToken is invalid, authentication has officially FAILED rather than "INDETERMINATE".
            }

            return true; // Authentication success
        }

        /// <summary>
        /// Public form that turns a failed authorization into an exception carrying the error's
        /// reason phrase, so callers can treat a true return as success.
        /// </summary>
        public static bool AuthorizeVapourClientOnBox(FormBox box, VapourClient client)
        {
            HttpResponseMessage authorizeError;
            if (!AuthorizeVapourClientOnBox(box, client, out authorizeError))
                throw new Exception(authorizeError.ReasonPhrase);

            return true;
        }

        /// <summary>
        /// Throws when the box has no vapour client configured or is bound to a different client;
        /// on success it clears authorizeError and returns true.
        /// </summary>
        private static bool AuthorizeVapourClientOnBox(FormBox box, VapourClient client, out HttpResponseMessage authorizeError)
        {
            if (!box.VapourClientId.HasValue)
                throw new Exception("box is not configured to use vapour.");

            // HasValue was checked above, so this comparison fails only when the box is bound to
            // another client.
            if (box.VapourClientId != client.Id)
                throw new Exception("vapour client not authorized on given box.");

            // Success
            authorizeError = null;
            return true;
        }

        /// <summary>
        /// isPending comes from the query string, defaults to false, and is passed unchanged to the
        /// handler with the unparsed body.
        /// </summary>
        [AcceptVerbs("POST")]
        [Route("vapour/pendingProcesses/{pendingProcessId}/reject")]
        public async Task<HttpResponseMessage> RejectPendingProcess(Guid pendingProcessId, bool isPending = false)
        {
            // GetValues throws when the header is absent, so the null-conditional only guards a
            // null result; the body is read whole as a string.
            var apiToken = Request.Headers.GetValues("X-edoc-apiToken")?.FirstOrDefault();
            var postData = await Request.Content.ReadAsStringAsync().ConfigureAwait(false);

            _rejectPendingProcessHandler.RejectPendingProcess(pendingProcessId, isPending, postData, apiToken);

            return Request.CreateResponse(HttpStatusCode.OK);
        }

        [AcceptVerbs("POST")]
        [Route("vapour/pendingProcesses/{pendingProcessId}/confirm")]
        public async Task<HttpResponseMessage> ConfirmPendingProcess(Guid pendingProcessId)
        {
            var apiToken = Request.Headers.GetValues("X-edoc-apiToken")?.FirstOrDefault();
            var postData = await Request.Content.ReadAsStringAsync().ConfigureAwait(false);

            _confirmPendingProcessHandler.ConfirmPendingProcess(pendingProcessId, postData, apiToken);

            return Request.CreateResponse(HttpStatusCode.OK);
        }

        [AcceptVerbs("GET")]
        [Route("vapour/bundles/download")]
        public HttpResponseMessage DownloadBundle()
        {
            var apiToken = Request.Headers.GetValues("X-edoc-apiToken")?.FirstOrDefault();
            // Single throws when the bundle token header is missing or appears more than once.
            var bundleToken = Request.Headers.GetValues("X-edoc-bundleToken").Single();

            var bundle = _downloadBundleHandler.GetBundle(bundleToken, apiToken);
            
            // The bundle is serialized through content negotiation, so its wire format follows the
            // request's Accept header.
            return Request.CreateResponse(HttpStatusCode.OK, bundle);
        }

        [AcceptVerbs("POST")]
        [Route("vapour/download/attachmentList")]
        public async Task<HttpResponseMessage> GetAttachmentList(Guid pendingProcessId, Guid actionId)
        {
            var apiToken = Request.Headers.GetValues("X-edoc-apiToken")?.FirstOrDefault();
            var postData = await Request.Content.ReadAsStringAsync().ConfigureAwait(false);

            var attachmentList = _getAttachmentListHandler.GetAttachmentList(pendingProcessId, actionId, postData, apiToken);

            return Request.CreateResponse(HttpStatusCode.OK, attachmentList);
        }

        [AcceptVerbs("GET")]
        [Route("vapour/download/form")]
        public HttpResponseMessage DownloadForm(Guid instanceId, bool alwaysReturnBinary = true)
        {
            var apiToken = Request.Headers.GetValues("X-edoc-apiToken")?.FirstOrDefault();

            var formData = _downloadFormHandler.DownloadForm(instanceId, apiToken);

            var response = new HttpResponseMessage(HttpStatusCode.OK);

            // A stored binary takes precedence and is returned as-is, whatever alwaysReturnBinary
            // says.
            if (formData.Binary != null)
            {
                response.Content = new ByteArrayContent(formData.Binary);
                response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            }
            else
            {
                if (alwaysReturnBinary)
                {
                    // The stored JSON is parsed, turned into an eDoc token and binary-serialized,
                    // so callers get the same octet-stream format whichever form was stored.
                    var jo = JObject.Parse(formData.Json);
                    var token = eDoc.JsonDeserialize(jo);
                    var bytes = token.BinarySerialize();
                    response.Content = new ByteArrayContent(bytes);
                    response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                }
                else
                {
                    // Else return it as a clob.
                    response.Content = new StringContent(formData.Json);
                    response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                }
            }

            return response;
        }

        [AcceptVerbs("POST")]
        [Route("vapour/download/xml")]
        public async Task<HttpResponseMessage> DownloadXml(Guid pendingProcessId, Guid actionId)
        {
            var apiToken = Request.Headers.GetValues("X-edoc-apiToken")?.FirstOrDefault();
            // The body holds the field XML string that the handler uses to build the returned
            // document.
            var xmlFieldsString = await Request.Content.ReadAsStringAsync().ConfigureAwait(false);

            var xmlString = _downloadXmlHandler.DownloadXml(pendingProcessId, actionId, xmlFieldsString, apiToken);

            var result = new HttpResponseMessage(HttpStatusCode.OK);
            result.Content = new StringContent(xmlString);
            result.Content.Headers.ContentType = new MediaTypeHeaderValue("text/xml");
            return result;
        }

        [AcceptVerbs("GET")]
        [Route("vapour/download/xsl")]
        public HttpResponseMessage DownloadXsl(Guid xslId)
        {
            using (var db = _dbFactory.CreateDbContext())
            {
                VapourClient client;
                HttpResponseMessage errorResponse;
                // The boolean result is ignored; client is null both when the header is missing
                // and when the token matches nothing, so this one check covers both failures and
                // returns the helper's 401.
                AuthenticateVapourClient(db, out client, out errorResponse, Request);
                if (client == null)
                    return errorResponse;
            }
            // The context is already disposed here; the XSL is loaded by id alone and returned as
            // its outer XML.
            XmlDocument xslAsXmlDocument = _xslRepositoryBll.GetXslFileAsXmlDocument(xslId);

            var result = new HttpResponseMessage(HttpStatusCode.OK);
            result.Content = new StringContent(xslAsXmlDocument.OuterXml);
            result.Content.Headers.ContentType = new MediaTypeHeaderValue("text/xml");
            return result;
        }

        [AcceptVerbs("POST")]
        [Route("vapour/download/xslParams")]
        public async Task<HttpResponseMessage> DownloadXslParams(Guid pendingProcessId, Guid actionId)
        {
            var apiToken = Request.Headers.GetValues("X-edoc-apiToken")?.FirstOrDefault();

            var xslParametersString = await Request.Content.ReadAsStringAsync().ConfigureAwait(false);

            // The result object is serialized by content negotiation, like the bundle download.
            var paramsObject =  _downloadXslParams.DownloadXslParams(pendingProcessId, actionId, xslParametersString, apiToken);

            return Request.CreateResponse(HttpStatusCode.OK, paramsObject);
        }

        [AcceptVerbs("POST")]
        [Route("vapour/util/replaceText")]
        public async Task<HttpResponseMessage> ReplaceWithFieldValues(string customerId, Guid pendingProcessId, string text)
        {
            var apiToken = Request.Headers.GetValues("X-edoc-apiToken")?.FirstOrDefault();

            var xmlFieldsString = await Request.Content.ReadAsStringAsync().ConfigureAwait(false);

            var newText = _replaceWithFieldValuesHandler.ReplaceWithFieldValues(text, xmlFieldsString, customerId, pendingProcessId, apiToken);

            var response = new HttpResponseMessage(HttpStatusCode.OK);
            // Returned as UTF-8 plain text rather than through negotiation, so the caller receives
            // exactly the string the handler produced.
            response.Content = new StringContent(newText, Encoding.UTF8, "text/plain");
            return response;
        }

        [AcceptVerbs("POST")]
        [Route("vapour/download/pdf")]
        public async Task<HttpResponseMessage> DownloadPdf(Guid pendingProcessId, int apiEndpointVersion = 1)
        {
            var apiToken = Request.Headers.GetValues("X-edoc-apiToken")?.FirstOrDefault();
            var postData = await Request.Content.ReadAsStringAsync().ConfigureAwait(false);

            byte[] pdf = _downloadPdfHandler.DownloadPdf(pendingProcessId, apiEndpointVersion, postData, apiToken);

            var result = new HttpResponseMessage(HttpStatusCode.OK);
            result.Content = new ByteArrayContent(pdf);
            result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            return result;
        }

        [AcceptVerbs("POST")]
        [Route("vapour/download/json")]
        public async Task<HttpResponseMessage> DownloadJson(Guid pendingProcessId)
        {
            var apiToken = Request.Headers.GetValues("X-edoc-apiToken")?.FirstOrDefault();
            var xmlFieldsString = await Request.Content.ReadAsStringAsync().ConfigureAwait(false);

            // The body is field XML, and the handler returns the JSON as a string, which is sent
            // with a text/json content type.
            var json = _downloadJsonHandler.DownloadJson(pendingProcessId, xmlFieldsString, apiToken);

            var result = new HttpResponseMessage(HttpStatusCode.OK);
            result.Content = new StringContent(json);
            result.Content.Headers.ContentType = new MediaTypeHeaderValue("text/json");
            return result;
        }
    }
}
