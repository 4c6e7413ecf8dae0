/*
 * AdhocSignatureProcessSigner is input to StartAdhocSignatureProcess: Name becomes label and id
 * unless fromTemplate is set, ContactMethod "email" or "sms" decides where ContactValue goes, and
 * Password is sent as secondary authentication. SignatureProcessSigner is read from replies, with
 * its keys set by the JsonProperty names.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Trace.Common.Vendors.Docubee.Models
{
	public class AdhocSignatureProcessSigner
	{
		public string SignerType { get; set; }
		public string Name { get; set; }
		public string ContactMethod { get; set; }
		public string ContactValue { get; set; }
		public string Password { get; set; }
	}

	public class SignatureProcessSigner
	{
		public SignatureProcessSigner()
		{
		}

		[JsonProperty(PropertyName = "label")]
		public string Label { get; set; }

		[JsonProperty(PropertyName = "email")]
		public string Email { get; set; }

		[JsonProperty(PropertyName = "status")]
		public string Status { get; set; }

		[JsonProperty(PropertyName = "contactMethod")]
		public List<SignatureProcessSignerContactMethod> ContactMethod { get; set; }
	}
}
