/*
 * Supplies ordering and wrap-around arithmetic for integral types, and for enums built on them,
 * behind one abstract contract. When CyclicComparer<T> is first initialized, a factory picks one
 * implementation from the type code of T and keeps it as a shared instance, which Default then
 * returns. The exact primitive types get subclasses that work on the value directly. Other types
 * with the same type code go through IConvertible and are turned back into T by Enum.ToObject or
 * by unboxing. Each implementation provides Compare, CompareAdjacent, a Subtract that returns int
 * and an Add that takes an int offset.
 */
using System;
using System.Globalization;

namespace WebAlvetor.ABCpdf10.Internal {
	internal abstract class CyclicComparer<T> : ICyclicComparer<T>
			where T : struct, IConvertible {

		/// <summary>
		/// Built in the static initializer, so an unsupported T throws when the type is first used,
		/// wrapped in a TypeInitializationException.
		/// </summary>
		private static CyclicComparer<T> _default = NewDefault();

		private static CyclicComparer<T> NewDefault() {
			// For an enum, Type.GetTypeCode returns the code of its underlying type. For example,
			// an enum over byte gives TypeCode.Byte but fails the typeof(byte) test, so it gets
			// SmallCyclicComparer<T>.
			switch (Type.GetTypeCode(typeof(T))) {
			case TypeCode.Char:
				// The cast goes through object because the compiler cannot convert
				// CharCyclicComparer to CyclicComparer<T> directly while T is still open.
				return typeof(T) == typeof(char) ? (CyclicComparer<T>)(object)new CharCyclicComparer() : new SmallCyclicComparer<T>();
			case TypeCode.SByte:
				return typeof(T) == typeof(sbyte) ? (CyclicComparer<T>)(object)new SByteCyclicComparer() : new SmallCyclicComparer<T>();
			case TypeCode.Byte:
				return typeof(T) == typeof(byte) ? (CyclicComparer<T>)(object)new ByteCyclicComparer() : new SmallCyclicComparer<T>();
			case TypeCode.Int16:
				return typeof(T) == typeof(short) ? (CyclicComparer<T>)(object)new Int16CyclicComparer() : new SmallCyclicComparer<T>();
			case TypeCode.UInt16:
				return typeof(T) == typeof(ushort) ? (CyclicComparer<T>)(object)new UInt16CyclicComparer() : new SmallCyclicComparer<T>();
			case TypeCode.Int32:
				return typeof(T) == typeof(int) ? (CyclicComparer<T>)(object)new Int32CyclicComparer() : new Int32CyclicComparer<T>();
			case TypeCode.UInt32:
				return typeof(T) == typeof(uint) ? (CyclicComparer<T>)(object)new UInt32CyclicComparer() : new UInt32CyclicComparer<T>();
			case TypeCode.Int64:
				return typeof(T) == typeof(long) ? (CyclicComparer<T>)(object)new Int64CyclicComparer() : new Int64CyclicComparer<T>();
			case TypeCode.UInt64:
				return typeof(T) == typeof(ulong) ? (CyclicComparer<T>)(object)new UInt64CyclicComparer() : new UInt64CyclicComparer<T>();
			default:
				// Reached for Boolean, Single, Double, Decimal, DateTime, String and Object type
				// codes.
				throw new NotSupportedException("CyclicComparer does not support " + typeof(T).ToString() + ".");
			}
		}

		public static CyclicComparer<T> Default {
			get { return _default; }
		}

		public abstract int Compare(T v0, T v1);
		public abstract int CompareAdjacent(T v0, T v1);
		public abstract int Subtract(T v0, T v1);
		public abstract T Add(T v, int diff);
	}

