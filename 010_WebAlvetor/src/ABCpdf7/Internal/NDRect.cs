/*
 * Exposes a rectangle object held inside ABCpdfCE7.dll to managed code as static calls keyed by a
 * raw handle. Each private extern binds one exported function named NDRect_ plus the operation.
 * Each public method has the same name without the leading underscore, passes its arguments
 * through unchanged and returns the native result. The class keeps no state of its own, and
 * nothing here creates or frees the handle, so its lifetime stays with whoever supplied it.
 */
namespace WebAlvetor.ABCpdf7.Internal
{
	/// <summary>
	/// Contains the native imports and internal interface for the NDRect class
	/// </summary>
	static internal class NDRect
	{
		#region Native Implementations

		/// <summary>
		/// All imports share one shape. Cdecl means the caller cleans the stack. Unicode makes
		/// string arguments cross as UTF-16. ExactSpelling makes the loader look up only the exact
		/// EntryPoint name, with no A or W suffix tried. SetLastError keeps any error code the
		/// native side records, for Marshal.GetLastWin32Error to read. A calling convention here
		/// that differs from the native export would leave the stack unbalanced on return.
		/// </summary>
		[System.Runtime.InteropServices.DllImport( "ABCpdfCE7.dll",
			 EntryPoint = "NDRect_get_String",
			 ExactSpelling = true,
			 CharSet=System.Runtime.InteropServices.CharSet.Unicode,
			 SetLastError = true,
			 CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl
		)]
		[return: System.Runtime.InteropServices.MarshalAs( System.Runtime.InteropServices.UnmanagedType.BStr)]
		static extern private string _get_String( System.IntPtr inRect);

		/// <summary>
		/// The managed string is handed over as a null-terminated UTF-16 pointer that is valid only
		/// for the length of the call, so native code cannot hold on to it afterwards. A null
		/// string arrives as a null pointer.
		/// </summary>
		[System.Runtime.InteropServices.DllImport( "ABCpdfCE7.dll",
			 EntryPoint = "NDRect_put_String",
			 ExactSpelling = true,
			 CharSet=System.Runtime.InteropServices.CharSet.Unicode,
			 SetLastError = true,
			 CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl
		)]
		static extern private void _put_String( System.IntPtr inRect, string inVal);

		/// <summary>
		/// Edge and size values are plain doubles passed by value in both directions, so no buffer
		/// or conversion is involved.
		/// </summary>
		[System.Runtime.InteropServices.DllImport( "ABCpdfCE7.dll",
			 EntryPoint = "NDRect_get_Top",
			 ExactSpelling = true,
			 CharSet=System.Runtime.InteropServices.CharSet.Unicode,
			 SetLastError = true,
			 CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl
		)]
		static extern private double _get_Top( System.IntPtr inRect);

		/// <summary>
		/// Setters return nothing, so the caller gets no status back; with SetLastError on, any
		/// error code the native side leaves is still readable right after the call.
		/// </summary>
		[System.Runtime.InteropServices.DllImport( "ABCpdfCE7.dll",
			 EntryPoint = "NDRect_put_Top",
			 ExactSpelling = true,
			 CharSet=System.Runtime.InteropServices.CharSet.Unicode,
			 SetLastError = true,
			 CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl
		)]
		static extern private void _put_Top( System.IntPtr inRect, double inVal);

		[System.Runtime.InteropServices.DllImport( "ABCpdfCE7.dll",
			 EntryPoint = "NDRect_get_Left",
			 ExactSpelling = true,
			 CharSet=System.Runtime.InteropServices.CharSet.Unicode,
			 SetLastError = true,
			 CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl
		)]
		static extern private double _get_Left( System.IntPtr inRect);

		[System.Runtime.InteropServices.DllImport( "ABCpdfCE7.dll",
			 EntryPoint = "NDRect_put_Left",
			 ExactSpelling = true,
			 CharSet=System.Runtime.InteropServices.CharSet.Unicode,
			 SetLastError = true,
			 CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl
		)]
		static extern private void _put_Left( System.IntPtr inRect, double inVal);

