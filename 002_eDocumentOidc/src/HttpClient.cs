using System.Collections.Generic;
using System.Net.Http;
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

        /// <summary>Posts the fields as a form (application/x-www-form-urlencoded).</summary>
        public static Task<HttpResponseMessage> PostFormAsync(string requestUri, IEnumerable<KeyValuePair<string, string>> fields)
        {
            return Shared.PostAsync(requestUri, new FormUrlEncodedContent(fields));
        }
    }
}
