/*
 * Wraps four kinds of native object pointers from the ABCpdf10 native library as small value types
 * that forward calls to its exports. Each struct holds one pointer and checks Product.Uses32Bit on
 * every call to pick the 32-bit or 64-bit export. Arguments pass through unchanged, with page,
 * font-object and atom wrappers reduced to their P pointers. Construction calls
 * ManagedInvoke.AddRef on the pointer, and Delete calls the native delete and then
 * ManagedInvoke.DecRef, so each New should be matched by one Delete. Equality and hashing compare
 * only the pointer value, so every copy of a struct equals the original and refers to the same
 * native object.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace WebAlvetor.ABCpdf10.Internal
{
  #region NColorPipeMap
  /// <summary>
  /// Creates a native colour pipe map through New, looks up NColorPipe objects in it through
  /// GetColorPipe, and releases it through Delete.
  /// </summary>
  [StructLayout(LayoutKind.Auto)]
  [SecuritySafeCritical]
  internal struct NColorPipeMap : INOwnedPtr, INPtr
  {
    /// <summary>
    /// Holds the raw imports. SuppressUnmanagedCodeSecurity skips the runtime's stack walk for
    /// unmanaged-code permission on each call. Every export is declared twice, differing only in
    /// DLL name, because a process can load only the build that matches its bitness.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    static class N
    {
      /// <summary>
      /// Cdecl must match how the native export was built. SetLastError lets a caller read
      /// Marshal.GetLastWin32Error after the call. ExactSpelling stops the runtime from also
      /// probing A- or W-suffixed entry names.
      /// </summary>
      [DllImport("ABCpdf10-32.dll", EntryPoint = "NColorPipeMap_New", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
      public static extern IntPtr New_32(IntPtr invoke);
      [DllImport("ABCpdf10-64.dll", EntryPoint = "NColorPipeMap_New", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
      public static extern IntPtr New_64(IntPtr invoke);
      [DllImport("ABCpdf10-32.dll", EntryPoint = "NColorPipeMap_Delete", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
      public static extern void Delete_32(IntPtr invoke, IntPtr pipeMap);
      [DllImport("ABCpdf10-64.dll", EntryPoint = "NColorPipeMap_Delete", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
      public static extern void Delete_64(IntPtr invoke, IntPtr pipeMap);
      /// <summary>
      /// The native signature takes the page pointer first and the map pointer second, so the
      /// wrapper below reorders its own receiver into second place.
      /// </summary>
      [DllImport("ABCpdf10-32.dll", EntryPoint = "NColorPipeMap_GetColorPipe", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
      public static extern IntPtr GetColorPipe_32(IntPtr page, IntPtr pipeMap, int flags, int renderingIntent, IntPtr srcColorSpace, IntPtr destColorSpace);
      [DllImport("ABCpdf10-64.dll", EntryPoint = "NColorPipeMap_GetColorPipe", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
      public static extern IntPtr GetColorPipe_64(IntPtr page, IntPtr pipeMap, int flags, int renderingIntent, IntPtr srcColorSpace, IntPtr destColorSpace);
    }

    /// <summary>
    /// Native pointer, set once in the constructor. It is zero only for default(NColorPipeMap) or
    /// when the native call returned zero. Delete does not clear it, so IsNull stays false
    /// afterwards.
    /// </summary>
    private IntPtr _p;
    /// <summary>
    /// Private, so apart from default values every instance comes from New and has been passed
    /// through AddRef.
    /// </summary>
    private NColorPipeMap(IntPtr p)
    {
      _p = p;
      ManagedInvoke.AddRef(_p);
    }
    public bool IsNull
    {
      get { return _p == IntPtr.Zero; }
    }
    public String AddressString
    {
      get { return Utilities.GetAddressString(_p); }
    }
    /// <summary>
    /// The type check rejects null and other types before the unboxing cast, so the cast cannot
    /// throw.
    /// </summary>
    public override bool Equals(object obj)
    {
      return obj is NColorPipeMap && this == (NColorPipeMap)obj;
    }
    /// <summary>
    /// Hashes the pointer alone, which keeps hashing consistent with the == operator.
    /// </summary>
    public override int GetHashCode()
    {
      return _p.GetHashCode();
    }
    public static bool operator ==(NColorPipeMap v0, NColorPipeMap v1)
    {
      return v0._p == v1._p;
    }
    public static bool operator !=(NColorPipeMap v0, NColorPipeMap v1)
    {
      return v0._p != v1._p;
    }

    /// <summary>
    /// Passes ManagedInvoke.Data as the native invoke argument. The returned pointer goes straight
    /// into the constructor, so it is registered with AddRef even when it is zero.
    /// </summary>
    public static NColorPipeMap New()
    {
      return new NColorPipeMap(
        Product.Uses32Bit
        ? N.New_32(ManagedInvoke.Data)
        : N.New_64(ManagedInvoke.Data));
    }
    /// <summary>
    /// Calls the native delete first and only then DecRef, matching the AddRef done in the
    /// constructor. Because copies share _p, deleting through any copy releases the object for all
    /// of them.
    /// </summary>
    public void Delete()
    {
      if (Product.Uses32Bit)
        N.Delete_32(ManagedInvoke.Data, _p);
      else
        N.Delete_64(ManagedInvoke.Data, _p);
      ManagedInvoke.DecRef(_p);
    }
    /// <summary>
    /// flags and renderingIntent go to the native side untouched. Each wrapper argument contributes
    /// only its P, so a default-valued argument sends a zero pointer. The result is wrapped in a
    /// new NColorPipe.
    /// </summary>
    public NColorPipe GetColorPipe(NIndirectObject page, int flags, int renderingIntent, NAtom srcColorSpace, NAtom destColorSpace)
    {
      return new NColorPipe(
        Product.Uses32Bit
        ? N.GetColorPipe_32(page.P, _p, flags, renderingIntent, srcColorSpace.P, destColorSpace.P)
        : N.GetColorPipe_64(page.P, _p, flags, renderingIntent, srcColorSpace.P, destColorSpace.P));
    }
  }
  #endregion

  #region NFontDecoder
  /// <summary>
  /// Native font decoder with the same New/Delete lifetime. Each query names its font through
  /// fontName bytes, a font object and a font atom, together with a page object.
  /// </summary>
  [StructLayout(LayoutKind.Auto)]
  [SecuritySafeCritical]
  internal struct NFontDecoder : INOwnedPtr, INPtr
  {
    [SuppressUnmanagedCodeSecurity]
    static class N
    {
      [DllImport("ABCpdf10-32.dll", EntryPoint = "NFontDecoder_New", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
      public static extern IntPtr New_32(IntPtr invoke);
      [DllImport("ABCpdf10-64.dll", EntryPoint = "NFontDecoder_New", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
      public static extern IntPtr New_64(IntPtr invoke);
      [DllImport("ABCpdf10-32.dll", EntryPoint = "NFontDecoder_Delete", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
      public static extern void Delete_32(IntPtr invoke, IntPtr fontDecoder);
      [DllImport("ABCpdf10-64.dll", EntryPoint = "NFontDecoder_Delete", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
      public static extern void Delete_64(IntPtr invoke, IntPtr fontDecoder);
      /// <summary>
      /// A Boolean return marshals as a four-byte Win32 BOOL by default. The byte[] fontName is
      /// passed as a pointer to the array's data with no terminator appended.
      /// </summary>
      [DllImport("ABCpdf10-32.dll", EntryPoint = "NFontDecoder_GetFontPropInt32", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
      public static extern Boolean GetFontPropInt32_32(IntPtr page, IntPtr fontDecoder, byte[] fontName, IntPtr fontObj, IntPtr fontAtom, int type, int index, int flags, out int outV);
      [DllImport("ABCpdf10-64.dll", EntryPoint = "NFontDecoder_GetFontPropInt32", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
      public static extern Boolean GetFontPropInt32_64(IntPtr page, IntPtr fontDecoder, byte[] fontName, IntPtr fontObj, IntPtr fontAtom, int type, int index, int flags, out int outV);
      /// <summary>
      /// inText is marshalled as a UTF-16 string because of CharSet.Unicode. outFontText comes back
      /// as a raw pointer rather than a marshalled buffer, with its length reported separately in
      /// outLen.
      /// </summary>
      [DllImport("ABCpdf10-32.dll", EntryPoint = "NFontDecoder_ToFontChar", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
      public static extern Boolean ToFontChar_32(IntPtr page, IntPtr fontDecoder, byte[] fontName, IntPtr fontObj, IntPtr fontAtom, String inText, int len, out IntPtr outFontText, out int outLen);
      [DllImport("ABCpdf10-64.dll", EntryPoint = "NFontDecoder_ToFontChar", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
      public static extern Boolean ToFontChar_64(IntPtr page, IntPtr fontDecoder, byte[] fontName, IntPtr fontObj, IntPtr fontAtom, String inText, int len, out IntPtr outFontText, out int outLen);
      /// <summary>
      /// The BStr marshalling converts the returned BSTR into a managed string and frees the native
      /// string. outPath, in contrast, stays a raw pointer.
      /// </summary>
      [DllImport("ABCpdf10-32.dll", EntryPoint = "NFontDecoder_GetGlyph", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
      public static extern int GetGlyph_32(IntPtr page, IntPtr fontDecoder, byte[] fontName, IntPtr fontObj, IntPtr fontAtom, UInt32 fontCh, out char outCh, [MarshalAs(UnmanagedType.BStr)] out String outStr, out Boolean outIsSpace, out IntPtr outPath);
      [DllImport("ABCpdf10-64.dll", EntryPoint = "NFontDecoder_GetGlyph", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
      public static extern int GetGlyph_64(IntPtr page, IntPtr fontDecoder, byte[] fontName, IntPtr fontObj, IntPtr fontAtom, UInt32 fontCh, out char outCh, [MarshalAs(UnmanagedType.BStr)] out String outStr, out Boolean outIsSpace, out IntPtr outPath);
      /// <summary>
      /// The marshaller keeps the callback delegate reachable only for the duration of this call,
      /// so the native side can use it only while the call is running.
      /// </summary>
      [DllImport("ABCpdf10-32.dll", EntryPoint = "NFontDecoder_GetEmbeddedGlyphWidths", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
      public static extern int GetEmbeddedGlyphWidths_32(IntPtr page, IntPtr fontDecoder, byte[] fontName, IntPtr fontObj, IntPtr fontAtom, int flags, UInt32[] fontChIntervals, int intervalCount, OperationCallbackDelegate callback);
      [DllImport("ABCpdf10-64.dll", EntryPoint = "NFontDecoder_GetEmbeddedGlyphWidths", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
      public static extern int GetEmbeddedGlyphWidths_64(IntPtr page, IntPtr fontDecoder, byte[] fontName, IntPtr fontObj, IntPtr fontAtom, int flags, UInt32[] fontChIntervals, int intervalCount, OperationCallbackDelegate callback);
      [DllImport("ABCpdf10-32.dll", EntryPoint = "NFontDecoder_GetGlyphNames", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
      public static extern int GetGlyphNames_32(IntPtr page, IntPtr fontDecoder, byte[] fontName, IntPtr fontObj, IntPtr fontAtom, UInt32 firstCh, UInt32 lastCh, OperationCallbackDelegate callback);
      [DllImport("ABCpdf10-64.dll", EntryPoint = "NFontDecoder_GetGlyphNames", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
      public static extern int GetGlyphNames_64(IntPtr page, IntPtr fontDecoder, byte[] fontName, IntPtr fontObj, IntPtr fontAtom, UInt32 firstCh, UInt32 lastCh, OperationCallbackDelegate callback);
    }

    /// <summary>
    /// Native decoder pointer, with the same lifetime rules as in NColorPipeMap.
    /// </summary>
    private IntPtr _p;
    private NFontDecoder(IntPtr p)
    {
      _p = p;
      ManagedInvoke.AddRef(_p);
    }
    public bool IsNull
    {
      get { return _p == IntPtr.Zero; }
    }
    public override bool Equals(object obj)
    {
      return obj is NFontDecoder && this == (NFontDecoder)obj;
    }
    public override int GetHashCode()
    {
      return _p.GetHashCode();
    }
    public static bool operator ==(NFontDecoder v0, NFontDecoder v1)
    {
      return v0._p == v1._p;
    }
    public static bool operator !=(NFontDecoder v0, NFontDecoder v1)
    {
      return v0._p != v1._p;
    }

    public static NFontDecoder New()
    {
      return new NFontDecoder(
        Product.Uses32Bit
        ? N.New_32(ManagedInvoke.Data)
        : N.New_64(ManagedInvoke.Data));
    }
    public void Delete()
    {
      if (Product.Uses32Bit)
        N.Delete_32(ManagedInvoke.Data, _p);
      else
        N.Delete_64(ManagedInvoke.Data, _p);
      ManagedInvoke.DecRef(_p);
    }
    /// <summary>
    /// type, index and flags are forwarded as given. As an out parameter, outV is always assigned
    /// on return, whatever Boolean the native call returns.
    /// </summary>
    public Boolean GetFontPropInt32(NIndirectObject page, byte[] fontName, NIndirectObject fontObj, NAtom fontAtom, int type, int index, int flags, out int outV)
    {
      return
        Product.Uses32Bit
        ? N.GetFontPropInt32_32(page.P, _p, fontName, fontObj.P, fontAtom.P, type, index, flags, out outV)
        : N.GetFontPropInt32_64(page.P, _p, fontName, fontObj.P, fontAtom.P, type, index, flags, out outV);
    }
    /// <summary>
    /// The length is passed explicitly rather than derived from text by this wrapper. Any release
    /// of outFontText is left to the caller.
    /// </summary>
    public Boolean ToFontChar(NIndirectObject page, byte[] fontName, NIndirectObject fontObj, NAtom fontAtom, String text, int len, out IntPtr outFontText, out int outLen)
    {
      return
        Product.Uses32Bit
        ? N.ToFontChar_32(page.P, _p, fontName, fontObj.P, fontAtom.P, text, len, out outFontText, out outLen)
        : N.ToFontChar_64(page.P, _p, fontName, fontObj.P, fontAtom.P, text, len, out outFontText, out outLen);
    }
    /// <summary>
    /// Returns the native int result directly, along with four out values. outCh, outStr and
    /// outIsSpace are marshalled, and outPath is left as a raw pointer.
    /// </summary>
    public int GetGlyph(NIndirectObject page, byte[] fontName, NIndirectObject fontObj, NAtom fontAtom, UInt32 fontCh, out char outCh, out String outStr, out Boolean outIsSpace, out IntPtr outPath)
    {
      return
        Product.Uses32Bit
        ? N.GetGlyph_32(page.P, _p, fontName, fontObj.P, fontAtom.P, fontCh, out outCh, out outStr, out outIsSpace, out outPath)
        : N.GetGlyph_64(page.P, _p, fontName, fontObj.P, fontAtom.P, fontCh, out outCh, out outStr, out outIsSpace, out outPath);
    }
    /// <summary>
    /// fontChIntervals and intervalCount are forwarded as a pair. The native side reports its
    /// results through callback rather than through a return buffer.
    /// </summary>
    public int GetEmbeddedGlyphWidths(NIndirectObject page, byte[] fontName, NIndirectObject fontObj, NAtom fontAtom, int flags, UInt32[] fontChIntervals, int intervalCount, OperationCallbackDelegate callback)
    {
      return Product.Uses32Bit
        ? N.GetEmbeddedGlyphWidths_32(page.P, _p, fontName, fontObj.P, fontAtom.P, flags, fontChIntervals, intervalCount, callback)
        : N.GetEmbeddedGlyphWidths_64(page.P, _p, fontName, fontObj.P, fontAtom.P, flags, fontChIntervals, intervalCount, callback);
    }
    /// <summary>
    /// firstCh and lastCh bound the character codes requested. As with the widths call, names are
    /// delivered through callback and the int result comes straight from the native side.
    /// </summary>
    public int GetGlyphNames(NIndirectObject page, byte[] fontName, NIndirectObject fontObj, NAtom fontAtom, UInt32 firstCh, UInt32 lastCh, OperationCallbackDelegate callback)
    {
      return Product.Uses32Bit
        ? N.GetGlyphNames_32(page.P, _p, fontName, fontObj.P, fontAtom.P, firstCh, lastCh, callback)
        : N.GetGlyphNames_64(page.P, _p, fontName, fontObj.P, fontAtom.P, firstCh, lastCh, callback);
    }
  }
  #endregion

  #region NRender
  /// <summary>
  /// Unlike the two types above, this type has no New, so instances only come from pointers
  /// obtained elsewhere through the internal constructor. Its native calls take the render pointer
  /// alone, without ManagedInvoke.Data.
  /// </summary>
  [StructLayout(LayoutKind.Auto)]
  [SecuritySafeCritical]
  internal struct NRender : INOwnedPtr, INPtr
  {
    [SuppressUnmanagedCodeSecurity]
    static class N
    {
      [DllImport("ABCpdf10-32.dll", EntryPoint = "NRender_Delete", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
      public static extern void Delete_32(IntPtr render);
      [DllImport("ABCpdf10-64.dll", EntryPoint = "NRender_Delete", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
      public static extern void Delete_64(IntPtr render);
      [DllImport("ABCpdf10-32.dll", EntryPoint = "NRender_GetOptions", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
      public static extern IntPtr GetOptions_32(IntPtr render);
      [DllImport("ABCpdf10-64.dll", EntryPoint = "NRender_GetOptions", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
      public static extern IntPtr GetOptions_64(IntPtr render);
    }

    private IntPtr _p;
    /// <summary>
    /// Internal so that other code in the assembly can wrap an existing native pointer.
    /// Construction registers that pointer with AddRef, as in the other wrappers.
    /// </summary>
    internal NRender(IntPtr p)
    {
      _p = p;
      ManagedInvoke.AddRef(_p);
    }
    public bool IsNull
    {
      get { return _p == IntPtr.Zero; }
    }
    /// <summary>
    /// Exposes the raw pointer so that other wrappers can pass this render object to native calls.
    /// </summary>
    internal IntPtr P
    {
      get { return _p; }
    }
    public override bool Equals(Object obj)
    {
      return obj is NRender && this == (NRender)obj;
    }
    public override int GetHashCode()
    {
      return _p.GetHashCode();
    }
    public static bool operator ==(NRender v0, NRender v1)
    {
      return v0._p == v1._p;
    }
    public static bool operator !=(NRender v0, NRender v1)
    {
      return v0._p != v1._p;
    }
    /// <summary>
    /// The native delete here takes only the render pointer. DecRef follows it, pairing with the
    /// constructor's AddRef.
    /// </summary>
    public void Delete()
    {
      if (Product.Uses32Bit)
        N.Delete_32(_p);
      else
        N.Delete_64(_p);
      ManagedInvoke.DecRef(_p);
    }

    /// <summary>
    /// Each read calls the native export again and builds a new NRenderOpts with false as its first
    /// argument, so nothing is cached between reads.
    /// </summary>
    public NRenderOpts Options
    {
      get
      {
        return new NRenderOpts(
          false,
          Product.Uses32Bit
          ? N.GetOptions_32(_p)
          : N.GetOptions_64(_p));
      }
    }
  }
  #endregion

  #region NRenderRef
  /// <summary>
  /// Holds a native render reference whose only operation is deletion through the
  /// NThing_DeleteRenderRef export. Instances come only from pointers passed to the internal
  /// constructor.
  /// </summary>
  [StructLayout(LayoutKind.Auto)]
  [SecuritySafeCritical]
  internal struct NRenderRef : INOwnedPtr, INPtr
  {
    [SuppressUnmanagedCodeSecurity]
    static class N
    {
      [DllImport("ABCpdf10-32.dll", EntryPoint = "NThing_DeleteRenderRef", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
      public static extern void Delete_32(IntPtr invoke, IntPtr renderRef);
      [DllImport("ABCpdf10-64.dll", EntryPoint = "NThing_DeleteRenderRef", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
      public static extern void Delete_64(IntPtr invoke, IntPtr renderRef);
    }

    /// <summary>
    /// Native pointer, registered with AddRef on construction. Delete leaves it unchanged.
    /// </summary>
    private IntPtr _p;
    internal NRenderRef(IntPtr p)
    {
      _p = p;
      ManagedInvoke.AddRef(_p);
    }
    public bool IsNull
    {
      get { return _p == IntPtr.Zero; }
    }
    public override bool Equals(object obj)
    {
      return obj is NRenderRef && this == (NRenderRef)obj;
    }
    public override int GetHashCode()
    {
      return _p.GetHashCode();
    }
    public static bool operator ==(NRenderRef v0, NRenderRef v1)
    {
      return v0._p == v1._p;
    }
    public static bool operator !=(NRenderRef v0, NRenderRef v1)
    {
      return v0._p != v1._p;
    }
    /// <summary>
    /// Passes ManagedInvoke.Data together with the pointer to the native delete, then calls DecRef,
    /// in the same order as the other wrappers.
    /// </summary>
    public void Delete()
    {
      if (Product.Uses32Bit)
        N.Delete_32(ManagedInvoke.Data, _p);
      else
        N.Delete_64(ManagedInvoke.Data, _p);
      ManagedInvoke.DecRef(_p);
    }
  }
  #endregion
}
