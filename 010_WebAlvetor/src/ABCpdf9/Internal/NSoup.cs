/*
 * Wraps a native collection of PDF objects in a value-type struct and sends each call to the
 * 32-bit or the 64-bit native library, chosen by Product.Uses32Bit. Handles come from New or
 * NewFromThing. Both use the private constructor, which calls ManagedInvoke.AddRef. Delete
 * releases the native collection and then calls ManagedInvoke.DecRef, so each created handle
 * should be deleted exactly once. Items are read and written by index through get_Item and
 * put_Item. Contains looks an object up by its ID through XUtils.GetObject to test membership, and
 * ReadyObjectSoup attaches such a collection to an IndirectObject on demand.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf9.Objects;
using WebAlvetor.ABCpdf9.Internal.ManagedResource;
using BStr = System.Runtime.InteropServices.UnmanagedType;

namespace WebAlvetor.ABCpdf9.Internal
{
	[StructLayout( LayoutKind.Auto )]
	[SecuritySafeCritical]
	internal struct NSoup : INOwnedPtr, INPtr
	{
		/// <summary>
		/// Raw native handle, where IntPtr.Zero means there is no collection. Copies of this struct
		/// share the same handle, so calling Delete on one copy affects every other copy.
		/// </summary>
		IntPtr _p;
		/// <summary>
		/// Reached through New and NewFromThing, which pair the AddRef here with the DecRef in
		/// Delete.
		/// </summary>
		NSoup( IntPtr p )
		{
			_p = p;
			ManagedInvoke.AddRef( _p );
		}
		/// <summary>
		/// Wraps an existing pointer without calling ManagedInvoke.AddRef.
		/// </summary>
		internal NSoup( bool ownPtr, IntPtr p )
		{
			_p = p;
		}
		public bool IsNull {
			get { return _p == IntPtr.Zero; }
		}

		internal IntPtr P { get { return _p; } }

		/// <summary>
		/// Equality is pointer identity. Two wrappers are equal when they hold the same native
		/// handle, and two null wrappers are equal to each other.
		/// </summary>
		public override bool Equals( object obj )
		{
			return obj is NSoup && this == (NSoup)obj;
		}
		public override int GetHashCode() { return _p.GetHashCode(); }
		public static bool operator ==( NSoup v0, NSoup v1 )
		{
			return v0._p == v1._p;
		}
		public static bool operator !=( NSoup v0, NSoup v1 )
		{
			return v0._p != v1._p;
		}

		/// <summary>
		/// ManagedInvoke.Data goes to the native constructor. A zero result still passes through
		/// AddRef and gives a wrapper whose IsNull is true.
		/// </summary>
		public static NSoup New()
		{
			return new NSoup( Product.Uses32Bit ? N.New_32( ManagedInvoke.Data ) : N.New_64( ManagedInvoke.Data ) );
		}
		public static NSoup NewFromThing( NIndirectObject thing )
		{
			return new NSoup( Product.Uses32Bit ? N.NewFromThing_32( ManagedInvoke.Data, thing.P ) : N.NewFromThing_64( ManagedInvoke.Data, thing.P ) );
		}

		/// <summary>
		/// The native delete runs before DecRef. The field is not cleared, so IsNull stays false
		/// afterwards and this copy must not be used again.
		/// </summary>
		public void Delete()
		{
			if ( Product.Uses32Bit )
				N.Delete_32( _p );
			else
				N.Delete_64( _p );
			ManagedInvoke.DecRef( _p );
		}

		public int Count { get { return Product.Uses32Bit ? N.get_Count_32( _p ) : N.get_Count_64( _p ); } }
		public int Revisions { get { return Product.Uses32Bit ? N.get_Revisions_32( _p ) : N.get_Revisions_64( _p ); } }

		/// <summary>
		/// The validator delegate is handed to native code as a callback, so it has to stay
		/// reachable for as long as the native side may call it.
		/// </summary>
		public NIndirectObject get_Item( int index, ManagedResourceManager.InvokeDelegate validator )
		{
			return new NIndirectObject( Product.Uses32Bit ? N.get_Item_32( _p, index, validator ) : N.get_Item_64( _p, index, validator ) );
		}
		public int put_Item( int index, NIndirectObject thing )
		{
			return Product.Uses32Bit ? N.put_Item_32( _p, index, thing.P ) : N.put_Item_64( _p, index, thing.P );
		}
		public int Remove( int index )
		{
			return Product.Uses32Bit ? N.Remove_32( _p, index ) : N.Remove_64( _p, index );
		}
		/// <summary>
		/// Fetches the soup's own object that has obj's ID and compares it natively with obj. An
		/// object whose ID matches but whose native identity differs therefore gives false, and a
		/// null obj returns false before any lookup.
		/// </summary>
		public bool Contains( NIndirectObject obj )
		{
			if ( obj.IsNull ) return false;
			NIndirectObject def = new NIndirectObject();
			try
			{
				def = XUtils.GetObject( this, obj.ID, false, null );
				return NIndirectObject.NativeSame( obj, def );
			}
			finally
			{
				// def starts as a null wrapper, so if GetObject throws nothing is deleted.
				// Otherwise the looked-up wrapper is always released, even when NativeSame throws.
				if ( !def.IsNull )
					def.Delete();
			}
		}
		/// <summary>
		/// Goes through put_Item with the fixed index -2 rather than a real position, and returns
		/// put_Item's result unchanged.
		/// </summary>
		public int Add( NIndirectObject obj )
		{
			return put_Item( -2, obj );
		}
		/// <summary>
		/// Builds the ObjectSoup for obj at most once. Later calls return early while mObjects is
		/// set. If the native collection comes back null, mObjects stays null and the next call
		/// tries again.
		/// </summary>
		public static void ReadyObjectSoup( IndirectObject obj )
		{
			if ( obj.mObjects != null ) return;
			NSoup soup = NewFromThing( obj.mIndirectObject );
			if ( !soup.IsNull )
				obj.mObjects = new ObjectSoup( soup, null );
		}
		/// <summary>
		/// Native entry points, where each _32 and _64 pair shares one entry name and signature.
		/// SuppressUnmanagedCodeSecurity skips the runtime security stack walk on these calls.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		static class N
		{
			[DllImport( "ABCpdf9-32.dll", EntryPoint = "NSoup_New", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern IntPtr New_32( IntPtr invoke );
			[DllImport( "ABCpdf9-64.dll", EntryPoint = "NSoup_New", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern IntPtr New_64( IntPtr invoke );
			[DllImport( "ABCpdf9-32.dll", EntryPoint = "NSoup_NewFromThing", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern IntPtr NewFromThing_32( IntPtr invoke, IntPtr thing );
			[DllImport( "ABCpdf9-64.dll", EntryPoint = "NSoup_NewFromThing", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern IntPtr NewFromThing_64( IntPtr invoke, IntPtr thing );
			[DllImport( "ABCpdf9-32.dll", EntryPoint = "NSoup_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern void Delete_32( IntPtr soup );
			[DllImport( "ABCpdf9-64.dll", EntryPoint = "NSoup_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern void Delete_64( IntPtr soup );
			[DllImport( "ABCpdf9-32.dll", EntryPoint = "NSoup_get_Count", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern int get_Count_32( IntPtr soup );
			[DllImport( "ABCpdf9-64.dll", EntryPoint = "NSoup_get_Count", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern int get_Count_64( IntPtr soup );
			[DllImport( "ABCpdf9-32.dll", EntryPoint = "NSoup_get_Revisions", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern int get_Revisions_32( IntPtr soup );
			[DllImport( "ABCpdf9-64.dll", EntryPoint = "NSoup_get_Revisions", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern int get_Revisions_64( IntPtr soup );
			[DllImport( "ABCpdf9-32.dll", EntryPoint = "NSoup_get_Item", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern IntPtr get_Item_32( IntPtr soup, int index, ManagedResourceManager.InvokeDelegate validator );
			[DllImport( "ABCpdf9-64.dll", EntryPoint = "NSoup_get_Item", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern IntPtr get_Item_64( IntPtr soup, int index, ManagedResourceManager.InvokeDelegate validator );
			[DllImport( "ABCpdf9-32.dll", EntryPoint = "NSoup_put_Item", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern int put_Item_32( IntPtr soup, int index, IntPtr thing );
			[DllImport( "ABCpdf9-64.dll", EntryPoint = "NSoup_put_Item", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern int put_Item_64( IntPtr soup, int index, IntPtr thing );
			[DllImport( "ABCpdf9-32.dll", EntryPoint = "NSoup_Remove", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern int Remove_32( IntPtr soup, int index );
			[DllImport( "ABCpdf9-64.dll", EntryPoint = "NSoup_Remove", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern int Remove_64( IntPtr soup, int index );
		}
	}
}
