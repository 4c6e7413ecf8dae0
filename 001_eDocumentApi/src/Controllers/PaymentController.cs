/*
 * Works out the payment amount for a submitted form. The JSON body names a template version and a
 * reference id. The matching template is loaded for the route's customer. Inside a scope named
 * after the template's current endpoint, the body is deserialized against the template's form,
 * with the RSA key from the key store passed along. The amount is worked out from that model and
 * returned as Norwegian-formatted text.
 */
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Web.Http;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers.Template;
using eDocument.Api.Filters;
using eDocument.Controls;
using eDocument.Core.Model;
using eDocument.Integration.Dibs;
using eDocument.Server.BLL.AbstractionLayer;
using eDocument.Server.Model.Responses;
using Newtonsoft.Json.Linq;
using static eDocument.Core.Model.CoreModel;

namespace eDocument.Api.Controllers
{
    [CacheControl(false)]
    public class PaymentController : ApiController
    {
        private readonly RSACryptoServiceProvider _privateKey;
        private readonly GetTemplateHandler _getTemplateHandler;

        public PaymentController(GetTemplateHandler getTemplateHandler, ICoreModelKeyStore coreModelKeyStore)
        {
            _getTemplateHandler = getTemplateHandler;
            // The key is fetched once, when the controller is built, and reused for every
            // deserialization this instance does.
            _privateKey = coreModelKeyStore.GetKey();
        }

        [AcceptVerbs("POST")]
        [Route("{customerId}/payment/amount")]
        public HttpResponseMessage GetAmount([FromBody] JObject json, string customerId)
        {
            // Both ids are read from the raw body by the statically imported CoreModel helpers,
            // before any template is known.
            string templateId = GetTemplateVersionIdFromJsonModel(json);
            string refId = GetRefIdFromJsonModel(json);

            var template = _getTemplateHandler.GetTemplate(templateId, customerId, refId, false, false, null);

            // The scope stays open until the response is created, so deserialization and the
            // amount calculation both run inside it.
            using (ServerPropertyLayerManager.CreateScope(template.CurrentEndpointName))
            {
                var coreModel = JsonDeserialize(json, template.Form, _privateKey, null);

                var amount = PaymentInfo.GetAmount(template.Form, coreModel);

                // "N2" with the nb-NO culture gives two decimals, digit grouping and a decimal
                // comma, so 1234.5 becomes "1 234,50".
                var amountResponse = amount.ToString("N2", new CultureInfo("nb-NO"));

                return Request.CreateResponse(HttpStatusCode.OK, amountResponse);
            }
        }
    }
}
