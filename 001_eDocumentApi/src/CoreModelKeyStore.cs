/*
 * Holds one process-wide RSA key pair, shared by every instance through static fields and loaded
 * from or created at the path that configuration gives. The first constructor to run takes a lock.
 * It reads the key file if it exists, or else generates a new key and writes it out with its
 * private part, and then stores the result. Later instances return early, and GetKey hands out
 * that same key. Failures are logged and rethrown before the key is assigned, so it stays null and
 * a later construction tries again.
 */
using System.IO.Abstractions;
using System.Security.Cryptography;
using Common.Logging;
using eDocument.Api.Common;

namespace eDocument.Api
{
    public class CoreModelKeyStore : ICoreModelKeyStore
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(CoreModelKeyStore).FullName);
        private static RSACryptoServiceProvider _key;
        private readonly IFileSystem _fileSystem;
        private static object _lock = new object();

        public CoreModelKeyStore(IConfigurationSettings configurationSettings, IFileSystem fileSystem)
        {
            // If key is already initialized then return.
            if (_key != null)
            {
                return;
            }

            _fileSystem = fileSystem;

            // Worst case we lock once and the following threads check if key is set, and in which case return.
            lock (_lock)
            {
                // Checked again inside the lock because another thread may have loaded the key
                // while this one waited.
                if (_key != null)
                {
                    return;
                }

                try
                {
                    var keyPath = GetKeyPath(configurationSettings);

                    var fileExists = _fileSystem.File.Exists(keyPath);
                    if (!fileExists)
                    {
                        Log.DebugFormat("Key not found");
                        var key = CreateKey();
                        Log.DebugFormat("Key created");
                        SaveKey(key, configurationSettings);
                        Log.DebugFormat("Key saved to file");
                        _key = key;
                    }
                    else
                    {
                        Log.DebugFormat("Key not found");
                        _key = ReadKey(configurationSettings);
                        Log.DebugFormat("Key read from file");
                    }
                }
                catch (System.Exception ex)
                {
                    Log.Fatal("Failed to initialize KeyStore.", ex);
                    throw;
                }
            }
        }

        private RSACryptoServiceProvider ReadKey(IConfigurationSettings configurationSettings)
        {
            var bytes = _fileSystem.File.ReadAllBytes(GetKeyPath(configurationSettings));
            var key = new RSACryptoServiceProvider();
            // The blob was written by SaveKey with ExportCspBlob(true), so it carries the private
            // parameters too.
            key.ImportCspBlob(bytes);
            return key;
        }

        private string GetKeyPath(IConfigurationSettings configurationSettings)
        {
            var coreModelKeyPath = configurationSettings.CoreModelKeyPath;
            Log.DebugFormat("Keypath is {0}", coreModelKeyPath);
            return coreModelKeyPath;
        }

        public RSACryptoServiceProvider GetKey()
        {
            return _key;
        }

        private RSACryptoServiceProvider CreateKey()
        {
            return new RSACryptoServiceProvider();
        }

        private void SaveKey(RSACryptoServiceProvider key, IConfigurationSettings configurationSettings)
        {
            // Passing true puts the private key in the exported blob, so the file alone can
            // restore the full key pair.
            var bytes = key.ExportCspBlob(true);
            var path = GetKeyPath(configurationSettings);
            var dirName = _fileSystem.Path.GetDirectoryName(path);
            Log.DebugFormat("Directory is {0}", dirName);
            // Creates a missing parent folder first, because WriteAllBytes fails when the
            // directory does not exist.
            if (!_fileSystem.Directory.Exists(dirName))
            {
                _fileSystem.Directory.CreateDirectory(dirName);
                Log.DebugFormat("Created directory {0}", dirName);
            }

            _fileSystem.File.WriteAllBytes(path, bytes);
            Log.DebugFormat("Bytes written");
        }
    }
}
