using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Web;
using System.Web.Http;
using Common.Logging;
using eDocument.Api.Common;
using eDocument.Core.Web;
using eDocument.Model;
using eDocument.Oidc;
using eDocument.Server.Common;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;

namespace eDocument.Api.Controllers
{
    /// <summary>
    /// Log-in through MinID, Feide and ID-porten (eDocument.Oidc, at minid/consumer.ashx and minid/slo.ashx), and the
    /// refresh tokens that renew a log-in.
    /// </summary>
    public class LogInController : ApiController
    {
        private const string RefreshTokenHeader = "x-edoc-refresh";
        private const string AuthTokenHeader = "x-edoc-auth";
        private static readonly TimeSpan RefreshTokenLifetime = TimeSpan.FromDays(14);
        private static readonly ILog Log = LogManager.GetLogger(typeof(LogInController).FullName);

        private readonly IConfigurationSettings _configurationSettings;

        public LogInController(IConfigurationSettings configurationSettings)
        {
            _configurationSettings = configurationSettings;
        }

        public static IServiceFactory ServiceFactory { get; set; }
        public static IDbFactory DbFactory { get; set; }

        /// <summary>A MinID or Feide log-in that the provider completes gets the API's token as its JWT cookie.</summary>
        public static void SspMinIdFeideSetup()
        {
            IdPorten.LoggedIn = SignIn;
        }

        /// <summary>Reads the ID-porten client configuration; without the setting eDocument.Oidc.Url the log-in is off.</summary>
        public static void OidcIdPortenSetup()
        {
            if (!IdPorten.IsEnabled)
            {
                Log.Info("ID-porten log-in is off: no setting eDocument.Oidc.Url.");
                return;
            }
            try
            {
                IdPorten.Setup();
                Log.Info($"ID-porten log-in configured for client {IdPorten.ClientId}.");
            }
            catch (Exception e)
            {
                Log.Fatal("ID-porten log-in could not be configured: " + e.Message, e);
            }
        }

        /// <summary>A new refresh token and when it expires.</summary>
        public static (string, DateTime) GenerateRefreshToken()
        {
            var bytes = new byte[32];
            using (var random = RandomNumberGenerator.Create()) random.GetBytes(bytes);
            return (Base64UrlEncoder.Encode(bytes), DateTime.Now.Add(RefreshTokenLifetime));
        }

        public static void SaveRefreshTokenForUser(IDbFactory dbFactory, string userId, string refreshToken, DateTime expiryDate, ApiUser apiUser)
        {
            using (EdocContext db = dbFactory.CreateDbContext())
            {
                db.RefreshTokens.Add(new RefreshToken
                {
                    Id = Guid.NewGuid(),
                    UserId = userId,
                    Token = refreshToken,
                    CreatedOn = DateTime.Now,
                    ExpiresOn = expiryDate,
                    ApiUserJson = JsonConvert.SerializeObject(apiUser)
                });
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Renews a log-in: the refresh token in the header x-edoc-refresh is used up, and the answer carries a new
        /// token (x-edoc-auth) and a new refresh token (x-edoc-refresh).
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        [Route("login/refresh")]
        public HttpResponseMessage Refresh()
        {
            string refreshToken = Request.Headers.TryGetValues(RefreshTokenHeader, out var values) ? values.FirstOrDefault() : null;
            ApiUser apiUser = string.IsNullOrWhiteSpace(refreshToken) ? null : UseRefreshToken(DbFactory, refreshToken);
            if (apiUser == null)
            {
                HttpResponseMessage refused = Request.CreateErrorResponse(HttpStatusCode.Unauthorized, "invalid-refresh-token");
                refused.Headers.Add("x-edoc-authexpired", "true");
                return refused;
            }

            int timeout = _configurationSettings.JwtTokenLifetimeMinutes;
            apiUser.IdleTimeoutMinutes = timeout;
            var (newRefreshToken, refreshTokenExpiryDate) = GenerateRefreshToken();
            SaveRefreshTokenForUser(DbFactory, apiUser.Id, newRefreshToken, refreshTokenExpiryDate, apiUser);

            HttpResponseMessage response = Request.CreateResponse(HttpStatusCode.OK, "OK");
            response.Headers.Add(RefreshTokenHeader, newRefreshToken);
            response.Headers.Add(AuthTokenHeader, apiUser.ToToken(DateTime.Now.AddMinutes(timeout), _configurationSettings.JwtTokenKey));
            return response;
        }

        /// <summary>The user of an unexpired refresh token, which is removed; null for an unknown or expired one.</summary>
        private static ApiUser UseRefreshToken(IDbFactory dbFactory, string refreshToken)
        {
            using (EdocContext db = dbFactory.CreateDbContext())
            {
                RefreshToken stored = db.RefreshTokens.SingleOrDefault(t => t.Token == refreshToken);
                if (stored == null) return null;
                db.RefreshTokens.Remove(stored);
                db.SaveChanges();
                return stored.ExpiresOn > DateTime.Now ? JsonConvert.DeserializeObject<ApiUser>(stored.ApiUserJson) : null;
            }
        }

        private static void SignIn(OidcLogin login, HttpContext context)
        {
            IConfigurationSettings settings = ServerConfigurationSettings.Instance;
            int timeout = settings.JwtTokenLifetimeMinutes;
            var apiUser = new ApiUser(login.Pid)
            {
                SecurityLevel = SecurityLevel(login.Acr),
                IdleTimeoutMinutes = timeout,
                SessionIndex = login.SessionId
            };
            DateTime expiryDate = DateTime.Now.AddMinutes(timeout);
            JwtCookie.Set(context.Response, settings.JwtCookieName, settings.JwtCookieDomain, context.Request.IsSecureConnection,
                apiUser.ToToken(expiryDate, settings.JwtTokenKey), expiryDate);
        }

        /// <summary>ID-porten's assurance levels as the security levels 2 to 4 the forms require.</summary>
        private static int SecurityLevel(string acr)
        {
            switch (acr)
            {
                case AcrLevels.High: return 4;
                case AcrLevels.Substantial: return 3;
                case AcrLevels.Low: return 2;
                default: return 0;
            }
        }
    }
}
