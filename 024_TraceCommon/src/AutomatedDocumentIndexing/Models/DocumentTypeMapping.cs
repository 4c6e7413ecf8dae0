namespace Trace.Common.AutomatedDocumentIndexing.Models
{
    /// <summary>
    /// Maps a document type the classifier returns to the document type name used in Trace.
    /// </summary>
    public class DocumentTypeMapping
    {
        public int Id { get; set; }
        public string ClassifierName { get; set; }
        public string TraceName { get; set; }
    }
}
