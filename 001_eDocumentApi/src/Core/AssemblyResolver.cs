using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Http.Dispatcher;
using eDocument.Api.Node.MessageHandlers;

namespace eDocument.Api.Core
{
    /// <summary>
    /// Web API looks for controllers in the given assemblies only; GetReferencedAssemblies adds the assemblies they
    /// reference.
    /// </summary>
    public class AssemblyResolver : IAssembliesResolver, IAssembliesProvider
    {
        private readonly Assembly[] _assemblies;

        public AssemblyResolver(params Assembly[] assemblies)
        {
            _assemblies = assemblies;
        }

        public ICollection<Assembly> GetAssemblies()
        {
            return _assemblies;
        }

        public IEnumerable<Assembly> GetReferencedAssemblies()
        {
            var found = new Dictionary<string, Assembly>();
            foreach (Assembly assembly in _assemblies)
            {
                found[assembly.FullName] = assembly;
                foreach (AssemblyName reference in assembly.GetReferencedAssemblies().Where(r => !found.ContainsKey(r.FullName)))
                    found[reference.FullName] = Assembly.Load(reference);
            }
            return found.Values;
        }
    }
}
