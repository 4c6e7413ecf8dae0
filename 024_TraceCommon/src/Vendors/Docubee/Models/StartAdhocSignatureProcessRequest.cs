/*
 * Input to StartAdhocSignatureProcess: DocumentId and at least one signer are required; the
 * hospital name goes into the email subject, SupportEmail into the message, and FieldData into
 * mappedData.
 */
using System.Collections.Generic;

namespace Trace.Common.Vendors.Docubee.Models
{
	public class StartAdhocSignatureProcessRequest
	{
		public string DocumentId { get; set; }
		public List<AdhocSignatureProcessSigner> Signers { get; set; }

		public string SubmittingHospitalName { get; set; }
		public string SupportEmail { get; set; }

		public Dictionary<string, string> FieldData { get; set; }
	}
}
