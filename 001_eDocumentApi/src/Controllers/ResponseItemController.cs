/*
 * Returns instance PDFs as HTTP responses, along two paths. An app path authenticates by an app
 * token read from the request and hands the lookup to the instance API by external reference id. A
 * token-authenticated path builds a core-service request for the friendly PDF of a reference
 * number, acting as the hashed API user, and streams the bytes back as a file download. Caching is
 * turned off for the whole controller.
 */
using eDocument.Api.Core.Handlers;
using eDocument.Api.Core.Handlers.Instance;
using eDocument.Api.Filters;
using eDocument.Core.Applicative;
using eDocument.Core.Web;
using eDocument.Core.Web.Filters;
using eDocument.Model;
using eDocument.Server;
using eDocument.Server.Model.Requests;
using eDocument.Server.Model.Responses;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Http;
using SubmitUser = eDocument.Model.SubmitUser;

namespace eDocument.Api.Controllers {
	[CacheControl(false)]
	public class ResponseItemController : ApiController {
		private readonly CoreService _service;
		private readonly IApiUserProvider _userProvider;
		private readonly IInstanceApi _instanceApi;
		private static readonly global::Common.Logging.ILog Log = global::Common.Logging.LogManager.GetLogger(typeof(ResponseItemController).FullName);

		public ResponseItemController(IApiUserProvider userProvider, IInstanceApi instanceApi) {
			_userProvider = userProvider;
			_instanceApi = instanceApi;
			_service = new CoreService();
		}

        [AcceptVerbs("GET")]
        [Route("{customerUsername}/app/instances/pdf/{externalRefId}")]
        public async Task<HttpResponseMessage> AppGetPdf(string customerUsername, string externalRefId) {
            string message = null;

            // The token is read by the shared helper on InstancesController; a missing or blank
            // token ends the call with 403 before the instance API is reached.
            var appToken = InstancesController.GetAppToken(Request);
            if (string.IsNullOrWhiteSpace(appToken)) {
                return Request.CreateErrorResponse(HttpStatusCode.Forbidden, message);
            }

            // ConfigureAwait(false) lets the rest of the method run without the request's
            // synchronisation context.
            var result = await _instanceApi.AppGetInstancePdf(customerUsername, appToken, externalRefId).ConfigureAwait(false);
            return result.ToHttpResponseMessage(Request);
        }

		[AcceptVerbs("GET")]
		[Route("{customerId}/instances/pdf/{id}")]
		[TokenAuthenticationFilter(useTransaction: true)]
		public HttpResponseMessage GetPdf(string customerId, string id) {
			// The user resolved by the authentication filter is identified to the core service
			// only by its hashed id, passed as the submit user's name.
			string hashedUserId = _userProvider.GetApiUser(ActionContext).IdHashed;
			var request = _service.CreateRequest<GetInstanceFriendlyPdfRequest>(customerId);
			request.ReferenceNumber = id;
			// EnableForSaved is set so a PDF can also be produced for an instance that has only
			// been saved.
			request.EnableForSaved = true;
			request.SubmitUser = new SubmitUser() {
				Username = hashedUserId,
			};

			GetInstanceFriendlyPdfResponse response = _service.GetInstanceFriendlyPdf(request);
			if (!response.IsSuccess) {
				return Request.CreateResponse(HttpStatusCode.BadRequest, JsonStatusResponse.FromResponse(response));
			}
			// The PDF bytes are sent as a generic binary attachment named after the reference
			// number the service returned, for example "R123.pdf".
			HttpResponseMessage result = new HttpResponseMessage(HttpStatusCode.OK);
			result.Content = new ByteArrayContent(response.FriendlyPdfBinary);
			result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
			result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") {
				FileName = $"{response.ReferenceNumber}.pdf",
			};
			return result;
		}
	}
}
