/*
 * Reads the documentId field of the CreateDocument reply, the id later calls take.
 */
using Newtonsoft.Json;

namespace Trace.Common.Vendors.Docubee.Models
{
	public class CreateDocumentResponse
	{
		[JsonProperty(PropertyName = "documentId")]
		public string DocumentId { get; set; }
	}
}