	/// <summary>
	/// Handles enums whose values are at most 16 bits wide. The difference of two such values
	/// always fits in int, so Compare returns the raw difference rather than -1/0/1. For example,
	/// values 3 and 250 give -247.
	/// </summary>
	internal sealed class SmallCyclicComparer<T> : CyclicComparer<T>
			where T : struct, IConvertible {

		public override int Compare(T v0, T v1) {
			return Subtract(v0, v1);
		}

		public override int CompareAdjacent(T v0, T v1) {
			return Subtract(v0, v1);
		}

		public override int Subtract(T v0, T v1) {
			return v0.ToInt32(CultureInfo.InvariantCulture) - v1.ToInt32(CultureInfo.InvariantCulture);
		}

		public override T Add(T v, int diff) {
			// Boxes as T, keeping the low bits of the int that fit the width of T.
			return (T)Enum.ToObject(typeof(T), v.ToInt32(CultureInfo.InvariantCulture) + diff);
		}
	}

	/// <summary>
	/// Char arithmetic is promoted to int, so differences range from -65535 to 65535 without
	/// overflow. Add truncates back to 16 bits, so 0xFFFF plus 1 gives 0.
	/// </summary>
	internal sealed class CharCyclicComparer : CyclicComparer<char> {
		public override int Compare(char v0, char v1) {
			return v0 - v1;
		}

		public override int CompareAdjacent(char v0, char v1) {
			return v0 - v1;
		}

		public override int Subtract(char v0, char v1) {
			return v0 - v1;
		}

		public override char Add(char v, int diff) {
			return (char)(v + diff);
		}
	}

	internal sealed class SByteCyclicComparer : CyclicComparer<sbyte> {
		public override int Compare(sbyte v0, sbyte v1) {
			return v0 - v1;
		}

		public override int CompareAdjacent(sbyte v0, sbyte v1) {
			return v0 - v1;
		}

		public override int Subtract(sbyte v0, sbyte v1) {
			return v0 - v1;
		}

		public override sbyte Add(sbyte v, int diff) {
			// The cast keeps the low 8 bits, so 127 plus 1 gives -128.
			return (sbyte)(v + diff);
		}
	}

	internal sealed class ByteCyclicComparer : CyclicComparer<byte> {
		public override int Compare(byte v0, byte v1) {
			return v0 - v1;
		}

		public override int CompareAdjacent(byte v0, byte v1) {
			return v0 - v1;
		}

		public override int Subtract(byte v0, byte v1) {
			return v0 - v1;
		}

		public override byte Add(byte v, int diff) {
			// 255 plus 1 wraps to 0, while Subtract(0, 255) stays -255 because the subtraction is
			// done in int.
			return (byte)(v + diff);
		}
	}

	internal sealed class Int16CyclicComparer : CyclicComparer<short> {
		public override int Compare(short v0, short v1) {
			return v0 - v1;
		}

		public override int CompareAdjacent(short v0, short v1) {
			return v0 - v1;
		}

		public override int Subtract(short v0, short v1) {
			return v0 - v1;
		}

		public override short Add(short v, int diff) {
			// Wraps at 16 bits: 32767 plus 1 gives -32768.
			return (short)(v + diff);
		}
	}

	internal sealed class UInt16CyclicComparer : CyclicComparer<ushort> {
		public override int Compare(ushort v0, ushort v1) {
			return v0 - v1;
		}

		public override int CompareAdjacent(ushort v0, ushort v1) {
			return v0 - v1;
		}

		public override int Subtract(ushort v0, ushort v1) {
			return v0 - v1;
		}

		public override ushort Add(ushort v, int diff) {
			// Wraps at 16 bits: 65535 plus 1 gives 0.
			return (ushort)(v + diff);
		}
	}

