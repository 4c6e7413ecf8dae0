/*
 * Exposes form-value operations on a customer's document model over HTTP, with each action a thin
 * pass-through that returns the injected ModelApi's task unchanged. Most actions are POSTs that
 * take the current model as a JSON body plus route and query parameters, and their optional
 * containerId and isPreview default to null and false. Only AddRow and Prefill also pass the
 * caller's identity, built from the request principal. Autocomplete is the lone GET and has no
 * body. Caching is disabled and ApiFilter applies to every action.
 */
using System.Threading.Tasks;
using eDocument.Api.Core.Handlers;
using eDocument.Api.Core.Handlers.Model;
using eDocument.Api.Filters;
using eDocument.Core;
using eDocument.Core.Web;
using Newtonsoft.Json.Linq;
using System.Web.Http;

namespace eDocument.Api.Controllers
{
    [CacheControl(false)]
    [ApiFilter]
    public class ValuesController : ApiController
    {
        /// <summary>
        /// Supplied by the constructor and the controller's only state, so all real behaviour lives
        /// in ModelApi.
        /// </summary>
        private readonly ModelApi _api;

        public ValuesController(ModelApi api)
        {
            _api = api;
        }

        [HttpPost]
        [Route("{customerUsername}/values/validate/{fieldId}")]
        public Task<JsonResult> Validate(
            [FromBody] JObject jsonModel,
            string customerUsername,
            string fieldId,
            string containerId = null,
            bool isPreview = false)
        {
            // fieldId is bound from the route, while containerId and isPreview are bound from the
            // query string when present.
            return _api.Validate(jsonModel, customerUsername, fieldId, containerId, isPreview);
        }

        [HttpPost]
        [Route("{customerUsername}/values/addRow/{rowContainerId}")]
        public Task<AddRowHandler.Result> AddRow(
            [FromBody] JObject jsonModel,
            string customerUsername,
            string rowContainerId,
            string containerId = null,
            bool isPreview = false,
            string taskId = null)
        {
            // Unlike Validate, this passes the caller's identity and an optional taskId through to
            // ModelApi.
            return _api.AddRow(ApiUser.FromPrincipal(User), jsonModel, customerUsername, rowContainerId, containerId, isPreview, taskId);
        }

        [HttpPost]
        [Route("{customerUsername}/values/addGroup/{sectionGroupId}")]
        public Task<JsonResult> AddGroup(
            [FromBody] JObject jsonModel,
            string customerUsername,
            string sectionGroupId,
            string containerId = null,
            bool isPreview = false)
        {
            return _api.AddGroup(jsonModel, customerUsername, sectionGroupId, containerId, isPreview);
        }

        [HttpPost]
        [Route("{customerUsername}/values/removeGroup/{sectionGroupId}")]
        public Task<JsonResult> RemoveGroup(
            [FromBody] JObject jsonModel,
            string customerUsername,
            string sectionGroupId,
            string groupId,
            string containerId = null,
            bool isPreview = false)
        {
            // groupId is not in the route template and has no default value, so it must be
            // supplied in the query string.
            return _api.RemoveGroup(jsonModel, customerUsername, sectionGroupId, groupId, containerId, isPreview);
        }

        [HttpPost]
        [Route("{customerUsername}/values/removeRow/{rowContainerId}")]
        public Task<JsonResult> RemoveRow(
            [FromBody] JObject jsonModel,
            string customerUsername,
            string rowContainerId,
            string rowId,
            string containerId = null,
            bool isPreview = false)
        {
            // As with RemoveGroup, rowId comes from the query string and has no default.
            return _api.RemoveRow(jsonModel, customerUsername, rowContainerId, rowId, containerId, isPreview);
        }

        [HttpGet]
        [Route("{customerUsername}/values/autocomplete/{templateVersionId}/{autocompleteId}")]
        public Task<JsonResult> Autocomplete(string customerUsername, string templateVersionId, string autocompleteId, string value,  string culture)
        {
            // value and culture are bound from the query string, so the lookup depends only on
            // them and the two route ids.
            return _api.Autocomplete(customerUsername, templateVersionId, autocompleteId, value, culture);
        }

        [HttpPost]
        [Route("{customerUsername}/values/prefill/{fieldId}")]
        public Task<JsonResult> Prefill(
            [FromBody] JObject jsonModel,
            string customerUsername,
            string fieldId,
            string containerId = null,
            bool isPreview = false)
        {
            return _api.Prefill(ApiUser.FromPrincipal(User), jsonModel, customerUsername, fieldId, containerId, isPreview);
        }
    }
}
