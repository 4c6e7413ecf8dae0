/*
 * Builds recurring WordprocessingML and VML fragments through OpenXmlFactory, each appended under
 * a parent the caller supplies. Text boxes are absolutely positioned VML shapes driven by a style
 * string of the kind StandardShapeStyle produces, with stacking order from StandardZIndex. The
 * top-align variant seeds the box with a paragraph that starts with a tiny spacer run. Each method
 * returns an inner element so callers can keep nesting content.
 */
using System.Globalization;
using System.Xml;
namespace WebAlvetor.ABCpdf11.Internal.Office
{
	internal static class WordElementBuilder
	{
		private const string kStandardShapeStyle = "position:absolute;margin-left:0pt;margin-top:0pt;left:{0}pt;top:{1}pt;width:{2}pt;height:{3}pt;z-index:{4};mso-position-horizontal:absolute;mso-position-horizontal-relative:page;mso-position-vertical:absolute;mso-position-vertical-relative:page";
		private const int ZOrderingBase = -25160000;
		private const int ZOrderingInterval = 1024;
		/// <summary>
		/// Nests w:pict &gt; v:shape (no fill, no stroke) &gt; v:textbox with zero inset &gt;
		/// w:txbxContent and returns the content element, so paragraphs added to it sit flush with
		/// the shape's edges.
		/// </summary>
		public static XmlElement CreateTextBox(OpenXmlFactory factory, XmlDocument doc, XmlElement parent, string styleAttr)
		{
			XmlElement xmlElement = factory.NewElement(doc, parent, factory.NewParam("w:pict", null, "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
			XmlElement xmlElement2 = factory.NewElementWithAttributes(doc, xmlElement, factory.NewParam("v:shape", null, "urn:schemas-microsoft-com:vml"), new OpenXmlFactory.XmlParam[]
			{
				factory.NewParam("filled", "f"),
				factory.NewParam("stroked", "f"),
				factory.NewParam("style", styleAttr)
			});
			XmlElement xmlElement3 = factory.NewElementWithAttributes(doc, xmlElement2, factory.NewParam("v:textbox", null, "urn:schemas-microsoft-com:vml"), new OpenXmlFactory.XmlParam[]
			{
				factory.NewParam("inset", "0,0,0,0")
			});
			return factory.NewElement(doc, xmlElement3, factory.NewParam("w:txbxContent", null, "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
		}
		/// <summary>
		/// Returns the new paragraph, which already holds the spacer run, rather than the text-box
		/// content, so callers append their runs after the spacer.
		/// </summary>
		public static XmlElement CreateTextBoxWithTopAlignHack(OpenXmlFactory factory, XmlDocument doc, XmlElement parent, string styleAttr)
		{
			XmlElement xmlElement = WordElementBuilder.CreateTextBox(factory, doc, parent, styleAttr);
			XmlElement xmlElement2 = factory.NewElement(doc, xmlElement, factory.NewParam("w:p", null, "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
			WordElementBuilder.CreateParagraphTopAlignHack(factory, doc, xmlElement2);
			return xmlElement2;
		}
		public static XmlElement CreateTextRun(OpenXmlFactory factory, XmlDocument doc, XmlElement parent, bool proof)
		{
			XmlElement xmlElement = factory.NewElement(doc, parent, factory.NewParam("w:r", null, "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
			// noProof is added when proof is false, marking the run's text to be skipped by
			// proofing.
			if (!proof)
			{
				XmlElement parent2 = factory.NewElement(doc, xmlElement, factory.NewParam("w:rPr", null, "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
				factory.NewElement(doc, parent2, factory.NewParam("w:noProof", null, "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
			}
			return xmlElement;
		}
		/// <summary>
		/// Formats with the invariant culture so decimals always use a dot, e.g. (72.5, 100, 200,
		/// 14.25, 5) gives left:72.5pt;top:100pt;width:200pt;height:14.25pt;z-index:5; positions
		/// are measured from the page.
		/// </summary>
		public static string StandardShapeStyle(double left, double top, double width, double height, int zindex)
		{
			return string.Format(NumberFormatInfo.InvariantInfo, "position:absolute;margin-left:0pt;margin-top:0pt;left:{0}pt;top:{1}pt;width:{2}pt;height:{3}pt;z-index:{4};mso-position-horizontal:absolute;mso-position-horizontal-relative:page;mso-position-vertical:absolute;mso-position-vertical-relative:page", new object[]
			{
				left,
				top,
				width,
				height,
				zindex
			});
		}
		/// <summary>
		/// Spaces objects 1024 apart from a large negative base, e.g. objectId 1 gives -25158976
		/// and objectId 2 gives -25157952, so higher ids get higher z-index values.
		/// </summary>
		public static int StandardZIndex(uint objectId)
		{
			return -25160000 + (int)objectId * 1024;
		}
		public static XmlElement CreateParagraphTopAlignHack(OpenXmlFactory factory, XmlDocument doc, XmlElement parent)
		{
			XmlElement xmlElement = factory.NewElement(doc, parent, factory.NewParam("w:r", null, "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
			XmlElement parent2 = factory.NewElement(doc, xmlElement, factory.NewParam("w:rPr", null, "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
			// w:sz and w:szCs are in half-points, so the value 2 makes the run 1pt for both
			// regular and complex-script text.
			factory.NewElementWithAttributes(doc, parent2, factory.NewParam("w:sz", null, "http://schemas.openxmlformats.org/wordprocessingml/2006/main"), new OpenXmlFactory.XmlParam[]
			{
				factory.NewParam("w:val", "2", "http://schemas.openxmlformats.org/wordprocessingml/2006/main")
			});
			factory.NewElementWithAttributes(doc, parent2, factory.NewParam("w:szCs", null, "http://schemas.openxmlformats.org/wordprocessingml/2006/main"), new OpenXmlFactory.XmlParam[]
			{
				factory.NewParam("w:val", "2", "http://schemas.openxmlformats.org/wordprocessingml/2006/main")
			});
			// xml:space preserve keeps the single space from being treated as insignificant
			// whitespace, so the run is not empty.
			XmlElement xmlElement2 = factory.NewElementWithAttributes(doc, xmlElement, factory.NewParam("w:t", null, "http://schemas.openxmlformats.org/wordprocessingml/2006/main"), new OpenXmlFactory.XmlParam[]
			{
				factory.NewParam("xml:space", "preserve")
			});
			xmlElement2.InnerText = " ";
			return xmlElement;
		}
	}
}
