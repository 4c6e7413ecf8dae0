/*
 * Packs nine boolean options into one integer bit field, Flags, where each property reads or
 * writes its own power-of-two bit through SetFlag.
 */
using System;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf11.Internal {
  [StructLayout(LayoutKind.Auto)]
  internal struct PageTextParams {
    /// <summary>
    /// Calling this() zeroes Flags first, so the two exclude options, minimum line width and
    /// auto-rotate start off; for example (true, false, true, false, false) gives Flags 1 + 4 = 5.
    /// </summary>
    public PageTextParams(bool includeAnnotations, bool includePaths, bool includeText, bool includeImages, bool includeColors) : this() {
      IncludeAnnotations = includeAnnotations;
      IncludePaths = includePaths;
      IncludeText = includeText;
      IncludeImages = includeImages;
      IncludeColors = includeColors;
    }
    /// <summary>
    /// Runs the five-option constructor first, then sets or clears bits 128 and 256; the exclude
    /// bits stay cleared.
    /// </summary>
    public PageTextParams(bool includeAnnotations, bool includePaths, bool includeText, bool includeImages, bool includeColors, bool useMinumumLineWidth, bool autoRotate) : this(includeAnnotations, includePaths, includeText, includeImages, includeColors) {
      UseMinimumLineWidth = useMinumumLineWidth;
      AutoRotate = autoRotate;
    }
    /// <summary>
    /// ORs the bit in or ANDs with its complement to clear it, leaving every other bit untouched,
    /// so repeating a set or clear changes nothing.
    /// </summary>
    private void SetFlag(int flag, bool v) {
      if (v) Flags |= flag;
      else Flags &= ~flag;
    }
    public bool IncludeAnnotations { get { return (Flags & CaIncludeAnnotations) != 0; } set { SetFlag(CaIncludeAnnotations, value); } }
    public bool IncludePaths { get { return (Flags & CaIncludePaths) != 0; } set { SetFlag(CaIncludePaths, value); } }
    public bool IncludeText { get { return (Flags & CaIncludeText) != 0; } set { SetFlag(CaIncludeText, value); } }
    public bool IncludeImages { get { return (Flags & CaIncludeImages) != 0; } set { SetFlag(CaIncludeImages, value); } }
    public bool IncludeColors { get { return (Flags & CaIncludeColors) != 0; } set { SetFlag(CaIncludeColors, value); } }
    public bool ExcludeInlineImageOperators { get { return (Flags & CaExcludeInlineImageOperators) != 0; } set { SetFlag(CaExcludeInlineImageOperators, value); } }
    public bool ExcludeNonClippingPathOperators { get { return (Flags & CaExcludeNonClippingPathOperators) != 0; } set { SetFlag(CaExcludeNonClippingPathOperators, value); } }
    public bool UseMinimumLineWidth { get { return (Flags & CaUseMinumumLineWidth) != 0; } set { SetFlag(CaUseMinumumLineWidth, value); } }
    public bool AutoRotate { get { return (Flags & CaAutoRotate) != 0; } set { SetFlag(CaAutoRotate, value); } }
    /// <summary>
    /// Public, so the whole set can be read or assigned at once; bits no property names are kept by
    /// SetFlag.
    /// </summary>
    public int Flags;
    private const int CaIncludeAnnotations = 1;
    private const int CaIncludePaths = 2;
    private const int CaIncludeText = 4;
    private const int CaIncludeImages = 8;
    private const int CaIncludeColors = 16;
    private const int CaExcludeInlineImageOperators = 32;
    private const int CaExcludeNonClippingPathOperators = 64;
    private const int CaUseMinumumLineWidth = 128;
    private const int CaAutoRotate = 256;
  }
} // namespace
