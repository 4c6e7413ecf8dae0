/*
 * Holds the Flash player settings in a struct laid out for native interop. Booleans marshal as
 * single bytes and strings as wide-character pointers, and UseFlags records which of the boolean
 * settings the caller actually supplied.
 */
using System;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf7.Flash
{
	internal struct FlashPlayerParams
	{
		/// <summary>
		/// Tested through TestUseFlags. Initialize in SwfImport applies Loop, Menu and DeviceFont
		/// only when their flag is set here, so a false value without its flag leaves the player's
		/// own setting alone.
		/// </summary>
		public FlashPlayerParamsUseFlags UseFlags;

        [MarshalAs(UnmanagedType.U1)]
		public bool Play;

        [MarshalAs(UnmanagedType.U1)]
		public bool Loop;

        [MarshalAs(UnmanagedType.U1)]
		public bool Menu;

        [MarshalAs(UnmanagedType.U1)]
		public bool SeamlessTabbing;

        [MarshalAs(UnmanagedType.U1)]
		public bool DeviceFont;

        [MarshalAs(UnmanagedType.U1)]
		public bool EmbedMovie;

		[MarshalAs(UnmanagedType.LPWStr)]
		public String Quality;

		[MarshalAs(UnmanagedType.LPWStr)]
		public String Scale;

		[MarshalAs(UnmanagedType.LPWStr)]
		public String Align;

		[MarshalAs(UnmanagedType.LPWStr)]
		public String SAlign;

		[MarshalAs(UnmanagedType.LPWStr)]
		public String WMode;

		[MarshalAs(UnmanagedType.LPWStr)]
		public String BgColor;

		[MarshalAs(UnmanagedType.LPWStr)]
		public String Base;

		[MarshalAs(UnmanagedType.LPWStr)]
		public String FlashVars;

		[MarshalAs(UnmanagedType.LPWStr)]
		public String SWRemote;

		[MarshalAs(UnmanagedType.LPWStr)]
		public String AllowFullScreen;

		[MarshalAs(UnmanagedType.LPWStr)]
		public String AllowNetworking;

		[MarshalAs(UnmanagedType.LPWStr)]
		public String AllowScriptAccess;

        [MarshalAs(UnmanagedType.U1)]
		public bool Profile;
		public int ProfilePort;
		[MarshalAs(UnmanagedType.LPWStr)]
		public String ProfileAddress;

		public bool TestUseFlags(FlashPlayerParamsUseFlags flag)
		{
			// True only when every bit of flag is set in UseFlags. For a combined value A|B,
			// having only A set gives false.
			return (UseFlags & flag) == flag;
		}
	}
}
