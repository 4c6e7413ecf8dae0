// Stands in for the Trace Voice web services host: serves VoiceServer at the address from
// App.config (ListenPrefix) until stopped with Ctrl+C.
using System;
using System.Configuration;
using System.IO;
using System.Threading;

namespace TraceVoiceServer
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["ListenPrefix"];
            var dataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["DataFolder"] ?? "data");
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };

            using (var server = new VoiceServer(prefix, dataFolder))
            {
                server.Start();
                Console.WriteLine($"Trace Voice server on {prefix}, data in {dataFolder}");
                Console.WriteLine($"Client setting WebServiceUrl: {server.ServiceUrl}");
                stop.WaitOne();
            }
        }
    }
}
