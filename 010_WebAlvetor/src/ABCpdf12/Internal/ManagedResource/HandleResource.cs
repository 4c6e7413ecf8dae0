using System;
using System.Security.Permissions;

namespace WebAlvetor.ABCpdf12.Internal.ManagedResource
{
    /// <summary>Wrapper which also holds any associated exception.</summary>
    internal sealed class HandleResource : IDisposable
    {
        public IDisposable Res;
        public Exception Exc;
        /// <summary>
        /// Either argument may be null; nothing is checked here.
        /// </summary>
        public HandleResource(IDisposable res, Exception exc) {
            Res=res;
            Exc=exc;
        }
        /// <summary>Dispose resource, if any.</summary>
        public void Dispose() {
            // Only Res is disposed; Exc is kept as is, and a null Res makes Dispose do nothing.
            if (Res != null) Res.Dispose();
        }
        /// <summary>Type of resource.</summary>
        public enum Subtype
        {
            None,
            File,
        }
    }
}
