using System;
using System.ComponentModel;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace WebAlvetor.ABCpdf3
{
	/// <summary>
	/// XSettings Class
	/// </summary>
	[Category("Component"),Description("XSettings Class.")]
	public class XSettings
	{
	/// <summary>
	/// Every member is static and forwards to NSettings, so an instance holds no state of its own.
	/// </summary>
	public XSettings() {}
		
		/// <summary>
		/// The current license for the software
		/// </summary>
		[Category("Settings"),Description("The current license for the software.")]
		public static string License
		{ get { return NSettings.get_License(); } set { NSettings.put_License(value); } }

		/// <summary>
		/// Whether to log errors in the Application Event Log
		/// </summary>
		[Category("Settings"),Description("Whether to log errors in the Application Event Log.")]
		public static bool LogErrors
		{ get { return NSettings.get_LogErrors(); } set { NSettings.put_LogErrors(value); } }

        /// <summary>
        /// The software version
        /// </summary>
        [Category("Settings"), Description("The software version.")]
        public static int Version
        {
            get
            {
                try
                {
                    // Only EntryPointNotFoundException is caught here, so any other failure from
                    // the underlying version lookup still reaches the caller.
                    return NSettings.get_Version();
                }
                catch (EntryPointNotFoundException)
                {
                }
                // Zero is the fallback when the entry point is missing, so callers should treat 0
                // as "version unknown" rather than a real version number.
                return 0;
            }
        }

        /// <summary>
        /// Register and install trial license
        /// </summary>
        [Category("Settings"), Description("Register and install trial license.")]
        public static void Register()
        {
             // This forwards to NSettings with no local handling, so any exception it raises
             // reaches the caller.
             NSettings.Register();
        }
	}
}
