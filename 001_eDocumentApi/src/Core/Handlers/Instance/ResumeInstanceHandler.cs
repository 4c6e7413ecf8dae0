using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers.Template;
using eDocument.Core.Model;
using eDocument.Core.Web;
using eDocument.Model;
using eDocument.Server.BLL.AbstractionLayer;
using eDocument.Server.Model.Responses;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Instance
{
    using Customer = eDocument.Model.Customer;
    using Instance = eDocument.Model.Instance;

    /// <summary>
    /// The stored model of an instance, by its reference number, for its user to go on with (read only once it is
    /// submitted). A case administrator gets it in a workflow task of the administrator's own, made at the first resume.
    /// </summary>
    public class ResumeInstanceHandler : InstanceHandler, IApiService
    {
        private readonly ICoreModelRepository _coreModelRepository;

        public ResumeInstanceHandler(IDbFactory dbFactory, GetTemplateHandler getTemplateHandler, ICoreModelKeyStore coreModelKeyStore,
            IConfigurationSettings configurationSettings, IClock clock, ICoreModelRepository coreModelRepository)
            : base(dbFactory, getTemplateHandler, coreModelKeyStore, configurationSettings, clock)
        {
            _coreModelRepository = coreModelRepository;
        }

        public Task<Result> ResumeInstance(string customerUsername, string refId, ApiUser apiUser, Options options)
        {
            if (apiUser == null) return Task.FromResult(LogInRequired<Result>(0));

            Instance instance;
            InstanceTask task = null;
            using (EdocContext db = DbFactory.CreateDbContext())
            {
                Customer customer = FindCustomer(db, customerUsername);
                instance = customer == null ? null : db.Instances.AsNoTracking().SingleOrDefault(i => i.RefId == refId && i.CustomerId == customer.Id);
                if (instance == null || (!options.IsAdmin && instance.SubmituserUsername != apiUser.IdHashed))
                    return Task.FromResult(Failure<Result>(HttpStatusCode.NotFound, $"Fant ikke skjemaet {refId}."));
                if (options.IsAdmin)
                {
                    if (!IsAdminOf(db, apiUser, customer.Id))
                        return Task.FromResult(Failure<Result>(HttpStatusCode.Forbidden, "Du har ikke tilgang til skjemaet."));
                    Guid adminUserId = Guid.Parse(apiUser.AdminUserId);
                    task = db.InstanceTasks.Where(t => t.RootInstanceId == instance.Id && t.AdminUserId == adminUserId)
                        .OrderByDescending(t => t.CreatedOn).FirstOrDefault();
                    if (task == null)
                    {
                        task = db.InstanceTasks.Add(new InstanceTask { Id = Guid.NewGuid(), RootInstanceId = instance.Id, AdminUserId = adminUserId, CreatedOn = Clock.Now });
                        db.SaveChanges();
                    }
                }
            }

            CoreModel model = _coreModelRepository.GetCoreModelAsObject(instance.Id, ApplyTasks.True);
            if (model == null) return Task.FromResult(Failure<Result>(HttpStatusCode.Gone, $"Skjemaet {refId} er slettet."));
            GetTemplateResponse template = GetTemplateHandler.GetTemplate(model.eDocumentTemplateVersionID.ToString(), customerUsername, refId, jsonTemplate: false);
            if (!template.IsSuccess) return Task.FromResult(Failure<Result>(HttpStatusCode.BadRequest, template.Message));

            using (ServerPropertyLayerManager.CreateScope(template.CurrentEndpointName))
            {
                model.TaskId = task?.Id;
                model.IsReadOnly = instance.IsSubmitted && !options.IsAdmin;
                model.AutosaveId = model.AutosaveId ?? Guid.NewGuid();
                if (!string.IsNullOrWhiteSpace(options.Culture)) model.Meta["culture"] = options.Culture;
                if (!model.IsReadOnly) SetValues(model, options.ResumeData);
                return Task.FromResult(Answer<Result>(template.Form, model));
            }
        }

        public class Options
        {
            /// <summary>Values to set in the model, { key: value }.</summary>
            public JObject ResumeData { get; set; }

            public string Culture { get; set; }

            /// <summary>Resumed by a case administrator.</summary>
            public bool IsAdmin { get; set; }
        }

        /// <summary>{ "model", "refId", "autosaveId" }.</summary>
        public class Result : JsonResult
        {
        }
    }
}
