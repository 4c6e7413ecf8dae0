using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers.Resources;
using eDocument.Api.Core.Handlers.Template;
using eDocument.Controls;
using eDocument.Core.Applicative;
using eDocument.Core.Service;
using eDocument.Core.Web;
using eDocument.Server.Model.Responses;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Model
{
    /// <summary>
    /// The field operations of the viewer on a posted model: each reads the model with the form of its template
    /// version (or preview), does its work (<see cref="ModelService"/>) and answers JSON. The model is answered as
    /// { "model": .. } (with "rowId" or "groupId" after an add); a broken rule as 400 with its message.
    /// Messages are the engine's validation messages in the model's culture (meta "culture").
    /// </summary>
    public class ModelApi : ModelHandler, IApiService
    {
        private readonly AddRowHandler _addRowHandler;

        public ModelApi(GetTemplateHandler getTemplateHandler, GetValidationMessagesHandler getValidationMessagesHandler, AddRowHandler addRowHandler,
            ICoreModelKeyStore coreModelKeyStore, IConfigurationSettings configurationSettings)
            : base(getTemplateHandler, getValidationMessagesHandler, coreModelKeyStore, configurationSettings)
        {
            _addRowHandler = addRowHandler;
        }

        /// <summary>{ "fieldId", "containerId", "isValid", "messages": [{ "key", "message" }] }.</summary>
        public Task<JsonResult> Validate(JObject jsonModel, string customerUsername, string fieldId, string containerId, bool isPreview)
        {
            return Run(jsonModel, customerUsername, isPreview, (form, model) =>
            {
                IList<ValidationError> errors = ModelService.Validate(form, model, fieldId, containerId);
                JObject messages = Messages(model);
                return new JsonResult(new JObject(
                    new JProperty("fieldId", fieldId),
                    new JProperty("containerId", containerId),
                    new JProperty("isValid", errors.Count == 0),
                    new JProperty("messages", new JArray(errors.Select(e => Message(e, messages))))));
            });
        }

        public Task<AddRowHandler.Result> AddRow(ApiUser apiUser, JObject jsonModel, string customerUsername, string rowContainerId, string containerId, bool isPreview, string taskId)
        {
            return _addRowHandler.AddRow(apiUser, jsonModel, customerUsername, rowContainerId, containerId, isPreview, taskId);
        }

        public Task<JsonResult> AddGroup(JObject jsonModel, string customerUsername, string sectionGroupId, string containerId, bool isPreview)
        {
            return Run(jsonModel, customerUsername, isPreview, (form, model) =>
            {
                ValidationError error = ModelService.AddItem<SectionGroup>(form, model, sectionGroupId, containerId, null, out string groupId);
                return error != null ? Refused(error, model) : Answer(form, model, "groupId", groupId);
            });
        }

        public Task<JsonResult> RemoveGroup(JObject jsonModel, string customerUsername, string sectionGroupId, string groupId, string containerId, bool isPreview)
        {
            return Run(jsonModel, customerUsername, isPreview, (form, model) =>
            {
                ValidationError error = ModelService.RemoveItem<SectionGroup>(form, model, sectionGroupId, groupId, containerId);
                return error != null ? Refused(error, model) : Answer(form, model, null, null);
            });
        }

        public Task<JsonResult> RemoveRow(JObject jsonModel, string customerUsername, string rowContainerId, string rowId, string containerId, bool isPreview)
        {
            return Run(jsonModel, customerUsername, isPreview, (form, model) =>
            {
                ValidationError error = ModelService.RemoveItem<RowContainer>(form, model, rowContainerId, rowId, containerId);
                return error != null ? Refused(error, model) : Answer(form, model, null, null);
            });
        }

        /// <summary>The suggestions of an autocomplete field, [{ "value", "caption" }], captions in the culture.</summary>
        public Task<JsonResult> Autocomplete(string customerUsername, string templateVersionId, string autocompleteId, string value, string culture)
        {
            GetTemplateResponse template = GetTemplateHandler.GetTemplate(templateVersionId, customerUsername, null, jsonTemplate: false);
            if (!template.IsSuccess) return Task.FromResult(new JsonResult(HttpStatusCode.BadRequest, template.Message));
            CultureResource resource = CultureResource.Find(template.Resources, culture) ?? template.Resources.FirstOrDefault();
            try
            {
                return Task.FromResult(new JsonResult(ModelService.Autocomplete(template.Form, autocompleteId, value, key => resource?.Get(key) ?? key)));
            }
            catch (ArgumentException e)
            {
                return Task.FromResult(new JsonResult(HttpStatusCode.BadRequest, e.Message));
            }
        }

        public Task<JsonResult> Prefill(ApiUser apiUser, JObject jsonModel, string customerUsername, string fieldId, string containerId, bool isPreview)
        {
            return Run(jsonModel, customerUsername, isPreview, (form, model) =>
            {
                ModelService.Prefill(form, model, fieldId, containerId, apiUser);
                return Answer(form, model, null, null);
            });
        }

    }
}
