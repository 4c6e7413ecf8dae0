using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;

namespace eDocument.Tests
{
    /// <summary>An HTTP server on a free port of 127.0.0.1 that answers each request it gets in turn, until disposed.</summary>
    public sealed class HttpStandIn : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public HttpStandIn(Action<HttpListenerContext> answer)
        {
            Url = FreeUrl();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Factory.StartNew(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = _listener.GetContext();
                    }
                    catch (Exception) when (!_listener.IsListening)
                    {
                        return;
                    }
                    answer(context);
                }
            }, TaskCreationOptions.LongRunning);
        }

        public string Url { get; }

        /// <summary>The address of a port of 127.0.0.1 that is free now.</summary>
        public static string FreeUrl()
        {
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            string url = $"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}/";
            port.Stop();
            return url;
        }

        /// <summary>
        /// The master licence API stand-in (stubs/LicenseServer) at url; loaded by its path, so that the site (which
        /// loads this assembly) needs no copy of the program.
        /// </summary>
        public static IDisposable StartLicenseApi(string url)
        {
            return (IDisposable)Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LicenseServer.exe"))
                .GetType("LicenseServer.MasterLicenseApi").GetMethod("Start").Invoke(null, new object[] { url });
        }

        public void Dispose() => _listener.Close();
    }
}
