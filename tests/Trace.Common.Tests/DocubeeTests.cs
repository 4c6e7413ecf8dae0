using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Trace.Common.Vendors.Docubee;
using Xunit;

namespace Trace.Common.Tests
{
    /// <summary>
    /// The e-signature client against a local listener that answers every request with a process
    /// status.
    /// </summary>
    public class DocubeeTests : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string baseUri;
        private readonly List<string> tokens = new List<string>();

        public DocubeeTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            baseUri = $"http://127.0.0.1:{port}";
            listener.Prefixes.Add(baseUri + "/");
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

                lock (tokens)
                {
                    tokens.Add(context.Request.Headers["Authorization"]);
                }

                var data = Encoding.UTF8.GetBytes(@"{ ""processId"": ""p1"", ""status"": ""pending"" }");
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
        }

        [Fact]
        public void EachClientSendsItsOwnAccessToken()
        {
            var first = new DocubeeApi("first-token", baseUri);
            var second = new DocubeeApi("second-token", baseUri);

            Assert.Equal("pending", second.GetSignatureProcess("p1").Result.Status);
            Assert.Equal("pending", first.GetSignatureProcess("p1").Result.Status);

            Assert.Equal(new[] { "second-token", "first-token" }, tokens);
        }
    }
}
