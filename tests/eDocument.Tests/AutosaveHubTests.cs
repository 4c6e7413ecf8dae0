using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using eDocument.Api;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers.Instance;
using eDocument.Api.Core.Handlers.Resources;
using eDocument.Api.Core.Handlers.Template;
using eDocument.Api.Hubs;
using eDocument.Core.Template;
using eDocument.Core.Types;
using eDocument.Core.Web;
using eDocument.Model;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using Moq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace eDocument.Tests
{
    public class AutosaveHubTests : IDisposable
    {
        private const string Key = "key-of-the-hub-test-of-32-characters";
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "edoc-hub-" + Guid.NewGuid().ToString("N"));

        public AutosaveHubTests() => Directory.CreateDirectory(_folder);

        public void Dispose() => Directory.Delete(_folder, true);

        private sealed class Request : IRequest
        {
            public IDictionary<string, Cookie> Cookies { get; } = new Dictionary<string, Cookie>();
            public NameValueCollection QueryString { get; } = new NameValueCollection();
        }

        private ModelHub Hub(string connectionId, string userId, TestDb db = null)
        {
            var settings = new Mock<IConfigurationSettings>();
            settings.Setup(s => s.JwtCookieName).Returns("edoc-auth");
            settings.Setup(s => s.JwtTokenKey).Returns(Key);
            settings.Setup(s => s.CoreModelKeyPath).Returns(Path.Combine(_folder, "CoreModel.key"));
            settings.Setup(s => s.TemplateVersionFolder).Returns(_folder);
            var fileSystem = new System.IO.Abstractions.FileSystem();
            db = db ?? new TestDb();
            var request = new Request();
            if (userId != null)
                request.Cookies["edoc-auth"] = new Cookie("edoc-auth", new ApiUser(userId).ToToken(DateTime.Now.AddHours(1), Key));
            return new ModelHub(new GetTemplateHandler(db, new TemplateRepository(settings.Object, fileSystem), new GetResourcesHandler(settings.Object, fileSystem)),
                new CoreModelKeyStore(settings.Object, fileSystem), new AutosaveStorage(), settings.Object, db, fileSystem)
            {
                Context = new HubCallerContext(request, connectionId),
                Clients = new HubConnectionContext()
            };
        }

        private static string[] Calls(ModelHub hub) => ((ClientProxy)hub.Clients.Caller).Invocations.Select(i => i.Item1 + " " + string.Join(",", i.Item2)).ToArray();

        [Fact]
        public void SetValue_UpdatesTheUsersAutosavedModel()
        {
            string autosaveId = Guid.NewGuid().ToString();
            ModelHub hub = Hub("connection-1", "12345678901");
            hub.InitModel("kunde21", autosaveId, "{'meta':{'templateVersionId':{'v':'" + Guid.NewGuid() + "'}},'fields':{'name':{'value':{'v':''}}}}");

            hub.SetValue(autosaveId, "name", "Kari", "field");
            hub.SetValue(autosaveId, "culture", "nb-NO", "meta");

            AutosaveInfo saved = AutosaveStorage.Get(new ApiUser("12345678901").IdHashed, new Guid(autosaveId));
            Assert.Equal("Kari", (string)saved.Model["fields"]["name"]["value"]["v"]);
            Assert.Equal("nb-NO", (string)saved.Model["meta"]["culture"]["v"]);
            Assert.True(saved.IsDirty);
            Assert.Same(saved, AutosaveStorage.GetByConnectionId("connection-1"));
            Assert.Equal(new[] { "serverConnected ", "broadcastMessage saved name = Kari", "broadcastMessage saved culture = nb-NO" }, Calls(hub));

            // Another user's connection does not reach the model.
            ModelHub other = Hub("connection-2", "10987654321");
            other.SetValue(autosaveId, "name", "Ola", "field");
            Assert.Equal(new[] { "needModel " }, Calls(other));
            Assert.Equal("Kari", (string)saved.Model["fields"]["name"]["value"]["v"]);
        }

        [Fact]
        public void InitModel_LeavesTheAutosavedInstanceOfAnotherUser()
        {
            var db = new TestDb();
            Guid autosaveId = Guid.NewGuid();
            db.Table<Instance>().Add(new Instance { Id = Guid.NewGuid(), AutosaveId = autosaveId, IsCreatedByAutosave = true, SubmituserUsername = new ApiUser("10987654321").IdHashed });

            Hub("connection-3", "12345678901", db).InitModel("kunde21", autosaveId.ToString(), "{'meta':{}}");

            Assert.Single(db.Table<Instance>());
            Assert.True(AutosaveStorage.Get(new ApiUser("12345678901").IdHashed, autosaveId).IsNew);
        }

        [Fact]
        public void KeyStore_WhoseKeyWasNotSaved_SavesItOnTheNextStart()
        {
            // In a domain of its own, as the key is held in a static field.
            AppDomain domain = AppDomain.CreateDomain("keystore", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.SetData("folder", _folder);
                domain.DoCallBack(StartKeyStoreTwice);
            }
            finally
            {
                AppDomain.Unload(domain);
            }

            Assert.True(File.Exists(Path.Combine(_folder, "Keys", "CoreModel.key")));
        }

        private static void StartKeyStoreTwice()
        {
            string folder = (string)AppDomain.CurrentDomain.GetData("folder");
            var settings = new Mock<IConfigurationSettings>();
            settings.Setup(s => s.CoreModelKeyPath).Returns(Path.Combine(folder, "Keys", "CoreModel.key"));
            // A file where the key's folder goes: the key cannot be saved.
            File.WriteAllText(Path.Combine(folder, "Keys"), "");
            Assert.ThrowsAny<IOException>(() => new CoreModelKeyStore(settings.Object, new System.IO.Abstractions.FileSystem()));
            File.Delete(Path.Combine(folder, "Keys"));
            new CoreModelKeyStore(settings.Object, new System.IO.Abstractions.FileSystem());
        }
    }
}
