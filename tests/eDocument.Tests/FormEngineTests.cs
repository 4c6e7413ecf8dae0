using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using eDocument.Api.Core.Handlers.Resources;
using eDocument.Core.Model;
using eDocument.Core.Web;
using eDocument.DOM;
using Newtonsoft.Json.Linq;
using Xunit;

namespace eDocument.Tests
{
    /// <summary>The form engine: a model read and written with its template, and the field and payment routes on a template version of the site's template folder.</summary>
    public class FormEngineTests : IClassFixture<SiteFixture>
    {
        private const string Template = @"{
            'id': 'f0a1', 'name': 'order', 'caption': 'Bestilling', 'payment': { 'amount': 100 },
            'pages': [ { 'name': 'p1', 'caption': 'Side 1', 'fields': [
                { 'type': 'text', 'name': 'name', 'caption': 'Navn', 'required': true, 'maxCharacters': 20 },
                { 'type': 'checkbox', 'name': 'express', 'caption': 'Ekspress', 'price': 250 },
                { 'type': 'table', 'name': 'items', 'caption': 'Varer', 'minItems': 1, 'maxItems': 3, 'fields': [
                    { 'type': 'number', 'name': 'qty', 'caption': 'Antall', 'price': 25, 'default': '1' } ] } ] } ] }";

        private static readonly Guid VersionId = new Guid("7d9c2f4e-1b3a-4c5d-8e6f-0a1b2c3d4e5f");

        private readonly HttpClient _client;

        public FormEngineTests(SiteFixture site)
        {
            _client = new HttpClient { BaseAddress = new Uri(site.Url), Timeout = TimeSpan.FromMinutes(2) };
            string folder = Directory.CreateDirectory(Path.Combine(site.Folder, "data", "TemplateVersion")).FullName;
            File.WriteAllText(Path.Combine(folder, VersionId + ".json"), Template);
        }

        private static JObject Model(string name, bool express, params string[] quantities)
        {
            var fields = new JObject
            {
                ["name"] = Value(name),
                ["express"] = Value(express ? "true" : "false"),
                ["items"] = new JObject { ["items"] = new JArray(quantities.Select((q, i) => (i + 1).ToString())) }
            };
            for (int i = 0; i < quantities.Length; i++) fields[$"items/{i + 1}/qty"] = Value(quantities[i]);
            return new JObject
            {
                ["meta"] = new JObject { ["templateVersionId"] = new JObject { ["v"] = VersionId.ToString() }, ["culture"] = new JObject { ["v"] = "nb-NO" } },
                ["fields"] = fields
            };
        }

        private static JObject Value(string value) => new JObject { ["value"] = new JObject { ["v"] = value } };

        private JObject Post(string path, JObject body) => JObject.Parse(Post(path, body, HttpStatusCode.OK));

        private string Post(string path, JObject body, HttpStatusCode expected)
        {
            HttpResponseMessage response = _client.PostAsync(path, new StringContent(body.ToString(), Encoding.UTF8, "application/json")).Result;
            string content = response.Content.ReadAsStringAsync().Result;
            Assert.True(expected == response.StatusCode, response.StatusCode + ": " + content);
            return content;
        }

        [Fact]
        public void Model_IsReadBackFromItsJsonAndXml_WithItsSignedState()
        {
            eDoc form = eDoc.JsonDeserialize(JObject.Parse(Template));
            JObject json = Model("Kari", true, "2", "3");
            json["fields"]["unknown"] = Value("dropped");
            using (var key = new RSACryptoServiceProvider(2048))
            {
                CoreModel model = CoreModel.JsonDeserialize(json, form, key);
                model.eDocumentInstanceID = Guid.NewGuid();
                model.SubmituserUsername = "user-hash";

                JObject written = model.JsonSerialize(form, key);
                CoreModel read = CoreModel.JsonDeserialize(written, form, key);
                Assert.Equal(model.eDocumentInstanceID, read.eDocumentInstanceID);
                Assert.Equal("user-hash", read.SubmituserUsername);
                Assert.Equal(VersionId, read.eDocumentTemplateVersionID);
                Assert.Equal(new[] { "1", "2" }, read.GetItems("items"));
                Assert.Equal("3", read.GetValue("items/2/qty"));
                Assert.Null(read.GetValue("unknown"));

                var fromXml = new CoreModel();
                fromXml.LoadFieldsXml(model.ExtractXml().OuterXml);
                Assert.Equal(model.Values.OrderBy(v => v.Key), fromXml.Values.OrderBy(v => v.Key));
                Assert.Equal(new[] { "1", "2" }, fromXml.GetItems("items"));

                // A state the viewer changed is refused.
                string state = (string)written["meta"]["state"]["v"];
                written["meta"]["state"]["v"] = state.Substring(0, state.IndexOf('.')) + "x" + state.Substring(state.IndexOf('.'));
                Assert.Throws<SecurityException>(() => CoreModel.JsonDeserialize(written, form, key));
            }
        }

