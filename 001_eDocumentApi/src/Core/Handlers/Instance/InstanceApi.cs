using System;
using System.IO.Abstractions;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading.Tasks;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers.Template;
using eDocument.Core.Applicative;
using eDocument.Core.Model;
using eDocument.Core.ResponseGen;
using eDocument.Core.Security;
using eDocument.Core.Web;
using eDocument.Model;
using eDocument.Server;
using eDocument.Server.BLL.AbstractionLayer;
using eDocument.Server.Model.Requests;
using eDocument.Server.Model.Responses;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Instance
{
    using Customer = eDocument.Model.Customer;
    using Instance = eDocument.Model.Instance;

    /// <summary>
    /// The instances of forms. The viewer's user works on the instances the user saved or submitted; a trusted
    /// application, known by the app token of the customer for the category "instances", on the instances it gave
    /// a reference of its own (meta "externalRefId" of its model), while the customer's licence is active.
    /// </summary>
    public class InstanceApi : InstanceHandler, IInstanceApi, IApiService
    {
        public const string AppTokenCategory = "instances";
        public const string ExternalRefIdMeta = "externalRefId";

        private readonly NewInstanceHandler _newInstanceHandler;
        private readonly SaveInstanceHandler _saveInstanceHandler;
        private readonly ResumeInstanceHandler _resumeInstanceHandler;
        private readonly SubmitInstanceHandler _submitInstanceHandler;
        private readonly ICoreModelRepository _coreModelRepository;
        private readonly IConfigurationSettings _configurationSettings;
        private readonly IFileSystem _fileSystem;

        public InstanceApi(NewInstanceHandler newInstanceHandler, SaveInstanceHandler saveInstanceHandler, ResumeInstanceHandler resumeInstanceHandler,
            SubmitInstanceHandler submitInstanceHandler, ICoreModelRepository coreModelRepository, IDbFactory dbFactory, GetTemplateHandler getTemplateHandler,
            ICoreModelKeyStore coreModelKeyStore, IConfigurationSettings configurationSettings, IClock clock, IFileSystem fileSystem)
            : base(dbFactory, getTemplateHandler, coreModelKeyStore, configurationSettings, clock)
        {
            _newInstanceHandler = newInstanceHandler;
            _saveInstanceHandler = saveInstanceHandler;
            _resumeInstanceHandler = resumeInstanceHandler;
            _submitInstanceHandler = submitInstanceHandler;
            _coreModelRepository = coreModelRepository;
            _configurationSettings = configurationSettings;
            _fileSystem = fileSystem;
        }

        public Task<NewInstanceHandler.Result> NewInstance(string customerUsername, string formId, ApiUser apiUser, NewInstanceHandler.Options options)
        {
            return _newInstanceHandler.NewInstance(customerUsername, formId, apiUser, options);
        }

        public Task<SaveInstanceHandler.Result> SaveInstance(string customerUsername, ApiUser apiUser, JObject jsonModel, SaveInstanceHandler.Options options)
        {
            return _saveInstanceHandler.SaveInstance(customerUsername, apiUser, jsonModel, options);
        }

        public Task<ResumeInstanceHandler.Result> ResumeInstance(string customerUsername, string refId, ApiUser apiUser, ResumeInstanceHandler.Options options)
        {
            return _resumeInstanceHandler.ResumeInstance(customerUsername, refId, apiUser, options);
        }

        public Task<SubmitInstanceHandler.Result> SubmitInstance(string customerUsername, ApiUser apiUser, JObject jsonModel, SubmitInstanceHandler.Options options)
        {
            return _submitInstanceHandler.SubmitInstance(customerUsername, apiUser, jsonModel, options);
        }

        /// <summary>A new model with the values of one of the user's instances: { "model", "refId" }.</summary>
        public Task<Result<JObject>> CopyInstance(string customerUsername, ApiUser apiUser, string refId)
        {
            return OwnModel(customerUsername, apiUser, refId, (instance, template, stored) =>
            {
                var model = new CoreModel
                {
                    eDocumentTemplateVersionID = stored.eDocumentTemplateVersionID,
                    eDocumentInstanceID = Guid.NewGuid(),
                    AutosaveId = Guid.NewGuid(),
                    SubmituserUsername = apiUser.IdHashed,
                    ReferenceNumber = NewReferenceNumber()
                };
                model.ApplyChanges(stored);
                return Model(template, model);
            });
        }

        /// <summary>The model of one of the user's instances, read only once it is submitted: { "model", "refId" }.</summary>
        public Task<Result<JObject>> GetInstanceModel(string customerUsername, ApiUser apiUser, string refId)
        {
            return OwnModel(customerUsername, apiUser, refId, (instance, template, stored) =>
            {
                stored.IsReadOnly = instance.IsSubmitted;
                return Model(template, stored);
            });
        }

        /// <summary>Deletes a saved instance of the user with its model and attachments.</summary>
        public Task<Result<JObject>> DeleteInstance(string customerUsername, ApiUser apiUser, string refId)
        {
            if (apiUser == null) return Task.FromResult(LogInRequired<Result<JObject>>(0));
            Instance instance = FindInstance(customerUsername, i => i.RefId == refId && i.SubmituserUsername == apiUser.IdHashed);
            if (instance == null) return Task.FromResult(Failure<Result<JObject>>(HttpStatusCode.NotFound, $"Fant ikke skjemaet {refId}."));
            return Task.FromResult(Delete(customerUsername, instance, new SubmitUser { Username = apiUser.IdHashed }));
        }

        /// <summary>An instance as listed (see <see cref="CoreService.ToJson"/>); only a submitted one when asked, and another user's never.</summary>
        public Task<Result<JObject>> GetInstanceInfo(string customerUsername, ApiUser apiUser, string refId, bool submitted, string culture)
        {
            using (EdocContext db = DbFactory.CreateDbContext())
            {
                Customer customer = FindCustomer(db, customerUsername);
                Instance instance = customer == null ? null : db.Instances.AsNoTracking().SingleOrDefault(i => i.RefId == refId && i.CustomerId == customer.Id);
                if (instance == null || (submitted && !instance.IsSubmitted)
                    || (instance.SubmituserUsername != null && instance.SubmituserUsername != apiUser?.IdHashed))
                    return Task.FromResult(Failure<Result<JObject>>(HttpStatusCode.NotFound, $"Fant ikke skjemaet {refId}."));
                return Task.FromResult(new Result<JObject>(CoreService.ToJson(db, instance, culture)));
            }
        }

        /// <summary>The user's instances at every customer, the last changed first: { "instances": [.., with "customer"] }.</summary>
        public Task<Result<JObject>> GetInstances(ApiUser apiUser, string culture)
        {
            if (apiUser == null) return Task.FromResult(LogInRequired<Result<JObject>>(0));
            using (EdocContext db = DbFactory.CreateDbContext())
            {
                var instances = (from i in db.Instances
                                 join c in db.Customers on i.CustomerId equals c.Id
                                 where i.SubmituserUsername == apiUser.IdHashed
                                 orderby i.UpdatedOn descending
                                 select new { Instance = i, Customer = c.Username }).ToList();
                var list = new JArray(instances.Select(i =>
                {
                    JObject json = CoreService.ToJson(db, i.Instance, culture);
                    json["customer"] = i.Customer;
                    return json;
                }));
                return Task.FromResult(new Result<JObject>(new JObject(new JProperty("instances", list))));
            }
        }

        public Task<AttachmentResult<byte[]>> GetInstancePdf(string customerUsername, ApiUser apiUser, string refId, string jwtCookie, string requestUri)
        {
            ApiUser user = apiUser ?? ApiUser.FromToken(jwtCookie, _configurationSettings.JwtTokenKey);
            if (user == null) return Task.FromResult(LogInRequired<AttachmentResult<byte[]>>(0));
            return Task.FromResult(Pdf(customerUsername, refId, new SubmitUser { Username = user.IdHashed }, false));
        }

        public Task<AttachmentResult<byte[]>> GetInstancePdf(string customerUsername, ApiUser apiUser, JObject jsonModel)
        {
            if (jsonModel == null) return Task.FromResult(Failure<AttachmentResult<byte[]>>(HttpStatusCode.BadRequest, "Modellen mangler."));
            GetTemplateResponse template = GetTemplateHandler.GetTemplate(CoreModel.GetTemplateVersionIdFromJsonModel(jsonModel), customerUsername,
                CoreModel.GetRefIdFromJsonModel(jsonModel), jsonTemplate: false);
            if (!template.IsSuccess) return Task.FromResult(Failure<AttachmentResult<byte[]>>(HttpStatusCode.BadRequest, template.Message));

            using (ServerPropertyLayerManager.CreateScope(template.CurrentEndpointName))
            {
                CoreModel model;
                try
                {
                    model = CoreModel.JsonDeserialize(jsonModel, template.Form, PrivateKey);
                }
                catch (SecurityException e)
                {
                    return Task.FromResult(Failure<AttachmentResult<byte[]>>(HttpStatusCode.Forbidden, e.Message));
                }
                model.Meta.TryGetValue("culture", out string culture);
                CultureResource texts = CultureResource.Find(template.Resources, culture) ?? template.Resources.FirstOrDefault();
                byte[] pdf = InstancePdf.Create(template.Form, model, model.ReferenceNumber, texts);
                return Task.FromResult(new AttachmentResult<byte[]>(pdf, (model.ReferenceNumber ?? template.Form.Name) + ".pdf", "application/pdf"));
            }
        }

        /// <summary>
        /// The instance is the one of the model's signed state ("state" of the meta); the meta's "encryptAttachments"
        /// ("true") and "encryptionKey" say how the file is stored. Answers { "attachmentId" }.
        /// </summary>
        public async Task<Result> SaveInstanceAttachment(string attachmentId, Func<bool, Guid, string, Task<string>> getFileName, string modelMeta)
        {
            if (string.IsNullOrWhiteSpace(attachmentId)) return Failure<Result>(HttpStatusCode.BadRequest, "Vedlegget mangler id.");
            JObject meta;
            try
            {
                meta = JObject.Parse(modelMeta ?? string.Empty);
            }
            catch (JsonException)
            {
                return Failure<Result>(HttpStatusCode.BadRequest, "Modellens meta mangler (X-edoc-api-meta).");
            }

            Guid instanceId;
            try
            {
                JObject state = SignedToken.Read((string)meta["state"]?["v"], PrivateKey);
                if (!Guid.TryParse((string)state["instanceId"], out instanceId))
                    return Failure<Result>(HttpStatusCode.BadRequest, "Modellen hører ikke til noe skjema.");
            }
            catch (SecurityException e)
            {
                return Failure<Result>(HttpStatusCode.Forbidden, e.Message);
            }

            bool encrypt = (string)meta[AttachmentRepository.EncryptAttachmentsMeta]?["v"] == "true";
            await getFileName(encrypt, instanceId, (string)meta[AttachmentRepository.EncryptionKeyMeta]?["v"]).ConfigureAwait(false);
            return new JsonResult(new JObject(new JProperty("attachmentId", attachmentId)));
        }

        /// <summary>Deletes the attachment from the instances of the customer that are not submitted (and from models not saved yet).</summary>
        public Task<Result> DeleteInstanceAttachment(string customerUsername, string attachmentId)
        {
            if (string.IsNullOrWhiteSpace(attachmentId)) return Task.FromResult(Failure<Result>(HttpStatusCode.BadRequest, "Vedlegget mangler id."));
            string suffix = "_" + Uri.EscapeDataString(attachmentId);
            int deleted = 0;
            using (EdocContext db = DbFactory.CreateDbContext())
            {
                Customer customer = FindCustomer(db, customerUsername);
                if (customer == null) return Task.FromResult(Failure<Result>(HttpStatusCode.NotFound, $"Fant ikke kunden {customerUsername}."));
                foreach (string file in _fileSystem.Directory.GetFiles(_configurationSettings.AttachmentRepositoryFolder, "*" + suffix))
                {
                    string name = _fileSystem.Path.GetFileName(file);
                    if (!name.EndsWith(suffix) || !Guid.TryParse(name.Substring(0, name.Length - suffix.Length), out Guid instanceId)) continue;
                    Instance instance = db.Instances.AsNoTracking().SingleOrDefault(i => i.Id == instanceId);
                    if (instance != null && (instance.CustomerId != customer.Id || instance.IsSubmitted)) continue;
                    _fileSystem.File.Delete(file);
                    deleted++;
                }
            }
            return Task.FromResult(deleted == 0 ? Failure<Result>(HttpStatusCode.NotFound, $"Fant ikke vedlegget {attachmentId}.") : new Result());
        }

        public Task<Result<JObject>> AppSaveInstance(string customerUsername, string appToken, string formId, JObject jsonModel)
        {
            return Task.FromResult(AppStore(customerUsername, appToken, formId, jsonModel, false));
        }

        public Task<Result<JObject>> AppSubmitInstance(string customerUsername, string appToken, string formId, JObject jsonModel)
        {
            return Task.FromResult(AppStore(customerUsername, appToken, formId, jsonModel, true));
        }

        public Task<Result<JObject>> AppDeleteInstance(string customerUsername, string appToken, string externalRefId)
        {
            Customer customer = AppCustomer(customerUsername, appToken, out Result<JObject> refused);
            if (customer == null) return Task.FromResult(refused);
            Instance instance = FindInstance(customer.Username, i => i.ExternalRefId == externalRefId);
            if (instance == null) return Task.FromResult(Failure<Result<JObject>>(HttpStatusCode.NotFound, $"Fant ikke skjemaet {externalRefId}."));
            return Task.FromResult(Delete(customer.Username, instance, null));
        }

        public Task<AttachmentResult<byte[]>> AppGetInstancePdf(string customerUsername, string appToken, string externalRefId)
        {
            Customer customer = AppCustomer(customerUsername, appToken, out AttachmentResult<byte[]> refused);
            if (customer == null) return Task.FromResult(refused);
            Instance instance = FindInstance(customer.Username, i => i.ExternalRefId == externalRefId);
            if (instance == null) return Task.FromResult(Failure<AttachmentResult<byte[]>>(HttpStatusCode.NotFound, $"Fant ikke skjemaet {externalRefId}."));
            return Task.FromResult(Pdf(customer.Username, instance.RefId, null, true));
        }

        /// <summary>
        /// Saves or submits an application's model of the current version of the form; a model with the reference
        /// of a stored instance of the application changes that instance. Answers { "refId", "externalRefId" }.
        /// </summary>
        private Result<JObject> AppStore(string customerUsername, string appToken, string formId, JObject jsonModel, bool submit)
        {
            Customer customer = AppCustomer(customerUsername, appToken, out Result<JObject> refused);
            if (customer == null) return refused;
            if (jsonModel == null) return Failure<Result<JObject>>(HttpStatusCode.BadRequest, "Modellen mangler.");
            GetTemplateResponse template = GetTemplateHandler.GetTemplate(formId, customer.Username, null, latest: true);
            if (!template.IsSuccess) return Failure<Result<JObject>>(HttpStatusCode.NotFound, template.Message);

            var externalRefId = (string)jsonModel["meta"]?[ExternalRefIdMeta]?["v"];
            Instance existing = externalRefId == null ? null : FindInstance(customer.Username, i => i.ExternalRefId == externalRefId);
            if (existing != null && existing.IsSubmitted)
                return Failure<Result<JObject>>(HttpStatusCode.Conflict, $"Skjemaet {externalRefId} er allerede sendt inn.");

            using (ServerPropertyLayerManager.CreateScope(template.CurrentEndpointName))
            {
                // An application's model has no signed state: the instance is the one of its reference, if any.
                CoreModel model = CoreModel.JsonDeserialize(jsonModel, template.Form, null);
                model.eDocumentTemplateVersionID = template.eDocumentTemplate.eDocumentTemplateVersionID;
                model.eDocumentInstanceID = existing?.Id ?? Guid.Empty;
                model.ReferenceNumber = existing?.RefId;
                if (submit)
                {
                    SubmitInstanceHandler.Result submitted = _submitInstanceHandler.Complete(customer, template.Form, model, externalRefId);
                    if (!submitted.IsSuccess) return Failure<Result<JObject>>(submitted.StatusCode ?? HttpStatusCode.InternalServerError, submitted.Message);
                }
                else
                {
                    var request = SaveInstanceHandler.CreatePersistRequest<SaveEDocumentInstanceRequest>(template.Form, model, customer.Username, DbFactory);
                    request.ExternalRefId = externalRefId;
                    SaveEDocumentInstanceResponse response = new CoreService().SaveInstance(request);
                    if (!response.IsSuccess) return Failure<Result<JObject>>(HttpStatusCode.Conflict, response.Message);
                }
                var result = new Result<JObject>(new JObject(new JProperty("refId", model.ReferenceNumber), new JProperty(ExternalRefIdMeta, externalRefId)));
                result.Headers.Add(Tuple.Create(RefIdHeader, model.ReferenceNumber));
                return result;
            }
        }

        /// <summary>The customer of a valid app token, as AppAuthenticateAttribute finds it; else null and the refusal (401).</summary>
        private Customer AppCustomer<T>(string customerUsername, string appToken, out T refused) where T : Result, new()
        {
            string tokenAppKey = _configurationSettings.TrustedTokenAppKey(customerUsername, AppTokenCategory);
            string failure = null;
            Customer customer = null;
            if (string.IsNullOrWhiteSpace(appToken))
                failure = "Missing http header X-EDOC-APP-TOKEN";
            else if (string.IsNullOrWhiteSpace(tokenAppKey))
                failure = $"No trusted-app is configured for category {AppTokenCategory}.";
            else if (tokenAppKey != appToken)
                failure = $"Given app-token is not valid for category {AppTokenCategory}.";
            else
            {
                using (EdocContext db = DbFactory.CreateDbContext())
                    customer = db.Customers.AsNoTracking().SingleOrDefault(c => c.Username == customerUsername);
                if (customer == null)
                    failure = $"Customer with username {customerUsername} does not exist.";
                else if (!customer.IsLicenseActive)
                    failure = $"Customer with username {customerUsername} does not have an active license.";
            }
            refused = failure == null ? null : Failure<T>(HttpStatusCode.Unauthorized, failure);
            return failure == null ? customer : null;
        }

        private Instance FindInstance(string customerUsername, System.Linq.Expressions.Expression<Func<Instance, bool>> match)
        {
            using (EdocContext db = DbFactory.CreateDbContext())
            {
                Customer customer = FindCustomer(db, customerUsername);
                return customer == null ? null : db.Instances.AsNoTracking().Where(i => i.CustomerId == customer.Id).FirstOrDefault(match);
            }
        }

        /// <summary>Reads the model of one of the user's instances (its tasks applied) with its form, for the work.</summary>
        private Task<Result<JObject>> OwnModel(string customerUsername, ApiUser apiUser, string refId, Func<Instance, GetTemplateResponse, CoreModel, Result<JObject>> work)
        {
            if (apiUser == null) return Task.FromResult(LogInRequired<Result<JObject>>(0));
            Instance instance = FindInstance(customerUsername, i => i.RefId == refId && i.SubmituserUsername == apiUser.IdHashed);
            if (instance == null) return Task.FromResult(Failure<Result<JObject>>(HttpStatusCode.NotFound, $"Fant ikke skjemaet {refId}."));
            CoreModel stored = _coreModelRepository.GetCoreModelAsObject(instance.Id, ApplyTasks.True);
            if (stored == null) return Task.FromResult(Failure<Result<JObject>>(HttpStatusCode.Gone, $"Skjemaet {refId} er slettet."));
            GetTemplateResponse template = GetTemplateHandler.GetTemplate(stored.eDocumentTemplateVersionID.ToString(), customerUsername, refId, jsonTemplate: false);
            if (!template.IsSuccess) return Task.FromResult(Failure<Result<JObject>>(HttpStatusCode.BadRequest, template.Message));
            using (ServerPropertyLayerManager.CreateScope(template.CurrentEndpointName))
                return Task.FromResult(work(instance, template, stored));
        }

        private Result<JObject> Model(GetTemplateResponse template, CoreModel model)
        {
            return new Result<JObject>(new JObject(new JProperty("model", Serialize(template.Form, model)), new JProperty("refId", model.ReferenceNumber)));
        }

        private static Result<JObject> Delete(string customerUsername, Instance instance, SubmitUser submitUser)
        {
            var service = new CoreService();
            var request = service.CreateRequest<DeleteInstanceRequest>(customerUsername);
            request.eDocumentInstanceID = instance.Id;
            request.DeleteCoreModel = true;
            request.SkipAuthorization = submitUser == null;
            request.SubmitUser = submitUser;
            DeleteInstanceResponse response = service.DeleteInstance(request);
            if (!response.IsSuccess) return Failure<Result<JObject>>(HttpStatusCode.Conflict, response.Message);
            return new Result<JObject>(new JObject(new JProperty("refId", instance.RefId)));
        }

        private static AttachmentResult<byte[]> Pdf(string customerUsername, string refId, SubmitUser submitUser, bool enableForSaved)
        {
            var service = new CoreService();
            var request = service.CreateRequest<GetInstanceFriendlyPdfRequest>(customerUsername);
            request.ReferenceNumber = refId;
            request.SubmitUser = submitUser;
            request.EnableForSaved = enableForSaved;
            GetInstanceFriendlyPdfResponse response = service.GetInstanceFriendlyPdf(request);
            if (!response.IsSuccess) return Failure<AttachmentResult<byte[]>>(HttpStatusCode.NotFound, response.Message);
            return new AttachmentResult<byte[]>(response.FriendlyPdfBinary, response.ReferenceNumber + ".pdf", "application/pdf");
        }
    }
}
