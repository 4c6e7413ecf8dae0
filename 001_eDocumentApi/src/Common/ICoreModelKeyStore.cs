using System.Security.Cryptography;

namespace eDocument.Api.Common
{
    /// <summary>The RSA key that signs and protects core models.</summary>
    public interface ICoreModelKeyStore
    {
        RSACryptoServiceProvider GetKey();
    }
}
