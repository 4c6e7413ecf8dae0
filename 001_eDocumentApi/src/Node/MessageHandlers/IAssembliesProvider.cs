using System.Collections.Generic;
using System.Reflection;

namespace eDocument.Api.Node.MessageHandlers
{
    /// <summary>The assemblies the running API is made of, for reporting their versions.</summary>
    public interface IAssembliesProvider
    {
        IEnumerable<Assembly> GetReferencedAssemblies();
    }
}
