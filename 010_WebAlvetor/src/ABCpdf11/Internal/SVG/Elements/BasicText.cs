/*
 * Turns a chunk of SVG text into PDF content through the document's styled-text engine. FormatText
 * sets colour and size on the Doc, builds a markup string with GetStyleString and adds it with
 * AddTextStyled. GetStyleString uses GetRenderingMode for fill and stroke, and mLink, which
 * FindLinkElement sets, for a hyperlink wrapper. The added object's stream is then copied into the
 * PDFContent, and mBBox grows through AdjustBBox.
 */
using WebAlvetor.ABCpdf11.Internal.XmlPackage;
using System;
using System.Linq;
using System.Text;

namespace WebAlvetor.ABCpdf11.Internal.SVG.Elements
{
	internal abstract class BasicText : Graphics
	{
		protected int mAscender;
		protected string mLink;

		public BasicText(SVGElement parent, ReparsedStyles styles) : base(parent, styles) { }
		public BasicText(SVGDoc parent, ReparsedStyles styles) : base(parent, styles) { }

		/// <summary>
		/// A stroke counts only when its width is unset or above zero, so a fill with a zero-width
		/// stroke gives mode 0.
		/// </summary>
		protected int GetRenderingMode()
		{
			if (!Visible) return 3;

			Graphics.ReparsedStyles style = (Graphics.ReparsedStyles)this.mRpStyles;
			bool hasStroke = (style.Stroke != null && (style.StrokeWidth == null || style.StrokeWidth.ToPixels() > 0.0));
			bool hasFill = (style.Fill != null);
			if (hasFill && !hasStroke)
				return 0;	//Fill only
			if (!hasFill && hasStroke)
				return 1;	//Stroke only
			if (hasFill && hasStroke)
				return 2;	//Fill then stroke
			if (!hasFill && !hasStroke)
				return 3;	//Invisible
			return 0;
		}

		/// <summary>
		/// Escaping matters because the whole string goes to AddTextStyled, where unescaped text
		/// could be read as tags.
		/// </summary>
		protected string GetStyleString(TextStyle textStyle, string text)
		{
			StringBuilder sb = new StringBuilder();

			if (mLink != null)
				sb.Append("<a href=\"").Append(mLink).Append("\"> ");
			sb.Append("<Font face =\"").Append(textStyle.FontFamily).Append("\" ");
			// Any character from U+00FF upward, in the face name or in the text, turns on
			// embedding and the Unicode language.
			if (System.Text.RegularExpressions.Regex.IsMatch(textStyle.FontFamily, @"[\u00FF-\uFFFF]") || System.Text.RegularExpressions.Regex.IsMatch(text, @"[\u00FF-\uFFFF]") )
				sb.Append("embed=\"true\" language=\"Unicode\" ");
			if (mAscender >= 0) // Indicates vertical position adjust "0"
				sb.Append("ascender=0 ");
			// The size is rounded with banker's rounding: 12.5 gives 12, and 12.6 gives 13.
			sb.Append("fontsize=").Append(((int)System.Math.Round(textStyle.FontSize)).ToString()).Append("");
			if (textStyle.FontStyle != null && textStyle.FontStyle != "normal")
				sb.Append(" font-style=\"").Append(textStyle.FontStyle).Append("\"");
			sb.Append(" rendering-mode=").Append(GetRenderingMode()).Append("");
			if (textStyle.FontWeight != 400)
				sb.Append(" font-weight=\"").Append(textStyle.FontWeight).Append("\"");
			sb.Append(@" color-stroke='none' color-fill='none'");
			if (textStyle.Underline)
				sb.Append(@" underline='true'");
			if (textStyle.Strike)
				sb.Append(@" strike='true'");

			sb.Append(">");

			if (textStyle.Rotate == null)
				sb.Append((text.Clone() as string).Replace("&", "&amp;").Replace("<", "&lt;").Replace(" ", "&nbsp;"));
			else
			{
				string retString = "";
				double rotate = 0.0;
				// A new NumberFormatInfo writes '.' as the decimal separator whatever the current
				// culture.
				System.Globalization.NumberFormatInfo ni = new System.Globalization.NumberFormatInfo();
				ni.NumberDecimalDigits = 3;
				for (int i = 0; i < text.Length; i++)
				{
					// Characters past the end of Rotate reuse the last angle: "abc" with Rotate
					// [10, 20] gives runs at -10, -20 and -20.
					if (i < textStyle.Rotate.Length)
						rotate = textStyle.Rotate[i];
					string cString = text.Substring(i, 1);
					cString = cString.Replace("&", "&amp;").Replace("<", "&lt;").Replace(" ", "&nbsp;");
					retString += "<StyleRun rotate=\"" + (-rotate).ToString(ni) + "\">" + cString + "</StyleRun>";
				}
				sb.Append(retString);
			}
			sb.Append("</Font>");
			if (mLink != null)
				sb.Append("</a>");
			return sb.ToString();
		}