        [Fact]
        public void SubmitToken_HoldsForItsInstanceUntilItExpires()
        {
            JObject model = Model("Kari", false, "1");
            model["meta"]["refId"] = new JObject { ["v"] = "REF-1" };
            var instanceId = Guid.NewGuid();
            using (var key = new RSACryptoServiceProvider(2048))
            {
                string token = CoreModel.CreateSubmitToken(instanceId, model, new ApiUser("12345678901"), key, DateTime.Now.AddHours(1));

                CoreModel.VerifySubmitToken(instanceId, model, out ApiUser user, key, token, DateTime.Now);
                Assert.Equal("12345678901", user.Id);
                Assert.Throws<SecurityException>(() => CoreModel.VerifySubmitToken(Guid.NewGuid(), model, out _, key, token, DateTime.Now));
                Assert.Throws<SecurityException>(() => CoreModel.VerifySubmitToken(instanceId, model, out _, key, token, DateTime.Now.AddHours(2)));
            }
        }

        [Fact]
        public void Validate_RefusesAnEmptyRequiredFieldAndABadNumberWithTheEngineMessages()
        {
            JObject empty = Post("kunde1/values/validate/name", Model("", false, "1"));
            Assert.False((bool)empty["isValid"]);
            Assert.Equal("required", (string)empty["messages"][0]["key"]);
            Assert.Equal("Feltet må fylles ut.", (string)empty["messages"][0]["message"]);

            JObject number = Post("kunde1/values/validate/qty?containerId=items/1", Model("Kari", false, "tre"));
            Assert.Equal("Verdien må være et tall.", (string)number["messages"].Single()["message"]);

            Assert.True((bool)Post("kunde1/values/validate/name", Model("Kari", false, "1"))["isValid"]);
        }

        [Fact]
        public void Rows_AreAddedAndRemovedWithinTheirBounds()
        {
            JObject added = Post("kunde1/values/addRow/items", Model("Kari", false, "5"));
            Assert.Equal("2", (string)added["rowId"]);
            JObject model = (JObject)added["model"];
            Assert.Equal(new[] { "1", "2" }, model["fields"]["items"]["items"].Values<string>());
            Assert.Equal("1", (string)model["fields"]["items/2/qty"]["value"]["v"]);

            JObject removed = (JObject)Post("kunde1/values/removeRow/items?rowId=1", model)["model"];
            Assert.Equal(new[] { "2" }, removed["fields"]["items"]["items"].Values<string>());
            Assert.Null(removed["fields"]["items/1/qty"]);

            Assert.Equal("Det må være minst 1.", Post("kunde1/values/removeRow/items?rowId=2", removed, HttpStatusCode.BadRequest));
            Assert.Equal("Det kan være høyst 3.", Post("kunde1/values/addRow/items", Model("Kari", false, "1", "1", "1"), HttpStatusCode.BadRequest));
        }

        [Fact]
        public void Cultures_AreStoredUnderTheirSpecificCulture()
        {
            Assert.Equal("NB-NO", ResourceHandler.NormalizeCulture("nb"));
            Assert.Equal("NB-NO", ResourceHandler.NormalizeCulture("no"));
            Assert.Equal("EN-GB", ResourceHandler.NormalizeCulture(" en_gb "));
            Assert.Equal("", ResourceHandler.NormalizeCulture(null));
        }

        [Fact]
        public void PaymentAmount_IsTheFixedAmountAndThePricesOfTheValues()
        {
            HttpResponseMessage response = _client.PostAsync("kunde1/payment/amount",
                new StringContent(Model("Kari", true, "2", "3").ToString(), Encoding.UTF8, "application/json")).Result;

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("\"475,00\"", response.Content.ReadAsStringAsync().Result);
        }
    }
}
