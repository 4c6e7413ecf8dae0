/*
 * Gives COM clients one factory object that creates new document, image, color, point, rectangle,
 * save-template-data, settings, text-style and transform objects through the IComFactory
 * interface. The factory holds no state, and each create call returns a freshly constructed
 * object.
 */
#region Namespaces

using System;
using System.Runtime.InteropServices;

#endregion // Namespaces

namespace WebAlvetor.ABCpdf9.Internal {
   /// <summary>
   /// The class for creating ABCpdf9 COM objects. It
   /// can be scripted and used from COM clients.
   /// </summary>
   /// <remarks>Expert users only. Not intended for casual programmers.
   /// </remarks>
   [ProgId("ABCpdf9.ComFactory")]
   [Guid("B9BD26B6-DE44-4C22-BC69-7DD600BC9969"),
   ComVisible(true),
   ClassInterface(ClassInterfaceType.None),
   ComDefaultInterface(typeof(IComFactory))]
   public sealed class ComFactory : IComFactory {
      #region -- Constructor --

      /// <summary>
      /// Private, so code outside this class cannot construct a factory, and Instance is the only
      /// one made here.
      /// </summary>
      private ComFactory() { }

      #endregion // Constructor

      #region -- IComFactory members --

      /// <summary>
      /// Explicit implementations, callable only through an IComFactory reference; nothing is
      /// cached between calls.
      /// </summary>
      IDoc           IComFactory.CreateDoc()           { return new Doc(); }
      IXImage        IComFactory.CreateImage()         { return new XImage(); }
      IXColor        IComFactory.CreateXColor()        { return new XColor(); }
      IXPoint        IComFactory.CreateXPoint()        { return new XPoint(); }
      IXRect         IComFactory.CreateXRect()         { return new XRect(); }
      IXSaveTemplateData IComFactory.CreateXSaveTemplateData() 
                                                    { return new XSaveTemplateData(); }
      IXSettings     IComFactory.CreateXSettings()     { return new XSettings(); }
      IXTextStyle    IComFactory.CreateXTextStyle()    { return new XTextStyle(); }
      IXTransform    IComFactory.CreateXTransform()    { return new XTransform(); }

      #endregion // IComFactory members

      #region -- Static members --

      /// <summary>
      /// Built once at type initialization and read-only, so all internal callers share it.
      /// </summary>
      internal static readonly ComFactory Instance = new ComFactory();

      #endregion // Static members
   }
}
