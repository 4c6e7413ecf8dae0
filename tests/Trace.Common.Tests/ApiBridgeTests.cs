using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using LandaRen.Core.Utilities;
using Newtonsoft.Json;
using Trace.Common.Clients;
using Trace.Common.CustomFields.Models;
using Xunit;

namespace Trace.Common.Tests
{
    /// <summary>
    /// The bridge against a client API on a local listener; version 1 headers and bodies are
    /// AES-encrypted text.
    /// </summary>
    public class ApiBridgeTests : IDisposable
    {
        private const string ServiceGuid = "6d1c0f7e-0000-4000-8000-000000000001";
        private readonly HttpListener listener = new HttpListener();
        private readonly string baseUri;
        private readonly List<HttpListenerRequest> requests = new List<HttpListenerRequest>();
        private Func<HttpListenerRequest, (int Status, string Body)> answer;

        public ApiBridgeTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            baseUri = $"http://127.0.0.1:{port}/ClientServices";
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(Serve);
        }

        public void Dispose()
        {
            listener.Close();
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                lock (requests)
                {
                    requests.Add(context.Request);
                }

                var (status, body) = answer(context.Request);
                context.Response.StatusCode = status;
                var data = Encoding.UTF8.GetBytes(body);
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
        }

        [Fact]
        public void LongListSearchSendsTheUserAndReadsTheOptions()
        {
            answer = request => (200, AesEncryption.Encrypt256(JsonConvert.SerializeObject(new[]
            {
                new CustomFieldDropDownItem { FieldID = 7, SelectValueItemId = 1, SelectValue = "Cardiology" },
                new CustomFieldDropDownItem { FieldID = 7, SelectValueItemId = 2, SelectValue = "Cardiac surgery" }
            })));
            var bridge = new ApiBridge(baseUri, apiProxySettings: null, serviceGuid: ServiceGuid);

            var options = bridge.SearchCustomFieldLongList("jroe", 7, "card");

            Assert.Equal(new[] { "Cardiology", "Cardiac surgery" }, options.ConvertAll(o => o.SelectValue));
            var request = requests[0];
            Assert.Equal("/ClientServices/api/customlonglist/7/card", request.Url.AbsolutePath);
            Assert.Equal(ServiceGuid, AesEncryption.Decrypt256(request.Headers["X-Trace-ClientID-Token"]));
            Assert.Equal("jroe", JsonConvert.DeserializeObject<UserToken>(AesEncryption.Decrypt256(request.Headers["X-Trace-User-Token"])).UserID);
        }

        [Fact]
        public void RejectedSignInComesBackAsActivationError()
        {
            answer = request => (401, string.Empty);
            var bridge = new ApiBridge(baseUri, apiProxySettings: null, serviceGuid: ServiceGuid);

            var result = bridge.ActivateUser("jroe", "wrong", ApplicationTypes.TVOD);

            Assert.Null(result.UserData);
            Assert.IsType<WebException>(result.ActivationException);
            Assert.Equal("/ClientServices/api/login/1", requests[0].Url.AbsolutePath);
            var token = JsonConvert.DeserializeObject<UserToken>(AesEncryption.Decrypt256(requests[0].Headers["X-Trace-User-Token"]));
            Assert.Equal("wrong", token.PassPhrase);
        }

        [Fact]
        public void UserDataRetriesWaitTheGivenMilliseconds()
        {
            answer = request => (500, string.Empty);
            var bridge = new ApiBridge(baseUri, apiProxySettings: null, serviceGuid: ServiceGuid);
            var watch = System.Diagnostics.Stopwatch.StartNew();

            var user = bridge.GetUserData("jroe", ApplicationTypes.TVOD, retryCount: 2, retryDelay: 200);

            Assert.Null(user);
            Assert.Equal(3, requests.Count);
            Assert.InRange(watch.ElapsedMilliseconds, 200, 10000);
        }
    }
}
