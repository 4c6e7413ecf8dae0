// Stands in for the web server (IIS) that hosts the site's System.Web application: an HttpListener at the given address
// hands each request to ASP.NET in the site's own application domain (ApplicationHost), as IIS does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace Microsoft.Owin.Host.SystemWeb
{
    public sealed class SiteServer : IDisposable
    {
        private static readonly HashSet<string> UnsentHeaders = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "Content-Length", "Transfer-Encoding", "Connection", "Keep-Alive", "Server", "Date"
        };

        private readonly HttpListener _listener = new HttpListener();
        private readonly SiteRuntime _runtime;

        private SiteServer(string url, SiteRuntime runtime)
        {
            _runtime = runtime;
            _listener.Prefixes.Add(url.EndsWith("/") ? url : url + "/");
            _listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "SiteServer" }.Start();
        }

        /// <summary>
        /// Starts the site found in physicalPath (its web.config, its assemblies in bin/ or beside web.config) at url,
        /// for instance http://127.0.0.1:5080/.
        /// </summary>
        public static SiteServer Start(string url, string physicalPath)
        {
            string path = Path.GetFullPath(physicalPath);
            var runtime = (SiteRuntime)ApplicationHost.CreateApplicationHost(typeof(SiteRuntime), "/", path);
            return new SiteServer(url, runtime);
        }

        /// <summary>Runs one request in the site without the listener; the first one starts the application.</summary>
        public int Get(string pathAndQuery)
        {
            return _runtime.Process(new SiteRequest { Method = "GET", RawUrl = pathAndQuery, Headers = new string[0][] }).Status;
        }

        public void Dispose()
        {
            _listener.Close();
            try
            {
                _runtime.Stop();
            }
            catch (AppDomainUnloadedException)
            {
            }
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
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest source = context.Request;
            HttpListenerResponse target = context.Response;
            try
            {
                var headers = new List<string[]>();
                foreach (string name in source.Headers.AllKeys)
                    headers.Add(new[] { name, source.Headers[name] });
                var body = new MemoryStream();
                source.InputStream.CopyTo(body);

                SiteResponse response = _runtime.Process(new SiteRequest
                {
                    Method = source.HttpMethod,
                    RawUrl = source.RawUrl,
                    Headers = headers.ToArray(),
                    Body = body.ToArray(),
                    LocalAddress = source.LocalEndPoint.Address.ToString(),
                    LocalPort = source.LocalEndPoint.Port,
                    RemoteAddress = source.RemoteEndPoint.Address.ToString(),
                    RemotePort = source.RemoteEndPoint.Port
                });

                target.StatusCode = response.Status;
                foreach (string[] header in response.Headers)
                {
                    if (header[0].Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                        target.ContentType = header[1];
                    else if (!UnsentHeaders.Contains(header[0]))
                        target.Headers.Add(header[0], header[1]);
                }
                target.ContentLength64 = response.Body.Length;
                target.OutputStream.Write(response.Body, 0, response.Body.Length);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Request " + source.HttpMethod + " " + source.RawUrl + " failed: " + e.Message);
                try
                {
                    target.StatusCode = 500;
                }
                catch (InvalidOperationException)
                {
                    // Already answered: the listener answers a POST without Content-Length with 411 itself and closes
                    // the response (ObjectDisposedException), or the headers went out before the failure.
                }
            }
            finally
            {
                target.Close();
            }
        }
    }

    [Serializable]
    public sealed class SiteRequest
    {
        public string Method;
        public string RawUrl;
        public string[][] Headers;
        public byte[] Body;
        public string LocalAddress = "127.0.0.1";
        public int LocalPort = 80;
        public string RemoteAddress = "127.0.0.1";
        public int RemotePort;
    }

    [Serializable]
    public sealed class SiteResponse
    {
        public int Status = 200;
        public List<string[]> Headers = new List<string[]>();
        public byte[] Body;
    }

    /// <summary>Lives in the site's application domain and runs requests through HttpRuntime.</summary>
    public sealed class SiteRuntime : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public SiteResponse Process(SiteRequest request)
        {
            var workerRequest = new ListenerWorkerRequest(request);
            HttpRuntime.ProcessRequest(workerRequest);
            workerRequest.Completed.WaitOne();
            return workerRequest.Response;
        }

        public void Stop()
        {
            HttpRuntime.UnloadAppDomain();
        }
    }

    internal sealed class ListenerWorkerRequest : HttpWorkerRequest
    {
        private readonly SiteRequest _request;
        private readonly string _path;
        private readonly string _query;
        private readonly MemoryStream _body = new MemoryStream();

        public readonly ManualResetEvent Completed = new ManualResetEvent(false);
        public readonly SiteResponse Response = new SiteResponse();

        public ListenerWorkerRequest(SiteRequest request)
        {
            _request = request;
            int queryStart = request.RawUrl.IndexOf('?');
            _path = queryStart < 0 ? request.RawUrl : request.RawUrl.Substring(0, queryStart);
            _query = queryStart < 0 ? "" : request.RawUrl.Substring(queryStart + 1);
        }

        public override string GetUriPath() => _path;
        public override string GetQueryString() => _query;
        public override string GetRawUrl() => _request.RawUrl;
        public override string GetHttpVerbName() => _request.Method;
        public override string GetHttpVersion() => "HTTP/1.1";
        public override string GetRemoteAddress() => _request.RemoteAddress;
        public override int GetRemotePort() => _request.RemotePort;
        public override string GetLocalAddress() => _request.LocalAddress;
        public override int GetLocalPort() => _request.LocalPort;
        public override string GetAppPath() => HttpRuntime.AppDomainAppVirtualPath;
        public override string GetAppPathTranslated() => HttpRuntime.AppDomainAppPath;
        public override string GetFilePath() => _path;
        public override string GetFilePathTranslated() => MapPath(_path);
        public override string GetPathInfo() => "";

        public override string MapPath(string virtualPath)
        {
            string relative = virtualPath.StartsWith(GetAppPath()) ? virtualPath.Substring(GetAppPath().Length) : virtualPath;
            return Path.Combine(HttpRuntime.AppDomainAppPath, relative.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
        }

        public override string GetKnownRequestHeader(int index) => GetUnknownRequestHeader(GetKnownRequestHeaderName(index));

        public override string GetUnknownRequestHeader(string name)
        {
            foreach (string[] header in _request.Headers)
                if (string.Equals(header[0], name, StringComparison.OrdinalIgnoreCase)) return header[1];
            return null;
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            var unknown = new List<string[]>();
            foreach (string[] header in _request.Headers)
                if (GetKnownRequestHeaderIndex(header[0]) < 0) unknown.Add(header);
            return unknown.ToArray();
        }

        public override byte[] GetPreloadedEntityBody() => _request.Body;
        public override int GetPreloadedEntityBodyLength() => _request.Body?.Length ?? 0;
        public override bool IsEntireEntityBodyIsPreloaded() => true;

        public override void SendStatus(int statusCode, string statusDescription) => Response.Status = statusCode;
        public override void SendKnownResponseHeader(int index, string value) => Response.Headers.Add(new[] { GetKnownResponseHeaderName(index), value });
        public override void SendUnknownResponseHeader(string name, string value) => Response.Headers.Add(new[] { name, value });
        public override void SendResponseFromMemory(byte[] data, int length) => _body.Write(data, 0, length);

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (FileStream file = File.OpenRead(filename))
            {
                file.Seek(offset, SeekOrigin.Begin);
                byte[] buffer = new byte[length];
                int read = file.Read(buffer, 0, buffer.Length);
                _body.Write(buffer, 0, read);
            }
        }

        public override void SendResponseFromFile(IntPtr handle, long offset, long length)
        {
            throw new NotSupportedException();
        }

        public override void FlushResponse(bool finalFlush)
        {
        }

        public override void EndOfRequest()
        {
            Response.Body = _body.ToArray();
            Completed.Set();
        }
    }
}
