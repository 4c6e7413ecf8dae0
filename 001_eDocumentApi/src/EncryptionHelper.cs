/*
 * Encrypts and decrypts strings with Windows DPAPI in machine scope, so any process on the same
 * machine can decrypt but other machines cannot; the ciphertext travels as Base64 text of the
 * protected UTF-8 bytes.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace eDocument.Api
{
    public class EncryptionHelper
    {
        public static string EncryptString(string plainText)
        {
            byte[] unencryptedBytes = Encoding.UTF8.GetBytes(plainText);
            byte[] encryptedBytes = ProtectedData.Protect(
                userData: unencryptedBytes,
                optionalEntropy: null,
                scope: DataProtectionScope.LocalMachine);

            return Convert.ToBase64String(encryptedBytes);
        }

        public static string DecryptString(string encryptedText)
        {
            // Expects the Base64 that EncryptString produces; invalid Base64 throws
            // FormatException.
            byte[] encryptedBytes = Convert.FromBase64String(encryptedText);
            byte[] unencryptedBytes = ProtectedData.Unprotect(
                encryptedData: encryptedBytes,
                optionalEntropy: null,
                scope: DataProtectionScope.LocalMachine);

            return Encoding.UTF8.GetString(unencryptedBytes);
        }
    }
}
