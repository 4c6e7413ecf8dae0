using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Xml.Linq;
using eDocument.Core.Web;
using eDocument.Model;
using Newtonsoft.Json.Linq;
using Owin;
using Xunit;
using Constants = eDocument.Server.Common.Constants;

namespace eDocument.Tests
{
    /// <summary>The site on <see cref="DesignerStartup"/>'s data, its licences asked of the master licence API stand-in.</summary>
    public sealed class DesignerFixture : IDisposable
    {
        private readonly IDisposable _licenseApi;

        public DesignerFixture()
        {
            string licenseApiUrl = HttpStandIn.FreeUrl();
            _licenseApi = HttpStandIn.StartLicenseApi(licenseApiUrl);
            Site = new SiteFixture(typeof(DesignerStartup), config => config.Element("appSettings").Elements("add")
                .Single(e => (string)e.Attribute("key") == Constants.CONFIG_LICENSEMASTERAPIURL).SetAttributeValue("value", licenseApiUrl));
        }

        public SiteFixture Site { get; }

        public void Dispose()
        {
            Site.Dispose();
            _licenseApi.Dispose();
        }
    }

    /// <summary>The mocking start on a customer with a viewer, a designer and an editor (Redaktor), held in memory.</summary>
    public static class DesignerStartup
    {
        public const string Customer = "designkunde";
        public static readonly Guid DesignerId = new Guid("1d5e7f20-3a4b-4c6d-8e9f-a0b1c2d3e4f5");
        public static readonly Guid RedaktorId = new Guid("2e6f8031-4b5c-4d7e-9fa0-b1c2d3e4f506");
        public static readonly Guid BinaryTemplateId = new Guid("3f708142-5c6d-4e8f-a0b1-c2d3e4f50617");
        public static readonly Guid BinaryVersionId = new Guid("40819253-6d7e-4f90-b1c2-d3e4f5061728");
        public static readonly Guid OtherCustomersTemplateId = new Guid("51920364-7e8f-4a01-c2d3-e4f506172839");

        public static void Configuration(IAppBuilder app)
        {
            var db = new TestDb();
            var customerId = Guid.NewGuid();
            db.Table<Customer>().Add(new Customer
            {
                Id = customerId, Username = Customer, OrgNo = "987654321", AvailableCultures = "nb", LicenseKey = "KEY-OF-DESIGNKUNDE",
                JsonProperties = "{\"standardCulture\":\"nb\"}"
            });
            db.Table<AdminUser>().Add(new AdminUser { Id = DesignerId, Username = "dina", DisplayName = "Dina Designer" });
            db.Table<AdminUser>().Add(new AdminUser { Id = RedaktorId, Username = "rolf", DisplayName = "Rolf Redaktør" });
            db.Table<AdminUserOnCustomer>().Add(new AdminUserOnCustomer { AdminUserId = DesignerId, CustomerId = customerId, Roles = UserRoles.Designer });
            db.Table<AdminUserOnCustomer>().Add(new AdminUserOnCustomer { AdminUserId = RedaktorId, CustomerId = customerId, Roles = UserRoles.Redaktor });
            db.Table<Template>().Add(new Template { Id = BinaryTemplateId, CustomerId = customerId, FormId = "gammel", Name = "Gammel", CurrentVersionId = BinaryVersionId });
            db.Table<TemplateVersion>().Add(new TemplateVersion { Id = BinaryVersionId, TemplateId = BinaryTemplateId, Version = 1 });
            db.Table<Template>().Add(new Template { Id = OtherCustomersTemplateId, CustomerId = Guid.NewGuid(), FormId = "annen", Name = "Annen" });
            db.Table<TemplateVersion>().Add(new TemplateVersion { Id = Guid.NewGuid(), TemplateId = OtherCustomersTemplateId, Version = 1 });
            db.Table<Viewer>().Add(new Viewer { Id = Guid.NewGuid(), CustomerId = customerId, Name = "Portal", Url = "http://127.0.0.1:8080/viewer/" });
            MockingStartup.Configuration(app, db, null);
        }
    }

    /// <summary>The designer's routes: templates made, saved, published and listed, previewed and printed, as a designer.</summary>
    public class DesignerTests : IClassFixture<DesignerFixture>
    {
        private static readonly JObject Form = JObject.Parse(@"{
            'id': 'a1', 'name': 'soknad', 'caption': 'Søknad om plass',
            'pages': [ { 'name': 'p1', 'caption': 'Søker', 'fields': [
                { 'type': 'text', 'name': 'fornavn', 'caption': 'Fornavn', 'required': true },
                { 'type': 'checkbox', 'name': 'samtykke', 'caption': 'Jeg samtykker' },
                { 'type': 'select', 'name': 'skole', 'caption': 'Skole', 'options': [ { 'value': 'a', 'caption': 'Alfa skole' } ] } ] } ] }");

        private readonly DesignerFixture _fixture;
        private readonly HttpClient _client;