		/// <summary>
		/// Grows mBBox to cover the rectangle: an old box of 0,0 to 10,10 and a new one of 5,5 to
		/// 20,8 give 0,0 to 20,10. A null string leaves mBBox as it is.
		/// </summary>
		protected void AdjustBBox(string rectString)
		{
			if (rectString != null)
			{
				XRect rect = new XRect();
				rect.String = rectString;
				if (mBBox != null)
				{
					if (rect.Left > mBBox.Left)
						rect.Left = mBBox.Left;
					if (rect.Right < mBBox.Right)
						rect.Right = mBBox.Right;
					if (rect.Bottom > mBBox.Bottom)
						rect.Bottom = mBBox.Bottom;
					if (rect.Top < mBBox.Top)
						rect.Top = mBBox.Top;
				}
				mBBox = rect;
			}
		}

		protected void FormatText(PDFContent content, TextChunk chunk)
		{
			Doc doc = content.Doc;
			Graphics.ReparsedStyles style = (Graphics.ReparsedStyles)this.mRpStyles;
			if (style.Fill != null)
				doc.Color.Color = style.Fill.Color;
			else doc.Color.String = "black";
			TextStyle textStyle = chunk.TextStyle;
			doc.TextStyle.Size = textStyle.FontSize;

			// Rect.Right is widened so the text cannot wrap. Pos is set again after each rect
			// change, so the text starts at the saved position and the caret after it is kept.
			string oldPos = doc.Pos.String;
			double oldRight = doc.Rect.Right;

			//WE MUST NOT WRAP - SO ADAPT THE RECTS
			doc.Rect.Right = double.MaxValue;	//SVG spec doesn't allow wrapping
			doc.Pos.String = oldPos;
			string text = GetStyleString(textStyle, chunk.Text);
			int id = doc.AddTextStyled(text);

			oldPos = doc.Pos.String;
			doc.Rect.Right = oldRight;
			doc.Pos.String = oldPos;


			// An id of zero means nothing was added, so the text is tried once more with the
			// default font; this overwrites the chunk's FontFamily.
			if (id == 0)
			{
				textStyle.FontFamily = mDoc.SVGOptions.DefaultFont;
				text = GetStyleString(textStyle, chunk.Text);
				id = doc.AddTextStyled(text);
			}

			if (id > 0)
			{
				AdjustBBox(doc.GetInfo(id, "Rect"));	
				string txtDataStream = doc.GetInfo(id, @"Stream");
				content.AddContent(txtDataStream);
				doc.SetInfo(doc.Page, @"Detach", id);

			}
		}

		/// <summary>
		/// Takes the target of the nearest Link ancestor; with no such ancestor, mLink keeps its
		/// current value.
		/// </summary>
		protected void FindLinkElement()
		{
			for (SVGElement up = this.Parent; up != null; up = up.Parent)
			{
				if (up is Link)
				{
					mLink = (up as Link).XLink;
					break;
				}
			}
		}
	}
}
