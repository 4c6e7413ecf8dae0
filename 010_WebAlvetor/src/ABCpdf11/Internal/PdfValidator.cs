/*
 * Abstract base for a validation object tied to a Doc. Invoke hands this instance to
 * PdfValidatorResource.Invoke, and the virtual Report and Validate methods are the hooks a
 * subclass overrides. Subclasses must supply UnmanagedFlags and GetTargetContainer, which gives
 * the id, generation and container used as error context. Static helpers fix invariant number
 * formatting and ordinal name comparison, and treat NullAtom like null. Other static helpers scan
 * raw bytes behind an IntPtr, with a position checked against a length.
 */
using System;
using System.Globalization;
using System.Windows;
using WebAlvetor.ABCpdf11.Internal.Render;
using WebAlvetor.ABCpdf11.Internal.ManagedResource;
using WebAlvetor.ABCpdf11.Objects;
using WebAlvetor.ABCpdf11.Atoms;
using WebAlvetor.FlashEngine;

namespace WebAlvetor.ABCpdf11.Internal
{
  // clasa interna folosita in procesul de validare al fisierelor PDF
  internal abstract class PdfValidator : IDisposable
  {
    protected Doc _doc;


    public enum AtomContainer : int
    {
      IndirectObj,
      InlineImage,
      ContentStreamDict,
      ContentStreamArray
    }
    /// <summary>
    /// Syntax and size faults for single atoms, passed to ReportAtomError with the object id,
    /// generation, container and stream offset.
    /// </summary>
    public enum AtomError : int
    {
      IntegerInvalidChar,
      IntegerOverflow,
      IntegerUnderflow,
      RealInvalidChar,
      RealOverflow,
      RealUnderflow,
      RealPrecisionTooHigh,
      StringNotTerminated,
      StringTooLong,
      StringTooLongInContentStream,
      HexStringOddCharCount,
      HexStringInvalidChar,
      NameInvalidPrefix,
      NameInvalidChar,
      NameTooLong,
      ArrayNotTerminated,
      ArraySyntaxError,
      ArrayTooBig,
      DictNotTerminated,
      DictSyntaxError,
      DictTooBig,
      InlineImageNotTerminated,
      InlineImageSyntaxError,
      InlineImagePrematurelyTerminated,
    }
    public enum StreamError : int
    {
      OperatorError,
      NotAnOperator,
      UnknownOperator
    }


    public abstract long UnmanagedFlags { get; }

    // this method needs to return the targeted container
    // this is used for any error context related to a particular object
    public abstract bool GetTargetContainer(out int outId, out int outGen, out AtomContainer outContainer);


    #region Static

    /// <summary>
    /// Invariant culture, number format and ordinal comparison keep number parsing and name
    /// matching independent of the machine's locale.
    /// </summary>
    public static CultureInfo Culture
    {
      get { return CultureInfo.InvariantCulture; }
    }
    public static NumberFormatInfo NumberFormat
    {
      get { return NumberFormatInfo.InvariantInfo; }
    }
    public static StringComparer NameComparer
    {
      get { return StringComparer.Ordinal; }
    }

    /// <summary>
    /// Maps a NullAtom to a real null so callers test one form, and any other atom or null passes
    /// through unchanged.
    /// </summary>
    public static Atom SanitizeNull(Atom atom)
    {
      return atom is NullAtom ? null : atom;
    }
    public static bool IsNull(Atom atom)
    {
      return atom == null || atom is NullAtom;
    }
    /// <summary>
    /// Outside a dictionary only a real null counts, so an array's NullAtom element stays a value.
    /// Inside a dictionary a NullAtom counts as absent too.
    /// </summary>
    public static bool IsNull(Atom atom, bool inDict)
    {
      return (atom == null) || (inDict && (atom is NullAtom));
    }

    #endregion

    #region Token Parsing Helpers

