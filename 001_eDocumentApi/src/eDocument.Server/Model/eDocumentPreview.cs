using System;
using eDocument.DOM;
using Newtonsoft.Json.Linq;

namespace eDocument.Server.Model
{
    /// <summary>A form the designer shows before it is saved as a template version.</summary>
    public class eDocumentPreview
    {
        public Guid eDocumentPreviewID { get; set; }
        public JObject FormJson { get; set; }
        public eDoc Form { get; set; }
    }
}
