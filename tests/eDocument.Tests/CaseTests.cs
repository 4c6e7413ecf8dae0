using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Autofac;
using eDocument.Api.Core.Handlers.Instance;
using eDocument.Core.Web;
using eDocument.Model;
using Moq;
using Newtonsoft.Json.Linq;
using Owin;
using Xunit;

namespace eDocument.Tests
{
    /// <summary>
    /// The case handling, the Vapour agent API and the admin portal on the site, with one customer's workflow, agent
    /// and instances held in memory.
    /// </summary>
    public class CaseTests : IClassFixture<CaseTests.Fixture>
    {
        private readonly Fixture _site;

        public CaseTests(Fixture site)
        {
            _site = site;
        }

        [Fact]
        public void Case_MovesOnlyByTheRulesOfItsStatus_FromOpeningToClosing()
        {
            HttpClient ann = _site.Client(CaseDb.Ann);
            string refId = Read(ann.GetAsync("kunde1/case/create?formId=soknad"));
            string caseId = Read(ann.GetAsync("case/getCaseId?refId=" + refId));
            JObject @case = Json(ann.GetAsync("case/details?caseId=" + caseId));
            Assert.Equal(new object[] { "Ny", CaseDb.Ann.ToString() }, new object[] { (string)@case["status"], (string)@case["assigneeId"] });
            // The form is shown with the properties of the endpoint the case is at.
            JObject form = Json(ann.GetAsync("kunde1/templates/soknad?refId=" + refId));
            Assert.Equal("Søkers navn", (string)form["pages"][0]["fields"][0]["caption"]);

            string execute = $"case/rule/execute?caseId={caseId}&ruleId=";
            Assert.Equal(HttpStatusCode.Conflict, Send(ann.PostAsync(execute + CaseDb.Close + "&message=ferdig", Body("{}"))));
            Assert.Equal("Under behandling", (string)Json(ann.PostAsync(execute + CaseDb.Open + "&message=", Body("{}")))["status"]);

            @case = Json(ann.PostAsync($"case/user/assign?caseId={caseId}&userId={CaseDb.Bob}", Body("\"ta denne\"")));
            Assert.Equal("Bob", (string)@case["assignee"]);
            Assert.Equal(HttpStatusCode.BadRequest, Send(ann.PostAsync($"case/user/assign?caseId={caseId}&userId={CaseDb.Eve}", Body("\"\""))));
            Assert.Equal(HttpStatusCode.Forbidden, Send(_site.Client(CaseDb.Eve).PostAsync(execute + CaseDb.Close + "&message=ferdig", Body("{}"))));

            Assert.Equal(HttpStatusCode.BadRequest, Send(ann.PostAsync(execute + CaseDb.Close + "&message=", Body("{}"))));
            @case = Json(ann.PostAsync(execute + CaseDb.Close + "&message=ferdig", Body("{}")));
            Assert.Equal(new object[] { "Avsluttet", true, null }, new object[] { (string)@case["status"], (bool)@case["isArchived"], (string)@case["assigneeId"] });
            Assert.Equal(HttpStatusCode.Conflict, Send(ann.PostAsync($"case/user/assign?caseId={caseId}&userId={CaseDb.Ann}", Body("\"\""))));

            Assert.Contains(refId, Json(ann.GetAsync("kunde1/case/cases?archived=true"), a => a.Select(c => (string)c["refId"])));
            Assert.DoesNotContain(refId, Json(ann.GetAsync("kunde1/case/cases"), a => a.Select(c => (string)c["refId"])));
            Assert.Equal(new[] { "created:Ny", "status:Under behandling", "assigned:", "status:Avsluttet" },
                Json(ann.GetAsync("case/change/" + caseId), a => a.Select(c => c["type"] + ":" + c["toStatus"])));
        }

        [Fact]
        public void Submit_OfAWorkflowForm_OpensItsCaseAndQueuesItForTheAgentOfItsFormBox()
        {
            var client = new HttpClient { BaseAddress = new Uri(_site.Site.Url), Timeout = TimeSpan.FromMinutes(2) };
            JObject model = (JObject)Json(client.GetAsync("kunde1/instances/new/soknad"))["model"];
            model["fields"]["name"]["value"]["v"] = "Ola";
            string refId = (string)Json(client.PostAsync("kunde1/instances/submit", new StringContent(model.ToString(), Encoding.UTF8, "application/json")))["refId"];

            JToken @case = Json(_site.Client(CaseDb.Ann).GetAsync("kunde1/case/cases"), a => a.Single(c => (string)c["refId"] == refId));
            Assert.Equal(new object[] { "Ny", null }, new object[] { (string)@case["status"], (string)@case["assigneeId"] });
            string instanceId = Json(_site.Client(CaseDb.Ann).PostAsync("kunde1/downloadFormData", Body("{ 'formId': 'soknad', 'from': '2000-01-01' }")),
                a => (string)a.Single(i => (string)i["refId"] == refId)["instanceId"]);
            var agent = new HttpRequestMessage(HttpMethod.Get, $"vapour/download/form?instanceId={instanceId}&alwaysReturnBinary=false");
            agent.Headers.Add("X-edoc-apiToken", CaseDb.AgentToken);
            Assert.Equal("soknad", (string)Json(client.SendAsync(agent))["id"]);
        }

