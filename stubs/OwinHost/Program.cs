// Stands in for the program that hosts an OWIN site (OwinHost / IIS): starts the site folder given on the command line
// at the address of its appSetting "owin:HostUrl" (or the second argument) and serves it until stopped.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Owin.Host.SystemWeb;

namespace OwinHost
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1 || !File.Exists(Path.Combine(args[0], "web.config")))
            {
                Console.Error.WriteLine("Usage: OwinHost.exe <site folder with web.config> [url]");
                return 2;
            }

            string url = args.Length > 1 ? args[1] : HostUrl(Path.Combine(args[0], "web.config"));
            if (string.IsNullOrEmpty(url))
            {
                Console.Error.WriteLine("No address: set the appSetting owin:HostUrl in web.config or give it as second argument.");
                return 2;
            }

            using (SiteServer server = SiteServer.Start(url, args[0]))
            {
                Console.WriteLine("Listening on " + url);
                // The application starts with its first request, as under IIS.
                int status = server.Get("/");
                Console.WriteLine("First request GET / answered " + status + ". Press Ctrl+C to stop.");

                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                stop.WaitOne();
            }
            return 0;
        }

        private static string HostUrl(string webConfig)
        {
            return XDocument.Load(webConfig).Descendants("appSettings").Elements("add")
                .Where(e => (string)e.Attribute("key") == "owin:HostUrl")
                .Select(e => (string)e.Attribute("value"))
                .FirstOrDefault();
        }
    }
}
