/*
 * Calls Docubee's v2 REST API to upload and download documents, create field-placement and signing
 * embed URLs, and start, read and delete signature processes. Every request goes through
 * SendAsync, which sets this instance's access token as the Authorization header on one static
 * HttpClient. Every reply except a delete goes through HandleJsonResponse or HandleBinaryResponse,
 * which throw DocubeeException on a non-success status. The documentId from CreateDocument is the
 * DocumentId later requests carry, and the processId of a started process is what the status,
 * delete and signing-embed calls take. Most public methods throw ArgumentNullException before any
 * request when a required input is missing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Trace.Common.Vendors.Docubee.Models;

namespace Trace.Common.Vendors.Docubee
{
	public class DocubeeApi
	{
		/// <summary>
		/// Shared by every instance, so nothing instance-specific is set on it; the token travels
		/// on each request instead.
		/// </summary>
		private static HttpClient HttpClient = new HttpClient();

		private string AccessToken { get; set; }
		private string BaseApiUrl { get; set; }

		/// <summary>
		/// BaseApiUrl is joined to paths as plain text, so a trailing slash on it would give a
		/// doubled slash before api/v2.
		/// </summary>
		public DocubeeApi(string accessToken, string baseApiUrl = "https://docubee.app")
		{
			// IsNullOrWhiteSpace makes empty and blank strings fail the same way as null, each
			// with ArgumentNullException.
			if (string.IsNullOrWhiteSpace(accessToken)) { throw new ArgumentNullException("accessToken", "AccessToken is required."); }
			if (string.IsNullOrWhiteSpace(baseApiUrl)) { throw new ArgumentNullException("baseApiUrl", "BaseApiUrl is required."); }

			this.AccessToken = accessToken;
			this.BaseApiUrl = baseApiUrl;
		}

		public async Task<CreateDocumentResponse> CreateDocument(CreateDocumentRequest request)
		{
			// All four checks run before any network call; Collection is not checked and keeps its
			// "default" value unless the caller changes it.
			if (request == null) { throw new ArgumentNullException("request", "The request cannot be null."); }
			if (request.FileBytes == null || request.FileBytes.Length == 0) { throw new ArgumentNullException("FileBytes", "The request must contain a file."); }
			if (string.IsNullOrWhiteSpace(request.FileName)) { throw new ArgumentNullException("FileName", "The request must contain a filename."); }
			if (string.IsNullOrWhiteSpace(request.ContentType)) { throw new ArgumentNullException("ContentType", "The request must contain a content type."); }

			var url = $"{this.BaseApiUrl}/api/v2/documents";

			// The file goes up as the raw request body rather than as multipart form data; its
			// name and collection travel as custom headers beside the Content-Type.
			var content = new ByteArrayContent(request.FileBytes);
			content.Headers.ContentType = new MediaTypeHeaderValue(request.ContentType);
			content.Headers.Add("filename", request.FileName);
			content.Headers.Add("collection", request.Collection);

			var httpResponse = await SendAsync(HttpMethod.Post, url, content);

			// No request JSON is passed here, so a failure's RequestContent stays null rather than
			// holding the file bytes.
			return await HandleJsonResponse<CreateDocumentResponse>(httpResponse, url);
		}

		public async Task<byte[]> DownloadDocument (string documentId)
		{
			if (string.IsNullOrWhiteSpace(documentId)) { throw new ArgumentNullException("documentId", "Document Id is required."); }

			var url = $"{this.BaseApiUrl}/api/v2/documents/{documentId}";

			var responseMessage = await SendAsync(HttpMethod.Get, url);

			// Returns the document's raw bytes; a non-success status throws DocubeeException
			// carrying the body read as text.
			return await HandleBinaryResponse(responseMessage, url);
		}

		public async Task<CreateEmbedResponse> CreateEmbed(CreateFieldPlacementEmbedRequest request)
		{
			if (request == null) { throw new ArgumentNullException("request", "The request cannot be null."); }
			if (string.IsNullOrWhiteSpace(request.Domain)) { throw new ArgumentNullException("Domain", "The request must contain a domain."); }
			if (string.IsNullOrWhiteSpace(request.DocumentId)) { throw new ArgumentNullException("DocumentId", "The request must contain a document Id."); }
			if (request.Configuration == null) { throw new ArgumentNullException("Configuration", "The request must contain a configuration."); }

			var url = $"{this.BaseApiUrl}/api/v2/embed";

			// Newtonsoft writes anonymous members under their own names, so these lower-case names
			// are the JSON keys; Configuration's inner keys come from its JsonProperty attributes.
			var payload = new
			{
				domain = request.Domain,
				type = "fieldPlacement",
				data = new
				{
					documentId = request.DocumentId,
					configuration = request.Configuration,
					layout = "my_form"
				}
			};

			var content = JsonConvert.SerializeObject(payload);

			var stringContent = new StringContent(content, Encoding.UTF8, "application/json");

			var httpResponse = await SendAsync(HttpMethod.Post, url, stringContent);

			// The serialized JSON is passed on so that a failed call keeps it in
			// DocubeeException.RequestContent.
			return await HandleJsonResponse<CreateEmbedResponse>(httpResponse, url, content);
		}

		public async Task<CreateEmbedResponse> CreateEmbed(CreateSigningEmbedRequest request)
		{
			if (request == null) { throw new ArgumentNullException("request", "The request cannot be null."); }
			if (string.IsNullOrWhiteSpace(request.Domain)) { throw new ArgumentNullException("Domain", "The request must contain a domain."); }
			if (string.IsNullOrWhiteSpace(request.ProcessId)) { throw new ArgumentNullException("ProcessId", "The request must contain a process Id."); }
			if (string.IsNullOrWhiteSpace(request.SignerId)) { throw new ArgumentNullException("SignerId", "The request must contain a signer Id."); }

			var url = $"{this.BaseApiUrl}/api/v2/embed";

			var payload = new
			{
				domain = request.Domain,
				type = "signing",
				data = new
				{
					processId = request.ProcessId,
					signerId = request.SignerId
				}
			};

			var content = JsonConvert.SerializeObject(payload);

			var stringContent = new StringContent(content, Encoding.UTF8, "application/json");

			var httpResponse = await SendAsync(HttpMethod.Post, url, stringContent);

			return await HandleJsonResponse<CreateEmbedResponse>(httpResponse, url, content);
		}

		public async Task<SignatureProcessResponse> StartSignatureProcess(StartSignatureProcessRequest request)
		{
			var url = $"{this.BaseApiUrl}/api/v2/signatures";

			string content;

			// The two payloads match except for mappedData, which is left out entirely when
			// FieldData is null or empty rather than being sent as null or as an empty object.
			// Both define one signer with id "1", reached by embed, with verification off.
			if (request.FieldData == null || request.FieldData.Count == 0)
			{
				var payload = new
				{
					documents = new List<object> {
				new {
					id = request.DocumentId,
					layout = "my_form"
				}},
					signers = new List<object>
				{
				new
				{
					label = "My Signer",
					id = "1",
					primaryContactMethod = new List<object>
					{
						new { type = "embed" }
					},
					verification = false
				}
				},
					name = "Fentelix Signature Process"
				};

				content = JsonConvert.SerializeObject(payload);
			}
			else
			{
				var payload = new
				{
					documents = new List<object> {
				new {
					id = request.DocumentId,
					layout = "my_form"
				}},
					signers = new List<object>
				{
				new
				{
					label = "My Signer",
					id = "1",
					primaryContactMethod = new List<object>
					{
						new { type = "embed" }
					},
					verification = false
				}
				},
					mappedData = request.FieldData,
					name = "Fentelix Signature Process"
				};

				content = JsonConvert.SerializeObject(payload);
			}

			var stringContent = new StringContent(content, Encoding.UTF8, "application/json");

			var httpResponse = await SendAsync(HttpMethod.Post, url, stringContent);

			return await HandleJsonResponse<SignatureProcessResponse>(httpResponse, url, content);
		}

		public async Task<SignatureProcessResponse> GetSignatureProcess(string processId)
		{
			// Reads the process's status endpoint; the reply is deserialized into the same
			// SignatureProcessResponse that the start calls return.
			var url = $"{this.BaseApiUrl}/api/v2/signatures/{processId}/status";

			var httpResponse = await SendAsync(HttpMethod.Get, url);

			return await HandleJsonResponse<SignatureProcessResponse>(httpResponse, url);
		}

		public async Task DeleteSignatureProcess(string processId)
		{
			var url = $"{this.BaseApiUrl}/api/v2/signatures/{processId}";

			// Unlike the other calls, the reply is not passed to a handler, so a non-success
			// status here does not raise DocubeeException.
			await SendAsync(HttpMethod.Delete, url);
		}

		public async Task<SignatureProcessResponse> StartAdhocSignatureProcess(StartAdhocSignatureProcessRequest request, bool fromTemplate = false)
		{
			if (request == null) { throw new ArgumentNullException("request", "The request cannot be null."); }
			if (string.IsNullOrWhiteSpace(request.DocumentId)) { throw new ArgumentNullException("DocumentId", "Document Id is required."); }
			if (request.Signers == null || request.Signers.Count == 0) { throw new ArgumentNullException("Signers", "At least one signer is required."); }

			var url = $"{this.BaseApiUrl}/api/v2/signatures";

			// The link expires seven days from local now. expirationDate sends that moment as UTC
			// with a Z suffix, while the email text prints local time as the month abbreviation
			// followed by a lowercased day and time, so a 4:05PM expiry reads as 4:05pm.
			var expiresOn = DateTime.Now.AddDays(7);

			var payload = new
			{
				documents = new List<object> {
				new {
					id = request.DocumentId,
					layout = "my_form"
				}},
				verification = false,
				expirationDate = expiresOn.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
				signers = request.Signers.Select(s =>
				{
					// With fromTemplate every signer gets label "My Signer" and id "1"; otherwise
					// Name serves as both, so two signers with the same Name share an id.
					var label = fromTemplate ? "My Signer" : s.Name;
					var id = fromTemplate ? "1" : s.Name;

					var contactMethod = new List<object>();

					// Only the field matching ContactMethod is filled: "email" copies ContactValue
					// into email, "sms" puts "+1" in front of it as phone, and any other method
					// leaves both empty. The message quotes the last two characters of Password,
					// so each signer's Password must be non-null with at least two characters or
					// building it throws.
					contactMethod.Add(new
					{
						type = s.ContactMethod,
						email = s.ContactMethod == "email" ? s.ContactValue : string.Empty,
						phone = s.ContactMethod == "sms" ? "+1" + s.ContactValue : string.Empty,
						customMessage = new
						{
							message = "Hello " + s.Name + ",\n\n" +
								"You have a document that requires your review and signature. Completing this form is quick and easy, and your prompt response is greatly appreciated.\n\n" +
								"To complete your form:\n" +
								"1. Click the secure link below to access your document.\n" +
								"2. For the password, enter your 10-digit phone number ending in " + s.Password.Substring(s.Password.Length - 2) + ".\n" +
								"3. Review the document, complete required fields, and provide your electronic signature.\n" +
								"4. Submit the form directly through our secure system.\n\n" +
								"Important Information:\n" +
								"• This document may contain sensitive information. Please do not share the link.\n" +
								"• For your security, the link will expire on " + expiresOn.ToString("MMM") + expiresOn.ToString(" d 'at' h:mmtt").ToLower() + ". If you need a new link or have questions, please contact us at " + request.SupportEmail + ".\n\n" +
								"Thank you for your prompt attention to this matter. If you have any questions or encounter any issues, feel free to reach out to our support team.\n\n" +
								"Best regards,\n" +
								"Fentelix Medical\n " + request.SupportEmail,
							subject = "Action Required: Complete and E-Sign Your Form from " + request.SubmittingHospitalName
						}
					});

					return new
					{
						label = label,
						id = id,
						primaryContactMethod = contactMethod,
						secondaryAuthentication = new
						{
							password = s.Password
						},
						verification = false
					};
				}).ToList(),
				mappedData = request.FieldData,
				notificationBehavior = "serial"
			};

			// mappedData is written even when FieldData is null, as a JSON null, because default
			// serializer settings include null members.
			var content = JsonConvert.SerializeObject(payload);

			var stringContent = new StringContent(content, Encoding.UTF8, "application/json");

			var httpResponse = await SendAsync(HttpMethod.Post, url, stringContent);

			return await HandleJsonResponse<SignatureProcessResponse>(httpResponse, url, content);
		}

		/// <summary>
		/// Each request carries this instance's token, so instances with different tokens can share
		/// the HttpClient.
		/// </summary>
		private Task<HttpResponseMessage> SendAsync(HttpMethod method, string url, HttpContent content = null)
		{
			var request = new HttpRequestMessage(method, url) { Content = content };
			request.Headers.Add("Authorization", this.AccessToken);
			return HttpClient.SendAsync(request);
		}

		private async Task<T> HandleJsonResponse<T>(HttpResponseMessage responseMessage, string url, string requestContent = null)
		{
			// The body is read before the status check so it is available both for deserializing
			// and for the exception.
			var content = await responseMessage.Content?.ReadAsStringAsync();

			if (responseMessage.IsSuccessStatusCode)
			{
				try
				{
					return JsonConvert.DeserializeObject<T>(content);
				}
				catch (Exception ex)
				{
					// A body that does not parse as T becomes a DocubeeException with the parser's
					// exception inside, still carrying the status and body.
					throw new DocubeeException(responseMessage.StatusCode, content, "Failed to deserialize response", ex, url, requestContent);
				}
			}
			else
			{
				// The constructor without a message is used here, so Message is the base Exception
				// default and the details sit in the properties.
				throw new DocubeeException(responseMessage.StatusCode, content, url, requestContent);
			}
		}

		private async Task<byte[]> HandleBinaryResponse(HttpResponseMessage responseMessage, string url, string requestContent = null)
		{
			if (responseMessage.IsSuccessStatusCode)
			{
				return await responseMessage.Content.ReadAsByteArrayAsync();
			}
			else
			{
				var contentString = await responseMessage.Content?.ReadAsStringAsync() ?? string.Empty;

				throw new DocubeeException(responseMessage.StatusCode, contentString, url, requestContent);
			}
		}
	}
}
