using System;
using System.Runtime.InteropServices;
using System.Security;
using WebAlvetor.ABCpdf10.Internal.ManagedResource;
using WebAlvetor.ABCpdf10.Objects;

namespace WebAlvetor.ABCpdf10.Internal
{
	/// <summary>
	/// Defines a a simple native wrapper around a C++ <c>Soup</c>.
	/// </summary>
	[StructLayout(LayoutKind.Auto), SecuritySafeCritical]
	internal struct NSoup : INOwnedPtr
	{
		#region Fields

		/// <summary>
		/// Raw native soup pointer; a default-constructed wrapper holds IntPtr.Zero and reports
		/// IsNull.
		/// </summary>
		private IntPtr _p;

		#endregion

		#region Private Construction

		/// <summary>
		/// Used for pointers freshly returned by the native engine, so it registers one managed
		/// reference with ManagedInvoke, which Delete later balances with DecRef.
		/// </summary>
		private NSoup(IntPtr p)
		{
			_p = p;
			ManagedInvoke.AddRef(_p);
		}

		#endregion

		#region Internal Construction

		/// <summary>
		/// Wraps an existing pointer without calling AddRef, so Delete on a wrapper made here still
		/// calls DecRef; the ownPtr argument is ignored and takes no part in the count.
		/// </summary>
		internal NSoup(bool ownPtr, IntPtr p)
		{
			_p = p;
		}

		#endregion

		#region INPtr Implementation

		/// <summary>
		/// Indicates whether the underlying native ptr is null.
		/// </summary>
		public bool IsNull { get { return _p == IntPtr.Zero; } }

		#endregion

		#region Internal Implementation

		/// <summary>
		/// Gets the managed native ptr encapsulated by this wrapper struct.
		/// </summary>
		internal IntPtr P { get { return _p; } }

		#endregion

		#region Object Overrides

		/// <summary>
		/// Indicates whether this wrapper a equal to the supplied objecct
		/// </summary>
		public override bool Equals(object obj)
		{
			// Equality is by native address only, so two wrappers over the same soup compare equal
			// even if only one of them added a reference.
			return (obj is NSoup && this == (NSoup)obj);
		}

		/// <summary>
		/// Gets a hashcode for this wrapper
		/// </summary>
		public override int GetHashCode()
		{
			// Hashes the address so the hash agrees with the == operator.
			return _p.GetHashCode();
		}

		#endregion

		#region Public Operators

		/// <summary>
		/// Equality operator to compare two wrappers.
		/// </summary>
		public static bool operator ==(NSoup v0, NSoup v1)
		{
			return v0._p == v1._p;
		}

