/*
 * Gives managed code access to a native library's atom objects through thin static wrappers, each
 * pairing a private P/Invoke declaration with a public forwarding method. Each public method
 * asserts the unmanaged-code permission and passes its arguments unchanged to the matching cdecl
 * entry point, then returns whatever that entry point returns. Properties are read and written
 * either by an integer type plus an integer index or by an integer type plus a string name, in
 * Int32, double, string, raw data and pointer forms. No managed state is kept, and pointers passed
 * in are only forwarded, so their lifetime is left to the caller.
 */
namespace WebAlvetor.ABCpdf7.Internal
{
	using System;
	using System.Runtime.InteropServices;
	using System.Security;
	using System.Security.Permissions;
	
	/// <summary>
	/// Every extern here is declared with CharSet.Unicode and SetLastError, so String arguments go
	/// out as null-terminated UTF-16. The runtime also saves the native last-error code after each
	/// call, and it can be read through Marshal.GetLastWin32Error until another P/Invoke overwrites
	/// it.
	/// </summary>
	internal static class NAtoms
	{
        // constructors/destructors
        [DllImport("ABCpdfCE7.dll", EntryPoint="NAtom_NewFromType", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
        private static extern IntPtr _NewFromType(IntPtr inInvoke, int inType);
        /// <summary>
        /// The two creating entry points take an extra leading pointer that the other calls lack;
        /// the public wrappers below fill it from ManagedInvoke.Data rather than from their caller.
        /// </summary>
        [DllImport("ABCpdfCE7.dll", EntryPoint="NAtom_NewFromString", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
        private static extern IntPtr _NewFromString(IntPtr inInvoke, String inVal);
        /// <summary>
        /// Delete takes the same kind of pointer argument as the property calls and hands back an
        /// IntPtr, which its wrapper returns without interpreting.
        /// </summary>
        [DllImport("ABCpdfCE7.dll", EntryPoint="NAtom_Delete", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
        private static extern IntPtr _Delete(IntPtr inTS);

        // wrapper stuff
        [DllImport("ABCpdfCE7.dll", EntryPoint="NAtom_get_UnwrappedAtom", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
        private static extern IntPtr _get_UnwrappedAtom(IntPtr inTS);

        // standard properties - Int32
        [DllImport("ABCpdfCE7.dll", EntryPoint="NAtom_get_PropInt32", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
        private static extern Int32 _get_PropInt32(IntPtr inTS, int inType, int inIndex);
        [DllImport("ABCpdfCE7.dll", EntryPoint="NAtom_set_PropInt32", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
        private static extern void _set_PropInt32(IntPtr inTS, int inType, int inIndex, Int32 inVal);
        // standard properties - double
        [DllImport("ABCpdfCE7.dll", EntryPoint="NAtom_get_PropDouble", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
        private static extern double _get_PropDouble(IntPtr inTS, int inType, int inIndex);
        [DllImport("ABCpdfCE7.dll", EntryPoint="NAtom_set_PropDouble", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
        private static extern void _set_PropDouble(IntPtr inTS, int inType, int inIndex, double inVal);
        // standard properties - string
        [DllImport("ABCpdfCE7.dll", EntryPoint="NAtom_get_PropString", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.BStr)]
        private static extern String _get_PropString(IntPtr inTS, int inType, int inIndex);
        [DllImport("ABCpdfCE7.dll", EntryPoint="NAtom_set_PropString", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
        private static extern void _set_PropString(IntPtr inTS, int inType, int inIndex, String inVal);
        // standard properties - data
        [DllImport("ABCpdfCE7.dll", EntryPoint="NAtom_get_PropData", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
        private static extern void _get_PropData(IntPtr inTS, int inType, int inIndex, out IntPtr outData, out Int32 outLen);
        /// <summary>
        /// The length is passed separately from the array and is not taken from inData.Length.
        /// While the call runs, the byte array is pinned and passed as a pointer to its first
        /// element.
        /// </summary>
        [DllImport("ABCpdfCE7.dll", EntryPoint="NAtom_set_PropData", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
        private static extern void _set_PropData(IntPtr inTS, int inType, int inIndex, Byte[] inData, Int32 inLen);
        // standard properties - IntPtr
        [DllImport("ABCpdfCE7.dll", EntryPoint="NAtom_get_PropIntPtr", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
        private static extern IntPtr _get_PropIntPtr(IntPtr inTS, int inType, int inIndex);
        [DllImport("ABCpdfCE7.dll", EntryPoint="NAtom_set_PropIntPtr", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
        private static extern void _set_PropIntPtr(IntPtr inTS, int inType, int inIndex, IntPtr inVal);
        // special properties - IntPtr
        [DllImport("ABCpdfCE7.dll", EntryPoint="NAtom_get_NamedIntPtr", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
        private static extern IntPtr _get_NamedIntPtr(IntPtr inTS, int inType, String inIndex);
        /// <summary>
        /// The Named variants replace the integer index with a string key, marshalled as UTF-16;
        /// how keys are matched is decided on the native side.
        /// </summary>
        [DllImport("ABCpdfCE7.dll", EntryPoint="NAtom_set_NamedIntPtr", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
        private static extern void _set_NamedIntPtr(IntPtr inTS, int inType, String inIndex, IntPtr inVal);
        // special properties - int
        [DllImport("ABCpdfCE7.dll", EntryPoint="NAtom_get_NamedInt32", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
        private static extern int _get_NamedInt32(IntPtr inTS, int inType, String inIndex);
        [DllImport("ABCpdfCE7.dll", EntryPoint="NAtom_set_NamedInt32", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
        private static extern void _set_NamedInt32(IntPtr inTS, int inType, String inIndex, int inVal);
        // special properties - double
        [DllImport("ABCpdfCE7.dll", EntryPoint="NAtom_get_NamedDouble", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
        private static extern double _get_NamedDouble(IntPtr inTS, int inType, String inIndex);
        [DllImport("ABCpdfCE7.dll", EntryPoint="NAtom_set_NamedDouble", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
        private static extern void _set_NamedDouble(IntPtr inTS, int inType, String inIndex, double inVal);
        // special properties - String
        [DllImport("ABCpdfCE7.dll", EntryPoint="NAtom_get_NamedString", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.BStr)]
        private static extern String _get_NamedString(IntPtr inTS, int inType, String inIndex);
        [DllImport("ABCpdfCE7.dll", EntryPoint="NAtom_set_NamedString", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
        private static extern void _set_NamedString(IntPtr inTS, int inType, String inIndex, String inVal);
		
        // constructors/destructors
        [SecurityPermissionAttribute(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
        public static IntPtr NewFromType(
            int inType) {
            // The leading argument is read from ManagedInvoke.Data at call time, so both New
            // methods depend on whatever that value holds when they run.
            return _NewFromType(ManagedInvoke.Data, inType);
        }
        /// <summary>
        /// As on every public method here, the Assert for UnmanagedCode ends the
        /// code-access-security stack walk at this frame, so callers that lack unmanaged-code
        /// permission can still reach the native call.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
        public static IntPtr NewFromString(
            string inVal) {
            return _NewFromString(ManagedInvoke.Data, inVal);
        }
        [SecurityPermissionAttribute(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
        public static IntPtr Delete(
            IntPtr inTS) {
            // No check is made on inTS, so a zero or stale pointer is forwarded to the native side
            // unchanged.
            return _Delete(inTS);
        }
        
        // wrapper stuff
        [SecurityPermissionAttribute(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
        public static IntPtr get_UnwrappedAtom(
            IntPtr inTS) {
            // Returns the pointer the native side reports for inTS; the wrapper neither records
            // nor frees it.
            return _get_UnwrappedAtom(inTS);
        }
        
        // standard properties - Int32
        [SecurityPermissionAttribute(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
        public static Int32 get_PropInt32(
            IntPtr inTS,
            int inType,
            int inIndex) {
            // inType and inIndex pass through untouched, with no range check in managed code, so
            // any handling of an out-of-range index happens on the native side.
            return _get_PropInt32(inTS, inType, inIndex);
        }
        [SecurityPermissionAttribute(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
        public static void set_PropInt32(
            IntPtr inTS,
            int inType,
            int inIndex,
            Int32 inVal) { 
            // Int32 is blittable, so the value crosses the boundary as-is with no conversion step.
            _set_PropInt32(inTS, inType, inIndex, inVal);
        }
        // standard properties - double
        [SecurityPermissionAttribute(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
        public static double get_PropDouble(
            IntPtr inTS,
            int inType,
            int inIndex) {
            // A double is also blittable, so NaN and infinities come back exactly as the native
            // side produced them.
            return _get_PropDouble(inTS, inType, inIndex);
        }
        [SecurityPermissionAttribute(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
        public static void set_PropDouble(
            IntPtr inTS,
            int inType,
            int inIndex,
            double inVal) { 
            _set_PropDouble(inTS, inType, inIndex, inVal);
        }
        // standard properties - string
        [SecurityPermissionAttribute(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
        public static String get_PropString(
            IntPtr inTS,
            int inType,
            int inIndex) {
            // The BStr return attribute makes the marshaller copy the native BSTR into a new
            // managed string and then free the BSTR, so callers never see or release the native
            // buffer.
            return _get_PropString(inTS, inType, inIndex);
        }
        [SecurityPermissionAttribute(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
        public static void set_PropString(
            IntPtr inTS,
            int inType,
            int inIndex,
            String inVal) {
            // A null inVal is marshalled as a null pointer, and an empty string as a pointer to a
            // lone terminator, so the native side can tell the two apart.
            _set_PropString(inTS, inType, inIndex, inVal);
        }
        // standard properties - data
        [SecurityPermissionAttribute(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
        public static void get_PropData(
            IntPtr inTS,
            int inType,
            int inIndex,
            out IntPtr outData,
            out Int32 outLen) { 
            // Only a pointer and a length come back, and nothing is copied into managed memory
            // here. The caller has to read the bytes itself, for example with Marshal.Copy into a
            // new byte[outLen], while that pointer is still valid.
            _get_PropData(inTS, inType, inIndex, out outData, out outLen);
        }
        [SecurityPermissionAttribute(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
        public static void set_PropData(
            IntPtr inTS,
            int inType,
            int inIndex,
            Byte[] inData,
            Int32 inLen) {
            // With a 10-byte array and inLen 4, the native side receives the array's address and
            // the count 4; this wrapper never compares inLen with inData.Length, so keeping them
            // consistent is the caller's job.
            _set_PropData(inTS, inType, inIndex, inData, inLen);
        }
        // standard properties - IntPtr
        [SecurityPermissionAttribute(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
        public static IntPtr get_PropIntPtr(
            IntPtr inTS,
            int inType,
            int inIndex) {
            // The pointer value is returned as-is; the wrapper takes no ownership of whatever it
            // points to.
            return _get_PropIntPtr(inTS, inType, inIndex);
        }
        [SecurityPermissionAttribute(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
        public static void set_PropIntPtr(
            IntPtr inTS,
            int inType,
            int inIndex,
            IntPtr inVal) { 
            // inVal is stored by value as a pointer; keeping the memory it refers to alive is up
            // to the caller.
            _set_PropIntPtr(inTS, inType, inIndex, inVal);
        }
        // special properties - IntPtr
        [SecurityPermissionAttribute(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
        public static IntPtr get_NamedIntPtr(
            IntPtr inTS,
            int inType,
            String inIndex) {
            // Works like get_PropIntPtr but looks the entry up by string key; a null key is
            // marshalled as a null pointer.
            return _get_NamedIntPtr(inTS, inType, inIndex);
        }
        [SecurityPermissionAttribute(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
        public static void set_NamedIntPtr(
            IntPtr inTS,
            int inType,
            String inIndex,
            IntPtr inVal) { 
            // The key string exists in marshalled form only for the length of this call.
            _set_NamedIntPtr(inTS, inType, inIndex, inVal);
        }
        // special properties - int
        [SecurityPermissionAttribute(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
        public static int get_NamedInt32(
            IntPtr inTS,
            int inType,
            String inIndex) {
            // Same shape as get_PropInt32, with the integer index replaced by the string key.
            return _get_NamedInt32(inTS, inType, inIndex);
        }
        [SecurityPermissionAttribute(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
        public static void set_NamedInt32(
            IntPtr inTS,
            int inType,
            String inIndex,
            int inVal) { 
            // The Int32 value crosses unconverted, and the key is marshalled as UTF-16.
            _set_NamedInt32(inTS, inType, inIndex, inVal);
        }
        // special properties - double
        [SecurityPermissionAttribute(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
        public static double get_NamedDouble(
            IntPtr inTS,
            int inType,
            String inIndex) {
            // Returns the native double unchanged, including NaN or infinity.
            return _get_NamedDouble(inTS, inType, inIndex);
        }
        [SecurityPermissionAttribute(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
        public static void set_NamedDouble(
            IntPtr inTS,
            int inType,
            String inIndex,
            double inVal) { 
            // Sends the double unchanged under the given string key.
            _set_NamedDouble(inTS, inType, inIndex, inVal);
        }
        // special properties - String
        [SecurityPermissionAttribute(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
        public static String get_NamedString(
            IntPtr inTS,
            int inType,
            String inIndex) {
            // As with get_PropString, the marshaller copies the BSTR into a managed string and
            // then frees it.
            return _get_NamedString(inTS, inType, inIndex);
        }
        [SecurityPermissionAttribute(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
        public static void set_NamedString(
            IntPtr inTS,
            int inType,
            String inIndex,
            String inVal) {
            // Both the key and the value are marshalled as UTF-16 and are valid on the native side
            // only while this call runs.
            _set_NamedString(inTS, inType, inIndex, inVal);
        }
    }
}
