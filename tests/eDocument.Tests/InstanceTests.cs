using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers.Instance;
using eDocument.Core.Model;
using eDocument.Core.Web;
using eDocument.Model;
using Moq;
using Newtonsoft.Json.Linq;
using Owin;
using Xunit;
using Constants = eDocument.Server.Common.Constants;

namespace eDocument.Tests
{
    /// <summary>Form instances through the site: new, save, resume, submit with payment, attachments and the PDF of a model.</summary>
    public class InstanceTests : IClassFixture<InstanceFixture>
    {
        private readonly InstanceFixture _fixture;
        private readonly HttpClient _client;

        public InstanceTests(InstanceFixture fixture)
        {
            _fixture = fixture;
            _client = new HttpClient(new HttpClientHandler { UseCookies = false }) { BaseAddress = new Uri(fixture.Site.Url), Timeout = TimeSpan.FromMinutes(2) };
        }

        private static string Cookie(string userId) =>
            "edoc-auth=" + new ApiUser(userId) { DisplayName = "Kari Nordmann", SecurityLevel = 3 }.ToToken(DateTime.Now.AddHours(1), SiteFixture.JwtKey);

        private HttpResponseMessage Send(HttpMethod method, string path, JObject body = null, string userId = null)
        {
            var request = new HttpRequestMessage(method, path);
            if (body != null) request.Content = new StringContent(body.ToString(), Encoding.UTF8, "application/json");
            if (userId != null) request.Headers.Add("Cookie", Cookie(userId));
            return _client.SendAsync(request).Result;
        }

        private static JObject Json(HttpResponseMessage response, HttpStatusCode expected = HttpStatusCode.OK)
        {
            string content = response.Content.ReadAsStringAsync().Result;
            Assert.True(expected == response.StatusCode, response.StatusCode + ": " + content);
            return expected == HttpStatusCode.OK ? JObject.Parse(content) : null;
        }

        private JObject New(string userId) => (JObject)Json(Send(HttpMethod.Get, "kunde21/instances/new/order", userId: userId))["model"];

        private static void Set(JObject model, string key, string value) => model["fields"][key]["value"]["v"] = value;

        [Fact]
        public void New_GivesAModelOfTheCurrentVersionWithItsDefaultsAndPrefills()
        {
            HttpResponseMessage response = Send(HttpMethod.Get, "kunde21/instances/new/order", userId: "12345678901");
            JObject answer = Json(response);
            JObject model = (JObject)answer["model"];

            Assert.Equal(InstanceData.VersionId.ToString(), (string)model["meta"]["templateVersionId"]["v"]);
            Assert.Equal((string)answer["refId"], (string)model["meta"]["refId"]["v"]);
            Assert.Equal((string)answer["refId"], response.Headers.GetValues("X-edoc-RefId").Single());
            Assert.NotNull(model["meta"]["state"]);
            Assert.Equal("Kari Nordmann", (string)model["fields"]["name"]["value"]["v"]);
            Assert.Equal(new[] { "1" }, model["fields"]["items"]["items"].Values<string>());
            Assert.Equal("1", (string)model["fields"]["items/1/qty"]["value"]["v"]);

            HttpResponseMessage anonymous = Send(HttpMethod.Get, "kunde21/instances/new/order?logIn=true");
            Assert.Equal(HttpStatusCode.Unauthorized, anonymous.StatusCode);
            Assert.Equal("0", anonymous.Headers.GetValues("X-edoc-requiredSecurityLevel").Single());
        }