	/// <summary>
	/// Handles enums over int. Compare returns only the sign, because subtracting two arbitrary
	/// ints can overflow.
	/// </summary>
	internal sealed class Int32CyclicComparer<T> : CyclicComparer<T>
			where T : struct, IConvertible {

		public override int Compare(T v0, T v1) {
			int i0 = v0.ToInt32(CultureInfo.InvariantCulture);
			int i1 = v1.ToInt32(CultureInfo.InvariantCulture);
			return i0 < i1 ? -1 : i0 > i1 ? 1 : 0;
		}

		/// <summary>
		/// Returns ±1 when the values differ by exactly one, ±2 when they are farther apart, and 0
		/// when equal. For example, (5, 6) gives -1, (5, 8) gives -2 and (7, 6) gives 1. i0 + 1 is
		/// evaluated only when i0 &lt; i1, and i1 + 1 only when i1 &lt; i0, so neither can
		/// overflow.
		/// </summary>
		public override int CompareAdjacent(T v0, T v1) {
			int i0 = v0.ToInt32(CultureInfo.InvariantCulture);
			int i1 = v1.ToInt32(CultureInfo.InvariantCulture);
			return i0 < i1 ? i0 + 1 >= i1 ? -1 : -2
					: i0 > i1 ? i0 <= i1 + 1 ? 1 : 2
					: 0;
		}

		/// <summary>
		/// The result is the difference modulo 2^32, so int.MinValue minus int.MaxValue gives 1.
		/// </summary>
		public override int Subtract(T v0, T v1) {
			return v0.ToInt32(CultureInfo.InvariantCulture) - v1.ToInt32(CultureInfo.InvariantCulture);
		}

		public override T Add(T v, int diff) {
			// Unboxes the boxed int as T, which the runtime allows for an enum whose underlying
			// type is int.
			return (T)(object)(v.ToInt32(CultureInfo.InvariantCulture) + diff);
		}
	}

	internal sealed class Int32CyclicComparer : CyclicComparer<Int32> {
		public override int Compare(int v0, int v1) {
			return v0 < v1 ? -1 : v0 > v1 ? 1 : 0;
		}

		public override int CompareAdjacent(int v0, int v1) {
			return v0 < v1 ? v0 + 1 >= v1 ? -1 : -2
					: v0 > v1 ? v0 <= v1 + 1 ? 1 : 2
					: 0;
		}

		public override int Subtract(int v0, int v1) {
			return v0 - v1;
		}

		public override int Add(int v, int diff) {
			return v + diff;
		}
	}

	/// <summary>
	/// Handles enums over uint.
	/// </summary>
	internal sealed class UInt32CyclicComparer<T> : CyclicComparer<T>
			where T : struct, IConvertible {

		public override int Compare(T v0, T v1) {
			uint i0 = v0.ToUInt32(CultureInfo.InvariantCulture);
			uint i1 = v1.ToUInt32(CultureInfo.InvariantCulture);
			return i0 < i1 ? -1 : i0 > i1 ? 1 : 0;
		}

		public override int CompareAdjacent(T v0, T v1) {
			uint i0 = v0.ToUInt32(CultureInfo.InvariantCulture);
			uint i1 = v1.ToUInt32(CultureInfo.InvariantCulture);
			return i0 < i1 ? i0 + 1 >= i1 ? -1 : -2
					: i0 > i1 ? i0 <= i1 + 1 ? 1 : 2
					: 0;
		}

		public override int Subtract(T v0, T v1) {
			// The uint difference wraps before the cast, so 1 minus 0xFFFFFFFF gives 2.
			return (int)(v0.ToUInt32(CultureInfo.InvariantCulture) - v1.ToUInt32(CultureInfo.InvariantCulture));
		}

		public override T Add(T v, int diff) {
			// uint plus int is evaluated as long, so a negative diff does not wrap before
			// Enum.ToObject receives it.
			return (T)Enum.ToObject(typeof(T), v.ToUInt32(CultureInfo.InvariantCulture) + diff);
		}
	}

	internal sealed class UInt32CyclicComparer : CyclicComparer<uint> {
		public override int Compare(uint v0, uint v1) {
			return v0 < v1 ? -1 : v0 > v1 ? 1 : 0;
		}

