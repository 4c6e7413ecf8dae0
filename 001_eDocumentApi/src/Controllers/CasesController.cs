/*
 * Exposes the case-handling HTTP endpoints and splits the work between two services. CasesHandler
 * covers case data such as columns, notes, messages, rules and CSV export, and IInstanceApi covers
 * drafting, resuming and saving the form instance behind a case. Every action is a thin
 * pass-through that binds route, query or body values and, for most, the caller as
 * ApiUser.FromPrincipal(User), built from the principal that ApiFilter attaches. Routes that start
 * with a customer segment name the customer explicitly, while the rest act on ids such as caseId
 * or statusId. CacheControl(false) marks responses as non-cacheable.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using eDocument.Core.Web;
using eDocument.Core.Web.Filters;
using eDocument.Api.Core.Handlers;
using eDocument.Api.Core.Handlers.Case;
using eDocument.Api.Core.Handlers.Instance;
using eDocument.Api.Filters;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Controllers
{
    [CacheControl(false)]
    [ApiFilter]
    [TokenFilterConfig(true)]
    public class CasesController : ApiController
    {
        private readonly IInstanceApi _instanceApi;
        private readonly CasesHandler _casesHandler;

        public CasesController(IInstanceApi instanceApi, CasesHandler casesHandler)
        {
            _instanceApi = instanceApi;
            _casesHandler = casesHandler;
        }

        [HttpGet]
        [Route("{customerUsername}/case/columns")]
        public Task<JsonResult> GetColumns(string customerUsername, string formId = null)
        {
            // formId defaults to null when the query string omits it, and the handler receives
            // that null.
            return _casesHandler.GetColumns(customerUsername, formId);
        }

        [HttpPost]
        [Route("{customerUsername}/case/columns/{formId}")]
        public Task<Result> SaveColumns([FromBody] JObject columnData, string customerUsername, string formId)
        {
            return _casesHandler.SaveColumns(columnData, customerUsername, formId);
        }

        [AcceptVerbs("GET", "POST")]
        [Route("{customerId}/case/pdfDraft")]
        public Task<AttachmentResult<byte[]>> GetPdfDraft([FromBody] JObject json, string customerId)
        {
            // Accepts both GET and POST, and forwards the JSON body unchanged together with the
            // customerId route segment.
            return _instanceApi.GetInstancePdf(customerId, ApiUser.FromPrincipal(User), json);
        }

        [HttpGet]
        [Route("case/getCaseId")]
        public Task<Result<string>> GetCaseIdByRefId(string refId)
        {
            // Takes no customer or user, and refId comes from the query string.
            return _casesHandler.GetCaseIdByRefId(refId);
        }

        [HttpPost]
        [Route("{customerUsername}/case/resume/{refId}")]
        public Task<ResumeInstanceHandler.Result> ResumeInstance([FromBody] JObject resumeData, string customerUsername, string refId)
        {
            // The options mark the resume as admin and carry the request body as the resume data.
            return _instanceApi.ResumeInstance(customerUsername, refId, ApiUser.FromPrincipal(User), new ResumeInstanceHandler.Options() {ResumeData = resumeData, IsAdmin = true});
        }

        [HttpPost]
        [Route("{customerId}/case/save")]
        public Task<SaveInstanceHandler.Result> Save([FromBody] JObject jsonModel, string customerId)
        {
            // Saves through the same instance API, with IsAdmin set to true in the options.
            return _instanceApi.SaveInstance(customerId, ApiUser.FromPrincipal(User), jsonModel, new SaveInstanceHandler.Options { IsAdmin = true});
        }

        [HttpPost]
        [Route("case/user/assign")]
        public Task<JsonResult> Assign(Guid caseId, Guid userId, [FromBody] string message)
        {
            // caseId and userId bind from the query string, while the message is the raw JSON
            // string body, for example "Please review".
            return _casesHandler.Assign(caseId, userId, message, ApiUser.FromPrincipal(User));
        }

        [HttpPost]
        [Route("case/rule/execute")]
        public Task<JsonResult> ExecuteRule([FromBody] JObject json, Guid caseId, Guid ruleId, string message)
        {
            // The JSON body is forwarded together with caseId, ruleId and message, which come from
            // the query string.
            return _casesHandler.ExecuteRule(json, caseId, ruleId, message, ApiUser.FromPrincipal(User));
        }

        [HttpGet]
        [Route("case/forms")]
        public Task<JsonResult> GetTemplates()
        {
            return _casesHandler.GetTemplates(ApiUser.FromPrincipal(User));
        }

        [HttpGet]
        [Route("case/rules/{statusId}")]
        public Task<JsonResult> GetRules(Guid statusId)
        {
            // Rules are looked up by status id alone, without the caller.
            return _casesHandler.GetRules(statusId);
        }

        [HttpGet]
        [Route("{customerUsername}/case/create")]
        public Task<Result<string>> CreateCase(string customerUsername, string formId = null)
        {
            // formId is optional in the query string and reaches the handler as null when it is
            // absent.
            return _casesHandler.CreateCase(customerUsername, ApiUser.FromPrincipal(User), formId);
        }

        [HttpGet]
        [Route("case/startableTemplates")]
        public Task<JsonResult> GetStartableTemplates()
        {
            return _casesHandler.GetStartableTemplates(ApiUser.FromPrincipal(User));
        }

        [HttpGet]
        [Route("case/availableAssignee/{caseId}")]
        public Task<JsonResult> GetAvailableAssignee(Guid caseId)
        {
            // No user is passed, so the handler works from caseId only.
            return _casesHandler.GetAvailableAssignee(caseId);
        }

        [HttpGet]
        [Route("case/periods")]
        public Task<JsonResult> GetPeriods()
        {
            return _casesHandler.GetPeriods(ApiUser.FromPrincipal(User));
        }

        [HttpGet]
        [Route("case/statuses")]
        public Task<JsonResult> GetStatuses(bool archived = false)
        {
            // archived stays false unless the query string sets it.
            return _casesHandler.GetStatuses(ApiUser.FromPrincipal(User), archived);
        }

        [HttpGet]
        [Route("{customerUsername}/case/cases")]
        public Task<JsonResult> GetCases(string customerUsername, bool archived = false)
        {
            // Uses the same archived default as GetStatuses, scoped to the customer named in the
            // route.
            return _casesHandler.GetCases(customerUsername, ApiUser.FromPrincipal(User), archived);
        }

        [HttpPost]
        [Route("case/message/add")]
        public Task<JsonResult> AddMessage([FromBody] CasesHandler.AddMessageRequest message)
        {
            // The request type binds from the JSON body, and the caller is passed alongside it.
            return _casesHandler.AddMessage(message, ApiUser.FromPrincipal(User));
        }

        [HttpPost]
        [Route("case/note/add")]
        public Task<JsonResult> AddNote([FromBody] CasesHandler.AddNoteRequest note)
        {
            return _casesHandler.AddNote(note, ApiUser.FromPrincipal(User));
        }

        [HttpDelete]
        [Route("case/note/{noteId}")]
        public Task<JsonResult> DeleteNote(Guid noteId)
        {
            return _casesHandler.DeleteNote(noteId, ApiUser.FromPrincipal(User));
        }

        [HttpPut]
        [Route("case/note")]
        public Task<JsonResult> UpdateNote(CasesHandler.EditNoteRequest request)
        {
            // No [FromBody] is needed here, because Web API binds complex parameter types from the
            // request body by default, as it does for EditCase and GetCsv.
            return _casesHandler.UpdateNote(request, ApiUser.FromPrincipal(User));
        }

        [HttpPut]
        [Route("case/edit")]
        public Task<JsonResult> EditCase(CasesHandler.EditCaseRequest request)
        {
            return _casesHandler.EditCase(request, ApiUser.FromPrincipal(User));
        }

        [HttpGet]
        [Route("case/change/{caseId}")]
        public Task<JsonResult> GetChanges(Guid caseId)
        {
            return _casesHandler.GetChanges(caseId, ApiUser.FromPrincipal(User));
        }

        [HttpGet]
        [Route("case/note/{caseId}")]
        public Task<JsonResult> GetNotes(Guid caseId)
        {
            return _casesHandler.GetNotes(caseId, ApiUser.FromPrincipal(User));
        }

        [HttpGet]
        [Route("case/message/{caseId}")]
        public Task<JsonResult> GetMessages(Guid caseId)
        {
            return _casesHandler.GetMessages(caseId, ApiUser.FromPrincipal(User));
        }

        [HttpGet]
        [Route("case/details")]
        public Task<JsonResult> GetCase(Guid caseId)
        {
            return _casesHandler.GetCase(caseId, ApiUser.FromPrincipal(User));
        }

        [HttpGet]
        [Route("{customerUsername}/case/search")]
        public Task<JsonResult> Search(string query, string customerUsername, bool isArchived = false)
        {
            // query and isArchived come from the query string, and isArchived is false unless it
            // is given.
            return _casesHandler.Search(query, customerUsername, ApiUser.FromPrincipal(User), isArchived);
        }

        [HttpPost]
        [Route("case/csv")]
        public Task<AttachmentResult<string>> GetCsv(CasesHandler.GetCsvRequest request)
        {
            // Returns the CSV text wrapped in an AttachmentResult of string.
            return _casesHandler.GetCsv(request, ApiUser.FromPrincipal(User));
        }
    }
}
