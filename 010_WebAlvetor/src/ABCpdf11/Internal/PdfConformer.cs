/*
 * Abstract base that binds a Doc to a set of conformance settings. Subclasses supply four
 * unmanaged flag words and the identification strings, and each part getter also returns a second
 * string through outKeep. Invoke passes resource calls to PdfConformerResource.Invoke with this
 * instance as the target, and InvokeDelegate exposes that method as a delegate. ReportError and
 * ReportMessage do nothing unless a subclass overrides them.
 */
using System;
using WebAlvetor.ABCpdf11.Internal.ManagedResource;

namespace WebAlvetor.ABCpdf11.Internal
{
  // clasa interna folosita la conformanta PDF
  internal abstract class PdfConformer : IDisposable
  {
    protected Doc _doc;


    public abstract long UnmanagedFlags0 { get; }
    public abstract long UnmanagedFlags1 { get; }
    public abstract long UnmanagedFlags2 { get; }
    public abstract long UnmanagedFlags3 { get; }

    // conformant identification tags
    public abstract string GetIdentificationType();
    public abstract string GetIdentificationPart(out string outKeep);
    public abstract string GetIdentificationAmd(out string outKeep);
    public abstract string GetIdentificationCorr(out string outKeep);
    public abstract string GetIdentificationConformance(out string outKeep);


    protected PdfConformer(Doc doc)
    {
      _doc = doc;
    }

    /// <summary>
    /// GC.KeepAlive only keeps the instance reachable until Dispose runs, and the Doc is not
    /// released here.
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

    public virtual ManagedResourceManager.InvokeDelegate InvokeDelegate
    {
      get { return this.Invoke; }
    }
    #endregion

    #region Invoke

    // Managed resource method for the PdfConformer object. Other managed code
    // should always reference the static version of Invoke
    public int Invoke(ResourceType type, ResourceCommand command, IntPtr paramList,
      MarshalType[] typeList, int typeCount, IntPtr outParamList,
      MarshalType[] outTypeList, int outTypeCount)
    {
      // The type, command and count arguments are ignored, and only the buffers and marshal type
      // lists are passed on.
      return PdfConformerResource.Invoke(this, paramList, typeList, outParamList, outTypeList);
    }
    #endregion

    #region Error and Message Reporting
    public virtual void ReportError(string s)
    {
    }
    public virtual void ReportMessage(string s)
    {
    }
    #endregion
  }

}
