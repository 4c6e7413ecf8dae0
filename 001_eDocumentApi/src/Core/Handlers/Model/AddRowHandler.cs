using System.Threading.Tasks;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers.Resources;
using eDocument.Api.Core.Handlers.Template;
using eDocument.Controls;
using eDocument.Core.Service;
using eDocument.Core.Web;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Model
{
    /// <summary>Adds a row to a table of a posted model; the row's fields are prefilled for the user.</summary>
    public class AddRowHandler : ModelHandler, IApiService
    {
        public AddRowHandler(GetTemplateHandler getTemplateHandler, GetValidationMessagesHandler getValidationMessagesHandler,
            ICoreModelKeyStore coreModelKeyStore, IConfigurationSettings configurationSettings)
            : base(getTemplateHandler, getValidationMessagesHandler, coreModelKeyStore, configurationSettings)
        {
        }

        public Task<Result> AddRow(ApiUser apiUser, JObject jsonModel, string customerUsername, string rowContainerId, string containerId, bool isPreview, string taskId)
        {
            return Run(jsonModel, customerUsername, isPreview, (form, model) =>
            {
                ValidationError error = ModelService.AddItem<RowContainer>(form, model, rowContainerId, containerId, apiUser, out string rowId);
                if (error != null) return Refused<Result>(error, model);
                Result result = Answer<Result>(form, model, "rowId", rowId);
                result.RowId = rowId;
                return result;
            });
        }

        /// <summary>{ "rowId", "model" }.</summary>
        public class Result : JsonResult
        {
            public string RowId { get; set; }
        }
    }
}
