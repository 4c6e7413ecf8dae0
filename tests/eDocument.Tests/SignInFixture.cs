using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Web.Http;
using System.Xml.Linq;
using Autofac;
using Autofac.Core;
using eDocument.Api.Controllers;
using eDocument.Model;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using Owin;
using Constants = eDocument.Server.Common.Constants;
using Module = Autofac.Module;

namespace eDocument.Tests
{
    /// <summary>
    /// The site on data kept in memory (no database), with the master licence API stand-in, an SMTP server that keeps
    /// what it is sent, and an OpenID provider's discovery document and key set on this machine.
    /// </summary>
    public sealed class SignInFixture : IDisposable
    {
        public const string AppKey = "app-key-of-customer";
        public const string ClientId = "edoc-test-client";
        public static readonly Guid UnlicensedCustomerId = new Guid("5b0f2c1e-7a61-4f3e-9d2b-0c8e4a6f1d20");

        // A certificate without its private key, enough for the client configuration (read from the machine's store).
        private const string ClientCertificate =
            "MIIDLTCCAhWgAwIBAgIUQq+hxzgVSwyqOLLXGhSjkSdj7ZUwDQYJKoZIhvcNAQELBQAwJTEjMCEGA1UEAwwaZURvY3VtZW50IE9J" +
            "REMgdGVzdCBjbGllbnQwIBcNMjYxMjEzMTEzMjExWhgPMjEyNjExMTkxMTMyMTFaMCUxIzAhBgNVBAMMGmVEb2N1bWVudCBPSURD" +
            "IHRlc3QgY2xpZW50MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA3iAVpnDVrhWD6CJMqe8mizWR8aEm3Ur/0AEGPfqG" +
            "+dyiAmIzsM+Rm+i8lmUagNVPo+3k+7Hl+c3478nWYkBYqD/wPEmzDcyiEGFYxehTXV3VoR1SHLWMOwuBFOwc7vxBCCJWRpBM80LR" +
            "laqklVK+yctFp2Wb7AdUGHbIlMzhgcgn9dLHTJlEvIIETWJK4SLMPMaiZSsfnuUzp8kwb52VZhootfILBfdM+WOUVmLhb/tQgtFv" +
            "0B5PKHQdny1dAB84E/0ntzOZfNgf7kpDpAGnztb3uaagLIrj6aoVFq+27nI4DVrxVbhsrS2XhEOzDP0nlUVBLgc5wd5pKO8ZoZxo" +
            "TwIDAQABo1MwUTAdBgNVHQ4EFgQUOSJq2k5+q+k+bD0uuLmaNKU4Se0wHwYDVR0jBBgwFoAUOSJq2k5+q+k+bD0uuLmaNKU4Se0w" +
            "DwYDVR0TAQH/BAUwAwEB/zANBgkqhkiG9w0BAQsFAAOCAQEAR88yo3kkP5BA26r3ZZP/nfm5XwsNN08yAOtCCAkDbLN/KiBbq479" +
            "uaVgGIjMdqs3YvWQDquPXl6t9kQM3h790uEasW8tNBKs/Ry5SYXANioLVeHmQ3Guu2PXsMcxzklENYJZ2rc9Qe3YKzMgdV1fKln0" +
            "xhNwcuZSTgWf9Z7kzCJb5CpkerZI71KpuZdWFak9mb2QvNerQh3Yaeh6m5IOpMXjTBrrsp/6krSztrJpVPhbpddgE6KfbXXfA9qT" +
            "dk802bTgpxadk0aJAi0L1oNw1gK/uFUJ7VYCoMDx17f9Mkdwki2DSzL69yX8Ru5i041OTHo6MFoxu+p2vajOLO+p5A==";

        private readonly X509Certificate2 _certificate = new X509Certificate2(Convert.FromBase64String(ClientCertificate));
        private readonly IDisposable _licenseApi;
        private readonly HttpStandIn _provider;