		[System.Runtime.InteropServices.DllImport( "ABCpdfCE7.dll",
			 EntryPoint = "NDRect_get_Bottom",
			 ExactSpelling = true,
			 CharSet=System.Runtime.InteropServices.CharSet.Unicode,
			 SetLastError = true,
			 CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl
		)]
		static extern private double _get_Bottom( System.IntPtr inRect);

		[System.Runtime.InteropServices.DllImport( "ABCpdfCE7.dll",
			 EntryPoint = "NDRect_put_Bottom",
			 ExactSpelling = true,
			 CharSet=System.Runtime.InteropServices.CharSet.Unicode,
			 SetLastError = true,
			 CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl
		)]
		static extern private void _put_Bottom( System.IntPtr inRect, double inVal);

		[System.Runtime.InteropServices.DllImport( "ABCpdfCE7.dll",
			 EntryPoint = "NDRect_get_Right",
			 ExactSpelling = true,
			 CharSet=System.Runtime.InteropServices.CharSet.Unicode,
			 SetLastError = true,
			 CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl
		)]
		static extern private double _get_Right( System.IntPtr inRect);

		[System.Runtime.InteropServices.DllImport( "ABCpdfCE7.dll",
			 EntryPoint = "NDRect_put_Right",
			 ExactSpelling = true,
			 CharSet=System.Runtime.InteropServices.CharSet.Unicode,
			 SetLastError = true,
			 CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl
		)]
		static extern private void _put_Right( System.IntPtr inRect, double inVal);

		/// <summary>
		/// Width and Height get their own exports alongside the four edges; which edges a put of
		/// either one moves is decided natively, not here.
		/// </summary>
		[System.Runtime.InteropServices.DllImport( "ABCpdfCE7.dll",
			 EntryPoint = "NDRect_get_Width",
			 ExactSpelling = true,
			 CharSet=System.Runtime.InteropServices.CharSet.Unicode,
			 SetLastError = true,
			 CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl
		)]
		static extern private double _get_Width( System.IntPtr inRect);

		[System.Runtime.InteropServices.DllImport( "ABCpdfCE7.dll",
			 EntryPoint = "NDRect_put_Width",
			 ExactSpelling = true,
			 CharSet=System.Runtime.InteropServices.CharSet.Unicode,
			 SetLastError = true,
			 CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl
		)]
		static extern private void _put_Width( System.IntPtr inRect, double inVal);

		[System.Runtime.InteropServices.DllImport( "ABCpdfCE7.dll",
			 EntryPoint = "NDRect_get_Height",
			 ExactSpelling = true,
			 CharSet=System.Runtime.InteropServices.CharSet.Unicode,
			 SetLastError = true,
			 CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl
		)]
		static extern private double _get_Height( System.IntPtr inRect);

		[System.Runtime.InteropServices.DllImport( "ABCpdfCE7.dll",
			 EntryPoint = "NDRect_put_Height",
			 ExactSpelling = true,
			 CharSet=System.Runtime.InteropServices.CharSet.Unicode,
			 SetLastError = true,
			 CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl
		)]
		static extern private void _put_Height( System.IntPtr inRect, double inVal);

		/// <summary>
		/// The four ref doubles are passed as pointers to the caller's variables, so the native
		/// function writes the coordinates straight into them. Because they are ref rather than
		/// out, C# requires all four to be assigned before the call, for example double x1 = 0, y1
		/// = 0, x2 = 0, y2 = 0. Their incoming values are sent to the native side too.
		/// </summary>
		[System.Runtime.InteropServices.DllImport( "ABCpdfCE7.dll",
			 EntryPoint = "NDRect_GetSides",
			 ExactSpelling = true,
			 CharSet=System.Runtime.InteropServices.CharSet.Unicode,
			 SetLastError = true,
			 CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl
		)]
		static extern private void _GetSides( System.IntPtr inRect, ref double outX1, ref double outY1, ref double outX2, ref double outY2);

