/*
 * A SignalR hub that holds an in-progress form model as JSON in AutosaveStorage while a user edits
 * it, and writes it to the database or file store when the client times out or disconnects. A
 * client connects with an autosaveId query value: OnConnected either links the connection to a
 * stored model or calls needModel, after which the client sends the model through InitModel.
 * SetValue then patches single field or meta values in the stored JSON. PersistAutosavedModel
 * followed by Discard runs on timeout and on disconnect. Stored entries are found by user id plus
 * autosave id, or by connection id.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Web;

using Autofac;

using eDocument.Api.Common;
using eDocument.Api.Core.Handlers;
using eDocument.Api.Core.Handlers.Instance;
using eDocument.Api.Core.Handlers.Template;
using eDocument.Core.Model;
using eDocument.Core.Security;
using eDocument.Core.Template;
using eDocument.Core.Types;
using eDocument.Core.Web;
using eDocument.Model;
using eDocument.Server;
using eDocument.Server.BLL.AbstractionLayer;
using eDocument.Server.Model.Requests;

using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Field = eDocument.Controls.Field;
using Task = System.Threading.Tasks.Task;
using System.IO.Abstractions;

namespace eDocument.Api.Hubs
{
	public class ModelHub : Hub
	{
		/// <summary>
		/// Loaded once from the key store and handed to CoreModel.JsonDeserialize when a stored
		/// model is persisted.
		/// </summary>
		private readonly RSACryptoServiceProvider _privateKey;
		private readonly GetTemplateHandler _getTemplateHandler;
		private readonly AutosaveStorage _autosaveStorage;
		private readonly IConfigurationSettings _configurationSettings;
		private readonly IDbFactory _dbFactory;
		private readonly IFileSystem _fileSystem;

		public ModelHub(GetTemplateHandler getTemplateHandler, ICoreModelKeyStore coreModelKeyStore, AutosaveStorage autosaveStorage, IConfigurationSettings configurationSettings, IDbFactory dbFactory, IFileSystem fileSystem)
		{
			_getTemplateHandler = getTemplateHandler;
			_autosaveStorage = autosaveStorage;
			_configurationSettings = configurationSettings;
			_dbFactory = dbFactory;
			_fileSystem = fileSystem;

			_privateKey = coreModelKeyStore.GetKey();
		}

		/// <summary>
		/// Without an autosaveId or a resolvable user, the connection is accepted and the client
		/// gets no message; a malformed autosaveId makes new Guid throw.
		/// </summary>
		public override Task OnConnected()
		{
			var autosaveIdString = Context.QueryString["autosaveId"];
			if (string.IsNullOrWhiteSpace(autosaveIdString))
				return base.OnConnected();
			var autosaveId = new Guid(autosaveIdString);

			var userId = GetUserId();
			if (string.IsNullOrWhiteSpace(userId))
				return base.OnConnected();

			var key = AutosaveStorage.GetAutosaveKey(userId, autosaveId);
			// Interning makes equal key strings share one object, so every caller with the same
			// user and autosave key locks the same monitor.
			lock (string.Intern(key))
			{
				var autosaveInfo = AutosaveStorage.Get(userId, autosaveId);
				if (autosaveInfo == null || autosaveInfo.Model == null)
				{
					Clients.Caller.needModel();
				}
				else
				{
					_autosaveStorage.AssociateWithConnectionId(userId, autosaveId, Context.ConnectionId);
					Clients.Caller.serverConnected();
				}

				return base.OnConnected();
			}
		}

		/// <summary>
		/// Before storing the model, this removes any instance an earlier autosave wrote for the
		/// same user and autosave id, so that only the model the client sends now remains.
		/// </summary>
		public void InitModel(string customerUsername, string autosaveId, string jsonString)
		{
			var userId = GetUserId();
			if (string.IsNullOrWhiteSpace(userId))
				return;

			// DateParseHandling.None keeps date text as plain strings instead of converting it to
			// DateTime; the cast throws if the JSON root is not an object.
			var json = (JObject)JsonConvert.DeserializeObject(jsonString, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
			bool isNew = true;

			// See if an instance of the user with the autosaveId already exist (was partially persisted when timeout happened).
			var autosaveGuid = new Guid(autosaveId);
			using (var context = _dbFactory.CreateDbContext()) {
				var existingInstance = context.Instances.FirstOrDefault(i => i.AutosaveId == autosaveGuid && i.SubmituserUsername == userId);

				// isNew becomes false whenever an instance exists, even when that instance is kept
				// because it was not created by autosave.
				if (existingInstance != null)
				{
					isNew = false;
					if (existingInstance.IsCreatedByAutosave)
					{
						// Clean up by deleting the persisted instance.
						var eDocService = new CoreService();
						// The request is built for the customer user, while the lookup above
						// matches the submitting user id.
						var request = eDocService.CreateRequest<DeleteInstanceRequest>(customerUsername);
						request.eDocumentInstanceID = existingInstance.Id;
						request.DeleteCoreModel = true;
						request.SkipAuthorization = true;
						eDocService.DeleteInstance(request);
					}
				}

			}

			_autosaveStorage.Initialize(customerUsername, userId, new Guid(autosaveId), json, isNew);
			_autosaveStorage.AssociateWithConnectionId(userId, new Guid(autosaveId), Context.ConnectionId);
			Clients.Caller.serverConnected();
		}

		public void ClientSessionTimeout()
		{
			PersistAutosavedModel();
			Discard(Context.ConnectionId);
		}

		public void Abort()
		{
			Discard(Context.ConnectionId);
		}

		/// <summary>
		/// Returns null when no identity is found. In AD mode this is the authenticated identity
		/// name; otherwise it is the hashed id read from the JWT cookie.
		/// </summary>
		public string GetUserId()
		{
			string userId = null;

			if (_configurationSettings.IsAd)
			{
				if (HttpContext.Current.User.Identity.IsAuthenticated)
					userId = HttpContext.Current.User.Identity.Name;
			}
			else
			{
				Microsoft.AspNet.SignalR.Cookie cookie;
				// A missing cookie, a null cookie or an empty value all give a null token, and
				// userId stays null.
				var token = Context.Request.Cookies.TryGetValue(_configurationSettings.JwtCookieName, out cookie) && cookie != null ? cookie.Value : null;
				if (!string.IsNullOrEmpty(token))
				{
					var apiUser = ApiUser.FromToken(token, _configurationSettings.JwtTokenKey);
					if (apiUser != null)
						userId = apiUser.IdHashed;
				}
			}
			return userId;
		}

		/// <summary>
		/// userId is not checked here, so an unresolved user only finds no stored model and is sent
		/// needModel.
		/// </summary>
		public void SetValue(string autosaveId, string id, string value, string type)
		{
			string userId = GetUserId();
			var autosaveInfo = AutosaveStorage.Get(userId, new Guid(autosaveId));

			if (autosaveInfo == null || autosaveInfo.Model == null)
			{
				Clients.Caller.needModel();
			}
			else
			{
				if (type == "field")
				{
					// Only field edits set IsDirty; meta edits and unknown types still call Update
					// and broadcast the message, but leave the model marked clean.
					autosaveInfo.IsDirty = true;
					SetFieldValue(id, value, autosaveInfo.Model);
				}
				else if (type == "meta")
				{
					SetMetaValue(id, value, autosaveInfo.Model);
				}

				_autosaveStorage.Update(userId, new Guid(autosaveId), autosaveInfo.Model);

				Clients.Caller.broadcastMessage("saved " + id + " = " + value);
			}
		}

		/// <summary>
		/// Creates any missing levels of meta.name.v and then writes the value as a string. The
		/// placeholder JObject for "v" is overwritten straight away.
		/// </summary>
		private static void SetMetaValue(string name, string value, JObject model)
		{
			if (model["meta"] == null)
				model["meta"] = new JObject();

			if (model["meta"][name] == null)
				model["meta"][name] = new JObject();

			if (model["meta"][name]["v"] == null)
				model["meta"][name]["v"] = new JObject();

			model["meta"][name]["v"] = value;
		}

		/// <summary>
		/// Example: on an empty model, fieldId "f1" with value "abc" gives
		/// {"fields":{"f1":{"value":{"v":"abc"}}}}. An existing level that is a plain value and not
		/// an object makes the indexer throw.
		/// </summary>
		private static void SetFieldValue(string fieldId, string value, JObject model)
		{
			if (model["fields"] == null)
				model["fields"] = new JObject();

			if (model["fields"][fieldId] == null)
				model["fields"][fieldId] = new JObject();

			if (model["fields"][fieldId]["value"] == null)
				model["fields"][fieldId]["value"] = new JObject();

			if (model["fields"][fieldId]["value"]["v"] == null)
				model["fields"][fieldId]["value"]["v"] = new JObject();

			model["fields"][fieldId]["value"]["v"] = value;
		}
		/// <summary>
		/// Finds the stored model by connection id rather than by query string, since the existing
		/// connection was linked in OnConnected or InitModel.
		/// </summary>
		public override Task OnReconnected()
		{
			string userId = GetUserId();
			if (string.IsNullOrWhiteSpace(userId))
				return base.OnReconnected();

			AutosaveInfo autosaveInfo = AutosaveStorage.GetByConnectionId(Context.ConnectionId);
			if (autosaveInfo == null || autosaveInfo.Model == null)
			{
				Clients.Caller.needModel();
			}
			else
			{
				Clients.Caller.serverConnected();
			}

			return base.OnReconnected();
		}

		public override Task OnDisconnected(bool stopCalled)
		{
			// An empty key means this connection was never linked to a model, so there is nothing
			// to persist.
			string autosaveKey = AutosaveStorage.GetAutosaveKeyByConnectionId(Context.ConnectionId);
			if (string.IsNullOrWhiteSpace(autosaveKey))
				return base.OnDisconnected(stopCalled);

			lock (string.Intern(autosaveKey))
			{
				PersistAutosavedModel();
				Discard(Context.ConnectionId);
				return base.OnDisconnected(stopCalled);
			}
		}

		private void PersistAutosavedModel()
		{
			// Looks up the entry by connection id, so this must run before Discard removes that
			// link.
			var autosaveInfo = AutosaveStorage.GetByConnectionId(Context.ConnectionId);
			if (autosaveInfo == null)
			{
				return;
			}
			// A new model the user never edited is not written anywhere.
			if (autosaveInfo.IsNew && !autosaveInfo.IsDirty)
			{
				return;
			}

			var eDocService = new CoreService();

			var json = autosaveInfo.Model;
			var refId = CoreModel.GetRefIdFromJsonModel(json);
			string templateVersionId = CoreModel.GetTemplateVersionIdFromJsonModel(json);

			var templateResponse = _getTemplateHandler.GetTemplate(templateVersionId, autosaveInfo.CustomerUsername, refId, jsonTemplate: false);
			if (!templateResponse.IsSuccess)
				throw new Exception(templateResponse.Message);

			// Server property lookups inside this block use the template's current endpoint.
			using (ServerPropertyLayerManager.CreateScope(templateResponse.CurrentEndpointName))
			{
				var model = CoreModel.JsonDeserialize(json, templateResponse.Form, _privateKey);
				model.SubmituserUsername = autosaveInfo.Username;

				// A model without a task is saved as an instance through SaveInstance. A model
				// with a task gets its changes written as XML to the file store, and the task
				// timestamp is updated.
				if (model.TaskId == null || model.TaskId == Guid.Empty)
				{
					var saveRequest = SaveInstanceHandler.CreatePersistRequest<SaveEDocumentInstanceRequest>(templateResponse.Form, model, autosaveInfo.CustomerUsername, _dbFactory);
					var saveInstanceResponse = eDocService.SaveInstance(saveRequest);

					// Marking the new instance with IsCreatedByAutosave and its AutosaveId is what
					// allows a later InitModel to find it and delete it.
					if (saveInstanceResponse.IsSuccess && saveInstanceResponse.CreatedNewInstance)
					{
						using (var context = _dbFactory.CreateDbContext())
						{
							var instance = context.Instances.Single(i => i.Id == model.eDocumentInstanceID);
							instance.IsCreatedByAutosave = true;
							instance.AutosaveId = model.AutosaveId;
							context.SaveChanges();
						}
					}
					if (!saveInstanceResponse.IsSuccess)
						throw new Exception(saveInstanceResponse.Message);
				}
				else
				{
					// Step 2 - Save model
					using (var context = _dbFactory.CreateDbContext())
					{
						// Single throws if the model's task id has no matching row.
						var instanceTask = context.InstanceTasks.Single(t => t.Id == model.TaskId);
						var newModel = model.ExtractChanges(null);
						SaveModel(instanceTask.Id, newModel);

						// The first save (step 1) will set instance.IsCreatedByAutosave to true, but the SetValue method does not change UpdatedOn
						// So for autsaved instances, set it here
						instanceTask.UpdatedOn = DateTime.Now;
						context.SaveChanges();
					}
				}
			}
		}

		private void SaveModel(Guid id, ICoreModel model)
		{
			// Example: BaseFolder "D:/store" and a task id give "D:/store/CoreModel/<task id>";
			// each save replaces the whole file.
			var path = _configurationSettings.BaseFolder + "/CoreModel/" + id;
			var document = model.ExtractXml();
			_fileSystem.File.WriteAllText(path, document.OuterXml);
		}

		/// <summary>
		/// Removes the storage entry linked to the connection, which ends autosaving for it.
		/// </summary>
		private void Discard(string connectionId)
		{
			// Remove stored data
			_autosaveStorage.RemoveByConnectionId(connectionId);
		}

		/// <summary>
		/// Static, so it reaches clients through GlobalHost's hub context instead of a hub
		/// instance; every connected client receives notifyDisconnected.
		/// </summary>
		internal static void DisconnectAll()
		{
			var hubContext = GlobalHost.ConnectionManager.GetHubContext<ModelHub>();
			hubContext.Clients.All.notifyDisconnected();
		}
	}
}
