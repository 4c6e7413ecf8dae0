/*
 * Reads an SVG text element and renders it into PDF content. Read takes the x and y lengths and
 * the text style, then collects the element's text, CDATA and displayed tspan children, in
 * document order, into mTextContents. ToPDF draws those contents into a sub-content, shifts it
 * according to the text anchor, flips the y axis, and adds it to the output.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using WebAlvetor.ABCpdf7;
using WebAlvetor.ABCpdf7.SVG;
using WebAlvetor.ABCpdf7.SVG.Attributes;

namespace WebAlvetor.ABCpdf7.SVG.Elements
{
	internal class Text : BasicText
	{
		protected TextStyle mTextStyle;
		public TextStyle TextStyle { get { return mTextStyle; } }

		protected LengthAttribute mX = new LengthAttribute(0);
		protected LengthAttribute mY = new LengthAttribute(0);
		protected List<Object> mTextContents = new List<Object>();

		public Text(SVGElement parent)
			: base(parent)
		{
			mElementType = "text";
			// Read runs after mElementType is set, then FindLinkElement runs on the state that
			// Read has filled in.
			Read();
			FindLinkElement();
		}

		public override void Read()
		{
			base.Read();
			// ReadLevel here is paired with ReleaseLevel at the end of Read, so the attribute
			// level is released only after all children have been read.
			mDoc.Attributes.ReadLevel(mReader);
			mTextStyle = new TextStyle(mReader, this);
			string x = mReader.GetAttribute("x");
			if (x != null)
			{
				mX = LengthAttribute.Parse(x);
			}
			string y = mReader.GetAttribute("y");
			if (y != null)
			{
				mY = LengthAttribute.Parse(y);
			}
			// Moves the reader back from the attributes to the element node, so that
			// IsEmptyElement and LocalName describe the text element itself.
			mReader.MoveToElement();
			mReader.MoveToContent();
			bool isEmpty = mReader.IsEmptyElement;
			string elementName = mReader.LocalName;
			// Stops at the first end tag with this element's name, so a nested element of the same
			// name would end this loop early; an empty element adds no contents.
			while (!isEmpty && mReader.Read() && !(mReader.LocalName == elementName && mReader.NodeType == XmlNodeType.EndElement))
			{
				if (mReader.NodeType == XmlNodeType.CDATA || mReader.NodeType == XmlNodeType.Text)
				{
					TextChunk chunk = new TextChunk(mReader.Value, mTextStyle);
					mTextContents.Add(chunk);
				}
				else if (mReader.LocalName == "tspan")
				{
					TextSpan span = new TextSpan(mDoc, mAscender);
					if (span.Displayed)
					{
						mTextContents.Add(span);
					}
				}
			}
			mDoc.Attributes.ReleaseLevel();
		}

		public override void ToPDF(PDFContent content, SVGParams p)
		{
			double x = 0, y = 0;
			if (mX != null)
			{
				x = mX.ToPixels(p.BBox.Width);
			}
			if (mY != null)
			{
				y = mY.ToPixels(p.BBox.Height);
			}

			content.SaveState();

			PDFContent parent = content.CreateSubContent();
			parent.Doc.Pos.X = x;
			// SVG measures y downward, so y is subtracted from the media box height.
			parent.Doc.Pos.Y = parent.Doc.MediaBox.Height - y;

			for (int i = 0; i < mTextContents.Count; i++)
			{
				if (mTextContents[i] is TextChunk)
				{
					TextChunk chunk = mTextContents[i] as TextChunk;
					parent.SaveState();
					FormatText(parent, chunk);
					parent.RestoreState();
				}
				else if (mTextContents[i] is TextSpan)
				{
					TextSpan span = mTextContents[i] as TextSpan;
					parent.SaveState();
					span.Style.SetFillStyle(parent);
					span.ToPDF(parent, p);
					parent.RestoreState();
					// The span's box is read after ToPDF has run on it; a span with no box leaves
					// this box unchanged.
					if (span.BBox != null)
					{
						AdjustBBox(span.BBox.String);
					}
				}
			}

			parent.RestoreState();

			// The offset is w/2 for "middle" and w for "end". With w = 40, middle shifts by 20 and
			// end shifts by 40; any other anchor gives 0.
			double w = x - content.Doc.Pos.X;
			double offset = 0;

			if (mTextStyle.TextAnchor == "middle")
			{
				offset = w / 2;
			}
			if (mTextStyle.TextAnchor == "end")
			{
				offset = w;
			}
			SetStyle(content);

			// The matrix (1, 0, 0, -1) flips the y axis, and the translation adds the anchor
			// offset in x and the box height in y.
			content.Transform(1, 0, 0, -1, offset, p.BBox.Height);
			content.AddContent(parent);
		}
	}
}
