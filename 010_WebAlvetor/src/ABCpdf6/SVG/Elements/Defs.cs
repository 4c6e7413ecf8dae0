/*
 * Represents an SVG defs element: it parses its child elements as soon as it is built, is marked
 * invisible, and draws nothing when output to PDF.
 */
using WebAlvetor.ABCpdf6.Atoms;
using WebAlvetor.ABCpdf6.Internal;

namespace WebAlvetor.ABCpdf6.SVG.Elements
{
	/// <summary>
	/// A &lt;defs&gt; element.
	/// </summary>
	class Defs : Container
	{
		public Defs(object parent) : base(parent) 
		{ 
			mbVisible = false;
			Read();
		}

		public override void Read()
		{
			mDoc.Attributes.ReadLevel(mReader);
			mDoc.ParseContent("defs", this, mElements);
			mDoc.Attributes.ReleaseLevel();
		}

		public override void ToPDF(PDFContent content, SVGParams p) 
		{
		}
	}
}
