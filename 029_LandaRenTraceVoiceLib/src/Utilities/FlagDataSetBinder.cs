namespace LandaRen.TraceVoice.Lib.Utilities
{
    using System;
    using System.Runtime.Serialization;

    internal sealed class FlagDataSetBinder : SerializationBinder
    {
        /// <summary>
        /// Maps one type name to an assembly-qualified one. assemblyName is ignored, and
        /// Type.GetType returns null for names it can't resolve.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Update v4 types to work with version 8.5 and newer.
            if (typeName == "LandaRen.Core.Flags.DataAccess.FlagDataSet+ApplicationFlagsDataTable")
            {
                typeName =
                    "Trace.Common.Setup.DataAccess.FlagDataSet+ApplicationFlagsDataTable, Trace.Common, Version=8.5.0.0, Culture=neutral, PublicKeyToken=null";
            }

            return Type.GetType(typeName);
        }
    }
}
