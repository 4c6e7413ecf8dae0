using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using LandaRen.Core.Flags.DataAccess;
using LandaRen.TraceVoice.Lib.ServiceObjects;
using LandaRen.TraceVoice.Lib.Utilities;
using Xunit;
using CoreAes = LandaRen.Core.Encryption.AesEncryption;
using UtilityAes = LandaRen.Core.Utilities.AesEncryption;
using ClientEncryption = LandaRen.Core.Utilities.ClientEncryption;
using PasswordHashing = LandaRen.Core.Encryption.PasswordHashing;

namespace Trace.Tests
{
    public class EncryptionTests
    {
        [Fact]
        public void Core_AesEncryption_round_trips_and_refuses_a_wrong_key()
        {
            var aes = new CoreAes();
            var key = aes.GenerateRandomNumber(32);
            var iv = aes.GenerateRandomNumber(16);
            var clear = Encoding.UTF8.GetBytes("dictation 1042, page 3");

            var cipher = aes.Encrypt(clear, key, iv);
            Assert.NotEqual(clear, cipher);
            Assert.Equal(clear, aes.Decrypt(cipher, key, iv));

            var wrongKey = (byte[])key.Clone();
            wrongKey[0] ^= 0xFF;
            Assert.ThrowsAny<CryptographicException>(() => aes.Decrypt(cipher, wrongKey, iv));
        }

        [Fact]
        public void SmartHashPassword_hands_back_the_salt_and_rounds_that_give_the_hash_again()
        {
            var password = Encoding.UTF8.GetBytes("Dictation-Pass-01");
            var hash = PasswordHashing.SmartHashPassword(password, out var salt, out var numberOfRounds);

            Assert.Equal(hash, PasswordHashing.HashPassword(password, salt, numberOfRounds));
        }

        [Fact]
        public void Encrypt256_round_trips_with_a_fresh_iv_and_rejects_foreign_text()
        {
            var first = UtilityAes.Encrypt256("ServerId=1&UserID=jdoe");
            var second = UtilityAes.Encrypt256("ServerId=1&UserID=jdoe");

            Assert.NotEqual(first, second);
            Assert.Equal("ServerId=1&UserID=jdoe", UtilityAes.Decrypt256(first));
            Assert.Equal(string.Empty, UtilityAes.Encrypt256(null));
            Assert.ThrowsAny<CryptographicException>(() => UtilityAes.Decrypt256(Convert.ToBase64String(new byte[48])));
        }

        [Fact]
        public void ClientEncryption_round_trips_and_TraceVoice_key_cannot_read_it()
        {
            var cipher = ClientEncryption.EncryptString("user-token");
            Assert.Equal(cipher, ClientEncryption.EncryptString("user-token"));
            Assert.Equal("user-token", ClientEncryption.DecryptString(cipher));

            Assert.ThrowsAny<CryptographicException>(() => Encryption.DecryptString(cipher));
        }

        [Fact]
        public void TraceVoice_Encryption_round_trips_strings()
        {
            var cipher = Encryption.EncryptString("jdoe");
            Assert.NotEqual("jdoe", cipher);
            Assert.Equal("jdoe", Encryption.DecryptString(cipher));
            Assert.Equal(string.Empty, Encryption.EncryptString(string.Empty));
        }

        [Fact]
        public void TraceVoice_Encryption_reads_a_file_saved_over_a_longer_one()
        {
            var clear = Path.GetTempFileName();
            var saved = Path.GetTempFileName();
            try
            {
                Encryption.EncryptFile(new byte[100], saved);
                Encryption.EncryptFile(Encoding.UTF8.GetBytes("dictation 1042"), saved);
                Assert.Equal("dictation 1042", Encoding.UTF8.GetString(Encryption.DecryptFile(saved)));

                File.WriteAllBytes(clear, new byte[100]);
                Encryption.DecryptFile(saved, clear);
                Assert.Equal("dictation 1042", File.ReadAllText(clear));

                File.WriteAllBytes(clear, new byte[8]);
                Encryption.EncryptFile(clear, saved);
                Assert.Equal(new byte[8], Encryption.DecryptFile(saved));
            }
            finally
            {
                File.Delete(clear);
                File.Delete(saved);
            }
        }

        [Fact]
        public void LoginResponse_with_flags_survives_the_encrypted_wire_format()
        {
            var flags = new FlagDataSet.ApplicationFlagsDataTable();
            flags.AddApplicationFlagsRow("TV-CanDeleteRecordings", "true");
            flags.AddApplicationFlagsRow("TV-PauseTimeoutSeconds", null);
            var response = new LoginResponse { IsValidUser = true, UserID = "jdoe", UserAndTeamFlags = flags };

            var wire = Encryption.EncryptBytes(Encryption.SerializeObject(response));
            var received = (LoginResponse)Encryption.DeserializeObject(Encryption.Decrypt(wire));

            Assert.Equal("jdoe", received.UserID);
            Assert.Equal(2, received.UserAndTeamFlags.Rows.Count);
            Assert.Equal("true", received.UserAndTeamFlags[0].Value_1);
            Assert.True(received.UserAndTeamFlags[1].IsValue_1Null());
            Assert.Contains("\"TV-CanDeleteRecordings\": \"true\"", received.ToString());
        }
    }
}
