/*
 * Dispatches calls from unmanaged code to a PdfConformer. The method number read from the
 * parameter block selects one of four actions: return four 64-bit flag words, forward an error
 * string, forward a message string, or return two identification strings as BSTRs. Callers either
 * pass a handle that the ManagedResourceManager resolves, or hand the conformer over directly.
 * Both routes share the common validation and then InvokeInternal. The result is 0 on success,
 * 0x80070057 when the argument shape or method number is rejected, and 0x80004005 when the handle
 * resolves to no conformer.
 */
using System;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf11.Internal.ManagedResource
{
  internal static class PdfConformerResource
  {
    /// <summary>
    /// Looks up the handle stored at offset 0 of paramList as a PdfConformer resource. A missing or
    /// differently typed resource yields 0x80004005 rather than the argument code.
    /// </summary>
    public static int Invoke(ManagedResourceManager manager, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
    {
      if (!PdfUniversalResource.CommonParametersAreValid(paramList, typeList))
        return unchecked((int)0x80070057);
      PdfConformer conformer = manager.GetResource(ResourceType.PdfConformer, SafeUtils.Marshal_ReadIntPtr(paramList)) as PdfConformer;
      if (conformer == null)
        return unchecked((int)0x80004005);
      return InvokeInternal(conformer, paramList, typeList, outParamList, outTypeList);
    }
    /// <summary>
    /// Follows the same path as the handle-based overload but skips the lookup, so the caller
    /// supplies the conformer itself.
    /// </summary>
    public static int Invoke(PdfConformer conformer, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
    {
      if (!PdfUniversalResource.CommonParametersAreValid(paramList, typeList))
        return unchecked((int)0x80070057);
      return InvokeInternal(conformer, paramList, typeList, outParamList, outTypeList);
    }
    private static int InvokeInternal(PdfConformer conformer, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
    {
      // The validator is built from the platform pointer size and the Int32 size because paramList
      // is laid out as the handle, then the Int32 method number, then the arguments. In a 64-bit
      // process the first argument therefore starts at offset 8 + 4 = 12.
      PdfUniversalResource.ParameterValidator validator = new PdfUniversalResource.ParameterValidator(Marshal.SizeOf(typeof(IntPtr)), Marshal.SizeOf(typeof(Int32)));
      int method = validator.ReadMethod(paramList);
      switch (method)
      {
        #region UnmanagedFlags
        case 0:
          // Takes only the handle and the method number as input, and needs exactly four Int64
          // output slots, which are filled at offsets 0, 8, 16 and 24.
          if (outParamList == IntPtr.Zero || outTypeList == null || outTypeList.Length != 4
          || outTypeList[0] != MarshalType.Int64 || outTypeList[1] != MarshalType.Int64 || outTypeList[2] != MarshalType.Int64 || outTypeList[3] != MarshalType.Int64
          || typeList.Length != 2)
            return unchecked((int)0x80070057);
          SafeUtils.Marshal_WriteInt64(outParamList, conformer.UnmanagedFlags0);
          SafeUtils.Marshal_WriteInt64(outParamList, Marshal.SizeOf(typeof(Int64)), conformer.UnmanagedFlags1);
          SafeUtils.Marshal_WriteInt64(outParamList, Marshal.SizeOf(typeof(Int64)) * 2, conformer.UnmanagedFlags2);
          SafeUtils.Marshal_WriteInt64(outParamList, Marshal.SizeOf(typeof(Int64)) * 3, conformer.UnmanagedFlags3);
          break;
        #endregion
        #region ReportError
        case 1:
          if (!validator.TypesAreValid(typeList, outTypeList) || !validator.CountsEqual(paramList, 0, 0, 1, 0, 0))
            return unchecked((int)0x80070057);
          IntPtr pReportErrorUtf16 = validator.ReadStringPtr(paramList);
          if (pReportErrorUtf16 == IntPtr.Zero)
            return unchecked((int)0x80070057);
          // The string slot holds a pointer to a pointer: the outer read fetches the address of
          // the UTF-16 text, and that text is then converted to a managed string.
          conformer.ReportError(SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(pReportErrorUtf16)));
          break;
        #endregion
        #region ReportMessage
        case 2:
          if (!validator.TypesAreValid(typeList, outTypeList) || !validator.CountsEqual(paramList, 0, 0, 1, 0, 0))
            return unchecked((int)0x80070057);
          IntPtr pReportMessageUtf16 = validator.ReadStringPtr(paramList);
          if (pReportMessageUtf16 == IntPtr.Zero)
            return unchecked((int)0x80070057);
          conformer.ReportMessage(SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(pReportMessageUtf16)));
          break;
        #endregion
        #region IdentificationStrings
        case 3:
        {
          // The input must add one Int32 selector after the handle and the method number. The
          // output must be two BStr slots, one for the identification string and one for its
          // companion.
          if (outParamList == IntPtr.Zero || outTypeList == null || outTypeList.Length != 2
          || outTypeList[0] != MarshalType.BStr || outTypeList[1] != MarshalType.BStr || typeList.Length != 3 || typeList[2] != MarshalType.Int32)
            return unchecked((int)0x80070057);
          // confString stays null for IdentificationType.Type, since only the other selectors
          // produce a companion string through their out parameter.
          String identString, confString = null;
          int methodType = SafeUtils.Marshal_ReadInt32(paramList, validator.IntPtrSize + validator.Int32Size);
          switch ((PdfConformer.IdentificationType)methodType)
          {
            case PdfConformer.IdentificationType.Type:
              identString = conformer.GetIdentificationType();
              break;
            case PdfConformer.IdentificationType.Part:
              identString = conformer.GetIdentificationPart(out confString);
              break;
            case PdfConformer.IdentificationType.Amd:
              identString = conformer.GetIdentificationAmd(out confString);
              break;
            case PdfConformer.IdentificationType.Corr:
              identString = conformer.GetIdentificationCorr(out confString);
              break;
            case PdfConformer.IdentificationType.Conformance:
              identString = conformer.GetIdentificationConformance(out confString);
              break;
            default:
              // A selector outside the five known identification types is rejected, and nothing is
              // written to the output slots.
              return unchecked((int)0x80070057);
          }
          // The two BSTRs go into pointer-sized slots, the first at offset 0 and the second at
          // IntPtrSize.
          SafeUtils.Marshal_WriteIntPtr(outParamList, 0, SafeUtils.Marshal_StringToBSTR(identString));
          SafeUtils.Marshal_WriteIntPtr(outParamList, validator.IntPtrSize, SafeUtils.Marshal_StringToBSTR(confString));
          break;
        }
        #endregion
        default:
          return unchecked((int)0x80070057);
      }
      return 0;
    }
  }
}
