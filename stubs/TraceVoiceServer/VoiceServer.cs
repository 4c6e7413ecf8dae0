// Stands in for the Trace Voice web services on HttpListener: the REST service
// (tvodrestservice/api/tvod/...), the SOAP service lookup (TraceService.asmx) and the client
// services' custom list search (ClientServices/api/customlonglist), with the payloads the client
// reads and writes: encrypted query values and encrypted BinaryFormatter answers.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Linq;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;
using LandaRen.TraceVoice.Lib.ServiceObjects;
using Newtonsoft.Json;
using Encryption = LandaRen.TraceVoice.Lib.Utilities.Encryption;

namespace TraceVoiceServer
{
    public sealed class VoiceServer : IDisposable
    {
        private const string RestPath = "/tvodrestservice/api/tvod/";
        private const string LookupPath = "/TraceVoiceServices/TraceService.asmx";
        private const string LongListPath = "/ClientServices/api/customlonglist/";
        private readonly HttpListener listener = new HttpListener();
        private readonly string prefix;

        public VoiceServer(string prefix, string dataFolder)
        {
            this.prefix = prefix.EndsWith("/") ? prefix : prefix + "/";
            Data = new VoiceData(dataFolder);
            listener.Prefixes.Add(this.prefix);
        }

        public VoiceData Data { get; }

        /// <summary>
        /// The address the service lookup hands out, and the one to put in the client's
        /// WebServiceUrl setting.
        /// </summary>
        public string ServiceUrl => prefix.TrimEnd('/') + LookupPath;

        public void Start()
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception) when (!listener.IsListening)
                    {
                        return;
                    }
                    catch (ObjectDisposedException)
                    {
                        return;
                    }

