using System;

namespace Trace.Clients.Helpers
{
    /// <summary>
    /// Reads the encrypted data of a tvod: link (Program.CheckForProtocolMessage).
    /// </summary>
    public static class EpicDecryptionHelper
    {
        public static string EpicDecryptionKey { get; private set; }

        public static bool EnsureEpicDecryptionKeyIsLoaded(string keySetting)
        {
            throw new NotImplementedException();
        }

        public static string Decrypt(string data, string key, bool urlDecode)
        {
            throw new NotImplementedException();
        }
    }
}
