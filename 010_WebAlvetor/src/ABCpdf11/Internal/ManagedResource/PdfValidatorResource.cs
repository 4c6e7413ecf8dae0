/*
 * Routes numbered validation callbacks from native code to a PdfValidator. A caller either passes
 * a handle that Invoke resolves through the ManagedResourceManager, or passes the validator
 * directly; both check the header slots and then share InvokeInternal. InvokeInternal switches on
 * the method selector and checks that the type tags and the five array counts match what that
 * method needs. It then reads values from the Int64, double, string and pointer arrays and
 * forwards them to the matching report method. It returns 0 on success and an HRESULT failure code
 * otherwise; exceptions from the validator are not caught here.
 */
using System;
using WebAlvetor.ABCpdf11.Atoms;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf11.Objects;

namespace WebAlvetor.ABCpdf11.Internal.ManagedResource
{
	internal static class PdfValidatorResource
	{
		public static int Invoke (ManagedResourceManager manager, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
		{
			// check common parameters
			if (!PdfUniversalResource.CommonParametersAreValid(paramList, typeList))
			{
				return -2147024809; // E_INVALIDARG
			}

			// get resource
			PdfValidator validator = manager.GetResource(ResourceType.PdfValidator, SafeUtils.Marshal_ReadIntPtr(paramList)) as PdfValidator;
			// A handle with no resource, or one that is not a PdfValidator, gives null here.
			if (validator == null)
			{
				return -2147467259; // E_FAIL
			}
			return InvokeInternal(validator, paramList, typeList, outParamList, outTypeList);
		}
		
		/// <summary>
		/// Skips the handle lookup, but the handle slot must still be present, because the common
		/// check requires an IntPtr tag at index 0.
		/// </summary>
		public static int Invoke (PdfValidator validator, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
		{
			// check common parameters and validator resource
			if (!PdfUniversalResource.CommonParametersAreValid(paramList, typeList))
			{
				return -2147024809; // E_INVALIDARG
			}
			return InvokeInternal(validator, paramList, typeList, outParamList, outTypeList);
		}

		private static int InvokeInternal(PdfValidator validator, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
		{
			// extract method
			IntPtr pInt64, pPtr, pPtr2, pPtr3;
			// Elements of the Int64 array are read at multiples of this 8-byte stride; the pointer
			// and string arrays use IntPtrSize instead.
			int pLong = Marshal.SizeOf(typeof(Int64));
			PdfUniversalResource.ParameterValidator pParams = new PdfUniversalResource.ParameterValidator(Marshal.SizeOf(typeof(IntPtr)), Marshal.SizeOf(typeof(int)));
			int pMethod = pParams.ReadMethod(paramList);
			switch (pMethod)
			{
				case 63: // u_PdfValidatorGetAllFlags:
					// These two queries take no arrays, so the type list must hold only the handle
					// and the selector.
					if (!pParams.TypeIsValid(outParamList, outTypeList, MarshalType.Int64) || typeList.Length != 2)
					{
						return -2147024809; // E_INVALIDARG
					}
					SafeUtils.Marshal_WriteInt64(outParamList, (long)validator.UnmanagedFlags);
					break;
				case 64: // u_PdfValidatorGetTargetCoord:
					// The output is three Int32 slots.
					if (outParamList == IntPtr.Zero || outTypeList == null || outTypeList.Length != 3 ||
						outTypeList[0] != MarshalType.Int32 || outTypeList[1] != MarshalType.Int32 || outTypeList[2] != MarshalType.Int32 ||
						typeList.Length != 2)
					{
						return -2147024809; // E_INVALIDARG
					}
					System.Int32 r, c;
					PdfValidator.AtomContainer container;
					// A false result from GetTargetContainer is reported as E_UNEXPECTED, with no
					// outputs written.
					if (!validator.GetTargetContainer(out r, out c, out container))
					{
						return -2147418113; // E_UNEXPECTED
					}
					// r, c and the container value go to offsets 0, 4 and 8.
					SafeUtils.Marshal_WriteInt32(outParamList, r);
					SafeUtils.Marshal_WriteInt32(outParamList, pParams.Int32Size, c);
					SafeUtils.Marshal_WriteInt32(outParamList, pParams.Int32Size * 2, (System.Int32)container);
					break;
				case 0:	// u_PdfValidatorReportFileHeader:
					// Each report case below follows the same steps: exact type tags, exact array
					// counts, non-null array pointers, then values read by index. Any mismatch
					// gives E_INVALIDARG before the validator is touched.
					if (!pParams.TypesAreValid(typeList, outTypeList) || !pParams.CountsEqual(paramList, 3, 0, 0, 0, 0))
					{
						return -2147024809; // E_INVALIDARG
					}
					pInt64 = pParams.ReadInt64Ptr(paramList);
					if (pInt64 == IntPtr.Zero)
					{
						return -2147024809; // E_INVALIDARG
					}
					// Int64 element 0 is passed as UInt64, and elements 1 and 2 are truncated to
					// Int32.
					validator.ReportFileHeader((UInt64)SafeUtils.Marshal_ReadInt64(pInt64), (System.Int32)SafeUtils.Marshal_ReadInt64(pInt64, pLong), (System.Int32)SafeUtils.Marshal_ReadInt64(pInt64, pLong * 2));
					break;
				case 1: // u_PdfValidatorReportFileHeaderSecondLine:
					if (!pParams.ReadInt64AndPtrPtr(typeList, outTypeList, paramList, out pInt64, out pPtr))
					{
						return -2147024809; // E_INVALIDARG
					}
					// Element 0 of the pointer array is passed as a raw pointer, followed by Int64
					// element 0 as UInt64.
					validator.ReportFileHeaderSecondLine(SafeUtils.Marshal_ReadIntPtr(pPtr), (UInt64)SafeUtils.Marshal_ReadInt64(pInt64));
					break;
				case 2: // u_PdfValidatorReportEOF:
					if (!pParams.ReadInt64AndPtrPtr(typeList, outTypeList, paramList, out pInt64, out pPtr))
					{
						return -2147024809; // E_INVALIDARG
					}
					validator.ReportEOF(SafeUtils.Marshal_ReadIntPtr(pPtr), (UInt64)SafeUtils.Marshal_ReadInt64(pInt64));
					break;
				case 3: // u_PdfValidatorReportStartXRef:
					if (!pParams.TypesAreValid(typeList, outTypeList) || !pParams.CountsEqual(paramList, 0, 0, 0, 1, 0))
					{
						return -2147024809; // E_INVALIDARG
					}
					// Only the pointer array is used; its first element is passed on unchanged.
					pPtr = pParams.ReadPtrPtr(paramList);
					if (pPtr == IntPtr.Zero)
					{
						return -2147024809; // E_INVALIDARG
					}
					validator.ReportStartXRef(SafeUtils.Marshal_ReadIntPtr(pPtr));
					break;
				case 4: // u_PdfValidatorReportFileTrailerDict:
					// Cases that wrap a native atom or object need one Int64 output slot, which
					// ReadAtom or ReadObject sets to 1 when the pointer was non-null.
					if (!pParams.TypesAreValid(typeList, outParamList, outTypeList, MarshalType.Int64) || !pParams.CountsEqual(paramList, 2, 0, 0, 1, 0))
					{
						return -2147024809; // E_INVALIDARG
					}
					pInt64 = pParams.ReadInt64Ptr(paramList);
					pPtr = pParams.ReadPtrPtr(paramList);
					if (pInt64 == IntPtr.Zero || pPtr == IntPtr.Zero)
					{
						return -2147024809; // E_INVALIDARG
					}
					// Int64 element 0 is the UInt64 argument, and any nonzero element 1 becomes
					// true; a null atom pointer passes through the cast as null.
					validator.ReportFileTrailerDict((UInt64)SafeUtils.Marshal_ReadInt64(pInt64), (DictAtom)(object)pParams.ReadAtom(pPtr, outParamList, 1), SafeUtils.Marshal_ReadInt64(pInt64, pLong) != 0);
					break;
				case 5: // u_PdfValidatorReportXRefStream:
					if (!pParams.TypesAreValid(typeList, outParamList, outTypeList, MarshalType.Int64) || !pParams.CountsEqual(paramList, 2, 0, 0, 1, 0))
					{
						return -2147024809; // E_INVALIDARG
					}
					pInt64 = pParams.ReadInt64Ptr(paramList);
					pPtr = pParams.ReadPtrPtr(paramList);
					if (pInt64 == IntPtr.Zero || pPtr == IntPtr.Zero)
					{
						return -2147024809; // E_INVALIDARG
					}
					// Same layout as the trailer dictionary case, but the pointer is wrapped as an
					// indirect object of the validator's document and cast to StreamObject.
					validator.ReportXRefStream((UInt64)SafeUtils.Marshal_ReadInt64(pInt64), (StreamObject)(object)pParams.ReadObject(pPtr, validator.Doc, outParamList, 1), SafeUtils.Marshal_ReadInt64(pInt64, pLong) != 0);
					break;
				case 6: // u_PdfValidatorReportXRefSection:
					if (!pParams.TypesAreValid(typeList, outTypeList) || !pParams.CountsEqual(paramList, 0, 0, 0, 2, 0))
					{
						return -2147024809; // E_INVALIDARG
					}
					pPtr = pParams.ReadPtrPtr(paramList);
					if (pPtr == IntPtr.Zero)
					{
						return -2147024809; // E_INVALIDARG
					}
					// Two elements of the pointer array, at index 0 and at IntPtrSize, are passed
					// unchanged.
					validator.ReportXRefSection(SafeUtils.Marshal_ReadIntPtr(pPtr), SafeUtils.Marshal_ReadIntPtr(pPtr, pParams.IntPtrSize));
					break;
				case 7: // u_PdfValidatorReportXRefSubsection:
					if (!pParams.TypesAreValid(typeList, outTypeList) || !pParams.CountsEqual(paramList, 3, 0, 0, 1, 0))
					{
						return -2147024809; // E_INVALIDARG
					}
					pInt64 = pParams.ReadInt64Ptr(paramList);
					pPtr = pParams.ReadPtrPtr(paramList);
					if (pInt64 == IntPtr.Zero || pPtr == IntPtr.Zero)
					{
						return -2147024809; // E_INVALIDARG
					}
					// The pointer comes first in the call, then Int64 element 0 as UInt64 and
					// elements 1 and 2 as Int32.
					validator.ReportXRefSubsection(SafeUtils.Marshal_ReadIntPtr(pPtr), (UInt64)SafeUtils.Marshal_ReadInt64(pInt64), (System.Int32)SafeUtils.Marshal_ReadInt64(pInt64, pLong), (System.Int32)SafeUtils.Marshal_ReadInt64(pInt64, pLong * 2));
					break;
				case 8: // u_PdfValidatorReportObjectLocation:
					if (!pParams.TypesAreValid(typeList, outTypeList) || !pParams.CountsEqual(paramList, 3, 0, 0, 1, 0))
					{
						return -2147024809; // E_INVALIDARG
					}
					pInt64 = pParams.ReadInt64Ptr(paramList);
					pPtr = pParams.ReadPtrPtr(paramList);
					if (pInt64 == IntPtr.Zero || pPtr == IntPtr.Zero)
					{
						return -2147024809; // E_INVALIDARG
					}
					// The argument order differs from the array: elements 0 and 1 become the
					// leading Int32 arguments and element 2 the trailing UInt64.
					validator.ReportObjectBoundary((System.Int32)SafeUtils.Marshal_ReadInt64(pInt64), (System.Int32)SafeUtils.Marshal_ReadInt64(pInt64, pLong), SafeUtils.Marshal_ReadIntPtr(pPtr), (UInt64)SafeUtils.Marshal_ReadInt64(pInt64, pLong * 2));
					break;
				case 9: // u_PdfValidatorReportStreamBounds:
					if (!pParams.TypesAreValid(typeList, outParamList, outTypeList, MarshalType.Int64) || !pParams.CountsEqual(paramList, 3, 0, 0, 2, 0))
					{
						return -2147024809; // E_INVALIDARG
					}
					pInt64 = pParams.ReadInt64Ptr(paramList);
					pPtr = pParams.ReadPtrPtr(paramList);
					if (pInt64 == IntPtr.Zero || pPtr == IntPtr.Zero)
					{
						return -2147024809; // E_INVALIDARG
					}
					// Pointer element 0 is wrapped as a dictionary atom and element 1 is passed
					// raw; the Int64 elements map as in the object location case.
					validator.ReportStreamBoundary((System.Int32)SafeUtils.Marshal_ReadInt64(pInt64), (System.Int32)SafeUtils.Marshal_ReadInt64(pInt64, pLong), (DictAtom)(object)pParams.ReadAtom(pPtr, outParamList, 1), SafeUtils.Marshal_ReadIntPtr(pPtr, pParams.IntPtrSize), (UInt64)SafeUtils.Marshal_ReadInt64(pInt64, pLong * 2));
					break;
				case 10: // u_PdfValidatorReportAtomError:
					if (!pParams.TypesAreValid(typeList, outTypeList) || !pParams.CountsEqual(paramList, 5, 0, 0, 0, 0))
					{
						return -2147024809; // E_INVALIDARG
					}
					pInt64 = pParams.ReadInt64Ptr(paramList);
					if (pInt64 == IntPtr.Zero)
					{
						return -2147024809; // E_INVALIDARG
					}
					// The five Int64 elements map in order to AtomError, two Int32 values,
					// AtomContainer and a UInt64.
					validator.ReportAtomError((PdfValidator.AtomError)SafeUtils.Marshal_ReadInt64(pInt64), (System.Int32)SafeUtils.Marshal_ReadInt64(pInt64, pLong), (System.Int32)SafeUtils.Marshal_ReadInt64(pInt64, pLong * 2), (PdfValidator.AtomContainer)SafeUtils.Marshal_ReadInt64(pInt64, pLong * 3), (UInt64)SafeUtils.Marshal_ReadInt64(pInt64, pLong * 4));
					break;
				case 11: // u_PdfValidatorReportFirstObject:
					if (!pParams.TypesAreValid(typeList, outParamList, outTypeList, MarshalType.Int64) || !pParams.CountsEqual(paramList, 2, 0, 0, 1, 0))
					{
						return -2147024809; // E_INVALIDARG
					}
					pInt64 = pParams.ReadInt64Ptr(paramList);
					pPtr = pParams.ReadPtrPtr(paramList);
					if (pInt64 == IntPtr.Zero || pPtr == IntPtr.Zero)
					{
						return -2147024809; // E_INVALIDARG
					}
					// The object comes first, followed by Int64 elements 0 and 1 as UInt64.
					validator.ReportFirstObject(pParams.ReadObject(pPtr, validator.Doc, outParamList, 1), (UInt64)SafeUtils.Marshal_ReadInt64(pInt64), (UInt64)SafeUtils.Marshal_ReadInt64(pInt64, pLong));
					break;
				case 12: // u_PdfValidatorReportFixObjectData:
					if (!pParams.TypesAreValid(typeList, outParamList, outTypeList, MarshalType.Int64) || !pParams.CountsEqual(paramList, 1, 0, 1, 1, 0))
					{
						return -2147024809; // E_INVALIDARG
					}
					pInt64 = pParams.ReadInt64Ptr(paramList);
					pPtr = pParams.ReadPtrPtr(paramList);
					pPtr2 = pParams.ReadStringPtr(paramList);
					if (pInt64 == IntPtr.Zero || pPtr == IntPtr.Zero || pPtr2 == IntPtr.Zero)
					{
						return -2147024809; // E_INVALIDARG
					}
					// Every fix case passes the wrapped object, Int64 element 0 as a
					// PdfObjectType, and the first string, read through the string array as a
					// pointer to a UTF-16 string. The cases differ only in the extra value, which
					// selects the ReportObjectFix overload.
					validator.ReportObjectFix(pParams.ReadObject(pPtr, validator.Doc, outParamList, 1), (PdfObjectType)SafeUtils.Marshal_ReadInt64(pInt64), SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(pPtr2)));
					break;
				case 13: // u_PdfValidatorReportFixObjectData_I:
					if (!pParams.TypesAreValid(typeList, outParamList, outTypeList, MarshalType.Int64) || !pParams.CountsEqual(paramList, 1, 0, 2, 1, 0))
					{
						return -2147024809; // E_INVALIDARG
					}
					pInt64 = pParams.ReadInt64Ptr(paramList);
					pPtr = pParams.ReadPtrPtr(paramList);
					pPtr2 = pParams.ReadStringPtr(paramList);
					if (pInt64 == IntPtr.Zero || pPtr == IntPtr.Zero || pPtr2 == IntPtr.Zero)
					{
						return -2147024809; // E_INVALIDARG
					}
					// A second string sits at index IntPtrSize in the string array, hence the
					// string count of 2.
					validator.ReportObjectFix(pParams.ReadObject(pPtr, validator.Doc, outParamList, 1), (PdfObjectType)SafeUtils.Marshal_ReadInt64(pInt64), SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(pPtr2)), SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(pPtr2, pParams.IntPtrSize)));
					break;
				case 14: // u_PdfValidatorReportFixObjectData_In:
					if (!pParams.TypesAreValid(typeList, outParamList, outTypeList, MarshalType.Int64) || !pParams.CountsEqual(paramList, 2, 0, 1, 1, 0))
					{
						return -2147024809; // E_INVALIDARG
					}
					pInt64 = pParams.ReadInt64Ptr(paramList);
					pPtr = pParams.ReadPtrPtr(paramList);
					pPtr2 = pParams.ReadStringPtr(paramList);
					if (pInt64 == IntPtr.Zero || pPtr == IntPtr.Zero || pPtr2 == IntPtr.Zero)
					{
						return -2147024809; // E_INVALIDARG
					}
					// The extra value is Int64 element 1, truncated to int.
					validator.ReportObjectFix(pParams.ReadObject(pPtr, validator.Doc, outParamList, 1), (PdfObjectType)SafeUtils.Marshal_ReadInt64(pInt64), SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(pPtr2)), (int)SafeUtils.Marshal_ReadInt64(pInt64, pLong));
					break;
				case 15: // u_PdfValidatorReportFixObjectData_IF:
					if (!pParams.TypesAreValid(typeList, outParamList, outTypeList, MarshalType.Int64) || !pParams.CountsEqual(paramList, 1, 1, 1, 1, 0))
					{
						return -2147024809; // E_INVALIDARG
					}
					pInt64 = pParams.ReadInt64Ptr(paramList);
					pPtr = pParams.ReadPtrPtr(paramList);
					pPtr2 = pParams.ReadStringPtr(paramList);
					// The double array is checked and read only here; its first element arrives as
					// raw bits and is reinterpreted.
					pPtr3 = pParams.ReadDoublePtr(paramList);
					if (pInt64 == IntPtr.Zero || pPtr == IntPtr.Zero || pPtr2 == IntPtr.Zero || pPtr3 == IntPtr.Zero)
					{
						return -2147024809; // E_INVALIDARG
					}
					validator.ReportObjectFix(pParams.ReadObject(pPtr, validator.Doc, outParamList, 1), (PdfObjectType)SafeUtils.Marshal_ReadInt64(pInt64), SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(pPtr2)), BitConverter.Int64BitsToDouble(SafeUtils.Marshal_ReadInt64(pPtr3)));
					break;
				case 16: // u_PdfValidatorReportFixObjectDataRef:
					if (!pParams.TypesAreValid(typeList, outParamList, outTypeList, MarshalType.Int64) || !pParams.CountsEqual(paramList, 3, 0, 1, 1, 0))
					{
						return -2147024809; // E_INVALIDARG
					}
					pInt64 = pParams.ReadInt64Ptr(paramList);
					pPtr = pParams.ReadPtrPtr(paramList);
					pPtr2 = pParams.ReadStringPtr(paramList);
					if (pInt64 == IntPtr.Zero || pPtr == IntPtr.Zero || pPtr2 == IntPtr.Zero)
					{
						return -2147024809; // E_INVALIDARG
					}
					// Int64 elements 1 and 2 go to ReportObjectFixRef as two Int32 values after
					// the string.
					validator.ReportObjectFixRef(pParams.ReadObject(pPtr, validator.Doc, outParamList, 1), (PdfObjectType)SafeUtils.Marshal_ReadInt64(pInt64), SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(pPtr2)), (System.Int32)SafeUtils.Marshal_ReadInt64(pInt64, pLong), (System.Int32)SafeUtils.Marshal_ReadInt64(pInt64, pLong * 2));
					break;
				default:
					return -2147024809; // E_INVALIDARG
			}
			
			// Only reached after a report call has returned normally.
			return 0;
		}
	}
}
