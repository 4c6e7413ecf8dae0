using System;

namespace eDocument.Server.Model
{
    /// <summary>A template version as the server hands it out.</summary>
    public class eDocumentTemplate
    {
        public Guid eDocumentTemplateID { get; set; }
        public Guid eDocumentTemplateVersionID { get; set; }
        public Guid CustomerId { get; set; }
        public string FormId { get; set; }
        public string Name { get; set; }
    }
}
