// Stands in for Microsoft.Owin.Security.DataProtection (DPAPI protector) and Microsoft.AspNet.Identity.Owin
// (the token provider built on it).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.Owin.Security.DataProtection;

namespace Microsoft.Owin.Security.DataProtection
{
    public interface IDataProtector
    {
        byte[] Protect(byte[] userData);
        byte[] Unprotect(byte[] protectedData);
    }

    /// <summary>Protects data with the machine's DPAPI, bound to the application name and the purposes.</summary>
    public class DpapiDataProtectionProvider
    {
        private readonly string _appName;

        public DpapiDataProtectionProvider(string appName)
        {
            _appName = appName ?? throw new ArgumentNullException(nameof(appName));
        }

        public IDataProtector Create(params string[] purposes)
        {
            return new DpapiDataProtector(_appName + "." + string.Join(".", purposes));
        }

        private sealed class DpapiDataProtector : IDataProtector
        {
            private readonly byte[] _entropy;

            public DpapiDataProtector(string purpose)
            {
                _entropy = Encoding.UTF8.GetBytes(purpose);
            }

            public byte[] Protect(byte[] userData) => ProtectedData.Protect(userData, _entropy, DataProtectionScope.CurrentUser);

            public byte[] Unprotect(byte[] protectedData) => ProtectedData.Unprotect(protectedData, _entropy, DataProtectionScope.CurrentUser);
        }
    }
}

namespace Microsoft.AspNet.Identity.Owin
{
    /// <summary>
    /// Tokens holding their creation time, the user, the purpose and the user's security stamp, protected by the
    /// data protector; valid for one day and until the user's security stamp changes.
    /// </summary>
    public class DataProtectorTokenProvider<TUser> : IUserTokenProvider<TUser, string> where TUser : IdentityUser
    {
        public DataProtectorTokenProvider(IDataProtector protector)
        {
            Protector = protector ?? throw new ArgumentNullException(nameof(protector));
        }

        public IDataProtector Protector { get; }
        public TimeSpan TokenLifespan { get; set; } = TimeSpan.FromDays(1);

        public string Generate(string purpose, UserManager<TUser> manager, TUser user)
        {
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(DateTimeOffset.UtcNow.UtcTicks);
                writer.Write(user.Id);
                writer.Write(purpose ?? string.Empty);
                writer.Write(user.SecurityStamp ?? string.Empty);
            }
            return Convert.ToBase64String(Protector.Protect(stream.ToArray()));
        }

        public bool Validate(string purpose, string token, UserManager<TUser> manager, TUser user)
        {
            try
            {
                using (var reader = new BinaryReader(new MemoryStream(Protector.Unprotect(Convert.FromBase64String(token)))))
                {
                    var created = new DateTimeOffset(reader.ReadInt64(), TimeSpan.Zero);
                    return created + TokenLifespan >= DateTimeOffset.UtcNow
                           && reader.ReadString() == user.Id
                           && reader.ReadString() == (purpose ?? string.Empty)
                           && reader.ReadString() == (user.SecurityStamp ?? string.Empty);
                }
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException || e is EndOfStreamException)
            {
                return false;
            }
        }
    }
}