        [Fact]
        public void Submit_OfAFormWithAPrice_IssuesASubmitTokenThatSubmitsItOncePaid()
        {
            JObject model = New(null);
            Set(model, "name", "Ola");

            HttpResponseMessage unpaid = Send(HttpMethod.Post, "kunde21/instances/submit", model);
            Assert.Equal(HttpStatusCode.PaymentRequired, unpaid.StatusCode);
            string token = unpaid.Headers.GetValues("x-edoc-submittoken").Single();

            Json(Send(HttpMethod.Post, "kunde21/instances/submit?paymentId=pay1", model), HttpStatusCode.Forbidden);
            model["submitToken"] = token.Substring(0, 10) + (token[10] == 'A' ? 'B' : 'A') + token.Substring(11);
            Json(Send(HttpMethod.Post, "kunde21/instances/submit?paymentId=pay1", model), HttpStatusCode.Forbidden);

            model["submitToken"] = token;
            Assert.Equal(HttpStatusCode.PaymentRequired, Send(HttpMethod.Post, "kunde21/instances/submit?paymentId=pay1", model).StatusCode);
            _fixture.Dibs.Charged.Add("pay1");
            JObject submitted = Json(Send(HttpMethod.Post, "kunde21/instances/submit?paymentId=pay1", model));
            Assert.Equal((string)model["meta"]["refId"]["v"], (string)submitted["refId"]);
            Assert.Contains("test-secret", _fixture.Dibs.Authorizations);
            Json(Send(HttpMethod.Post, "kunde21/instances/submit?paymentId=pay1", model), HttpStatusCode.Conflict);
        }

        [Fact]
        public void Attachment_IsStoredEncryptedForTheInstanceOfTheModelAndReadBackByTheRepository()
        {
            JObject model = New("12345678901");
            model["meta"]["encryptAttachments"] = new JObject { ["v"] = "true" };
            model["meta"]["encryptionKey"] = new JObject { ["v"] = "key-of-the-viewer" };
            byte[] file = Encoding.UTF8.GetBytes("the content of the attachment, more than one block long");

            var upload = new HttpRequestMessage(HttpMethod.Post, "kunde21/instances/saveattachment?attachmentId=a1");
            upload.Headers.Add("X-edoc-api-meta", model["meta"].ToString(Newtonsoft.Json.Formatting.None));
            upload.Content = new MultipartFormDataContent { { new ByteArrayContent(file), "file", "photo.jpg" } };
            Json(_client.SendAsync(upload).Result);

            string stored = Directory.GetFiles(Path.Combine(_fixture.Site.Folder, "data", "AttachmentRepository"), "*_a1").Single();
            var instanceId = new Guid(Path.GetFileName(stored).Substring(0, 36));
            Assert.NotEqual(file, File.ReadAllBytes(stored));

            Set(model, "file", "a1");
            Json(Send(HttpMethod.Post, "kunde21/instances/save", model, "10987654321"), HttpStatusCode.Forbidden);
            string refId = (string)Json(Send(HttpMethod.Post, "kunde21/instances/save", model, "12345678901"))["refId"];
            JObject resumed = (JObject)Json(Send(HttpMethod.Get, "kunde21/instances/resume/" + refId, userId: "12345678901"))["model"];
            Assert.Equal("a1", (string)resumed["fields"]["file"]["value"]["v"]);

            var settings = new Mock<IConfigurationSettings>();
            settings.Setup(s => s.CoreModelFolder).Returns(Path.Combine(_fixture.Site.Folder, "data", "CoreModel") + "/");
            settings.Setup(s => s.AttachmentRepositoryFolder).Returns(Path.Combine(_fixture.Site.Folder, "data", "AttachmentRepository"));
            var fileSystem = new System.IO.Abstractions.FileSystem();
            var repository = new AttachmentRepository(settings.Object, fileSystem, new CoreModelRepository(settings.Object, fileSystem, new TestDb()));
            Assert.Equal(file, repository.GetBinary(instanceId, "file"));
        }

        [Fact]
        public void PdfDraft_IsThePdfOfThePostedModel()
        {
            JObject model = New("12345678901");
            Set(model, "name", "Kari Nordmann");

            HttpResponseMessage response = Send(HttpMethod.Post, "kunde21/instances/pdfDraft", model);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("application/pdf", response.Content.Headers.ContentType.MediaType);
            string pdf = Path.Combine(_fixture.Site.Folder, "draft.pdf");
            File.WriteAllBytes(pdf, response.Content.ReadAsByteArrayAsync().Result);
            Process text = Process.Start(new ProcessStartInfo("pdftotext", $"\"{pdf}\" -") { RedirectStandardOutput = true, UseShellExecute = false });
            string content = text.StandardOutput.ReadToEnd();
            text.WaitForExit();
            Assert.Contains("Bestilling", content);
            Assert.Contains("Kari Nordmann", content);
        }

