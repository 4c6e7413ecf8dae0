using System.Threading.Tasks;

namespace Client
{
    /// <summary>
    /// One System.Net.Http.HttpClient shared by the process, so repeated discovery and key-set reads reuse connections.
    /// </summary>
    internal static class HttpClient
    {
        private static readonly System.Net.Http.HttpClient Shared = new System.Net.Http.HttpClient();

        public static Task<string> GetStringAsync(string requestUri)
        {
            return Shared.GetStringAsync(requestUri);
        }
    }
}
