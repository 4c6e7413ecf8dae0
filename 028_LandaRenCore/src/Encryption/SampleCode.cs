/*
 * Sample methods that each run one cryptographic round trip on the same fixed message and print
 * the results to the console, covering salted password hashing, hybrid RSA-plus-AES encryption
 * with signing, plain RSA, plain AES and signing an HMAC. Each method builds its own keys and
 * objects, so they share nothing but the constant text and can run in any order.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace LandaRen.Core.Encryption
{
    public class SampleCode
    {
        private const string original = "This is my encryption test. Encrypting it now.";

        /// <summary>
        /// This code is a sample one way hash to encrypt a password and store for later reference.
        /// </summary>
        public void SampleUsingPasswordHashing()
        {
            // The salt and round count come back through out parameters and must be stored with
            // the hash, because HashPassword only reproduces the same bytes with that exact salt
            // and count. The count is 20000 times the number of years since 2014.
            var hashPass = PasswordHashing.SmartHashPassword(Encoding.UTF8.GetBytes(original), out var salt, out var numberOfRounds);
            Console.WriteLine("Original Password: {0}", original);
            Console.WriteLine("Hashed password: {0}", Convert.ToBase64String(hashPass));
            Console.WriteLine("Salt: {0}, rounds: {1}", Convert.ToBase64String(salt), numberOfRounds);
        }

        /// <summary>
        /// This code example uses a mix of RSA and AES encryption on a global encryption solution.
        /// </summary>
        public void SampleCodeUsingHybridEncryption()
        {
            var hybridEncryption = new HybridEncryption();
            var rsaPair = new RsaWithRsaParameterKey();
            rsaPair.AssignKey();

            var digitalSignaturePair = new DigitalSignature();
            digitalSignaturePair.AssignNewKey();

            // Each key pair is split so every object holds one half: the client side gets the RSA
            // public key and the signing private key, and the server side gets the RSA private key
            // and the signing public key.
            var forClient = new RsaWithRsaParameterKey { PublicKey = rsaPair.PublicKey };
            var forServer = new RsaWithRsaParameterKey { PrivateKey = rsaPair.PrivateKey };
            var digitalSignatureClient = new DigitalSignature { PrivateKey = digitalSignaturePair.PrivateKey };
            var digitalSignatureServer = new DigitalSignature { PublicKey = digitalSignaturePair.PublicKey };
            try
            {
                var ep = hybridEncryption.EncryptData(Encoding.UTF8.GetBytes(original), forClient, digitalSignatureClient);
                Console.WriteLine("Original Message: {0}", original);
                Console.WriteLine("Encrypted Text: {0}", Convert.ToBase64String(ep.EncryptedData));
                // Decryption needs the returned package together with the opposite key halves from
                // the ones used at encryption.
                var unencryptedByteArray = hybridEncryption.DecryptData(ep, forServer, digitalSignatureServer);
                Console.WriteLine("Decrypted Message: {0}", Encoding.UTF8.GetString(unencryptedByteArray));
                // Waits for a key press, but only when no exception was thrown.
                Console.ReadLine();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        public void SampleRsaEncryption()
        {
            var rsaParams = new RsaWithRsaParameterKey();
            rsaParams.AssignKey();
            // This instance has no keys of its own; each call below is handed the key half it
            // needs from rsaParams.
            var rsaParams2 = new RsaWithRsaParameterKey();
            var encryptedBytes = rsaParams2.EncryptData(Encoding.UTF8.GetBytes(original), rsaParams.PublicKey);

            Console.WriteLine("Original Message: {0}", original);
            Console.WriteLine("Encrypted Text: {0}", Convert.ToBase64String(encryptedBytes));

            var plainText = rsaParams2.DecryptData(encryptedBytes, rsaParams.PrivateKey);

            Console.WriteLine("Decrypted Message: {0}", Encoding.UTF8.GetString(plainText));
        }

        public void SampleUsingAesEncryption()
        {
            var aesParams = new AesEncryption();
            // The 32-byte key and 16-byte IV are kept because Decrypt below must receive the same
            // pair.
            var sessionKey = aesParams.GenerateRandomNumber(32);
            var ivKey = aesParams.GenerateRandomNumber(16);

            var encryptedBytes = aesParams.Encrypt(Encoding.UTF8.GetBytes(original), sessionKey, ivKey);
            Console.WriteLine("Original Message: {0}", original);
            Console.WriteLine("Encrypted Text: {0}", Convert.ToBase64String(encryptedBytes));

            var plainText = aesParams.Decrypt(encryptedBytes, sessionKey, ivKey);

            Console.WriteLine("Decrypted Message: {0}", Encoding.UTF8.GetString(plainText));
        }

        public void SampleUsingDataSigning()
        {
            var signature = new DigitalSignature();
            signature.AssignNewKey();

            var unhashedByteArray = Encoding.UTF8.GetBytes(original);
            var aesParams = new AesEncryption();

            byte[] hashedByteArray;
            // The HMAC key is random and dropped when the block ends, so this digest cannot be
            // recomputed later; only these bytes are signed and verified.
            using (var hmacSha256 = new HMACSHA256(aesParams.GenerateRandomNumber(32)))
            {
                hashedByteArray = hmacSha256.ComputeHash(unhashedByteArray);
            }

            var forClient = new DigitalSignature();
            var signedData = forClient.SignData(hashedByteArray, signature.PrivateKey);

            Console.WriteLine("Signed Text: {0}", Convert.ToBase64String(signedData));

            // Verification must use the same digest bytes that were signed.
            var didVerify = forClient.VerifySignature(hashedByteArray, signedData, signature.PublicKey);
            Console.WriteLine("Is Signature Verified? {0}", didVerify);
        }
    }
}
