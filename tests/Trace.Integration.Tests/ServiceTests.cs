using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using LandaRen.Core.Audio;
using LandaRen.Core.Configuration.Settings;
using LandaRen.Core.Services;
using Microsoft.Extensions.Configuration;
using Trace.Integration.Audio;
using Trace.Integration.Audio.Interfaces.Engage;
using Trace.Integration.Lib.Api.CustomFields;
using Trace.Integration.Lib.Api.CustomFields.CustomFieldsData;
using Trace.Integration.Lib.Api.Models;
using Trace.Integration.Lib.Api.Physicians;
using Trace.Integration.Lib.Api.Physicians.Data;
using Xunit;

namespace Trace.Integration.Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// Select items and physicians kept in lists in place of their tables.
        /// </summary>
        private sealed class Tables : ICustomFieldsDataRepository, IPhysiciansDataRepository
        {
            public readonly List<CustomSelectItem> Items = new List<CustomSelectItem>();
            public readonly List<Physician> Physicians = new List<Physician>();
            public CustomRelationalSelect Relation;

            public Task<int> CreateCustomSelectItemAsync(CustomSelectItem item)
            {
                item.SelectValueItemId = Items.Count + 1;
                Items.Add(item);
                return Task.FromResult(item.SelectValueItemId);
            }

            public Task<CustomSelectItem> GetCustomSelectItemAsync(int id) => Task.FromResult(Items.FirstOrDefault(i => i.SelectValueItemId == id));

            public Task<CustomSelectItem> SearchCustomSelectItemByRelationIdAsync(int fieldId, int relationId) =>
                Task.FromResult(Items.FirstOrDefault(i => i.FieldID == fieldId && i.RelationId == relationId && !i.IsHidden));

            public Task<bool> HideCustomSelectItemAsync(int id)
            {
                Items.Single(i => i.SelectValueItemId == id).IsHidden = true;
                return Task.FromResult(true);
            }

            public Task<CustomRelationalSelect> GetCustomRelationalSelectAsync(int fieldId) => Task.FromResult(Relation);

            public Task<int> CreatePhysicianAsync(Physician physician)
            {
                physician.PhysicianId = Physicians.Count + 1;
                Physicians.Add(physician);
                return Task.FromResult(physician.PhysicianId);
            }

            public Task<int> UpdatePhysicianAsync(Physician physician)
            {
                Physicians[Physicians.FindIndex(p => p.PhysicianId == physician.PhysicianId)] = physician;
                return Task.FromResult(physician.PhysicianId);
            }

            public Task<bool> HidePhysicianAsync(int physicianId) => Task.FromResult(true);

            public Task<Physician> GetPhysicianAsync(int physicianId) => Task.FromResult(Physicians.FirstOrDefault(p => p.PhysicianId == physicianId));

            public Task<Physician> GetPhysicianByExternalIdAndFacilityIdAsync(Physician physician) =>
                Task.FromResult(Physicians.FirstOrDefault(p => p.ExternalId == physician.ExternalId && p.FacilityId == physician.FacilityId));
        }

        private sealed class GivenAudioImportConfiguration : AudioImportConfiguration
        {
            public GivenAudioImportConfiguration(Dictionary<string, string> settings)
            {
                Config = new ConfigurationBuilder().AddInMemoryCollection(settings).Build();
            }
        }

        private static Physician Smith(string city) => new Physician { ExternalId = "E1", FacilityId = 3, FirstName = "John", LastName = "Smith", City = city, State = "OH" };

        [Fact]
        public async Task Physician_is_added_once_and_then_updated_by_external_id_and_facility()
        {
            var tables = new Tables();
            var service = new PhysiciansService(tables);

            Assert.Equal(1, await service.AddUpdatePhysicianAsync(Smith("Akron")));
            Assert.Equal(1, await service.AddUpdatePhysicianAsync(Smith("Dayton")));
            Assert.Equal("Dayton", tables.Physicians.Single().City);
            Assert.Null(await service.AddUpdatePhysicianAsync(Smith("")));
            Assert.False(await service.DeletePhysicianAsync(0));
        }

        [Fact]
        public async Task Relational_select_item_is_kept_while_its_text_holds_and_replaced_when_it_changes()
        {
            var tables = new Tables { Relation = new CustomRelationalSelect { FieldId = 40, DisplayColumns = "[\"LastName\",\"FirstName\"]" } };
            await tables.CreatePhysicianAsync(Smith("Akron"));
            var service = new CustomFieldsService(tables, tables);

            var first = await service.UpsertCustomSelectRelationalItem(40, 1);
            Assert.Equal(first, await service.UpsertCustomSelectRelationalItem(40, 1));
            Assert.Equal("Smith, John", tables.Items.Single().SelectValue);

            tables.Physicians[0].FirstName = "Jon";
            var second = await service.UpsertCustomSelectRelationalItem(40, 1);

            Assert.NotEqual(first, second);
            Assert.True(tables.Items[0].IsHidden);
            Assert.Equal("Smith, Jon", tables.Items[1].SelectValue);
            Assert.Equal(0, await service.UpsertCustomSelectRelationalItem(0, 1));
        }

        [Fact]
        public async Task Relational_select_item_leaves_an_unset_name_part_empty()
        {
            var tables = new Tables { Relation = new CustomRelationalSelect { FieldId = 40, DisplayColumns = "[\"LastName\",\"MiddleName\"]" } };
            await tables.CreatePhysicianAsync(Smith("Akron"));

            Assert.Equal(1, await new CustomFieldsService(tables, tables).UpsertCustomSelectRelationalItem(40, 1));
            Assert.Equal("Smith, ", tables.Items.Single().SelectValue);
        }

        [Fact]
        public void Engage_manager_needs_the_connection_string_and_address_settings()
        {
            var monitor = new ServiceMonitor(1, TempFolder.Server.AldavoDb);
            var manager = AudioFactory.GetAudioInterfaceManager(AudioInterfaceTypes.Engage, monitor, TempFolder.Server, new AudioImportConfiguration());
            Assert.Null(AudioFactory.GetAudioInterfaceManager(AudioInterfaceTypes.None, monitor, TempFolder.Server, new AudioImportConfiguration()));

            manager.AudioInterfaceSettings = new List<AudioInterfaceSetting>
            {
                new AudioInterfaceSetting { SettingName = "ENGAGE_CONNECTION_STRING", SettingValue = "Server=127.0.0.1;Database=Engage" },
                new AudioInterfaceSetting { SettingName = "ENGAGE_URL", SettingValue = " " }
            };
            Assert.IsType<AudioInterfaceManager_Engage>(manager);
            Assert.False(manager.IsAudioInterfaceConfigured);

            manager.AudioInterfaceSettings[1].SettingValue = "http://127.0.0.1:9/DownloadService";
            Assert.True(manager.IsAudioInterfaceConfigured);
        }

        [Fact]
        public void Engage_download_asks_the_recorder_and_gives_no_file_when_it_fails()
        {
            using (var folder = new TempFolder())
            using (var recorder = new HttpListener())
            {
                var record = new EngageAudioRecord { uid = "R1", PORT = "12" };
                var port = FreePort();
                recorder.Prefixes.Add($"http://127.0.0.1:{port}/");
                recorder.Start();
                // The recorder answers every request with a server error.
                var request = recorder.GetContextAsync().ContinueWith(t => { t.Result.Response.StatusCode = 500; t.Result.Response.Close(); return t.Result.Request.HttpMethod; });

                var config = new GivenAudioImportConfiguration(new Dictionary<string, string> { ["TEMP_DOWNLOAD_DIRECTORY"] = folder.Path });

                Assert.Equal(string.Empty, new EngageApi().DownloadRecordingFile(record, $"http://127.0.0.1:{port}/DownloadService", config));
                Assert.True(request.Wait(5000));
                Assert.Equal("POST", request.Result);
                Assert.Empty(Directory.GetFiles(folder.Path));
            }
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
