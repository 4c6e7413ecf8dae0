/*
 * Wraps a pointer to a native soup object and exposes its count plus index-based get, put and
 * remove, together with creation and deletion. Every operation checks Product.Uses32Bit and calls
 * the matching export from either the 32-bit or the 64-bit native library, so one managed build
 * serves both process widths. The struct holds nothing but the pointer, so copies share one native
 * object and compare equal. Items come back wrapped as NIndirectObject and are stored by passing
 * that wrapper's raw pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace WebAlvetor.ABCpdf8.Internal
{
    /// <summary>
    /// Auto layout means the runtime cannot marshal this struct itself, so the native calls are
    /// always given the raw _p rather than the struct.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct NSoup
    {
        #region Data

        /// <summary>
        /// Native handle; IntPtr.Zero stands for no object.
        /// </summary>
        private IntPtr _p;

        #endregion

        #region Ctors

        /// <summary>
        /// Stores the pointer as given without checking it, so passing IntPtr.Zero yields a wrapper
        /// whose IsNull is true.
        /// </summary>
        internal NSoup(IntPtr p)
        {
            _p = p;
        }

        #endregion

        #region Props

        public bool IsNull { get { return (_p == IntPtr.Zero); } }
        internal IntPtr P { get { return (_p); } }

        #endregion

        #region Eq

        /// <summary>
        /// Identity is the pointer alone: null, or a boxed value of any other type, gives false,
        /// and two wrappers around the same native object are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (obj is NSoup && this == (NSoup)obj);
        }

        /// <summary>
        /// Hashes the pointer, matching the == used by Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return (_p.GetHashCode());
        }

        public static bool operator ==(NSoup v0, NSoup v1)
        {
            return (v0._p == v1._p);
        }

        public static bool operator !=(NSoup v0, NSoup v1)
        {
            return (v0._p != v1._p);
        }

        #endregion

        #region New, Delete

        /// <summary>
        /// Passes ManagedInvoke.Data to the native constructor and wraps whatever pointer comes
        /// back without checking it.
        /// </summary>
        public static NSoup New()
        {
            return (new NSoup(Product.Uses32Bit ? N.New_32(ManagedInvoke.Data) : N.New_64(ManagedInvoke.Data)));
        }

        /// <summary>
        /// Leaves _p as it was, so IsNull stays false afterwards on this value and on every copy of
        /// it.
        /// </summary>
        public void Delete()
        {
            if (Product.Uses32Bit) N.Delete_32(_p);
            else N.Delete_64(_p);
        }

        #endregion

        #region Soup

        public int Count
        {
            get { return (Product.Uses32Bit ? N.get_Count_32(_p) : N.get_Count_64(_p)); }
        }

        /// <summary>
        /// The index goes to native code unchecked, so any range handling happens on the native
        /// side.
        /// </summary>
        public NIndirectObject get_Item(int index)
        {
            return (new NIndirectObject(Product.Uses32Bit ? N.get_Item_32(_p, index) : N.get_Item_64(_p, index)));
        }

        /// <summary>
        /// Hands over the item's raw pointer and returns the native int result unchanged.
        /// </summary>
        public int put_Item(int index, NIndirectObject thing)
        {
            return (Product.Uses32Bit ? N.put_Item_32(_p, index, thing.P) : N.put_Item_64(_p, index, thing.P));
        }

        /// <summary>
        /// Like put_Item, it forwards the index unchecked and returns the native result as is.
        /// </summary>
        public int Remove(int index)
        {
            return (Product.Uses32Bit ? N.Remove_32(_p, index) : N.Remove_64(_p, index));
        }

        #endregion

        #region API

        /// <summary>
        /// Each export is declared twice with the same entry point, once per DLL; because P/Invoke
        /// loads a library on first call, only the DLL for the branch actually taken gets loaded.
        /// SuppressUnmanagedCodeSecurity skips the runtime security stack walk on each call.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        static class N
        {
            [DllImport("ABCpdf8-32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NSoup_New")]
            public static extern IntPtr New_32(IntPtr invoke);
            [DllImport("ABCpdf8-64.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NSoup_New")]
            public static extern IntPtr New_64(IntPtr invoke);

            [DllImport("ABCpdf8-32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NSoup_Delete")]
            public static extern void Delete_32(IntPtr soup);
            [DllImport("ABCpdf8-64.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NSoup_Delete")]
            public static extern void Delete_64(IntPtr soup);

            [DllImport("ABCpdf8-32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NSoup_get_Count")]
            public static extern int get_Count_32(IntPtr soup);
            [DllImport("ABCpdf8-64.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NSoup_get_Count")]
            public static extern int get_Count_64(IntPtr soup);

            [DllImport("ABCpdf8-32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NSoup_get_Item")]
            public static extern IntPtr get_Item_32(IntPtr soup, int index);
            [DllImport("ABCpdf8-64.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NSoup_get_Item")]
            public static extern IntPtr get_Item_64(IntPtr soup, int index);

            [DllImport("ABCpdf8-32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NSoup_put_Item")]
            public static extern int put_Item_32(IntPtr soup, int index, IntPtr thing);
            [DllImport("ABCpdf8-64.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NSoup_put_Item")]
            public static extern int put_Item_64(IntPtr soup, int index, IntPtr thing);

            [DllImport("ABCpdf8-32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NSoup_Remove")]
            public static extern int Remove_32(IntPtr soup, int index);
            [DllImport("ABCpdf8-64.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NSoup_Remove")]
            public static extern int Remove_64(IntPtr soup, int index);
        }

        #endregion
    }
}
