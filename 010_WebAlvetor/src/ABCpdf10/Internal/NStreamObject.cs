using System;
using System.Linq;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf10;

namespace WebAlvetor.ABCpdf10.Internal
{
	/// <summary>
	/// Defines a managed wrapper around a native <c>Object</c>.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	internal struct NStreamObject : INOwnedPtr
	{
		#region Fields

		/// <summary>
		/// Adds no native pointer of its own; every call forwards to this indirect object, which it
		/// shares with whoever supplied it.
		/// </summary>
		private NIndirectObject _obj;

		#endregion

		#region Construction

		/// <summary>
		/// Takes no reference; the stream and the original NIndirectObject wrapper refer to one
		/// native object, so only one of them should be deleted.
		/// </summary>
		internal NStreamObject(NIndirectObject obj)
		{
			_obj = obj;
		}

		#endregion

		#region INPtr Implementation

		/// <summary>
		/// Indicates whether the underlying native ptr is null.
		/// </summary>
		public bool IsNull { get { return _obj.IsNull; } }

		#endregion

		#region Internal Implementation

		/// <summary>
		/// Gets the underlying indirect wrapper encapsulated by this wrapper struct.
		/// </summary>
		public NIndirectObject Obj { get { return _obj; } }

		#endregion

		#region Object Overrides
		/// <summary>
		/// Indicates whether this wrapper a equal to the supplied objecct
		/// </summary>
		public override bool Equals(object obj)
		{
			// Equal when the wrapped indirect objects are equal, under NIndirectObject's own
			// equality.
			return (obj is NStreamObject && this == (NStreamObject)obj);
		}

		/// <summary>
		/// Gets a hashcode for this wrapper
		/// </summary>
		public override int GetHashCode()
		{
			return _obj.GetHashCode();
		}
		#endregion

		#region Public Operators

		/// <summary>
		/// Equality operator to compare two wrappers.
		/// </summary>
		public static bool operator ==(NStreamObject v0, NStreamObject v1)
		{
			return v0._obj == v1._obj;
		}

		/// <summary>
		/// Inequality operator to compare two wrappers.
		/// </summary>
		public static bool operator !=(NStreamObject v0, NStreamObject v1)
		{
			return v0._obj != v1._obj;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Deletes the underlying indirect object.
		/// </summary>
		public void Delete()
		{
			// Deletes the shared indirect object, so any other wrapper over it must no longer be
			// used.
			_obj.Delete();
		}

		/// <summary>
		/// Gets the id of the underlying indirect object.
		/// </summary>
		public int ID { get { return _obj.ID; } }

		/// <summary>
		/// Gets the generation id of the underlying indirect object.
		/// </summary>
		public int Gen { get { return _obj.Gen; } }

		/// <summary>
		/// Gets an Int32 prop from the underlying indirect object.
		/// </summary>
		internal int get_PropInt32(int type, int index)
		{
			return _obj.get_PropInt32(type, index);
		}

		/// <summary>
		/// Puts an Int32 prop to the underlying indirect object.
		/// </summary>
		internal void set_PropInt32(int type, int index, int val)
		{
			_obj.set_PropInt32(type, index, val);
		}

		/// <summary>
		/// Gets a Boolean prop from the underlying indirect object.
		/// </summary>
		internal bool get_PropBool(int type, int index)
		{
			return _obj.get_PropBool(type, index);
		}

		/// <summary>
		/// Puts a Boolean prop to the underlying indirect object.
		/// </summary>
		internal void set_PropBool(int type, int index, bool val)
		{
			_obj.set_PropBool(type, index, val);
		}

		/// <summary>
		/// Gets a String prop from the underlying indirect object.
		/// </summary>
		internal string get_PropString(int type, int index)
		{
			return _obj.get_PropString(type, index);
		}

		/// <summary>
		/// Puts a String prop to the underlying indirect object.
		/// </summary>
		internal void set_PropString(int type, int index, string val)
		{
			_obj.set_PropString(type, index, val);
		}

		/// <summary>
		/// Gets the length of the data associated with this object, in bytes.
		/// </summary>
		public int Length { get { return _obj.get_PropInt32(ObjectMethod.Length, 0); } }

		/// <summary>
		/// Gets a value indicating the presence of encoding on this object.
		/// </summary>
		public bool Compressed { get { return _obj.get_PropBool(ObjectMethod.Encoded, 0); } }

		/// <summary>
		/// Gets the most recent encoding format on this object.
		/// </summary>
		public int Compression { get { return _obj.get_PropInt32(ObjectMethod.EncodingFormat, 0); } }

		/// <summary>
		/// Gets a list of all encoding formats on this object.
		/// </summary>
		public byte[] Compressions { get { return ObjectUtils.GetPropData(_obj, ObjectMethod.AllEncodingFormats, 0, null, 0); } }

		/// <summary>
		/// Gets the data associated with this object.
		/// </summary>
		public byte[] GetData()
		{
			return ObjectUtils.GetPropData(_obj, ObjectMethod.Data, 0, null, 0);
		}

		/// <summary>
		/// Copies a set of data
		/// </summary>
		public void CopyData(NStreamObject stream)
		{
			_obj.CopyData(stream._obj);

		}

		/// <summary>
		/// Sets the data on this object.
		/// </summary>
		public void SetData(byte[] data)
		{
			// A null array is treated as zero bytes rather than rejected here.
			SetData(data, 0, data == null ? 0 : data.Length);
		}

		/// <summary>
		/// Sets the data on this object.
		/// </summary>
		public void SetData(byte[] data, int index, int count)
		{
			ObjectUtils.SetPropData(_obj, ObjectMethod.Data, 0, data, index, count);
		}

		/// <summary>
		/// Sets the data on this object.
		/// </summary>
		public void SetData(IntPtr data, int count)
		{
			ObjectUtils.SetPropData(_obj, ObjectMethod.Data, 0, data, count);
		}


		/// <summary>
		/// Appends more data on this object.
		/// </summary>
		public void AppendData(byte[] data)
		{
			// A null array appends zero bytes.
			AppendData(data, 0, data == null ? 0 : data.Length);
		}

		/// <summary>
		/// Appends more data on this object.
		/// </summary>
		public void AppendData(byte[] data, int index, int count)
		{
			ObjectUtils.SetPropData(_obj, ObjectMethod.AppendData, 0, data, index, count);
		}

		/// <summary>
		/// Appends more data on this object.
		/// </summary>
		public void AppendData(IntPtr data, int count)
		{
			ObjectUtils.SetPropData(_obj, ObjectMethod.AppendData, 0, data, count);
		}

		/// <summary>
		/// Reserves enough space for the supplied count...
		/// </summary>
		public void ResetData(int count)
		{
			// Negative counts are clamped to 0, so ResetData(-5) acts like ResetData(0).
			_obj.set_PropInt32(ObjectMethod.ResetData, 0, Math.Max(0, count));
		}


		/// <summary>
		/// Copies data onto this object
		/// </summary>
		public void CopyData(int dataIndex, byte[] data)
		{
			// A null array copies zero bytes at dataIndex.
			CopyData(dataIndex, data, 0, data == null ? 0 : data.Length);
		}

		/// <summary>
		/// Copies data onto this object
		/// </summary>
		public void CopyData(int dataIndex, byte[] data, int index, int count)
		{
			ObjectUtils.SetPropData(_obj, ObjectMethod.CopyData, dataIndex, data, index, count);
		}

		/// <summary>
		/// Copies data onto this object
		/// </summary>
		public void CopyData(int dataIndex, IntPtr data, int count)
		{
			ObjectUtils.SetPropData(_obj, ObjectMethod.CopyData, dataIndex, data, count);
		}


		/// <summary>
		/// Copies data from this object.
		/// </summary>
		public void CopyDataTo(int dataIndex, byte[] data, int index, int count)
		{
			// Reads from dataIndex within the data.
			ObjectUtils.GetPropData(_obj, ObjectMethod.Data, dataIndex, data, index, count);
		}

		/// <summary>
		/// Gets the text from an object, to be used with text stream objects only.
		/// </summary>
		public string GetText()
		{
			return _obj.get_PropString(ObjectMethod.Data, 0);
		}

		/// <summary>
		/// Sets the text of an object, to be used with text stream objects only.
		/// </summary>
		public void SetText(string value)
		{
			_obj.set_PropString(ObjectMethod.Data,0, value);
		}

		/// <summary>
		///  Chooses an appropriate compression for this stream.
		/// </summary>
		public void Compress()
		{
			// The operation runs as a side effect of reading the property; the returned value is
			// discarded.
			_obj.get_PropInt32(ObjectMethod.Compress, 0);
		}

		/// <summary>
		///  Flate-compresses the stream, returning true if successful.
		/// </summary>
		public bool CompressFlate(bool force)
		{
			// force is encoded as the property index, 1 for true and 0 for false; the same holds
			// for the other Compress methods below.
			return _obj.get_PropBool(ObjectMethod.CompressFlate, force ? 1 : 0);
		}

		/// <summary>
		///  AsciiHex-compresses the stream, returning true if successful.
		/// </summary>
		public bool CompressAsciiHex(bool force)
		{
			return _obj.get_PropBool(ObjectMethod.CompressAsciiHex, force ? 1 : 0);
		}

		/// <summary>
		///  Ascii85-compresses the stream, returning true if successful.
		/// </summary>
		public bool CompressAscii85(bool force)
		{
			return _obj.get_PropBool(ObjectMethod.CompressAscii85, force ? 1 : 0);
		}

		/// <summary>
		///  RunLength-compresses the stream, returning true if successful.
		/// </summary>
		public bool CompressRunLength(bool force)
		{
			return _obj.get_PropBool(ObjectMethod.CompressRunLength, force ? 1 : 0);
		}


		/// <summary>
		///  Decompresses the stream, returning true if there were compression filters
		/// </summary>
		public bool Decompress()
		{
			return _obj.get_PropBool(ObjectMethod.Decompress, 0);
		}

		/// <summary>
		///  Clears the stream data
		/// </summary>
		public void ClearData()
		{
			// Like Compress, clearing happens through a property read whose result is ignored.
			_obj.get_PropInt32(ObjectMethod.ClearData, 0);
		}

		#endregion
	}
}