        public SignInFixture()
        {
            string licenseApiUrl = HttpStandIn.FreeUrl();
            _licenseApi = HttpStandIn.StartLicenseApi(licenseApiUrl);
            Smtp = new SmtpSink();
            _provider = new HttpStandIn(AnswerProvider);
            // The client configuration opens the machine's default store, as this does.
            using (var store = new X509Store(StoreLocation.LocalMachine))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Add(_certificate);
            }

            Site = new SiteFixture(typeof(SignInStartup), config =>
            {
                XElement appSettings = config.Element("appSettings");
                void Set(string key, string value)
                {
                    appSettings.Elements("add").Where(e => (string)e.Attribute("key") == key).Remove();
                    appSettings.Add(new XElement("add", new XAttribute("key", key), new XAttribute("value", value)));
                }
                Set($"{Constants.CONFIG_TRUSTEDTOKENAPPKEY}.{MemoryDb.UnlicensedCustomer}.pdf", AppKey);
                Set(Constants.CONFIG_LICENSEMASTERAPIURL, licenseApiUrl);
                Set("eDocument.Oidc.Url", ProviderUrl);
                Set("eDocument.Oidc.ClientId", ClientId);
                Set("eDocument.Oidc.CertificateKey", "edoc-test-key");
                Set("eDocument.Oidc.CertificateThumbprint", _certificate.Thumbprint);
                Set("eDocument.Oidc.ClientConfig.JwtTokenKey", "state-key-of-the-test-site");
                config.Add(new XElement("system.net", new XElement("mailSettings", new XElement("smtp",
                    new XElement("network", new XAttribute("host", "127.0.0.1"), new XAttribute("port", Smtp.Port))))));
            });
        }

        public SiteFixture Site { get; }
        public SmtpSink Smtp { get; }
        public string ProviderUrl => _provider.Url;

