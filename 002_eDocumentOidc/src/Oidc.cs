/*
 * Reads the OIDC client settings from appSettings, resolves the provider's endpoints from its
 * discovery document, and keeps its published signing keys indexed by kid. GetConfig is the only
 * way to build a ClientConfig: it checks five settings, fetches the discovery document and the key
 * set up front, then loads the client certificate. The discovery document lives in
 * HttpRuntime.Cache under one fixed key, so every instance in the process shares it, and each
 * endpoint getter refetches it if the cache has dropped it. Signing keys sit in a static
 * dictionary shared by all instances, which is refreshed only when an unknown kid is asked for.
 * AcrLevels holds fixed acr string values.
 */
using Client;
using Common.Logging;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace eDocument.Oidc
{
    internal sealed class ClientConfig
    {
        private const string ConfigKeyOidcUrl = "eDocument.Oidc.Url";
        private const string ConfigKeyClientId = "eDocument.Oidc.ClientId";
        private const string ConfigCertificateKey = "eDocument.Oidc.CertificateKey";
        private const string ConfigKeyCertificateThumbprint = "eDocument.Oidc.CertificateThumbprint";

        /// <summary>
        /// One fixed key for the whole process, so every ClientConfig reads and refills the same
        /// cached discovery document.
        /// </summary>
        private const string CacheKeyWellKnown = "eDocument.Oidc.ClientConfig.Wellknown";

        private const string ConfigJwtTokenKey = "eDocument.Oidc.ClientConfig.JwtTokenKey";

        private static readonly ILog Log = LogManager.GetLogger<ClientConfig>();

        public string ClientId { get; set; }
        private Uri Url { get; set; }
        private string CertificateThumbprint { get; set; }
        public X509SecurityKey PrivateKey { get; private set; }
        public string CertificateKey { get; private set; }

        /// <summary>
        /// Static and shared by all instances. Entries are added or overwritten by kid and never
        /// removed.
        /// </summary>
        private static readonly ConcurrentDictionary<string, JObject> Jwks = new ConcurrentDictionary<string, JObject>();

        public string JwtTokenKey { get; private set; }

        /// <summary>
        /// Private, so GetConfig is the only way to get a validated instance.
        /// </summary>
        private ClientConfig()
        {
        }

        public string GetAuthorizeEndpointUrl()
        {
            JObject wellKnown = GetWellKnown();
            return wellKnown.Value<string>("authorization_endpoint");
        }

        public string GetTokenEndpointUrl()
        {
            JObject wellKnown = GetWellKnown();
            return wellKnown.Value<string>("token_endpoint");
        }

        public string GetPushedAuthorizationRequestEndpointUrl()
        {
            JObject wellKnown = GetWellKnown();
            return wellKnown.Value<string>("pushed_authorization_request_endpoint");
        }

        public string GetLogoutUrl()
        {
            JObject wellKnown = GetWellKnown();
            return wellKnown.Value<string>("end_session_endpoint");
        }

        private JObject GetWellKnown()
        {
            // The cache can evict the entry at any time, so a null here means the document must be
            // fetched again.
            JObject wellKnown = HttpRuntime.Cache.Get(CacheKeyWellKnown) as JObject;

            if (wellKnown == null)
            {
                // Setup OIDC client configuration, based on wellknown values
                string wellKnownEndpoint = $"{Url}.well-known/openid-configuration";
                // Blocks on the request; a failed fetch surfaces from Result as an
                // AggregateException. Two threads that miss the cache at the same time may each
                // fetch the document.
                wellKnown = JObject.Parse(HttpClient.GetStringAsync(wellKnownEndpoint).Result);

                // Sliding expiration: the entry lives as long as it is read at least once a day.
                // Cache.Add keeps any entry another thread already stored, while this call still
                // returns its own copy.
                HttpRuntime.Cache.Add(CacheKeyWellKnown, wellKnown, null,
                    System.Web.Caching.Cache.NoAbsoluteExpiration,
                    TimeSpan.FromDays(1), System.Web.Caching.CacheItemPriority.Default, null);
            }

            return wellKnown;
        }

        /// <summary>
        /// Get configuration from appSettings
        /// </summary>
        /// <returns></returns>
        public static ClientConfig GetConfig()
        {
            ClientConfig config = new ClientConfig();
            string clientId = ConfigurationManager.AppSettings[ConfigKeyClientId];
            // A value that is empty or only whitespace counts as missing, and the first missing
            // setting stops construction.
            if (string.IsNullOrWhiteSpace(clientId)) throw new Exception($"Missing config: '{ConfigKeyClientId}'.");
            config.ClientId = clientId;

            string certificateKey = ConfigurationManager.AppSettings[ConfigCertificateKey];
            if (string.IsNullOrWhiteSpace(certificateKey)) throw new Exception($"Missing config: '{ConfigCertificateKey}'.");
            config.CertificateKey = certificateKey;

            string thumbprint = ConfigurationManager.AppSettings[ConfigKeyCertificateThumbprint];
            if (string.IsNullOrWhiteSpace(thumbprint)) throw new Exception($"Missing config: '{ConfigKeyCertificateThumbprint}'.");
            config.CertificateThumbprint = thumbprint;

            string url = ConfigurationManager.AppSettings[ConfigKeyOidcUrl];
            if (string.IsNullOrWhiteSpace(url)) throw new Exception($"Missing config: '{ConfigKeyOidcUrl}'.");
            // Without the trailing slash, combining the base with the discovery path would drop
            // the separator between them.
            if (!url.EndsWith("/")) url += "/";
            config.Url = new Uri(url);

            string jwtKeyConfig = ConfigurationManager.AppSettings[ConfigJwtTokenKey];
            if (string.IsNullOrWhiteSpace(jwtKeyConfig)) throw new Exception($"Missing config: '{ConfigJwtTokenKey}'.");
            config.JwtTokenKey = jwtKeyConfig;

            // Both fetches run here so that a wrong URL or an unreachable provider fails at
            // construction time.
            config.GetWellKnown();  // Lazy load WellKnown, the OIDC standard mechanism for resolving urls
            config.GetJwks();       // Lazy load Jwks, the URLs returned above contains a reference to a Jwks-document containing public keys that the receiver of a token can use to validate the signature.

            // Runs after the network fetches, so a missing certificate is only reported once the
            // provider has been reached.
            X509Certificate2 certificate = GetCertificate(config.CertificateThumbprint);
            config.PrivateKey = new X509SecurityKey(certificate);

            Log.Debug("Config:");
            Log.Debug($"\t{nameof(Url)}: '{config.Url}'");
            Log.Debug($"\tClientId: '{config.ClientId}'");
            Log.Debug($"\tCertificateThumbprint: '{config.CertificateThumbprint}'");
            Log.Debug($"\tJwtTokenKey: '{config.JwtTokenKey}'");

            return config;
        }

        public string GetJsonWebKey(string kid)
        {
            // A kid that is not yet known triggers one reload of the key set, which picks up keys
            // the provider has added since the last load.
            if (!Jwks.ContainsKey(kid))
            {
                // Lazy load JWKS, so it's pssible for The OIDC server to the introduce a new JWKS
                GetJwks();
            }
            // Still missing after the reload, so the provider does not publish this kid.
            if (!Jwks.ContainsKey(kid)) throw new Exception("JWKS with kid not found: '" + kid + "'");

            // Returning string COPY of JsonWebKey to prevent the unacceptable possibility of modifying the actual, cached key
            return Jwks[kid].ToString(Formatting.Indented);
        }

        private void GetJwks()
        {
            JToken wellKnown = GetWellKnown();
            string jwksuri = wellKnown.Value<string>("jwks_uri");

            string strJwks = HttpClient.GetStringAsync(jwksuri).Result;

            JObject jwks = JObject.Parse(strJwks);
            // Gives null when "keys" is absent; the cast throws if "keys" is present but is not an
            // array.
            JArray keys = (JArray)jwks["keys"];
            if (keys == null) throw new ArgumentException("Unable to find keys-array.");

            foreach (var key in keys)
            {
                string id = key.Value<string>("kid");
                // A key without a kid aborts the loop, and keys earlier in the same response are
                // already stored.
                if (id == null || string.IsNullOrWhiteSpace(id)) throw new ArgumentException("Unable to find kid.");
                // Keys the provider has since removed stay in the dictionary, because nothing here
                // clears it.
                Jwks[id] = (JObject)key;
            }
        }

        internal string GetIssuer()
        {
            JToken wellKnown = GetWellKnown();
            return wellKnown.Value<string>("issuer");
        }

        private static X509Certificate2 GetCertificate(string certificateThumbprint)
        {
            using (X509Store certStore = new X509Store(StoreLocation.LocalMachine))
            {
                certStore.Open(OpenFlags.ReadOnly);
                // The final false returns certificates that are expired or untrusted as well, so
                // only the thumbprint decides the match.
                X509Certificate2Collection certCollection = certStore.Certificates.Find(
                    X509FindType.FindByThumbprint,
                    certificateThumbprint,
                    false);
                // The returned collection stays usable after the store is closed.
                certStore.Close();
                if (certCollection.Count == 0) throw new Exception("No cert with thumbprint found: '" + certificateThumbprint + "'");
                // Exactly one match is required, so any ambiguity fails rather than picking one
                // certificate.
                if (certCollection.Count >= 2) throw new Exception($"Multiple, {certCollection.Count}, cert with thumbprint found: '{certificateThumbprint}'");
                if (certCollection[0] == null) throw new Exception("No cert with thumbprint found: '" + certificateThumbprint + "'");
                return certCollection[0];
            }
        }

    }

    /// <summary>
    /// Fixed acr strings for the low, substantial and high assurance levels, for code that requests
    /// or checks a level.
    /// </summary>
    public static class AcrLevels
    {
        public const string Low = "idporten-loa-low";
        public const string Substantial = "idporten-loa-substantial";
        public const string High = "idporten-loa-high";
    }
}
