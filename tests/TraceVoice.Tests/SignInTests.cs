using System;
using System.Linq;
using LandaRen.TraceVoice.Lib;
using LandaRen.TraceVoice.Lib.ServiceObjects;
using LandaRen.TraceVoice.Lib.Utilities;
using Trace.VoiceOnDemand.Windows.AppCode;
using Xunit;

namespace TraceVoice.Tests
{
    [Collection("voice server")]
    public class SignInTests
    {
        private static LoginResponse Login(string userId, string password)
        {
            var answer = VoiceApi.Instance.LoginAsync(userId, password).Result;
            return (LoginResponse)Encryption.DeserializeObject(Encryption.Decrypt(answer));
        }

        [Fact]
        public void Sign_in_is_accepted_with_the_right_password_and_refused_with_a_wrong_one()
        {
            var accepted = Login("jdoe", "Dictation-Pass-01");
            Assert.True(accepted.IsValidUser && accepted.IsAuthenticated && accepted.IsActiveUser);
            Assert.Equal("Jane Doe", accepted.UserFullName);
            Assert.Equal("true", accepted.UserAndTeamFlags.Single(f => f.FlagName == "TV-RememberPassphrase").Value_1);

            var refused = Login("jdoe", "Dictation-Pass-02");
            Assert.True(refused.IsValidUser);
            Assert.False(refused.IsAuthenticated);
            Assert.Null(refused.UserAndTeamFlags);

            Assert.False(Login("nobody", "Dictation-Pass-01").IsValidUser);
        }

        [Fact]
        public void Auto_login_cache_signs_its_user_in_again()
        {
            AutoLogin.SetCachedLoginInfo("jdoe", "jdoe", "Dictation-Pass-01", true);

            Assert.True(UserManager5.GetUserLoginCacheFileName().Exists);
            Assert.True(AutoLogin.IsAutoLoginEnabled());
            Assert.True(AutoLogin.CheckUserStatus().Result);
            AutoLogin.SetAutoLoginUser().Wait();
            Assert.Equal("Jane Doe", GlobalVar.Instance.CurrentTraceUser.FullName);
            Assert.Equal("CARD", GlobalVar.Instance.CurrentTraceUser.HomeTeam);

            AutoLogin.SetCachedLoginInfo("jdoe", "jdoe", "Dictation-Pass-01", false);
            Assert.False(AutoLogin.IsAutoLoginEnabled());
        }

        [Fact]
        public void Auto_login_cache_is_refused_and_removed_when_the_server_does_not_accept_its_user()
        {
            // Written for a user the server holds as inactive.
            AutoLogin.SetCachedLoginInfo("olduser", "olduser", "Dictation-Pass-03", true);
            Assert.True(AutoLogin.IsAutoLoginEnabled());
            Assert.False(AutoLogin.CheckUserStatus().Result);
            Assert.False(UserManager5.GetUserLoginCacheFileName().Exists);

            // Written for jdoe with a password that is no longer jdoe's.
            AutoLogin.SetCachedLoginInfo("jdoe", "jdoe", "Dictation-Pass-03", true);
            Assert.True(AutoLogin.CheckUserStatus().Result);
            var error = Assert.Throws<AggregateException>(() => AutoLogin.SetAutoLoginUser().Wait());
            Assert.IsType<InvalidOperationException>(error.InnerException);
            Assert.False(UserManager5.GetUserLoginCacheFileName().Exists);
        }
    }
}
