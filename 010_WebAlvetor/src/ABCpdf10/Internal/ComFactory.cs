/*
 * Gives COM clients a registered factory whose methods each build a new library object and return
 * it through its interface; one shared instance is kept in Instance.
 */
using System;

using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf10.Internal {
	[
		ClassInterface(ClassInterfaceType.None),
		ComDefaultInterface(typeof(IComFactory)),
		ComVisible(true),
		Guid("52DD8AF1-59DB-40CD-BDC2-A86E4C045BC6"),
		ProgId("ABCpdf10.ComFactory")
	]
	public sealed class ComFactory : IComFactory
	{
		/// <summary>
		/// The private constructor leaves Instance as the only instance this class creates.
		/// </summary>
		private ComFactory() { }
		internal static readonly ComFactory Instance = new ComFactory();
		/// <summary>
		/// Explicit implementations are callable only through an IComFactory reference, and every
		/// call returns a new object.
		/// </summary>
		IDoc IComFactory.CreateDoc() { return new Doc(); }
		IXImage IComFactory.CreateImage() { return new XImage(); }
		IXColor IComFactory.CreateXColor() { return new XColor(); }
		IXPoint IComFactory.CreateXPoint() { return new XPoint(); }
		IXRect IComFactory.CreateXRect() { return new XRect(); }
		IXSaveTemplateData IComFactory.CreateXSaveTemplateData() { return new XSaveTemplateData(); }
		IXSettings IComFactory.CreateXSettings() { return new XSettings(); }
		IXTextStyle IComFactory.CreateXTextStyle() { return new XTextStyle(); }
		IXTransform IComFactory.CreateXTransform() { return new XTransform(); }
	}
}
