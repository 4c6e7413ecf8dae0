using System;

namespace eDocument.Server.Model.Responses
{
    public class PreviewResponse : ResponseBase
    {
        public Guid PreviewId { get; set; }

        /// <summary>The viewer's address showing the preview.</summary>
        public string PreviewUrl { get; set; }
    }
}
