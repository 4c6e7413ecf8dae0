/*
 * Owns a window station handle and closes it with SafePInvoke.CloseWindowStation on release; zero
 * or minus one are invalid and are not released.
 */
using System;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;
using WebAlvetor.TaskGarden.Core;
namespace WebAlvetor.TaskGarden.Windows { [SecurityCritical] internal class SafeWindowStationHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        // Methods
        public SafeWindowStationHandle() : this(IntPtr.Zero, true)
        {
        }

        public SafeWindowStationHandle(IntPtr handle, bool ownsHandle) : base(ownsHandle)
        {
            SetHandle(handle);
        }

        /// <summary>
        /// Returning false here reports that the close failed.
        /// </summary>
        [SecurityCritical]
        protected override bool ReleaseHandle()
        {
            return SafePInvoke.CloseWindowStation(handle);
        }
    }
}
