using System.Threading.Tasks;
using eDocument.Core.Web;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Instance
{
    /// <summary>The instances of forms, as far as the case handling uses them.</summary>
    public interface IInstanceApi
    {
        Task<SaveInstanceHandler.Result> SaveInstance(string customerUsername, ApiUser apiUser, JObject jsonModel, SaveInstanceHandler.Options options);
        Task<ResumeInstanceHandler.Result> ResumeInstance(string customerUsername, string refId, ApiUser apiUser, ResumeInstanceHandler.Options options);

        /// <summary>The PDF of a posted model.</summary>
        Task<AttachmentResult<byte[]>> GetInstancePdf(string customerUsername, ApiUser apiUser, JObject jsonModel);
    }
}
