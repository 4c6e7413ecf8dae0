using System;
using System.Threading.Tasks;
using eDocument.Api.Core.Handlers.Document;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Template
{
    /// <summary>The templates a customer offers.</summary>
    public interface ITemplateApi
    {
        Task<GetActiveTemplatesForCustomerHandler.Result> GetActiveTemplates(string customerUsername, string culture);
        Task<AttachmentResult<byte[]>> GetTemplatePdf(string customerUsername, string id, string culture);
        Task<Result<JObject>> GetTemplateJson(string customerUsername, string id, bool isPreview, string propertyLayer, string refId, string culture);
        Task<Result<string>> GetTemplateDsl(string customerUsername, string id, Uri requestUri);
    }
}
