using System.Collections.Generic;
using eDocument.Core.Applicative;
using eDocument.Server.Model.Responses;

namespace eDocument.Api.Core.Handlers.Template
{
    /// <summary>An answer that carries a form's texts, one set per culture.</summary>
    public interface IResourceContainerResponse : IResponse
    {
        IEnumerable<CultureResource> Resources { get; }
    }
}
