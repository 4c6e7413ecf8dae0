using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Threading.Tasks;
using Common.Logging;
using eDocument.Api.Common;
using eDocument.Core.Web;
using eDocument.Model;
using Newtonsoft.Json.Linq;
using CaseEntity = eDocument.Model.Case;
using CustomerEntity = eDocument.Model.Customer;
using InstanceEntity = eDocument.Model.Instance;
using TemplateEntity = eDocument.Model.Template;

namespace eDocument.Api.Core.Handlers.Case
{
    /// <summary>
    /// The case handling of the admin portal. A case is a submitted (or by an admin user started) instance of a
    /// workflow form; it stands in a flow status, at that status's endpoint, and moves on only by the rules that leave
    /// its status. An admin user sees the cases of the workflows where he handles some endpoint, and changes those
    /// at his endpoints where he has write permission, unless their status is locked.
    /// </summary>
    public class CasesHandler : ICaseHandler, IApiService
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(CasesHandler));

        /// <summary>The columns of the case list, in the order of a list without saved columns.</summary>
        public static readonly string[] Columns = { "refId", "title", "form", "status", "assignee", "createdOn", "statusChangedOn" };

        private readonly IDbFactory _dbFactory;
        private readonly IConfigurationSettings _configurationSettings;
        private readonly IClock _clock;

        public CasesHandler(IDbFactory dbFactory, IConfigurationSettings configurationSettings, IClock clock)
        {
            _dbFactory = dbFactory;
            _configurationSettings = configurationSettings;
            _clock = clock;
        }

        public class AddMessageRequest
        {
            public Guid CaseId { get; set; }
            public string Message { get; set; }
        }

        public class AddNoteRequest
        {
            public Guid CaseId { get; set; }
            public string Text { get; set; }
        }

        public class EditNoteRequest
        {
            public Guid NoteId { get; set; }
            public string Text { get; set; }
        }

        public class EditCaseRequest
        {
            public Guid CaseId { get; set; }
            public string Title { get; set; }
            public string Email { get; set; }
        }

        /// <summary>The cases of the customer, as the list shows them with the columns saved for FormId.</summary>
        public class GetCsvRequest
        {
            public string CustomerUsername { get; set; }
            public string FormId { get; set; }
            public bool IsArchived { get; set; }
            public string Query { get; set; }
        }

        public CaseHelper GetCaseHelper(Guid caseId, Guid adminUserId)
        {
            using (EdocContext db = _dbFactory.CreateDbContext())
                return GetCaseHelper(db, caseId, adminUserId);
        }

        public bool HasWritePermission(CasePermissions permissions)
        {
            return (permissions & CasePermissions.Write) == CasePermissions.Write;
        }

        /// <summary>The columns saved for the customer's form, else for all its forms, else all columns.</summary>
        public Task<JsonResult> GetColumns(string customerUsername, string formId)
        {
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                CustomerEntity customer = FindCustomer(db, customerUsername);
                return Task.FromResult(new JsonResult(new JArray(SavedColumns(db, customer.Id, formId))));
            }
        }

        /// <summary>Saves { "columns": [..] } for the customer's form; 400 for a column there is none of.</summary>
        public Task<Result> SaveColumns(JObject columnData, string customerUsername, string formId)
        {
            string[] columns = (columnData?["columns"] as JArray)?.Select(c => (string)c).ToArray();
            if (columns == null || columns.Length == 0 || columns.Any(c => !Columns.Contains(c)))
                return Task.FromResult(new Result(HttpStatusCode.BadRequest, "Ukjent kolonne; kjente kolonner er " + string.Join(", ", Columns) + "."));

            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                CustomerEntity customer = FindCustomer(db, customerUsername);
                CaseColumns saved = db.CaseColumns.SingleOrDefault(c => c.CustomerId == customer.Id && c.FormId == formId);
                if (saved == null)
                {
                    saved = new CaseColumns { Id = Guid.NewGuid(), CustomerId = customer.Id, FormId = formId };
                    db.CaseColumns.Add(saved);
                }
                saved.Columns = new JArray(columns.Cast<object>().ToArray()).ToString(Newtonsoft.Json.Formatting.None);
                db.SaveChanges();
            }
            return Task.FromResult(new Result());
        }

        public Task<Result<string>> GetCaseIdByRefId(string refId)
        {
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                Guid? caseId = (from c in db.Cases
                                join i in db.Instances on c.InstanceId equals i.Id
                                where i.RefId == refId
                                select (Guid?)c.Id).FirstOrDefault();
                return Task.FromResult(caseId == null
                    ? new Result<string>(HttpStatusCode.NotFound, $"Fant ingen sak med referansen {refId}.")
                    : new Result<string>(caseId.Value.ToString()));
            }
        }

        /// <summary>Assigns the case to an admin user who may write at its endpoint.</summary>
        public Task<JsonResult> Assign(Guid caseId, Guid userId, string message, ApiUser apiUser)
        {
            Guid adminUserId = AdminUserIdOf(apiUser);
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                CaseHelper helper = Writable(db, caseId, adminUserId);
                if (!Assignees(db, helper.Status.ParentEndpointId).Any(u => u.Id == userId))
                    throw new ApiException(HttpStatusCode.BadRequest, "Brukeren kan ikke tildeles saken.");

                helper.Case.AssignedAdminUserId = userId;
                AddChange(db, helper.Case, adminUserId, "assigned", message, null);
                db.SaveChanges();
                return Task.FromResult(new JsonResult(CaseJson(db, helper, adminUserId)));
            }
        }

        /// <summary>
        /// Moves the case on by a rule that leaves its status: 409 when the rule leaves another status, 400 when the rule
        /// asks for a message and there is none. The case keeps its assignee only when he may write at the new endpoint;
        /// json may name another ("assigneeId").
        /// </summary>
        public Task<JsonResult> ExecuteRule(JObject json, Guid caseId, Guid ruleId, string message, ApiUser apiUser)
        {
            Guid adminUserId = AdminUserIdOf(apiUser);
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                CaseHelper helper = GetCaseHelper(db, caseId, adminUserId);
                if (!HasWritePermission(helper.Permissions))
                    throw new ApiException(HttpStatusCode.Forbidden, "Du kan ikke behandle saken.");
                FlowRule rule = db.FlowRules.SingleOrDefault(r => r.Id == ruleId)
                                ?? throw new ApiException(HttpStatusCode.NotFound, $"Fant ikke regelen {ruleId}.");
                if (rule.FlowStatusId != helper.Case.FlowStatusId)
                    throw new ApiException(HttpStatusCode.Conflict, $"Regelen '{rule.Name}' gjelder ikke sakens status '{helper.Status.Name}'.");
                if (rule.RequiresMessage && string.IsNullOrWhiteSpace(message))
                    throw new ApiException(HttpStatusCode.BadRequest, $"Regelen '{rule.Name}' krever en melding.");
                FlowStatus to = db.FlowStatuses.SingleOrDefault(s => s.Id == rule.ToFlowStatusId)
                                ?? throw new ApiException(HttpStatusCode.NotFound, $"Fant ikke statusen {rule.ToFlowStatusId}.");

                List<AdminUser> assignees = Assignees(db, to.ParentEndpointId);
                Guid? assigneeId = Guid.TryParse((string)json?["assigneeId"], out Guid named) ? named : helper.Case.AssignedAdminUserId;
                if (assigneeId != null && !assignees.Any(u => u.Id == assigneeId))
                {
                    if (assigneeId != helper.Case.AssignedAdminUserId)
                        throw new ApiException(HttpStatusCode.BadRequest, "Brukeren kan ikke tildeles saken i den nye statusen.");
                    assigneeId = null;
                }

                Guid? from = helper.Case.FlowStatusId;
                helper.Case.FlowStatusId = to.Id;
                helper.Case.FlowStatusChangedOn = _clock.Now;
                helper.Case.AssignedAdminUserId = assigneeId;
                AddChange(db, helper.Case, adminUserId, "status", string.IsNullOrWhiteSpace(message) ? rule.Name : message, from);
                db.SaveChanges();
                Log.Info($"Case {caseId}: rule '{rule.Name}' moved it from {from} to {to.Id}.");
                return Task.FromResult(new JsonResult(CaseJson(db, GetCaseHelper(db, caseId, adminUserId), adminUserId)));
            }
        }

        /// <summary>The forms of the cases the user sees, with their number of cases.</summary>
        public Task<JsonResult> GetTemplates(ApiUser apiUser)
        {
            Guid adminUserId = AdminUserIdOf(apiUser);
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                var forms = Rows(db, adminUserId, null, null)
                    .GroupBy(r => r.Template?.Id)
                    .Where(g => g.Key != null)
                    .Select(g => new JObject(
                        new JProperty("templateId", g.Key),
                        new JProperty("formId", g.First().Template.FormId),
                        new JProperty("name", g.First().Template.Name),
                        new JProperty("count", g.Count())));
                return Task.FromResult(new JsonResult(new JArray(forms)));
            }
        }

        /// <summary>The rules that leave the status.</summary>
        public Task<JsonResult> GetRules(Guid statusId)
        {
            using (EdocContext db = _dbFactory.CreateDbContext())
                return Task.FromResult(new JsonResult(RulesJson(db, statusId)));
        }

        /// <summary>
        /// Starts a case on the customer's workflow form: a new instance in the start status of its workflow, assigned to
        /// the user, who must be able to write there. Answers the reference number of the instance.
        /// </summary>
        public Task<Result<string>> CreateCase(string customerUsername, ApiUser apiUser, string formId)
        {
            Guid adminUserId = AdminUserIdOf(apiUser);
            if (string.IsNullOrWhiteSpace(formId))
                return Task.FromResult(new Result<string>(HttpStatusCode.BadRequest, "Skjema mangler."));

            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                CustomerEntity customer = FindCustomer(db, customerUsername);
                var start = Startable(db, adminUserId).FirstOrDefault(s => s.Subscription.SubscribedByCustomerId == customer.Id && s.Template.FormId == formId);
                if (start == null)
                    return Task.FromResult(new Result<string>(HttpStatusCode.Forbidden, $"Du kan ikke starte en sak på skjemaet {formId}."));
                if (start.Template.CurrentVersionId == Guid.Empty)
                    return Task.FromResult(new Result<string>(HttpStatusCode.BadRequest, $"Skjemaet {formId} har ingen aktiv versjon."));

                var instance = new InstanceEntity
                {
                    Id = Guid.NewGuid(),
                    CustomerId = customer.Id,
                    RefId = NewRefId(db),
                    TemplateVersionId = start.Template.CurrentVersionId,
                    CreatedOn = _clock.Now
                };
                db.Instances.Add(instance);
                OpenCase(db, instance, adminUserId);
                db.SaveChanges();
                return Task.FromResult(new Result<string>(instance.RefId));
            }
        }

        /// <summary>
        /// Opens the case of an instance of a workflow form in the start status of its workflow, assigned to the admin
        /// user who starts it (none for a submitted instance); the caller saves. Null when the form is no workflow form
        /// or the instance has its case already.
        /// </summary>
        public CaseEntity OpenCase(EdocContext db, InstanceEntity instance, Guid? adminUserId)
        {
            if (db.Cases.Any(c => c.InstanceId == instance.Id)) return null;
            var start = (from v in db.TemplateVersions
                         join t in db.Templates on v.TemplateId equals t.Id
                         join sub in db.Subscriptions on t.Id equals sub.TemplateId
                         join p in db.FlowProcesses on sub.FlowProcessId equals (Guid?)p.Id
                         where v.Id == instance.TemplateVersionId && sub.SubscribedByCustomerId == instance.CustomerId && p.StartFlowStatusId != null
                         select new { t.Name, p.StartFlowStatusId }).FirstOrDefault();
            if (start == null) return null;

            DateTime now = _clock.Now;
            var @case = new CaseEntity
            {
                Id = Guid.NewGuid(),
                InstanceId = instance.Id,
                FlowStatusId = start.StartFlowStatusId,
                FlowStatusChangedOn = now,
                CreatedOn = now,
                AssignedAdminUserId = adminUserId,
                Title = start.Name
            };
            db.Cases.Add(@case);
            db.CaseChanges.Add(new CaseChange { Id = Guid.NewGuid(), CaseId = @case.Id, AdminUserId = adminUserId, Type = "created", ToFlowStatusId = @case.FlowStatusId, CreatedOn = now });
            return @case;
        }

        /// <summary>The workflow forms the user can start a case on.</summary>
        public Task<JsonResult> GetStartableTemplates(ApiUser apiUser)
        {
            Guid adminUserId = AdminUserIdOf(apiUser);
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                var customers = db.Customers.ToDictionary(c => c.Id, c => c.Username);
                var forms = Startable(db, adminUserId).Select(s => new JObject(
                    new JProperty("templateId", s.Template.Id),
                    new JProperty("formId", s.Template.FormId),
                    new JProperty("name", s.Template.Name),
                    new JProperty("customerUsername", customers.TryGetValue(s.Subscription.SubscribedByCustomerId, out string name) ? name : null)));
                return Task.FromResult(new JsonResult(new JArray(forms)));
            }
        }

        /// <summary>The admin users who may write at the endpoint the case is at.</summary>
        public Task<JsonResult> GetAvailableAssignee(Guid caseId)
        {
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                CaseEntity @case = db.Cases.SingleOrDefault(c => c.Id == caseId) ?? throw NoCase(caseId);
                FlowStatus status = db.FlowStatuses.SingleOrDefault(s => s.Id == @case.FlowStatusId);
                List<AdminUser> users = status == null ? new List<AdminUser>() : Assignees(db, status.ParentEndpointId);
                return Task.FromResult(new JsonResult(new JArray(users.Select(UserJson))));
            }
        }

        /// <summary>The months the user's cases were made in, newest first, with their number of cases.</summary>
        public Task<JsonResult> GetPeriods(ApiUser apiUser)
        {
            Guid adminUserId = AdminUserIdOf(apiUser);
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                var periods = Rows(db, adminUserId, null, null)
                    .GroupBy(r => new { r.Case.CreatedOn.Year, r.Case.CreatedOn.Month })
                    .OrderByDescending(g => g.Key.Year).ThenByDescending(g => g.Key.Month)
                    .Select(g => new JObject(new JProperty("year", g.Key.Year), new JProperty("month", g.Key.Month), new JProperty("count", g.Count())));
                return Task.FromResult(new JsonResult(new JArray(periods)));
            }
        }

        /// <summary>The open (or with archived, the closing) statuses of the user's workflows, with their number of the user's cases.</summary>
        public Task<JsonResult> GetStatuses(ApiUser apiUser, bool archived)
        {
            Guid adminUserId = AdminUserIdOf(apiUser);
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                List<Guid> processIds = ProcessIds(db, adminUserId);
                List<CaseRow> rows = Rows(db, adminUserId, null, archived);
                var statuses = (from s in db.FlowStatuses
                                join e in db.FlowEndpoints on s.ParentEndpointId equals e.Id
                                where processIds.Contains(e.FlowProcessId) && s.IsArchived == archived
                                select new { s, e }).ToList()
                               .OrderBy(x => x.s.Name)
                               .Select(x => new JObject(
                                   new JProperty("id", x.s.Id),
                                   new JProperty("name", x.s.Name),
                                   new JProperty("endpoint", x.e.Name),
                                   new JProperty("isLocked", x.s.IsLocked),
                                   new JProperty("isArchived", x.s.IsArchived),
                                   new JProperty("count", rows.Count(r => r.Status.Id == x.s.Id))));
                return Task.FromResult(new JsonResult(new JArray(statuses)));
            }
        }

        /// <summary>The customer's open (or archived) cases that the user sees, newest first.</summary>
        public Task<JsonResult> GetCases(string customerUsername, ApiUser apiUser, bool archived)
        {
            Guid adminUserId = AdminUserIdOf(apiUser);
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                CustomerEntity customer = FindCustomer(db, customerUsername);
                return Task.FromResult(new JsonResult(new JArray(Rows(db, adminUserId, customer.Id, archived).Select(RowJson))));
            }
        }

        /// <summary>Sends a message to the applicant: kept with the case, and mailed when the case has an address.</summary>
        public Task<JsonResult> AddMessage(AddMessageRequest message, ApiUser apiUser)
        {
            Guid adminUserId = AdminUserIdOf(apiUser);
            if (string.IsNullOrWhiteSpace(message?.Message))
                throw new ApiException(HttpStatusCode.BadRequest, "Meldingen er tom.");
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                CaseHelper helper = Writable(db, message.CaseId, adminUserId);
                db.CaseMessages.Add(new CaseMessage
                {
                    Id = Guid.NewGuid(),
                    CaseId = helper.Case.Id,
                    AdminUserId = adminUserId,
                    IsFromCaseAdmin = true,
                    Message = message.Message,
                    CreatedOn = _clock.Now
                });
                AddChange(db, helper.Case, adminUserId, "message", null, null);
                db.SaveChanges();
                Mail(helper, message.Message);
                return Task.FromResult(new JsonResult(MessagesJson(db, helper.Case.Id)));
            }
        }

        /// <summary>An internal note on the case, seen by its handlers only.</summary>
        public Task<JsonResult> AddNote(AddNoteRequest note, ApiUser apiUser)
        {
            Guid adminUserId = AdminUserIdOf(apiUser);
            if (string.IsNullOrWhiteSpace(note?.Text))
                throw new ApiException(HttpStatusCode.BadRequest, "Notatet er tomt.");
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                CaseHelper helper = Readable(db, note.CaseId, adminUserId);
                db.CaseNotes.Add(new CaseNote { Id = Guid.NewGuid(), CaseId = helper.Case.Id, AdminUserId = adminUserId, Text = note.Text, CreatedOn = _clock.Now });
                db.SaveChanges();
                return Task.FromResult(new JsonResult(NotesJson(db, helper.Case.Id)));
            }
        }

        /// <summary>Deletes a note; only its writer may.</summary>
        public Task<JsonResult> DeleteNote(Guid noteId, ApiUser apiUser)
        {
            Guid adminUserId = AdminUserIdOf(apiUser);
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                CaseNote note = OwnNote(db, noteId, adminUserId);
                db.CaseNotes.Remove(note);
                db.SaveChanges();
                return Task.FromResult(new JsonResult(NotesJson(db, note.CaseId)));
            }
        }

        /// <summary>Changes the text of a note; only its writer may.</summary>
        public Task<JsonResult> UpdateNote(EditNoteRequest request, ApiUser apiUser)
        {
            Guid adminUserId = AdminUserIdOf(apiUser);
            if (string.IsNullOrWhiteSpace(request?.Text))
                throw new ApiException(HttpStatusCode.BadRequest, "Notatet er tomt.");
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                CaseNote note = OwnNote(db, request.NoteId, adminUserId);
                note.Text = request.Text;
                note.UpdatedOn = _clock.Now;
                db.SaveChanges();
                return Task.FromResult(new JsonResult(NotesJson(db, note.CaseId)));
            }
        }

        /// <summary>Changes the title and the applicant's address of the case.</summary>
        public Task<JsonResult> EditCase(EditCaseRequest request, ApiUser apiUser)
        {
            Guid adminUserId = AdminUserIdOf(apiUser);
            if (request == null)
                throw new ApiException(HttpStatusCode.BadRequest, "Saken mangler.");
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                CaseHelper helper = Writable(db, request.CaseId, adminUserId);
                helper.Case.Title = request.Title;
                helper.Case.Email = request.Email;
                AddChange(db, helper.Case, adminUserId, "edited", null, null);
                db.SaveChanges();
                return Task.FromResult(new JsonResult(CaseJson(db, helper, adminUserId)));
            }
        }

        /// <summary>The history of the case, oldest first.</summary>
        public Task<JsonResult> GetChanges(Guid caseId, ApiUser apiUser)
        {
            Guid adminUserId = AdminUserIdOf(apiUser);
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                Readable(db, caseId, adminUserId);
                Dictionary<Guid, string> statuses = db.FlowStatuses.ToDictionary(s => s.Id, s => s.Name);
                Dictionary<Guid, AdminUser> users = db.AdminUsers.ToDictionary(u => u.Id);
                string StatusName(Guid? id) => id != null && statuses.TryGetValue(id.Value, out string name) ? name : null;
                var changes = db.CaseChanges.Where(c => c.CaseId == caseId).ToList().OrderBy(c => c.CreatedOn).Select(c => new JObject(
                    new JProperty("id", c.Id),
                    new JProperty("type", c.Type),
                    new JProperty("text", c.Text),
                    new JProperty("adminUser", UserName(users, c.AdminUserId)),
                    new JProperty("fromStatus", StatusName(c.FromFlowStatusId)),
                    new JProperty("toStatus", StatusName(c.ToFlowStatusId)),
                    new JProperty("createdOn", c.CreatedOn)));
                return Task.FromResult(new JsonResult(new JArray(changes)));
            }
        }

        public Task<JsonResult> GetNotes(Guid caseId, ApiUser apiUser)
        {
            Guid adminUserId = AdminUserIdOf(apiUser);
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                Readable(db, caseId, adminUserId);
                return Task.FromResult(new JsonResult(NotesJson(db, caseId)));
            }
        }

        public Task<JsonResult> GetMessages(Guid caseId, ApiUser apiUser)
        {
            Guid adminUserId = AdminUserIdOf(apiUser);
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                Readable(db, caseId, adminUserId);
                return Task.FromResult(new JsonResult(MessagesJson(db, caseId)));
            }
        }

        /// <summary>The case as listed, with what the user may do and the rules that leave its status.</summary>
        public Task<JsonResult> GetCase(Guid caseId, ApiUser apiUser)
        {
            Guid adminUserId = AdminUserIdOf(apiUser);
            using (EdocContext db = _dbFactory.CreateDbContext())
                return Task.FromResult(new JsonResult(CaseJson(db, Readable(db, caseId, adminUserId), adminUserId)));
        }

        /// <summary>The customer's cases the user sees whose reference number, title, form or assignee holds the query.</summary>
        public Task<JsonResult> Search(string query, string customerUsername, ApiUser apiUser, bool isArchived)
        {
            Guid adminUserId = AdminUserIdOf(apiUser);
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                CustomerEntity customer = FindCustomer(db, customerUsername);
                return Task.FromResult(new JsonResult(new JArray(Rows(db, adminUserId, customer.Id, isArchived).Where(r => r.Matches(query)).Select(RowJson))));
            }
        }

        /// <summary>The cases of the list (see <see cref="GetCsvRequest"/>) as CSV: the saved columns, separated by ';'.</summary>
        public Task<AttachmentResult<string>> GetCsv(GetCsvRequest request, ApiUser apiUser)
        {
            Guid adminUserId = AdminUserIdOf(apiUser);
            if (request == null)
                throw new ApiException(HttpStatusCode.BadRequest, "Forespørselen mangler.");
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                CustomerEntity customer = FindCustomer(db, request.CustomerUsername);
                string[] columns = SavedColumns(db, customer.Id, request.FormId);
                var csv = new StringBuilder();
                csv.Append(string.Join(";", columns)).Append("\r\n");
                foreach (CaseRow row in Rows(db, adminUserId, customer.Id, request.IsArchived)
                             .Where(r => (request.FormId == null || r.Template?.FormId == request.FormId) && r.Matches(request.Query)))
                {
                    JObject json = RowJson(row);
                    csv.Append(string.Join(";", columns.Select(c => CsvValue(json[c])))).Append("\r\n");
                }
                return Task.FromResult(new AttachmentResult<string>(csv.ToString(), "saker.csv", "text/csv"));
            }
        }

        private CaseHelper GetCaseHelper(EdocContext db, Guid caseId, Guid adminUserId)
        {
            CaseEntity @case = db.Cases.SingleOrDefault(c => c.Id == caseId) ?? throw NoCase(caseId);
            var helper = new CaseHelper
            {
                Case = @case,
                Instance = db.Instances.SingleOrDefault(i => i.Id == @case.InstanceId),
                Status = db.FlowStatuses.SingleOrDefault(s => s.Id == @case.FlowStatusId) ?? new FlowStatus()
            };
            helper.Endpoint = db.FlowEndpoints.SingleOrDefault(e => e.Id == helper.Status.ParentEndpointId);
            if (helper.Endpoint == null) return helper;

            Guid processId = helper.Endpoint.FlowProcessId;
            List<AdminUserOnFlowEndpoint> memberships = (from m in db.AdminUsersOnFlowEndpoint
                                                         join e in db.FlowEndpoints on m.FlowEndpointId equals e.Id
                                                         where m.AdminUserId == adminUserId && e.FlowProcessId == processId
                                                         select m).ToList();
            if (memberships.Count > 0) helper.Permissions = CasePermissions.Read;
            AdminUserOnFlowEndpoint here = memberships.FirstOrDefault(m => m.FlowEndpointId == helper.Endpoint.Id);
            if (here != null) helper.Permissions |= here.Permissions;
            return helper;
        }

        private CaseHelper Readable(EdocContext db, Guid caseId, Guid adminUserId)
        {
            CaseHelper helper = GetCaseHelper(db, caseId, adminUserId);
            if (helper.Permissions == CasePermissions.None)
                throw new ApiException(HttpStatusCode.Forbidden, "Du har ikke tilgang til saken.");
            return helper;
        }

        private CaseHelper Writable(EdocContext db, Guid caseId, Guid adminUserId)
        {
            CaseHelper helper = Readable(db, caseId, adminUserId);
            if (!HasWritePermission(helper.Permissions))
                throw new ApiException(HttpStatusCode.Forbidden, "Du kan ikke behandle saken.");
            if (helper.Status.IsLocked)
                throw new ApiException(HttpStatusCode.Conflict, $"Saken er låst i statusen '{helper.Status.Name}'.");
            return helper;
        }

        private static Guid AdminUserIdOf(ApiUser apiUser)
        {
            if (!Guid.TryParse(apiUser?.AdminUserId, out Guid id))
                throw new ApiException(HttpStatusCode.Forbidden, "Kun for saksbehandlere.");
            return id;
        }

        private static ApiException NoCase(Guid caseId)
        {
            return new ApiException(HttpStatusCode.NotFound, $"Fant ikke saken {caseId}.");
        }

        private static CustomerEntity FindCustomer(EdocContext db, string customerUsername)
        {
            return db.Customers.SingleOrDefault(c => c.Username == customerUsername)
                   ?? throw new ApiException(HttpStatusCode.NotFound, $"Fant ikke kunden {customerUsername}.");
        }

        private static CaseNote OwnNote(EdocContext db, Guid noteId, Guid adminUserId)
        {
            CaseNote note = db.CaseNotes.SingleOrDefault(n => n.Id == noteId)
                            ?? throw new ApiException(HttpStatusCode.NotFound, $"Fant ikke notatet {noteId}.");
            if (note.AdminUserId != adminUserId)
                throw new ApiException(HttpStatusCode.Forbidden, "Bare den som skrev notatet kan endre det.");
            return note;
        }

        private static string[] SavedColumns(EdocContext db, Guid customerId, string formId)
        {
            CaseColumns saved = db.CaseColumns.Where(c => c.CustomerId == customerId && (c.FormId == formId || c.FormId == null))
                .ToList().OrderBy(c => c.FormId == null).FirstOrDefault();
            return saved == null ? Columns : JArray.Parse(saved.Columns).Select(c => (string)c).ToArray();
        }

        private static List<Guid> ProcessIds(EdocContext db, Guid adminUserId)
        {
            return (from m in db.AdminUsersOnFlowEndpoint
                    join e in db.FlowEndpoints on m.FlowEndpointId equals e.Id
                    where m.AdminUserId == adminUserId
                    select e.FlowProcessId).Distinct().ToList();
        }

        /// <summary>The admin users who may write at the endpoint.</summary>
        private static List<AdminUser> Assignees(EdocContext db, Guid endpointId)
        {
            return (from m in db.AdminUsersOnFlowEndpoint
                    join u in db.AdminUsers on m.AdminUserId equals u.Id
                    where m.FlowEndpointId == endpointId && (m.Permissions & CasePermissions.Write) == CasePermissions.Write
                    select u).ToList().OrderBy(u => u.DisplayName).ToList();
        }

        private sealed class StartableForm
        {
            public Subscription Subscription;
            public TemplateEntity Template;
            public FlowStatus Status;
        }

        /// <summary>The workflow forms whose start status lies at an endpoint where the user may write.</summary>
        private static List<StartableForm> Startable(EdocContext db, Guid adminUserId)
        {
            return (from sub in db.Subscriptions
                    join t in db.Templates on sub.TemplateId equals t.Id
                    join p in db.FlowProcesses on sub.FlowProcessId equals (Guid?)p.Id
                    join s in db.FlowStatuses on p.StartFlowStatusId equals (Guid?)s.Id
                    join m in db.AdminUsersOnFlowEndpoint on s.ParentEndpointId equals m.FlowEndpointId
                    where m.AdminUserId == adminUserId && (m.Permissions & CasePermissions.Write) == CasePermissions.Write
                    select new { sub, t, s }).ToList()
                   .Select(x => new StartableForm { Subscription = x.sub, Template = x.t, Status = x.s })
                   .OrderBy(x => x.Template.Name).ToList();
        }

        private sealed class CaseRow
        {
            public CaseEntity Case;
            public InstanceEntity Instance;
            public FlowStatus Status;
            public FlowEndpoint Endpoint;
            public TemplateEntity Template;
            public AdminUser Assignee;

            public bool Matches(string query)
            {
                if (string.IsNullOrWhiteSpace(query)) return true;
                return new[] { Instance.RefId, Case.Title, Template?.FormId, Template?.Name, Assignee?.DisplayName }
                    .Any(v => v != null && v.IndexOf(query.Trim(), StringComparison.OrdinalIgnoreCase) >= 0);
            }
        }

        /// <summary>The cases of the workflows where the user handles some endpoint, of the customer and archived or not when given, newest first.</summary>
        private static List<CaseRow> Rows(EdocContext db, Guid adminUserId, Guid? customerId, bool? archived)
        {
            List<Guid> processIds = ProcessIds(db, adminUserId);
            var found = (from c in db.Cases
                         join s in db.FlowStatuses on c.FlowStatusId equals (Guid?)s.Id
                         join e in db.FlowEndpoints on s.ParentEndpointId equals e.Id
                         join i in db.Instances on c.InstanceId equals i.Id
                         where processIds.Contains(e.FlowProcessId)
                               && (customerId == null || i.CustomerId == customerId)
                               && (archived == null || s.IsArchived == archived)
                         select new { c, s, e, i }).ToList();

            List<Guid> versionIds = found.Select(x => x.i.TemplateVersionId).Distinct().ToList();
            var templates = (from v in db.TemplateVersions
                             join t in db.Templates on v.TemplateId equals t.Id
                             where versionIds.Contains(v.Id)
                             select new { v.Id, t }).ToList().ToDictionary(x => x.Id, x => x.t);
            Dictionary<Guid, AdminUser> users = db.AdminUsers.ToDictionary(u => u.Id);
            return found.Select(x => new CaseRow
            {
                Case = x.c,
                Instance = x.i,
                Status = x.s,
                Endpoint = x.e,
                Template = templates.TryGetValue(x.i.TemplateVersionId, out TemplateEntity t) ? t : null,
                Assignee = x.c.AssignedAdminUserId != null && users.TryGetValue(x.c.AssignedAdminUserId.Value, out AdminUser u) ? u : null
            }).OrderByDescending(r => r.Case.CreatedOn).ToList();
        }

        private static JObject RowJson(CaseRow row)
        {
            return new JObject(
                new JProperty("id", row.Case.Id),
                new JProperty("refId", row.Instance?.RefId),
                new JProperty("title", row.Case.Title),
                new JProperty("formId", row.Template?.FormId),
                new JProperty("form", row.Template?.Name),
                new JProperty("statusId", row.Status?.Id),
                new JProperty("status", row.Status?.Name),
                new JProperty("endpoint", row.Endpoint?.Name),
                new JProperty("assigneeId", row.Case.AssignedAdminUserId),
                new JProperty("assignee", row.Assignee?.DisplayName),
                new JProperty("isLocked", row.Status?.IsLocked ?? false),
                new JProperty("isArchived", row.Status?.IsArchived ?? false),
                new JProperty("createdOn", row.Case.CreatedOn),
                new JProperty("statusChangedOn", row.Case.FlowStatusChangedOn));
        }

        private static JObject CaseJson(EdocContext db, CaseHelper helper, Guid adminUserId)
        {
            TemplateEntity template = (from v in db.TemplateVersions
                                       join t in db.Templates on v.TemplateId equals t.Id
                                       where helper.Instance != null && v.Id == helper.Instance.TemplateVersionId
                                       select t).FirstOrDefault();
            AdminUser assignee = db.AdminUsers.SingleOrDefault(u => u.Id == helper.Case.AssignedAdminUserId);
            JObject json = RowJson(new CaseRow
            {
                Case = helper.Case,
                Instance = helper.Instance,
                Status = helper.Status,
                Endpoint = helper.Endpoint,
                Template = template,
                Assignee = assignee
            });
            json["email"] = helper.Case.Email;
            json["canRead"] = helper.Permissions != CasePermissions.None;
            json["canWrite"] = (helper.Permissions & CasePermissions.Write) == CasePermissions.Write && !helper.Status.IsLocked;
            json["rules"] = (helper.Permissions & CasePermissions.Write) == CasePermissions.Write ? RulesJson(db, helper.Status.Id) : new JArray();
            return json;
        }

        private static JArray RulesJson(EdocContext db, Guid statusId)
        {
            var rules = (from r in db.FlowRules
                         join s in db.FlowStatuses on r.ToFlowStatusId equals s.Id
                         where r.FlowStatusId == statusId
                         select new { r, s }).ToList()
                        .OrderBy(x => x.r.Name)
                        .Select(x => new JObject(
                            new JProperty("id", x.r.Id),
                            new JProperty("name", x.r.Name),
                            new JProperty("toStatusId", x.s.Id),
                            new JProperty("toStatus", x.s.Name),
                            new JProperty("requiresMessage", x.r.RequiresMessage)));
            return new JArray(rules);
        }

        private static JArray NotesJson(EdocContext db, Guid caseId)
        {
            Dictionary<Guid, AdminUser> users = db.AdminUsers.ToDictionary(u => u.Id);
            return new JArray(db.CaseNotes.Where(n => n.CaseId == caseId).ToList().OrderBy(n => n.CreatedOn).Select(n => new JObject(
                new JProperty("id", n.Id),
                new JProperty("text", n.Text),
                new JProperty("adminUserId", n.AdminUserId),
                new JProperty("adminUser", UserName(users, n.AdminUserId)),
                new JProperty("createdOn", n.CreatedOn),
                new JProperty("updatedOn", n.UpdatedOn))));
        }

        private static JArray MessagesJson(EdocContext db, Guid caseId)
        {
            Dictionary<Guid, AdminUser> users = db.AdminUsers.ToDictionary(u => u.Id);
            return new JArray(db.CaseMessages.Where(m => m.CaseId == caseId).ToList().OrderBy(m => m.CreatedOn).Select(m => new JObject(
                new JProperty("id", m.Id),
                new JProperty("message", m.Message),
                new JProperty("isFromCaseAdmin", m.IsFromCaseAdmin),
                new JProperty("adminUser", UserName(users, m.AdminUserId)),
                new JProperty("createdOn", m.CreatedOn))));
        }

        private static JObject UserJson(AdminUser user)
        {
            return new JObject(new JProperty("id", user.Id), new JProperty("displayName", user.DisplayName), new JProperty("email", user.Email));
        }

        private static string UserName(Dictionary<Guid, AdminUser> users, Guid? id)
        {
            return id != null && users.TryGetValue(id.Value, out AdminUser user) ? user.DisplayName : null;
        }

        private void AddChange(EdocContext db, CaseEntity @case, Guid adminUserId, string type, string text, Guid? fromStatusId)
        {
            db.CaseChanges.Add(new CaseChange
            {
                Id = Guid.NewGuid(),
                CaseId = @case.Id,
                AdminUserId = adminUserId,
                Type = type,
                Text = text,
                FromFlowStatusId = type == "status" ? fromStatusId : null,
                ToFlowStatusId = type == "status" || type == "created" ? @case.FlowStatusId : null,
                CreatedOn = _clock.Now
            });
        }

        /// <summary>Mails the message to the case's address, the reference number in the subject so that a reply finds the case again.</summary>
        private void Mail(CaseHelper helper, string message)
        {
            string host = _configurationSettings.SmtpHost;
            if (string.IsNullOrWhiteSpace(helper.Case.Email) || string.IsNullOrWhiteSpace(host)) return;
            try
            {
                var mail = new MailMessage
                {
                    From = new MailAddress("noreply@forms-portal.example", "forms-portal.example"),
                    Subject = $"Melding om saken din [{helper.Instance?.RefId}]",
                    Body = message
                };
                if (_configurationSettings.CaseImapUsername?.Contains("@") == true)
                    mail.ReplyToList.Add(new MailAddress(_configurationSettings.CaseImapUsername));
                mail.To.Add(new MailAddress(helper.Case.Email));
                using (var smtp = new SmtpClient(host))
                    smtp.Send(mail);
            }
            catch (Exception ex)
            {
                Log.Error($"Message on case {helper.Case.Id} not mailed: {ex.Message}", ex);
            }
        }

        private static string NewRefId(EdocContext db)
        {
            while (true)
            {
                string refId = Instance.InstanceHandler.NewReferenceNumber();
                if (!db.Instances.Any(i => i.RefId == refId)) return refId;
            }
        }

        private static string CsvValue(JToken token)
        {
            string value = token == null || token.Type == JTokenType.Null ? string.Empty
                : token.Type == JTokenType.Date ? ((DateTime)token).ToString("yyyy-MM-dd HH:mm") : (string)token;
            return value.IndexOfAny(new[] { ';', '"', '\r', '\n' }) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
        }
    }
}
