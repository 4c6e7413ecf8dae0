/*
 * Shared checks and readers for the generic call layout used by the PDF resource dispatchers.
 * After a handle (IntPtr) and a method selector (Int32), paramList holds five packed pairs, each
 * an array pointer and an element count, for Int64, double, string, pointer and DateTime values in
 * that order. ParameterValidator is built with the process's IntPtr and Int32 sizes and computes
 * where those pairs sit. It checks the type tags and counts that a method expects, and turns
 * native atom or object pointers into managed wrappers.
 */
using System;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf11;

namespace WebAlvetor.ABCpdf11.Internal.ManagedResource
{
	internal static class PdfUniversalResource
	{
		/// <summary>
		/// Checks only the handle and selector slots, so it can run before the method is known;
		/// each method then checks the rest.
		/// </summary>
		public static bool CommonParametersAreValid(IntPtr paramList, MarshalType[] typeList)
		{
			return (paramList != IntPtr.Zero &&
					typeList != null && typeList.Length >= 2 &&
					typeList[0] == MarshalType.IntPtr &&
					typeList[1] == MarshalType.Int32);
		}

		[StructLayout(LayoutKind.Auto)]
		public struct ParameterValidator
		{
			public int IntPtrSize;
			public int Int32Size;

			public bool TypesAreValid (MarshalType[] typeList)
			{
				// Twelve tags: the two header slots plus five pointer/count pairs. Each pointer
				// slot must carry exactly the combined flag value compared here, not just one of
				// its flags.
				return 
					typeList.Length == 12 &&
					typeList[2] == (MarshalType.IntPtr | MarshalType.Boolean | MarshalType.UInt32) &&
					typeList[3] == MarshalType.Int32 &&
					typeList[4] == (MarshalType.IntPtr | MarshalType.Byte | MarshalType.UInt32) &&
					typeList[5] == MarshalType.Int32 &&
					typeList[6] == (MarshalType.IntPtr | MarshalType.Boolean | MarshalType.Byte | MarshalType.UInt32) &&
					typeList[7] == MarshalType.Int32 &&
					typeList[8] == MarshalType.IntPtr &&
					typeList[9] == MarshalType.Int32 &&
					typeList[10] == (MarshalType.IntPtr | MarshalType.Boolean | MarshalType.WChar | MarshalType.Byte | MarshalType.UInt32) &&
					typeList[11] == MarshalType.Int32;
			}

			public bool TypesAreValid(MarshalType[] typeList, MarshalType[] outTypeList)
			{
				// For methods that return nothing: a null or empty output type list passes.
				return TypesAreValid(typeList) && (outTypeList == null || outTypeList.Length == 0);
			}

			public bool TypeIsValid(IntPtr outParamList, MarshalType[] outTypeList, MarshalType outType)
			{
				return (outParamList != IntPtr.Zero &&
					outTypeList != null && outTypeList.Length == 1 &&
					outTypeList[0] == outType);
			}

			public bool TypesAreValid(MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList, MarshalType outType)
			{
				return TypesAreValid(typeList) && TypeIsValid(outParamList, outTypeList, outType);
			}

			// ctor ----------------------------------------------------------

			public ParameterValidator(int intPtrSize, int int32Size)
			{
				IntPtrSize = intPtrSize;
				Int32Size = int32Size;
			}

			// misc functions ------------------------------------------------

			public int ReadMethod(IntPtr paramList)
			{
				// The selector follows the handle slot.
				return SafeUtils.Marshal_ReadInt32(paramList, IntPtrSize);
			}

			public Atoms.Atom ReadAtom(IntPtr p, IntPtr outParamList, long outParam)
			{
				// p points at a slot that holds the native atom pointer; that inner pointer is
				// what gets wrapped.
				p = SafeUtils.Marshal_ReadIntPtr(p);
				if (p == IntPtr.Zero) return null;
				Atoms.Atom s = Atoms.Atom.CreateFromIntPtr(new NAtom(p));
				// outParam is written only when a wrapper was created; on a null pointer the
				// output slot keeps whatever it held.
				SafeUtils.Marshal_WriteInt64(outParamList, outParam);
				return s;
			}