        public DesignerTests(DesignerFixture fixture)
        {
            _fixture = fixture;
            _client = new HttpClient { BaseAddress = new Uri(fixture.Site.Url), Timeout = TimeSpan.FromMinutes(2) };
        }

        private static string Token(Guid adminUserId) =>
            new ApiUser(adminUserId.ToString()) { AdminUserId = adminUserId.ToString() }.ToToken(DateTime.Now.AddMinutes(30), SiteFixture.JwtKey);

        private HttpResponseMessage Send(HttpMethod method, string route, JObject body = null, Guid? user = null)
        {
            var request = new HttpRequestMessage(method, $"{DesignerStartup.Customer}/designer/{route}");
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Token(user ?? DesignerStartup.DesignerId));
            if (body != null || method != HttpMethod.Get) request.Content = new StringContent((body ?? new JObject()).ToString(), Encoding.UTF8, "application/json");
            return _client.SendAsync(request).Result;
        }

        /// <summary>The answer's JSON; the designer answers some of it as a JSON text in a string.</summary>
        private static JToken Json(HttpResponseMessage response, HttpStatusCode expected = HttpStatusCode.OK)
        {
            string content = response.Content.ReadAsStringAsync().Result;
            Assert.True(expected == response.StatusCode, response.StatusCode + ": " + content);
            JToken json = JToken.Parse(content);
            return json.Type == JTokenType.String && ((string)json).StartsWith("{") ? JToken.Parse((string)json) : json;
        }

        /// <summary>A new template of the form id; its template id and draft version id.</summary>
        private (string TemplateId, string VersionId) CreateTemplate(string formid)
        {
            JToken created = Json(Send(HttpMethod.Post, $"createtemplate?formid={formid}&name=Søknad&category=Skole&securitylevel=3"));
            return ((string)created["eDocumentTemplateID"], (string)created["eDocumentTemplateVersionID"]);
        }

        private HttpResponseMessage SaveAndPublish(string versionId, string formid, JObject form, string comment)
        {
            return Send(HttpMethod.Post, $"saveDraftAndPublishVersion?templateVersionId={versionId}&formid={formid}&title=Søknad",
                new JObject { ["form"] = form, ["comment"] = comment });
        }

        [Fact]
        public void TemplateVersion_IsSavedPublishedAndListed()
        {
            (string templateId, string versionId) = CreateTemplate("soknad");
            Assert.Empty(Json(Send(HttpMethod.Get, $"getversions?templateId={templateId}")));
            Assert.Equal("I arbeid", (string)Json(Send(HttpMethod.Get, $"getstatus?templateId={templateId}"))["Status"]);

            Assert.Equal("Aktiv", (string)Json(SaveAndPublish(versionId, "soknad", Form, "Første versjon"))["status"]);

            JToken version = Assert.Single(Json(Send(HttpMethod.Get, $"getversions?templateId={templateId}")));
            Assert.Equal(versionId, (string)version["eDocumentTemplateVersionID"]);
            Assert.Equal(1, (int)version["version"]);
            Assert.Equal("Første versjon", (string)version["comment"]);
            Assert.Equal("Dina Designer", (string)version["lastSavedByAdminUserId"]);
            Assert.Equal("Aktiv", (string)Json(Send(HttpMethod.Get, $"getstatus?templateId={templateId}"))["Status"]);
            string saved = File.ReadAllText(Path.Combine(_fixture.Site.Folder, "data", "TemplateVersion", versionId + ".json"));
            Assert.True(JToken.DeepEquals(Form, JObject.Parse(saved)));

            // A published version is no draft any more.
            Assert.Equal(HttpStatusCode.BadRequest, SaveAndPublish(versionId, "soknad", Form, "Igjen").StatusCode);
        }

        [Fact]
        public void FriendlyPdf_OfATemplate_ShowsItsFieldsAndTheCustomersFooter()
        {
            (string templateId, string versionId) = CreateTemplate("utskrift");
            Json(SaveAndPublish(versionId, "utskrift", Form, null));

            HttpResponseMessage response = Send(HttpMethod.Get, $"getpdf?templateId={templateId}");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("application/pdf", response.Content.Headers.ContentType.MediaType);
            string pdf = Path.Combine(_fixture.Site.Folder, templateId + ".pdf");
            File.WriteAllBytes(pdf, response.Content.ReadAsByteArrayAsync().Result);
            var pdftotext = Process.Start(new ProcessStartInfo("pdftotext", $"\"{pdf}\" -") { RedirectStandardOutput = true, UseShellExecute = false });
            string text = pdftotext.StandardOutput.ReadToEnd();
            pdftotext.WaitForExit();
            foreach (string expected in new[] { "Søknad om plass", "Søker", "Fornavn *", "Jeg samtykker", "Alfa skole", "organisasjonsnummer 987654321", "Side 1 av 1" })
                Assert.Contains(expected, text);
        }

