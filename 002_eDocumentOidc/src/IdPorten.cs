using System;
using System.Collections.Generic;
using System.Configuration;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Common.Logging;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json.Linq;

namespace eDocument.Oidc
{
    /// <summary>A log-in completed at ID-porten (MinID and the other log-in methods it offers).</summary>
    public class OidcLogin
    {
        /// <summary>The person's national identity number (claim "pid").</summary>
        public string Pid { get; set; }

        /// <summary>The assurance level of the log-in, one of <see cref="AcrLevels"/>.</summary>
        public string Acr { get; set; }

        /// <summary>The provider's session (claim "sid"), named again by its single log-out.</summary>
        public string SessionId { get; set; }

        public string IdToken { get; set; }

        /// <summary>Where the user goes when the log-in is done.</summary>
        public string ReturnUrl { get; set; }
    }

    /// <summary>
    /// Log-in through ID-porten by OpenID Connect: the authorization code flow with PKCE; the client proves itself at
    /// the token endpoint with a JWT signed by its certificate, and the ID token is checked against the provider's
    /// key set. The configuration is read by <see cref="Setup"/> from the appSettings eDocument.Oidc.*.
    /// </summary>
    public static class IdPorten
    {
        private const string StateCookieName = "eDocument.Oidc.State";
        private static readonly TimeSpan StateLifetime = TimeSpan.FromMinutes(15);
        private static readonly ILog Log = LogManager.GetLogger(typeof(IdPorten).FullName);

        private static ClientConfig _config;

        /// <summary>True when the appSettings name a provider (eDocument.Oidc.Url).</summary>
        public static bool IsEnabled => !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["eDocument.Oidc.Url"]);

        public static bool IsConfigured => _config != null;

        /// <summary>The client id the configuration was read with, or null before <see cref="Setup"/>.</summary>
        public static string ClientId => _config?.ClientId;

        /// <summary>What the application does with a completed log-in (its own token, cookie, ...).</summary>
        public static Action<OidcLogin, HttpContext> LoggedIn { get; set; }

        /// <summary>Reads the client configuration and the provider's discovery document and key set.</summary>
        public static void Setup()
        {
            _config = ClientConfig.GetConfig();
        }

        private static ClientConfig Config => _config ?? throw new InvalidOperationException("ID-porten log-in is not configured (appSettings eDocument.Oidc.*).");

        /// <summary>
        /// Starts a log-in: keeps state, nonce and code verifier in a signed cookie and gives the address of the
        /// provider's authorize endpoint.
        /// </summary>
        public static string BeginLogin(HttpContext context, string redirectUri, string returnUrl, string acrLevel)
        {
            ClientConfig config = Config;
            string state = RandomString();
            string nonce = RandomString();
            string codeVerifier = RandomString();

            var claims = new[]
            {
                new Claim("state", state), new Claim("nonce", nonce), new Claim("verifier", codeVerifier),
                new Claim("return", returnUrl ?? string.Empty)
            };
            var descriptor = new SecurityTokenDescriptor
            {
                Subject = new ClaimsIdentity(claims),
                Expires = DateTime.UtcNow.Add(StateLifetime),
                SigningCredentials = new SigningCredentials(StateKey(config), SecurityAlgorithms.HmacSha256)
            };
            context.Response.Cookies.Add(new HttpCookie(StateCookieName, new JwtSecurityTokenHandler().CreateEncodedJwt(descriptor))
            {
                HttpOnly = true,
                Secure = context.Request.IsSecureConnection,
                Path = "/"
            });

            var query = HttpUtility.ParseQueryString(string.Empty);
            query["response_type"] = "code";
            query["client_id"] = config.ClientId;
            query["redirect_uri"] = redirectUri;
            query["scope"] = "openid profile";
            query["state"] = state;
            query["nonce"] = nonce;
            query["acr_values"] = string.IsNullOrWhiteSpace(acrLevel) ? AcrLevels.Substantial : acrLevel;
            query["code_challenge"] = Base64UrlEncoder.Encode(Sha256(codeVerifier));
            query["code_challenge_method"] = "S256";
            return config.GetAuthorizeEndpointUrl() + "?" + query;
        }

