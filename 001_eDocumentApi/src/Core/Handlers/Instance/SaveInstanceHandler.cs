using System;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading.Tasks;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers.Template;
using eDocument.Core.Model;
using eDocument.Core.Web;
using eDocument.DOM;
using eDocument.Model;
using eDocument.Server;
using eDocument.Server.BLL.AbstractionLayer;
using eDocument.Server.Model.Requests;
using eDocument.Server.Model.Responses;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Instance
{
    using Customer = eDocument.Model.Customer;
    using Instance = eDocument.Model.Instance;

    /// <summary>
    /// Saves the model of a logged-in user's instance, to be resumed later. A case administrator saves the changes
    /// of the workflow task the model is edited in.
    /// </summary>
    public class SaveInstanceHandler : InstanceHandler, IApiService
    {
        private readonly ICoreModelRepository _coreModelRepository;

        public SaveInstanceHandler(IDbFactory dbFactory, GetTemplateHandler getTemplateHandler, ICoreModelKeyStore coreModelKeyStore,
            IConfigurationSettings configurationSettings, IClock clock, ICoreModelRepository coreModelRepository)
            : base(dbFactory, getTemplateHandler, coreModelKeyStore, configurationSettings, clock)
        {
            _coreModelRepository = coreModelRepository;
        }

        public Task<Result> SaveInstance(string customerUsername, ApiUser apiUser, JObject jsonModel, Options options)
        {
            if (apiUser == null) return Task.FromResult(LogInRequired<Result>(0));
            if (jsonModel == null) return Task.FromResult(Failure<Result>(HttpStatusCode.BadRequest, "Modellen mangler."));

            GetTemplateResponse template = GetTemplateHandler.GetTemplate(CoreModel.GetTemplateVersionIdFromJsonModel(jsonModel), customerUsername,
                CoreModel.GetRefIdFromJsonModel(jsonModel), jsonTemplate: false);
            if (!template.IsSuccess) return Task.FromResult(Failure<Result>(HttpStatusCode.BadRequest, template.Message));

            using (ServerPropertyLayerManager.CreateScope(template.CurrentEndpointName))
            {
                CoreModel model;
                try
                {
                    model = CoreModel.JsonDeserialize(jsonModel, template.Form, PrivateKey);
                }
                catch (SecurityException e)
                {
                    return Task.FromResult(Failure<Result>(HttpStatusCode.Forbidden, e.Message));
                }
                if (model.IsReadOnly) return Task.FromResult(Failure<Result>(HttpStatusCode.Forbidden, "Skjemaet kan bare leses."));

                using (EdocContext db = DbFactory.CreateDbContext())
                {
                    Customer customer = FindCustomer(db, customerUsername);
                    if (customer == null) return Task.FromResult(Failure<Result>(HttpStatusCode.NotFound, $"Fant ikke kunden {customerUsername}."));
                    Instance instance = db.Instances.AsNoTracking().SingleOrDefault(i => i.Id == model.eDocumentInstanceID);
                    if (options.IsAdmin)
                    {
                        if (!IsAdminOf(db, apiUser, customer.Id) || instance == null || instance.CustomerId != customer.Id)
                            return Task.FromResult(Failure<Result>(HttpStatusCode.Forbidden, "Du har ikke tilgang til skjemaet."));
                    }
                    else if (model.TaskId != null || (model.SubmituserUsername ?? apiUser.IdHashed) != apiUser.IdHashed
                        || (instance != null && instance.SubmituserUsername != apiUser.IdHashed))
                    {
                        return Task.FromResult(Failure<Result>(HttpStatusCode.Forbidden, "Skjemaet tilhører en annen bruker."));
                    }

                    if (model.TaskId != null)
                    {
                        InstanceTask task = db.InstanceTasks.SingleOrDefault(t => t.Id == model.TaskId && t.RootInstanceId == instance.Id);
                        if (task == null) return Task.FromResult(Failure<Result>(HttpStatusCode.NotFound, "Fant ikke oppgaven."));
                        _coreModelRepository.SaveCoreModel(task.Id, model.ExtractChanges(null));
                        task.UpdatedOn = Clock.Now;
                        db.SaveChanges();
                        return Task.FromResult(Answer<Result>(template.Form, model));
                    }
                }

                if (!options.IsAdmin) model.SubmituserUsername = apiUser.IdHashed;
                var request = CreatePersistRequest<SaveEDocumentInstanceRequest>(template.Form, model, customerUsername, DbFactory);
                SaveEDocumentInstanceResponse response = new CoreService().SaveInstance(request);
                if (!response.IsSuccess) return Task.FromResult(Failure<Result>(HttpStatusCode.Conflict, response.Message));
                return Task.FromResult(Answer<Result>(template.Form, model));
            }
        }

        /// <summary>
        /// The request that stores the model for the customer: the model gets an instance id and a reference number
        /// no other instance has, when it has none.
        /// </summary>
        public static T CreatePersistRequest<T>(eDoc form, CoreModel model, string customerUsername, IDbFactory dbFactory) where T : SaveEDocumentInstanceRequest, new()
        {
            if (model.eDocumentInstanceID == Guid.Empty) model.eDocumentInstanceID = Guid.NewGuid();
            using (EdocContext db = dbFactory.CreateDbContext())
            {
                Guid instanceId = model.eDocumentInstanceID;
                while (string.IsNullOrEmpty(model.ReferenceNumber) || db.Instances.Any(i => i.RefId == model.ReferenceNumber && i.Id != instanceId))
                    model.ReferenceNumber = NewReferenceNumber();
            }
            T request = new CoreService().CreateRequest<T>(customerUsername);
            request.Model = model;
            return request;
        }

        public class Options
        {
            /// <summary>Saved by a case administrator.</summary>
            public bool IsAdmin { get; set; }
        }

        /// <summary>{ "model", "refId", "autosaveId" }.</summary>
        public class Result : JsonResult
        {
        }
    }
}
