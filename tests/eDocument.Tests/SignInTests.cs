using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using eDocument.Core.Web;
using Newtonsoft.Json.Linq;
using Xunit;

namespace eDocument.Tests
{
    public class SignInTests : IClassFixture<SignInFixture>
    {
        private readonly SignInFixture _fixture;
        private readonly HttpClient _client;

        public SignInTests(SignInFixture fixture)
        {
            _fixture = fixture;
            _client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false })
            {
                BaseAddress = new Uri(fixture.Site.Url),
                Timeout = TimeSpan.FromMinutes(2)
            };
        }

        [Fact]
        public void AppToken_OfAnUnlicensedCustomer_IsRefused()
        {
            var request = new HttpRequestMessage(HttpMethod.Get, MemoryDb.UnlicensedCustomer + "/test/app");
            request.Headers.Add("X-EDOC-APP-TOKEN", SignInFixture.AppKey);

            HttpResponseMessage response = _client.SendAsync(request).Result;

            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            Assert.Contains("does not have an active license", response.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void License_IsRefusedByTheMasterLicenseApi()
        {
            HttpResponseMessage byCustomer = _client.GetAsync($"license?customerId={SignInFixture.UnlicensedCustomerId}&adminUserEmail=admin@example.org").Result;
            HttpResponseMessage byKey = _client.GetAsync("license?key=KEY-OF-NOLICENCE&adminUserEmail=admin@example.org").Result;

            Assert.Equal(HttpStatusCode.OK, byCustomer.StatusCode);
            JObject info = JObject.Parse(byCustomer.Content.ReadAsStringAsync().Result);
            Assert.Equal(MemoryDb.UnlicensedCustomer, (string)info["CustomerUsername"]);
            Assert.False((bool)info["IsActive"]);
            Assert.Equal(JTokenType.Null, info["Modules"].Type);
            Assert.Equal("null", byKey.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void IdPortenLogIn_GoesToTheAuthorizeEndpointOfTheConfiguredProvider()
        {
            HttpResponseMessage response = _client.GetAsync("minid/consumer.ashx?returnUrl=http://127.0.0.1:8080/app&acr=idporten-loa-high").Result;

            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            Uri location = response.Headers.Location;
            Assert.StartsWith(_fixture.ProviderUrl + "authorize?", location.AbsoluteUri);
            var query = HttpUtility.ParseQueryString(location.Query);
            Assert.Equal(SignInFixture.ClientId, query["client_id"]);
            Assert.Equal(_fixture.Site.Url + "minid/consumer.ashx", query["redirect_uri"]);
            Assert.Equal("idporten-loa-high", query["acr_values"]);
            Assert.Equal("S256", query["code_challenge_method"]);
            Assert.Contains(response.Headers.GetValues("Set-Cookie"), c => c.StartsWith("eDocument.Oidc.State="));
        }

        [Fact]
        public void IdPortenLogOut_EndsTheSessionItNames()
        {
            string session = Guid.NewGuid().ToString("N");
            string Token(string sessionIndex) => new ApiUser("12345678901") { SessionIndex = sessionIndex }.ToToken(DateTime.Now.AddMinutes(5), SiteFixture.JwtKey);

            HttpResponseMessage foreign = _client.GetAsync($"minid/slo.ashx?iss=http://127.0.0.1:1/&sid={session}").Result;
            Assert.Equal(HttpStatusCode.OK, SignedIn(Token(session)).StatusCode);
            HttpResponseMessage logout = _client.GetAsync($"minid/slo.ashx?iss={HttpUtility.UrlEncode(_fixture.ProviderUrl)}&sid={session}").Result;

            Assert.Equal(HttpStatusCode.BadRequest, foreign.StatusCode);
            Assert.Equal(HttpStatusCode.OK, logout.StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, SignedIn(Token(session)).StatusCode);
            Assert.Equal(HttpStatusCode.OK, SignedIn(Token(Guid.NewGuid().ToString("N"))).StatusCode);
        }

        [Fact]
        public void UmsPasswordChange_FollowsThePasswordRules()
        {
            string email = Register("Start#123");

            HttpResponseMessage weak = Post("ums/setnewpassword", ("Email", email), ("NewPassword", "weakpassword"));
            HttpResponseMessage strong = Post("ums/setnewpassword", ("Email", email), ("NewPassword", "Better#456"));

            Assert.Equal(HttpStatusCode.BadRequest, weak.StatusCode);
            Assert.Contains("invalid-password-ums", weak.Content.ReadAsStringAsync().Result);
            Assert.Equal(HttpStatusCode.OK, strong.StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, LogIn(email, "Start#123").StatusCode);
            Assert.Equal(HttpStatusCode.OK, LogIn(email, "Better#456").StatusCode);
        }

        [Fact]
        public void UmsLogIn_GivesATokenAndARefreshTokenThatRenewsItOnce()
        {
            string email = Register("Start#123");
            HttpResponseMessage login = LogIn(email, "Start#123");
            string refreshToken = login.Headers.GetValues("x-edoc-refresh").Single();

            var refresh = new HttpRequestMessage(HttpMethod.Post, "login/refresh");
            refresh.Headers.Add("x-edoc-refresh", refreshToken);
            HttpResponseMessage renewed = _client.SendAsync(refresh).Result;
            var again = new HttpRequestMessage(HttpMethod.Post, "login/refresh");
            again.Headers.Add("x-edoc-refresh", refreshToken);

            Assert.Equal(HttpStatusCode.OK, SignedIn(login.Headers.GetValues("x-edoc-auth").Single()).StatusCode);
            Assert.Equal(HttpStatusCode.OK, renewed.StatusCode);
            Assert.NotEqual(refreshToken, renewed.Headers.GetValues("x-edoc-refresh").Single());
            Assert.Equal(HttpStatusCode.OK, SignedIn(renewed.Headers.GetValues("x-edoc-auth").Single()).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, _client.SendAsync(again).Result.StatusCode);
        }

        [Fact]
        public void UmsResetMail_IsSentToTheUser()
        {
            string email = Register("Start#123");

            HttpResponseMessage response = Post("ums/umssendmail", ("Username", email), ("urlToRestore", "http://127.0.0.1:8080/reset"));

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Tuple<string, string> mail = _fixture.Smtp.Messages.Single(m => m.Item1 == email);
            Assert.Contains("Subject: Password reset - forms-portal.example", mail.Item2);
            Assert.Equal(HttpStatusCode.Unauthorized, Post("ums/umssendmail", ("Username", "nobody@example.org"), ("urlToRestore", "http://127.0.0.1:8080/reset")).StatusCode);
        }

        [Fact]
        public void UmsResetMail_LinksOnlyToThisSiteOrAnAllowedOrigin()
        {
            string email = Register("Start#123");

            HttpResponseMessage response = Post("ums/umssendmail", ("Username", email), ("urlToRestore", "http://reset.example.org/reset"));

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.DoesNotContain(_fixture.Smtp.Messages, m => m.Item1 == email);
        }

        [Fact]
        public void UmsDelete_RemovesOnlyTheSignedInUsersOwnAccount()
        {
            string email = Register("Start#123");
            string other = Register("Start#123");
            string token = LogIn(email, "Start#123").Headers.GetValues("x-edoc-auth").Single();

            Assert.Equal(HttpStatusCode.Unauthorized, Post("ums/delete", ("Email", other)).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, Post("ums/delete", token, ("Email", other)).StatusCode);
            Assert.Equal(HttpStatusCode.OK, Post("ums/delete", token, ("Email", email)).StatusCode);
            Assert.Equal(HttpStatusCode.OK, LogIn(other, "Start#123").StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, LogIn(email, "Start#123").StatusCode);
        }

        [Fact]
        public void UmsUpdate_ChangesOnlyTheSignedInUsersOwnAccount()
        {
            string email = Register("Start#123");
            string other = Register("Start#123");
            string token = LogIn(email, "Start#123").Headers.GetValues("x-edoc-auth").Single();
            string renamed = "renamed-" + email;

            Assert.Equal(HttpStatusCode.Unauthorized, Post("ums/update", ("Email", other), ("NewEmail", renamed), ("NewUsername", renamed)).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, Post("ums/update", token, ("Email", other), ("NewEmail", renamed), ("NewUsername", renamed)).StatusCode);
            Assert.Equal(HttpStatusCode.OK, Post("ums/update", token, ("Email", email), ("NewEmail", renamed), ("NewUsername", renamed)).StatusCode);
            Assert.Equal(HttpStatusCode.OK, LogIn(other, "Start#123").StatusCode);
            Assert.Equal(HttpStatusCode.OK, LogIn(renamed, "Start#123").StatusCode);
        }

        private string Register(string password)
        {
            string email = "user-" + Guid.NewGuid().ToString("N") + "@example.org";
            HttpResponseMessage response = Post("ums/register", ("Username", email), ("Email", email), ("Password", password), ("RepeatPassword", password));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return email;
        }

        private HttpResponseMessage LogIn(string email, string password)
        {
            return Post("ums/umslogin", ("Username", email), ("Password", password), ("returnUrl", "http://127.0.0.1:8080/app"));
        }

        private HttpResponseMessage SignedIn(string token)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "test/signedin");
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return _client.SendAsync(request).Result;
        }

        private HttpResponseMessage Post(string path, params (string, string)[] fields)
        {
            return Post(path, null, fields);
        }

        private HttpResponseMessage Post(string path, string token, params (string, string)[] fields)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, path) { Content = new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2))) };
            if (token != null) request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return _client.SendAsync(request).Result;
        }
    }
}
