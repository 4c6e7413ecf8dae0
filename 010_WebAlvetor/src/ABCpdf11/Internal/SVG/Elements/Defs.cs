/*
 * Parses a defs subtree so its children are built and styled like those of any container, but
 * draws nothing: the element starts invisible and its ToPDF is empty.
 */
using WebAlvetor.ABCpdf11.Internal.SVG.Attributes;
using WebAlvetor.ABCpdf11.Internal.XmlPackage;

namespace WebAlvetor.ABCpdf11.Internal.SVG.Elements
{
	internal sealed class Defs : Container
	{
		AttributesLevel mLevel;

		public Defs(SVGElement parent) : base(parent, new Container.ReparsedStyles())
		{
			mVisible = false;
			Read();
		}

		public override void Read()
		{
			mLevel = mDoc.Attributes.ReadLevel(mReader);
			mDoc.ParseContent("defs", this, mElements);
			mDoc.Attributes.ReleaseLevel();
		}

		/// <summary>
		/// Pushes the attribute level saved in Read again so the children reparse under it, then
		/// pops it.
		/// </summary>
		protected override void ReparseStyleInternal(InheritedAttributes inherited, SVGElement.ReparsedStyles oldStyles)
		{
			if (mLevel != null)
				inherited.AddLevel(mLevel);
			base.ReparseStyleInternal(inherited, oldStyles);
			if (mLevel != null)
				inherited.ReleaseLevel();
		}

		public override sealed void ToPDF(PDFContent content, SVGParams p, AttributesCollection attributes)
		{
			//don't draw these things
		}
	}
}
