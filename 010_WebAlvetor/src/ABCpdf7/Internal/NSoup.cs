/*
 * Wraps a set of cdecl exports from the native library so managed code can create a native object,
 * read its count, get, put and remove items by index, and delete it. Each public method asserts
 * unmanaged-code permission and passes its arguments unchanged to the matching import, returning
 * the native result as is. New supplies ManagedInvoke.Data to the native constructor and returns a
 * handle, which every other method takes as its first argument. No result is checked or converted
 * here, so error codes reach the caller untouched.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace WebAlvetor.ABCpdf7.Internal
{
    internal static class NSoup
    {
        /// <summary>
        /// SetLastError makes the runtime keep the native error code, so a caller can read it
        /// through Marshal.GetLastWin32Error right after the call.
        /// </summary>
        [DllImport("ABCpdfCE7.dll", EntryPoint = "NSoup_New", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr _New(IntPtr inInvoke);

        /// <summary>
        /// The Assert ends the permission stack walk here, so callers that lack unmanaged-code
        /// permission can still reach the native entry point.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static IntPtr New()
        {
            return _New(ManagedInvoke.Data);
        }

        [DllImport("ABCpdfCE7.dll", EntryPoint = "NSoup_Delete", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr _Delete(IntPtr inTS);

        [SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static IntPtr Delete(IntPtr inTS)
        {
            return _Delete(inTS);
        }

        [DllImport("ABCpdfCE7.dll", EntryPoint = "NSoup_get_Count", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        static extern Int32 _get_Count(IntPtr inTS);

        [SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static Int32 get_Count(IntPtr inTS)
        {
            return _get_Count(inTS);
        }

        [DllImport("ABCpdfCE7.dll", EntryPoint = "NSoup_get_Item", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr _get_Item(IntPtr inTS, Int32 inItem);

        /// <summary>
        /// The index goes to native code unchecked; any range rule for it is enforced, if at all,
        /// on the native side.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static IntPtr get_Item(IntPtr inTS, Int32 inItem)
        {
            return _get_Item(inTS, inItem);
        }

        [DllImport("ABCpdfCE7.dll", EntryPoint = "NSoup_put_Item", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        static extern Int32 _put_Item(IntPtr inTS, Int32 inIndex, IntPtr inThing);

        /// <summary>
        /// Both the index and the item handle are passed through unchanged, and the Int32 result
        /// comes straight from the native call.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static Int32 put_Item(IntPtr inTS, Int32 inIndex, IntPtr inThing)
        {
            return _put_Item(inTS, inIndex, inThing);
        }

        [DllImport("ABCpdfCE7.dll", EntryPoint = "NSoup_Remove", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        static extern Int32 _Remove(IntPtr inTS, Int32 inItem);

        [SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static Int32 Remove(IntPtr inTS, Int32 inItem)
        {
            return _Remove(inTS, inItem);
        }
    }
}
