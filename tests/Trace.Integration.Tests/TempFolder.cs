using System;
using System.IO;
using LandaRen.Core.Servers;

namespace Trace.Integration.Tests
{
    /// <summary>
    /// A folder under the system temp path for one test, removed afterwards.
    /// </summary>
    public sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "trace-integration-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        public string File(string name, string text)
        {
            var path = System.IO.Path.Combine(Path, name);
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        public void Dispose() => Directory.Delete(Path, true);

        /// <summary>
        /// The server of App.config: its databases point at this machine, where no SQL Server runs.
        /// </summary>
        public static Server Server => new Server();
    }
}
