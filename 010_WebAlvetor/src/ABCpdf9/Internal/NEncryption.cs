/*
 * Wraps a native encryption-settings object, held as a raw pointer, in a value-type handle whose
 * members forward each read, write and call to an exported library function. New creates the
 * native object from ManagedInvoke.Data and registers a reference for it, and Delete frees it and
 * then releases that reference, so the two bracket the object's life. Every member chooses the
 * 32-bit or 64-bit export at call time from Product.Uses32Bit, and the nested N class holds the
 * matching P/Invoke pairs. The struct holds only a pointer, so copies of it share one native
 * object and compare equal.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Security;
using WebAlvetor.ABCpdf9;
namespace WebAlvetor.ABCpdf9.Internal
{
	/// <summary>
	/// Auto layout lets the runtime arrange the single pointer field freely. SecuritySafeCritical
	/// lets transparent callers use these members even though they call unmanaged code.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	[SecuritySafeCritical]
	internal struct NEncryption : INOwnedPtr, INPtr
	{
		/// <summary>
		/// The native object's address and the handle's whole state. Zero means no object; a
		/// default-constructed struct starts here and reports IsNull.
		/// </summary>
		private IntPtr _p;

		/// <summary>
		/// Used only by New. It registers the fresh pointer with ManagedInvoke.AddRef, and Delete's
		/// DecRef later balances that call.
		/// </summary>
		private NEncryption(IntPtr p)
		{
			_p = p;
			ManagedInvoke.AddRef(_p);
		}

		/// <summary>
		/// Takes an existing pointer as given and calls no AddRef, unlike the private constructor.
		/// The ownPtr argument is not read, so a wrapper built here leaves reference counting to
		/// whoever produced p.
		/// </summary>
		internal NEncryption(bool ownPtr, IntPtr p)
		{
			_p = p;
		}

		/// <summary>
		/// This checks only for the zero pointer. Delete does not clear _p, so after Delete the
		/// property still returns false.
		/// </summary>
		public bool IsNull
		{
			get { return _p == IntPtr.Zero; }
		}

		/// <summary>
		/// A null or a boxed value of another type fails the is test and gives false. Otherwise it
		/// unboxes and falls back to pointer identity through ==.
		/// </summary>
		public override bool Equals(object obj)
		{
			return obj is NEncryption && this == (NEncryption)obj;
		}

		/// <summary>
		/// Hashing the pointer keeps the result consistent with == and Equals. Two handles to the
		/// same native object hash alike, and all null handles hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			return _p.GetHashCode();
		}

		/// <summary>
		/// Equality is reference identity on the native object, not a comparison of its settings.
		/// Two separately created objects with identical permissions are still unequal.
		/// </summary>
		public static bool operator ==(NEncryption v0, NEncryption v1)
		{
			return v0._p == v1._p;
		}

		/// <summary>
		/// Written out separately, but it gives exactly the negation of ==.
		/// </summary>
		public static bool operator !=(NEncryption v0, NEncryption v1)
		{
			return v0._p != v1._p;
		}

		/// <summary>
		/// The native constructor receives ManagedInvoke.Data, and the returned pointer goes
		/// through the AddRef constructor. If the native call returned zero, AddRef would still run
		/// on zero, and the resulting handle would report IsNull.
		/// </summary>
		public static NEncryption New()
		{
			return new NEncryption(Product.Uses32Bit ? N.New_32(ManagedInvoke.Data) : N.New_64(ManagedInvoke.Data));
		}

		/// <summary>
		/// The native delete runs first and the DecRef second, both with the same pointer value.
		/// Any copies of this struct keep that value afterwards, because only _p is passed and
		/// nothing is reset.
		/// </summary>
		public void Delete()
		{
			// The branch must match the one New took, since the object belongs to whichever
			// library build created it.
			if (Product.Uses32Bit)
				N.Delete_32(_p);
			else
				N.Delete_64(_p);
			// This balances the AddRef from the private constructor. A handle built with the
			// two-argument constructor never had that AddRef, yet it reaches the same DecRef here.
			ManagedInvoke.DecRef(_p);
		}

		/// <summary>
		/// An Int32 passed through unchanged in both directions. Managed code checks no range, so
		/// any value the caller sets reaches the native put_Type.
		/// </summary>
		public Int32 Type
		{
			get { return Product.Uses32Bit ? N.get_Type_32(_p) : N.get_Type_64(_p); }
			set
			{
				if (Product.Uses32Bit)
					N.put_Type_32(_p, value);
				else
					N.put_Type_64(_p, value);
			}
		}

		/// <summary>
		/// The getter receives a BSTR. The marshaler turns it into a managed string and frees the
		/// native copy. The setter passes the string as UTF-16 because of CharSet.Unicode.
		/// </summary>
		public String Password
		{
			get { return Product.Uses32Bit ? N.get_Password_32(_p) : N.get_Password_64(_p); }
			set
			{
				if (Product.Uses32Bit)
					N.put_Password_32(_p, value);
				else
					N.put_Password_64(_p, value);
			}
		}

		/// <summary>
		/// Uses the same marshaling as Password but goes through separate native entry points, so
		/// the two passwords are stored and read independently.
		/// </summary>
		public String OwnerPassword
		{
			get { return Product.Uses32Bit ? N.get_OwnerPassword_32(_p) : N.get_OwnerPassword_64(_p); }
			set
			{
				if (Product.Uses32Bit)
					N.put_OwnerPassword_32(_p, value);
				else
					N.put_OwnerPassword_64(_p, value);
			}
		}

		/// <summary>
		/// The index goes straight to native code with no bounds check here. Any valid range and
		/// the result for an out-of-range index are decided by the library.
		/// </summary>
		public Int32 GetCryptMethod(Int32 index)
		{
			return Product.Uses32Bit ? N.GetCryptMethod_32(_p, index) : N.GetCryptMethod_64(_p, index);
		}

		/// <summary>
		/// The count comes from methodList.Length, so the native side sees exactly the array's
		/// size. For example, an array of 3 ints sends a count of 3, and an empty array sends 0. A
		/// null array throws NullReferenceException when Length is read, before any native call is
		/// made.
		/// </summary>
		public void SetCryptMethods(Int32[] methodList)
		{
			// An Int32 array is blittable, so the marshaler pins it and passes a pointer to its
			// first element for the length of the call.
			if (Product.Uses32Bit)
				N.SetCryptMethods_32(_p, methodList, methodList.Length);
			else
				N.SetCryptMethods_64(_p, methodList, methodList.Length);
		}

		/// <summary>
		/// Follows the same get and put forwarding pattern as the permission flags below. The bool
		/// crosses the boundary in the default 4-byte BOOL form.
		/// </summary>
		public bool EncryptMetadata
		{
			get { return Product.Uses32Bit ? N.get_EncryptMetadata_32(_p) : N.get_EncryptMetadata_64(_p); }
			set
			{
				if (Product.Uses32Bit)
					N.put_EncryptMetadata_32(_p, value);
				else
					N.put_EncryptMetadata_64(_p, value);
			}
		}

		/// <summary>
		/// Like each flag below, this keeps no managed cache. Every read asks the native object
		/// again, so a value set through any copy of this handle is visible through all of them.
		/// </summary>
		public bool CanPrint
		{
			get { return Product.Uses32Bit ? N.get_CanPrint_32(_p) : N.get_CanPrint_64(_p); }
			set
			{
				if (Product.Uses32Bit)
					N.put_CanPrint_32(_p, value);
				else
					N.put_CanPrint_64(_p, value);
			}
		}

		/// <summary>
		/// A separate native flag from CanEdit, reached through its own exports.
		/// </summary>
		public bool CanChange
		{
			get { return Product.Uses32Bit ? N.get_CanChange_32(_p) : N.get_CanChange_64(_p); }
			set
			{
				if (Product.Uses32Bit)
					N.put_CanChange_32(_p, value);
				else
					N.put_CanChange_64(_p, value);
			}
		}

		/// <summary>
		/// This forwards to get_CanCopy or put_CanCopy on the pointer the handle holds.
		/// </summary>
		public bool CanCopy
		{
			get { return Product.Uses32Bit ? N.get_CanCopy_32(_p) : N.get_CanCopy_64(_p); }
			set
			{
				if (Product.Uses32Bit)
					N.put_CanCopy_32(_p, value);
				else
					N.put_CanCopy_64(_p, value);
			}
		}

		/// <summary>
		/// Has its own pair of native entry points. Managed code creates no link between this flag
		/// and the others.
		/// </summary>
		public bool CanEdit
		{
			get { return Product.Uses32Bit ? N.get_CanEdit_32(_p) : N.get_CanEdit_64(_p); }
			set
			{
				if (Product.Uses32Bit)
					N.put_CanEdit_32(_p, value);
				else
					N.put_CanEdit_64(_p, value);
			}
		}

		/// <summary>
		/// This forwards straight to the native object's CanFillForms value, with no check here.
		/// </summary>
		public bool CanFillForms
		{
			get { return Product.Uses32Bit ? N.get_CanFillForms_32(_p) : N.get_CanFillForms_64(_p); }
			set
			{
				if (Product.Uses32Bit)
					N.put_CanFillForms_32(_p, value);
				else
					N.put_CanFillForms_64(_p, value);
			}
		}

		/// <summary>
		/// A separate native flag from CanCopy, even though the two may seem related.
		/// </summary>
		public bool CanExtract
		{
			get { return Product.Uses32Bit ? N.get_CanExtract_32(_p) : N.get_CanExtract_64(_p); }
			set
			{
				if (Product.Uses32Bit)
					N.put_CanExtract_32(_p, value);
				else
					N.put_CanExtract_64(_p, value);
			}
		}

		/// <summary>
		/// Both accessors check Product.Uses32Bit on every call rather than caching the choice.
		/// </summary>
		public bool CanAssemble
		{
			get { return Product.Uses32Bit ? N.get_CanAssemble_32(_p) : N.get_CanAssemble_64(_p); }
			set
			{
				if (Product.Uses32Bit)
					N.put_CanAssemble_32(_p, value);
				else
					N.put_CanAssemble_64(_p, value);
			}
		}

		/// <summary>
		/// The last of the forwarded flags. It is independent of CanPrint on the managed side, so
		/// setting one leaves the other as it was.
		/// </summary>
		public bool CanPrintHi
		{
			get { return Product.Uses32Bit ? N.get_CanPrintHi_32(_p) : N.get_CanPrintHi_64(_p); }
			set
			{
				if (Product.Uses32Bit)
					N.put_CanPrintHi_32(_p, value);
				else
					N.put_CanPrintHi_64(_p, value);
			}
		}

		/// <summary>
		/// SuppressUnmanagedCodeSecurity skips the runtime's security stack walk on each call into
		/// these imports. The class is private, so only the wrapper above can reach them.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		private static class N
		{
			/// <summary>
			/// Two builds of one library share the same export names. Because DllImport loads a
			/// library only on its first call, a process that only takes the 32-bit branches never
			/// loads the 64-bit file, and the reverse is also true.
			/// </summary>
			private const string Lib32 = "ABCpdf9-32.dll";
			private const string Lib64 = "ABCpdf9-64.dll";

			/// <summary>
			/// Every declaration here uses exact spelling with no A or W suffix lookup, the Cdecl
			/// convention and Unicode strings. SetLastError lets Marshal.GetLastWin32Error read the
			/// error code after a call.
			/// </summary>
			[DllImport(Lib32, EntryPoint = "NEncryption_New", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern IntPtr New_32(IntPtr invoke);
			[DllImport(Lib64, EntryPoint = "NEncryption_New", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern IntPtr New_64(IntPtr invoke);
			[DllImport(Lib32, EntryPoint = "NEncryption_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void Delete_32(IntPtr enc);
			[DllImport(Lib64, EntryPoint = "NEncryption_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void Delete_64(IntPtr enc);
			[DllImport(Lib32, EntryPoint = "NEncryption_get_Type", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern Int32 get_Type_32(IntPtr enc);
			[DllImport(Lib64, EntryPoint = "NEncryption_get_Type", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern Int32 get_Type_64(IntPtr enc);
			[DllImport(Lib32, EntryPoint = "NEncryption_put_Type", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void put_Type_32(IntPtr enc, Int32 val);
			[DllImport(Lib64, EntryPoint = "NEncryption_put_Type", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void put_Type_64(IntPtr enc, Int32 val);
			/// <summary>
			/// The BStr return attribute makes the marshaler free the returned BSTR after copying
			/// it. Without it the default string-return marshaling would differ.
			/// </summary>
			[DllImport(Lib32, EntryPoint = "NEncryption_get_Password", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern String get_Password_32(IntPtr enc);
			[DllImport(Lib64, EntryPoint = "NEncryption_get_Password", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern String get_Password_64(IntPtr enc);
			/// <summary>
			/// The string argument is passed in only, as a null-terminated UTF-16 pointer that is
			/// valid just for the duration of the call.
			/// </summary>
			[DllImport(Lib32, EntryPoint = "NEncryption_put_Password", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void put_Password_32(IntPtr enc, String val);
			[DllImport(Lib64, EntryPoint = "NEncryption_put_Password", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void put_Password_64(IntPtr enc, String val);
			[DllImport(Lib32, EntryPoint = "NEncryption_get_OwnerPassword", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern String get_OwnerPassword_32(IntPtr enc);
			[DllImport(Lib64, EntryPoint = "NEncryption_get_OwnerPassword", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern String get_OwnerPassword_64(IntPtr enc);
			[DllImport(Lib32, EntryPoint = "NEncryption_put_OwnerPassword", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void put_OwnerPassword_32(IntPtr enc, String val);
			[DllImport(Lib64, EntryPoint = "NEncryption_put_OwnerPassword", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void put_OwnerPassword_64(IntPtr enc, String val);
			[DllImport(Lib32, EntryPoint = "NEncryption_GetCryptMethod", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern Int32 GetCryptMethod_32(IntPtr enc, Int32 index);
			[DllImport(Lib64, EntryPoint = "NEncryption_GetCryptMethod", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern Int32 GetCryptMethod_64(IntPtr enc, Int32 index);
			/// <summary>
			/// The count parameter exists because a raw array pointer carries no length. The
			/// wrapper always fills it from the same array it passes.
			/// </summary>
			[DllImport(Lib32, EntryPoint = "NEncryption_SetCryptMethods", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void SetCryptMethods_32(IntPtr enc, Int32[] methodList, Int32 methodCount);
			[DllImport(Lib64, EntryPoint = "NEncryption_SetCryptMethods", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void SetCryptMethods_64(IntPtr enc, Int32[] methodList, Int32 methodCount);
			/// <summary>
			/// With no MarshalAs, bool defaults to the 4-byte Win32 BOOL. Any nonzero value
			/// returned becomes true.
			/// </summary>
			[DllImport(Lib32, EntryPoint = "NEncryption_get_EncryptMetadata", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern bool get_EncryptMetadata_32(IntPtr enc);
			[DllImport(Lib64, EntryPoint = "NEncryption_get_EncryptMetadata", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern bool get_EncryptMetadata_64(IntPtr enc);
			[DllImport(Lib32, EntryPoint = "NEncryption_put_EncryptMetadata", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void put_EncryptMetadata_32(IntPtr enc, bool val);
			[DllImport(Lib64, EntryPoint = "NEncryption_put_EncryptMetadata", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void put_EncryptMetadata_64(IntPtr enc, bool val);
			[DllImport(Lib32, EntryPoint = "NEncryption_get_CanPrint", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern bool get_CanPrint_32(IntPtr enc);
			[DllImport(Lib64, EntryPoint = "NEncryption_get_CanPrint", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern bool get_CanPrint_64(IntPtr enc);
			[DllImport(Lib32, EntryPoint = "NEncryption_put_CanPrint", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void put_CanPrint_32(IntPtr enc, bool val);
			[DllImport(Lib64, EntryPoint = "NEncryption_put_CanPrint", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void put_CanPrint_64(IntPtr enc, bool val);
			[DllImport(Lib32, EntryPoint = "NEncryption_get_CanChange", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern bool get_CanChange_32(IntPtr enc);
			[DllImport(Lib64, EntryPoint = "NEncryption_get_CanChange", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern bool get_CanChange_64(IntPtr enc);
			[DllImport(Lib32, EntryPoint = "NEncryption_put_CanChange", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void put_CanChange_32(IntPtr enc, bool val);
			[DllImport(Lib64, EntryPoint = "NEncryption_put_CanChange", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void put_CanChange_64(IntPtr enc, bool val);
			[DllImport(Lib32, EntryPoint = "NEncryption_get_CanCopy", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern bool get_CanCopy_32(IntPtr enc);
			[DllImport(Lib64, EntryPoint = "NEncryption_get_CanCopy", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern bool get_CanCopy_64(IntPtr enc);
			[DllImport(Lib32, EntryPoint = "NEncryption_put_CanCopy", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void put_CanCopy_32(IntPtr enc, bool val);
			[DllImport(Lib64, EntryPoint = "NEncryption_put_CanCopy", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void put_CanCopy_64(IntPtr enc, bool val);
			[DllImport(Lib32, EntryPoint = "NEncryption_get_CanEdit", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern bool get_CanEdit_32(IntPtr enc);
			[DllImport(Lib64, EntryPoint = "NEncryption_get_CanEdit", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern bool get_CanEdit_64(IntPtr enc);
			[DllImport(Lib32, EntryPoint = "NEncryption_put_CanEdit", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void put_CanEdit_32(IntPtr enc, bool val);
			[DllImport(Lib64, EntryPoint = "NEncryption_put_CanEdit", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void put_CanEdit_64(IntPtr enc, bool val);
			[DllImport(Lib32, EntryPoint = "NEncryption_get_CanFillForms", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern bool get_CanFillForms_32(IntPtr enc);
			[DllImport(Lib64, EntryPoint = "NEncryption_get_CanFillForms", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern bool get_CanFillForms_64(IntPtr enc);
			[DllImport(Lib32, EntryPoint = "NEncryption_put_CanFillForms", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void put_CanFillForms_32(IntPtr enc, bool val);
			[DllImport(Lib64, EntryPoint = "NEncryption_put_CanFillForms", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void put_CanFillForms_64(IntPtr enc, bool val);
			[DllImport(Lib32, EntryPoint = "NEncryption_get_CanExtract", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern bool get_CanExtract_32(IntPtr enc);
			[DllImport(Lib64, EntryPoint = "NEncryption_get_CanExtract", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern bool get_CanExtract_64(IntPtr enc);
			[DllImport(Lib32, EntryPoint = "NEncryption_put_CanExtract", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void put_CanExtract_32(IntPtr enc, bool val);
			[DllImport(Lib64, EntryPoint = "NEncryption_put_CanExtract", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void put_CanExtract_64(IntPtr enc, bool val);
			[DllImport(Lib32, EntryPoint = "NEncryption_get_CanAssemble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern bool get_CanAssemble_32(IntPtr enc);
			[DllImport(Lib64, EntryPoint = "NEncryption_get_CanAssemble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern bool get_CanAssemble_64(IntPtr enc);
			[DllImport(Lib32, EntryPoint = "NEncryption_put_CanAssemble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void put_CanAssemble_32(IntPtr enc, bool val);
			[DllImport(Lib64, EntryPoint = "NEncryption_put_CanAssemble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void put_CanAssemble_64(IntPtr enc, bool val);
			/// <summary>
			/// Both exports for CanPrintHi use the same entry name in the two library builds. The
			/// 32-bit/64-bit split is purely about which library file is loaded.
			/// </summary>
			[DllImport(Lib32, EntryPoint = "NEncryption_get_CanPrintHi", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern bool get_CanPrintHi_32(IntPtr enc);
			[DllImport(Lib64, EntryPoint = "NEncryption_get_CanPrintHi", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern bool get_CanPrintHi_64(IntPtr enc);
			[DllImport(Lib32, EntryPoint = "NEncryption_put_CanPrintHi", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void put_CanPrintHi_32(IntPtr enc, bool val);
			[DllImport(Lib64, EntryPoint = "NEncryption_put_CanPrintHi", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void put_CanPrintHi_64(IntPtr enc, bool val);
		}
	}
}
