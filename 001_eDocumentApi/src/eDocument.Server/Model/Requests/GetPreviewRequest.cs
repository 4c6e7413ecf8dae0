using System;

namespace eDocument.Server.Model.Requests
{
    public class GetPreviewRequest : RequestBase
    {
        public Guid PreviewId { get; set; }
    }
}
