/*
 * Walks an unmanaged block of fixed length with a forward-only cursor. Instance readers
 * bounds-check against the block, advance _position, and throw RenderDeserializeException at the
 * end. A value sits either inline at the cursor (scalars and the Direct arrays) or behind a
 * pointer slot (strings and other arrays). For pointer slots only the slot itself is checked
 * against the block. The target's element count is either passed in or stored as an Int32 prefix
 * at the target. The static overloads read from any pointer and have no cursor.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using System.Linq;
using WebAlvetor.ABCpdf10.Internal;
using WebAlvetor.FlashEngine;

namespace WebAlvetor.ABCpdf10.Exporters
{
    sealed internal class MessageReader
	{
		private IntPtr _data;
		private int _length;
		private int _position;

		/// <summary>
		/// Marshal.SizeOf gives 4 or 8 bytes depending on process bitness, so every pointer slot in
		/// the message has that width.
		/// </summary>
		private static int IntPtrSize
		{
			get { return Marshal.SizeOf(typeof(IntPtr)); }
		}

		private static int Int16Size
		{
			get { return Marshal.SizeOf(typeof(Int16)); }
		}

		private static int Int32Size
		{
			get { return Marshal.SizeOf(typeof(Int32)); }
		}

		private static int SingleSize
		{
			get { return Marshal.SizeOf(typeof(Single)); }
		}

		private static int DoubleSize
		{
			get { return Marshal.SizeOf(typeof(Double)); }
		}

		/// <summary>
		/// Zero length is rejected here, so ReadMessageReader returns null rather than constructing
		/// an empty reader; _position starts at 0.
		/// </summary>
		public MessageReader(IntPtr data, int length)
		{
			if (data == IntPtr.Zero || length <= 0)
				throw new RenderDeserializeException("Message is empty.");

			_data = data;
			_length = length;
		}

		public bool ReadBoolean()
		{
			// Any non-zero byte counts as true.
			return ReadByte() == 0 ? false : true;
		}

		public Byte ReadByte()
		{
			// The last readable index is _length - 1, so with length 4 a read at position 4
			// throws.
			if (_position > _length - 1)
				throw new RenderDeserializeException("End of message is reached.");

			Byte val = SafeUtils.Marshal_ReadByte(_data, _position);
			_position++;
			return val;
		}

		public IntPtr ReadIntPtr()
		{
			int adv = IntPtrSize;
			// Written as a subtraction so _position + adv cannot overflow. With length 10 and
			// 8-byte pointers, position 2 reads bytes 2..9, and position 3 throws because 3 > 2.
			if (_position > _length - adv)
				throw new RenderDeserializeException("End of message is reached.");

			IntPtr val = SafeUtils.Marshal_ReadIntPtr(_data, _position);

			_position += adv;
			return val;
		}

		/// <summary>
		/// The slot holds a pointer to a null-terminated UTF-16 string. The cursor moves by one
		/// pointer width, not by the string length.
		/// </summary>
		public string ReadString()
		{
			int adv = IntPtrSize;
			if (_position > _length - adv)
				throw new RenderDeserializeException("End of message is reached.");

			string val = SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(_data, _position));

			_position += adv;
			return val;
		}

		public string ReadStringAnsi()
		{
			int adv = IntPtrSize;
			if (_position > _length - adv)
				throw new RenderDeserializeException("End of message is reached.");

			string val = SafeUtils.Marshal_PtrToStringAnsi(SafeUtils.Marshal_ReadIntPtr(_data, _position));

			_position += adv;
			return val;
		}

		/// <summary>
		/// Same slot layout as ReadString, but the target bytes are decoded as UTF-8 by
		/// Utilities.PtrToStringA.
		/// </summary>
		public string ReadStringUTF8()
		{
			int adv = IntPtrSize;
			if (_position > _length - adv)
				throw new RenderDeserializeException("End of message is reached.");

			IntPtr ptr = SafeUtils.Marshal_ReadIntPtr(_data, _position);
			string val = Utilities.PtrToStringA(ptr, Encoding.UTF8);

			_position += adv;
			return val;
		}

		public double ReadDouble()
		{
			int adv = DoubleSize;
			if (_position > _length - adv)
				throw new RenderDeserializeException("End of message is reached.");

			// Read as raw 64-bit integer bits and reinterpreted as a double, so no conversion
			// changes the value.
			Int64 intVal = SafeUtils.Marshal_ReadInt64(_data, _position);
			Double val = BitConverter.Int64BitsToDouble(intVal);

			_position += adv;
			return val;
		}

		public Int16 ReadInt16()
		{
			int adv = Int16Size;
			if (_position > _length - adv)
				throw new RenderDeserializeException("End of message is reached.");

			Int16 val = SafeUtils.Marshal_ReadInt16(_data, _position);
			_position += adv;
			return val;
		}

		public Int32 ReadInt32()
		{
			int adv = Int32Size;
			if (_position > _length - adv)
				throw new RenderDeserializeException("End of message is reached.");

			Int32 val = SafeUtils.Marshal_ReadInt32(_data, _position);
			_position += adv;
			return val;
		}

		/// <summary>
		/// Message layout is an Int32 TypeCode followed by a pointer slot; the caller supplies the
		/// count.
		/// </summary>
		public Double[] ReadDoubleArray(int count)
		{
			TypeCode typeCode = (TypeCode)ReadInt32();
			return ReadDoubleArray(typeCode, ReadIntPtr(), count);
		}

		/// <summary>
		/// Block layout at p: Int32 count at offset 0, Int32 TypeCode at offset 4, and element data
		/// from offset 8.
		/// </summary>
		static public Double[] ReadDoubleArray(IntPtr p)
		{
			int itemSize = Int32Size;
			return ReadDoubleArray((TypeCode)SafeUtils.Marshal_ReadInt32(p, itemSize), OffsetIntPtr(p, itemSize * 2), SafeUtils.Marshal_ReadInt32(p));
		}

		/// <summary>
		/// Only Double and Single are accepted, and any other TypeCode throws. A null pointer
		/// returns null rather than an empty array.
		/// </summary>
		static public Double[] ReadDoubleArray(TypeCode typeCode, IntPtr p, int count)
		{
			if (count < 0)
				throw new RenderDeserializeException("Array size is negative.");

			switch (typeCode)
			{
				case TypeCode.Double:
				{
					if (p == IntPtr.Zero)
						return null;

					var val = new double[count];
					SafeUtils.Marshal_Copy(p, val, 0, count);
					return val;
				}
				case TypeCode.Single:
				{
					if (p == IntPtr.Zero)
						return null;

					var val = new double[count];
					// Singles are copied through a buffer of at most 64 floats and widened to
					// double. For count 150 the chunks are 64, 64 and 22, and p moves 256 bytes
					// after each full chunk.
					if (count > 0)
					{
						var buffer = new float[Math.Min(64, count)];
						int itemSize = SingleSize;
						int total = 0;
							
						while (true)
						{
							int fill = Math.Min(buffer.Length, count - total);
							SafeUtils.Marshal_Copy(p, buffer, 0, fill);

							for (int i = 0; i < fill; i++)
							{
								val[total] = buffer[i];
								++total;
							}

							if (total >= count)
								break;

							p = OffsetIntPtr(p, itemSize * fill);
						}
					}
					return val;
				}
			}

			throw new RenderDeserializeException("Invalid type to serialized to array of floating-point numbers.");
		}

		/// <summary>
		/// The slot points at an Int32 count followed directly by the elements.
		/// </summary>
		public Int32[] ReadInt32Array()
		{
			IntPtr p = ReadIntPtr();
			return ReadInt32Array(OffsetIntPtr(p, Int32Size), SafeUtils.Marshal_ReadInt32(p));
		}

		public Int32[] ReadInt32Array(int count)
		{
			return ReadInt32Array(ReadIntPtr(), count);
		}

		public static Int32[] ReadInt32Array(IntPtr p)
		{
			return ReadInt32Array(OffsetIntPtr(p, Int32Size), SafeUtils.Marshal_ReadInt32(p));
		}

		/// <summary>
		/// A null pointer returns null whatever the count; a non-null pointer with count 0 gives an
		/// empty array.
		/// </summary>
		public static Int32[] ReadInt32Array(IntPtr p, int count)
		{
			if (count < 0)
				throw new RenderDeserializeException("Array size is negative.");

			if (p == IntPtr.Zero)
				return null;

			var val = new Int32[count];
			SafeUtils.Marshal_Copy(p, val, 0, count);
			return val;
		}
		public Byte[] ReadByteArray()
		{
			IntPtr p = ReadIntPtr();
			return ReadByteArray(OffsetIntPtr(p, Int32Size), SafeUtils.Marshal_ReadInt32(p));
		}

		public Byte[] ReadByteArray(int count)
		{
			return ReadByteArray(ReadIntPtr(), count);
		}

		static public Byte[] ReadByteArray(IntPtr p)
		{
			return ReadByteArray(OffsetIntPtr(p, Int32Size), SafeUtils.Marshal_ReadInt32(p));
		}

		static public Byte[] ReadByteArray(IntPtr p, int count)
		{
			if (count < 0)
				throw new RenderDeserializeException("Array size is negative.");

			if (p == IntPtr.Zero)
				return null;

			Byte[] val = new Byte[count];
			SafeUtils.Marshal_Copy(p, val, 0, count);
			return val;
		}

		public String[] ReadStringArray()
		{
			IntPtr p = ReadIntPtr();
			return ReadStringArray(OffsetIntPtr(p, Int32Size), SafeUtils.Marshal_ReadInt32(p));
		}

		public String[] ReadStringArray(int count)
		{
			return ReadStringArray(ReadIntPtr(), count);
		}

		static public String[] ReadStringArray(IntPtr p)
		{
			return ReadStringArray(OffsetIntPtr(p, Int32Size), SafeUtils.Marshal_ReadInt32(p));
		}

		/// <summary>
		/// p points at count consecutive pointer slots, each aimed at a UTF-16 string; offset steps
		/// by one pointer width per slot.
		/// </summary>
		static public String[] ReadStringArray(IntPtr p, int count)
		{
			if (count < 0)
				throw new RenderDeserializeException("Array size is negative.");

			if (p == IntPtr.Zero)
				return null;

			int adv = IntPtrSize;
			string[] val = new String[count];
			int offset = 0;
			for (int i = 0; i < count; ++i)
			{
				val[i] = SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(p, offset));
				offset += adv;
			}

			return val;
		}

		public String[] ReadStringAnsiArray()
		{
			IntPtr p = ReadIntPtr();
			return ReadStringAnsiArray(OffsetIntPtr(p, Int32Size), SafeUtils.Marshal_ReadInt32(p));
		}

		public String[] ReadStringAnsiArray(int count)
		{
			return ReadStringAnsiArray(ReadIntPtr(), count);
		}

		static public String[] ReadStringAnsiArray(IntPtr p)
		{
			return ReadStringAnsiArray(OffsetIntPtr(p, Int32Size), SafeUtils.Marshal_ReadInt32(p));
		}

		static public String[] ReadStringAnsiArray(IntPtr p, int count)
		{
			if (count < 0)
				throw new RenderDeserializeException("Array size is negative.");

			if (p == IntPtr.Zero)
				return null;

			int adv = IntPtrSize;
			string[] val = new String[count];
			int offset = 0;
			for (int i = 0; i < count; ++i)
			{
				val[i] = SafeUtils.Marshal_PtrToStringAnsi(SafeUtils.Marshal_ReadIntPtr(p, offset));
				offset += adv;
			}

			return val;
		}

		/// <summary>
		/// Direct arrays lie inline at the cursor. The first test rejects a block shorter than the
		/// array, and the second keeps _position + byteLength within _length.
		/// </summary>
		public Double[] ReadDirectDoubleArray(int count)
		{
			if (count < 0)
				throw new RenderDeserializeException("Array size is negative.");

			int byteLength = DoubleSize * count;
			if (byteLength > _length || _position > _length - byteLength)
				throw new RenderDeserializeException("End of message is reached.");

			Double[] val = new Double[count];
			SafeUtils.Marshal_Copy(OffsetIntPtr(_data, _position), val, 0, count);

			_position += byteLength;

			return val;
		}

		public Int32[] ReadDirectInt32Array(int count)
		{
			if (count < 0)
				throw new RenderDeserializeException("Array size is negative.");

			int byteLength = Int32Size * count;
			if (byteLength > _length || _position > _length - byteLength)
				throw new RenderDeserializeException("End of message is reached.");

			Int32[] val = new Int32[count];
			SafeUtils.Marshal_Copy(OffsetIntPtr(_data, _position), val, 0, count);

			_position += byteLength;

			return val;
		}

		public Byte[] ReadDirectByteArray(int count)
		{
			if (count < 0)
				throw new RenderDeserializeException("Array size is negative.");

			if (count > _length || _position > _length - count)
				throw new RenderDeserializeException("End of message is reached.");

			Byte[] val = new Byte[count];
			SafeUtils.Marshal_Copy(OffsetIntPtr(_data, _position), val, 0, count);

			_position += count;

			return val;
		}

		public T[] ReadDirectStructureArray<T>(int count) where T : struct
		{
			if (count < 0)
				throw new RenderDeserializeException("Array size is negative.");

			int itemSize = Marshal.SizeOf(typeof(T));
			// Elements are marshalled one by one at a Marshal.SizeOf stride. _position moves only
			// after all of them are read, and count 0 leaves it unchanged.
			if (itemSize * count > _length || _position > _length - itemSize * count)
				throw new RenderDeserializeException("End of message is reached.");

			T[] val = new T[count];
			if (count > 0)
			{
				int position = _position;
				for (int i = 0; i < count; ++i)
				{
					val[i] = (T)SafeUtils.Marshal_PtrToStructure(OffsetIntPtr(_data, position), typeof(T));
					position += itemSize;
				}

				_position = position;
			}

			return val;
		}

		/// <summary>
		/// An Int32 length comes first. The pointer slot after it is read only when the length is
		/// positive, so a zero length consumes nothing more and yields null.
		/// </summary>
		public Stream ReadIndirectStream()
		{
			return ReadIndirectStream(ReadInt32());
		}

		public Stream ReadIndirectStream(int count)
		{
			if (count <= 0)
			{
				if (count < 0)
					throw new RenderDeserializeException("Stream length is negative.");
				return null;
			}
			return ReadStream(ReadIntPtr(), count);
		}

		/// <summary>
		/// Layout at p: Int32 length at offset 0, then a slot holding the data pointer at offset 4,
		/// which the overload below dereferences.
		/// </summary>
		public static Stream ReadIndirectStream(IntPtr p)
		{
			return ReadIndirectStream(OffsetIntPtr(p, Int32Size), SafeUtils.Marshal_ReadInt32(p));
		}

		public static Stream ReadIndirectStream(IntPtr p, int count)
		{
			if (count <= 0)
			{
				if (count < 0)
					throw new RenderDeserializeException("Stream length is negative.");
				return null;
			}
			return CreateStream(SafeUtils.Marshal_ReadIntPtr(p), count);
		}

		/// <summary>
		/// Unlike the static ReadIndirectStream overload, p here is the data itself and is not
		/// dereferenced again.
		/// </summary>
		private static Stream ReadStream(IntPtr p, int count)
		{
			if (count <= 0)
			{
				if (count < 0)
					throw new RenderDeserializeException("Stream length is negative.");
				return null;
			}

			return CreateStream(p, count);
		}
		/// <summary>
		/// A nested message stored as an Int32 byte count followed inline by its bytes; size 0
		/// gives null.
		/// </summary>
		public static MessageReader ReadMessageReader(IntPtr p)
		{
			int dataSize = SafeUtils.Marshal_ReadInt32(p);
			if (dataSize <= 0)
			{
				if (dataSize < 0)
					throw new RenderDeserializeException("Stream length is negative.");
				return null;
			}

			return new MessageReader(OffsetIntPtr(p, Int32Size), dataSize);
		}

		public static Stream CreateStream(IntPtr p, int count)
		{
			return SafeUtils.NewReadPtrStream(p, count);
		}

		private static IntPtr OffsetIntPtr(IntPtr p, int offset)
		{
			return StaticMath.Offset(p, offset);
		}
	}
}
