// Runs the label service stand-in (LabelServer.cs) on the address of its Prefix setting until it is stopped.
using System;
using System.Configuration;
using System.Threading;

namespace LabelService
{
    static class Program
    {
        static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["Prefix"];
            using (LabelServer server = new LabelServer(prefix))
            {
                server.Start();
                Console.WriteLine("Label service stand-in listening on " + prefix);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
