using System;
using System.Threading.Tasks;
using eDocument.Core.Web;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Instance
{
    /// <summary>
    /// The instances of forms, for the viewer (by the logged-in user) and for trusted applications (by their app
    /// token). Instances are named by their reference number, an application's by its own reference.
    /// </summary>
    public interface IInstanceApi
    {
        Task<NewInstanceHandler.Result> NewInstance(string customerUsername, string formId, ApiUser apiUser, NewInstanceHandler.Options options);
        Task<SaveInstanceHandler.Result> SaveInstance(string customerUsername, ApiUser apiUser, JObject jsonModel, SaveInstanceHandler.Options options);
        Task<ResumeInstanceHandler.Result> ResumeInstance(string customerUsername, string refId, ApiUser apiUser, ResumeInstanceHandler.Options options);
        Task<SubmitInstanceHandler.Result> SubmitInstance(string customerUsername, ApiUser apiUser, JObject jsonModel, SubmitInstanceHandler.Options options);
        Task<Result<JObject>> CopyInstance(string customerUsername, ApiUser apiUser, string refId);
        Task<Result<JObject>> DeleteInstance(string customerUsername, ApiUser apiUser, string refId);
        Task<Result<JObject>> GetInstanceModel(string customerUsername, ApiUser apiUser, string refId);
        Task<Result<JObject>> GetInstanceInfo(string customerUsername, ApiUser apiUser, string refId, bool submitted, string culture);
        Task<Result<JObject>> GetInstances(ApiUser apiUser, string culture);

        /// <summary>The PDF of a submitted instance of the user (whose JWT token is also taken from the cookie).</summary>
        Task<AttachmentResult<byte[]>> GetInstancePdf(string customerUsername, ApiUser apiUser, string refId, string jwtCookie, string requestUri);

        /// <summary>The PDF of a posted model.</summary>
        Task<AttachmentResult<byte[]>> GetInstancePdf(string customerUsername, ApiUser apiUser, JObject jsonModel);

        /// <summary>
        /// Stores an uploaded attachment of the instance whose model's meta (JSON) is given: getFileName stores it,
        /// encrypted or not, for the instance id and key, and gives its path.
        /// </summary>
        Task<Result> SaveInstanceAttachment(string attachmentId, Func<bool, Guid, string, Task<string>> getFileName, string modelMeta);

        Task<Result> DeleteInstanceAttachment(string customerUsername, string attachmentId);

        Task<Result<JObject>> AppSaveInstance(string customerUsername, string appToken, string formId, JObject jsonModel);
        Task<Result<JObject>> AppSubmitInstance(string customerUsername, string appToken, string formId, JObject jsonModel);
        Task<Result<JObject>> AppDeleteInstance(string customerUsername, string appToken, string externalRefId);
        Task<AttachmentResult<byte[]>> AppGetInstancePdf(string customerUsername, string appToken, string externalRefId);
    }
}
