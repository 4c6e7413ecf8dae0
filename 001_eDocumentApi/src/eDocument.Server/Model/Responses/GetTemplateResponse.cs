using System.Collections.Generic;
using eDocument.Api.Core.Handlers.Template;
using eDocument.Core.Applicative;
using eDocument.DOM;
using Newtonsoft.Json.Linq;

namespace eDocument.Server.Model.Responses
{
    public class GetTemplateResponse : ResponseBase, IResourceContainerResponse
    {
        public eDoc Form { get; set; }

        /// <summary>The form's JSON with the property layer applied; only when asked for.</summary>
        public JObject TemplateJson { get; set; }

        /// <summary>The template record; only when asked for.</summary>
        public eDocumentTemplate eDocumentTemplate { get; set; }

        /// <summary>The property layer (workflow endpoint) the form is to be read with; empty for the form's own.</summary>
        public string CurrentEndpointName { get; set; }

        public List<CultureResource> Resources { get; set; }
        IEnumerable<CultureResource> IResourceContainerResponse.Resources => Resources;
    }
}
