using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Trace.Clients.Tracker.Records.Models;

namespace Trace.TransactionConversion.Serialization
{
    /// <summary>
    /// Binds the types of a stored search to the types of this build. Searches are written with
    /// the simple assembly name, so a search saved by an older build names the same types with
    /// another version; any type this assembly defines under the stored name is taken from here,
    /// which lets an old search load into the current classes and enums. A type a search cannot
    /// hold is refused.
    /// </summary>
    public class BinaryFormatterHelper : SerializationBinder
    {
        private static readonly Assembly SearchAssembly = typeof(SearchQuery).Assembly;
        private static readonly Type[] SearchGenerics = { typeof(List<>), typeof(Collection<>), typeof(IList<>), typeof(Nullable<>) };

        public override Type BindToType(string assemblyName, string typeName)
        {
            var type = SearchAssembly.GetType(typeName, false)
                ?? Type.GetType(typeName + ", " + assemblyName, false)
                ?? Type.GetType(typeName, true);

            if (!IsSearchType(type))
            {
                throw new SerializationException("A stored search cannot hold the type " + type.FullName + ".");
            }

            return type;
        }

        /// <summary>
        /// A search holds this assembly's classes, enums, strings and primitives, and the lists,
        /// arrays and nullables of them.
        /// </summary>
        private static bool IsSearchType(Type type)
        {
            if (type.IsArray)
            {
                return IsSearchType(type.GetElementType());
            }

            if (type.IsGenericType && type.Assembly != SearchAssembly)
            {
                return SearchGenerics.Contains(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(IsSearchType);
            }

            return type.Assembly == SearchAssembly || type.IsEnum || type.IsPrimitive || type == typeof(string);
        }
    }
}
