/*
 * One contact method of a signer in a signature process reply, with its type, email, status,
 * signerId and taskUrl, each mapped from the camelCase key named in its attribute.
 */
using Newtonsoft.Json;

namespace Trace.Common.Vendors.Docubee.Models
{
	public class SignatureProcessSignerContactMethod
	{
		public SignatureProcessSignerContactMethod()
		{
		}

		[JsonProperty(PropertyName = "type")]
		public string Type { get; set; }

		[JsonProperty(PropertyName = "email")]
		public string Email { get; set; }

		[JsonProperty(PropertyName = "status")]
		public string Status { get; set; }

		[JsonProperty(PropertyName = "taskUrl")]
		public string TaskUrl { get; set; }

		[JsonProperty(PropertyName = "signerId")]
		public string SignerId { get; set; }
	}
}
