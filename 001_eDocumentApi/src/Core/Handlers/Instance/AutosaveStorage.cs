using System;
using System.Collections.Concurrent;
using eDocument.Api.Common;
using eDocument.Core.Types;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Instance
{
    /// <summary>
    /// The models being autosaved, in memory for the life of the process, by user and autosave id, and the hub
    /// connection each is autosaved over. Readers lock on the key (<see cref="GetAutosaveKey"/>) where they must see
    /// a model and its connection together.
    /// </summary>
    public class AutosaveStorage : IApiService
    {
        private static readonly ConcurrentDictionary<string, AutosaveInfo> Models = new ConcurrentDictionary<string, AutosaveInfo>();
        private static readonly ConcurrentDictionary<string, string> KeysByConnectionId = new ConcurrentDictionary<string, string>();

        public static string GetAutosaveKey(string userId, Guid autosaveId)
        {
            return "autosave:" + userId + ":" + autosaveId;
        }

        /// <summary>The autosaved model of the user, or null.</summary>
        public static AutosaveInfo Get(string userId, Guid autosaveId)
        {
            return Models.TryGetValue(GetAutosaveKey(userId, autosaveId), out AutosaveInfo info) ? info : null;
        }

        public static string GetAutosaveKeyByConnectionId(string connectionId)
        {
            return connectionId != null && KeysByConnectionId.TryGetValue(connectionId, out string key) ? key : null;
        }

        /// <summary>The model autosaved over the connection, or null.</summary>
        public static AutosaveInfo GetByConnectionId(string connectionId)
        {
            string key = GetAutosaveKeyByConnectionId(connectionId);
            return key != null && Models.TryGetValue(key, out AutosaveInfo info) ? info : null;
        }

        /// <summary>Starts autosaving the model of the user: it is not dirty until it changes.</summary>
        public void Initialize(string customerUsername, string userId, Guid autosaveId, JObject model, bool isNew)
        {
            Models[GetAutosaveKey(userId, autosaveId)] = new AutosaveInfo
            {
                CustomerUsername = customerUsername,
                Username = userId,
                AutosaveId = autosaveId,
                Model = model,
                IsNew = isNew
            };
        }

        /// <summary>Autosaves the model over the connection from now on.</summary>
        public void AssociateWithConnectionId(string userId, Guid autosaveId, string connectionId)
        {
            string key = GetAutosaveKey(userId, autosaveId);
            if (!Models.TryGetValue(key, out AutosaveInfo info)) return;
            if (info.ConnectionId != null) KeysByConnectionId.TryRemove(info.ConnectionId, out _);
            info.ConnectionId = connectionId;
            KeysByConnectionId[connectionId] = key;
        }

        public void Update(string userId, Guid autosaveId, JObject model)
        {
            if (Models.TryGetValue(GetAutosaveKey(userId, autosaveId), out AutosaveInfo info)) info.Model = model;
        }

        /// <summary>Forgets the model autosaved over the connection.</summary>
        public void RemoveByConnectionId(string connectionId)
        {
            if (connectionId != null && KeysByConnectionId.TryRemove(connectionId, out string key)) Models.TryRemove(key, out _);
        }
    }
}
