/*
 * Handle to a point object that lives in the ABCpdf native library, with X, Y and a string form
 * read and written through P/Invoke. Each call picks the 32- or 64-bit export by
 * Product.Uses32Bit. Handles made by New or Clone add a ManagedInvoke reference, and Delete frees
 * the native object before releasing it. The two-argument constructor wraps a pointer without
 * adding one. The == operator and GetHashCode compare pointers, while ValueEquals, Compare and
 * GetValueHash ask the native side to compare contents.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using WebAlvetor.ABCpdf9.Internal;
using WebAlvetor.FlashEngine;

namespace WebAlvetor.ABCpdf9.Internal {
    [StructLayout(LayoutKind.Auto)]
    [SecuritySafeCritical]
    internal struct NPoint : INOwnedPtr, INPtr {

        /// <summary>
        /// Used by New and Clone for newly created native points, registering one reference.
        /// </summary>
        private NPoint(IntPtr p) {
            _p = p;
            ManagedInvoke.AddRef(_p);
        }

        /// <summary>
        /// Wraps an existing pointer without registering a reference with ManagedInvoke.
        /// </summary>
        internal NPoint(bool ownPtr, IntPtr p) {
            _p = p;
        }

        public bool IsNull
            => _p == IntPtr.Zero;

        /// <summary>
        /// Text form of the raw pointer, produced by Utilities.GetAddressString.
        /// </summary>
        public string AddressString
            => Utilities.GetAddressString(_p);

        public override bool Equals(object obj)
            => obj is NPoint && this == (NPoint)obj;

        public override int GetHashCode()
            => _p.GetHashCode();

        /// <summary>
        /// Identity comparison: two distinct native points with equal coordinates are unequal here,
        /// while ValueEquals compares their contents.
        /// </summary>
        public static bool operator ==(NPoint v0, NPoint v1)
            => v0._p == v1._p;

        public static bool operator !=(NPoint v0, NPoint v1)
            => v0._p != v1._p;

        /// <summary>
        /// Calls the same export as Clone, but with IntPtr.Zero where Clone passes _p.
        /// </summary>
        public static NPoint New() =>
            new NPoint(!Product.Uses32Bit ? N.New_64(ManagedInvoke.Data, IntPtr.Zero) : N.New_32(ManagedInvoke.Data, IntPtr.Zero));

        /// <summary>
        /// Creates a separate native point from this one's pointer; the result holds its own
        /// reference and is freed by its own Delete.
        /// </summary>
        public NPoint Clone() =>
            new NPoint(!Product.Uses32Bit ? N.New_64(ManagedInvoke.Data, _p) : N.New_32(ManagedInvoke.Data, _p));

        /// <summary>
        /// Unlike New, the native delete takes no invoke context; the reference is released after
        /// the object is freed.
        /// </summary>
        public void Delete() {
            if (Product.Uses32Bit) N.Delete_32(_p); else N.Delete_64(_p);
            ManagedInvoke.DecRef(_p);
        }

        /// <summary>
        /// Flag 1 is passed to the native compare, and any non-zero result counts as equal.
        /// </summary>
        public bool ValueEquals(NPoint other) =>
            (Product.Uses32Bit ? N.Compare_32(_p, other._p, 1) : N.Compare_64(_p, other._p, 1)) != 0;

        /// <summary>
        /// Flag 0 is passed, and the native result is returned unchanged.
        /// </summary>
        public int Compare(NPoint other) =>
            !Product.Uses32Bit ? N.Compare_64(_p, other._p, 0) : N.Compare_32(_p, other._p, 0);

        /// <summary>
        /// Content-based hash that pairs with ValueEquals, whereas GetHashCode follows the pointer.
        /// </summary>
        public int GetValueHash() =>
            !Product.Uses32Bit ? N.GetValueHash_64(_p) : N.GetValueHash_32(_p);

        public string String {
            // The getter receives a BSTR marshalled to a .NET string; the setter passes a Unicode
            // string.
            get => !Product.Uses32Bit ? N.get_String_64(_p) : N.get_String_32(_p);
            set { if (Product.Uses32Bit) N.put_String_32(_p, value); else N.put_String_64(_p, value); }
        }

        public double X {
            get => !Product.Uses32Bit ? N.get_X_64(_p) : N.get_X_32(_p);
            set { if (Product.Uses32Bit) N.put_X_32(_p, value); else N.put_X_64(_p, value); }
        }

        public double Y {
            get => !Product.Uses32Bit ? N.get_Y_64(_p) : N.get_Y_32(_p);
            set { if (Product.Uses32Bit) N.put_Y_32(_p, value); else N.put_Y_64(_p, value); }
        }

        public static void CopyPoint(NPoint point, NPoint other) {
            // Passes point first and other second to the native copy export; neither pointer is
            // checked for null.
            if (Product.Uses32Bit) N.CopyPoint_32(point._p, other._p); else N.CopyPoint_64(point._p, other._p);
        }

        /// <summary>
        /// Raw native pointer; zero makes IsNull true.
        /// </summary>
        IntPtr _p;

        /// <summary>
        /// Each entry exists in both DLLs under one export name, and all use Cdecl with Unicode
        /// strings.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        private static class N {
            [DllImport("ABCpdf9-32.dll", EntryPoint = "NPoint_New", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr New_32(IntPtr invoke, IntPtr point);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NPoint_New", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr New_64(IntPtr invoke, IntPtr point);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NPoint_Delete", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Delete_32(IntPtr point);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NPoint_Delete", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Delete_64(IntPtr point);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NPoint_Compare", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern int Compare_32(IntPtr point, IntPtr other, int flags);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NPoint_Compare", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern int Compare_64(IntPtr point, IntPtr other, int flags);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NPoint_GetValueHash", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern int GetValueHash_32(IntPtr point);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NPoint_GetValueHash", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern int GetValueHash_64(IntPtr point);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NPoint_get_String", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string get_String_32(IntPtr point);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NPoint_get_String", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string get_String_64(IntPtr point);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NPoint_put_String", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_String_32(IntPtr point, string val);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NPoint_put_String", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_String_64(IntPtr point, string val);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NPoint_get_X", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern double get_X_32(IntPtr point);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NPoint_get_X", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern double get_X_64(IntPtr point);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NPoint_put_X", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_X_32(IntPtr point, double val);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NPoint_put_X", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_X_64(IntPtr point, double val);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NPoint_get_Y", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern double get_Y_32(IntPtr point);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NPoint_get_Y", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern double get_Y_64(IntPtr point);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NPoint_put_Y", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_Y_32(IntPtr point, double val);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NPoint_put_Y", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_Y_64(IntPtr point, double val);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NPoint_CopyPoint", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void CopyPoint_32(IntPtr point, IntPtr other);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NPoint_CopyPoint", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void CopyPoint_64(IntPtr point, IntPtr other);
        }
    }
}
