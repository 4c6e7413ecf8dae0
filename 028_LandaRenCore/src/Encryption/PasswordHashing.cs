using System;
using System.Security.Cryptography;

namespace LandaRen.Core.Encryption
{
    /// <summary>
    /// This class generates a one way hash password for password hashing. This should be used to hash passwords for storage in an application.
    /// HashPassword gives the same hash every time for the same input, salt and number of rounds.
    /// </summary>
    public static class PasswordHashing
    {
        /// <summary>
        /// Generates a cryptographically valid salt to be stored and used for password hashing. The password is hashed by salting it first
        /// then by hashing the password and salt generated. If a salt is not used then attacks such as brute force could result in
        /// a successful login attempt with the rainbow table.
        /// </summary>
        public static byte[] GenerateSalt()
        {
            using (var rngCsp = new RNGCryptoServiceProvider())
            {
                var salt = new byte[32];
                rngCsp.GetBytes(salt);
                return salt;
            }
        }

        /// <summary>
        /// Hashes the password with the salt passed in using the Rfc2898DeriveBytes. This generates a
        /// hash that is one-way (cannot be decoded). You pass the password bytes that you wish to hash and the number of rounds
        /// you wish to run it. A higher number of rounds makes the hash slower to compute.
        /// </summary>
        /// <param name="itemToHash"></param>
        /// <param name="salt"></param>
        /// <param name="numberOfRounds"></param>
        public static byte[] HashPassword(byte[] itemToHash, byte[] salt, int numberOfRounds)
        {
            using (var rfc2898 = new Rfc2898DeriveBytes(itemToHash, salt, numberOfRounds))
            {
                return rfc2898.GetBytes(32);
            }
        }

        /// <summary>
        /// Creates a random salt, and then hashes the array passed in so that it is not reversible.
        /// The number of rounds grows with the current year to make the hash slower so less chance of brute force attacks.
        /// The salt and number of rounds are handed back to be stored with the hash; HashPassword with them gives the same hash.
        /// </summary>
        /// <param name="itemToHash"></param>
        /// <param name="salt"></param>
        /// <param name="numberOfRounds"></param>
        public static byte[] SmartHashPassword(byte[] itemToHash, out byte[] salt, out int numberOfRounds)
        {
            salt = GenerateSalt();
            var smartCount = 10000;
            smartCount *= (DateTime.Now.Year - 2014) * 2;
            numberOfRounds = smartCount;
            using (var rfc2898 = new Rfc2898DeriveBytes(itemToHash, salt, smartCount))
            {
                return rfc2898.GetBytes(32);
            }
        }
    }
}
