using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Utils {
    /// <summary>
    /// Tells which outside programs are installed, by the automation name (ProgID) the helpers
    /// create them with.
    /// </summary>
    public class AppsInfo {
        static readonly Dictionary<AppId, string> progIds = new Dictionary<AppId, string> {
            { AppId.APP_Acrobat, "AcroExch.App" },
            { AppId.APP_Excel, "Excel.Application" },
            { AppId.APP_SolidEdge, "SolidEdge.Application" },
            { AppId.APP_Mathcad, "Mathcad.Application" },
            { AppId.APP_MathcadPrime, "MathcadPrime.Application" },
            { AppId.APP_Inventor, "Inventor.Application" },
            { AppId.APP_InventorApprentice, "Inventor.ApprenticeServer" }
        };

        public static string GetProgId(AppId app) { return progIds[app]; }

        /// <summary>
        /// On Windows the ProgID must be registered. Elsewhere there is no COM registry: the helper
        /// finds its program by ProgID among its own assemblies, so the check is left to the helper.
        /// </summary>
        public bool IsInstalled(AppId app) {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return true;
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(GetProgId(app)))
                return key != null;
        }
    }
}
