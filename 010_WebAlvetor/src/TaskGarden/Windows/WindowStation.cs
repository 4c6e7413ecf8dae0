/*
 * Creates a named window station or desktop with full access and default security, returning
 * wrappers that close themselves when disposed.
 */
using System;
using System.Runtime.Versioning;
using System.Security;
using Microsoft.Win32.SafeHandles;
using WebAlvetor.TaskGarden.Core;
namespace WebAlvetor.TaskGarden.Windows { [SecuritySafeCritical] internal static class WindowStation {
        public static SafeWindowStationHandle CreateWindowStation(string name)
        {
            return SafePInvoke.CreateWindowStation(name, 0, SafePInvoke.AccessRights.WINSTA_ALL_ACCESS, IntPtr.Zero);
        }

        public static SafeWindowDesktopHandle CreateDesktop(string name)
        {
            // Device and display mode must be null; the desktop is created in the calling
            // process's current window station.
            return SafePInvoke.CreateDesktop(name, null, null, 0, SafePInvoke.AccessRights.GENERIC_ALL, IntPtr.Zero);
        }
    }
}
