using System;

namespace Cryptography
{
    /// <summary>
    /// The constructor discards its argument; applying the attribute stores nothing.
    /// </summary>
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
