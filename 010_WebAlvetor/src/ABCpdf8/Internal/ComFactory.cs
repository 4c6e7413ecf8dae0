/*
 * Gives COM clients one place to create the library's objects: each factory method builds a new
 * object on every call and returns it as its COM interface. With no class interface, the methods
 * are reachable only through that interface.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf8.Internal {
	#region +ComFactory

	[ClassInterface(ClassInterfaceType.None)]
	[Guid("7E4CCD4A-37C1-4413-8FA0-160B2289CE4C")]
	[ComDefaultInterface(typeof(IComFactory))]
	[ComVisible(true)]
	[ProgId("ABCpdf8.ComFactory")]
	public sealed class ComFactory : IComFactory {
		#region Object Model

		/// <summary>
		/// The constructor is private, so other code reaches the factory only through the shared
		/// Instance field.
		/// </summary>
		private ComFactory() { }
		internal static readonly ComFactory Instance = new ComFactory();

		/// <summary>
		/// Explicit implementation keeps these create methods off the class's own public members.
		/// </summary>
		IDoc IComFactory.CreateDoc() {
			return new Doc();
		}


		IXImage IComFactory.CreateImage() {
			return new XImage();
		}


		IXColor IComFactory.CreateXColor() {
			return new XColor();
		}


		IXPoint IComFactory.CreateXPoint() {
			return new XPoint();
		}


		IXRect IComFactory.CreateXRect() {
			return new XRect();
		}


		IXSaveTemplateData IComFactory.CreateXSaveTemplateData() {
			return new XSaveTemplateData();
		}


		IXSettings IComFactory.CreateXSettings() {
			return new XSettings();
		}


		IXTextStyle IComFactory.CreateXTextStyle() {
			return new XTextStyle();
		}


		IXTransform IComFactory.CreateXTransform() {
			return new XTransform();
		}
		#endregion
	}
	#endregion
}
