// Stands in for System.Web.Cors (Microsoft.AspNet.Cors): the CORS policy data, with the members the site uses.
using System;
using System.Collections.Generic;
using System.Linq;

namespace System.Web.Cors
{
    public class CorsPolicy
    {
        public bool AllowAnyHeader { get; set; }
        public bool AllowAnyMethod { get; set; }
        public bool AllowAnyOrigin { get; set; }
        public IList<string> Headers { get; } = new List<string>();
        public IList<string> Methods { get; } = new List<string>();
        public IList<string> Origins { get; } = new List<string>();
        public IList<string> ExposedHeaders { get; } = new List<string>();
        public bool SupportsCredentials { get; set; }

        /// <summary>
        /// The value for Access-Control-Allow-Origin, or null when the origin is not allowed.
        /// With credentials the request's own origin is echoed, as browsers refuse "*" then.
        /// </summary>
        public string AllowedOrigin(string origin)
        {
            if (string.IsNullOrEmpty(origin)) return null;
            if (AllowAnyOrigin) return SupportsCredentials ? origin : "*";
            return Origins.Contains(origin, StringComparer.OrdinalIgnoreCase) ? origin : null;
        }
    }
}
