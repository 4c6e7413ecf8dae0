/*
 * Wraps one shared HttpClient that talks to a per-user REST service. Almost every call encrypts
 * each argument with Encryption.EncryptString, URL-encodes it and sends it in a relative query
 * against the client's base address. On a success status the response bytes are decrypted and
 * deserialized into the expected type; on failure the method returns null, an empty array, -1 or
 * false. The base address is derived once from AppSettings.LocalWebServiceUrl, or set later by
 * SetLocalServerUriAsync, which asks a SOAP service for the user's URL and then rebuilds the
 * shared client. Proxy settings and decrypted proxy credentials are cached in static fields and
 * read whenever the client is built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Linq;
using LandaRen.TraceVoice.Lib;
using LandaRen.TraceVoice.Lib.ServiceObjects;
using LandaRen.TraceVoice.Lib.Utilities;
using static LandaRen.TraceVoice.Lib.Utilities.Logging;
using Encryption = LandaRen.TraceVoice.Lib.Utilities.Encryption;
using ProxyEnum = LandaRen.TraceVoice.Lib.ProxyEnum;

namespace Trace.VoiceOnDemand.Windows.AppCode
{
    /// <summary>
    /// Singleton reached only through Instance, because the constructor is private, so every caller
    /// shares the same client and base URL.
    /// </summary>
    public sealed class VoiceApi
    {
        /// <summary>
        /// Fallback SOAP endpoint that SetLocalServerUriAsync uses when the configuration has no
        /// TraceServiceUrl entry.
        /// </summary>
        private const string DEFAULT_WEBSERVICE_URL = "http://upload.example/TraceVoiceServices/TraceService.asmx";
        /// <summary>
        /// Proxy server and credential cache filled by GetProxy. Because UserDefined only fills
        /// fields that are empty, values read once stay in force for the process even if the
        /// settings change later.
        /// </summary>
        private static string proxyPassword;
        private static string proxyServer;
        /// <summary>
        /// REST base address: the scheme, host and port of the local service URL plus a fixed path.
        /// It is static, so it survives when the client is rebuilt.
        /// </summary>
        private static Uri tvodRestServiceUrl;
        private static string proxyUserName;
        /// <summary>
        /// Cached client returned by GetRestServiceInstance; it is replaced only when that method
        /// is called with flushInstance set.
        /// </summary>
        private static HttpClient tvodRestServiceInstance;
        /// <summary>
        /// Built the first time the class is used, so the constructor reads GlobalVar settings at
        /// that moment.
        /// </summary>
        public static VoiceApi Instance { get; } = new VoiceApi();
        /// <summary>
        /// This instance's reference to the shared client. It is reassigned after
        /// SetLocalServerUriAsync flushes and rebuilds the client.
        /// </summary>
        private HttpClient tvodRestService;

        private VoiceApi()
        {
            tvodRestService = GetRestServiceInstance();
        }

        /// <summary>
        /// Returns the cached client, or builds one with a proxy handler when WebServiceProxy is
        /// not None. Its BaseAddress comes from the stored REST URL, or is derived from
        /// LocalWebServiceUrl on first use. With no URL at all, the client has no base address, and
        /// the relative paths the other methods use have nothing to resolve against until
        /// SetLocalServerUriAsync supplies one.
        /// </summary>
        private HttpClient GetRestServiceInstance(bool flushInstance = false)
        {
            if (flushInstance)
            {
                // Flushing assumes a client already exists. Requests still in flight on the old
                // client are cancelled before the reference is dropped.
                tvodRestServiceInstance.CancelPendingRequests();
                tvodRestServiceInstance = null;
            }

            if (tvodRestServiceInstance != null)
            {
                return tvodRestServiceInstance;
            }

            if (GlobalVar.Instance.AppSettings.WebServiceProxy != ProxyEnum.None)
            {
                // The handler routes through the proxy built by GetProxy, which carries any proxy
                // credentials.
                tvodRestServiceInstance = new HttpClient(new HttpClientHandler
                {
                    Proxy = GetProxy(),
                    PreAuthenticate = true,
                    UseDefaultCredentials = false
                });
            }
            else
            {
                tvodRestServiceInstance = new HttpClient();
            }

            if (tvodRestServiceUrl == null)
            {
                // The URL is lowercased before it is parsed, so the derived base address always
                // has a lowercase host and path.
                var localWebServiceUrl = GlobalVar.Instance.AppSettings.LocalWebServiceUrl.ToLowerInvariant();
                if (!string.IsNullOrEmpty(localWebServiceUrl))
                {
                    var restPath = "/tvodrestservice/api/tvod/";
                    var uri = new Uri(localWebServiceUrl);
                    tvodRestServiceUrl = new Uri(new Uri(uri.GetLeftPart(UriPartial.Authority)), restPath);
                }
                else
                {
                    // No local URL is known yet, so the client is returned without a BaseAddress.
                    return tvodRestServiceInstance;
                }
            }

            // Also reached after a flush, when tvodRestServiceUrl was already set by
            // SetLocalServerUriAsync, so the new client gets the new address.
            tvodRestServiceInstance.BaseAddress = tvodRestServiceUrl;

            return tvodRestServiceInstance;
        }

        /// <summary>
        /// UserDefined fills each empty cached field from the settings, decrypting the user name
        /// and password. Default clears all three so that the system proxy and default credentials
        /// are used. Any other value leaves the cache unchanged.
        /// </summary>
        private WebProxy GetProxy()
        {
            switch (GlobalVar.Instance.AppSettings.WebServiceProxy)
            {
                case ProxyEnum.UserDefined:
                    if (string.IsNullOrEmpty(proxyServer))
                    {
                        proxyServer = GlobalVar.Instance.AppSettings.WebServiceProxyName;
                    }

                    if (string.IsNullOrEmpty(proxyUserName))
                    {
                        proxyUserName =
                            Encryption.DecryptString(GlobalVar.Instance.AppSettings.WebServiceProxyUserName);
                    }

                    if (string.IsNullOrEmpty(proxyPassword))
                    {
                        proxyPassword =
                            Encryption.DecryptString(GlobalVar.Instance.AppSettings.WebServiceProxyPassword);
                    }

                    break;
                case ProxyEnum.Default:
                    proxyServer = string.Empty;
                    proxyUserName = string.Empty;
                    proxyPassword = string.Empty;
                    break;
            }

            // A non-empty server gives a WebProxy that bypasses local addresses. Otherwise the
            // system default proxy is taken through an "as" cast, which yields null when that
            // default is not a WebProxy.
            var proxy = proxyServer.Length > 0 ? new WebProxy(proxyServer, true) : WebRequest.DefaultWebProxy as WebProxy;
            // Explicit credentials are used only when both user name and password are non-empty;
            // otherwise the process's default credentials are used.
            NetworkCredential credential = proxyUserName.Length > 0 && proxyPassword.Length > 0
                ? new NetworkCredential(proxyUserName, proxyPassword)
                : (NetworkCredential)CredentialCache.DefaultCredentials;
            // Credentials are attached only when a proxy object exists; a null proxy is returned
            // unchanged.
            if (credential != null && proxy != null)
            {
                proxy.Credentials = credential;
            }

            return proxy;
        }

        /// <summary>
        /// Uploads one audio file as multipart form data. It returns true only on a success status.
        /// A missing file, an error status or any exception gives false, and an exception also
        /// shows an error dialog.
        /// </summary>
        public async Task<bool> SendFileToServerAsync(string fileToSend)
        {
            try
            {
                var file = new FileInfo(fileToSend);
                if (!file.Exists)
                {
                    // Falls back to the encrypted copy. Replace changes every "wma" in the whole
                    // path, directory names included; for example, "C:\rec\a.wma" becomes
                    // "C:\rec\a.enc".
                    fileToSend = fileToSend.Replace("wma", "enc");
                    file = new FileInfo(fileToSend);
                    if (!file.Exists)
                    {
                        return false;
                    }
                }

                // The body has a single part whose stream reads the file directly. The name and
                // file name are wrapped in literal quotes in the Content-Disposition header.
                HttpContent fileStreamContent = new MultipartFormDataContent
                {
                    new StreamContent(file.OpenRead())
                    {
                        Headers =
                        {
                            ContentDisposition = new ContentDispositionHeaderValue("attachment")
                            {
                                Name = "\"file\"",
                                FileName = "\"" + file.Name + "\""
                            }
                        }
                    }
                };

                // Built as an absolute URI from the static base address. If that address is null,
                // the string is just "SendFiles", the Uri constructor throws, and the exception
                // lands in the catch below.
                var requestUri = new Uri(tvodRestServiceUrl + "SendFiles");
                var response = await tvodRestService.PostAsync(requestUri, fileStreamContent);
                if (!response.IsSuccessStatusCode)
                {
                    // Failures are logged under the name "UploadFileCompleteCallback", not under
                    // this method's name.
                    DiagnosticLog.AddToDiagnosticLog("UploadFileCompleteCallback", "Error",
                        response.ReasonPhrase);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                DiagnosticLog.AddToDiagnosticLog("SendFileToServerAsync", ex);
                FormHelper.DisplayErrorMessageDialog("Cannot Proceed", "A critical error occurred while attempting to send audio to the server. Please contact support before proceeding.", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Synchronous: waits on the request and the body with .Result. It returns null on an error
        /// status; the team name is encrypted before it is URL-encoded.
        /// </summary>
        public StandardFields GetStandardFields(string homeTeam)
        {
            var team = HttpUtility.UrlEncode(Encryption.EncryptString(homeTeam));
            var msg = tvodRestService.GetAsync($"GetStandardFields?team={team}").Result;
            return msg.IsSuccessStatusCode ? (StandardFields)Encryption.DeserializeObject(Encryption.Decrypt(msg.Content.ReadAsByteArrayAsync().Result)) : null;
        }

        /// <summary>
        /// Asynchronous counterpart of GetCustomFields, using the same endpoint and decoding, and
        /// null on an error status.
        /// </summary>
        public async Task<CustomFields> GetCustomFieldsAsync(string userId)
        {
            var user = HttpUtility.UrlEncode(Encryption.EncryptString(userId));
            var response =
                await tvodRestService.GetAsync($"{"GetCustomFields"}?userId={user}");
            return response.IsSuccessStatusCode
                ? (CustomFields) Encryption.DeserializeObject(
                    Encryption.Decrypt(
                        await response.Content.ReadAsByteArrayAsync()))
                : null;
        }

        /// <summary>
        /// Blocking version of GetCustomFieldsAsync.
        /// </summary>
        public CustomFields GetCustomFields(string userId)
        {
            var user = HttpUtility.UrlEncode(Encryption.EncryptString(userId));
            var msg = tvodRestService.GetAsync($"GetCustomFields?userId={user}").Result;
            return !msg.IsSuccessStatusCode
                ? null
#pragma warning disable SYSLIB0011
                : (CustomFields)Encryption.DeserializeObject(Encryption.Decrypt(msg.Content.ReadAsByteArrayAsync().Result));
#pragma warning restore SYSLIB0011
        }

        /// <summary>
        /// Fetches the user's server description. The decrypted bytes are deserialized and cast to
        /// Server; null on an error status.
        /// </summary>
        public async Task<LandaRen.Core.Servers.Server> GetServerAsync(string userId)
        {
            var user = HttpUtility.UrlEncode(Encryption.EncryptString(userId));
            var result =
                await tvodRestService.GetAsync($"GetServer?userId={user}");
            return result.IsSuccessStatusCode
                ? (LandaRen.Core.Servers.Server)Encryption.DeserializeObject(
                    Encryption.Decrypt(
                        await result.Content.ReadAsByteArrayAsync()))
                : null;
        }

        /// <summary>
        /// Reports the start of a blackout. The time is sent in round-trip "o" format so its offset
        /// and kind survive. Failures are only logged, and the caller is not told.
        /// </summary>
        public async Task BlackoutStartAsync(string userId, int trackingNumber, DateTime time)
        {
            var user = HttpUtility.UrlEncode(Encryption.EncryptString(userId));
            var encodedTrackingNumber = HttpUtility.UrlEncode(Encryption.EncryptString(trackingNumber.ToString()));
            var encodedTime = HttpUtility.UrlEncode(Encryption.EncryptString(time.ToString("o")));
            var response =
                await tvodRestService
                    .GetAsync("BlackoutStart?userId=" + user + "&trackingNumber=" + encodedTrackingNumber + "&time=" + encodedTime + "");
            if (!response.IsSuccessStatusCode)
            {
                DiagnosticLog.AddToDiagnosticLog("BlackoutStartAsync", "Error", response.ReasonPhrase);
            }
        }

        /// <summary>
        /// Mirror of BlackoutStartAsync for the stop event, with the same encoding and the same
        /// log-only failure handling.
        /// </summary>
        public async Task BlackoutStopAsync(string userId, int trackingNumber, DateTime time)
        {
            var user = HttpUtility.UrlEncode(Encryption.EncryptString(userId));
            var encodedTrackingNumber = HttpUtility.UrlEncode(Encryption.EncryptString(trackingNumber.ToString()));
            var encodedTime = HttpUtility.UrlEncode(Encryption.EncryptString(time.ToString("o")));
            var response =
                await tvodRestService
                    .GetAsync("BlackoutStop?userId=" + user + "&trackingNumber=" + encodedTrackingNumber + "&time=" + encodedTime + "");
            if (!response.IsSuccessStatusCode)
            {
                DiagnosticLog.AddToDiagnosticLog("BlackoutStopAsync", "Error", response.ReasonPhrase);
            }
        }

        /// <summary>
        /// Returns the response body as plain text, without decrypting it, or null on an error
        /// status.
        /// </summary>
        public async Task<string> GetUserSessionAsync(string userId)
        {
            var user = HttpUtility.UrlEncode(Encryption.EncryptString(userId));
            var response =
                await tvodRestService.GetAsync($"GetUserSession?userId={user}");
            return response.IsSuccessStatusCode
                ? await response.Content.ReadAsStringAsync()
                : null;
        }

        /// <summary>
        /// Binary-serializes the recording, encrypts the bytes, Base64-encodes them and posts all
        /// three values as a form body. Only a 404 triggers a retry, which sends the same values in
        /// a GET query string. The result is the server's body parsed as a boolean.
        /// </summary>
        public async Task<bool> InsertTransactionAsync(string userId, string trackingNumber,
            RecordingData recordingData)
        {
            var userName = Encryption.EncryptString(userId);
            var encryptedTrackingNumber = Encryption.EncryptString(trackingNumber);
            string data;
            using (var ms = new MemoryStream())
            {
#pragma warning disable CS0618
                // Simple assembly format writes type assembly names without version details.
                var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter
                {
                    AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple
                };
                formatter.Serialize(ms, recordingData);
                var bytes = Encryption.EncryptBytes(ms.ToArray());
#pragma warning restore CS0618
                // Base64 turns the encrypted bytes into text for the form. Because Base64 can
                // contain '+', '/' and '=', each value is URL-encoded again below.
                data = Convert.ToBase64String(bytes);
            }

            var listValues = new List<string>();
            listValues.Add($"userId={HttpUtility.UrlEncode(userName)}");
            listValues.Add($"trackingNumber={HttpUtility.UrlEncode(encryptedTrackingNumber)}");
            listValues.Add($"data={HttpUtility.UrlEncode(data)}");
            // A null encoding makes StringContent use UTF-8.
            var content = new StringContent(
                string.Join("&", listValues),
                encoding: null,
                "application/x-www-form-urlencoded");

            var requestUri =
                $"InsertTransaction";
            var message = await tvodRestService.PostAsync(requestUri, content);
            var isSuccess = message.IsSuccessStatusCode;
            if (isSuccess)
            {
                // Convert.ToBoolean accepts only "true" or "false" (case-insensitive); any other
                // body throws back to the caller.
                return Convert.ToBoolean(await message.Content.ReadAsStringAsync());
            }
            // Error statuses other than 404 return false without a retry.
            if (message.StatusCode != HttpStatusCode.NotFound) return false;
            var httpData = HttpUtility.UrlEncode(data);
            requestUri = $"InsertTransaction?userId={HttpUtility.UrlEncode(userName)}&trackingNumber={HttpUtility.UrlEncode(encryptedTrackingNumber)}&data={httpData}";
            var result = await tvodRestService.GetAsync(requestUri);
            isSuccess = result.IsSuccessStatusCode;
            if (isSuccess)
            {
                isSuccess = Convert.ToBoolean(await result.Content.ReadAsStringAsync());
            }
            return isSuccess;
        }

        /// <summary>
        /// Returns the tracking number, or -1 on an error status. The request is waited on
        /// synchronously; only the body read is awaited.
        /// </summary>
        public async Task<int> GetTrackingNumberAsync(string userId)
        {
            var user = HttpUtility.UrlEncode(Encryption.EncryptString(userId));
            var message = tvodRestService
                .GetAsync($"GetTrackingNumber?userId={user}")
                .Result;
            return message.IsSuccessStatusCode
                ? Convert.ToInt32(await message.Content.ReadAsStringAsync())
                : -1;
        }

        /// <summary>
        /// Returns the raw response bytes without decrypting them, or an empty array on failure, so
        /// callers check the length.
        /// </summary>
        public async Task<byte[]> GetAssignmentsListAsync(string userId, string homeTeam)
        {
            var user = HttpUtility.UrlEncode(Encryption.EncryptString(userId));
            var team = HttpUtility.UrlEncode(Encryption.EncryptString(homeTeam));
            var result = await tvodRestService
                .GetAsync($"GetAssignmentList?userId={user}&team={team}");
            return result.IsSuccessStatusCode ? await result.Content.ReadAsByteArrayAsync() : new byte[] { };
        }

        /// <summary>
        /// Insurance provider names, decrypted and deserialized into a string array; an empty array
        /// on an error status.
        /// </summary>
        public async Task<string[]> GetInsuranceValuesAsync(string userId)
        {
            var user = HttpUtility.UrlEncode(Encryption.EncryptString(userId));
            var msg = await tvodRestService.GetAsync($"GetInsuranceProviderList?userId={user}");
            return msg.IsSuccessStatusCode
#pragma warning disable SYSLIB0011
                ? (string[])
                Encryption.DeserializeObject(
                    Encryption.Decrypt(
                        await msg.Content.ReadAsByteArrayAsync()))
                : new string[0];
#pragma warning restore SYSLIB0011
        }

        /// <summary>
        /// Blocking version of GetInsuranceValuesAsync with the same empty-array result on failure.
        /// </summary>
        public string[] GetInsuranceValues(string userId)
        {
            var user = HttpUtility.UrlEncode(Encryption.EncryptString(userId));
            var msg = tvodRestService.GetAsync($"GetInsuranceProviderList?userId={user}").Result;
            return !msg.IsSuccessStatusCode
                ? new string[0]
#pragma warning disable SYSLIB0011
                : (string[])
                Encryption.DeserializeObject(Encryption.Decrypt(msg.Content.ReadAsByteArrayAsync().Result));
#pragma warning restore SYSLIB0011

        }

        /// <summary>
        /// Asks the SOAP lookup service for this user's service URL. On an empty answer it returns
        /// false and changes nothing. Otherwise it stores the URL in the settings, recomputes the
        /// REST base address and rebuilds the shared client. It uses its own HttpClient without the
        /// proxy settings.
        /// </summary>
        public async Task<bool> SetLocalServerUriAsync(string userId)
        {
            // The configured TraceServiceUrl takes precedence over the built-in default.
            var url = System.Configuration.ConfigurationManager.AppSettings["TraceServiceUrl"] ?? DEFAULT_WEBSERVICE_URL;

            var httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri(url);
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("text/xml"));
            httpClient.DefaultRequestHeaders.Add("SOAPAction", "\"http://tempuri.org/GetWebServiceUrlForUser\"");

            // The user id is XML-escaped, so characters like '<' or '&' cannot break the envelope.
            var
                requestBody =
                    $@"<?xml version=""1.0"" encoding=""utf-8""?><soap:Envelope xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema""><soap:Body><GetWebServiceUrlForUser xmlns=""http://tempuri.org/""><userID>{
                        System.Security.SecurityElement.Escape(userId)}</userID></GetWebServiceUrlForUser></soap:Body></soap:Envelope>";

            //And now the call:
            var response = await httpClient.PostAsync(string.Empty,
                new StringContent(requestBody, Encoding.UTF8, "text/xml"));
            // The body is read whatever the status. A body that is not XML makes XDocument.Parse
            // throw to the caller, and SingleOrDefault throws if more than one result element
            // exists.
            var result = await response.Content.ReadAsStringAsync();

            //Read the result:
            var originalElement = XDocument.Parse(result).Descendants().SingleOrDefault(p => p.Name.LocalName == "GetWebServiceUrlForUserResult");
            var newUrl = originalElement != null ? originalElement.Value : string.Empty;
            if (string.IsNullOrEmpty(newUrl))
            {
                return false;
            }

            // The static URL must be set before the flush, so the rebuilt client skips the
            // derivation branch and takes this address.
            GlobalVar.Instance.AppSettings.LocalWebServiceUrl = newUrl;
            var uri = new Uri(newUrl);
            var restPath = "/tvodrestservice/api/tvod/";
            tvodRestServiceUrl = new Uri(new Uri(uri.GetLeftPart(UriPartial.Authority)), restPath);
            tvodRestService = GetRestServiceInstance(true);

            return true;
        }

        /// <summary>
        /// Unlike the other methods, this expects an id that is already encrypted and only
        /// URL-encodes it. Quotes are stripped so a JSON-quoted body such as "\"true\"" parses; an
        /// error status gives false.
        /// </summary>
        public async Task<bool> CheckUserStatus(string encryptedUserId)
        {
            var response = await tvodRestService.GetAsync($"CheckUserStatus?userId={HttpUtility.UrlEncode(encryptedUserId)}");
            var result = await response.Content.ReadAsStringAsync();

            return response.IsSuccessStatusCode ? Convert.ToBoolean(result.Replace("\"", "")) : false;
        }

        /// <summary>
        /// The password travels as the "token" parameter, and getUserFlags=true is always sent. The
        /// raw bytes are returned undecrypted, or an empty array on failure.
        /// </summary>
        public async Task<byte[]> LoginAsync(string userId, string userPassword)
        {
            var user = HttpUtility.UrlEncode(Encryption.EncryptString(userId));
            var password =
                HttpUtility.UrlEncode(Encryption.EncryptString(userPassword));
            var result = await tvodRestService.GetAsync("LoginUser?userId=" + user + "&token=" + password + "&getUserFlags=true");

            return result.IsSuccessStatusCode ? await result.Content.ReadAsByteArrayAsync() : new byte[] { };
        }

        /// <summary>
        /// Returns false on an error status; otherwise the body parsed as a boolean.
        /// </summary>
        public async Task<bool> ResetPasswordAsync(string userId)
        {
            var user = HttpUtility.UrlEncode(Encryption.EncryptString(userId));
            var response =
                await tvodRestService.GetAsync($"ResetPassword?userId={user}");
            var isSuccess = response.IsSuccessStatusCode;
            if (isSuccess)
            {
                isSuccess = Convert.ToBoolean(await response.Content.ReadAsStringAsync());
            }
            return isSuccess;
        }

        /// <summary>
        /// Both the old and the new password are encrypted separately. The result is false on an
        /// error status, else the body parsed as a boolean.
        /// </summary>
        public async Task<bool> ChangePasswordAsync(string userId, string oldPassword, string updatedPassword)
        {
            var user = HttpUtility.UrlEncode(Encryption.EncryptString(userId));
            var old = HttpUtility.UrlEncode(Encryption.EncryptString(oldPassword));
            var updated =
                HttpUtility.UrlEncode(Encryption.EncryptString(updatedPassword));
            var response =
                await tvodRestService
                    .GetAsync($"ChangePassword?userId={user}&old={old}&updated={updated}");
            var isSuccess = response.IsSuccessStatusCode;
            if (isSuccess)
            {
                isSuccess = Convert.ToBoolean(
                    await response.Content.ReadAsStringAsync());
            }
            return isSuccess;
        }

        /// <summary>
        /// All eight inputs are encrypted, including empty ones. insuranceId is sent as policyNo
        /// and payer as insCompName. An error status gives an empty array.
        /// </summary>
        public async Task<PatientSearchItem[]> PatientSearchAsync(string lastName, string firstName,
            string accountNumber, string mrn, string dateBirth,
            string insuranceId, string payer, string userId)
        {
            var user = HttpUtility.UrlEncode(Encryption.EncryptString(userId));

            lastName = HttpUtility.UrlEncode(Encryption.EncryptString(lastName));
            firstName = HttpUtility.UrlEncode(Encryption.EncryptString(firstName));
            accountNumber = HttpUtility.UrlEncode(Encryption.EncryptString(accountNumber));
            mrn = HttpUtility.UrlEncode(Encryption.EncryptString(mrn));
            dateBirth = HttpUtility.UrlEncode(Encryption.EncryptString(dateBirth));
            payer = HttpUtility.UrlEncode(Encryption.EncryptString(payer));
            insuranceId = HttpUtility.UrlEncode(Encryption.EncryptString(insuranceId));

            var response = await tvodRestService.GetAsync(
                    $"PatientSearch?userId={user}&lastName={lastName}&firstName={firstName}&accountNumber={accountNumber}&mrn={mrn}&dateBirth={dateBirth}&policyNo={insuranceId}&insCompName={payer}");

            return response.IsSuccessStatusCode
                ? (PatientSearchItem[])
                Encryption.DeserializeObject(
                    Encryption.Decrypt(
                        await response.Content.ReadAsByteArrayAsync()))
                : new PatientSearchItem[0];
        }

        /// <summary>
        /// On an error status this returns a new, empty PatientSearchItem rather than null, so a
        /// null check cannot detect failure.
        /// </summary>
        public async Task<PatientSearchItem> QuickIndexSearchAsync(string accountNumber, string mrn, string userId)
        {
            var user = HttpUtility.UrlEncode(Encryption.EncryptString(userId));
            accountNumber = HttpUtility.UrlEncode(Encryption.EncryptString(accountNumber));
            mrn = HttpUtility.UrlEncode(Encryption.EncryptString(mrn));

            var response = await tvodRestService.GetAsync(
                    $"QuickIndexPatientSearch?userId={user}&accountNumber={accountNumber}&mrn={mrn}");

            return response.IsSuccessStatusCode
                ? (PatientSearchItem)
                Encryption.DeserializeObject(
                    Encryption.Decrypt(
                        await response.Content.ReadAsByteArrayAsync()))
                : new PatientSearchItem();
        }
    }
}