        [Fact]
        public void VapourXml_IsThePostedModelTransformedByTheXslOfTheAction()
        {
            var client = new HttpClient { BaseAddress = new Uri(_site.Site.Url) };
            string url = $"vapour/download/xml?pendingProcessId={CaseDb.PendingProcessId}&actionId={CaseDb.XmlAction}";
            var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent("<fields><field id=\"name\">Kari</field></fields>") };
            request.Headers.Add("X-edoc-apiToken", CaseDb.AgentToken);

            HttpResponseMessage response = client.SendAsync(request).Result;

            Assert.Equal("<soknad ref=\"QWERTY\" form=\"soknad\"><navn>Kari</navn></soknad>", response.Content.ReadAsStringAsync().Result);
            request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent("<fields/>") };
            request.Headers.Add("X-edoc-apiToken", "another-token");
            Assert.Equal(HttpStatusCode.Unauthorized, client.SendAsync(request).Result.StatusCode);
            // Only an admin of the customer disconnects its agent.
            Assert.Equal(HttpStatusCode.Forbidden, Send(_site.Client(CaseDb.Eve).GetAsync("kunde1/vapour/client/disconnect?clientId=" + CaseDb.Agent)));
            Assert.Equal(HttpStatusCode.OK, Send(_site.Client(CaseDb.Ann).GetAsync("kunde1/vapour/client/disconnect?clientId=" + CaseDb.Agent)));
        }

        [Fact]
        public void VapourXsl_IsGivenOnlyWithAnAgentToken()
        {
            var client = new HttpClient { BaseAddress = new Uri(_site.Site.Url) };
            const string url = "vapour/download/xsl?xslId=00000000-0000-0000-0000-000000000032";
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            request.Headers.Add("X-edoc-apiToken", CaseDb.AgentToken);

            Assert.Equal(HttpStatusCode.OK, Send(client.SendAsync(request)));
            Assert.Equal(HttpStatusCode.Unauthorized, Send(client.GetAsync(url)));
        }

        [Fact]
        public void VaultModel_IsGivenToTheUserTheRoleFieldOfTheCaseEndpointNames()
        {
            string folder = Directory.CreateDirectory(Path.Combine(_site.Site.Folder, "data", "CoreModel")).FullName;
            File.WriteAllText(Path.Combine(folder, CaseDb.VaultInstance.ToString()),
                $"<eDocument instanceId=\"{CaseDb.VaultInstance}\" templateVersionId=\"{CaseDb.Version}\" refId=\"QWERTY\"><fields/></eDocument>");
            var client = new HttpClient { BaseAddress = new Uri(_site.Site.Url), Timeout = TimeSpan.FromMinutes(2) };
            string Body(string userId) => new JObject(
                new JProperty("instanceId", CaseDb.VaultInstance.ToString()),
                new JProperty("user", new JObject(new JProperty("Id", userId))),
                new JProperty("model", "<fields><field id=\"name\">12345678901</field></fields>")).ToString();

            JObject model = Json(client.PostAsync("kunde1/vault/model", new StringContent(Body("12345678901"), Encoding.UTF8, "application/json")));

            Assert.Equal("12345678901", (string)model["fields"]["name"]["value"]["v"]);
            Assert.NotNull(model["meta"]["state"]);
            Assert.Equal(HttpStatusCode.InternalServerError, Send(client.PostAsync("kunde1/vault/model", new StringContent(Body("10987654321"), Encoding.UTF8, "application/json"))));
        }

        [Fact]
        public void AdminFormData_ListsTheSubmittedInstancesOfTheFormInThePeriod()
        {
            string folder = Directory.CreateDirectory(Path.Combine(_site.Site.Folder, "data", "CoreModel")).FullName;
            foreach (Guid id in CaseDb.Submitted)
                File.WriteAllText(Path.Combine(folder, id.ToString()), $"<eDocument instanceId=\"{id}\"><fields><field id=\"name\">{id:N}</field></fields></eDocument>");
            string body = "{ 'formId': 'soknad', 'from': '2024-03-01', 'to': '2024-03-31' }";

            JArray rows = Json(_site.Client(CaseDb.Ann).PostAsync("kunde1/downloadFormData", Body(body)), a => a);

            JToken row = Assert.Single(rows);
            Assert.Equal(CaseDb.Submitted[0].ToString(), (string)row["instanceId"]);
            Assert.Equal(CaseDb.Submitted[0].ToString("N"), (string)row["values"]["name"]);
            Assert.Equal(HttpStatusCode.Forbidden, Send(_site.Client(CaseDb.Eve).PostAsync("kunde1/downloadFormData", Body(body))));
        }

        private static StringContent Body(string json) => new StringContent(json.Replace('\'', '"'), Encoding.UTF8, "application/json");

        private static HttpStatusCode Send(System.Threading.Tasks.Task<HttpResponseMessage> response) => response.Result.StatusCode;

        private static string Read(System.Threading.Tasks.Task<HttpResponseMessage> request)
        {
            HttpResponseMessage response = request.Result;
            string content = response.Content.ReadAsStringAsync().Result;
            Assert.True(response.IsSuccessStatusCode, response.StatusCode + ": " + content);
            return content;
        }

        private static JObject Json(System.Threading.Tasks.Task<HttpResponseMessage> request) => JObject.Parse(Read(request));

        private static T Json<T>(System.Threading.Tasks.Task<HttpResponseMessage> request, Func<JArray, T> select) => select(JArray.Parse(Read(request)));

        public sealed class Fixture : IDisposable
        {
            public Fixture()
            {
                Site = new SiteFixture(typeof(CaseStartup), null);
                string folder = Directory.CreateDirectory(Path.Combine(Site.Folder, "data", "TemplateVersion")).FullName;
                File.WriteAllText(Path.Combine(folder, CaseDb.Version + ".json"), "{ 'id': 'soknad', 'name': 'soknad', 'pages': [ { 'name': 'p1', 'fields': [" +
                    "{ 'type': 'text', 'name': 'name', 'caption': 'Navn', 'layers': { 'mottak': { 'caption': 'Søkers navn' } } } ] } ] }");
            }

            public SiteFixture Site { get; }

            public HttpClient Client(Guid adminUserId)
            {
                var client = new HttpClient { BaseAddress = new Uri(Site.Url), Timeout = TimeSpan.FromMinutes(2) };
                string token = new ApiUser("user-" + adminUserId) { AdminUserId = adminUserId.ToString() }.ToToken(DateTime.Now.AddHours(1), SiteFixture.JwtKey);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                return client;
            }

            public void Dispose() => Site.Dispose();
        }
    }

    /// <summary>The mocking start on <see cref="CaseDb"/>; the instance operations the case routes take are not used here.</summary>
    public static class CaseStartup
    {
        public static void Configuration(IAppBuilder app)
        {
            MockingStartup.Configuration(app, CaseDb.Create(), apiState => apiState.Register(builder =>
                builder.RegisterInstance(new Mock<IInstanceApi>().Object).As<IInstanceApi>().IfNotRegistered(typeof(IInstanceApi))));
        }
    }

    /// <summary>
    /// Customer kunde1 with the workflow of form "soknad": Ny and Under behandling at endpoint "mottak" (Ann and Bob
    /// write), Avsluttet (locked, archived) at "arkiv" (Ann writes, Eve reads); a Vapour agent of the form's box with
    /// a pending process and an action through an XSL, whose instance is a case at "mottak", where the user named in
    /// field "name" takes part; instances submitted at several dates.
    /// </summary>
    public static class CaseDb
    {
        public static readonly Guid Ann = G(1), Bob = G(2), Eve = G(3), Open = G(4), Close = G(5), Version = G(6), PendingProcessId = G(7), XmlAction = G(8), VaultInstance = G(33), Agent = G(31);
        public static readonly Guid[] Submitted = { G(10), G(11), G(12), G(13) };
        public const string AgentToken = "agent-token";

        private static Guid G(int n) => new Guid($"00000000-0000-0000-0000-{n:D12}");

        public static TestDb Create()
        {
            var db = new TestDb();
            Guid customer = G(20), template = G(21), process = G(22), mottak = G(23), arkiv = G(24), ny = G(25), behandling = G(26), avsluttet = G(27);
            Guid other = G(28), otherVersion = G(29), box = G(30), agent = Agent, xsl = G(32), instance = VaultInstance;
            db.Table<Customer>().Add(new Customer { Id = customer, Username = "kunde1" });
            db.Table<AdminUser>().AddRange(new[] { new AdminUser { Id = Ann, DisplayName = "Ann" }, new AdminUser { Id = Bob, DisplayName = "Bob" }, new AdminUser { Id = Eve, DisplayName = "Eve" } });
            db.Table<AdminUserOnCustomer>().Add(new AdminUserOnCustomer { AdminUserId = Ann, CustomerId = customer, Roles = "" });
            db.Table<Template>().AddRange(new[]
            {
                new Template { Id = template, CustomerId = customer, FormId = "soknad", Name = "Søknad", CurrentVersionId = Version },
                new Template { Id = other, CustomerId = customer, FormId = "annet", Name = "Annet", CurrentVersionId = otherVersion }
            });
            db.Table<TemplateVersion>().AddRange(new[] { new TemplateVersion { Id = Version, TemplateId = template }, new TemplateVersion { Id = otherVersion, TemplateId = other } });
            db.Table<Subscription>().Add(new Subscription { Id = G(34), TemplateId = template, SubscribedByCustomerId = customer, FlowProcessId = process, FormBoxId = G(30) });
            db.Table<FlowProcess>().Add(new FlowProcess { Id = process, CustomerId = customer, StartFlowStatusId = ny });
            db.Table<FlowEndpoint>().AddRange(new[] { new FlowEndpoint { Id = mottak, FlowProcessId = process, Name = "mottak", RoleFieldId = "name" }, new FlowEndpoint { Id = arkiv, FlowProcessId = process, Name = "arkiv" } });
            db.Table<FlowStatus>().AddRange(new[]
            {
                new FlowStatus { Id = ny, ParentEndpointId = mottak, Name = "Ny" },
                new FlowStatus { Id = behandling, ParentEndpointId = mottak, Name = "Under behandling" },
                new FlowStatus { Id = avsluttet, ParentEndpointId = arkiv, Name = "Avsluttet", IsLocked = true, IsArchived = true }
            });
            db.Table<FlowRule>().AddRange(new[]
            {
                new FlowRule { Id = Open, FlowStatusId = ny, ToFlowStatusId = behandling, Name = "Åpne" },
                new FlowRule { Id = Close, FlowStatusId = behandling, ToFlowStatusId = avsluttet, Name = "Avslutt", RequiresMessage = true }
            });
            db.Table<AdminUserOnFlowEndpoint>().AddRange(new[]
            {
                new AdminUserOnFlowEndpoint { AdminUserId = Ann, FlowEndpointId = mottak, Permissions = CasePermissions.Read | CasePermissions.Write },
                new AdminUserOnFlowEndpoint { AdminUserId = Bob, FlowEndpointId = mottak, Permissions = CasePermissions.Read | CasePermissions.Write },
                new AdminUserOnFlowEndpoint { AdminUserId = Ann, FlowEndpointId = arkiv, Permissions = CasePermissions.Read | CasePermissions.Write },
                new AdminUserOnFlowEndpoint { AdminUserId = Eve, FlowEndpointId = arkiv, Permissions = CasePermissions.Read }
            });

            db.Table<Instance>().AddRange(new[]
            {
                new Instance { Id = instance, CustomerId = customer, RefId = "QWERTY", TemplateVersionId = Version, IsSubmitted = true },
                new Instance { Id = Submitted[0], CustomerId = customer, TemplateVersionId = Version, IsSubmitted = true, SubmittedOn = new DateTime(2024, 3, 10) },
                new Instance { Id = Submitted[1], CustomerId = customer, TemplateVersionId = Version, IsSubmitted = true, SubmittedOn = new DateTime(2024, 4, 2) },
                new Instance { Id = Submitted[2], CustomerId = customer, TemplateVersionId = otherVersion, IsSubmitted = true, SubmittedOn = new DateTime(2024, 3, 11) },
                new Instance { Id = Submitted[3], CustomerId = customer, TemplateVersionId = Version, CreatedOn = new DateTime(2024, 3, 12) }
            });
            db.Table<Case>().Add(new Case { Id = G(35), InstanceId = instance, FlowStatusId = ny });
            db.Table<VapourClient>().Add(new VapourClient { Id = agent, CustomerId = customer, Name = "agent", Token = AgentToken });
            db.Table<FormBox>().Add(new FormBox { Id = box, CustomerId = customer, VapourClientId = agent });
            db.Table<PendingProcess>().Add(new PendingProcess { Id = PendingProcessId, InstanceId = instance, FormBoxId = box, Status = PendingProcess.StatusPending });
            db.Table<VapourAction>().Add(new VapourAction { Id = XmlAction, FormBoxId = box, Name = "arkiv", Type = "xml", XslId = xsl });
            db.Table<XslFile>().Add(new XslFile
            {
                Id = xsl,
                CustomerId = customer,
                Content = "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><xsl:output method='xml' omit-xml-declaration='yes'/>" +
                          "<xsl:param name='refId'/><xsl:param name='formId'/><xsl:template match='/eDocument'>" +
                          "<soknad ref='{$refId}' form='{$formId}'><navn><xsl:value-of select=\"fields/field[@id='name']\"/></navn></soknad></xsl:template></xsl:stylesheet>"
            });
            return db;
        }
    }
}
