using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using eDocument.Api.Core.Handlers;
using eDocument.Api.Core.Handlers.Document;
using eDocument.Api.Core.Handlers.Template;
using eDocument.Api.Filters;
using eDocument.Core.Service;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Controllers
{
    /// <summary>
    /// Thin pass-through to ITemplateApi. Each action returns the handler's task directly without
    /// awaiting it.
    /// </summary>
    [ApiFilter]
    public sealed class TemplatesController : ApiController
    {
        private readonly ITemplateApi _templateApi;

        public TemplatesController(ITemplateApi templateApi)
        {
            this._templateApi = templateApi;
        }

        /// <summary>
        /// Retrieves all templates of the specified type for the customer. If no id was provided,
        /// all active templates of the specified type are returned.
        /// </summary>
        /// <param name="customerUsername"></param>
        /// <param name="culture">Two-letter ISO code of document views language</param>
        [HttpGet]
        [Route("{customerUsername}/templates")]
        public Task<GetActiveTemplatesForCustomerHandler.Result> Get(string customerUsername, string culture = null)
        {
            // A null culture is passed through unchanged.
            return _templateApi.GetActiveTemplates(customerUsername, culture);
        }

        /// <summary>
        /// Retrieves the pdf version of a template or 406 if no template was found
        /// </summary>
        /// <param name="customerUsername"></param>
        /// <param name="id"></param>
        /// <param name="culture">Two-letter ISO code of document views language</param>
        [HttpGet]
        [Route("{customerUsername}/templates/pdf/{id}/{culture}")]
        public Task<AttachmentResult<byte[]>> GetPdfTemplate(string customerUsername, string id, string culture)
        {
            return _templateApi.GetTemplatePdf(customerUsername, id, culture);
        }

        /// <summary>
        /// Retrieves the latest version of the specified template or 406 if no template was found
        /// </summary>
        /// <param name="customerUsername"></param>
        /// <param name="id"></param>
        /// <param name="isPreview"></param>
        /// <param name="propertylayer">If set to 'default', we override if there is no custom properties in custom group</param>
        /// <param name="refId">Settes in anvisa insert sheet and is used on view page to fetch some table data.</param>
        /// <param name="culture">Two-letter ISO code of document views language</param>
        [HttpGet]
        [Route("{customerUsername}/templates/{id}")]
        public Task<Result<JObject>> GetTemplateById(string customerUsername, string id, bool isPreview = false, string propertylayer = null, string refId = null, string culture = null)
        {
            return _templateApi.GetTemplateJson(customerUsername, id, isPreview, propertylayer, refId, culture);
        }

        /// <summary>
        /// Shares its route with GetTemplateById. Web API picks this action only when the query
        /// string carries dsl, because that parameter has no default.
        /// </summary>
        [HttpGet]
        [Route("{customerUsername}/templates/{id}")]
        public Task<Result<string>> GetTemplateDslById(string customerUsername, string id, bool dsl)
        {
            // The full request URI goes to GetTemplateDsl, query string included.
            return _templateApi.GetTemplateDsl(customerUsername, id, this.Request.RequestUri);
        }
    }
}
