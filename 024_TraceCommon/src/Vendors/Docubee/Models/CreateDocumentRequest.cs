/*
 * Input to DocubeeApi.CreateDocument; FileBytes, FileName and ContentType are required, and
 * Collection defaults to "default".
 */
namespace Trace.Common.Vendors.Docubee.Models
{
	public class CreateDocumentRequest
	{
		public string FileName { get; set; }
		public byte[] FileBytes { get; set; }
		public string ContentType { get; set; }
		public string Collection { get; set; } = "default";
	}
}