        /// <summary>
        /// Completes the log-in the provider sent back (code and state in the query): redeems the code and checks the
        /// ID token. Throws when the answer is an error or does not belong to the log-in begun in this browser.
        /// </summary>
        public static OidcLogin EndLogin(HttpContext context, string redirectUri)
        {
            ClientConfig config = Config;
            HttpRequest request = context.Request;
            if (!string.IsNullOrEmpty(request.QueryString["error"]))
                throw new Exception($"Log-in failed at the provider: {request.QueryString["error"]} {request.QueryString["error_description"]}");

            JwtSecurityToken stateToken = ReadStateCookie(context, config);
            string Claim(JwtSecurityToken token, string type) => token.Claims.FirstOrDefault(c => c.Type == type)?.Value;
            if (Claim(stateToken, "state") != request.QueryString["state"]) throw new Exception("The log-in's state does not match.");

            var fields = new Dictionary<string, string>
            {
                ["grant_type"] = "authorization_code",
                ["code"] = request.QueryString["code"],
                ["redirect_uri"] = redirectUri,
                ["code_verifier"] = Claim(stateToken, "verifier"),
                ["client_id"] = config.ClientId,
                ["client_assertion_type"] = "urn:ietf:params:oauth:client-assertion-type:jwt-bearer",
                ["client_assertion"] = ClientAssertion(config)
            };
            string tokenEndpoint = config.GetTokenEndpointUrl();
            using (var response = Client.HttpClient.PostFormAsync(tokenEndpoint, fields).Result)
            {
                string body = response.Content.ReadAsStringAsync().Result;
                if (!response.IsSuccessStatusCode) throw new Exception($"The token endpoint answered {(int)response.StatusCode}: {body}");

                string idToken = JObject.Parse(body).Value<string>("id_token") ?? throw new Exception("The token endpoint gave no id_token.");
                JwtSecurityToken identity = ValidateIdToken(config, idToken);
                if (Claim(identity, "nonce") != Claim(stateToken, "nonce")) throw new Exception("The ID token's nonce does not match.");

                context.Response.Cookies.Add(new HttpCookie(StateCookieName, string.Empty) { Expires = DateTime.Now.AddDays(-1), Path = "/" });
                Log.Debug($"Log-in at {config.GetIssuer()} with {Claim(identity, "acr")}.");
                return new OidcLogin
                {
                    Pid = Claim(identity, "pid") ?? identity.Subject,
                    Acr = Claim(identity, "acr"),
                    SessionId = Claim(identity, "sid"),
                    IdToken = idToken,
                    ReturnUrl = Claim(stateToken, "return")
                };
            }
        }

        /// <summary>A front-channel log-out from the provider: true when it names this provider and a session.</summary>
        public static bool LogOut(string issuer, string sessionId)
        {
            if (string.IsNullOrWhiteSpace(sessionId) || issuer != Config.GetIssuer()) return false;
            SingleLogOut.LoggedOut(sessionId);
            return true;
        }

        /// <summary>The provider's end-session address that ends the log-in of the ID token.</summary>
        public static string GetLogoutUrl(string idToken, string postLogoutRedirectUri)
        {
            var query = HttpUtility.ParseQueryString(string.Empty);
            query["id_token_hint"] = idToken;
            query["post_logout_redirect_uri"] = postLogoutRedirectUri;
            return Config.GetLogoutUrl() + "?" + query;
        }

        private static JwtSecurityToken ReadStateCookie(HttpContext context, ClientConfig config)
        {
            string cookie = context.Request.Cookies[StateCookieName]?.Value;
            if (string.IsNullOrEmpty(cookie)) throw new Exception("No log-in was begun in this browser.");
            var parameters = new TokenValidationParameters
            {
                ValidateIssuer = false,
                ValidateAudience = false,
                IssuerSigningKey = StateKey(config),
                ClockSkew = TimeSpan.Zero
            };
            new JwtSecurityTokenHandler().ValidateToken(cookie, parameters, out SecurityToken token);
            return (JwtSecurityToken)token;
        }

        private static JwtSecurityToken ValidateIdToken(ClientConfig config, string idToken)
        {
            var parameters = new TokenValidationParameters
            {
                ValidIssuer = config.GetIssuer(),
                ValidAudience = config.ClientId,
                IssuerSigningKeyResolver = (token, securityToken, kid, validationParameters) => new[] { new JsonWebKey(config.GetJsonWebKey(kid)) }
            };
            new JwtSecurityTokenHandler().ValidateToken(idToken, parameters, out SecurityToken validated);
            return (JwtSecurityToken)validated;
        }

        /// <summary>The client's proof at the token endpoint: a short JWT about itself, signed by its certificate.</summary>
        private static string ClientAssertion(ClientConfig config)
        {
            var header = new JwtHeader(new SigningCredentials(config.PrivateKey, SecurityAlgorithms.RsaSha256));
            header["kid"] = config.CertificateKey;
            DateTime now = DateTime.UtcNow;
            var payload = new JwtPayload(config.ClientId, config.GetIssuer(), new[]
            {
                new Claim(JwtRegisteredClaimNames.Sub, config.ClientId),
                new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString())
            }, now, now.AddMinutes(2), now);
            return new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(header, payload));
        }

        private static SymmetricSecurityKey StateKey(ClientConfig config)
        {
            return new SymmetricSecurityKey(Sha256(config.JwtTokenKey));
        }

        private static string RandomString()
        {
            var bytes = new byte[32];
            using (var random = RandomNumberGenerator.Create()) random.GetBytes(bytes);
            return Base64UrlEncoder.Encode(bytes);
        }

        private static byte[] Sha256(string value)
        {
            using (SHA256 sha = SHA256.Create()) return sha.ComputeHash(Encoding.UTF8.GetBytes(value));
        }
    }
}
