using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace eDocument.Core
{
    public static class Reflector
    {
        /// <summary>Calls found for each type in the assemblies that carries the attribute.</summary>
        public static void SearchForTypeWithAttribute<T>(Action<Type, T> found, IEnumerable<Assembly> assemblies) where T : Attribute
        {
            foreach (Assembly assembly in assemblies ?? Enumerable.Empty<Assembly>())
            {
                foreach (Type type in LoadableTypes(assembly))
                {
                    T attribute = type.GetCustomAttribute<T>(false);
                    if (attribute != null) found(type, attribute);
                }
            }
        }

        /// <summary>The types of the assembly that can be loaded here.</summary>
        public static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
