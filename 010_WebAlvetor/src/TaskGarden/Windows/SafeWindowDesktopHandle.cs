/*
 * Owns a desktop handle and closes it with SafePInvoke.CloseDesktop on release; zero or minus one
 * are treated as invalid and are not released.
 */
using System;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;
using WebAlvetor.TaskGarden.Core;
namespace WebAlvetor.TaskGarden.Windows { [SecurityCritical] internal class SafeWindowDesktopHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        // Methods
        public SafeWindowDesktopHandle() : this(IntPtr.Zero, true)
        {
        }

        /// <summary>
        /// With ownsHandle false, disposing the wrapper leaves the desktop open.
        /// </summary>
        public SafeWindowDesktopHandle(IntPtr handle, bool ownsHandle) : base(ownsHandle)
        {
            SetHandle(handle);
        }

        [SecurityCritical]
        protected override bool ReleaseHandle()
        {
            return SafePInvoke.CloseDesktop(handle);
        }
    }
}
