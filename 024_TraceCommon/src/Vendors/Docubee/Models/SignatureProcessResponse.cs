/*
 * Deserialized reply of StartSignatureProcess, StartAdhocSignatureProcess and GetSignatureProcess;
 * the JsonProperty names map Docubee's camelCase keys, and fields missing from a reply stay null.
 * Signers lists each signer's status and contact methods.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Trace.Common.Vendors.Docubee.Models
{
	public class SignatureProcessResponse
	{
		public SignatureProcessResponse()
		{
		}

		[JsonProperty(PropertyName = "processId")]
		public string ProcessId { get; set; }

		[JsonProperty(PropertyName = "tenantId")]
		public string TenantId { get; set; }

		[JsonProperty(PropertyName = "documentId")]
		public string DocumentId { get; set; }

		[JsonProperty(PropertyName = "status")]
		public string Status { get; set; }

		[JsonProperty(PropertyName = "processName")]
		public string ProcessName { get; set; }

		[JsonProperty(PropertyName = "signers")]
		public List<SignatureProcessSigner> Signers { get; set; }
	}
}