        [Fact]
        public void Resources_OfAForm_AreNotGivenFromTheCacheToAnotherCustomer()
        {
            Assert.Equal(HttpStatusCode.OK, Send(HttpMethod.Get, "kunde21/resources/order?culture=nb").StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, Send(HttpMethod.Get, "kunde22/resources/order?culture=nb").StatusCode);
        }
    }

    /// <summary>The site on the data of <see cref="InstanceData"/>, with its template version in the site's folder and a DIBS payment API on which the test charges its payments.</summary>
    public sealed class InstanceFixture : IDisposable
    {
        public InstanceFixture()
        {
            Dibs = new DibsStandIn();
            Site = new SiteFixture(typeof(InstanceStartup), config =>
            {
                XElement appSettings = config.Element("appSettings");
                appSettings.Elements("add").Single(e => (string)e.Attribute("key") == Constants.CONFIG_DIBSURL).SetAttributeValue("value", Dibs.Url);
            });
            string folder = Directory.CreateDirectory(Path.Combine(Site.Folder, "data", "TemplateVersion")).FullName;
            File.WriteAllText(Path.Combine(folder, InstanceData.VersionId + ".json"), InstanceData.Form);
        }

        public SiteFixture Site { get; }
        public DibsStandIn Dibs { get; }

        public void Dispose()
        {
            Site.Dispose();
            Dibs.Dispose();
        }
    }

    public static class InstanceStartup
    {
        public static void Configuration(IAppBuilder app)
        {
            MockingStartup.Configuration(app, InstanceData.Db, null);
        }
    }

    /// <summary>The customer kunde21 with the form "order" (a price of 100), in memory.</summary>
    public static class InstanceData
    {
        public const string Form = @"{
            'id': 'f21', 'name': 'order', 'caption': 'Bestilling', 'payment': { 'amount': 100 },
            'pages': [ { 'name': 'p1', 'caption': 'Side 1', 'fields': [
                { 'type': 'text', 'name': 'name', 'caption': 'Navn', 'required': true, 'prefill': 'user.displayName' },
                { 'type': 'file', 'name': 'file', 'caption': 'Vedlegg' },
                { 'type': 'table', 'name': 'items', 'caption': 'Varer', 'minItems': 1, 'fields': [
                    { 'type': 'number', 'name': 'qty', 'caption': 'Antall', 'default': '1' } ] } ] } ] }";

        public static readonly Guid VersionId = new Guid("21d9c2f4-1b3a-4c5d-8e6f-0a1b2c3d4e5f");
        public static readonly TestDb Db = new TestDb();

        static InstanceData()
        {
            var customerId = Guid.NewGuid();
            var templateId = Guid.NewGuid();
            Db.Table<Customer>().Add(new Customer { Id = customerId, Username = "kunde21", JsonProperties = "{'netsEasy':{'secretKey':'test-secret'}}" });
            Db.Table<Customer>().Add(new Customer { Id = Guid.NewGuid(), Username = "kunde22" });
            Db.Table<Template>().Add(new Template { Id = templateId, CustomerId = customerId, FormId = "order", Name = "Bestilling", CurrentVersionId = VersionId });
            Db.Table<TemplateVersion>().Add(new TemplateVersion { Id = VersionId, TemplateId = templateId });
        }
    }

    /// <summary>The DIBS payment API: a payment is charged only once the test adds it to <see cref="Charged"/>; it keeps the secret keys it was asked with.</summary>
    public sealed class DibsStandIn : IDisposable
    {
        private readonly HttpStandIn _server;

        public DibsStandIn()
        {
            _server = new HttpStandIn(context =>
            {
                lock (Authorizations) Authorizations.Add(context.Request.Headers["Authorization"]);
                bool known;
                lock (Charged) known = Charged.Any(id => context.Request.Url.AbsolutePath == "/v1/payments/" + id);
                context.Response.StatusCode = known ? 200 : 404;
                byte[] body = Encoding.UTF8.GetBytes(known ? "{\"payment\":{\"summary\":{\"chargedAmount\":100}}}" : "{}");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            });
        }

        public string Url => _server.Url;
        public List<string> Authorizations { get; } = new List<string>();

        public HashSet<string> Charged { get; } = new HashSet<string>();

        public void Dispose() => _server.Dispose();
    }
}
