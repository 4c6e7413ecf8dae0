using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using eDocument.Api;
using eDocument.Api.Core.Handlers;
using eDocument.Core.Web;
using Newtonsoft.Json.Linq;
using Xunit;

namespace eDocument.Tests
{
    public class SiteTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture _site;
        private readonly HttpClient _client;

        public SiteTests(SiteFixture site)
        {
            _site = site;
            _client = new HttpClient { BaseAddress = new Uri(site.Url), Timeout = TimeSpan.FromMinutes(2) };
        }

        [Fact]
        public void Status_ReportsDatabaseAndAssemblies()
        {
            HttpResponseMessage response = _client.GetAsync("status").Result;
            JObject status = JObject.Parse(response.Content.ReadAsStringAsync().Result);

            // Without a reachable SQL Server the database check fails, and the status says so with 500.
            Assert.Equal((string)status["db"] == "OK" ? HttpStatusCode.OK : HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Contains(status["assemblies"]["eDocument"], a => ((string)a).StartsWith("eDocument.Api"));
            Assert.Contains("no-cache", response.Headers.CacheControl?.ToString() ?? string.Join(",", response.Headers.GetValues("Cache-Control")));
        }

        [Fact]
        public void WriteLog_WritesTheClientMessageToTheServerLog()
        {
            string message = "client failure " + Guid.NewGuid();
            var body = new JObject { ["Logger"] = "client", ["Level"] = " error ", ["Message"] = message, ["ExceptionStacktrace"] = "at app.js:1" };

            HttpResponseMessage response = _client.PostAsync("customer1/log/writelog", new StringContent(body.ToString(), Encoding.UTF8, "application/json")).Result;

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            string log = File.ReadAllText(_site.LogFile);
            Assert.Contains(message + "\nStackTrace: at app.js:1", log);
        }

        [Fact]
        public void ApiFilter_RefusesRequestsWithoutAValidTokenAndAcceptsTheIssuedOne()
        {
            var user = new ApiUser("12345678901");
            string token = user.ToToken(DateTime.Now.AddMinutes(5), SiteFixture.JwtKey);
            string foreignToken = user.ToToken(DateTime.Now.AddMinutes(5), "another-key-of-more-than-32-characters");

            Assert.Equal(HttpStatusCode.Unauthorized, Get("test/signedin", null).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, Get("test/signedin", foreignToken).StatusCode);

            HttpResponseMessage accepted = Get("test/signedin", token);
            Assert.Equal(HttpStatusCode.OK, accepted.StatusCode);
            Assert.Equal("\"" + user.IdHashed + "\"", accepted.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void Preflight_IsAnsweredForTheConfiguredOriginOnly()
        {
            HttpResponseMessage allowed = Options(SiteFixture.AllowedOrigin);
            HttpResponseMessage other = Options("http://127.0.0.1:9999");

            Assert.Equal(HttpStatusCode.OK, allowed.StatusCode);
            Assert.Equal(SiteFixture.AllowedOrigin, allowed.Headers.GetValues("Access-Control-Allow-Origin").Single());
            Assert.Equal("true", allowed.Headers.GetValues("Access-Control-Allow-Credentials").Single());
            Assert.Equal(HttpStatusCode.OK, other.StatusCode);
            Assert.False(other.Headers.Contains("Access-Control-Allow-Origin"));
        }

        [Fact]
        public void ApiVersion_AnswersTheInformationalVersionOfTheBuild()
        {
            HttpResponseMessage response = _client.GetAsync("api-version").Result;

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            string version = typeof(eDocument.Api.Startup).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
            Assert.Equal(version, (string)JObject.Parse(response.Content.ReadAsStringAsync().Result)["version"]);
        }

        [Fact]
        public void PostWithoutBody_IsAnsweredAndTheHostGoesOnServing()
        {
            // The host program on the fixture's site, in a process of its own: it ends on an exception left unhandled.
            string url = HttpStandIn.FreeUrl();
            string program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OwinHost.exe");
            using (Process host = Process.Start(new ProcessStartInfo("mono", $"\"{program}\" \"{_site.Folder}\" {url}") { RedirectStandardOutput = true, UseShellExecute = false }))
            {
                try
                {
                    string line;
                    while ((line = host.StandardOutput.ReadLine()) != null && !line.StartsWith("First request")) { }
                    var uri = new Uri(url);
                    using (var client = new TcpClient(uri.Host, uri.Port))
                    using (var reader = new StreamReader(client.GetStream()))
                    {
                        byte[] request = Encoding.ASCII.GetBytes("POST /login/refresh HTTP/1.1\r\nHost: " + uri.Authority + "\r\n\r\n");
                        client.GetStream().Write(request, 0, request.Length);
                        Assert.StartsWith("HTTP/1.1 ", reader.ReadLine());
                    }

                    Assert.Equal(HttpStatusCode.Unauthorized, new HttpClient().GetAsync(url + "test/signedin").Result.StatusCode);
                }
                finally
                {
                    if (!host.HasExited) host.Kill();
                }
            }
        }

        [Fact]
        public void FailedResult_WithoutAMessage_AnswersItsStatusCode()
        {
            var request = new HttpRequestMessage();

            Assert.Equal(HttpStatusCode.NotFound, new Result<string> { IsSuccess = false, StatusCode = HttpStatusCode.NotFound }.ToHttpResponseMessage(request).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, new AttachmentResult<byte[]>(HttpStatusCode.NotFound, null).ToHttpResponseMessage(request).StatusCode);
        }

        [Fact]
        public void ApiUrl_IsTheSitesAddressWithTheCustomer()
        {
            Assert.Equal("\"" + _site.Url + "kunde1\"", _client.GetAsync("test/apiurl").Result.Content.ReadAsStringAsync().Result);
        }

        private HttpResponseMessage Get(string path, string token)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, path);
            if (token != null) request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return _client.SendAsync(request).Result;
        }

        private HttpResponseMessage Options(string origin)
        {
            var request = new HttpRequestMessage(HttpMethod.Options, "status");
            request.Headers.Add("Origin", origin);
            request.Headers.Add("Access-Control-Request-Method", "POST");
            return _client.SendAsync(request).Result;
        }
    }
}
