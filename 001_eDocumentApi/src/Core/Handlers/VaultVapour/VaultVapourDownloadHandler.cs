using System;
using System.Linq;
using System.Net;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers.Template;
using eDocument.Core.Applicative;
using eDocument.Core.Model;
using eDocument.Core.ResponseGen;
using eDocument.Server.BLL.AbstractionLayer;
using eDocument.Server.Model.Responses;

namespace eDocument.Api.Core.Handlers.VaultVapour
{
    /// <summary>The printable PDF of a model the vault or a Vapour agent holds and posts.</summary>
    public class VaultVapourDownloadHandler : IApiService
    {
        private readonly GetTemplateHandler _getTemplateHandler;

        public VaultVapourDownloadHandler(GetTemplateHandler getTemplateHandler)
        {
            _getTemplateHandler = getTemplateHandler;
        }

        /// <summary>
        /// The PDF of the model with the form of its template version as shown at the endpoint (none: where its case is),
        /// texts in the model's culture.
        /// </summary>
        public byte[] DownloadPdfHelper(string customerUsername, CoreModel model, string endpoint)
        {
            GetTemplateResponse template = _getTemplateHandler.GetTemplate(model.eDocumentTemplateVersionID.ToString(), customerUsername, model.ReferenceNumber,
                false, false, endpoint);
            if (!template.IsSuccess) throw new ApiException(HttpStatusCode.NotFound, template.Message);

            model.Meta.TryGetValue("culture", out string culture);
            CultureResource texts = CultureResource.Find(template.Resources, culture) ?? template.Resources?.FirstOrDefault();
            using (ServerPropertyLayerManager.CreateScope(template.CurrentEndpointName))
                return InstancePdf.Create(template.Form, model, model.ReferenceNumber, texts);
        }
    }
}
