// Stands in for Microsoft.Owin.Host.SystemWeb: an IHttpModule that finds the site's OWIN Startup class and calls its
// Configuration(IAppBuilder) once per application, and the System.Web handler through which UseWebApi passes requests
// to Web API (Microsoft.AspNet.WebApi.Owin's part).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Principal;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Compilation;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Routing;
using System.Web.Routing;
using Owin;

namespace Microsoft.Owin.Host.SystemWeb
{
    /// <summary>
    /// Registered in web.config (system.web/httpModules). The startup class is named by the appSetting
    /// "owin:AppStartup" ("Namespace.Type, Assembly"), else it is the class Startup in the namespace named like its
    /// assembly. A startup that throws fails every request with 500, as the site could not start.
    /// </summary>
    public sealed class OwinHttpModule : IHttpModule
    {
        private static readonly object StartupLock = new object();
        private static bool _started;
        private static Exception _startupError;

        public void Init(HttpApplication context)
        {
            lock (StartupLock)
            {
                if (!_started)
                {
                    _started = true;
                    try
                    {
                        RunStartup();
                    }
                    catch (Exception e)
                    {
                        _startupError = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                        Console.Error.WriteLine("OWIN startup failed: " + _startupError.GetType().FullName + ": " + _startupError.Message);
                    }
                }
            }

            if (_startupError != null)
            {
                context.BeginRequest += (sender, args) =>
                {
                    HttpApplication app = (HttpApplication)sender;
                    app.Response.StatusCode = 500;
                    app.Response.Write("Startup failed: " + _startupError.Message);
                    app.CompleteRequest();
                };
            }
        }

        public void Dispose()
        {
        }

        private static void RunStartup()
        {
            string startupName = ConfigurationManager.AppSettings["owin:AppStartup"];
            Type startup = string.IsNullOrWhiteSpace(startupName) ? FindStartup() : Type.GetType(startupName, true);
            MethodInfo configuration = startup.GetMethod("Configuration", new[] { typeof(IAppBuilder) })
                ?? throw new MissingMethodException(startup.FullName, "Configuration(IAppBuilder)");
            object target = configuration.IsStatic ? null : Activator.CreateInstance(startup);
            configuration.Invoke(target, new object[] { new SystemWebAppBuilder() });
        }

        private static Type FindStartup()
        {
            foreach (Assembly assembly in BuildManager.GetReferencedAssemblies().Cast<Assembly>())
            {
                Type type = assembly.GetType(assembly.GetName().Name + ".Startup", false);
                if (type?.GetMethod("Configuration", new[] { typeof(IAppBuilder) }) != null) return type;
            }
            throw new EntryPointNotFoundException("No OWIN Startup class was found in the site's assemblies.");
        }
    }

    internal sealed class SystemWebAppBuilder : IAppBuilder
    {
        private readonly List<object> _middleware = new List<object>();

        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        public IAppBuilder Use(object middleware, params object[] args)
        {
            _middleware.Add(middleware);
            return this;
        }

        public IAppBuilder New()
        {
            return new SystemWebAppBuilder();
        }
    }

    public sealed class WebApiRouteHandler : IRouteHandler
    {
        private readonly HttpMessageInvoker _invoker;

        public WebApiRouteHandler(HttpConfiguration configuration)
        {
            _invoker = new HttpMessageInvoker(new HttpServer(configuration));
        }

        public IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            return new WebApiHttpHandler(_invoker);
        }
    }

    /// <summary>
    /// Turns the System.Web request into an HttpRequestMessage for Web API and writes its answer back.
    /// </summary>
    internal sealed class WebApiHttpHandler : HttpTaskAsyncHandler
    {
        private static readonly HashSet<string> UnsentHeaders = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "Content-Length", "Transfer-Encoding", "Connection", "Keep-Alive"
        };

        private readonly HttpMessageInvoker _invoker;

        public WebApiHttpHandler(HttpMessageInvoker invoker)
        {
            _invoker = invoker;
        }

        public override async Task ProcessRequestAsync(HttpContext context)
        {
            // Mono keeps HttpContext.Current in the call context under "c", which does not follow an await; in the
            // logical call context it follows the request's whole async flow, as controllers and filters expect.
            CallContext.LogicalSetData("c", context);

            HttpRequest source = context.Request;
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(source.HttpMethod), source.Url);
            if (source.ContentLength > 0 || source.ContentType.Length > 0)
                request.Content = new StreamContent(source.InputStream);
            foreach (string name in source.Headers.AllKeys)
            {
                string[] values = source.Headers.GetValues(name);
                if (!request.Headers.TryAddWithoutValidation(name, values))
                    request.Content?.Headers.TryAddWithoutValidation(name, values);
            }
            request.Properties["MS_HttpContext"] = new HttpContextWrapper(context);
            request.SetRequestContext(new SystemWebRequestContext(context, request));

            using (HttpResponseMessage response = await _invoker.SendAsync(request, CancellationToken.None))
            {
                HttpResponse target = context.Response;
                target.StatusCode = (int)response.StatusCode;
                if (response.ReasonPhrase != null) target.StatusDescription = response.ReasonPhrase;
                var headers = response.Headers.AsEnumerable();
                if (response.Content != null) headers = headers.Concat(response.Content.Headers);
                foreach (KeyValuePair<string, IEnumerable<string>> header in headers)
                {
                    if (UnsentHeaders.Contains(header.Key)) continue;
                    if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                        target.ContentType = string.Join(", ", header.Value);
                    else
                        target.AppendHeader(header.Key, string.Join(", ", header.Value));
                }
                if (response.Content != null)
                    await response.Content.CopyToAsync(target.OutputStream);
            }
        }
    }

    /// <summary>
    /// The request context as IIS gives it: the principal an authentication filter sets is also the user of the
    /// HttpContext and of the thread.
    /// </summary>
    internal sealed class SystemWebRequestContext : HttpRequestContext
    {
        private readonly HttpContext _context;
        private readonly HttpRequestMessage _request;
        private HttpConfiguration _configuration;

        public SystemWebRequestContext(HttpContext context, HttpRequestMessage request)
        {
            _context = context;
            _request = request;
            Url = new UrlHelper(request);
            IsLocal = context.Request.IsLocal;
        }

        public override HttpConfiguration Configuration
        {
            get { return _configuration ?? _request.GetConfiguration(); }
            set { _configuration = value; }
        }

        public override IPrincipal Principal
        {
            get { return _context.User; }
            set
            {
                _context.User = value;
                Thread.CurrentPrincipal = value;
            }
        }

        public override string VirtualPathRoot
        {
            get { return Configuration?.VirtualPathRoot ?? "/"; }
            set { }
        }

        public override bool IncludeErrorDetail
        {
            get
            {
                IncludeErrorDetailPolicy policy = Configuration?.IncludeErrorDetailPolicy ?? IncludeErrorDetailPolicy.Default;
                return policy == IncludeErrorDetailPolicy.Always || (policy != IncludeErrorDetailPolicy.Never && IsLocal);
            }
            set { }
        }
    }
}
