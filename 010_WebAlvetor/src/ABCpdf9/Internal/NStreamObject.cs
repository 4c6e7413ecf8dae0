/*
 * Exposes a PDF stream object's properties and data by forwarding every call to a wrapped
 * NIndirectObject, keyed by ObjectMethod codes. It holds no native pointer of its own. Equality,
 * hashing, ID, Gen and Delete all go to the wrapped object, and byte transfers go through
 * ObjectUtils.GetPropData and SetPropData. Compress, ClearData and the Compress variants are
 * issued as property reads, whose result is either discarded or returned as a flag.
 */
using System;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf9.Objects;
using WebAlvetor.ABCpdf9.Internal.ManagedResource;
using BStr = System.Runtime.InteropServices.UnmanagedType;

namespace WebAlvetor.ABCpdf9.Internal
{
	[StructLayout( LayoutKind.Auto )]
	internal struct NStreamObject : INOwnedPtr, INPtr
	{
		/// <summary>
		/// The only state. Copying this struct shares the same underlying object, and Obj hands
		/// that object out directly.
		/// </summary>
		NIndirectObject _obj;
		internal NStreamObject( NIndirectObject obj )
		{
			_obj = obj;
		}
		public bool IsNull { get { return _obj.IsNull; } }
		public NIndirectObject Obj {
			get { return _obj; }
		}

		public override bool Equals( object obj )
		{
			return obj is NStreamObject && this == (NStreamObject)obj;
		}
		public override int GetHashCode() { return _obj.GetHashCode(); }
		public static bool operator ==( NStreamObject v0, NStreamObject v1 )
		{
			return v0._obj == v1._obj;
		}
		public static bool operator !=( NStreamObject v0, NStreamObject v1 )
		{
			return v0._obj != v1._obj;
		}

		/// <summary>
		/// Deletes the shared wrapped object, so any other holder of the same NIndirectObject is
		/// affected too.
		/// </summary>
		public void Delete()
		{
			_obj.Delete();
		}

		public int ID { get { return _obj.ID; } }
		public int Gen { get { return _obj.Gen; } }

		internal int get_PropInt32( int type, int index )
		{
			return _obj.get_PropInt32( type, index );
		}
		internal void set_PropInt32( int type, int index, int val )
		{
			_obj.set_PropInt32( type, index, val );
		}

		internal bool get_PropBool( int type, int index )
		{
			return _obj.get_PropBool( type, index );
		}
		internal void set_PropBool( int type, int index, bool val )
		{
			_obj.set_PropBool( type, index, val );
		}

		internal string get_PropString( int type, int index )
		{
			return _obj.get_PropString( type, index );
		}
		internal void set_PropString( int type, int index, string val )
		{
			_obj.set_PropString( type, index, val );
		}

		/// <summary>
		/// Length, Compressed and Compression read single properties at index 0. Compressions
		/// returns the whole list of formats as raw bytes.
		/// </summary>
		public int Length { get { return _obj.get_PropInt32( (int)ObjectMethod.Length, 0 ); } }
		public bool Compressed { get { return _obj.get_PropBool( (int)ObjectMethod.Encoded, 0 ); } }
		public int Compression { get { return _obj.get_PropInt32( (int)ObjectMethod.EncodingFormat, 0 ); } }
		public byte[] Compressions { get { return ObjectUtils.GetPropData( _obj, ObjectMethod.AllEncodingFormats, 0, null, 0, null ); } }

		public byte[] GetData() { return ObjectUtils.GetPropData( _obj, ObjectMethod.Data, 0, null, 0, null ); }
		/// <summary>
		/// A null array is passed on with a count of 0 instead of throwing here. AppendData and
		/// CopyData below handle null the same way.
		/// </summary>
		public void SetData( byte[] data ) { SetData( data, 0, data == null ? 0 : data.Length ); }
		public void SetData( byte[] data, int index, int count ) { ObjectUtils.SetPropData( _obj, ObjectMethod.Data, 0, data, index, count ); }
		public void SetData( IntPtr data, int count ) { ObjectUtils.SetPropData( _obj, ObjectMethod.Data, 0, data, count ); }
		public void AppendData( byte[] data ) { AppendData( data, 0, data == null ? 0 : data.Length ); }
		public void AppendData( byte[] data, int index, int count ) { ObjectUtils.SetPropData( _obj, ObjectMethod.AppendData, 0, data, index, count ); }
		public void AppendData( IntPtr data, int count ) { ObjectUtils.SetPropData( _obj, ObjectMethod.AppendData, 0, data, count ); }
		/// <summary>
		/// Negative counts are clamped before sending, so ResetData(-5) sends 0 and ResetData(10)
		/// sends 10.
		/// </summary>
		public void ResetData( int count ) { _obj.set_PropInt32( (int)ObjectMethod.ResetData, 0, Math.Max( 0, count ) ); }
		public void CopyData( int dataIndex, byte[] data ) { CopyData( dataIndex, data, 0, data == null ? 0 : data.Length ); }
		/// <summary>
		/// dataIndex is sent as the property index, while index and count pick the slice of the
		/// caller's array.
		/// </summary>
		public void CopyData( int dataIndex, byte[] data, int index, int count ) { ObjectUtils.SetPropData( _obj, ObjectMethod.CopyData, dataIndex, data, index, count ); }
		public void CopyData( int dataIndex, IntPtr data, int count ) { ObjectUtils.SetPropData( _obj, ObjectMethod.CopyData, dataIndex, data, count ); }
		/// <summary>
		/// Fills the caller's array instead of allocating a new one. The value that GetPropData
		/// returns is discarded.
		/// </summary>
		public void CopyDataTo( int dataIndex, byte[] data, int index, int count ) { ObjectUtils.GetPropData( _obj, ObjectMethod.Data, dataIndex, data, index, count ); }
		/// <summary>
		/// Reads and writes the same Data property as GetData and SetData, but as a string.
		/// </summary>
		public string GetText() { return _obj.get_PropString( (int)ObjectMethod.Data, 0 ); }
		public void SetText( string value ) { _obj.set_PropString( (int)ObjectMethod.Data, 0, value ); }
		/// <summary>
		/// Issued as a property read whose result is thrown away. ClearData below works the same
		/// way.
		/// </summary>
		public void Compress() { _obj.get_PropInt32( (int)ObjectMethod.Compress, 0 ); }
		/// <summary>
		/// The force flag is sent as the property index, 1 for true and 0 for false. The other
		/// Compress methods that take force do the same.
		/// </summary>
		public bool CompressFlate( bool force ) { return _obj.get_PropBool( (int)ObjectMethod.CompressFlate, force ? 1 : 0 ); }
		public bool CompressAsciiHex( bool force ) { return _obj.get_PropBool( (int)ObjectMethod.CompressAsciiHex, force ? 1 : 0 ); }
		public bool CompressAscii85( bool force ) { return _obj.get_PropBool( (int)ObjectMethod.CompressAscii85, force ? 1 : 0 ); }
		public bool CompressRunLength( bool force ) { return _obj.get_PropBool( (int)ObjectMethod.CompressRunLength, force ? 1 : 0 ); }
		public bool Decompress() { return _obj.get_PropBool( (int)ObjectMethod.Decompress, 0 ); }
		public void ClearData() { _obj.get_PropInt32( (int)ObjectMethod.ClearData, 0 ); }
	}
}
