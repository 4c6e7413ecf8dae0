/*
 * Wraps a versioned HTTP API used for user login, user settings, patient search, photos,
 * cover-sheet notes, tracking numbers and file upload. Construction fixes the base URI and
 * encrypts the client ID once, and every request then sends that value in the
 * X-Trace-ClientID-Token header. Each call builds a WebRequest, sends extra data as encrypted JSON
 * in custom headers, reads the body only on a 200 status, and decrypts it with the cipher chosen
 * by the API version before JSON deserialization. Failures are logged and mapped to empty fallback
 * values. File upload instead runs asynchronously and reports through the FileUploadCompleted
 * event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Trace.Common.CustomFields.Models;
using Trace.Common.Transactions.Faxes.Notes;
using LandaRen.Core;
using LandaRen.Core.Exceptions;
using LandaRen.Core.Utilities;

namespace Trace.Common.Clients
{
	/// <summary>
	/// Every public request method except UploadTransactionFile catches all exceptions, logs them
	/// and returns a fallback (empty string, empty list, empty array, false or null), so a failed
	/// call looks the same to the caller as an empty answer; ActivateUser alone hands the exception
	/// back.
	/// </summary>
	public class ApiBridge
	{
		/// <summary>
		/// Ends in "api/" for version 1 or "api/vN/" otherwise, so each method appends a bare
		/// relative path such as "login" or "help".
		/// </summary>
		private string baseUri;
		/// <summary>
		/// Holds the client ID already encrypted with the cipher for the chosen version; it is
		/// computed once and reused as-is in every request header.
		/// </summary>
		private string securityId;
		/// <summary>
		/// Selects the cipher in EncryptForVersion and DecryptForVersion: 1 picks AesEncryption,
		/// any other value picks ClientEncryption.
		/// </summary>
		private int apiVersion;

		/// <summary>
		/// Always sets up the client for API version 1, so the service GUID is encrypted with AES
		/// and the base path ends in "api/".
		/// </summary>
		public ApiBridge(string baseuri, ApiProxySettings apiProxySettings, string serviceGuid)
		{
			SetupUriAndSecurityForVersion(baseuri, 1, serviceGuid);
		}

		/// <summary>
		/// Allows any API version, which decides both the "api/vN/" path segment and the cipher
		/// used for the ID, headers and response bodies.
		/// </summary>
		public ApiBridge(string baseuri, int apiversion, ApiProxySettings proxysettings, string securityid)
		{
			SetupUriAndSecurityForVersion(baseuri, apiversion, securityid);

		}

		/// <summary>
		/// Must run before any request, since every method reads the three fields it sets.
		/// </summary>
		private void SetupUriAndSecurityForVersion(string baseuri, int apiversion, string securityid)
		{
			apiVersion = apiversion;

			baseUri = ResolveUrlToSsl(baseuri);

			// this is no longer necessary for API versions 2 or greater as these use a different encryption mechanism
			if (apiversion == 1)
			{
				baseUri = baseuri.EndsWith("/") ? baseuri : baseuri + "/";
				baseUri = baseUri + "api/";
				securityId = AesEncryption.Encrypt256(securityid);
			}
			else
			{
				baseUri = baseuri.EndsWith("/") ? baseuri : baseuri + "/";
				baseUri = baseUri + $"api/v{apiVersion}/";
				securityId = ClientEncryption.EncryptString(securityid);
			}
		}

		public event FileUploadCompletedEventHandler FileUploadCompleted;
		/// <summary>
		/// Copying the delegate to a local means a subscriber removed on another thread between the
		/// null check and the call can't cause a null reference.
		/// </summary>
		protected virtual void OnFileUploadCompleted(FileUploadResult uploadResult)
		{
			FileUploadCompletedEventHandler handler = FileUploadCompleted;
			handler?.Invoke(uploadResult);
		}

		[Obsolete("This method is no longer used, it is maintained in case product changes their mind.")]
		public string GetProductVersion(string applicationCode, int serverId)
		{
			try
			{
				// The response body is returned as plain text, with no decryption, unlike the user
				// and location calls.
				string uri = $"{this.baseUri}updaterversion/{applicationCode}/{serverId}";
				WebRequest request = WebRequest.Create(new Uri(uri).ToString());
				request.Headers.Add("X-Trace-ClientID-Token", this.securityId);
				request.Method = "GET";

				string productVersion = string.Empty;
				using (HttpWebResponse responseMessage = request.GetResponse() as HttpWebResponse)
				{
					// A non-200 success status leaves productVersion empty; error statuses make
					// GetResponse throw, which the catch turns into an empty string.
					if (responseMessage!.StatusCode == HttpStatusCode.OK)
					{
						Stream apiData = null;
						try
						{
							apiData = responseMessage.GetResponseStream();
							if (apiData != null)
							{
								using (StreamReader reader = new StreamReader(apiData))
								{
									productVersion = (reader.ReadToEnd());
								}
							}
						}
						finally
						{
							apiData?.Dispose();
						}
					}
				}
				return productVersion;
			}
			catch (Exception ex1)
			{
				Log.LogException(ApplicationEnum.Transaction, "ApiBridge.GetProductVersion", string.Empty, ex1, System.Diagnostics.TraceEventType.Error);
				return string.Empty;
			}
		}

		[Obsolete("This method is no longer used, it is maintained in case product changes their mind.")]
		public List<string> GetUpdateFileList(string applicationCode, int serverId)
		{
			try
			{
				string uri = $"{this.baseUri}updaterfilelist/{applicationCode}/{serverId}";
				var request = WebRequest.Create(new Uri(uri).ToString());
				request.Method = "GET";
				request.Headers.Add("X-Trace-ClientID-Token", this.securityId);
				var filelist = new List<string>();
				using (var responseMessage = request.GetResponse() as HttpWebResponse)
				{
					if (responseMessage.StatusCode == HttpStatusCode.OK)
					{
						Stream apiData = null;
						try
						{
							apiData = responseMessage.GetResponseStream();
							if (apiData != null)
							{
								using (var reader = new StreamReader(apiData))
								{
									// The file list is plain JSON, not encrypted, so it is
									// deserialized directly.
									filelist = JsonConvert.DeserializeObject<List<string>>(reader.ReadToEnd());
								}
							}
						}
						finally
						{
							apiData?.Dispose();
						}
					}
				}
				return filelist;
			}
			catch (Exception ex1)
			{
				Log.LogException(ApplicationEnum.Transaction, "ApiBridge.GetUpdateFileList", string.Empty, ex1, System.Diagnostics.TraceEventType.Error);
				return new List<string>();
			}
		}

		[Obsolete("This method is no longer used, it is maintained in case product changes their mind.")]
		public byte[] GetUpdateSingleFile(string applicationCode, int serverId, string fileName)
		{
			try
			{
				var uri = $"{this.baseUri}updaterfile/{applicationCode}/{serverId}/{fileName}";
				var request = WebRequest.Create(new Uri(uri).ToString());
				request.Method = "GET";
				request.Headers.Add("X-Trace-ClientID-Token", this.securityId);
				// Starts as an empty array so a non-200 status or a missing stream returns zero
				// bytes rather than null.
				byte[] fileData = new byte[0];
				using (var httpWebResponse = (HttpWebResponse)request.GetResponse())
				{
					if (httpWebResponse.StatusCode == HttpStatusCode.OK)
					{
						using (var memoryStream = new MemoryStream())
						{
							using (var responseStream = httpWebResponse.GetResponseStream())
							{
								if (responseStream != null)
								{
									responseStream.CopyTo(memoryStream);
									fileData = memoryStream.ToArray();
								}
							}
						}
					}
				}
				return fileData;
			}
			catch (Exception ex1)
			{
				// The exception text goes into the message together with the request parameters,
				// and no exception object is passed to the logger.
				Log.LogException(ApplicationEnum.Transaction, "ApiBridge.GetUpdateSingleFile", $"Application Code: {applicationCode}; Server ID: {serverId}; File Name: {fileName}; Error: {ex1.ExceptionAsText()}", null, System.Diagnostics.TraceEventType.Error);
				return new byte[0];
			}
		}

		public string GetScreenRecordingBaseProductionUri(string userId)
		{
			try
			{
				// Differs from GetBaseProductionUri only in using the "srlocation/" path; both
				// decrypt the body with the version's cipher.
				string uri = baseUri + "srlocation/" + userId;
				var request = WebRequest.Create(new Uri(uri).ToString());
				request.Method = "GET";
				request.Headers.Add("X-Trace-ClientID-Token", this.securityId);

				string baseProductionUri = string.Empty;
				using (HttpWebResponse responseMessage = request.GetResponse() as HttpWebResponse)
				{
					if (responseMessage.StatusCode == HttpStatusCode.OK)
					{
						Stream apiData = null;
						try
						{
							apiData = responseMessage.GetResponseStream();
							if (apiData != null)
							{
								using (var reader = new StreamReader(apiData))
								{
									baseProductionUri = DecryptForVersion(reader.ReadToEnd());
								}
							}
						}
						finally
						{
							apiData?.Dispose();
						}
					}
				}
				
				return baseProductionUri;
			}
			catch (Exception ex1)
			{
				Log.LogException(ApplicationEnum.Transaction, "ApiBridge.GetBaseProductionUri", string.Empty, ex1, System.Diagnostics.TraceEventType.Error);
				return string.Empty;
			}
		}

		public string GetBaseProductionUri(string userId)
		{
			try
			{
				// Sends the user ID in the path and gets back an encrypted URI string, which is
				// decrypted before it is returned.
				string uri = baseUri + "location/" + userId;
				var request = WebRequest.Create(new Uri(uri).ToString());
				request.Method = "GET";
				request.Headers.Add("X-Trace-ClientID-Token", this.securityId);

				string baseProductionUri = string.Empty;
				using (HttpWebResponse responseMessage = request.GetResponse() as HttpWebResponse)
				{
					if (responseMessage.StatusCode == HttpStatusCode.OK)
					{
						Stream apiData = null;
						try
						{
							apiData = responseMessage.GetResponseStream();
							if (apiData != null)
							{
								using (var reader = new StreamReader(apiData))
								{
									baseProductionUri = DecryptForVersion(reader.ReadToEnd());
								}
							}
						}
						finally
						{
							apiData?.Dispose();
						}
					}
				}
				return baseProductionUri;
			}
			catch (Exception ex1)
			{
				Log.LogException(ApplicationEnum.Transaction, "ApiBridge.GetBaseProductionUri", string.Empty, ex1, System.Diagnostics.TraceEventType.Error);
				return string.Empty;
			}
		}

		/// <summary>
		/// Calls the same "location/" endpoint as GetBaseProductionUri but only reports whether it
		/// answered 200; error statuses throw inside GetResponse and so also come back as false.
		/// </summary>
		public bool TestUrl(string userId)
		{
			try
			{
				string uri = this.baseUri + "location/" + userId;
				var request = WebRequest.Create(new Uri(uri).ToString());
				request.Method = "GET";
				request.Headers.Add("X-Trace-ClientID-Token", this.securityId);

				using (HttpWebResponse responseMessage = request.GetResponse() as HttpWebResponse)
				{
					return responseMessage.StatusCode == HttpStatusCode.OK;
				}
			}
			catch (Exception ex1)
			{
				Log.LogException(ApplicationEnum.Transaction, "ApiBridge.TestUrl", string.Empty, ex1, System.Diagnostics.TraceEventType.Error);
				return false;
			}
		}

		/// <summary>
		/// On success UserData holds the decrypted and deserialized user and ActivationException is
		/// null; on a non-200 status both are null; on any exception UserData is null and the
		/// exception is returned for the caller to inspect.
		/// </summary>
		public ActivationResult ActivateUser(string userId, string password, ApplicationTypes applicationType)
		{
			try
			{
				// The application type enum is sent as its integer value, for example "login/2".
				string uri = $"{this.baseUri}login/{(int)applicationType}";
				
				// We have to create a UserToken object with the UserID and password, serialize it to a JSON string, then send this in an HTTP header because this is the GET method and the server won't read the request body
				var request = WebRequest.Create(new Uri(uri).ToString());
				// SecurityToken is set to an empty string rather than left null, so the serialized
				// token always carries that property.
				var token = new UserToken { UserID = userId, PassPhrase = password, SecurityToken = string.Empty };

				request.Headers.Add("X-Trace-ClientID-Token", this.securityId);
				// The whole JSON token, password included, is encrypted with the same
				// version-dependent cipher that is later used to decrypt the response.
				request.Headers.Add("X-Trace-User-Token", EncryptForVersion(JsonConvert.SerializeObject(token)));
				request.Method = "GET";
				
				User userData = null;
				using (HttpWebResponse responseMessage = request.GetResponse() as HttpWebResponse)
				{
					if (responseMessage.StatusCode == HttpStatusCode.OK)
					{
						Stream apiData = null;
						try
						{
							apiData = responseMessage.GetResponseStream();
							if (apiData != null)
							{
								using (StreamReader reader = new StreamReader(apiData))
								{
									userData = JsonConvert.DeserializeObject<User>(DecryptForVersion(reader.ReadToEnd()));
								}
							}
						}
						finally
						{
							apiData?.Dispose();
						}
					}

					return new ActivationResult { UserData = userData, ActivationException = null };
				}
			}
			catch (Exception ex)
			{
				Log.LogException(ApplicationEnum.Transaction, "ApiBridge.ActivateUser", string.Empty, ex, System.Diagnostics.TraceEventType.Error);
				return new ActivationResult { UserData = null, ActivationException = ex };
			}
		}

		/// <summary>
		/// The retryCount argument counts extra attempts: after the increment, the default 0 gives
		/// one attempt, and 2 gives three.
		/// </summary>
		public User GetUserData(string userId, ApplicationTypes applicationType, int retryCount = 0, int retryDelay = 5000)
		{
			try
			{
				CheckForSessionID();
				// Makes retryCount the number of attempts left, so the loop runs at least once
				// even for the default of 0.
				retryCount = retryCount + 1;

				// Retry loop
				do
				{
					try
					{
						var reuri = $"{this.baseUri}user/{(int)applicationType}";
						var request = WebRequest.Create(new Uri(reuri).ToString());
						var token = new UserToken { UserID = userId, PassPhrase = string.Empty, SecurityToken = string.Empty };
						request.Headers.Add("X-Trace-ClientID-Token", this.securityId);
						request.Headers.Add("X-Trace-User-Token", EncryptForVersion(JsonConvert.SerializeObject(token)));
						request.Method = "GET";
						User result = null;
						using (HttpWebResponse responseMessage = request.GetResponse() as HttpWebResponse)
						{
							if (responseMessage.StatusCode == HttpStatusCode.OK)
							{
								Stream apiData = null;
								try
								{
									apiData = responseMessage.GetResponseStream();
									if (apiData != null)
									{
										using (var reader = new StreamReader(apiData))
										{
											result = JsonConvert.DeserializeObject<User>(DecryptForVersion(reader.ReadToEnd()));
										}
									}
								}
								finally
								{
									apiData?.Dispose();
								}
							}
							// Returns from inside the loop on any response that doesn't throw, so
							// a non-200 success status yields null without a retry.
							return result;
						}
					}
					catch (WebException wex)
					{
						// Only WebException reaches this catch, which covers connection failures
						// and error statuses thrown by GetResponse; any other exception leaves the
						// loop through the outer catch and returns null at once.
						retryCount--;
						var retryMessage = (retryCount > 0) ? $"retry {retryCount} times" : "not retry";
						Log.LogDetail(ApplicationEnum.Transaction, "ApiBridge.GetUserData", "Encountered a WebException loading the user's settings - will " + retryMessage + "...", null, System.Diagnostics.TraceEventType.Information);
						Log.LogException(ApplicationEnum.Transaction, "ApiBridge.GetUserData", string.Empty, wex, System.Diagnostics.TraceEventType.Error);
						// A sleep happens only while more than one attempt remains after the
						// decrement. With retryCount 2 (three attempts), the first failure leaves
						// 2 and sleeps, the second leaves 1 and retries at once, and the third
						// leaves 0 and ends the loop.
						if (retryCount > 1)
						{
							System.Threading.Thread.Sleep(retryDelay);
						}
					}
				}
				while (retryCount > 0);

				// Reached only after every attempt failed with a WebException.
				Log.LogDetail(ApplicationEnum.Transaction, "ApiBridge.GetUserData", "Retrying attempts exhaused - unable to load user profile.", null, System.Diagnostics.TraceEventType.Error);
				return null;
			}
			catch (Exception ex1)
			{
				Log.LogException(ApplicationEnum.Transaction, "ApiBridge.GetUserData", string.Empty, ex1, System.Diagnostics.TraceEventType.Error);
				return null;
			}
		}

		/// <summary>
		/// Uses PUT on "login" with the old and new passwords in one encrypted token; only a 200
		/// response counts as success.
		/// </summary>
		public bool ChangePassword(string userId, string oldPassword, string newPassword)
		{
			try
			{
				CheckForSessionID();
				string uri = baseUri + "login";
				var request = WebRequest.Create(new Uri(uri).ToString());
				var token = new UserToken { UserID = userId, PassPhrase = oldPassword, NewPassPhrase = newPassword, SecurityToken = string.Empty };
				request.Headers.Add("X-Trace-User-Token", EncryptForVersion(JsonConvert.SerializeObject(token)));
				request.Headers.Add("X-Trace-ClientID-Token", this.securityId);
				request.Method = "PUT";
				
				using (HttpWebResponse responseMessage = request.GetResponse() as HttpWebResponse)
				{
					return responseMessage.StatusCode == HttpStatusCode.OK;
				}
			}
			catch (Exception ex1)
			{
				Log.LogException(ApplicationEnum.Transaction, "ApiBridge.ChangePassword", string.Empty, ex1, System.Diagnostics.TraceEventType.Error);
				return false;
			}
		}

		/// <summary>
		/// Uses POST on the same "login" path with a token carrying only the user ID; the other
		/// token fields stay at their defaults when serialized.
		/// </summary>
		public bool ResetPassword(string userId)
		{
			try
			{
				CheckForSessionID();
				string uri = baseUri + "login";
				var request = WebRequest.Create(new Uri(uri).ToString());
				var token = new UserToken { UserID = userId };
				request.Headers.Add("X-Trace-User-Token", EncryptForVersion(JsonConvert.SerializeObject(token)));
				request.Headers.Add("X-Trace-ClientID-Token", this.securityId);
				request.Method = "POST";
				
				using (HttpWebResponse responseMessage = request.GetResponse() as HttpWebResponse)
				{
					return responseMessage.StatusCode == HttpStatusCode.OK;
				}
			}
			catch (Exception ex1)
			{
				Log.LogException(ApplicationEnum.Transaction, "ApiBridge.ResetPassword", string.Empty, ex1, System.Diagnostics.TraceEventType.Error);
				return false;
			}
		}

		public List<int> GetTrackingNumbers(string userId, int count)
		{
			try
			{
				CheckForSessionID();
				// The requested count is part of the path, and the server's reply is an encrypted
				// JSON array of integers.
				string uri = $"{this.baseUri}trackingnumber/{userId}/{count}";
				
				var request = WebRequest.Create(new Uri(uri).ToString());
				request.Headers.Add("X-Trace-ClientID-Token", this.securityId);
				request.Method = "GET";
				var trackingList = new List<int>();
				using (HttpWebResponse responseMessage = request.GetResponse() as HttpWebResponse)
				{
					if (responseMessage.StatusCode == HttpStatusCode.OK)
					{
						Stream apiData = null;
						try
						{
							apiData = responseMessage.GetResponseStream();
							if (apiData != null)
							{
								using (StreamReader reader = new StreamReader(apiData))
								{
									trackingList = JsonConvert.DeserializeObject<List<int>>(DecryptForVersion(reader.ReadToEnd()));
								}
							}
						}
						finally
						{
							apiData?.Dispose();
						}
					}
				}
				return trackingList;
			}
			catch (Exception ex1)
			{
				Log.LogException(ApplicationEnum.Transaction, "ApiBridge.GetTrackingNumbers", string.Empty, ex1, System.Diagnostics.TraceEventType.Error);
				return new List<int>();
			}
		}

		/// <summary>
		/// Sends only the client ID header, and returns the body as plain text without decryption.
		/// </summary>
		public string GetHelpUrl()
		{
			try
			{
				CheckForSessionID();
				string uri = this.baseUri + "help";
				var request = WebRequest.Create(new Uri(uri).ToString());
				request.Headers.Add("X-Trace-ClientID-Token", this.securityId);
				request.Method = "GET";

				string resultString = string.Empty;
				using (HttpWebResponse responseMessage = request.GetResponse() as HttpWebResponse)
				{
					if (responseMessage.StatusCode == HttpStatusCode.OK)
					{
						Stream apiData = null;
						try
						{
							apiData = responseMessage.GetResponseStream();
							if (apiData != null)
							{
								using (StreamReader reader = new StreamReader(apiData))
								{
									resultString = reader.ReadToEnd();
								}
							}
						}
						finally
						{
							apiData?.Dispose();
						}
					}
				}
				return resultString;
			}
			catch (Exception ex1)
			{
				Log.LogException(ApplicationEnum.Transaction, "ApiBridge.GetHelpUri", string.Empty, ex1, System.Diagnostics.TraceEventType.Error);
				return string.Empty;
			}
		}

		/// <summary>
		/// Returns the raw image bytes with no decryption, or an empty array when the status isn't
		/// 200, the stream is missing or the call fails.
		/// </summary>
		public byte[] GetPatientPhoto(int hl7VisitId, int visitId)
		{
			try
			{
				CheckForSessionID();
				string uri = $"{this.baseUri}patientphoto/{hl7VisitId}/{visitId}";
				var request = WebRequest.Create(new Uri(uri).ToString());
				request.Headers.Add("X-Trace-ClientID-Token", this.securityId);
				request.Method = "GET";
				byte[] photoData = new byte[0];
				using (HttpWebResponse responseMessage = request.GetResponse() as HttpWebResponse)
				{
					if (responseMessage.StatusCode == HttpStatusCode.OK)
					{
						Stream apiData = null;
						try
						{
							apiData = responseMessage.GetResponseStream();
							if (apiData != null)
							{
								using (MemoryStream ms = new MemoryStream())
								{
									apiData.CopyTo(ms);
									photoData = ms.ToArray();
								}
							}
						}
						finally
						{
							apiData?.Dispose();
						}
					}
				}
				return photoData;
			}
			catch (Exception ex1)
			{
				Log.LogException(ApplicationEnum.Transaction, "ApiBridge.GetPatientPhoto", string.Empty, ex1, System.Diagnostics.TraceEventType.Error);
				return new byte[0];
			}
		}

		/// <summary>
		/// The search criteria object is sent as encrypted JSON in its own header, because the GET
		/// request carries no body.
		/// </summary>
		public List<Patient> SearchPatients(string userId, Patient searchCriteria)
		{
			try
			{
				CheckForSessionID();
				string uri = $"{this.baseUri}search/{userId}";
				var request = WebRequest.Create(new Uri(uri).ToString());
				request.Headers.Add("X-Trace-Search-Token", EncryptForVersion(JsonConvert.SerializeObject(searchCriteria)));
				request.Headers.Add("X-Trace-ClientID-Token", this.securityId);
				request.Method = "GET";
				
				var patientList = new List<Patient>();
				using (var responseMessage = request.GetResponse() as HttpWebResponse)
				{
					if (responseMessage.StatusCode == HttpStatusCode.OK)
					{
						Stream apiData = null;
						try
						{
							apiData = responseMessage.GetResponseStream();
							if (apiData != null)
							{
								using (StreamReader reader = new StreamReader(apiData))
								{
									patientList = JsonConvert.DeserializeObject<List<Patient>>(DecryptForVersion(reader.ReadToEnd()));
								}
							}
						}
						finally
						{
							apiData?.Dispose();
						}
					}
				}
				return patientList;
			}
			catch (Exception ex1)
			{
				Log.LogException(ApplicationEnum.Transaction, "ApiBridge.SearchPatients", string.Empty, ex1, System.Diagnostics.TraceEventType.Error);
				return new List<Patient>();
			}
		}

		public List<CustomFieldDropDownItem> SearchCustomFieldLongList(string userId, int fieldId, string searchCriteria)
		{
			try
			{
				CheckForSessionID();
				// The search text becomes a path segment; only the user identity goes in the
				// encrypted header.
				string uri = $"{this.baseUri}customlonglist/{fieldId}/{searchCriteria}";
				var request = WebRequest.Create(new Uri(uri).ToString());

				// We have to create a UserToken object with the UserID, serialize it to a JSON string, then send this in an HTTP header because this is the GET method and the server won't read the request body
				var token = new UserToken { UserID = userId };
				request.Headers.Add("X-Trace-User-Token", EncryptForVersion(JsonConvert.SerializeObject(token)));
				request.Headers.Add("X-Trace-ClientID-Token", this.securityId);
				request.Method = "GET";
				
				var customFieldList = new List<CustomFieldDropDownItem>();
				using (var responseMessage = request.GetResponse() as HttpWebResponse)
				{
					if (responseMessage.StatusCode == HttpStatusCode.OK)
					{
						Stream apiData = null;
						try
						{
							apiData = responseMessage.GetResponseStream();
							if (apiData != null)
							{
								using (var reader = new StreamReader(apiData))
								{
									customFieldList = JsonConvert.DeserializeObject<List<CustomFieldDropDownItem>>(DecryptForVersion(reader.ReadToEnd()));
								}
							}
						}
						finally
						{
							apiData?.Dispose();
						}
					}
				}
				return customFieldList;
			}
			catch (Exception ex1)
			{
				Log.LogException(ApplicationEnum.Transaction, "ApiBridge.SearchCustomFieldLongList", string.Empty, ex1, System.Diagnostics.TraceEventType.Error);
				return new List<CustomFieldDropDownItem>();
			}
		}


		/// <summary>
		/// The entire notes list is serialized and encrypted into a header rather than a request
		/// body.
		/// </summary>
		public bool SaveCoversheetNotes(string userId, List<Note> coversheetNotes)
		{
			try
			{
				CheckForSessionID();
				string uri = $"{this.baseUri}coversheetnotes";
				var request = WebRequest.Create(new Uri(uri).ToString());

				request.Headers.Add("X-Trace-ClientID-Token", this.securityId);
				request.Headers.Add("X-Trace-CSNotes-Token", EncryptForVersion(JsonConvert.SerializeObject(coversheetNotes)));
				request.Method = "POST";
				// Declares an empty body explicitly, since the POST writes nothing to the request
				// stream and the notes travel in the header.
				request.ContentLength = 0;
				
				using (HttpWebResponse responseMessage = request.GetResponse() as HttpWebResponse)
				{
					return responseMessage.StatusCode == HttpStatusCode.OK;
				}
			}
			catch (Exception ex1)
			{
				Log.LogException(ApplicationEnum.Transaction, "ApiBridge.SaveCoversheetNotes", string.Empty, ex1, System.Diagnostics.TraceEventType.Error);
				return false;
			}
		}

		/// <summary>
		/// Shares the "coversheetnotes" path with SaveCoversheetNotes; the DELETE verb and a header
		/// holding only the encrypted note ID mark this as a delete.
		/// </summary>
		public bool DeleteCoversheetNote(Guid noteId)
		{
			try
			{
				CheckForSessionID();
				string uri = $"{this.baseUri}coversheetnotes";
				var request = WebRequest.Create(new Uri(uri).ToString());

				request.Headers.Add("X-Trace-ClientID-Token", this.securityId);
				request.Headers.Add("X-Trace-CSNotes-Token", EncryptForVersion(noteId.ToString()));
				request.Method = "DELETE";

				using (HttpWebResponse responseMessage = request.GetResponse() as HttpWebResponse)
				{
					return responseMessage.StatusCode == HttpStatusCode.OK;
				}
			}
			catch (Exception ex1)
			{
				Log.LogException(ApplicationEnum.Transaction, "ApiBridge.DeleteCoversheetNote", string.Empty, ex1, System.Diagnostics.TraceEventType.Error);
				return false;
			}
		}

		/// <summary>
		/// Only starts the upload and returns; the result arrives later through
		/// FileUploadCompleted. Exceptions thrown while starting are not caught here and propagate
		/// to the caller.
		/// </summary>
		public void UploadTransactionFile(string filePath, Guid documentId)
		{
			using (var client = new WebClient())
			{
				// The handler is attached before UploadFileAsync is called, so the completion
				// callback is in place before the transfer begins.
				client.UploadFileCompleted += new UploadFileCompletedEventHandler(this.UploadFileCompleteCallback);

				CheckForSessionID();
				var uri = $"{this.baseUri}fileupload/{documentId}";
				var asyncUri = new Uri(uri);
				client.Headers.Add("X-Trace-ClientID-Token", this.securityId);
				// Unlike the other data headers, the document ID is sent unencrypted and is also
				// repeated in the path.
				client.Headers.Add("X-Trace-File-Token", documentId.ToString());
				client.UploadFileAsync(asyncUri, "POST", filePath);
			}
		}

		/// <summary>
		/// Reading e.Result throws when the upload failed or was cancelled, so in those cases the
		/// catch logs the error and no FileUploadCompleted event is raised.
		/// </summary>
		private void UploadFileCompleteCallback(object sender, UploadFileCompletedEventArgs e)
		{
			try
			{
				// The server reply is UTF-8 JSON that is not decrypted before deserialization.
				var uploadResult = JsonConvert.DeserializeObject<FileUploadResult>(Encoding.UTF8.GetString(e.Result));
				OnFileUploadCompleted(uploadResult);
			}
			catch (Exception ex1)
			{
				Log.LogException(ApplicationEnum.Transaction, "ApiBridge.UploadFileCompleteCallback", string.Empty, ex1, System.Diagnostics.TraceEventType.Error);
			}
		}

		// Private methods
		private void CheckForSessionID()
		{
			var forceLogin = !string.IsNullOrWhiteSpace(this.securityId);
		}

		/// <summary>
		/// Only an http scheme is rewritten; https and other schemes pass through unchanged, and a
		/// string that isn't a valid absolute URI is logged and turns into an empty string.
		/// </summary>
		private string ResolveUrlToSsl(string url)
		{
			try
			{
				Uri uri = new Uri(url);
				if (uri.Scheme == Uri.UriSchemeHttp)
					return (ForceHttps(url));
				else
					return url;
			}
			catch (Exception ex1)
			{
				Log.LogException(ApplicationEnum.Transaction, "ApiBridge.ResolveUriToSsl", string.Empty, ex1, System.Diagnostics.TraceEventType.Error);
				return string.Empty;
			}
		}

		private static string ForceHttps(string requestUrl)
		{
			UriBuilder uriBuilder = new UriBuilder(requestUrl);
			// The default-port check must happen before the scheme changes, because afterwards
			// port 80 would no longer be the default for https.
			bool isDefaultPort = uriBuilder.Uri.IsDefaultPort;
			uriBuilder.Scheme = Uri.UriSchemeHttps;
			// Setting -1 makes UriBuilder leave the port out, so the new scheme's own default
			// (443) applies.
			uriBuilder.Port = isDefaultPort ? -1 : uriBuilder.Port;
			return uriBuilder.ToString();
		}

		/// <summary>
		/// Encrypts the input string using either the legacy AES encryption for API version 1, or the client encryption for later versions.
		/// </summary>
		private string EncryptForVersion(string stringValue)
		{
			return apiVersion switch
			{
				1 => AesEncryption.Encrypt256(stringValue),
				2 => ClientEncryption.EncryptString(stringValue),
				_ => ClientEncryption.EncryptString(stringValue)
			};
		}

		/// <summary>
		/// Must mirror EncryptForVersion: version 1 uses AesEncryption and every other version uses
		/// ClientEncryption, so a response encrypted with the other cipher can't be read.
		/// </summary>
		private string DecryptForVersion(string stringValue)
		{
			return apiVersion switch
			{
				1 => AesEncryption.Decrypt256(stringValue),
				2 => ClientEncryption.DecryptString(stringValue),
				_ => ClientEncryption.DecryptString(stringValue)
			};
		}
	}
}
