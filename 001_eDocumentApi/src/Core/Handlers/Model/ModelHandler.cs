using System;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers.Resources;
using eDocument.Api.Core.Handlers.Template;
using eDocument.Controls;
using eDocument.Core.Model;
using eDocument.DOM;
using eDocument.Server;
using eDocument.Server.BLL.AbstractionLayer;
using eDocument.Server.Model.Responses;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Model
{
    /// <summary>What the field operations share: reading the posted model with its form, and the answers.</summary>
    public abstract class ModelHandler
    {
        private readonly GetValidationMessagesHandler _getValidationMessagesHandler;
        private readonly RSACryptoServiceProvider _privateKey;
        private readonly bool _debug;

        protected ModelHandler(GetTemplateHandler getTemplateHandler, GetValidationMessagesHandler getValidationMessagesHandler,
            ICoreModelKeyStore coreModelKeyStore, IConfigurationSettings configurationSettings)
        {
            GetTemplateHandler = getTemplateHandler;
            _getValidationMessagesHandler = getValidationMessagesHandler;
            _privateKey = coreModelKeyStore.GetKey();
            _debug = configurationSettings.IsDebug;
        }

        protected GetTemplateHandler GetTemplateHandler { get; }

        /// <summary>
        /// Reads the model with its form, inside the property layer of the form, and runs the work; an unknown
        /// template is 400 with its message, as is an unknown field or item.
        /// </summary>
        protected Task<T> Run<T>(JObject jsonModel, string customerUsername, bool isPreview, Func<eDoc, CoreModel, T> work) where T : JsonResult, new()
        {
            if (jsonModel == null) return Task.FromResult(Failure<T>("Modellen mangler."));
            string templateVersionId = CoreModel.GetTemplateVersionIdFromJsonModel(jsonModel);
            eDoc form;
            string endpointName = string.Empty;
            if (isPreview)
            {
                GetPreviewResponse preview = GetTemplateHandler.GetPreview(new CoreService(), templateVersionId, customerUsername);
                if (!preview.IsSuccess) return Task.FromResult(Failure<T>(preview.Message));
                form = preview.eDocumentPreview.Form;
            }
            else
            {
                GetTemplateResponse template = GetTemplateHandler.GetTemplate(templateVersionId, customerUsername, CoreModel.GetRefIdFromJsonModel(jsonModel), jsonTemplate: false);
                if (!template.IsSuccess) return Task.FromResult(Failure<T>(template.Message));
                form = template.Form;
                endpointName = template.CurrentEndpointName;
            }

            using (ServerPropertyLayerManager.CreateScope(endpointName))
            {
                try
                {
                    CoreModel model = CoreModel.JsonDeserialize(jsonModel, form, _privateKey);
                    return Task.FromResult(work(form, model));
                }
                catch (ArgumentException e)
                {
                    return Task.FromResult(Failure<T>(e.Message));
                }
            }
        }

        protected T Answer<T>(eDoc form, CoreModel model, string idName, string id) where T : JsonResult, new()
        {
            var content = new JObject(new JProperty("model", model.JsonSerialize(form, _privateKey, _debug)));
            if (idName != null) content[idName] = id;
            return new T { Content = content };
        }

        protected JsonResult Answer(eDoc form, CoreModel model, string idName, string id)
        {
            return Answer<JsonResult>(form, model, idName, id);
        }

        protected T Refused<T>(ValidationError error, CoreModel model) where T : JsonResult, new()
        {
            return new T { StatusCode = HttpStatusCode.BadRequest, IsSuccess = false, Message = (string)Message(error, Messages(model))["message"] };
        }

        protected JsonResult Refused(ValidationError error, CoreModel model)
        {
            return Refused<JsonResult>(error, model);
        }

        protected JObject Messages(CoreModel model)
        {
            model.Meta.TryGetValue("culture", out string culture);
            return _getValidationMessagesHandler.Get(new GetValidationMessagesHandler.GetValidationMessagesRequest { Culture = culture }).Json;
        }

        protected static JObject Message(ValidationError error, JObject messages)
        {
            string text = (string)messages[error.Key];
            return new JObject(
                new JProperty("key", error.Key),
                new JProperty("message", text == null ? error.Key : string.Format(text, error.Args)));
        }

        private static T Failure<T>(string message) where T : JsonResult, new()
        {
            return new T { StatusCode = HttpStatusCode.BadRequest, IsSuccess = false, Message = message };
        }
    }
}
