 /*
  * Wraps the native transform object of ABCpdfCE7 in static methods that all work through an
  * IntPtr handle. New is the only call that receives ManagedInvoke.Data and the only one that
  * creates a handle. Every other method, Delete included, takes that handle as its first argument.
  * Most operations return nothing, so their effect lands on the native object behind the handle,
  * and the order of the calls decides its final state. The transform can be read or written as a
  * string, as six separate doubles, or one element at a time.
  */
 using System;
 using System.Runtime.InteropServices;
 namespace WebAlvetor.ABCpdf7.Internal {
   static class NTransform {
    /// <summary>
    /// Returns the handle that every other method in this class expects as inTrans.
    /// </summary>
    [DllImport("ABCpdfCE7", EntryPoint="NTransform_New", ExactSpelling=true, SetLastError=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
    private static extern IntPtr _New(IntPtr inInvoke);
    /// <summary>
    /// Takes the handle that New returned. The IntPtr it returns is passed back to the caller
    /// unchanged.
    /// </summary>
    [DllImport("ABCpdfCE7", EntryPoint="NTransform_Delete", ExactSpelling=true, SetLastError=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
    private static extern IntPtr _Delete(IntPtr inTrans);
    /// <summary>
    /// The BStr marshaling converts the native string into a managed String. put_String sends a
    /// UTF-16 string in the opposite direction.
    /// </summary>
    [DllImport("ABCpdfCE7", EntryPoint="NTransform_get_String", ExactSpelling=true, SetLastError=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.BStr)]
    private static extern String _get_String(IntPtr inTrans);
    [DllImport("ABCpdfCE7", EntryPoint="NTransform_put_String", ExactSpelling=true, SetLastError=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
    private static extern void _put_String(IntPtr inTrans, String inVal);
    /// <summary>
    /// The six ref parameters are filled by the native side in the listed order: out11, out12,
    /// out21, out22, outX, outY. SetTransform takes the same six values in the same order.
    /// </summary>
    [DllImport("ABCpdfCE7", EntryPoint="NTransform_GetTransform", ExactSpelling=true, SetLastError=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
    private static extern void _GetTransform(IntPtr inTrans, ref Double out11, ref Double out12, ref Double out21, ref Double out22, ref Double outX, ref Double outY);
    [DllImport("ABCpdfCE7", EntryPoint="NTransform_SetTransform", ExactSpelling=true, SetLastError=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
    private static extern void _SetTransform(IntPtr inTrans, Double in11, Double in12, Double in21, Double in22, Double inX, Double inY);
    /// <summary>
    /// Reads a single value that is chosen by a source index and a destination index.
    /// </summary>
    [DllImport("ABCpdfCE7", EntryPoint="NTransform_GetElement", ExactSpelling=true, SetLastError=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
    private static extern double _GetElement(IntPtr inTrans, Int32 inSourceIndex, Int32 inDestIndex);
    [DllImport("ABCpdfCE7", EntryPoint="NTransform_Reset", ExactSpelling=true, SetLastError=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
    private static extern void _Reset(IntPtr inTrans);
    [DllImport("ABCpdfCE7", EntryPoint="NTransform_Invert", ExactSpelling=true, SetLastError=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
    private static extern void _Invert(IntPtr inTrans);
    [DllImport("ABCpdfCE7", EntryPoint="NTransform_Translate", ExactSpelling=true, SetLastError=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
    private static extern void _Translate(IntPtr inTrans, Double inX, Double inY);
    /// <summary>
    /// Rotate takes degrees and RotateRadians takes radians. Both turn about the anchor point given
    /// by inAnchorX and inAnchorY.
    /// </summary>
    [DllImport("ABCpdfCE7", EntryPoint="NTransform_Rotate", ExactSpelling=true, SetLastError=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
    private static extern void _Rotate(IntPtr inTrans, Double inDegrees, Double inAnchorX, Double inAnchorY);
    [DllImport("ABCpdfCE7", EntryPoint="NTransform_RotateRadians", ExactSpelling=true, SetLastError=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
    private static extern void _RotateRadians(IntPtr inTrans, Double inRadians, Double inAnchorX, Double inAnchorY);
    /// <summary>
    /// Magnify and Skew also take an anchor point after their two amounts. The x and y amounts are
    /// passed separately.
    /// </summary>
    [DllImport("ABCpdfCE7", EntryPoint="NTransform_Magnify", ExactSpelling=true, SetLastError=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
    private static extern void _Magnify(IntPtr inTrans, Double inScaleX, Double inScaleY, Double inAnchorX, Double inAnchorY);
    [DllImport("ABCpdfCE7", EntryPoint="NTransform_Skew", ExactSpelling=true, SetLastError=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
    private static extern void _Skew(IntPtr inTrans, Double inSkewX, Double inSkewY, Double inAnchorX, Double inAnchorY);

    /// <summary>
    /// The Assert lets callers that lack unmanaged-code permission still reach the native call.
    /// This applies to every wrapper in this class.
    /// </summary>
    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,UnmanagedCode = true)]
    public static IntPtr New() {
     return _New(ManagedInvoke.Data);
    }

    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,UnmanagedCode = true)]
    public static IntPtr Delete(IntPtr inTrans) {
     return _Delete(inTrans);
    }

    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,UnmanagedCode = true)]
    public static String get_String(IntPtr inTrans) {
     return _get_String(inTrans);
    }

    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,UnmanagedCode = true)]
    public static void put_String(IntPtr inTrans, String inVal) {
     _put_String(inTrans,inVal);
    }

    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,UnmanagedCode = true)]
    public static void GetTransform(IntPtr inTrans, ref Double out11, ref Double out12, ref Double out21, ref Double out22, ref Double outX, ref Double outY) {
     // The ref arguments are forwarded as they are, so the caller's own variables receive the
     // native values.
     _GetTransform(inTrans,ref out11,ref out12,ref out21,ref out22,ref outX,ref outY);
    }

    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,UnmanagedCode = true)]
    public static void SetTransform(IntPtr inTrans, Double in11, Double in12, Double in21, Double in22, Double inX, Double inY) {
     _SetTransform(inTrans,in11,in12,in21,in22,inX,inY);
    }

    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,UnmanagedCode = true)]
    public static double GetElement(IntPtr inTrans, Int32 inSourceIndex, Int32 inDestIndex) {
     return _GetElement(inTrans,inSourceIndex,inDestIndex);
    }

    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,UnmanagedCode = true)]
    public static void Reset(IntPtr inTrans) {
     _Reset(inTrans);
    }

    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,UnmanagedCode = true)]
    public static void Invert(IntPtr inTrans) {
     _Invert(inTrans);
    }

    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,UnmanagedCode = true)]
    public static void Translate(IntPtr inTrans, Double inX, Double inY) {
     _Translate(inTrans,inX,inY);
    }

    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,UnmanagedCode = true)]
    public static void Rotate(IntPtr inTrans, Double inDegrees, Double inAnchorX, Double inAnchorY) {
     _Rotate(inTrans,inDegrees,inAnchorX,inAnchorY);
    }

    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,UnmanagedCode = true)]
    public static void RotateRadians(IntPtr inTrans, Double inRadians, Double inAnchorX, Double inAnchorY) {
     _RotateRadians(inTrans,inRadians,inAnchorX,inAnchorY);
    }

    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,UnmanagedCode = true)]
    public static void Magnify(IntPtr inTrans, Double inScaleX, Double inScaleY, Double inAnchorX, Double inAnchorY) {
     _Magnify(inTrans,inScaleX,inScaleY,inAnchorX,inAnchorY);
    }

    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,UnmanagedCode = true)]
    public static void Skew(IntPtr inTrans, Double inSkewX, Double inSkewY, Double inAnchorX, Double inAnchorY) {
     _Skew(inTrans,inSkewX,inSkewY,inAnchorX,inAnchorY);
    }
   }
 }
