using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using PdfSharp.Drawing;
using PdfXRect = PdfSharp.Drawing.XRect;

namespace WebAlvetor.ABCpdf12.Internal
{
	/// <summary>
	/// A piece of text in one style, or a line break.
	/// </summary>
	internal sealed class TextRun
	{
		public string Text = "";
		public double Size;
		public bool Bold;
		public bool Underline;
		public bool Break;
	}

	/// <summary>
	/// Lays text out in a rectangle: words wrap at its width, lines that do not fit in its height
	/// are left out, and the block is placed by HPos (per line) and VPos.
	/// </summary>
	internal static class TextLayout
	{
		private const string Family = "Helvetica";

		private sealed class Piece
		{
			public string Text;
			public XFont Font;
			public double Width;
			public bool Space;
		}

		private sealed class Line
		{
			public readonly List<Piece> Pieces = new List<Piece>();
			public double Height;
			public double Ascent;
			public double Width { get { return Pieces.Take(Pieces.FindLastIndex(p => !p.Space) + 1).Sum(p => p.Width); } }
		}

		/// <summary>
		/// Plain text; CR, LF and CRLF break lines.
		/// </summary>
		internal static List<TextRun> Plain(string text, double size, bool underline)
		{
			List<TextRun> runs = new List<TextRun>();
			string[] lines = Regex.Split(text ?? "", "\r\n|\r|\n");
			for (int i = 0; i < lines.Length; i++)
			{
				if (i > 0)
					runs.Add(new TextRun { Break = true, Size = size });
				runs.Add(new TextRun { Text = lines[i], Size = size, Underline = underline });
			}
			return runs;
		}

		/// <summary>
		/// Styled text in HTML-like tags: br, p, div, h1..h6, b, strong and u; other tags are
		/// skipped, entities decoded and white space collapsed as in HTML.
		/// </summary>
		internal static List<TextRun> Styled(string text, double size, bool underline)
		{
			List<TextRun> runs = new List<TextRun>();
			Stack<double> sizes = new Stack<double>();
			int bold = 0, under = underline ? 1 : 0;
			double current = size;
			bool lineEmpty = true;
			Action lineBreak = () => { runs.Add(new TextRun { Break = true, Size = current }); lineEmpty = true; };
			foreach (Match m in Regex.Matches(text ?? "", "<[^>]*>|[^<]+"))
			{
				string token = m.Value;
				if (!token.StartsWith("<"))
				{
					string words = Regex.Replace(WebUtility.HtmlDecode(token), @"\s+", " ");
					if (lineEmpty)
						words = words.TrimStart();
					if (words.Length == 0)
						continue;
					runs.Add(new TextRun { Text = words, Size = current, Bold = bold > 0, Underline = under > 0 });
					lineEmpty = false;
					continue;
				}
				Match tag = Regex.Match(token, @"^<\s*(/?)\s*([a-zA-Z0-9]+)");
				if (!tag.Success)
					continue;
				bool close = tag.Groups[1].Value == "/";
				string name = tag.Groups[2].Value.ToLowerInvariant();
				switch (name)
				{
					case "br":
						lineBreak();
						break;
					case "p":
					case "div":
						if (close || !lineEmpty)
							lineBreak();
						break;
					case "h1": case "h2": case "h3": case "h4": case "h5": case "h6":
						if (close || !lineEmpty)
							lineBreak();
						if (close)
						{
							if (sizes.Count > 0) current = sizes.Pop();
							bold = Math.Max(0, bold - 1);
						}
						else
						{
							sizes.Push(current);
							current = size * new[] { 2.0, 1.5, 1.17, 1.0, 0.83, 0.67 }[name[1] - '1'];
							bold++;
						}
						break;
					case "b":
					case "strong":
						bold = Math.Max(0, bold + (close ? -1 : 1));
						break;
					case "u":
						under = Math.Max(0, under + (close ? -1 : 1));
						break;
				}
			}
			return runs;
		}

		/// <summary>
		/// Draws the runs in the area (XGraphics coordinates, y down). Returns false when not even
		/// the first line fits.
		/// </summary>
		internal static bool Draw(XGraphics gfx, PdfXRect area, List<TextRun> runs, double hpos, double vpos, XBrush brush)
		{
			List<Line> lines = new List<Line>();
			Line line = new Line();
			lines.Add(line);
			XFont font = null;
			foreach (TextRun run in runs)
			{
				font = Font(run);
				Measure(line, font);
				if (run.Break)
				{
					line = new Line();
					lines.Add(line);
					Measure(line, font);
					continue;
				}
				foreach (string token in Regex.Split(run.Text, @"(\s+)"))
				{
					if (token.Length == 0)
						continue;
					bool space = token.Trim().Length == 0;
					double width = gfx.MeasureString(token, font).Width;
					if (!space && line.Pieces.Any(p => !p.Space) && line.Width + TrailingSpace(line) + width > area.Width)
					{
						line = new Line();
						lines.Add(line);
					}
					line.Pieces.Add(new Piece { Text = token, Font = font, Width = width, Space = space });
					Measure(line, font);
				}
			}

			// Only whole lines that fit in the height are drawn.
			int count = 0;
			double height = 0;
			while (count < lines.Count && height + lines[count].Height <= area.Height + 0.01)
				height += lines[count++].Height;
			if (count == 0)
				return false;

			double y = area.Y + (area.Height - height) * vpos;
			for (int i = 0; i < count; i++)
			{
				Line l = lines[i];
				double x = area.X + (area.Width - l.Width) * hpos;
				int last = l.Pieces.FindLastIndex(p => !p.Space);
				for (int j = 0; j <= last; j++)
				{
					Piece p = l.Pieces[j];
					if (!p.Space || p.Font.Underline)
						gfx.DrawString(p.Text, p.Font, brush, x, y + l.Ascent, XStringFormats.Default);
					x += p.Width;
				}
				y += l.Height;
			}
			return true;
		}

		private static double TrailingSpace(Line line)
		{
			return line.Pieces.Skip(line.Pieces.FindLastIndex(p => !p.Space) + 1).Sum(p => p.Width);
		}

		private static void Measure(Line line, XFont font)
		{
			line.Height = Math.Max(line.Height, font.GetHeight());
			line.Ascent = Math.Max(line.Ascent, font.Size * font.Metrics.Ascent / font.Metrics.UnitsPerEm);
		}

		private static XFont Font(TextRun run)
		{
			XFontStyleEx style = (run.Bold ? XFontStyleEx.Bold : XFontStyleEx.Regular) | (run.Underline ? XFontStyleEx.Underline : 0);
			return new XFont(Family, run.Size > 0 ? run.Size : 10, style);
		}
	}
}
