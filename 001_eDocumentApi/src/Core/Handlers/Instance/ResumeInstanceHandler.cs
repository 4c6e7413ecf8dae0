using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Instance
{
    public class ResumeInstanceHandler
    {
        public class Options
        {
            /// <summary>Values to set in the model, { key: value }.</summary>
            public JObject ResumeData { get; set; }

            public string Culture { get; set; }

            /// <summary>Resumed by a case administrator.</summary>
            public bool IsAdmin { get; set; }
        }

        /// <summary>{ "model", "refId", "autosaveId" }.</summary>
        public class Result : JsonResult
        {
        }
    }
}
