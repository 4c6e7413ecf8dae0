/*
 * Wraps a native point object as a value-type handle, so managed code can create, read, write,
 * copy and delete it. Every operation checks Product.Uses32Bit on each call and then calls the
 * matching export in either the 32-bit or the 64-bit native DLL. The struct holds only the native
 * pointer, so all of its state lives on the native side. A point comes from New or from an
 * existing pointer, is read and written through String, X and Y, and must be released with Delete.
 */
using System;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security;
using WebAlvetor.ABCpdf8;

namespace WebAlvetor.ABCpdf8.Internal
{
    /// <summary>
    /// With automatic layout the struct cannot be marshaled by value to native code, so only its
    /// pointer field ever crosses the boundary.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct NPoint
    {
        /// <summary>
        /// The native object's address; zero means no object. Copies of the struct share one native
        /// object, so after Delete no copy may be used.
        /// </summary>
        private IntPtr _p;

        /// <summary>
        /// Each entry point is declared twice with the same EntryPoint name, once per DLL, and the
        /// outer struct picks one at run time. SuppressUnmanagedCodeSecurity skips the security
        /// stack walk on each call.
        /// </summary>
        [SuppressUnmanagedCodeSecurity()] private static class N
        {
            /// <summary>
            /// ManagedInvoke.Data is passed through unchanged to the native constructor.
            /// </summary>
            [DllImport("ABCpdf8-32.dll", EntryPoint = "NPoint_New", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)] public static extern IntPtr New_32(IntPtr invoke);
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NPoint_New", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)] public static extern IntPtr New_64(IntPtr invoke);

            [DllImport("ABCpdf8-32.dll", EntryPoint = "NPoint_Delete", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)] public static extern void Delete_32(IntPtr point);
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NPoint_Delete", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)] public static extern void Delete_64(IntPtr point);

            /// <summary>
            /// The native side returns a BSTR, which the marshaler turns into a managed string and
            /// frees.
            /// </summary>
            [DllImport("ABCpdf8-32.dll", EntryPoint = "NPoint_get_String", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)][return: MarshalAs(UnmanagedType.BStr)] public static extern string get_String_32(IntPtr point);
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NPoint_get_String", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)][return: MarshalAs(UnmanagedType.BStr)] public static extern string get_String_64(IntPtr point);
            /// <summary>
            /// CharSet.Unicode makes the marshaler pass the string as UTF-16.
            /// </summary>
            [DllImport("ABCpdf8-32.dll", EntryPoint = "NPoint_put_String", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)] public static extern void put_String_32(IntPtr point, string val);
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NPoint_put_String", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)] public static extern void put_String_64(IntPtr point, string val);

            [DllImport("ABCpdf8-32.dll", EntryPoint = "NPoint_get_X", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)] public static extern double get_X_32(IntPtr point);
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NPoint_get_X", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)] public static extern double get_X_64(IntPtr point);
            [DllImport("ABCpdf8-32.dll", EntryPoint = "NPoint_put_X", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)] public static extern void put_X_32(IntPtr point, double val);
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NPoint_put_X", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)] public static extern void put_X_64(IntPtr point, double val);

            [DllImport("ABCpdf8-32.dll", EntryPoint = "NPoint_get_Y", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)] public static extern double get_Y_32(IntPtr point);
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NPoint_get_Y", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)] public static extern double get_Y_64(IntPtr point);
            [DllImport("ABCpdf8-32.dll", EntryPoint = "NPoint_put_Y", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)] public static extern void put_Y_32(IntPtr point, double val);
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NPoint_put_Y", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)] public static extern void put_Y_64(IntPtr point, double val);

            [DllImport("ABCpdf8-32.dll", EntryPoint = "NPoint_CopyPoint", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)] public static extern void CopyPoint_32(IntPtr point, IntPtr otherPoint);
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NPoint_CopyPoint", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)] public static extern void CopyPoint_64(IntPtr point, IntPtr otherPoint);
        }

        /// <summary>
        /// Wraps the given pointer without checking it, so IntPtr.Zero yields a null handle.
        /// </summary>
        internal NPoint(IntPtr p) { _p = p; }

        /// <summary>
        /// Equality is by native address, not by coordinates: two separate points both at X = 1, Y
        /// = 2 compare unequal, while two copies of one handle compare equal.
        /// </summary>
        public static bool operator ==(NPoint v0, NPoint v1) { return ((IntPtr)v0._p == (IntPtr)v1._p); }
        public static bool operator !=(NPoint v0, NPoint v1) { return ((IntPtr)v0._p != (IntPtr)v1._p); }

        public bool IsNull { get { return (_p == IntPtr.Zero); } }
        public string AddressString { get { return Utilities.GetAddressString(_p); } }
        /// <summary>
        /// Boxed values of other types, or null, compare unequal.
        /// </summary>
        public override bool Equals(object obj) { return (obj is NPoint && this == (NPoint)obj); }
        /// <summary>
        /// Hashes the pointer so that handles equal under == give equal hashes.
        /// </summary>
        public override int GetHashCode() { return _p.GetHashCode(); }

        /// <summary>
        /// The caller owns the new native object and must call Delete exactly once.
        /// </summary>
        public static NPoint New() { return new NPoint(Product.Uses32Bit ? N.New_32(ManagedInvoke.Data) : N.New_64(ManagedInvoke.Data)); }
        /// <summary>
        /// The native object is freed but _p keeps its old value, so IsNull stays false afterwards.
        /// </summary>
        public void Delete() { if (Product.Uses32Bit) N.Delete_32(_p); else N.Delete_64(_p); }

        /// <summary>
        /// Each getter and setter makes one native call on every access, so no value is cached on
        /// the managed side.
        /// </summary>
        public String String { get { return (Product.Uses32Bit ? N.get_String_32(_p) : N.get_String_64(_p)); } set {  if (Product.Uses32Bit) N.put_String_32(_p, value); else N.put_String_64(_p, value); } }
        public Double X { get { return (Product.Uses32Bit ? N.get_X_32(_p) : N.get_X_64(_p)); } set {  if (Product.Uses32Bit) N.put_X_32(_p, value); else N.put_X_64(_p, value); } }
        public Double Y { get { return (Product.Uses32Bit ? N.get_Y_32(_p) : N.get_Y_64(_p)); } set {  if (Product.Uses32Bit) N.put_Y_32(_p, value); else N.put_Y_64(_p, value); } }

        /// <summary>
        /// Both raw handles are passed to the native copy routine, and neither one is checked for
        /// null first.
        /// </summary>
        public static void CopyPoint(NPoint point, NPoint otherPoint) { if (Product.Uses32Bit) N.CopyPoint_32(point._p, otherPoint._p); else N.CopyPoint_64(point._p, otherPoint._p); }
    }
}
