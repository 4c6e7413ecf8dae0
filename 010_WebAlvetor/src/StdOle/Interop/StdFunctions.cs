/*
 * Exposes the oleaut32 picture file functions as static methods: one loads a picture at a
 * requested width, height and set of flags, and one saves a picture to a named file. With
 * PreserveSig=false, a failing HRESULT is thrown as an exception rather than returned.
 */
using System;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using ComTypes=System.Runtime.InteropServices.ComTypes;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.ComponentModel.Design;

namespace WebAlvetor.StdOle.Interop {
	[Guid("91209AC0-60F6-11CF-9C5D-00AA00C1489E")]
	internal sealed class StdFunctions {
		[DllImport("oleaut32.dll", EntryPoint="OleLoadPictureFileEx", ExactSpelling=true, SetLastError=true, PreserveSig=false)]
		public static extern Picture LoadPicture(object filename, int widthDesired, int heightDesired, LoadPictureConstants flags);

		[DllImport("oleaut32.dll", EntryPoint="OleSavePictureFile", ExactSpelling=true, SetLastError=true, PreserveSig=false)]
		public static extern void SavePicture(Picture Picture, [MarshalAs(UnmanagedType.BStr)] string filename);
	}
}