    /// <summary>
    /// Six byte values count as whitespace and IsDelimiter lists ten more. IsRegular is true for
    /// every byte in neither set.
    /// </summary>
    protected static bool IsWSpace(byte ch)
    {
      return (ch == 32) || (ch == 9) || (ch == 10) || (ch == 13) || (ch == 12) || (ch == 0);
    }
    protected static bool IsDelimiter(byte ch)
    {
      // C# has no octal literals, so 037 is the decimal value 37.
      return (ch == 47) || (ch == 40) || (ch == 41) || (ch == 60) || (ch == 62) ||
             (ch == 91) || (ch == 93) || (ch == 123) || (ch == 125) || (ch == 037);
    }
    protected static bool IsRegular(byte ch)
    {
      return !IsWSpace(ch) && !IsDelimiter(ch);
    }
    /// <summary>
    /// Moves i only while it is below len and reports whether the new position is still readable.
    /// For example, with len 5, i 4 becomes 5 and the method returns false, while i 5 stays put and
    /// also returns false.
    /// </summary>
    protected static bool SkipChar(long len, ref long i)
    {
      if (i < len)
      {
        return ++i < len;
      }
      return false;
    }
    /// <summary>
    /// Uses the Int32 offset overload when i fits in an int, and otherwise applies the offset to
    /// the pointer first.
    /// </summary>
    protected static byte ReadMarshalByte(IntPtr p, long i)
    {
      if ((i <= Int32.MaxValue) && (i >= Int32.MinValue))
      {
        return SafeUtils.Marshal_ReadByte(p, (Int32)i);
      }
      else
      {
        return SafeUtils.Marshal_ReadByte(StaticMath.Offset(p, i));
      }
    }
    /// <summary>
    /// Returns the first non-whitespace byte with i pointing at it. If the end is reached, it
    /// returns the last whitespace byte read, or 32 when i already started at len, so callers must
    /// also compare i with len.
    /// </summary>
    protected static byte SkipWSpace(IntPtr p, long len, ref long i)
    {
      byte ch = 32;
      while ((i < len) && IsWSpace(ch = ReadMarshalByte(p, i)))
      {
        i++;
      }
      return ch;
    }
    /// <summary>
    /// At the end, or on whitespace, i is left unchanged and the method returns 48 or that byte. A
    /// delimiter is consumed alone, and a run of regular bytes is skipped. For example, with the
    /// bytes abc and then a delimiter at i 0, i ends at 3 and the delimiter is returned. If the run
    /// reaches len, the last regular byte is returned.
    /// </summary>
    protected static byte SkipToken(IntPtr p, long len, ref long i)
    {
      byte ch = 48;
      if ((i >= len) || IsWSpace(ch = ReadMarshalByte(p, i)))
      {
        return ch;
      }
      if (!IsRegular(ch))
      {
        i++;
        return ch;
      }
      do
      {
        if (++i >= len)
        {
          break;
        }
        ch = ReadMarshalByte(p, i);
      } while (IsRegular(ch));
      return ch;
    }

    #endregion

    protected PdfValidator(Doc doc)
    {
      _doc = doc;
    }
    /// <summary>
    /// GC.KeepAlive holds the instance reachable until Dispose runs, and the Doc is not disposed
    /// here.
    /// </summary>
    public virtual void Dispose()
    {
      GC.KeepAlive(this);
    }
    #region Public Properties

    public Doc Doc
    {
      get { return _doc; }
    }

    /// <summary>
    /// The default is a delegate bound to this instance's Invoke, and it is virtual so a subclass
    /// can supply another target.
    /// </summary>
    public virtual ManagedResourceManager.InvokeDelegate InvokeDelegate
    {
      get { return this.Invoke; }
    }
    #endregion

    #region Invoke

