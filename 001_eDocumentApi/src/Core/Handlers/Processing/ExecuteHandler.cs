using System.Linq;
using System.Threading.Tasks;
using eDocument.Api.Common;
using eDocument.Controls;
using eDocument.Core.Model;
using eDocument.Core.Service;
using eDocument.Core.Web;
using eDocument.DOM;

namespace eDocument.Api.Core.Handlers.Processing
{
    /// <summary>The work done on a stored model before it is shown again.</summary>
    public class ExecuteHandler : IApiService
    {
        /// <summary>
        /// Sets the empty fields that have a prefill to its value for the user (see <see cref="ModelService.PrefillValue"/>),
        /// the fields named in fieldNames only, or all when null.
        /// </summary>
        public Task ExecutePrefills(eDoc form, CoreModel model, string customerUsername, ApiUser apiUser, string[] fieldNames)
        {
            foreach (IField field in FieldSearcher.GetFields(form, model))
            {
                if (!string.IsNullOrEmpty(field.Value) || (fieldNames != null && !fieldNames.Contains(field.Control.Name))) continue;
                string value = ModelService.PrefillValue(field.Control, apiUser);
                if (value != null) model.SetValue(field.FieldIdentificator.Id, value);
            }
            return Task.CompletedTask;
        }
    }
}