        public void Dispose()
        {
            Site.Dispose();
            _licenseApi.Dispose();
            _provider.Dispose();
            Smtp.Dispose();
            using (var store = new X509Store(StoreLocation.LocalMachine))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Remove(_certificate);
            }
        }

        /// <summary>The provider's discovery document and an empty key set.</summary>
        private void AnswerProvider(HttpListenerContext context)
        {
            string body = context.Request.Url.AbsolutePath == "/.well-known/openid-configuration"
                ? $"{{\"issuer\":\"{ProviderUrl}\",\"authorization_endpoint\":\"{ProviderUrl}authorize\",\"token_endpoint\":\"{ProviderUrl}token\"," +
                  $"\"end_session_endpoint\":\"{ProviderUrl}endsession\",\"jwks_uri\":\"{ProviderUrl}jwks\"}}"
                : "{\"keys\":[]}";
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    /// <summary>An SMTP server on this machine that accepts every message and keeps its recipients and text.</summary>
    public sealed class SmtpSink : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly List<Tuple<string, string>> _messages = new List<Tuple<string, string>>();

        public SmtpSink()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary>The messages received so far: recipients and data.</summary>
        public Tuple<string, string>[] Messages
        {
            get { lock (_messages) return _messages.ToArray(); }
        }

        public void Dispose() => _listener.Stop();

        private void Listen()
        {
            try
            {
                while (true)
                {
                    using (TcpClient client = _listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        var reader = new StreamReader(stream, Encoding.ASCII);
                        var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                        writer.WriteLine("220 localhost");
                        var recipients = new List<string>();
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            string command = line.Length < 4 ? line.ToUpperInvariant() : line.Substring(0, 4).ToUpperInvariant();
                            if (command == "RCPT") recipients.Add(line.Substring(line.IndexOf(':') + 1).Trim(' ', '<', '>'));
                            if (command == "DATA")
                            {
                                writer.WriteLine("354 end with .");
                                var data = new StringBuilder();
                                while ((line = reader.ReadLine()) != null && line != ".") data.AppendLine(line);
                                lock (_messages) _messages.Add(Tuple.Create(string.Join(",", recipients), data.ToString()));
                            }
                            if (command == "QUIT")
                            {
                                writer.WriteLine("221 bye");
                                break;
                            }
                            writer.WriteLine("250 OK");
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Stopped.
            }
        }
    }

    /// <summary>The mocking start on the data in <see cref="MemoryDb"/>, UMS users kept in memory.</summary>
    public static class SignInStartup
    {
        public static void Configuration(IAppBuilder app)
        {
            MockingStartup.Configuration(app, MemoryDb.Db, apiState => apiState.Register(builder => builder.RegisterModule(new MemoryUsersModule())));
        }
    }

    /// <summary>The site's data: one customer whose licence is not active, and the refresh tokens given.</summary>
    public static class MemoryDb
    {
        public const string UnlicensedCustomer = "nolicence";

        public static readonly TestDb Db = new TestDb();

        static MemoryDb()
        {
            Db.Table<Customer>().Add(new Customer { Id = SignInFixture.UnlicensedCustomerId, Username = UnlicensedCustomer, LicenseKey = "KEY-OF-NOLICENCE", IsLicenseActive = false });
        }
    }

    /// <summary>A set on a list (EF6 test double): added and removed entities change the list at once.</summary>
    public sealed class MemorySet<T> : DbSet<T>, IQueryable<T> where T : class
    {
        private readonly List<T> _items;

        public MemorySet(List<T> items)
        {
            _items = items;
        }

        public override T Add(T entity)
        {
            lock (_items) _items.Add(entity);
            return entity;
        }

        public override T Remove(T entity)
        {
            lock (_items) _items.Remove(entity);
            return entity;
        }

        public override IEnumerable<T> AddRange(IEnumerable<T> entities)
        {
            lock (_items) _items.AddRange(entities);
            return entities;
        }

        public override IEnumerable<T> RemoveRange(IEnumerable<T> entities)
        {
            List<T> removed = entities.ToList();
            lock (_items) _items.RemoveAll(removed.Contains);
            return removed;
        }

        public override System.Data.Entity.Infrastructure.DbQuery<T> AsNoTracking() => this;

        private IQueryable<T> Snapshot()
        {
            lock (_items) return _items.ToList().AsQueryable();
        }

        Type IQueryable.ElementType => typeof(T);
        Expression IQueryable.Expression => Snapshot().Expression;
        IQueryProvider IQueryable.Provider => Snapshot().Provider;
        IEnumerator<T> IEnumerable<T>.GetEnumerator() => Snapshot().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Snapshot().GetEnumerator();
    }

    /// <summary>UmsController works on the users of <see cref="MemoryUserStore"/> instead of its database.</summary>
    public sealed class MemoryUsersModule : Module
    {
        private static readonly MemoryUserStore Users = new MemoryUserStore();

        protected override void AttachToComponentRegistration(IComponentRegistry componentRegistry, IComponentRegistration registration)
        {
            if (registration.Activator.LimitType != typeof(UmsController)) return;
            registration.Activated += (sender, e) => typeof(UmsController)
                .GetField("userManager", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(e.Instance, new UserManager<IdentityUser>(Users));
        }
    }

    public sealed class MemoryUserStore : IUserStore<IdentityUser>
    {
        private readonly List<IdentityUser> _users = new List<IdentityUser>();

        public void Create(IdentityUser user)
        {
            lock (_users) _users.Add(user);
        }

        public void Update(IdentityUser user)
        {
        }

        public void Delete(IdentityUser user)
        {
            lock (_users) _users.Remove(user);
        }

        public IdentityUser FindById(string userId) => Find(u => u.Id == userId);
        public IdentityUser FindByName(string userName) => Find(u => u.UserName == userName);
        public IdentityUser FindByEmail(string email) => Find(u => u.Email == email);

        public void Dispose()
        {
        }

        private IdentityUser Find(Func<IdentityUser, bool> match)
        {
            lock (_users) return _users.FirstOrDefault(match);
        }
    }

    [AppAuthenticate("pdf")]
    public class AppTestController : ApiController
    {
        [HttpGet]
        [Route("{customerUsername}/test/app")]
        public string Get(string customerUsername)
        {
            return AppAuthenticateAttribute.GetCustomer().Username;
        }
    }
}
