using System;
using System.Web;
using Common.Logging;

namespace eDocument.Oidc
{
    /// <summary>
    /// minid/consumer.ashx: without a code it begins a log-in (query returnUrl, acr) and sends the browser to the
    /// provider; with the provider's answer it completes it, hands it to <see cref="IdPorten.LoggedIn"/> and sends
    /// the browser back to the return address.
    /// </summary>
    public class ConsumerHandler : IHttpHandler
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ConsumerHandler).FullName);

        public bool IsReusable => true;

        public void ProcessRequest(HttpContext context)
        {
            HttpRequest request = context.Request;
            string redirectUri = new Uri(request.Url, request.Path).AbsoluteUri;
            if (!IdPorten.IsConfigured)
            {
                Answer(context, 503, "ID-porten log-in is not configured.");
                return;
            }

            if (string.IsNullOrEmpty(request.QueryString["code"]) && string.IsNullOrEmpty(request.QueryString["error"]))
            {
                context.Response.Redirect(IdPorten.BeginLogin(context, redirectUri, request.QueryString["returnUrl"], request.QueryString["acr"]), false);
                return;
            }

            OidcLogin login;
            try
            {
                login = IdPorten.EndLogin(context, redirectUri);
            }
            catch (Exception e)
            {
                Log.Error("Log-in failed: " + e.Message, e);
                Answer(context, 401, "Log-in failed.");
                return;
            }
            IdPorten.LoggedIn?.Invoke(login, context);
            if (string.IsNullOrEmpty(login.ReturnUrl)) Answer(context, 200, "Logged in.");
            else context.Response.Redirect(login.ReturnUrl, false);
        }

        internal static void Answer(HttpContext context, int status, string text)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain";
            context.Response.Write(text);
        }
    }

    /// <summary>minid/slo.ashx: the provider's front-channel log-out (query iss, sid) ends the session here too.</summary>
    public class SloHandler : IHttpHandler
    {
        public bool IsReusable => true;

        public void ProcessRequest(HttpContext context)
        {
            if (!IdPorten.IsConfigured)
            {
                ConsumerHandler.Answer(context, 503, "ID-porten log-in is not configured.");
                return;
            }
            bool loggedOut = IdPorten.LogOut(context.Request.QueryString["iss"], context.Request.QueryString["sid"]);
            ConsumerHandler.Answer(context, loggedOut ? 200 : 400, loggedOut ? "Logged out." : "Unknown issuer or session.");
        }
    }
}
