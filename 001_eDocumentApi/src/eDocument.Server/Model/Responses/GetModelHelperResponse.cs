using eDocument.Core.Model;
using eDocument.Core.Web;
using eDocument.DOM;

namespace eDocument.Server.Model.Responses
{
    /// <summary>A stored model with the values the vault posted, its form, its user and the endpoint it is shown at.</summary>
    public class GetModelHelperResponse
    {
        public ApiUser ApiUser { get; set; }
        public CoreModel Model { get; set; }
        public eDoc Form { get; set; }

        /// <summary>The property layer of the user's workflow endpoint; null when the form is no workflow form.</summary>
        public string Endpoint { get; set; }

        public bool IsWorkflow { get; set; }
    }
}
