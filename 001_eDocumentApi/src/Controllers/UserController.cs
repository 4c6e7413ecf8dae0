/*
 * Serves one token-authenticated GET that returns a customer's user data as JSON. The caller's
 * hashed id, taken from the injected user provider, becomes the username in a request built by a
 * CoreService that each controller instance creates for itself. A failed service result becomes a
 * 500 carrying the service message, and any thrown exception is logged and returned as a 500 with
 * a status body.
 */
using System;
using System.Net;
using System.Web;
using System.Net.Http;
using Common.Logging;
using eDocument.Api.Filters;
using System.Web.Http;
using eDocument.Core;
using eDocument.Core.Web;
using eDocument.Core.Web.Filters;
using eDocument.Server;
using eDocument.Server.BLL.AbstractionLayer;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Controllers
{
    [CacheControl(false)]
    public class UserController : ApiController
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(UserController).FullName);

        private readonly CoreService _service;
        private readonly IApiUserProvider _userProvider;

        public UserController(IApiUserProvider userProvider)
        {
            _userProvider = userProvider;
            _service = new CoreService();
        }

        [AcceptVerbs("GET")]
        [Route("{customerId}/user/data")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage GetUserData(string customerId)
        {
            try
            {
                // The username sent to the service is the authenticated caller's hashed id, never
                // a value taken from the request.
                var username = _userProvider.GetApiUser(ActionContext).IdHashed;
                var request = _service.CreateRequest<GetSubmitUserDataRequest>(customerId);
                request.SubmitUser = new Model.SubmitUser()
                {
                    Username = username
                };

                var response = _service.GetSubmitUserData(request);
                if (!response.IsSuccess)
                    return Request.CreateErrorResponse(HttpStatusCode.InternalServerError, response.Message);

                // Malformed JSON from the service throws here, and the catch below turns that into
                // a 500.
                var json = JObject.Parse(response.Json);
                return Request.CreateResponse(HttpStatusCode.OK, json);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, JsonStatusResponse.FromException(ex));
            }
        }
    }
}