		/// <summary>
		/// Takes the four coordinates in the same X1, Y1, X2, Y2 order that _GetSides fills.
		/// </summary>
		[System.Runtime.InteropServices.DllImport( "ABCpdfCE7.dll",
			 EntryPoint = "NDRect_SetSides",
			 ExactSpelling = true,
			 CharSet=System.Runtime.InteropServices.CharSet.Unicode,
			 SetLastError = true,
			 CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl
		)]
		static extern private void _SetSides( System.IntPtr inRect, double inX1, double inY1, double inX2, double inY2);

		/// <summary>
		/// _Move, _Magnify, _Position, _Inset and _Resize each take one pair of doubles, and
		/// _ResizeAndPosition takes four. No range check happens on the managed side, so zero,
		/// negative, infinite or NaN values reach the native function exactly as given.
		/// </summary>
		[System.Runtime.InteropServices.DllImport( "ABCpdfCE7.dll",
			 EntryPoint = "NDRect_Move",
			 ExactSpelling = true,
			 CharSet=System.Runtime.InteropServices.CharSet.Unicode,
			 SetLastError = true,
			 CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl
		)]
		static extern private void _Move( System.IntPtr inRect, double inX, double inY);

		[System.Runtime.InteropServices.DllImport( "ABCpdfCE7.dll",
			 EntryPoint = "NDRect_Magnify",
			 ExactSpelling = true,
			 CharSet=System.Runtime.InteropServices.CharSet.Unicode,
			 SetLastError = true,
			 CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl
		)]
		static extern private void _Magnify( System.IntPtr inRect, double inX, double inY);

		[System.Runtime.InteropServices.DllImport( "ABCpdfCE7.dll",
			 EntryPoint = "NDRect_Position",
			 ExactSpelling = true,
			 CharSet=System.Runtime.InteropServices.CharSet.Unicode,
			 SetLastError = true,
			 CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl
		)]
		static extern private void _Position( System.IntPtr inRect, double inX, double inY);

		[System.Runtime.InteropServices.DllImport( "ABCpdfCE7.dll",
			 EntryPoint = "NDRect_Inset",
			 ExactSpelling = true,
			 CharSet=System.Runtime.InteropServices.CharSet.Unicode,
			 SetLastError = true,
			 CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl
		)]
		static extern private void _Inset( System.IntPtr inRect, double inX, double inY);

		[System.Runtime.InteropServices.DllImport( "ABCpdfCE7.dll",
			 EntryPoint = "NDRect_Resize",
			 ExactSpelling = true,
			 CharSet=System.Runtime.InteropServices.CharSet.Unicode,
			 SetLastError = true,
			 CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl
		)]
		static extern private void _Resize( System.IntPtr inRect, double inW, double inH);

		[System.Runtime.InteropServices.DllImport( "ABCpdfCE7.dll",
			 EntryPoint = "NDRect_ResizeAndPosition",
			 ExactSpelling = true,
			 CharSet=System.Runtime.InteropServices.CharSet.Unicode,
			 SetLastError = true,
			 CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl
		)]
		static extern private void _ResizeAndPosition( System.IntPtr inRect, double inX, double inY, double inW, double inH);
		#endregion

		#region Native Invocations

