/*
 * Holds a native color pipe pointer in a value type and forwards color conversion to the native
 * library. Each call picks the 32-bit or 64-bit export from Product.Uses32Bit. The wrapper does no
 * reference counting and has no Delete, so it only carries the pointer value it was given;
 * equality compares that pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace WebAlvetor.ABCpdf9.Internal {
    [SecuritySafeCritical]
    [StructLayout(LayoutKind.Auto)]
    internal struct NColorPipe : INPtr {
        [SuppressUnmanagedCodeSecurity]
        private static class N {
            [DllImport("ABCpdf9-32.dll", EntryPoint = "NColorPipe_ConvertColor", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static int ConvertColor_32(IntPtr invoke, IntPtr pipe, double[] color, int comps, double[] outColor, int inSize);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NColorPipe_ConvertColor", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static int ConvertColor_64(IntPtr invoke, IntPtr pipe, double[] color, int comps, double[] outColor, int inSize);
        }

        private IntPtr _p;

        internal NColorPipe(IntPtr p) { _p = p; }

        public bool IsNull { get { return _p == IntPtr.Zero; } }
        internal IntPtr P { get { return _p; } }

        public override bool Equals(Object obj) { return (obj is NColorPipe && this == (NColorPipe)obj); }
        public override int GetHashCode() { return _p.GetHashCode(); }
        public static bool operator ==(NColorPipe v0, NColorPipe v1) { return (IntPtr)v0._p == (IntPtr)v1._p; }
        public static bool operator !=(NColorPipe v0, NColorPipe v1) { return (IntPtr)v0._p != (IntPtr)v1._p; }

        /// <summary>
        /// Passes each array's full length as the count. A null array throws NullReferenceException
        /// here, before any native call.
        /// </summary>
        public int ConvertColor(double[] color, double[] outColor) { return ConvertColor(color, color.Length, outColor, outColor.Length); }
        public int ConvertColor(double[] color, int comps, double[] outColor, int size) {
            // The native int result is returned unchanged. comps and size are not checked against
            // the array lengths here, so callers of this overload keep them consistent.
            return Product.Uses32Bit ? N.ConvertColor_32(ManagedInvoke.Data, _p, color, comps, outColor, size) : N.ConvertColor_64(ManagedInvoke.Data, _p, color, comps, outColor, size);
        }
    }
}