    // Managed resource method for the PdfValidator object. Other managed code
    // should always reference the static version of Invoke
    public int Invoke(ResourceType type, ResourceCommand command, IntPtr paramList,
      MarshalType[] typeList, int typeCount, IntPtr outParamList,
      MarshalType[] outTypeList, int outTypeCount)
    {
      // The type, command and count arguments are ignored, and only the buffers and type lists go
      // on with this instance.
      return PdfValidatorResource.Invoke(this, paramList, typeList, outParamList, outTypeList);
    }
    #endregion

    #region Error and Message Reporting
    public virtual void ReportStreamRawDataFailure(IndirectObject obj)
    {
    }
    public virtual void ReportFileHeader(UInt64 offset, Int32 majorVer, Int32 minorVer)
    {
    }
    public virtual void ReportFileHeaderSecondLine(IntPtr p, UInt64 len)
    {
    }
    public virtual void ReportEOF(IntPtr p, UInt64 len)
    {
    }
    public virtual void ReportStartXRef(IntPtr p)
    {
    }
    /// <summary>
    /// Defaults that receive a DictAtom, StreamObject or IndirectObject dispose it, so this call
    /// owns the argument. An override must dispose it itself or call the base method.
    /// </summary>
    public virtual void ReportFileTrailerDict(UInt64 offset, DictAtom dict, bool terminal)
    {
      if (dict != null) dict.Dispose();
    }
    public virtual void ReportXRefStream(UInt64 offset, StreamObject stream, bool terminal)
    {
      if (stream != null) stream.Dispose();
    }
    public virtual void ReportXRefSection(IntPtr p, IntPtr pOriginal)
    {
    }
    public virtual void ReportXRefSubsection(IntPtr p, UInt64 headerLen, Int32 id, Int32 count)
    {
    }
    public virtual void ReportObjectBoundary(Int32 objId, Int32 objGen, IntPtr p, UInt64 len)
    {
    }
    public virtual void ReportStreamBoundary(Int32 objId, Int32 objGen, DictAtom dict, IntPtr p, UInt64 len)
    {
      if (dict != null) dict.Dispose();
    }
    /// <summary>
    /// The default ignores the error, so a subclass must override this method to record atom
    /// faults.
    /// </summary>
    public virtual void ReportAtomError(AtomError error, Int32 objId, Int32 objGen, AtomContainer container, UInt64 streamOffset)
    {
    }
    public virtual void ReportFirstObject(IndirectObject obj, UInt64 offset, UInt64 len)
    {
      DisposeOf(obj);
    }
    public virtual void ReportObjectFix(IndirectObject obj, PdfObjectType type, string key)
    {
      DisposeOf(obj);
    }
    public virtual void ReportObjectFix(IndirectObject obj, PdfObjectType type, string key, string value)
    {
      DisposeOf(obj);
    }
    public virtual void ReportObjectFix(IndirectObject obj, PdfObjectType type, string key, Int32 value)
    {
      DisposeOf(obj);
    }
    public virtual void ReportObjectFix(IndirectObject obj, PdfObjectType type, string key, double value)
    {
      DisposeOf(obj);
    }
    public virtual void ReportObjectFixRef(IndirectObject obj, PdfObjectType type, string key, Int32 valueId, Int32 valueGen)
    {
      DisposeOf(obj);
    }

    private static void DisposeOf(IndirectObject obj)
    {
      if (obj != null) obj.Dispose();
    }

    // Real number validation support

    public virtual bool ValidatesRealNumber
    {
      get { return false; }
    }
    /// <summary>
    /// By default every real number passes, and ValidatesRealNumber stays false.
    /// </summary>
    public virtual bool ValidateStreamRealNumber(ContentStream stream, string opStr, double v)
    {
      return true;
    }
    public virtual void ReportStreamError(ContentStream stream, StreamError error, string v)
    {
    }
    public virtual void ReportOperatorError(ContentStream stream, string opStr, string error)
    {
    }
    public virtual void ReportOperandError(ContentStream stream, string opStr)
    {
    }
    #endregion
  }
}
