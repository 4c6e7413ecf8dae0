using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

#if !READ_ONLY
namespace WebAlvetor.ABCpdf7.Internal {
	internal static class NEncryption {
		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_New", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		private extern static IntPtr _New(IntPtr inInvoke);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_Delete", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		private extern static IntPtr _Delete(IntPtr inTS);

		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_get_Type", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		private extern static int _get_Type(IntPtr inTS);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_put_Type", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		private extern static void _put_Type(IntPtr inTS, int val);

		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_get_Password", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.BStr)]
		private extern static string _get_Password(IntPtr inTS);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_put_Password", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		private extern static void _put_Password(IntPtr inTS, string val);

		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_get_OwnerPassword", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.BStr)]
		private extern static string _get_OwnerPassword(IntPtr inTS);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_put_OwnerPassword", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		private extern static void _put_OwnerPassword(IntPtr inTS, string val);

		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_GetCryptMethod", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		private extern static int _GetCryptMethod(IntPtr inTS, int index);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_SetCryptMethods", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		private extern static void _SetCryptMethods(IntPtr inTS, int[] methodList, int methodCount);

		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_get_EncryptMetadata", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		private extern static bool _get_EncryptMetadata(IntPtr inTS);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_put_EncryptMetadata", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		private extern static void _put_EncryptMetadata(IntPtr inTS, bool val);

		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_get_CanPrint", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		private extern static bool _get_CanPrint(IntPtr inTS);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_put_CanPrint", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		private extern static void _put_CanPrint(IntPtr inTS, bool val);

		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_get_CanChange", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		private extern static bool _get_CanChange(IntPtr inTS);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_put_CanChange", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		private extern static void _put_CanChange(IntPtr inTS, bool val);

		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_get_CanCopy", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		private extern static bool _get_CanCopy(IntPtr inTS);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_put_CanCopy", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		private extern static void _put_CanCopy(IntPtr inTS, bool val);

		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_get_CanEdit", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		private extern static bool _get_CanEdit(IntPtr inTS);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_put_CanEdit", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		private extern static void _put_CanEdit(IntPtr inTS, bool val);

		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_get_CanFillForms", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		private extern static bool _get_CanFillForms(IntPtr inTS);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_put_CanFillForms", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		private extern static void _put_CanFillForms(IntPtr inTS, bool val);

		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_get_CanExtract", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		private extern static bool _get_CanExtract(IntPtr inTS);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_put_CanExtract", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		private extern static void _put_CanExtract(IntPtr inTS, bool val);

		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_get_CanAssemble", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		private extern static bool _get_CanAssemble(IntPtr inTS);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_put_CanAssemble", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		private extern static void _put_CanAssemble(IntPtr inTS, bool val);

		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_get_CanPrintHi", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		private extern static bool _get_CanPrintHi(IntPtr inTS);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NEncryption_put_CanPrintHi", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		private extern static void _put_CanPrintHi(IntPtr inTS, bool val);


		/*== New ===============================*/
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr New() { return _New(ManagedInvoke.Data); }

		/*== Delete ============================*/
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr Delete(IntPtr inTS) { return _Delete(inTS); }

		/*== Type ==============================*/
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static int get_Type(IntPtr inTS) { return _get_Type(inTS); }
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Type(IntPtr inTS, int val) { _put_Type(inTS, val); }

		/*== Password ==========================*/
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static string get_Password(IntPtr inTS) { return _get_Password(inTS); }
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Password(IntPtr inTS, string val) { _put_Password(inTS, val); }

		/*== OwnerPassword =====================*/
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static string get_OwnerPassword(IntPtr inTS) { return _get_OwnerPassword(inTS); }
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_OwnerPassword(IntPtr inTS, string val) { _put_OwnerPassword(inTS, val); }

		/*== CryptMethods ======================*/
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static int GetCryptMethod(IntPtr inTS, int index) { return _GetCryptMethod(inTS, index); }
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void SetCryptMethods(IntPtr inTS, int[] methodList, int methodCount) { _SetCryptMethods(inTS, methodList, methodCount); }

		/*== EncryptMetadata ===================*/
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static bool get_EncryptMetadata(IntPtr inTS) { return _get_EncryptMetadata(inTS); }
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_EncryptMetadata(IntPtr inTS, bool val) { _put_EncryptMetadata(inTS, val); }

		/*== CanPrint ==========================*/
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static bool get_CanPrint(IntPtr inTS) { return _get_CanPrint(inTS); }
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_CanPrint(IntPtr inTS, bool val) { _put_CanPrint(inTS, val); }

		/*== CanChange =========================*/
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static bool get_CanChange(IntPtr inTS) { return _get_CanChange(inTS); }
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_CanChange(IntPtr inTS, bool val) { _put_CanChange(inTS, val); }

		/*== CanCopy ===========================*/
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static bool get_CanCopy(IntPtr inTS) { return _get_CanCopy(inTS); }
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_CanCopy(IntPtr inTS, bool val) { _put_CanCopy(inTS, val); }

		/*== CanEdit ===========================*/
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static bool get_CanEdit(IntPtr inTS) { return _get_CanEdit(inTS); }
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_CanEdit(IntPtr inTS, bool val) { _put_CanEdit(inTS, val); }

		/*== CanFillForms ======================*/
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static bool get_CanFillForms(IntPtr inTS) { return _get_CanFillForms(inTS); }
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_CanFillForms(IntPtr inTS, bool val) { _put_CanFillForms(inTS, val); }

		/*== CanExtract ========================*/
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static bool get_CanExtract(IntPtr inTS) { return _get_CanExtract(inTS); }
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_CanExtract(IntPtr inTS, bool val) { _put_CanExtract(inTS, val); }

		/*== CanAssemble =======================*/
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static bool get_CanAssemble(IntPtr inTS) { return _get_CanAssemble(inTS); }
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_CanAssemble(IntPtr inTS, bool val) { _put_CanAssemble(inTS, val); }

		/*== CanPrintHi ========================*/
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static bool get_CanPrintHi(IntPtr inTS) { return _get_CanPrintHi(inTS); }
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_CanPrintHi(IntPtr inTS, bool val) { _put_CanPrintHi(inTS, val); }
	}
}
#endif
