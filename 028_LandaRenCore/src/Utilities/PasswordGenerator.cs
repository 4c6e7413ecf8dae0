using System;
using System.Security.Cryptography;
using System.Text;

namespace LandaRen.Core.Utilities
{
    /// <summary>
    /// Makes random passwords from letters, digits and (unless excluded) symbols, with a length
    /// chosen at random between Minimum and Maximum.
    /// </summary>
    public class PasswordGenerator
    {
        private const string Letters = "abcdefghijkmnopqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ";
        private const string Digits = "23456789";
        private const string Symbols = "!#$%&*+-=?@^_~";

        public int Minimum { get; set; } = 8;

        public int Maximum { get; set; } = 12;

        public bool ExcludeSymbols { get; set; }

        /// <summary>
        /// Whether a character may be used more than once.
        /// </summary>
        public bool RepeatCharacters { get; set; } = true;

        /// <summary>
        /// Whether the same character may stand twice in a row.
        /// </summary>
        public bool ConsecutiveCharacters { get; set; }

        public string Generate()
        {
            var pool = Letters + Digits + (ExcludeSymbols ? string.Empty : Symbols);
            var minimum = Math.Max(1, Math.Min(Minimum, Maximum));
            var maximum = Math.Max(Minimum, Maximum);
            if (!RepeatCharacters)
            {
                maximum = Math.Min(maximum, pool.Length);
                minimum = Math.Min(minimum, maximum);
            }

            using (var random = new RNGCryptoServiceProvider())
            {
                var length = minimum + Next(random, maximum - minimum + 1);
                var password = new StringBuilder(length);
                while (password.Length < length)
                {
                    var c = pool[Next(random, pool.Length)];
                    if (!RepeatCharacters && password.ToString().IndexOf(c) >= 0)
                    {
                        continue;
                    }

                    if (!ConsecutiveCharacters && password.Length > 0 && password[password.Length - 1] == c)
                    {
                        continue;
                    }

                    password.Append(c);
                }

                return password.ToString();
            }
        }

        private static int Next(RandomNumberGenerator random, int exclusiveMaximum)
        {
            var bytes = new byte[4];
            random.GetBytes(bytes);
            return (int)(BitConverter.ToUInt32(bytes, 0) % (uint)exclusiveMaximum);
        }
    }
}
