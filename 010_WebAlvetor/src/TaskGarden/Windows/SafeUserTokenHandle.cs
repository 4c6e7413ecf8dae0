/*
 * Wraps a user token handle and closes it with SafePInvoke.CloseHandle when it is released; zero
 * and minus one count as invalid and are never closed.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security;
using Microsoft.Win32.SafeHandles;
using WebAlvetor.TaskGarden.Core;
namespace WebAlvetor.TaskGarden.Windows { [SecurityCritical] internal sealed class SafeUserTokenHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        // Methods
        private SafeUserTokenHandle() : this(IntPtr.Zero, true)
        {
        }

        private SafeUserTokenHandle(IntPtr handle, bool ownsHandle) : base(ownsHandle)
        {
            SetHandle(handle);
        }

        [SecurityCritical]
        protected override bool ReleaseHandle()
        {
            return SafePInvoke.CloseHandle(handle);
        }
    }
}
