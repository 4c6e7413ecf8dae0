/*
 * Declares interop types. WIN32_FIND_DATAW lays out the Win32 find-data record as sequential,
 * Unicode-marshaled fields, and Position lists five placement values.
 */
using System.Runtime.InteropServices;

namespace SEHelper
{

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    struct WIN32_FIND_DATAW
    {
        public uint dwFileAttributes;
        public System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime;
        public System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;
        public System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;
        public uint nFileSizeHigh;
        public uint nFileSizeLow;
        public uint dwReserved0;
        public uint dwReserved1;
        /// <summary>
        /// This is a fixed 260-character inline buffer. The alternate name below uses 14
        /// characters, matching the native record's sizes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string cFileName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
        public string cAlternateFileName;
    }

    public enum Position
    {
        left, 
        top, 
        right, 
        bottom, 
        center
    }
}
