/*
 * Holds an element's fill colour, opacity and fill rule, filled in by Graphics.ReparsedStyles, and
 * writes the colour and alpha into a PDFContent.
 */
using WebAlvetor.ABCpdf11.Internal.SVG.Elements;
using WebAlvetor.ABCpdf11.Internal.SVG.Attributes;

namespace WebAlvetor.ABCpdf11.Internal.SVG
{
	internal sealed class Style
	{
		public string FillRule;
		public Attributes.ColorAttribute Fill;
		public double FillOpacity;
		private double DefaultOpacity = 1;

		public Style(Graphics parent)
		{
			FillOpacity = DefaultOpacity;
			Graphics.ReparsedStyles.ParseFillStyles(parent, ref Fill, ref FillOpacity, ref FillRule);
		}

		/// <summary>
		/// The attributes are not read; only the default opacity is set.
		/// </summary>
		public Style(InheritableAttributes attributes)
		{
			FillOpacity = DefaultOpacity;
		}

		public void ReparseStyle(Graphics parent, InheritedAttributes inherited, Style oldStyles)
		{
			Graphics.ReparsedStyles.ReparseFillStyles(parent, inherited, ref Fill, ref FillOpacity, ref FillRule, oldStyles.Fill, oldStyles.FillOpacity, oldStyles.FillRule, DefaultOpacity);
		}

		/// <summary>
		/// A null Fill leaves the colour unchanged, and a negative opacity emits no alpha state.
		/// </summary>
		public void SetFillStyle(PDFContent content)
		{
			if (Fill != null)
				content.SetRGBNonStrokeColor(Fill.Red, Fill.Green, Fill.Blue);
			if (FillOpacity >= 0)
				content.SetNonStrokeAlpha(FillOpacity);
		}
	}
}