		/// <summary>
		/// Asserting UnmanagedCode stops the code access security stack walk at this frame. Callers
		/// further up therefore need no permission of their own to reach native code, and the
		/// assert lasts only while the method runs. Every public wrapper carries the same
		/// attribute, and the externs are private, so within this class they are reached through
		/// these forwarding methods.
		/// </summary>
		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Assert,
			Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode
		)]
		public static string get_String( System.IntPtr inRect)
		{
			 // The native side returns a BSTR. The marshaler copies it into a managed string and
			 // frees the BSTR with SysFreeString, so the caller gets an ordinary string and owns
			 // no native memory.
			 return _get_String( inRect);
		}

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Assert,
			Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode
		)]
		public static void put_String( System.IntPtr inRect, string inVal)
		{
			 // inRect is not checked here; whatever handle the caller holds, IntPtr.Zero included,
			 // goes straight to native code.
			 _put_String( inRect, inVal);
		}

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Assert,
			Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode
		)]
		public static double get_Top( System.IntPtr inRect)
		{
			 return _get_Top( inRect);
		}

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Assert,
			Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode
		)]
		public static void put_Top( System.IntPtr inRect, double inVal)
		{
			 _put_Top( inRect, inVal);
		}

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Assert,
			Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode
		)]
		public static double get_Left( System.IntPtr inRect)
		{
			 return _get_Left( inRect);
		}

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Assert,
			Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode
		)]
		public static void put_Left( System.IntPtr inRect, double inVal)
		{
			 _put_Left( inRect, inVal);
		}

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Assert,
			Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode
		)]
		public static double get_Bottom( System.IntPtr inRect)
		{
			 return _get_Bottom( inRect);
		}

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Assert,
			Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode
		)]
		public static void put_Bottom( System.IntPtr inRect, double inVal)
		{
			 _put_Bottom( inRect, inVal);
		}

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Assert,
			Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode
		)]
		public static double get_Right( System.IntPtr inRect)
		{
			 return _get_Right( inRect);
		}

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Assert,
			Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode
		)]
		public static void put_Right( System.IntPtr inRect, double inVal)
		{
			 _put_Right( inRect, inVal);
		}

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Assert,
			Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode
		)]
		public static double get_Width( System.IntPtr inRect)
		{
			 return _get_Width( inRect);
		}

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Assert,
			Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode
		)]
		public static void put_Width( System.IntPtr inRect, double inVal)
		{
			 _put_Width( inRect, inVal);
		}

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Assert,
			Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode
		)]
		public static double get_Height( System.IntPtr inRect)
		{
			 return _get_Height( inRect);
		}

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Assert,
			Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode
		)]
		public static void put_Height( System.IntPtr inRect, double inVal)
		{
			 _put_Height( inRect, inVal);
		}

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Assert,
			Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode
		)]
		public static void GetSides( System.IntPtr inRect, ref double outX1, ref double outY1, ref double outX2, ref double outY2)
		{
			 // Fills the caller's four variables in place; see _GetSides for why each must be
			 // initialised first.
			 _GetSides( inRect, ref outX1, ref outY1, ref outX2, ref outY2);
		}

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Assert,
			Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode
		)]
		public static void SetSides( System.IntPtr inRect, double inX1, double inY1, double inX2, double inY2)
		{
			 _SetSides( inRect, inX1, inY1, inX2, inY2);
		}

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Assert,
			Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode
		)]
		public static void Move( System.IntPtr inRect, double inX, double inY)
		{
			 // Forwards the two offsets unchanged; any clamping or validation is left to the
			 // native function.
			 _Move( inRect, inX, inY);
		}

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Assert,
			Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode
		)]
		public static void Magnify( System.IntPtr inRect, double inX, double inY)
		{
			 _Magnify( inRect, inX, inY);
		}

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Assert,
			Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode
		)]
		public static void Position( System.IntPtr inRect, double inX, double inY)
		{
			 _Position( inRect, inX, inY);
		}

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Assert,
			Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode
		)]
		public static void Inset( System.IntPtr inRect, double inX, double inY)
		{
			 _Inset( inRect, inX, inY);
		}

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Assert,
			Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode
		)]
		public static void Resize( System.IntPtr inRect, double inW, double inH)
		{
			 _Resize( inRect, inW, inH);
		}

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Assert,
			Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode
		)]
		public static void ResizeAndPosition( System.IntPtr inRect, double inX, double inY, double inW, double inH)
		{
			 // Sends position and size in one native call rather than two, so the rectangle is not
			 // observed in a half-updated state between a move and a resize.
			 _ResizeAndPosition( inRect, inX, inY, inW, inH);
		}
		#endregion
	}
}