			public Objects.IndirectObject ReadObject(IntPtr p, Doc doc, IntPtr outParamList, long outParam)
			{
				p = SafeUtils.Marshal_ReadIntPtr(p);
				if (p == IntPtr.Zero) return null;
				// Wraps the native pointer and attaches it to the document's object soup.
				Objects.IndirectObject io = Objects.IndirectObjectFactory.Create(new NIndirectObject(p), doc.ObjectSoup);
				SafeUtils.Marshal_WriteInt64(outParamList, outParam);
				return io;
			}

			public bool CountsEqual(IntPtr paramList, int int64Count, int doubleCount, int stringCount, int ptrCount, int dateTimeCount)
			{
				// Int64 count
				int step = IntPtrSize + Int32Size;
				// With 8-byte pointers and 4-byte ints, step is 12 and the counts sit at 20, 32,
				// 44, 56 and 68, each right after its array pointer at 12, 24, 36, 48 and 60.
				int pos = step + IntPtrSize;
				if (SafeUtils.Marshal_ReadInt32(paramList, pos) != int64Count) return false;
				// double count
				pos += step;
				if (SafeUtils.Marshal_ReadInt32(paramList, pos) != doubleCount) return false;
				// string count
				pos += step;
				if (SafeUtils.Marshal_ReadInt32(paramList, pos) != stringCount) return false;
				// Ptr count
				pos += step;
				if (SafeUtils.Marshal_ReadInt32(paramList, pos) != ptrCount) return false;
				// DateTime count
				pos += step;
				if (SafeUtils.Marshal_ReadInt32(paramList, pos) != dateTimeCount) return false;
				// all counts equal
				return true;
			}

			public IntPtr ReadInt64Ptr(IntPtr paramList)
			{
				// Array pointers sit at (IntPtrSize + Int32Size) times 1 to 5, matching the count
				// offsets in CountsEqual.
				return SafeUtils.Marshal_ReadIntPtr(paramList, IntPtrSize + Int32Size);
			}

			public IntPtr ReadDoublePtr(IntPtr paramList)
			{
				return SafeUtils.Marshal_ReadIntPtr(paramList, (IntPtrSize + Int32Size) * 2);
			}

			public IntPtr ReadStringPtr(IntPtr paramList)
			{
				return SafeUtils.Marshal_ReadIntPtr(paramList, (IntPtrSize + Int32Size) * 3);
			}

			public IntPtr ReadPtrPtr(IntPtr paramList)
			{
				return SafeUtils.Marshal_ReadIntPtr(paramList, (IntPtrSize + Int32Size) * 4);
			}

			public IntPtr ReadDateTimePtr(IntPtr paramList)
			{
				return SafeUtils.Marshal_ReadIntPtr(paramList, (IntPtrSize + Int32Size) * 5);
			}

			/// <summary>
			/// For methods that take exactly one Int64 and one pointer and return nothing. Both out
			/// pointers are zeroed when the check fails, and the method also returns false if
			/// either array pointer is null.
			/// </summary>
			public bool ReadInt64AndPtrPtr(MarshalType[] typeList, MarshalType[] outTypeList, IntPtr paramList, out IntPtr pInt64, out IntPtr pPtr)
			{
				// check parameters
				if (!TypesAreValid(typeList, outTypeList) ||
					!CountsEqual(paramList, 1, 0, 0, 1, 0))
				{
					pInt64 = pPtr = IntPtr.Zero;
					return false;
				}
				pInt64 = ReadInt64Ptr(paramList);
				pPtr = ReadPtrPtr(paramList);
				return (pInt64 != IntPtr.Zero && pPtr != IntPtr.Zero);
			}
		}
	}
}
