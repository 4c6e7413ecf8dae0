using System;

namespace eDocument.Core
{
    /// <summary>The static constructor of a class marked with this runs when the API starts.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class InitializeOnStartupAttribute : Attribute
    {
    }
}
