 /*
  * Exposes the native font functions of the ABCpdfCE7 library as static C# methods. Each public
  * method passes ManagedInvoke.Data as the first native argument, followed by the caller's
  * arguments, and returns the native result without any further processing. The font count, text
  * width and option lookups use an integer font index; the family and name lookups take a text
  * argument instead.
  */
 using System;
 using System.Runtime.InteropServices;
 namespace WebAlvetor.ABCpdf7.Internal {
   static class NFont {
    /// <summary>
    /// Cdecl must match how the native export was built. CharSet.Unicode passes each String as
    /// UTF-16, and SetLastError lets Marshal.GetLastWin32Error read the native error code after the
    /// call.
    /// </summary>
    [DllImport("ABCpdfCE7", EntryPoint="NFont_GetCount", ExactSpelling=true, SetLastError=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
    private static extern Int32 _GetCount(IntPtr inInvoke);
    /// <summary>
    /// The BStr marshaling turns the native BSTR result into a managed String. A mismatch here
    /// would corrupt the returned text.
    /// </summary>
    [DllImport("ABCpdfCE7", EntryPoint="NFont_FindFamily", ExactSpelling=true, SetLastError=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.BStr)]
    private static extern String _FindFamily(IntPtr inInvoke, String inText);
    [DllImport("ABCpdfCE7", EntryPoint="NFont_FindName", ExactSpelling=true, SetLastError=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.BStr)]
    private static extern String _FindName(IntPtr inInvoke, String inText);
    [DllImport("ABCpdfCE7", EntryPoint="NFont_TextWidth", ExactSpelling=true, SetLastError=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
    private static extern Int32 _TextWidth(IntPtr inInvoke, Int32 inFontIndex, String inText);
    [DllImport("ABCpdfCE7", EntryPoint="NFont_GetOptionString", ExactSpelling=true, SetLastError=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.BStr)]
    private static extern String _GetOptionString(IntPtr inInvoke, Int32 inFontIndex, Int32 inOption);
    [DllImport("ABCpdfCE7", EntryPoint="NFont_GetOptionInt", ExactSpelling=true, SetLastError=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
    private static extern Int32 _GetOptionInt(IntPtr inInvoke, Int32 inFontIndex, Int32 inOption);

    /// <summary>
    /// The Assert stops the unmanaged-code permission check at this method, so callers further up
    /// the stack do not need that permission themselves. Each wrapper below repeats the same
    /// pattern.
    /// </summary>
    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,UnmanagedCode = true)]
    public static Int32 GetCount() {
     return _GetCount(ManagedInvoke.Data);
    }

    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,UnmanagedCode = true)]
    public static String FindFamily(String inText) {
     return _FindFamily(ManagedInvoke.Data,inText);
    }

    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,UnmanagedCode = true)]
    public static String FindName(String inText) {
     return _FindName(ManagedInvoke.Data,inText);
    }

    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,UnmanagedCode = true)]
    public static Int32 TextWidth(Int32 inFontIndex, String inText) {
     return _TextWidth(ManagedInvoke.Data,inFontIndex,inText);
    }

    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,UnmanagedCode = true)]
    public static String GetOptionString(Int32 inFontIndex, Int32 inOption) {
     return _GetOptionString(ManagedInvoke.Data,inFontIndex,inOption);
    }

    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,UnmanagedCode = true)]
    public static Int32 GetOptionInt(Int32 inFontIndex, Int32 inOption) {
     return _GetOptionInt(ManagedInvoke.Data,inFontIndex,inOption);
    }
   }
 }
