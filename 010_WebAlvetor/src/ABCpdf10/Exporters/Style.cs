/*
 * Base style that holds a font and a graphics-state snapshot. It is hashed at construction from
 * the font's full name and the snapshot's string, and it exposes fill, stroke, transparency and
 * clip from that snapshot. The snapshot-only constructor keeps the caller's object, while the font
 * constructor keeps a copy. CssStyle uses the protected constructor and sets the fields itself.
 */
using System.Windows;
using System.Windows.Media;

namespace WebAlvetor.ABCpdf10.Exporters
{
	internal class Style : HashableObject
	{
		protected PdfFont mFont;
		protected GraphicsStack.Snapshot mGraphicsStack;

		/// <summary>
		/// Leaves the hash unset; a derived class must set the fields and call CreateHash.
		/// </summary>
		protected Style()
		{ }

		public Style(GraphicsStack.Snapshot inGraphicsStack)
		{
			mGraphicsStack = inGraphicsStack;
			CreateHash();
		}

		public Style(GraphicsStack.Snapshot inGraphicsStack, PdfFont inFont)
		{
			mGraphicsStack = new GraphicsStack.Snapshot(inGraphicsStack);
			mFont = inFont;
			CreateHash();
		}

		public override string ToString()
		{
			// With no font, the name part is empty and the string starts with a comma.
			return string.Format("{0},{1}", mFont == null ? "" : mFont.FullName, mGraphicsStack.ToString());
		}

		public PdfFont Font
		{
			get { return mFont; }
		}

		public GraphicsStack.Snapshot GraphicsStack
		{
			get { return mGraphicsStack; }
		}

		public System.Windows.Media.Color Fill
		{
			get { return GraphicsStack.Fill.Color; }
		}

		public PdfTransparencyInfo Transparency
		{
			get { return GraphicsStack.Fill.TransparencyInfo; }
		}

		public System.Windows.Media.Color Stroke
		{
			get { return GraphicsStack.Stroke.Color; }
		}

		public RenderUtils.GeometryProxy Clip
		{
			get { return GraphicsStack.Clip != null ? GraphicsStack.Clip : null; }
		}
	}
}
