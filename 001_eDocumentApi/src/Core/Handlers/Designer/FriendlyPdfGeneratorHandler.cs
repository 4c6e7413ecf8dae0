using System;
using eDocument.Api.Common;
using eDocument.DOM;
using eDocument.Model;

namespace eDocument.Api.Core.Handlers.Designer
{
    /// <summary>The printable ("friendly") PDF of a form.</summary>
    public class FriendlyPdfGeneratorHandler : IApiService
    {
        public byte[] GeneratePdf(eDoc form, eDocument.Model.Customer customer, eDocument.Model.Template template, Guid templateVersionId, string culture = null)
        {
            throw new NotImplementedException();
        }
    }
}