        [Fact]
        public void Publishing_AFormWithPayment_IsRefusedWithoutTheNetsEasyModuleInTheLicence()
        {
            (string templateId, string versionId) = CreateTemplate("betaling");
            var form = (JObject)Form.DeepClone();
            form["payment"] = new JObject { ["amount"] = 250 };

            HttpResponseMessage publish = SaveAndPublish(versionId, "betaling", form, "Med betaling");

            Assert.Contains("netsEasy", (string)Json(publish, HttpStatusCode.Forbidden));
            Assert.Contains("refused the licence of key KEY-OF-DESIGNKUNDE", File.ReadAllText(_fixture.Site.LogFile));
            Assert.Empty(Json(Send(HttpMethod.Get, $"getversions?templateId={templateId}")));
            Assert.Equal(HttpStatusCode.Forbidden, Send(HttpMethod.Get, $"canPublish?templateVersionId={versionId}").StatusCode);
        }

        [Fact]
        public void Preview_IsKeptAndShownByTheCustomersViewer()
        {
            var body = new JObject { ["form"] = Form, ["resources"] = new JObject { ["nb"] = new JArray(new JObject { ["fornavn"] = "Fornavn" }) } };

            string url = (string)Json(Send(HttpMethod.Post, "preview", body))["url"];

            Assert.StartsWith("http://127.0.0.1:8080/viewer/?formId=", url);
            string previewId = url.Substring(url.IndexOf('=') + 1, 36);
            HttpResponseMessage shown = _client.GetAsync($"{DesignerStartup.Customer}/templates/{previewId}?isPreview=true").Result;
            Assert.Equal("soknad", (string)Json(shown)["name"]);
            Assert.Equal(HttpStatusCode.BadRequest, Send(HttpMethod.Post, "preview",
                new JObject { ["form"] = Form, ["resources"] = new JObject { ["en"] = new JArray() } }).StatusCode);
        }

        [Fact]
        public void BinaryTemplate_IsConvertedToADraftWithItsTexts()
        {
            string versions = Directory.CreateDirectory(Path.Combine(_fixture.Site.Folder, "data", "TemplateVersion")).FullName;
            string resources = Directory.CreateDirectory(Path.Combine(_fixture.Site.Folder, "data", "Resources")).FullName;
            var form = (JObject)Form.DeepClone();
            form["pages"][0]["fields"][0]["type"] = "autocomplete";
            form["pages"][0]["fields"][0]["options"] = JArray.Parse("[ { 'value': 'kari', 'caption': 'Kari', 'skole': 'a' } ]");
            using (var file = File.Create(Path.Combine(versions, DesignerStartup.BinaryVersionId + ".bin")))
            using (var zip = new GZipStream(file, CompressionMode.Compress))
            using (var writer = new StreamWriter(zip))
                writer.Write(form.ToString());
            File.WriteAllText(Path.Combine(resources, $"{DesignerStartup.BinaryTemplateId}#{DesignerStartup.BinaryVersionId}_nb.resx"),
                "<root><data name=\"fornavn\"><value>Fornavn</value></data></root>");
            Assert.True((bool)Json(Send(HttpMethod.Get, $"canConvertBinaryToJson?templateId={DesignerStartup.BinaryTemplateId}"))["canConvert"]);

            JToken converted = Json(Send(HttpMethod.Get, $"convertBinaryToJson?templateId={DesignerStartup.BinaryTemplateId}"));

            string draft = (string)converted["versionId"];
            Assert.True(JToken.DeepEquals(form, Json(Send(HttpMethod.Get, $"resumedraft?templateVersionId={draft}"))));
            Assert.Equal("Fornavn", (string)Json(Send(HttpMethod.Get, $"resxtojson?templateId={DesignerStartup.BinaryTemplateId}&templateVersionId={draft}"))["nb"][0]["fornavn"]);
            Assert.False((bool)Json(Send(HttpMethod.Get, $"canConvertBinaryToJson?templateId={DesignerStartup.BinaryTemplateId}"))["canConvert"]);
        }

        [Fact]
        public void DesignerRoutes_AreRefusedToAUserWithoutTheDesignerRole()
        {
            Assert.Equal(HttpStatusCode.Forbidden, Send(HttpMethod.Get, "viewers", user: DesignerStartup.RedaktorId).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, Send(HttpMethod.Get, "viewers", user: Guid.NewGuid()).StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, Send(HttpMethod.Get, "isredaktor").StatusCode);
        }

        [Fact]
        public void Versions_OfAnotherCustomersTemplate_AreNotListed()
        {
            Assert.Equal(HttpStatusCode.BadRequest, Send(HttpMethod.Get, $"getversions?templateId={DesignerStartup.OtherCustomersTemplateId}").StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, Send(HttpMethod.Get, $"getVersionNumberForDraft?templateId={DesignerStartup.OtherCustomersTemplateId}").StatusCode);
        }
    }
}
