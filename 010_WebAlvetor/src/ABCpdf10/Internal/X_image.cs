/*
 * Thin value-type handles over native image objects and color-conversion pipes that live in the
 * ABCpdf10 native libraries. Every member checks Product.Uses32Bit and calls either the 32-bit or
 * the 64-bit export of the same entry point, passing the stored pointer. Equality and hashing
 * compare only that pointer. NImage.New creates the native image with ManagedInvoke.Data and
 * registers it with AddRef, and Delete frees it and then calls DecRef. Loading goes through
 * SetFile, SetData or SetDataAdopt, which report problems through an out error string instead of
 * throwing; the frame, size, resolution and orientation members then read or change the loaded
 * image.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf10;
using WebAlvetor.ABCpdf10.Interface;
using WebAlvetor.ABCpdf10.Operations;

#pragma warning disable 0675, 1570, 1572, 1587, 1591, 3016

namespace WebAlvetor.ABCpdf10.Internal {
    /// <summary>
    /// Handle to a native image. It is a struct, so every copy holds the same raw pointer, and none
    /// of them frees anything until Delete is called explicitly on one of them.
    /// </summary>
    [StructLayout(LayoutKind.Auto), SecuritySafeCritical]
    internal struct NImage : INOwnedPtr {
        /// <summary>
        /// Raw native pointer. Zero means no image is attached, which IsNull reports.
        /// </summary>
        IntPtr _p;
        /// <summary>
        /// Used only by New. It registers the fresh pointer with ManagedInvoke.AddRef so that the
        /// DecRef in Delete has a matching call.
        /// </summary>
        private NImage(IntPtr p) {_p = p; ManagedInvoke.AddRef(_p);}
        /// <summary>
        /// Wraps an existing pointer without calling AddRef. The bool argument only gives this
        /// overload a different signature from the private constructor.
        /// </summary>
        internal NImage(bool ownPtr, IntPtr p) { _p = p; }
        public bool IsNull {get {return _p == IntPtr.Zero;}}
        internal IntPtr P { get { return _p; }}
        /// <summary>
        /// Equality is pointer identity. Two handles are equal exactly when they wrap the same
        /// native object, regardless of the image content.
        /// </summary>
        public override bool Equals(Object obj) { return obj is NImage && this == (NImage)obj; }
        public override int GetHashCode() { return _p.GetHashCode(); }
        /// <summary>
        /// Both operators compare _p directly, so two null handles compare equal.
        /// </summary>
        public static bool operator ==(NImage v0, NImage v1) { return v0._p == v1._p; }
        public static bool operator !=(NImage v0, NImage v1) { return v0._p != v1._p; }

        /// <summary>
        /// SuppressUnmanagedCodeSecurity skips the code-access security stack walk on every
        /// P/Invoke call in this class. DllImport loads a library lazily on its first call, so only
        /// the DLL chosen by Product.Uses32Bit is ever loaded.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        static class N
        {
            /// <summary>
            /// Receives ManagedInvoke.Data as its only argument and returns the new native image
            /// pointer.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NImage_New", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern IntPtr New_32(IntPtr invoke);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NImage_New", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern IntPtr New_64(IntPtr invoke);

            [DllImport("ABCpdf10-32.dll", EntryPoint = "NImage_Delete", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern void Delete_32(IntPtr img);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NImage_Delete", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern void Delete_64(IntPtr img);

            /// <summary>
            /// The error text comes back as a BSTR that the marshaler turns into a managed string.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NImage_SetFile", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern void SetFile_32(IntPtr img, string path, [MarshalAs(UnmanagedType.BStr)] out string outErr);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NImage_SetFile", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern void SetFile_64(IntPtr img, string path, [MarshalAs(UnmanagedType.BStr)] out string outErr);

            /// <summary>
            /// The byte array is passed with a separate length, so only the first len bytes are
            /// meant to be read.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NImage_SetData", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern void SetData_32(IntPtr img, byte[] data, int len, [MarshalAs(UnmanagedType.BStr)] out string outErr);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NImage_SetData", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern void SetData_64(IntPtr img, byte[] data, int len, [MarshalAs(UnmanagedType.BStr)] out string outErr);

            /// <summary>
            /// data is passed by ref, so the native side can write a different pointer back into
            /// the caller's variable. pos and len are 64-bit, so they can address more than the int
            /// range that SetData allows.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NImage_SetDataAdopt", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern void SetDataAdopt_32(IntPtr img, ref IntPtr data, long pos, long len, bool adopt, [MarshalAs(UnmanagedType.BStr)] out string outErr);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NImage_SetDataAdopt", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern void SetDataAdopt_64(IntPtr img, ref IntPtr data, long pos, long len, bool adopt, [MarshalAs(UnmanagedType.BStr)] out string outErr);

            /// <summary>
            /// Takes the mask image as a second raw image pointer, together with an invert flag.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NImage_SetMask", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern void SetMask_32(IntPtr img, IntPtr msk, bool invert, [MarshalAs(UnmanagedType.BStr)] out string outErr);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NImage_SetMask", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern void SetMask_64(IntPtr img, IntPtr msk, bool invert, [MarshalAs(UnmanagedType.BStr)] out string outErr);

            /// <summary>
            /// The returned BSTR is converted to a managed string, and the marshaler frees the
            /// native BSTR afterwards.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NImage_get_Type", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] [return: MarshalAs(UnmanagedType.BStr)] public static extern string get_Type_32(IntPtr img);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NImage_get_Type", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] [return: MarshalAs(UnmanagedType.BStr)] public static extern string get_Type_64(IntPtr img);

            /// <summary>
            /// Passes a plain int to the native image. The meaning of its values is defined
            /// natively.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NImage_SetModule", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern void SetModule_32(IntPtr img, int val);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NImage_SetModule", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern void SetModule_64(IntPtr img, int val);

            /// <summary>
            /// Passes an error-handling mode as a plain int.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NImage_SetEPSDefaults", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern void SetEPSDefaults_32(IntPtr img, int errorHandling);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NImage_SetEPSDefaults", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern void SetEPSDefaults_64(IntPtr img, int errorHandling);

            /// <summary>
            /// Frame count, frame rate and the current frame are separate exports. Setting a frame
            /// goes through put_Frame.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NImage_get_FrameCount", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern int get_FrameCount_32(IntPtr img);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NImage_get_FrameCount", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern int get_FrameCount_64(IntPtr img);

            [DllImport("ABCpdf10-32.dll", EntryPoint = "NImage_get_FrameRate", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern double get_FrameRate_32(IntPtr img);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NImage_get_FrameRate", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern double get_FrameRate_64(IntPtr img);

            [DllImport("ABCpdf10-32.dll", EntryPoint = "NImage_get_Frame", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern int get_Frame_32(IntPtr img);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NImage_get_Frame", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern int get_Frame_64(IntPtr img);
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NImage_put_Frame", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern void put_Frame_32(IntPtr img, int val);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NImage_put_Frame", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern void put_Frame_64(IntPtr img, int val);

            /// <summary>
            /// Width and height are returned as ints in whatever units the native image uses.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NImage_get_Width", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern int get_Width_32(IntPtr img);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NImage_get_Width", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern int get_Width_64(IntPtr img);
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NImage_get_Height", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern int get_Height_32(IntPtr img);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NImage_get_Height", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern int get_Height_64(IntPtr img);

            /// <summary>
            /// A bool return uses the default 4-byte Win32 BOOL marshaling.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NImage_get_HasRealRes", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern bool get_HasRealRes_32(IntPtr img);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NImage_get_HasRealRes", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern bool get_HasRealRes_64(IntPtr img);

            /// <summary>
            /// Horizontal and vertical resolution are read separately as doubles.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NImage_get_HRes", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern double get_HRes_32(IntPtr img);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NImage_get_HRes", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern double get_HRes_64(IntPtr img);

            [DllImport("ABCpdf10-32.dll", EntryPoint = "NImage_get_VRes", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern double get_VRes_32(IntPtr img);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NImage_get_VRes", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern double get_VRes_64(IntPtr img);

            /// <summary>
            /// Reports the orientation stored for the image, as opposed to the one applied through
            /// ApplyOrientation.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NImage_get_Orientation", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern int get_Orientation_32(IntPtr img);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NImage_get_Orientation", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern int get_Orientation_64(IntPtr img);

            /// <summary>
            /// A single export serves both reading and applying orientation. The int argument
            /// selects the action, and the int result is returned to the caller.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NImage_ApplyOrientation", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern int ApplyOrientation_32(IntPtr img, int val);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NImage_ApplyOrientation", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern int ApplyOrientation_64(IntPtr img, int val);

            /// <summary>
            /// Both of these return raw rectangle pointers, which the wrappers below turn into
            /// NRect values.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NImage_get_Selection", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern IntPtr get_Selection_32(IntPtr img);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NImage_get_Selection", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern IntPtr get_Selection_64(IntPtr img);

            [DllImport("ABCpdf10-32.dll", EntryPoint = "NImage_get_BoundingBox", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern IntPtr get_BoundingBox_32(IntPtr img);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NImage_get_BoundingBox", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern IntPtr get_BoundingBox_64(IntPtr img);

            [DllImport("ABCpdf10-32.dll", EntryPoint = "NImage_get_Indirect", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern bool get_Indirect_32(IntPtr img);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NImage_get_Indirect", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern bool get_Indirect_64(IntPtr img);

            /// <summary>
            /// Clears the native image through the stored pointer.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NImage_Clear", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern void Clear_32(IntPtr img);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NImage_Clear", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern void Clear_64(IntPtr img);
        }

        /// <summary>
        /// The allocation uses the same ManagedInvoke.Data that the color pipe passes on each
        /// conversion.
        /// </summary>
        public static NImage New() { return new NImage(Product.Uses32Bit ? N.New_32(ManagedInvoke.Data) : N.New_64(ManagedInvoke.Data)); }
        /// <summary>
        /// Native delete runs before DecRef, while the pointer is still registered. _p is not reset
        /// afterwards, so this handle and any copies still hold the freed address.
        /// </summary>
        public void Delete() { if(Product.Uses32Bit) N.Delete_32(_p); else N.Delete_64(_p); ManagedInvoke.DecRef(_p); }
        /// <summary>
        /// XPath.DemandSpecial runs before the native call and demands read access to the path.
        /// Because path is passed by ref, the native side receives whatever value it leaves behind.
        /// </summary>
        public void SetFile(string path, out string outErr) { XPath.DemandSpecial(FileIOPermissionAccess.Read, ref path); if(Product.Uses32Bit) N.SetFile_32(_p, path, out outErr); else N.SetFile_64(_p, path, out outErr); }
        /// <summary>
        /// len is forwarded as given and is not checked against data.Length.
        /// </summary>
        public void SetData(byte[] data, int len, out string outErr) { if(Product.Uses32Bit) N.SetData_32(_p, data, len, out outErr); else N.SetData_64(_p, data, len, out outErr); }
        /// <summary>
        /// Passes the caller's pointer variable by ref so that a replaced pointer from the native
        /// side reaches the caller.
        /// </summary>
        public void SetDataAdopt(ref IntPtr data, long pos, long len, bool adopt, out string outErr) { if(Product.Uses32Bit) N.SetDataAdopt_32(_p, ref data, pos, len, adopt, out outErr); else N.SetDataAdopt_64(_p, ref data, pos, len, adopt, out outErr); }
        /// <summary>
        /// Passes only the mask's raw pointer, so the mask handle itself stays under the caller's
        /// control.
        /// </summary>
        public void SetMask(NImage msk, bool invert, out string outErr) { if(Product.Uses32Bit) N.SetMask_32(_p, msk._p, invert, out outErr); else N.SetMask_64(_p, msk._p, invert, out outErr); }
        /// <summary>
        /// Read from native code on every access and not cached.
        /// </summary>
        public string Type { get { return Product.Uses32Bit ? N.get_Type_32(_p) : N.get_Type_64(_p); } }
        public void SetModule(int val) { if(Product.Uses32Bit) N.SetModule_32(_p, val); else N.SetModule_64(_p, val); }
        public void SetEPSDefaults(int errorHandling) { if(Product.Uses32Bit) N.SetEPSDefaults_32(_p, errorHandling); else N.SetEPSDefaults_64(_p, errorHandling); }
        public int FrameCount { get { return Product.Uses32Bit ? N.get_FrameCount_32(_p) : N.get_FrameCount_64(_p); } }
        public double FrameRate { get { return Product.Uses32Bit ? N.get_FrameRate_32(_p) : N.get_FrameRate_64(_p); } }
        /// <summary>
        /// The getter and setter each make a separate native call, so the value always reflects the
        /// native state.
        /// </summary>
        public int Frame { get { return Product.Uses32Bit ? N.get_Frame_32(_p) : N.get_Frame_64(_p); } set { if(Product.Uses32Bit) N.put_Frame_32(_p, value); else N.put_Frame_64(_p, value); } }
        public int Width { get { return Product.Uses32Bit ? N.get_Width_32(_p) : N.get_Width_64(_p); } }
        public int Height { get { return Product.Uses32Bit ? N.get_Height_32(_p) : N.get_Height_64(_p); } }
        public bool HasRealRes { get { return Product.Uses32Bit ? N.get_HasRealRes_32(_p) : N.get_HasRealRes_64(_p); } }
        public double HRes { get { return Product.Uses32Bit ? N.get_HRes_32(_p) : N.get_HRes_64(_p); } }
        public double VRes { get { return Product.Uses32Bit ? N.get_VRes_32(_p) : N.get_VRes_64(_p); } }
        public int Orientation { get { return Product.Uses32Bit ? N.get_Orientation_32(_p) : N.get_Orientation_64(_p); } }
        /// <summary>
        /// The getter passes 0 to ApplyOrientation. The setter always passes a negative number, so
        /// the two never send the same argument.
        /// </summary>
        public int AppliedOrientation
        {
            get { return Product.Uses32Bit ? N.ApplyOrientation_32(_p, 0) : N.ApplyOrientation_64(_p, 0); }
            set 
            {
                // Acts as a whitelist: only the eight multiples of 90 between -360 and 270 that
                // are listed pass through, and any other value throws before the native call.
                switch(value) 
                {
                    case 0: break;
                    case -90: break;
                    case 180: break;
                    case -270: break;
                    case 270: break;
                    case 90: break;
                    case -360: break;
                    case -180: break;
                    default: throw PDFException.Create("Invalid value.");
                }
                // Every allowed value is shifted down by 360, which keeps the argument non-zero
                // and apart from the getter's 0. For example, 90 becomes -270, 0 becomes -360 and
                // -90 becomes -450.
                int rslt = Product.Uses32Bit ? N.ApplyOrientation_32(_p, value - 360) : N.ApplyOrientation_64(_p, value - 360);
                // A non-zero result does not throw immediately. The stored orientation is read
                // first, and the request is still accepted if it already equals the value asked
                // for.
                if(rslt != 0)
                { 
                    // rslt is reused to hold Orientation. For example, asking for 180 on an image
                    // whose Orientation reads 180 passes, while any other reading throws.
                    rslt = Orientation;
                    if(value != rslt) throw PDFException.Create("Image does not support orientation.");
                }
            }
        }
        /// <summary>
        /// Each call fetches a fresh rectangle from native code and wraps the pointer in an NRect,
        /// passing false as its first argument, with no AddRef here.
        /// </summary>
        public NRect get_Selection() { return new NRect(false, Product.Uses32Bit ? N.get_Selection_32(_p) : N.get_Selection_64(_p)); }
        /// <summary>
        /// Same pattern as get_Selection, but for the image's bounding box.
        /// </summary>
        public NRect get_BoundingBox() { return new NRect(false, Product.Uses32Bit ? N.get_BoundingBox_32(_p) : N.get_BoundingBox_64(_p)); }
        /// <summary>
        /// Read directly from the native image on every access.
        /// </summary>
        public bool Indirect { get { return Product.Uses32Bit ? N.get_Indirect_32(_p) : N.get_Indirect_64(_p); } }
        /// <summary>
        /// Calls the native clear on the stored pointer. The handle keeps that pointer, so it stays
        /// usable for later calls.
        /// </summary>
        public void Clear() { if(Product.Uses32Bit) N.Clear_32(_p); else N.Clear_64(_p); }
    }

    /// <summary>
    /// Non-owning handle to a native color pipe. It implements INPtr rather than INOwnedPtr and has
    /// no members that create or delete a pipe.
    /// </summary>
    [StructLayout(LayoutKind.Auto), SecuritySafeCritical]
    internal struct NColorPipe : INPtr {
        /// <summary>
        /// Raw pipe pointer that is passed into every conversion.
        /// </summary>
        IntPtr _p;
        /// <summary>
        /// Stores the pointer as given, with no reference-count call.
        /// </summary>
        internal NColorPipe(IntPtr p) { _p = p; }
        public bool IsNull {get {return _p == IntPtr.Zero;}}
        internal IntPtr P { get { return _p; }}
        public override bool Equals(Object obj) { return obj is NColorPipe && this == (NColorPipe)obj; }
        public override int GetHashCode() { return _p.GetHashCode(); }
        public static bool operator ==(NColorPipe v0, NColorPipe v1) { return v0._p == v1._p; }
        public static bool operator !=(NColorPipe v0, NColorPipe v1) { return v0._p != v1._p; }

        [SuppressUnmanagedCodeSecurity]
        static class N
        {
            /// <summary>
            /// Unlike the image exports, each conversion also receives ManagedInvoke.Data ahead of
            /// the pipe pointer. The component count of the input and the capacity of the output
            /// are passed separately.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NColorPipe_ConvertColor", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern int ConvertColor_32(IntPtr invoke, IntPtr pipe, double[] color, int comps, double[] outColor, int inSize);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NColorPipe_ConvertColor", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Unicode, SetLastError = true)] public static extern int ConvertColor_64(IntPtr invoke, IntPtr pipe, double[] color, int comps, double[] outColor, int inSize);
        }

        /// <summary>
        /// Uses the full length of each array as the count. A null array throws
        /// NullReferenceException at .Length, before any native call.
        /// </summary>
        public int ConvertColor(double[] color, double[] outColor) { return ConvertColor(color, color.Length, outColor, outColor.Length); }
        /// <summary>
        /// double[] is blittable, so the marshaler pins both arrays and the native code writes
        /// straight into outColor. The native int result is returned unchanged and is not checked
        /// here.
        /// </summary>
        public int ConvertColor(double[] color, int comps, double[] outColor, int size) { return Product.Uses32Bit ? N.ConvertColor_32(ManagedInvoke.Data, _p, color, comps, outColor, size) : N.ConvertColor_64(ManagedInvoke.Data, _p, color, comps, outColor, size); }
    }
}
