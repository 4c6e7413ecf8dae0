using System;
using System.IO;
using System.Linq;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using System.Xml.Linq;
using eDocument.Api;
using eDocument.Api.Core;
using eDocument.Api.Filters;
using eDocument.Core.Web;
using eDocument.Core.Web.Filters;
using eDocument.Model;
using eDocument.Server.Common;
using Constants = eDocument.Server.Common.Constants;
using Microsoft.Owin.Host.SystemWeb;
using Owin;

namespace eDocument.Tests
{
    /// <summary>
    /// The site started on the stand-in host in a temporary folder: the product's web.config with the test's start
    /// class, folders and log file.
    /// </summary>
    public sealed class SiteFixture : IDisposable
    {
        public const string JwtKey = "test-key-for-the-site-of-32-characters";
        public const string AllowedOrigin = "http://127.0.0.1:8080";

        private readonly SiteServer _server;

        public SiteFixture() : this(typeof(MockingStartup), null)
        {
        }

        /// <summary>The site with another start class, and more configuration added to its web.config.</summary>
        internal SiteFixture(Type startup, Action<XElement> configure)
        {
            Folder = Path.Combine(Path.GetTempPath(), "edoc-tests-" + Guid.NewGuid().ToString("N"));
            string bin = Directory.CreateDirectory(Path.Combine(Folder, "bin")).FullName;
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));

            XDocument config = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "site", "web.config"));
            XElement appSettings = config.Root.Element("appSettings");
            appSettings.Add(new XElement("add", new XAttribute("key", "owin:AppStartup"), new XAttribute("value", startup.AssemblyQualifiedName)));
            appSettings.Add(new XElement("add", new XAttribute("key", Constants.CONFIG_BASEFOLDER), new XAttribute("value", Path.Combine(Folder, "data"))));
            appSettings.Elements("add").Single(e => (string)e.Attribute("key") == Constants.CONFIG_JWTTOKENKEY).SetAttributeValue("value", JwtKey);
            appSettings.Elements("add").Single(e => (string)e.Attribute("key") == Constants.CONFIG_CORSORIGINS).SetAttributeValue("value", AllowedOrigin);
            // The log goes through System.Diagnostics.Trace to a file the tests read.
            XElement adapter = config.Root.Element("common").Element("logging").Element("factoryAdapter");
            adapter.SetAttributeValue("type", "Common.Logging.Simple.TraceLoggerFactoryAdapter, Common.Logging");
            config.Root.Add(new XElement("system.diagnostics", new XElement("trace", new XAttribute("autoflush", "true"),
                new XElement("listeners", new XElement("add", new XAttribute("name", "file"),
                    new XAttribute("type", "System.Diagnostics.TextWriterTraceListener"), new XAttribute("initializeData", LogFile))))));
            configure?.Invoke(config.Root);
            config.Save(Path.Combine(Folder, "web.config"));

            Url = HttpStandIn.FreeUrl();
            _server = SiteServer.Start(Url, Folder);
        }

        public string Folder { get; }
        public string Url { get; }
        public string LogFile => Path.Combine(Folder, "site.log");

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// The site's start with the code's mocking path (no scheduler, no seeding), on the settings of web.config. The
    /// test controller below is added to the controllers Web API finds.
    /// </summary>
    public static class MockingStartup
    {
        public static void Configuration(IAppBuilder app)
        {
            Configuration(app, new DefaultDbFactory(), null);
        }

        /// <summary>The same start on another database, with more registrations made before the container is built.</summary>
        public static void Configuration(IAppBuilder app, IDbFactory dbFactory, Action<ApiState> register)
        {
            var assemblies = new[] { typeof(Startup).Assembly };
            var apiState = new ApiState(dbFactory, new ServerConfigurationSettings(), new System.IO.Abstractions.FileSystem(), new eDocument.Api.Common.DefaultClock(), assemblies, true);
            register?.Invoke(apiState);
            var recorder = new RecordingAppBuilder(app);
            Startup.ConfigurationInternal(recorder, apiState, true, assemblies);
            recorder.WebApi.Services.Replace(typeof(IAssembliesResolver), new AssemblyResolver(typeof(Startup).Assembly, typeof(MockingStartup).Assembly));
        }

        private sealed class RecordingAppBuilder : IAppBuilder
        {
            private readonly IAppBuilder _app;

            public RecordingAppBuilder(IAppBuilder app)
            {
                _app = app;
            }

            public HttpConfiguration WebApi { get; private set; }

            public System.Collections.Generic.IDictionary<string, object> Properties => _app.Properties;

            public IAppBuilder Use(object middleware, params object[] args)
            {
                WebApi = middleware as HttpConfiguration ?? WebApi;
                _app.Use(middleware, args);
                return this;
            }

            public IAppBuilder New() => _app.New();
        }
    }

    [ApiFilter]
    [TokenFilterConfig(true)]
    public class SignedInTestController : ApiController
    {
        [HttpGet]
        [Route("test/signedin")]
        public string Get()
        {
            return ApiUser.FromPrincipal(User).IdHashed;
        }
    }

    public class ApiUrlTestController : ApiController
    {
        [HttpGet]
        [Route("test/apiurl")]
        public string Get() => new WebApiEnvironment().GetApiUrl("kunde1");
    }
}