                    _ = Task.Run(() => Handle(context));
                }
            });
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                var path = request.Url.AbsolutePath;
                Console.WriteLine($"{DateTime.Now:T} {request.HttpMethod} {path}");
                if (path.StartsWith(RestPath, StringComparison.OrdinalIgnoreCase))
                {
                    HandleRest(path.Substring(RestPath.Length), ReadValues(request), request, response);
                }
                else if (path.Equals(LookupPath, StringComparison.OrdinalIgnoreCase) && request.HttpMethod == "POST")
                {
                    HandleLookup(request, response);
                }
                else if (path.StartsWith(LongListPath, StringComparison.OrdinalIgnoreCase))
                {
                    HandleLongList(path.Substring(LongListPath.Length), request, response);
                }
                else
                {
                    response.StatusCode = 404;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                response.StatusCode = 500;
            }
            finally
            {
                response.Close();
            }
        }

        /// <summary>
        /// Query values, and for url-encoded POSTs the form values, URL-decoded but still encrypted.
        /// </summary>
        private static NameValueCollection ReadValues(HttpListenerRequest request)
        {
            var raw = request.RawUrl;
            var values = HttpUtility.ParseQueryString(raw.Contains("?") ? raw.Substring(raw.IndexOf('?') + 1) : string.Empty);
            if (request.HttpMethod == "POST" && (request.ContentType ?? string.Empty).StartsWith("application/x-www-form-urlencoded"))
            {
                using (var reader = new StreamReader(request.InputStream))
                {
                    values.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
                }
            }

            return values;
        }

        private void HandleRest(string route, NameValueCollection values, HttpListenerRequest request, HttpListenerResponse response)
        {
            string Arg(string name) => Encryption.DecryptString(values[name]);
            var userId = Arg("userId");
            switch (route.ToLowerInvariant())
            {
                case "loginuser":
                    WriteObject(response, Data.Login(userId, Arg("token")));
                    break;
                case "checkuserstatus":
                    WriteText(response, Data.IsActiveUser(userId) ? "true" : "false");
                    break;
                case "getserver":
                    if (!Data.IsActiveUser(userId))
                    {
                        response.StatusCode = 403;
                        break;
                    }

                    WriteObject(response, new Server());
                    break;
                case "getstandardfields":
                    WriteObject(response, Data.GetStandardFields());
                    break;
                case "getcustomfields":
                    WriteObject(response, Data.GetCustomFields());
                    break;
                case "getinsuranceproviderlist":
                    WriteObject(response, Data.GetInsuranceProviders());
                    break;
                case "getassignmentlist":
                    WriteObject(response, Data.GetAssignments());
                    break;
                case "gettrackingnumber":
                    WriteText(response, Data.NextTrackingNumber().ToString());
                    break;
                case "getusersession":
                    WriteText(response, Guid.NewGuid().ToString());
                    break;
                case "blackoutstart":
                case "blackoutstop":
                    Data.AddBlackout(userId, Arg("trackingNumber"), route.Substring(8), Arg("time"));
                    break;
                case "resetpassword":
                    WriteText(response, Data.ResetPassword(userId) ? "true" : "false");
                    break;
                case "changepassword":
                    WriteText(response, Data.ChangePassword(userId, Arg("old"), Arg("updated")) ? "true" : "false");
                    break;
                case "patientsearch":
                    WriteObject(response, Data.SearchPatients(Arg("lastName"), Arg("firstName"), Arg("accountNumber"), Arg("mrn"),
                        Arg("dateBirth"), Arg("policyNo"), Arg("insCompName")));
                    break;
                case "quickindexpatientsearch":
                    // The client sends the account "UNASSIGNED" with an MRN search.
                    var account = Arg("accountNumber");
                    WriteObject(response, Data.SearchPatients(null, null, string.Equals(account, "UNASSIGNED", StringComparison.OrdinalIgnoreCase) ? null : account,
                        Arg("mrn"), null, null, null).FirstOrDefault() ?? new PatientSearchItem());
                    break;
                case "sendfiles":
                    SaveUploadedFile(request);
                    break;
                case "inserttransaction":
                    var encrypted = Convert.FromBase64String(values["data"]);
                    var recording = (RecordingData)Encryption.DeserializeObject(Encryption.Decrypt(encrypted));
                    Data.AddTransaction(userId, Arg("trackingNumber"), recording, encrypted);
                    WriteText(response, "true");
                    break;
                default:
                    response.StatusCode = 404;
                    break;
            }
        }

        /// <summary>
        /// GetWebServiceUrlForUser: the address of the user's Trace Voice service, empty for an
        /// unknown user.
        /// </summary>
        private void HandleLookup(HttpListenerRequest request, HttpListenerResponse response)
        {
            XDocument envelope;
            using (var reader = new StreamReader(request.InputStream))
            {
                envelope = XDocument.Parse(reader.ReadToEnd());
            }

            var userId = envelope.Descendants().FirstOrDefault(e => e.Name.LocalName == "userID")?.Value;
            var url = Data.IsActiveUser(userId) ? ServiceUrl : string.Empty;
            response.ContentType = "text/xml; charset=utf-8";
            WriteText(response,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + "<GetWebServiceUrlForUserResponse xmlns=\"http://tempuri.org/\"><GetWebServiceUrlForUserResult>" + SecurityElement.Escape(url)
                + "</GetWebServiceUrlForUserResult></GetWebServiceUrlForUserResponse></soap:Body></soap:Envelope>");
        }

        /// <summary>
        /// customlonglist/{fieldId}/{text}: the client id and user token headers must decrypt;
        /// the answer is the encrypted JSON list of matching items.
        /// </summary>
        private void HandleLongList(string rest, HttpListenerRequest request, HttpListenerResponse response)
        {
            var clientId = AesEncryption.Decrypt256(request.Headers["X-Trace-ClientID-Token"]);
            var token = JsonConvert.DeserializeAnonymousType(AesEncryption.Decrypt256(request.Headers["X-Trace-User-Token"]), new { UserID = string.Empty });
            if (!Guid.TryParse(clientId, out _) || !Data.IsActiveUser(token.UserID))
            {
                response.StatusCode = 401;
                return;
            }

            var parts = rest.Split(new[] { '/' }, 2);
            var fieldId = int.Parse(parts[0]);
            var items = Data.SearchLongList(fieldId, Uri.UnescapeDataString(parts.Length > 1 ? parts[1] : string.Empty))
                .Select((value, index) => new { SelectValueItemId = index + 1, FieldID = fieldId, SelectValue = value, IsHidden = false });
            WriteText(response, AesEncryption.Encrypt256(JsonConvert.SerializeObject(items)));
        }

        /// <summary>
        /// Saves the part named "file" of a multipart upload under its file name.
        /// </summary>
        private void SaveUploadedFile(HttpListenerRequest request)
        {
            byte[] body;
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                body = memory.ToArray();
            }

            var boundary = request.ContentType.Split(';').Select(p => p.Trim())
                .First(p => p.StartsWith("boundary=")).Substring(9).Trim('"');
            var latin = Encoding.GetEncoding(28591);
            var text = latin.GetString(body);
            foreach (var part in text.Split(new[] { "--" + boundary }, StringSplitOptions.None))
            {
                var headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (headerEnd < 0)
                {
                    continue;
                }

                var headers = part.Substring(0, headerEnd);
                var name = HeaderParameter(headers, "name");
                var fileName = HeaderParameter(headers, "filename");
                if (name == "file" && !string.IsNullOrEmpty(fileName))
                {
                    var content = part.Substring(headerEnd + 4);
                    if (content.EndsWith("\r\n"))
                    {
                        content = content.Substring(0, content.Length - 2);
                    }

                    Data.SaveRecording(fileName, latin.GetBytes(content));
                }
            }
        }

        private static string HeaderParameter(string headers, string name)
        {
            var key = "; " + name + "=";
            var start = headers.IndexOf(key, StringComparison.OrdinalIgnoreCase);
            if (start < 0)
            {
                return null;
            }

            var value = headers.Substring(start + key.Length);
            var end = value.IndexOfAny(new[] { ';', '\r', '\n' });
            return (end < 0 ? value : value.Substring(0, end)).Trim().Trim('"');
        }

        private static void WriteObject(HttpListenerResponse response, object value)
        {
            var bytes = Encryption.EncryptBytes(Encryption.SerializeObject(value));
            response.ContentType = "application/octet-stream";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static void WriteText(HttpListenerResponse response, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
