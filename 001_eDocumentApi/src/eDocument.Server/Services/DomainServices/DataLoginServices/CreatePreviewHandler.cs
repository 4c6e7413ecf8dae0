using eDocument.Api.Common;
using eDocument.Server.Model.Requests.DesignerService;
using eDocument.Server.Model.Responses;

namespace eDocument.Server.Services.DomainServices.DataLoginServices
{
    /// <summary>Stores a designer preview through <see cref="CoreService"/>.</summary>
    public class CreatePreviewHandler : IRequestHandler<PreviewRequest, PreviewResponse>, IApiService
    {
        public PreviewResponse Handle(PreviewRequest request)
        {
            return new CoreService().CreatePreview(request);
        }
    }
}
