using System;
using System.Reflection;
using System.Runtime.Serialization;
using Trace.Clients.Tracker.Records.Models;

namespace Trace.TransactionConversion.Serialization
{
    /// <summary>
    /// Binds the types of a stored search to the types of this build. Searches are written with
    /// the simple assembly name, so a search saved by an older build names the same types with
    /// another version; any type this assembly defines under the stored name is taken from here,
    /// which lets an old search load into the current classes and enums.
    /// </summary>
    public class BinaryFormatterHelper : SerializationBinder
    {
        private static readonly Assembly SearchAssembly = typeof(SearchQuery).Assembly;

        public override Type BindToType(string assemblyName, string typeName)
        {
            return SearchAssembly.GetType(typeName, false)
                ?? Type.GetType(typeName + ", " + assemblyName, false)
                ?? Type.GetType(typeName, true);
        }
    }
}
