// Stands in for the master licence API that the eDocument API asks for the licences of customers' keys
// (POST {address}license with a licence request). It issues no licence: every request is refused with 403.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace LicenseServer
{
    public sealed class MasterLicenseApi : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        private MasterLicenseApi(string url)
        {
            _listener.Prefixes.Add(url.EndsWith("/") ? url : url + "/");
            _listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "MasterLicenseApi" }.Start();
        }

        /// <summary>Answers at url (for instance http://127.0.0.1:5081/) until disposed.</summary>
        public static MasterLicenseApi Start(string url)
        {
            return new MasterLicenseApi(url);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Listen()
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
                string request = new StreamReader(context.Request.InputStream).ReadToEnd();
                Console.WriteLine($"{context.Request.HttpMethod} {context.Request.RawUrl} refused: {request}");
                byte[] body = Encoding.UTF8.GetBytes("{\"Message\":\"No licence is issued.\"}");
                context.Response.StatusCode = (int)HttpStatusCode.Forbidden;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }

    internal static class Program
    {
        private static void Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : "http://127.0.0.1:5081/";
            using (MasterLicenseApi.Start(url))
            {
                Console.WriteLine("Master licence API stand-in on " + url + ", refusing every licence. Press Ctrl+C to stop.");
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                stop.WaitOne();
            }
        }
    }
}
