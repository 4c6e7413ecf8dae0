namespace eDocument.Api.Core.Handlers.Instance
{
    public class SaveInstanceHandler
    {
        public class Options
        {
            /// <summary>Saved by a case administrator.</summary>
            public bool IsAdmin { get; set; }
        }

        /// <summary>{ "model", "refId", "autosaveId" }.</summary>
        public class Result : JsonResult
        {
        }
    }
}