		/// <summary>
		/// Inequality operator to compare two wrappers.
		/// </summary>
		public static bool operator !=(NSoup v0, NSoup v1)
		{
			return v0._p != v1._p;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Creates a new soup.
		/// </summary>
		public static NSoup New()
		{
			// The native library is picked per call from Product.Uses32Bit, so the 32- and 64-bit
			// import lists must stay in step, with matching entry points and signatures.
			return new NSoup(Product.Uses32Bit
												? N.New_32(ManagedInvoke.Data)
												: N.New_64(ManagedInvoke.Data));
		}

		/// <summary>
		/// Creates a new soup from a thing.
		/// </summary>
		public static NSoup NewFromThing(NIndirectObject thing)
		{
			// The thing pointer is passed as it stands; a null thing yields whatever the engine
			// returns, and callers such as ReadyObjectSoup check IsNull afterwards.
			return new NSoup(Product.Uses32Bit
												? N.NewFromThing_32(ManagedInvoke.Data, thing.P)
												: N.NewFromThing_64(ManagedInvoke.Data, thing.P));
		}

		/// <summary>
		/// Deletes this soup.
		/// </summary>
		public void Delete()
		{
			// The native soup is freed before its reference is dropped, and _p is not cleared, so
			// this copy, and any other copy of this struct, keeps a dangling pointer afterwards.
			if (Product.Uses32Bit) N.Delete_32(_p);
			else N.Delete_64(_p);

			// Balances the AddRef from the private constructor; calling Delete twice decrements
			// twice.
			ManagedInvoke.DecRef(_p);
		}

		/// <summary>
		/// Gets the number of things in a soup.
		/// </summary>
		public int Count
		{
			get
			{
				// Read from the engine on every call; no value is cached, so it tracks adds and
				// removes at once.
				return Product.Uses32Bit
					? N.get_Count_32(_p)
					: N.get_Count_64(_p);
			}
		}

		/// <summary>
		/// Gets the number of versions of a soup.
		/// </summary>
		public int Revisions
		{
			get
			{
				return Product.Uses32Bit
					? N.get_Revisions_32(_p)
					: N.get_Revisions_64(_p);
			}
		}

		/// <summary>
		/// Gets a thing from a soup.
		/// </summary>
		public NIndirectObject get_Item(int index, ManagedResourceManager.InvokeDelegate validator)
		{
			// The result goes through NIndirectObject's own wrapping, and a missing item gives a
			// wrapper with IsNull set rather than an exception.
			return new NIndirectObject(Product.Uses32Bit
				? N.get_Item_32(_p, index, validator)
				: N.get_Item_64(_p, index, validator));
		}

		/// <summary>
		/// Puts a thing into a soup.
		/// </summary>
		public int put_Item(int index, NIndirectObject thing)
		{
			// Negative indexes carry meaning to the engine: Add passes -2 to append at the end.
			return Product.Uses32Bit
				? N.put_Item_32(_p, index, thing.P)
				: N.put_Item_64(_p, index, thing.P);
		}

		/// <summary>
		/// Gets the end of a range of things of a given type.
		/// </summary>
		public NIndirectObject GetOfType(int index, bool streamOnly, ObjectType[] types, int typeCount)
		{
			// typeCount is passed separately from types and is not checked against types.Length
			// here, so it must not exceed the array length.
			return new NIndirectObject(Product.Uses32Bit
				? N.GetOfType_32(_p, index, streamOnly, types, typeCount)
				: N.GetOfType_64(_p, index, streamOnly, types, typeCount));
		}

		/// <summary>
		/// Removes an item from the soup.
		/// </summary>
		public int Remove(int index)
		{
			return Product.Uses32Bit
				? N.Remove_32(_p, index)
				: N.Remove_64(_p, index);
		}

		/// <summary>
		/// Indicates whether a thing is contains in the soup.
		/// </summary>
		public bool Contains(NIndirectObject obj)
		{
			// A null object can never be in the soup, so the lookup is skipped.
			if (obj.IsNull) return false;
			// Starts as a null wrapper so the finally block is safe even if GetObject throws
			// before assigning.
			var thing = default(NIndirectObject);
			try
			{
				// Looks up whatever the soup holds under the same ID, then compares native
				// identity, so an object with a matching ID from another soup gives false.
				thing = XUtils.GetObject(this, obj.ID, false, null);
				return NIndirectObject.NativeSame(obj, thing);
			}
			finally
			{
				// The looked-up wrapper is this method's own temporary and must be released on
				// every path, including when NativeSame throws.
				if (!thing.IsNull) thing.Delete();
			}
		}

		/// <summary>
		/// Adds a thing to the soup, at the end.
		/// </summary>
		public int Add(NIndirectObject obj)
		{
			// -2 is the engine's "append" index; it returns the engine's result for the put.
			return put_Item(-2, obj);
		}

		/// <summary>
		/// Readies the soup within an ObjectSoup instance.
		/// </summary>
		public static void ReadyObjectSoup(IndirectObject obj)
		{
			// Idempotent: a soup already attached is kept, so repeated calls make no new native
			// soups.
			if (obj.mObjects != null) return;

			// If the engine returns no soup, mObjects stays null and the next call tries again.
			var soup = NewFromThing(obj.mIndirectObject);
			if (!soup.IsNull)
				obj.mObjects = new ObjectSoup(soup, null);

		}

		#endregion

		#region Native Imports

		/// <summary>
		/// Imported API.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		private static class N
		{
			#region New

			/// <summary>
			/// Creates a new soup.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSoup_New", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern IntPtr New_32(IntPtr invoke);
			/// <summary>
			/// Each 64-bit import mirrors the 32-bit one above it; only the DLL name differs.
			/// </summary>
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSoup_New", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern IntPtr New_64(IntPtr invoke);

			#endregion

			#region NewFromThing

			/// <summary>
			/// Creates a new soup from an object
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSoup_NewFromThing", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern IntPtr NewFromThing_32(IntPtr invoke, IntPtr thing);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSoup_NewFromThing", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern IntPtr NewFromThing_64(IntPtr invoke, IntPtr thing);

			#endregion

			#region Delete

			/// <summary>
			/// Deletes a soup.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSoup_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern void Delete_32(IntPtr soup);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSoup_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern void Delete_64(IntPtr soup);

			#endregion

			#region Get_Count

			/// <summary>
			/// Gets the count of a soup.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSoup_get_Count", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern int get_Count_32(IntPtr soup);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSoup_get_Count", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern int get_Count_64(IntPtr soup);

			#endregion

			#region Get_Revisions

			/// <summary>
			/// Gets the revision count of a soup.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSoup_get_Revisions", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern int get_Revisions_32(IntPtr soup);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSoup_get_Revisions", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern int get_Revisions_64(IntPtr soup);

			#endregion

			#region Get_Item

			/// <summary>
			/// Gets an item by its index.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSoup_get_Item", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern IntPtr get_Item_32(IntPtr soup, int index, ManagedResourceManager.InvokeDelegate validator);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSoup_get_Item", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern IntPtr get_Item_64(IntPtr soup, int index, ManagedResourceManager.InvokeDelegate validator);

			#endregion

			#region Put_Item

			/// <summary>
			/// Puts an item at its index.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSoup_put_Item", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern int put_Item_32(IntPtr soup, int index, IntPtr thing);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSoup_put_Item", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern int put_Item_64(IntPtr soup, int index, IntPtr thing);

			#endregion

			#region GetOfType

			/// <summary>
			/// Gets an item of a given type.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSoup_GetOfType", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern IntPtr GetOfType_32(IntPtr soup, int index, bool streamOnly, ObjectType[] types, int typeCount);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSoup_GetOfType", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern IntPtr GetOfType_64(IntPtr soup, int index, bool streamOnly, ObjectType[] types, int typeCount);

			#endregion

			#region Remove

			/// <summary>
			/// Removes an item by its index.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSoup_Remove", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern int Remove_32(IntPtr soup, int index);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSoup_Remove", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern int Remove_64(IntPtr soup, int index);

			#endregion
		}

		#endregion
	}
}
