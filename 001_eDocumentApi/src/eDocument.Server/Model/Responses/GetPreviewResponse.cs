using System.Collections.Generic;
using eDocument.Api.Core.Handlers.Template;
using eDocument.Core.Applicative;

namespace eDocument.Server.Model.Responses
{
    public class GetPreviewResponse : ResponseBase, IResourceContainerResponse
    {
        /// <summary>Never null, also when the preview was not found (then its form is null).</summary>
        public eDocumentPreview eDocumentPreview { get; set; } = new eDocumentPreview();

        public List<CultureResource> Resources { get; set; }
        IEnumerable<CultureResource> IResourceContainerResponse.Resources => Resources;
    }
}
