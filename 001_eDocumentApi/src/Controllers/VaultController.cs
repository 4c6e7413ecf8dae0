/*
 * Serves vault requests for stored form models over Web API. It loads a saved core model by
 * instance id, lays the posted field XML and any per-task models on top of it, checks that the
 * caller may open it, and returns either the serialized model, its map images or a rendered PDF.
 * GetModelHelper is the shared load-and-authorize path for GetJsonModel, GetMapFields and
 * DownloadPdf, while admin users go through GetJsonModelForAdmin with its own membership checks.
 * The RSA key and the debug flag are read once in the constructor and reused by each JsonSerialize
 * call.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Web.Http;
using Common.Logging;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers;
using eDocument.Api.Core.Handlers.Processing;
using eDocument.Api.Core.Handlers.Template;
using eDocument.Api.Core.Handlers.Vault;
using eDocument.Api.Core.Handlers.Vault.WorkflowHandling;
using eDocument.Api.Core.Handlers.VaultVapour;
using eDocument.Api.Filters;
using eDocument.Controls;
using eDocument.Core.Model;
using eDocument.Core.Web;
using eDocument.Core.Web.Filters;
using eDocument.DOM;
using eDocument.Model;
using eDocument.Server.BLL.AbstractionLayer;
using eDocument.Server.Model.Responses;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Controllers
{
    [CacheControl(false)]
    public class VaultController : ApiController
    {
        /// <summary>
        /// Logger named after the controller's full type name, shared by all instances.
        /// </summary>
        static readonly ILog Log = LogManager.GetLogger(typeof(VaultController).FullName);

        /// <summary>
        /// Taken from the key store once per controller and passed to all three JsonSerialize calls
        /// below.
        /// </summary>
        private readonly RSACryptoServiceProvider _privateKey;
        /// <summary>
        /// Configuration debug flag, passed through to JsonSerialize alongside the key.
        /// </summary>
        private readonly bool _debug;

        private readonly GetTemplateHandler _getTemplateHandler;
        private readonly ExecuteHandler _executeHandler;
        private readonly VaultVapourDownloadHandler _vaultVapourDownloadHandler;
        private readonly IAttachmentRepository _attachmentRepository;
        
        private readonly ICoreModelRepository _coreModelRepository;
        private readonly ICaseHandler _caseHandler;
        private readonly GetModelHandler _getModelHandler;
        private readonly IDbFactory _dbFactory;
        private readonly DownloadAttachmentHandler _downloadAttachmentHandler;

        /// <summary>
        /// Only stores dependencies, plus the key and debug flag resolved up front, so requests
        /// never go back to the key store or configuration.
        /// </summary>
        public VaultController(GetTemplateHandler getTemplateHandler, ICoreModelKeyStore coreModelKeyStore, IConfigurationSettings configurationSettings,
            ExecuteHandler executeHandler, VaultVapourDownloadHandler vaultVapourDownloadHandler, IAttachmentRepository attachmentRepository, ICoreModelRepository coreModelRepository, 
            ICaseHandler caseHandler, GetModelHandler getModelHandler, IDbFactory dbFactory, DownloadAttachmentHandler downloadAttachmentHandler)
        {
            _getTemplateHandler = getTemplateHandler;
            _executeHandler = executeHandler;
            _vaultVapourDownloadHandler = vaultVapourDownloadHandler;
            _attachmentRepository = attachmentRepository;

            _coreModelRepository = coreModelRepository;
            _caseHandler = caseHandler;
            _getModelHandler = getModelHandler;
            _dbFactory = dbFactory;
            _downloadAttachmentHandler = downloadAttachmentHandler;
            _privateKey = coreModelKeyStore.GetKey();
            _debug = configurationSettings.IsDebug;
        }

        [AcceptVerbs("POST")]
        [Route("{customerUsername}/vault/model")]
        public async Task<HttpResponseMessage> GetJsonModel(string customerUsername)
        {
            // The body is parsed before the try block, so malformed JSON, or a body that isn't an
            // object (the cast throws), never reaches the catch below.
            string jsonString = await Request.Content.ReadAsStringAsync().ConfigureAwait(false);
            // DateParseHandling.None keeps date-like strings as plain strings, so ids and field
            // XML in the body are not turned into DateTime values.
            JObject json = (JObject)JsonConvert.DeserializeObject(jsonString, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });

            try
            {
                // Throws when the template can't be loaded or the user isn't authorized; the catch
                // turns either into a 500 that carries the message.
                var getModelHelperResponse = GetModelHelper(customerUsername, json);
                var containerForm = getModelHelperResponse.Form;
                var model = getModelHelperResponse.Model;
                var apiUser = getModelHelperResponse.ApiUser;
                var endpoint = getModelHelperResponse.Endpoint;
                
                Log.Debug("GetJsonModel(model.ReferenceNumber=" + model.ReferenceNumber + ",apiUser.Id=" + apiUser.Id + "): start");

                // Workflow forms run prefills and serialization inside a
                // ServerPropertyLayerManager scope named after the resolved endpoint. A null
                // endpoint becomes an empty scope name.
                if (getModelHelperResponse.IsWorkflow)
                {
                    var endpointName = endpoint ?? string.Empty;
                    Log.Debug("GetJsonModel(model.ReferenceNumber=" + model.ReferenceNumber + ",apiUser.Id=" + apiUser.Id + "): using endpoint " + (endpointName));

                    // The scope is disposed after the response is built, so prefills and
                    // serialization both see the endpoint's properties.
                    using (ServerPropertyLayerManager.CreateScope(endpointName))
                    {
                        await _executeHandler.ExecutePrefills(containerForm, model, customerUsername, apiUser, null).ConfigureAwait(false);
                        JObject o = model.JsonSerialize(containerForm, _privateKey, _debug, true, null, true);
                        Log.Debug("vault/GetJsonModel() json-serialized model '" + model.ReferenceNumber + "' using endpoint: '" + endpointName + "'");

                        return Request.CreateResponse(HttpStatusCode.OK, o);
                    }
                }

                // Non-workflow forms repeat the same prefill-then-serialize steps without opening
                // any endpoint scope.
                Log.Debug("GetJsonModel(model.ReferenceNumber=" + model.ReferenceNumber + ",apiUser.Id=" + apiUser.Id + "): NOT using endpoint (not workflow).");
                await _executeHandler.ExecutePrefills(containerForm, model, customerUsername, apiUser, null).ConfigureAwait(false);
                JObject result = model.JsonSerialize(containerForm, _privateKey, _debug, true, null, true);
                Log.Debug("vault/GetJsonModel() json-serialized model '" + model.ReferenceNumber + "' using NO endpoint (not part of workflow).");
                
                return Request.CreateResponse(HttpStatusCode.OK, result);
            }
            catch (Exception exception)
            {
                // Logs the full exception but returns only its message as the error body.
                Log.Error(exception.Message, exception);
                return Request.CreateErrorResponse(HttpStatusCode.InternalServerError, exception.Message);
            }
        }

        /// <summary>
        /// Expects the body to hold "instanceId" (a GUID string), a "user" object, "model" (field
        /// XML) and, optionally, "taskModels". It fills the response with the template form, the
        /// merged model, the user, the endpoint name and the workflow flag, and throws instead of
        /// returning when the caller isn't allowed.
        /// </summary>
        private GetModelHelperResponse GetModelHelper(string customerUsername, JObject json)
        {
            var result = new GetModelHelperResponse();

            // A missing key gives a null reference, and a non-GUID string makes the Guid
            // constructor throw a FormatException.
            Guid instanceId = new Guid(json["instanceId"].Value<string>());
            JObject userObj = json["user"] as JObject;
            var modelString = json["model"].Value<string>();

            var apiUser = ApiUser.FromJson(userObj);
            result.ApiUser = apiUser;

            Log.Debug($"instanceId: '{instanceId}' + user: '{apiUser.IdHashed}'");

            // The stored model, with its tasks applied, is loaded first, and the posted field XML
            // is loaded on top of it, so the posted values win.
            CoreModel model = _coreModelRepository.GetCoreModelAsObject(instanceId, ApplyTasks.True);
            model.LoadFieldsXml(modelString);
            result.Model = model;

            bool isTryingToResume;

            // One context covers the template lookup, the subscription query, the case lookup and
            // endpoint resolution.
            using (var context = _dbFactory.CreateDbContext())
            {
                // The template is looked up by the model's template version id, not by anything in
                // the request.
                var templateResponse = _getTemplateHandler.GetTemplate(model.eDocumentTemplateVersionID.ToString(), customerUsername, model.ReferenceNumber, true, false, null);
                if (!templateResponse.IsSuccess)
                {
                    Log.Debug($"Failed to get template: {templateResponse.Message}");
                    throw new Exception(templateResponse.Message);
                }
                result.Form = templateResponse.Form;

                // is it a workflow?
                var isWorkflowForm = (from sub in context.Subscriptions
                                      join customer in context.Customers on sub.SubscribedByCustomerId equals customer.Id
                                      where customer.Username == customerUsername && sub.TemplateId == templateResponse.eDocumentTemplate.eDocumentTemplateID
                                      select sub).SingleOrDefault();
                // Workflow only when a subscription exists and it has a flow process. A
                // subscription without a FlowProcessId counts as non-workflow.
                result.IsWorkflow = isWorkflowForm != null && isWorkflowForm.FlowProcessId != null;

                // only submission-user can resume.
                isTryingToResume = model.SubmituserUsername == apiUser.IdHashed;
                Log.DebugFormat($"submitUserIsTryingToResume: {isTryingToResume}");

                // apply taskModels
                ApplyTaskModels(model, json);

                // The case may be null, for example on non-workflow forms; it is only used in the
                // workflow branch.
                var @case = context.Cases.SingleOrDefault(c => c.InstanceId == model.eDocumentInstanceID);
                if (result.IsWorkflow)
                {
                    Log.DebugFormat($"IsWorkflow: {result.IsWorkflow}");

                    // could be an admin-user.
                    if (apiUser.AdminUserId != null)
                    {
                        // admin users hit this endpoint to unlock a model
                        throw new Exception("Admin-user should hit vault:edoc-case/unlock -> api:GetJsonModelForAdmin()");
                    }
                    else
                    {
                        // When no endpoint is found for the user, the template's current endpoint
                        // name is used as the scope name instead.
                        var endpoint = GetModelHandler.GetEndpointForUser(apiUser.IdHashed, @case, model, isWorkflowForm, _dbFactory);
                        result.Endpoint = endpoint?.Name ?? templateResponse.CurrentEndpointName;
                        // The submitter skips the role, type and task check. Any other user in a
                        // workflow can still be allowed by it.
                        if (!isTryingToResume)
                        {
                            isTryingToResume =
                                _getModelHandler.AuthorizeUsingRoleFieldOrTypeOrTask(@case, endpoint, apiUser, templateResponse.Form, model);
                        }
                    }
                }


                // On non-workflow forms only the submitter reaches this point with true, so
                // everyone else is refused.
                if (!isTryingToResume)
                {
                    throw new Exception("User not authorized to get model for refnr " + model?.ReferenceNumber);
                }
            }

            return result;
        }

        /// <summary>
        /// Merges per-task field XML into the model. The "taskModels" object maps each task's Id
        /// string to that task's field XML. Tasks of this root instance are applied oldest first
        /// (by CreatedOn), so a later task's changes go on top of an earlier one's. Example: with
        /// tasks A then B and only B present in the JSON, A is skipped and B is applied. JSON keys
        /// that match no task are ignored.
        /// </summary>
        private void ApplyTaskModels(ICoreModel model, JObject json)
        {
            if (model == null) throw new ArgumentNullException(nameof(model));

            var taskModels = json["taskModels"] as JObject;

            // A missing or empty "taskModels" returns before any database access.
            var hasValues = taskModels != null && taskModels.Children().Any();
            if (!hasValues)
            {
                return;
            }


            using (var context = _dbFactory.CreateDbContext())
            {
                var tasks = context.InstanceTasks.Where(task => task.RootInstanceId == model.eDocumentInstanceID).OrderBy(task => task.CreatedOn);
                if (tasks.Any())
                {
                    // apply all tasks in creation order
                    foreach (var task in tasks)
                    {
                        // Keys must match the string form of the task Id exactly, or that task's
                        // data is treated as absent.
                        var taskModelJson = taskModels[task.Id.ToString()];
                        if (taskModelJson == null) // no data for the given task
                        {
                            continue;
                        }

                        // Each task's changes come from a fresh model filled only from that task's
                        // XML, so ApplyChanges sees just that task's fields.
                        var taskModel = new CoreModel();
                        var taskModelString = taskModelJson.Value<string>();
                        taskModel.LoadFieldsXml(taskModelString);

                        model.ApplyChanges(taskModel);
                    }

                }
            }
        }

        /// <summary>
        /// Admin access: checks the chain admin user, then instance, then case, then flow status,
        /// then membership in the status's parent endpoint, and throws at the first missing link.
        /// It then marks the model read-only or binds it to the admin's latest task. No try/catch
        /// here, so those exceptions leave the action unhandled.
        /// </summary>
        [AcceptVerbs("POST")]
        [Route("{customerId}/vault/adminModel")]
        public async Task<HttpResponseMessage> GetJsonModelForAdmin(string customerId)
        {
            string jsonString = await Request.Content.ReadAsStringAsync().ConfigureAwait(false);
            JObject json = (JObject)JsonConvert.DeserializeObject(jsonString, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });

            Guid instanceId = new Guid(json["instanceId"].Value<string>());
            JObject userObj = json["user"] as JObject;
            var modelString = json["model"].Value<string>();

            var apiUser = ApiUser.FromJson(userObj);

            CoreModel model = _coreModelRepository.GetCoreModelAsObject(instanceId, ApplyTasks.True);
            model.LoadFieldsXml(modelString);

            using (var context = _dbFactory.CreateDbContext())
            {
                // AdminUserId must be a GUID string; for a non-admin user it is null and the Guid
                // constructor throws.
                var adminUserId = new Guid(apiUser.AdminUserId);
                var user = context.AdminUsers.FirstOrDefault(u => u.Id == adminUserId);
                if (user == null) throw new Exception("No AdminUser with AdminUserId" + apiUser.AdminUserId);

                var instance = context.Instances.FirstOrDefault(i => i.Id == instanceId);
                if (instance == null) throw new Exception("No instance with id " + instanceId);

                var @case = context.Cases.FirstOrDefault(c => c.InstanceId == instance.Id);
                if (@case == null) throw new Exception("No case for instance with id " + instanceId);

                var status = context.FlowStatuses.FirstOrDefault(s => s.Id == @case.FlowStatusId);
                if (status == null) throw new Exception("No status for case " + instance.RefId);

                // Membership is checked against the parent endpoint of the case's current status,
                // not against any endpoint chosen per user.
                var endpoint = context.AdminUsersOnFlowEndpoint.FirstOrDefault(x => x.AdminUserId == user.Id && x.FlowEndpointId == status.ParentEndpointId);
                if (endpoint == null) throw new Exception($"AdminUser {apiUser.AdminUserId} not member of case {instance.RefId} current endpoint {status.ParentEndpointId}");

                var caseInfo = _caseHandler.GetCaseHelper(@case.Id, adminUserId);

                // Read-only when the admin lacks write permission, or when the status is locked
                // even with write permission.
                if (!_caseHandler.HasWritePermission(caseInfo.Permissions) || caseInfo.Status.IsLocked) model.IsReadOnly = true;

                var templateId = model.eDocumentTemplateVersionID.ToString();
                var referenceNumber = model.ReferenceNumber;
                var templateResponse = _getTemplateHandler.GetTemplate(templateId, customerId, referenceNumber, true, false, null);
                // Unlike GetModelHelper, a template failure here is returned as a 500 response
                // rather than thrown.
                if (!templateResponse.IsSuccess) return Request.CreateResponse(HttpStatusCode.InternalServerError, templateResponse.Message);

                ApplyTaskModels(model, json);

                // If there is not active tasks for the admin, then the document cannot be updated, but if a task is created later, then the document can be updated
                // Note: this setter affects model.TaskId, and thereby the updated instancetask created by the admin user.
                if (!model.IsReadOnly)
                {
                    // Takes the admin's most recent task on this case's instance; the model's
                    // TaskId then points at it.
                    var task = context.InstanceTasks
                        .Where(t => t.RootInstanceId == @case.InstanceId && t.AdminUserId == user.Id)
                        .OrderByDescending(t => t.CreatedOn).FirstOrDefault();

                    // Only reached for writable models; a read-only model needs no task.
                    if (task == null) throw new Exception("Model is writable, but unable to find a task for the adminUser. The task should be created by ResumeInstanceHandler");
                    model.TaskId = task.Id;
                }

                // The scope uses the template's current endpoint name rather than an endpoint
                // resolved for the user.
                using (ServerPropertyLayerManager.CreateScope(templateResponse.CurrentEndpointName))
                {
                    var result = model.JsonSerialize(templateResponse.Form, _privateKey, _debug, true, null, false);
                    return Request.CreateResponse(HttpStatusCode.OK, result);
                }
            }
        }

        /// <summary>
        /// Uses the same load-and-authorize path, then returns a JSON array of {id, base64} for
        /// every Map field with a stored value. The array is empty when there are none.
        /// </summary>
        [AcceptVerbs("POST")]
        [Route("vault/download/mapImagesList/{customerUsername}")]
        public async Task<HttpResponseMessage> GetMapFields(string customerUsername)
        {
            string jsonString = await Request.Content.ReadAsStringAsync().ConfigureAwait(false);
            JObject json = (JObject)JsonConvert.DeserializeObject(jsonString, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });

            var getModelHelperResponse = GetModelHelper(customerUsername, json);
            var containerForm = getModelHelperResponse.Form;
            var model = getModelHelperResponse.Model;
            var endpoint = getModelHelperResponse.Endpoint;

            using (ServerPropertyLayerManager.CreateScope(endpoint ?? string.Empty))
            {
                // The predicate accepts every Map field found; filtering happens below on the
                // field value.
                IField[] fields = FieldSearcher.GetFieldsOfType(containerForm, model, typeof(Map), (field, m, container) => true);

                var jArray = new JArray();
                if (fields != null)
                {
                    var attachmentRepository = _attachmentRepository;
                    foreach (var field in fields)
                    {
                        // A Map field with an empty value has no image to fetch, so it is left out
                        // of the array.
                        if (string.IsNullOrEmpty(field.Value))
                        {
                            continue;
                        }

                        // The image bytes are read by instance id and field id and Base64-encoded
                        // into the entry.
                        var result = new JObject(
                            new JProperty("id", field.FieldIdentificator.Id),
                            new JProperty("base64", Convert.ToBase64String(attachmentRepository.GetBinary(model.eDocumentInstanceID, field.FieldIdentificator.Id))));

                        jArray.Add(result);
                    }
                }

                return Request.CreateResponse(HttpStatusCode.OK, jArray);
            }
        }

        /// <summary>
        /// Authorizes through GetModelHelper, then renders the PDF with the user's resolved
        /// endpoint and returns the raw bytes.
        /// </summary>
        [AcceptVerbs("POST")]
        [Route("vault/download/pdf/{customerUsername}")]
        public async Task<HttpResponseMessage> DownloadPdf(string customerUsername, Guid instanceId)
        {
            string jsonString = await Request.Content.ReadAsStringAsync().ConfigureAwait(false);
            JObject json = (JObject)JsonConvert.DeserializeObject(jsonString, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });

            var getModelResponse = GetModelHelper(customerUsername, json);
            var model = getModelResponse.Model;

            // Replaces the model's attachment repository with one built from the request JSON
            // before rendering, so attachments are read from that repository rather than the one
            // on the stored model.
            model.AttachmentRepository = new Core.Handlers.Instance.MapAttachmentRepository(json);
            
            var pdf = _vaultVapourDownloadHandler.DownloadPdfHelper(customerUsername, model, getModelResponse.Endpoint);

            var result = new HttpResponseMessage(HttpStatusCode.OK);
            result.Content = new ByteArrayContent(pdf);
            // Sent as a generic octet-stream rather than as a PDF content type.
            result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

            return result;
        }

        [AcceptVerbs("GET")]
        [Route("{customerId}/vault/download/attachments/{pendingProcessId}/{attachmentId}")]
        [TokenAuthenticationFilter(false)]
        public HttpResponseMessage DownloadAttachment(string customerId, string pendingProcessId, string attachmentId)
        {
            // The API token comes from the request header and is passed to the handler together
            // with both ids.
            var apiToken = Request.Headers.GetValues("X-edoc-apiToken")?.FirstOrDefault();
            Stream stream = _downloadAttachmentHandler.DownloadAttachment(pendingProcessId, attachmentId, apiToken);
            
            var result = new HttpResponseMessage(HttpStatusCode.OK);
            // StreamContent takes over the returned stream and disposes it along with the
            // response.
            result.Content = new StreamContent(stream);
            result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

            return result;
        }
        
        [AcceptVerbs("POST")]
        [Route("{customerId}/vault/{formBoxId}/download/xml")]
        [TokenAuthenticationFilter(false)]
        public HttpResponseMessage DownloadXml(string customerId, Guid deliveryId, Guid actionId)
        {
            throw new Exception("Not implemented exception");
        }
    }
}
