using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers.Template;
using eDocument.Api.Core.Handlers.VaultVapour;
using eDocument.Api.Jobs.CoreModelCleanup;
using eDocument.Core.Model;
using eDocument.Core.Web;
using eDocument.Model;
using eDocument.Server.Model.Responses;
using Newtonsoft.Json.Linq;
using CustomerEntity = eDocument.Model.Customer;
using InstanceEntity = eDocument.Model.Instance;

namespace eDocument.Api.Core.Handlers.Admin
{
    /// <summary>
    /// The admin portal: the signed-in admin user and the customers he works for, and the instances of such a
    /// customer (their data, PDF and deletion). A super admin works for every customer.
    /// </summary>
    public class AdminApi : IApiService
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(AdminApi));

        private readonly IDbFactory _dbFactory;
        private readonly IConfigurationSettings _configurationSettings;
        private readonly IClock _clock;
        private readonly ICoreModelRepository _coreModelRepository;
        private readonly GetTemplateHandler _getTemplateHandler;
        private readonly VaultVapourDownloadHandler _vaultVapourDownloadHandler;
        private readonly DeleteUtil _deleteUtil;

        public AdminApi(IDbFactory dbFactory, IConfigurationSettings configurationSettings, IClock clock, ICoreModelRepository coreModelRepository,
            GetTemplateHandler getTemplateHandler, VaultVapourDownloadHandler vaultVapourDownloadHandler, DeleteUtil deleteUtil)
        {
            _dbFactory = dbFactory;
            _configurationSettings = configurationSettings;
            _clock = clock;
            _coreModelRepository = coreModelRepository;
            _getTemplateHandler = getTemplateHandler;
            _vaultVapourDownloadHandler = vaultVapourDownloadHandler;
            _deleteUtil = deleteUtil;
        }

        /// <summary>A new token of the signed-in user.</summary>
        public class TokenRenewalResult
        {
            public string Token { get; set; }
            public DateTime Expires { get; set; }
        }

        /// <summary>
        /// The PDF of a submitted instance of the customer, with the form as shown at the endpoint its case is at;
        /// request may give the culture of the texts ("culture").
        /// </summary>
        public Task<AttachmentResult<byte[]>> GetInstancePdf(string customerUsername, ApiUser apiUser, string refId, JObject request)
        {
            InstanceEntity instance;
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                CustomerEntity customer = Customer(db, customerUsername, Admin(db, apiUser));
                instance = db.Instances.FirstOrDefault(i => i.RefId == refId && i.CustomerId == customer.Id && i.IsSubmitted);
            }
            CoreModel model = instance == null ? null : _coreModelRepository.GetCoreModelAsObject(instance.Id, ApplyTasks.True);
            if (model == null)
                return Task.FromResult(new AttachmentResult<byte[]>(HttpStatusCode.NotFound, $"Fant ikke innsendt skjema {refId}."));
            if ((string)request?["culture"] is string culture) model.Meta["culture"] = culture;

            byte[] pdf = _vaultVapourDownloadHandler.DownloadPdfHelper(customerUsername, model, null);
            return Task.FromResult(new AttachmentResult<byte[]>(pdf, refId + ".pdf", "application/pdf"));
        }

        /// <summary>Deletes an instance of the customer with its model, attachments and case.</summary>
        public Task DeleteInstance(string customerUsername, ApiUser apiUser, Guid instanceId)
        {
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                CustomerEntity customer = Customer(db, customerUsername, Admin(db, apiUser));
                InstanceEntity instance = db.Instances.SingleOrDefault(i => i.Id == instanceId && i.CustomerId == customer.Id)
                                          ?? throw new ApiException(HttpStatusCode.NotFound, $"Fant ikke instansen {instanceId}.");
                Delete(db, instance);
                Log.Info($"Instance {instance.RefId} of {customerUsername} deleted by admin user {apiUser.AdminUserId}.");
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Deletes the instances of a customer, { "customerUsername", "before" }: all of them, or those made before the
        /// date. Only a super admin may.
        /// </summary>
        public Task DeleteCustomerInstances(JObject request)
        {
            string customerUsername = (string)request?["customerUsername"];
            DateTime? before = (DateTime?)request?["before"];
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                AdminUser admin = Admin(db, ApiUser.FromPrincipal(Thread.CurrentPrincipal));
                if (!admin.IsSuperAdmin) throw new ApiException(HttpStatusCode.Forbidden, "Kun for superadministratorer.");
                CustomerEntity customer = Customer(db, customerUsername, admin);
                List<InstanceEntity> instances = db.Instances.Where(i => i.CustomerId == customer.Id && (before == null || i.CreatedOn < before)).ToList();
                foreach (InstanceEntity instance in instances)
                    Delete(db, instance);
                Log.Info($"{instances.Count} instances of {customerUsername} deleted by admin user {admin.Id}.");
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// The data of the customer's instances of a form, as asked: { "formId", "from", "to", "submittedOnly" (default
        /// true) }, the period on the date they were submitted (made, for saved ones). Answers
        /// [{ "refId", "instanceId", "createdOn", "submittedOn", "isSubmitted", "values": { key: value } }], oldest first;
        /// values are null when the model is no longer kept.
        /// </summary>
        public Task<JsonResult> DownloadFormData(string customerUsername, JObject request, ApiUser apiUser)
        {
            string formId = (string)request?["formId"];
            if (string.IsNullOrWhiteSpace(formId)) return Task.FromResult(new JsonResult(HttpStatusCode.BadRequest, "Skjema (formId) mangler."));
            DateTime? from = (DateTime?)request["from"];
            DateTime? to = (DateTime?)request["to"];
            bool submittedOnly = (bool?)request["submittedOnly"] ?? true;

            List<InstanceEntity> instances;
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                CustomerEntity customer = Customer(db, customerUsername, Admin(db, apiUser));
                instances = (from i in db.Instances
                             join v in db.TemplateVersions on i.TemplateVersionId equals v.Id
                             join t in db.Templates on v.TemplateId equals t.Id
                             where i.CustomerId == customer.Id && t.FormId == formId && (i.IsSubmitted || !submittedOnly)
                             select i).ToList();
            }
            var rows = instances
                .Select(i => new { Instance = i, On = i.SubmittedOn ?? i.CreatedOn })
                .Where(x => (from == null || x.On >= from) && (to == null || x.On <= to))
                .OrderBy(x => x.On)
                .Select(x =>
                {
                    CoreModel model = x.Instance.IsCoreModelDeleted ? null : _coreModelRepository.GetCoreModelAsObject(x.Instance.Id, ApplyTasks.True);
                    return new JObject(
                        new JProperty("refId", x.Instance.RefId),
                        new JProperty("instanceId", x.Instance.Id),
                        new JProperty("createdOn", x.Instance.CreatedOn),
                        new JProperty("submittedOn", x.Instance.SubmittedOn),
                        new JProperty("isSubmitted", x.Instance.IsSubmitted),
                        new JProperty("values", model == null ? null : new JObject(model.Values.Select(v => new JProperty(v.Key, v.Value)))));
                });
            return Task.FromResult(new JsonResult(new JArray(rows)));
        }

        /// <summary>The signed-in admin user with the customers he works for and the one he has selected.</summary>
        public Task<Result<JObject>> GetAdminUser(ApiUser apiUser)
        {
            using (EdocContext db = _dbFactory.CreateDbContext())
                return Task.FromResult(new Result<JObject>(AdminUserJson(db, Admin(db, apiUser))));
        }

        /// <summary>Selects one of the user's customers, { "customerUsername" }.</summary>
        public Task<Result<JObject>> SetSelectedCustomer(JObject request, ApiUser apiUser)
        {
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                AdminUser admin = Admin(db, apiUser);
                admin.SelectedCustomerId = Customer(db, (string)request?["customerUsername"], admin).Id;
                db.SaveChanges();
                return Task.FromResult(new Result<JObject>(AdminUserJson(db, admin)));
            }
        }

        /// <summary>The form JSON of the current version of the customer's template (by form id or id).</summary>
        public Task<Result<JObject>> GetTemplateSourceFile(string customerUsername, string templateId, ApiUser apiUser)
        {
            using (EdocContext db = _dbFactory.CreateDbContext())
                Customer(db, customerUsername, Admin(db, apiUser));
            GetTemplateResponse template = _getTemplateHandler.GetTemplate(templateId, customerUsername, null, true, true, string.Empty);
            return Task.FromResult(template.IsSuccess
                ? new Result<JObject>(template.TemplateJson)
                : new Result<JObject>(HttpStatusCode.NotFound, template.Message));
        }

        /// <summary>A new token of the signed-in user, for the token lifetime of the settings from now.</summary>
        public Task<Result<TokenRenewalResult>> RenewToken(string customerUsername, ApiUser apiUser)
        {
            using (EdocContext db = _dbFactory.CreateDbContext())
                Customer(db, customerUsername, Admin(db, apiUser));
            DateTime expires = _clock.Now.AddMinutes(_configurationSettings.JwtTokenLifetimeMinutes);
            return Task.FromResult(new Result<TokenRenewalResult>(new TokenRenewalResult
            {
                Token = apiUser.ToToken(expires, _configurationSettings.JwtTokenKey),
                Expires = expires
            }));
        }

        /// <summary>The admin user of the token; 403 when the user is none.</summary>
        private static AdminUser Admin(EdocContext db, ApiUser apiUser)
        {
            if (!Guid.TryParse(apiUser?.AdminUserId, out Guid id))
                throw new ApiException(HttpStatusCode.Forbidden, "Kun for administratorer.");
            return db.AdminUsers.SingleOrDefault(u => u.Id == id)
                   ?? throw new ApiException(HttpStatusCode.Forbidden, $"Fant ikke administratoren {id}.");
        }

        /// <summary>The customer; 404 when there is none, 403 when the admin user does not work for it.</summary>
        private static CustomerEntity Customer(EdocContext db, string customerUsername, AdminUser admin)
        {
            CustomerEntity customer = db.Customers.SingleOrDefault(c => c.Username == customerUsername)
                                      ?? throw new ApiException(HttpStatusCode.NotFound, $"Fant ikke kunden {customerUsername}.");
            if (!admin.IsSuperAdmin && !db.AdminUserOnCustomer.Any(a => a.AdminUserId == admin.Id && a.CustomerId == customer.Id))
                throw new ApiException(HttpStatusCode.Forbidden, $"Du administrerer ikke kunden {customerUsername}.");
            return customer;
        }

        private static JObject AdminUserJson(EdocContext db, AdminUser admin)
        {
            var customers = admin.IsSuperAdmin
                ? db.Customers.ToList().Select(c => new { c.Id, c.Username, Roles = UserRoles.Super })
                : (from a in db.AdminUserOnCustomer
                   join c in db.Customers on a.CustomerId equals c.Id
                   where a.AdminUserId == admin.Id
                   select new { c.Id, c.Username, a.Roles }).ToList();
            return new JObject(
                new JProperty("id", admin.Id),
                new JProperty("username", admin.Username),
                new JProperty("displayName", admin.DisplayName),
                new JProperty("email", admin.Email),
                new JProperty("isSuperAdmin", admin.IsSuperAdmin),
                new JProperty("selectedCustomerId", admin.SelectedCustomerId),
                new JProperty("customers", new JArray(customers.OrderBy(c => c.Username).Select(c => new JObject(
                    new JProperty("id", c.Id),
                    new JProperty("username", c.Username),
                    new JProperty("roles", c.Roles))))));
        }

        /// <summary>The instance with its model, attachments and tasks (<see cref="DeleteUtil"/>), and its case.</summary>
        private void Delete(EdocContext db, InstanceEntity instance)
        {
            foreach (eDocument.Model.Case @case in db.Cases.Where(c => c.InstanceId == instance.Id).ToList())
            {
                Guid caseId = @case.Id;
                db.CaseNotes.RemoveRange(db.CaseNotes.Where(n => n.CaseId == caseId).ToList());
                db.CaseMessages.RemoveRange(db.CaseMessages.Where(m => m.CaseId == caseId).ToList());
                db.CaseChanges.RemoveRange(db.CaseChanges.Where(c => c.CaseId == caseId).ToList());
                db.Cases.Remove(@case);
            }
            _deleteUtil.Delete(db, instance, true, false);
        }
    }
}