		public override int CompareAdjacent(uint v0, uint v1) {
			return v0 < v1 ? v0 + 1 >= v1 ? -1 : -2
					: v0 > v1 ? v0 <= v1 + 1 ? 1 : 2
					: 0;
		}

		public override int Subtract(uint v0, uint v1) {
			return (int)(v0 - v1);
		}

		public override uint Add(uint v, int diff) {
			// The sum is widened to long and then truncated, so 0 plus -1 gives 0xFFFFFFFF.
			return (uint)((long)v + diff);
		}
	}

	/// <summary>
	/// Handles enums over long.
	/// </summary>
	internal sealed class Int64CyclicComparer<T> : CyclicComparer<T>
			where T : struct, IConvertible {

		public override int Compare(T v0, T v1) {
			long i0 = v0.ToInt64(CultureInfo.InvariantCulture);
			long i1 = v1.ToInt64(CultureInfo.InvariantCulture);
			return i0 < i1 ? -1 : i0 > i1 ? 1 : 0;
		}

		public override int CompareAdjacent(T v0, T v1) {
			long i0 = v0.ToInt64(CultureInfo.InvariantCulture);
			long i1 = v1.ToInt64(CultureInfo.InvariantCulture);
			return i0 < i1 ? i0 + 1 >= i1 ? -1 : -2
					: i0 > i1 ? i0 <= i1 + 1 ? 1 : 2
					: 0;
		}

		public override int Subtract(T v0, T v1) {
			// Only the low 32 bits of the 64-bit difference are kept, so the result is exact only
			// while the two values lie within int range of each other.
			return (int)(v0.ToInt64(CultureInfo.InvariantCulture) - v1.ToInt64(CultureInfo.InvariantCulture));
		}

		public override T Add(T v, int diff) {
			return (T)(object)(v.ToInt64(CultureInfo.InvariantCulture) + diff);
		}
	}

	internal sealed class Int64CyclicComparer : CyclicComparer<Int64> {
		public override int Compare(long v0, long v1) {
			return v0 < v1 ? -1 : v0 > v1 ? 1 : 0;
		}

		public override int CompareAdjacent(long v0, long v1) {
			return v0 < v1 ? v0 + 1 >= v1 ? -1 : -2
					: v0 > v1 ? v0 <= v1 + 1 ? 1 : 2
					: 0;
		}

		public override int Subtract(long v0, long v1) {
			return (int)(v0 - v1);
		}

		public override long Add(long v, int diff) {
			return v + diff;
		}
	}

	/// <summary>
	/// Handles enums over ulong.
	/// </summary>
	internal sealed class UInt64CyclicComparer<T> : CyclicComparer<T>
			where T : struct, IConvertible {

		public override int Compare(T v0, T v1) {
			ulong i0 = v0.ToUInt64(CultureInfo.InvariantCulture);
			ulong i1 = v1.ToUInt64(CultureInfo.InvariantCulture);
			return i0 < i1 ? -1 : i0 > i1 ? 1 : 0;
		}

		public override int CompareAdjacent(T v0, T v1) {
			ulong i0 = v0.ToUInt64(CultureInfo.InvariantCulture);
			ulong i1 = v1.ToUInt64(CultureInfo.InvariantCulture);
			return i0 < i1 ? i0 + 1 >= i1 ? -1 : -2
					: i0 > i1 ? i0 <= i1 + 1 ? 1 : 2
					: 0;
		}

		public override int Subtract(T v0, T v1) {
			return (int)(v0.ToUInt64(CultureInfo.InvariantCulture) - v1.ToUInt64(CultureInfo.InvariantCulture));
		}

		public override T Add(T v, int diff) {
			// A negative diff cast to ulong becomes a large value, and the wrapping addition then
			// subtracts: 5 plus -1 gives 4.
			return (T)(object)(v.ToUInt64(CultureInfo.InvariantCulture) + (ulong)diff);
		}
	}
}
