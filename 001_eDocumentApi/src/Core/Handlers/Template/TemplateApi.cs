using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers.Designer;
using eDocument.Api.Core.Handlers.Document;
using eDocument.Core.Applicative;
using eDocument.Core.Service;
using eDocument.Model;
using eDocument.Server;
using eDocument.Server.Model.Responses;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Template
{
    /// <summary>A customer's templates: the list, and one template (its current version) as JSON, as text and as PDF. No template is 406.</summary>
    public class TemplateApi : ITemplateApi, IApiService
    {
        private readonly GetActiveTemplatesForCustomerHandler _getActiveTemplatesHandler;
        private readonly GetTemplateHandler _getTemplateHandler;
        private readonly FriendlyPdfGeneratorHandler _friendlyPdfGeneratorHandler;
        private readonly IDbFactory _dbFactory;

        public TemplateApi(GetActiveTemplatesForCustomerHandler getActiveTemplatesHandler, GetTemplateHandler getTemplateHandler,
            FriendlyPdfGeneratorHandler friendlyPdfGeneratorHandler, IDbFactory dbFactory)
        {
            _getActiveTemplatesHandler = getActiveTemplatesHandler;
            _getTemplateHandler = getTemplateHandler;
            _friendlyPdfGeneratorHandler = friendlyPdfGeneratorHandler;
            _dbFactory = dbFactory;
        }

        public Task<GetActiveTemplatesForCustomerHandler.Result> GetActiveTemplates(string customerUsername, string culture)
        {
            return Task.FromResult(_getActiveTemplatesHandler.Get(customerUsername, culture));
        }

        public Task<AttachmentResult<byte[]>> GetTemplatePdf(string customerUsername, string id, string culture)
        {
            GetTemplateResponse template = _getTemplateHandler.GetTemplate(id, customerUsername, null, latest: true);
            if (!template.IsSuccess) return Task.FromResult(new AttachmentResult<byte[]>(HttpStatusCode.NotAcceptable, template.Message));

            eDocument.Model.Customer customer;
            eDocument.Model.Template record;
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                customer = db.Customers.Single(c => c.Id == template.eDocumentTemplate.CustomerId);
                record = db.Templates.Single(t => t.Id == template.eDocumentTemplate.eDocumentTemplateID);
            }
            byte[] pdf = _friendlyPdfGeneratorHandler.GeneratePdf(template.Form, customer, record, template.eDocumentTemplate.eDocumentTemplateVersionID, culture);
            return Task.FromResult(new AttachmentResult<byte[]>(pdf, $"{record.FormId}.pdf", "application/pdf"));
        }

        public Task<Result<JObject>> GetTemplateJson(string customerUsername, string id, bool isPreview, string propertyLayer, string refId, string culture)
        {
            if (isPreview)
            {
                GetPreviewResponse preview = _getTemplateHandler.GetPreview(new CoreService(), id, customerUsername);
                return Task.FromResult(preview.IsSuccess
                    ? new Result<JObject>(GetTemplateHandler.ApplyPropertyLayer(preview.eDocumentPreview.FormJson, propertyLayer))
                    : new Result<JObject>(HttpStatusCode.NotAcceptable, preview.Message));
            }
            GetTemplateResponse template = _getTemplateHandler.GetTemplate(id, customerUsername, refId, latest: true, propertyLayer: propertyLayer);
            return Task.FromResult(template.IsSuccess
                ? new Result<JObject>(template.TemplateJson)
                : new Result<JObject>(HttpStatusCode.NotAcceptable, template.Message));
        }

        /// <summary>The template as text (see <see cref="TemplateDslWriter"/>), captions in the template's first culture.</summary>
        public Task<Result<string>> GetTemplateDsl(string customerUsername, string id, Uri requestUri)
        {
            GetTemplateResponse template = _getTemplateHandler.GetTemplate(id, customerUsername, null, latest: true);
            if (!template.IsSuccess) return Task.FromResult(new Result<string>(HttpStatusCode.NotAcceptable, template.Message));
            CultureResource resource = template.Resources.FirstOrDefault();
            return Task.FromResult(new Result<string>(TemplateDslWriter.Write(template.Form, key => resource?.Get(key) ?? key, requestUri)));
        }
    }
}
