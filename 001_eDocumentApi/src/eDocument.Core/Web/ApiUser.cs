using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace eDocument.Core.Web
{
    /// <summary>
    /// The logged-in user of a request. It travels as a JWT token signed with the API's token key (HMAC-SHA256),
    /// and inside the API as the request's principal.
    /// </summary>
    public class ApiUser
    {
        public const string TokenIssuer = "eDocument.Api";

        private const string ClaimAdminUserId = "admin";
        private const string ClaimDisplayName = "name";
        private const string ClaimEMail = "email";
        private const string ClaimSecurityLevel = "lvl";
        private const string ClaimIdleTimeout = "idle";
        private const string ClaimSessionIndex = "sid";

        public ApiUser(string id)
        {
            Id = id;
        }

        public string Id { get; set; }

        /// <summary>The id as stored with the user's instances: SHA-256 of the id, hex.</summary>
        public string IdHashed => string.IsNullOrEmpty(Id) ? null : Hash(Id);

        public string AdminUserId { get; set; }
        public string DisplayName { get; set; }
        public string EMail { get; set; }
        public int SecurityLevel { get; set; }
        public int IdleTimeoutMinutes { get; set; }

        /// <summary>The identity provider's session, for single log-out; null for local logins.</summary>
        public string SessionIndex { get; set; }

        public string ToToken(DateTime expires, string key)
        {
            var claims = new List<Claim> { new Claim(JwtRegisteredClaimNames.Sub, Id ?? string.Empty) };
            AddClaim(claims, ClaimAdminUserId, AdminUserId);
            AddClaim(claims, ClaimDisplayName, DisplayName);
            AddClaim(claims, ClaimEMail, EMail);
            AddClaim(claims, ClaimSessionIndex, SessionIndex);
            claims.Add(new Claim(ClaimSecurityLevel, SecurityLevel.ToString(), ClaimValueTypes.Integer32));
            claims.Add(new Claim(ClaimIdleTimeout, IdleTimeoutMinutes.ToString(), ClaimValueTypes.Integer32));

            var descriptor = new SecurityTokenDescriptor
            {
                Issuer = TokenIssuer,
                Subject = new ClaimsIdentity(claims),
                NotBefore = DateTime.UtcNow.AddMinutes(-1),
                Expires = expires.ToUniversalTime(),
                SigningCredentials = new SigningCredentials(SigningKey(key), SecurityAlgorithms.HmacSha256)
            };
            return new JwtSecurityTokenHandler().CreateEncodedJwt(descriptor);
        }

        /// <summary>The user of a token, or null when the token is malformed, expired or not signed with key.</summary>
        public static ApiUser FromToken(string token, string key)
        {
            if (string.IsNullOrWhiteSpace(token) || string.IsNullOrEmpty(key)) return null;
            var parameters = new TokenValidationParameters
            {
                ValidIssuer = TokenIssuer,
                ValidateAudience = false,
                IssuerSigningKey = SigningKey(key),
                ClockSkew = TimeSpan.Zero
            };
            try
            {
                new JwtSecurityTokenHandler().ValidateToken(token, parameters, out SecurityToken validated);
                var jwt = (JwtSecurityToken)validated;
                string Claim(string type) => jwt.Claims.FirstOrDefault(c => c.Type == type)?.Value;
                return new ApiUser(Claim(JwtRegisteredClaimNames.Sub))
                {
                    AdminUserId = Claim(ClaimAdminUserId),
                    DisplayName = Claim(ClaimDisplayName),
                    EMail = Claim(ClaimEMail),
                    SessionIndex = Claim(ClaimSessionIndex),
                    SecurityLevel = int.TryParse(Claim(ClaimSecurityLevel), out int level) ? level : 0,
                    IdleTimeoutMinutes = int.TryParse(Claim(ClaimIdleTimeout), out int idle) ? idle : 0
                };
            }
            catch (Exception e) when (e is SecurityTokenException || e is ArgumentException)
            {
                return null;
            }
        }

        /// <summary>The user as serialized to JSON (its property names), or null.</summary>
        public static ApiUser FromJson(JObject json)
        {
            return json?.ToObject<ApiUser>();
        }

        /// <summary>The user ApiFilter or TokenAuthenticationFilter put on the request, or null.</summary>
        public static ApiUser FromPrincipal(IPrincipal principal)
        {
            return (principal as ApiUserPrincipal)?.ApiUser;
        }

        public ApiUserPrincipal ToPrincipal()
        {
            return new ApiUserPrincipal(this);
        }

        private static void AddClaim(List<Claim> claims, string type, string value)
        {
            if (!string.IsNullOrEmpty(value)) claims.Add(new Claim(type, value));
        }

        private static SymmetricSecurityKey SigningKey(string key)
        {
            return new SymmetricSecurityKey(Encoding.UTF8.GetBytes(key));
        }

        private static string Hash(string value)
        {
            using (SHA256 sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(value)).Select(b => b.ToString("x2")));
        }

        public class ApiUserPrincipal : ClaimsPrincipal
        {
            public ApiUserPrincipal(ApiUser apiUser)
                : base(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, apiUser.IdHashed ?? string.Empty) }, "Jwt"))
            {
                ApiUser = apiUser;
            }

            [JsonIgnore]
            public ApiUser ApiUser { get; }
        }
    }
}
