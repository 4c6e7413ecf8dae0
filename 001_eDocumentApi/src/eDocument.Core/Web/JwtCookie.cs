using System;
using System.Linq;
using System.Net.Http;
using System.Web;

namespace eDocument.Core.Web
{
    /// <summary>The cookie that carries the user's JWT token.</summary>
    public static class JwtCookie
    {
        /// <summary>The token in the request's cookie of that name, or null.</summary>
        public static string Get(HttpRequestMessage request, string cookieName)
        {
            return request.Headers.GetCookies(cookieName).FirstOrDefault()?[cookieName]?.Value;
        }

        /// <summary>Gives the browser the token in the cookie, until it expires.</summary>
        public static void Set(HttpResponse response, string cookieName, string domain, bool secure, string token, DateTime expires)
        {
            var cookie = new HttpCookie(cookieName, token)
            {
                Expires = expires,
                HttpOnly = true,
                Secure = secure,
                Path = "/"
            };
            if (!string.IsNullOrEmpty(domain)) cookie.Domain = domain;
            response.Cookies.Add(cookie);
        }

        /// <summary>Makes the browser drop the cookie: the same cookie, empty and expired.</summary>
        public static void Remove(string cookieName, string domain, bool secure)
        {
            Set(HttpContext.Current.Response, cookieName, domain, secure, string.Empty, DateTime.Now.AddDays(-1));
        }
    }
}
