/*
 * Builds a PDF content stream as text, one operator per call, with CRLF line ends and numbers
 * written in invariant culture with at most five decimals. Alongside the text it collects
 * graphics-state entries (alpha, blend mode, soft mask) and gradient shading patterns, each under
 * a generated name. Repeated alpha and blend values reuse one entry. AddToDoc must run last: it
 * makes sure a page exists, writes each collected resource onto that page under its name, then
 * stores the accumulated text as the stream of a new frame object. Sub-contents share the resource
 * tables and name counters but keep their own text, so AddContent can splice them back.
 */
using System;
using System.Globalization;
using System.Text;
using System.Collections.Generic;
using WebAlvetor.ABCpdf11.Internal.SVG.Elements;
using WebAlvetor.ABCpdf11.Atoms;
using WebAlvetor.FlashEngine;

namespace WebAlvetor.ABCpdf11.Internal.SVG
{
	internal sealed class PDFContent
	{
		/// <summary>
		/// Every non-null field becomes one dictionary entry. BM gets a leading slash so it is
		/// written as a PDF name; ca, CA and SMask are inserted exactly as given. Name is the
		/// resource key that "gs" operators refer to.
		/// </summary>
		private sealed class ExtGState
		{
			public string ca;
			public string CA;
			public string BM;
			public string SMask;
			public string Name = "";
			/// <summary>
			/// For example, a state with only ca set to "0.5" yields "&lt;&lt;/Type /ExtGState /ca
			/// 0.5&gt;&gt;".
			/// </summary>
			public string PdfObject
			{
				get
				{
					StringBuilder builder = new StringBuilder("<</Type /ExtGState");
					if (ca != null)
						builder.Append(" /ca ").Append(ca);
					if (CA != null)
						builder.Append(" /CA ").Append(CA);
					if (BM != null)
						builder.Append(" /BM /").Append(BM);
					if (SMask != null)
						builder.Append(" /SMask ").Append(SMask);
					builder.Append(">>");
					return builder.ToString();
				}
			}
		}

		/// <summary>
		/// Name is the key under the page's Pattern resources; PdfObject is the full pattern
		/// dictionary text that WritePatterns adds as a new object.
		/// </summary>
		private sealed class Pattern
		{
			public string Name = "";
			public string PdfObject = "";
		}

		public enum LineCap
		{
			Butt,
			Round,
			ProjectingSquare
		}

		public enum LineJoin
		{
			Miter,
			Round,
			Bevel
		}

		/// <summary>
		/// The declaration order gives values 0 to 7, which SetTextRenderingMode writes directly as
		/// the Tr operand, so reordering members changes the output.
		/// </summary>
		public enum TextRenderingMode
		{
			FillText,
			StrokeText,
			FillThenStrokeText,
			Invisible,
			FillTextAndAddForClipping,
			StrokeTextAndAddForClipping,
			FillThenStrokeTextAndAddForClipping,
			AddForClipping
		}

		/// <summary>
		/// Next candidate numbers for GS and pattern names. They live in a separate object so that
		/// clones from CreateSubContent share the same instance and do not hand out duplicate
		/// names.
		/// </summary>
		private sealed class Resources
		{
			public int mGSNumber;
			public int mPatternNumber;
		}

		/// <summary>
		/// Up to five fractional digits with trailing zeros dropped: 1.234567 becomes "1.23457" and
		/// 2.0 becomes "2". FloatDigits matches this when alpha keys are rounded.
		/// </summary>
		private const string FloatFormat = "0.#####";
		private const int FloatDigits = 5;

		private readonly Doc mDoc;
		private readonly Resources mResources = new Resources();
		private StringBuilder mContents = new StringBuilder();

		/// <summary>
		/// Keyed by alpha rounded to FloatDigits, so equal rounded values share one state.
		/// </summary>
		private readonly SortedDictionary<double, ExtGState> mStrokeExtGStates = new SortedDictionary<double, ExtGState>();
		private readonly SortedDictionary<double, ExtGState> mNonStrokeExtGStates = new SortedDictionary<double, ExtGState>();
		private readonly Dictionary<string, ExtGState> mBlendModeExtGStates = new Dictionary<string, ExtGState>();
		/// <summary>
		/// Soft-mask states, one per SetShading call that needs a mask; they are never
		/// deduplicated.
		/// </summary>
		private readonly List<ExtGState> mExtGStates = new List<ExtGState>();
		private readonly List<Pattern> mPatterns = new List<Pattern>();

		public PDFContent(Doc theDoc)
		{
			mDoc = theDoc;
		}

		public Doc Doc
		{
			get { return mDoc; }
		}

		/// <summary>
		/// Invariant culture keeps the decimal separator a period whatever the thread culture is,
		/// as PDF number syntax requires.
		/// </summary>
		private static IFormatProvider FormatProvider
		{
			get
			{
				return NumberFormatInfo.InvariantInfo;
			}
		}
		/// <summary>
		/// MemberwiseClone copies references, so the clone shares mDoc, mResources and every
		/// resource collection; only the text buffer is new. States registered through the clone
		/// are therefore written by the parent's AddToDoc.
		/// </summary>
		public PDFContent CreateSubContent()
		{
			PDFContent aSubContent = (PDFContent)MemberwiseClone();
			aSubContent.mContents = new StringBuilder();
			return aSubContent;
		}
		public void Move(double x, double y)
		{
			this.mContents.AppendFormat(FormatProvider, "{0:0.#####} {1:0.#####} m\r\n", x, y);
		}
		public void Line(double x, double y)
		{
			this.mContents.AppendFormat(FormatProvider, "{0:0.#####} {1:0.#####} l\r\n", x, y);
		}
		public void Rect(double x, double y, double w, double h)
		{
			this.mContents.AppendFormat(FormatProvider, "{0:0.#####} {1:0.#####} {2:0.#####} {3:0.#####} re\r\n", x, y, w, h);
		}
		public void Bezier(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			this.mContents.AppendFormat(FormatProvider, "{0:0.#####} {1:0.#####} {2:0.#####} {3:0.#####} {4:0.#####} {5:0.#####} c\r\n", x1, y1, x2, y2, x3, y3);
		}
		public void Close()
		{
			this.mContents.Append("h\r\n");
		}
		public void PaintNoOp()
		{
			this.mContents.Append("n\r\n");
		}
		public void Stroke()
		{
			this.mContents.Append("S\r\n");
		}
		public void Fill()
		{
			this.mContents.Append("f\r\n");
		}
		public void FillEvenOddRule()
		{
			this.mContents.Append("f*\r\n");
		}
		public void FillThenStroke()
		{
			this.mContents.Append("B\r\n");
		}
		public void FillThenStrokeEvenOddRule()
		{
			this.mContents.Append("B*\r\n");
		}
		public void Clip()
		{
			// "W n" makes the current path the clip and ends it without painting it.
			this.mContents.Append("W n\r\n");
		}
		public void ClipEvenOddRule()
		{
			this.mContents.Append("W* n\r\n");
		}
		public void SaveState()
		{
			this.mContents.Append("q\r\n");
		}
		public void RestoreState()
		{
			this.mContents.Append("Q\r\n");
		}
		public void SetLineWidth(double v)
		{
			this.mContents.AppendFormat(FormatProvider, "{0:0.#####} w\r\n", v);
		}
		public void SetLineCap(int v)
		{
			this.mContents.AppendFormat(FormatProvider, "{0} J\r\n", v);
		}
		/// <summary>
		/// Any string other than these three, including null, emits nothing and leaves the cap
		/// unchanged. The numbers follow LineCap's order.
		/// </summary>
		public void SetLineCap(string v)
		{
			switch (v)
			{
				case "butt":
					SetLineCap(0);
					break;
				case "round":
					SetLineCap(1);
					break;
				case "square":
					SetLineCap(2);
					break;
			}
		}
		public void SetLineJoin(int v)
		{
			this.mContents.AppendFormat(FormatProvider, "{0} j\r\n", v);
		}
		public void SetLineJoin(string v)
		{
			switch (v)
			{
				case "miter":
					SetLineJoin(0);
					break;
				case "round":
					SetLineJoin(1);
					break;
				case "bevel":
					SetLineJoin(2);
					break;
			}
		}
		public void SetMiterLimit(double v)
		{
			this.mContents.AppendFormat(FormatProvider, "{0:0.#####} M\r\n", v);
		}
		/// <summary>
		/// The pattern is inserted verbatim, in the form "[array] phase".
		/// </summary>
		public void LineDash(string dashPattern)
		{
			this.mContents.Append(dashPattern).Append(" d\r\n");
		}
		/// <summary>
		/// Lengths are converted to pixels and joined. For example, 5 px and 3 px with offset 2
		/// produce "[5 3] 2 d". If the lengths sum to zero, or the array is empty, nothing is
		/// written and the current dash stays in effect.
		/// </summary>
		public void LineDash(Attributes.LengthAttribute[] dashArray, Attributes.LengthAttribute dashOffset)
		{
			StringBuilder dashPattern = new StringBuilder("[");
			double dashTotal = 0.0;
			for (int index = 0; index < dashArray.Length; ++index)
			{
				if (index > 0)
					dashPattern.Append(" ");
				double d = dashArray[index].ToPixels();
				dashPattern.Append(d.ToString(FloatFormat, FormatProvider));
				dashTotal += d;
			}
			if (dashTotal > 0.0)
			{
				dashPattern.Append("] ");
				dashPattern.Append(dashOffset.ToPixels().ToString(FloatFormat, FormatProvider));
				LineDash(dashPattern.ToString());
			}
		}
		public void SetGrayStrokeColor(double w)
		{
			this.mContents.AppendFormat(FormatProvider, "{0:0.#####} G\r\n", w);
		}
		public void SetGrayNonStrokeColor(double w)
		{
			this.mContents.AppendFormat(FormatProvider, "{0:0.#####} g\r\n", w);
		}
		public void SetRGBStrokeColor(double r, double g, double b)
		{
			this.mContents.AppendFormat(FormatProvider, "{0:0.#####} {1:0.#####} {2:0.#####} RG\r\n", r, g, b);
		}
		public void SetRGBNonStrokeColor(double r, double g, double b)
		{
			this.mContents.AppendFormat(FormatProvider, "{0:0.#####} {1:0.#####} {2:0.#####} rg\r\n", r, g, b);
		}
		public void SetCMYKStrokeColor(double c, double m, double y, double k)
		{
			this.mContents.AppendFormat(FormatProvider, "{0:0.#####} {1:0.#####} {2:0.#####} {3:0.#####} K\r\n", c, m, y, k);
		}
		public void SetCMYKNonStrokeColor(double c, double m, double y, double k)
		{
			this.mContents.AppendFormat(FormatProvider, "{0:0.#####} {1:0.#####} {2:0.#####} {3:0.#####} k\r\n", c, m, y, k);
		}
		public void Transform(double a, double b, double c, double d, double h, double v)
		{
			this.mContents.AppendFormat(FormatProvider, "{0:0.#####} {1:0.#####} {2:0.#####} {3:0.#####} {4:0.#####} {5:0.#####} cm\r\n", a, b, c, d, h, v);
		}
		/// <summary>
		/// The matrix text is inserted verbatim and must already hold six operands.
		/// </summary>
		public void Transform(string matrix)
		{
			this.mContents.Append(matrix).Append(" cm\r\n");
		}
		/// <summary>
		/// Matrix00 to Matrix21 map in order onto the a b c d e f operands of cm.
		/// </summary>
		public void Transform(MatrixD m)
		{
			this.mContents.AppendFormat(FormatProvider, "{0:0.#####} {1:0.#####} {2:0.#####} {3:0.#####} {4:0.#####} {5:0.#####} cm\r\n", m.Matrix00, m.Matrix01, m.Matrix10, m.Matrix11, m.Matrix20, m.Matrix21);
		}
		/// <summary>
		/// Approximates an elliptical arc from start to end (degrees) with seven cubic Béziers
		/// between eight points sampled on the unrotated ellipse. The points are then rotated by
		/// angle and moved to (cx, cy). When inMove is false, the current point must already be at
		/// the arc's start.
		/// </summary>
		public void Arc(double start, double end, double cx, double cy, double rx, double ry, double angle, bool inMove)
		{
			angle *= Math.PI / 180;
			start *= Math.PI / 180;
			end *= Math.PI / 180;

			const int points = 8;
			// 22 slots: sampled points sit at indices 0, 3, … 21, with two control points between
			// each pair.
			double[] x = new double[3 * (points - 1) + 1];
			double[] y = new double[3 * (points - 1) + 1];
			double t = (end - start) / (points - 1);
			// This equals 4/3·tan(t/4), the usual handle-length factor for a Bézier spanning angle
			// t. For a 90° arc, t = 0.2244 rad and al ≈ 0.0749.
			double al = 4.0 * (1.0 - Math.Cos(t / 2.0)) / (3.0 * Math.Sin(t / 2.0));

			double c, s, a, hX;
			int i, j;

			for (i = 0; i < points; ++i)
			{
				j = i * 3;
				c = Math.Cos(i * t + start);
				s = Math.Sin(i * t + start);
				x[j] = rx * c;
				y[j] = ry * s;
				// (−rx·sin, ry·cos) is the tangent of the ellipse. The outgoing control point is
				// the point plus al times the tangent; the incoming control point is the point
				// minus it.
				s *= al * rx;
				c *= al * ry;

				// These guards leave the last point without an outgoing control and the first
				// without an incoming one.
				if (j + 1 < x.Length)
					x[j + 1] = x[j] - s;
				if (j + 1 < y.Length)
					y[j + 1] = y[j] + c;
				if (j > 0)
					x[j - 1] = x[j] + s;
				if (j > 0)
					y[j - 1] = y[j] - c;
			}

			c = Math.Cos(angle);
			s = Math.Sin(angle);
			// Rotates each point and control about the origin by angle, then translates it to the
			// centre.
			for (i = 0; i < x.Length; ++i)
			{
				a = x[i] * c - y[i] * s + cx;
				hX = x[i] * s + y[i] * c + cy;
				x[i] = a;
				y[i] = hX;
			}

			if (inMove)
				Move(x[0], y[0]);
			// Segment i uses controls j+1 and j+2 and ends at j+3, continuing from the previous
			// endpoint.
			for (i = 0; i < points - 1; ++i)
			{
				j = i * 3;
				Bezier(x[j + 1], y[j + 1], x[j + 2], y[j + 2], x[j + 3], y[j + 3]);
			}
		}

	
		/// <summary>
		/// Only the text is copied; resources registered by a sub-content already sit in the shared
		/// tables.
		/// </summary>
		public void AddContent(PDFContent theContent)
		{
			mContents.Append(theContent.mContents.ToString());
		}

		/// <summary>
		/// A missing CRLF is added so that the next operator starts on a new line; an empty string
		/// adds nothing.
		/// </summary>
		public void AddContent(string theContent)
		{
			mContents.Append(theContent);
			if ((theContent.Length > 0) && !theContent.EndsWith("\r\n", StringComparison.Ordinal))
				mContents.Append("\r\n");
		}

		/// <summary>
		/// When the page lookup of the name's reference gives 0, the state's dictionary is added as
		/// a new object and its ID is stored under that name. A name already present is left as it
		/// is.
		/// </summary>
		private void WriteGStates(IEnumerable<ExtGState> enumerable)
		{
			foreach (ExtGState state in enumerable)
			{
				string gsInfo = "/Resources*/ExtGState*/" + state.Name + ":Ref";
				if (mDoc.GetInfoInt(mDoc.Page, gsInfo) == 0)
				{
					int gs = mDoc.AddObject(state.PdfObject);
					mDoc.SetInfo(mDoc.Page, gsInfo, gs);
				}
			}
		}

		private void WritePatterns(IEnumerable<Pattern> enumerable)
		{
			foreach (Pattern pattern in enumerable)
			{
				string patInfo = "/Resources*/Pattern*/" + pattern.Name + ":Ref";
				if (mDoc.GetInfoInt(mDoc.Page, patInfo) == 0)
				{
					int pat = mDoc.AddObject(pattern.PdfObject);
					mDoc.SetInfo(mDoc.Page, patInfo, pat);
				}
			}
		}

		/// <summary>
		/// GC.KeepAlive keeps mDoc reachable until the call on its inner object has returned.
		/// </summary>
		private void SetPageBlendingModeToRgb()
		{
			XUtils.SetTransparencyGroupToDeviceRGB(mDoc.mDoc, mDoc.Page);
			GC.KeepAlive(mDoc);
		}

		/// <summary>
		/// A page must exist before resources can be attached to mDoc.Page, and the resources are
		/// written before the stream that refers to them by name.
		/// </summary>
		public void AddToDoc()
		{
			if (mDoc.PageCount == 0)
				mDoc.Page = mDoc.AddPage();

			SetPageBlendingModeToRgb();

			WriteGStates(mNonStrokeExtGStates.Values);
			WriteGStates(mStrokeExtGStates.Values);
			WriteGStates(mBlendModeExtGStates.Values);
			WriteGStates(mExtGStates);
			WritePatterns(mPatterns);

			int frame = mDoc.FrameRect();
			mDoc.SetInfo(frame, "stream", mContents.ToString());
		}
		/// <summary>
		/// Rounding lets near-equal values share one state: 0.4999999 becomes 0.5. On a first call,
		/// 1.0 creates and emits nothing, because no earlier alpha needs undoing. Once any state
		/// exists, 1.0 gets its own state so it can restore full opacity.
		/// </summary>
		public void SetNonStrokeAlpha(double ca)
		{
			ca = Math.Round(ca, FloatDigits);
			ExtGState state;
			if (!mNonStrokeExtGStates.TryGetValue(ca, out state))
			{
				if ((mNonStrokeExtGStates.Count > 0) || (ca < 1.0))
				{
					state = new ExtGState();
					state.Name = GetNextGSName();
					state.ca = ca.ToString(FloatFormat, FormatProvider);
					mNonStrokeExtGStates.Add(ca, state);
				}
			}
			if (state != null)
				mContents.Append("/").Append(state.Name).Append(" gs\r\n");
		}
		/// <summary>
		/// Same scheme as SetNonStrokeAlpha, but it sets CA for stroking operations.
		/// </summary>
		public void SetStrokeAlpha(double CA)
		{
			CA = Math.Round(CA, FloatDigits);
			ExtGState state;
			if (!mStrokeExtGStates.TryGetValue(CA, out state))
			{
				if ((mStrokeExtGStates.Count > 0) || (CA < 1.0))
				{
					state = new ExtGState();
					state.Name = GetNextGSName();
					state.CA = CA.ToString(FloatFormat, FormatProvider);
					mStrokeExtGStates.Add(CA, state);
				}
			}
			if (state != null)
				mContents.Append("/").Append(state.Name).Append(" gs\r\n");
		}
		/// <summary>
		/// "Normal" is skipped until some other mode has been used. The mode is written as a PDF
		/// name, for example "Multiply". A null mode makes the dictionary lookup throw.
		/// </summary>
		public void SetBlendMode(string blendMode)
		{
			ExtGState state;
			if (!mBlendModeExtGStates.TryGetValue(blendMode, out state))
			{
				if ((mBlendModeExtGStates.Count > 0) || (blendMode != "Normal"))
				{
					state = new ExtGState();
					state.Name = GetNextGSName();
					state.BM = blendMode;
					mBlendModeExtGStates.Add(blendMode, state);
				}
			}
			if (state != null)
				mContents.Append("/").Append(state.Name).Append(" gs\r\n");
		}

		/// <summary>
		/// Probes upward from the shared counter until the page has no ExtGState of that name. For
		/// example, with the counter at 0 and GS0 and GS1 on the page, it returns "GS2" and sets
		/// the counter to 3. The counter keeps names unique before AddToDoc writes them.
		/// </summary>
		private string GetNextGSName()
		{
			int nextGS = mResources.mGSNumber;
			for (; ; )
			{
				string gsName = "GS" + nextGS.ToString(FormatProvider);
				string gsInfo = mDoc.GetInfo(mDoc.Page, "/Resources*/ExtGState*/" + gsName);
				if (gsInfo == "")
				{
					mResources.mGSNumber = nextGS + 1;
					return gsName;
				}
				nextGS++;
			}
		}

		/// <summary>
		/// Same probing as GetNextGSName, with the "sh" prefix and the page's Pattern resources.
		/// </summary>
		private string GetNextPatternName()
		{
			int nextPattern = mResources.mPatternNumber;
			for (; ; )
			{
				string patName = "sh" + nextPattern.ToString(FormatProvider);
				if (mDoc.GetInfo(mDoc.Page, "/Resources*/Pattern*/" + patName) == "")
				{
					mResources.mPatternNumber = nextPattern + 1;
					return patName;
				}
				nextPattern++;
			}
		}

		public void SetRenderingIntent(string intent)
		{
			mContents.Append("/").Append(intent).Append(" ri\r\n");
		}

		/// <summary>
		/// Maps the given ID through its "XObject" info to the object ID, then looks up the key in
		/// the page's XObject dictionary that refers to that ID. If no key matches, no Do is
		/// emitted. Int32.Parse throws if the info is not an integer.
		/// </summary>
		public void DoImage(int imageID)
		{
			imageID = Int32.Parse(mDoc.GetInfo(imageID, "XObject"), NumberFormatInfo.InvariantInfo);

			string dict = mDoc.GetInfo(mDoc.Page, "/Resources*/XObject*");
			string imageName = "";
			DictAtom dictAtom = Atom.FromString(dict) as DictAtom;
			if (dictAtom != null)
			{
				foreach (KeyValuePair<string, Atom> entry in dictAtom)
				{
					RefAtom refAtom = entry.Value as RefAtom;
					if ((refAtom != null) &&
						(refAtom.ID == imageID))
					{
						imageName = entry.Key;
						break;
					}
				}
			}
			if (imageName != "")
				mContents.Append("/").Append(imageName).Append(" Do\r\n");
		}
		public void BeginText()
		{
			mContents.Append("BT\r\n");
		}
		public void EndText()
		{
			mContents.Append("ET\r\n");
		}
		public void SetTextRenderingMode(TextRenderingMode mode)
		{
			// "D" writes the enum's number, so StrokeText gives "1 Tr".
			mContents.AppendFormat(FormatProvider, "{0:D} Tr\r\n", mode);
		}
		public void SetCharacterSpacing(double tc)
		{
			mContents.AppendFormat(FormatProvider, "{0:0.#####} Tc\r\n", tc);
		}
		public void SetWordSpacing(double tw)
		{
			mContents.AppendFormat(FormatProvider, "{0:0.#####} Tw\r\n", tw);
		}
		public void SetHorizontalScaling(double th)
		{
			mContents.AppendFormat(FormatProvider, "{0:0.#####} Tz\r\n", th);
		}
		public void SetTextLeading(double tl)
		{
			mContents.AppendFormat(FormatProvider, "{0:0.#####} TL\r\n", tl);
		}
		public void SetTextRise(double ts)
		{
			mContents.AppendFormat(FormatProvider, "{0:0.#####} Ts\r\n", ts);
		}
		/// <summary>
		/// The text is placed between the parentheses as given, with no escaping done here.
		/// </summary>
		public void ShowTextString(string text)
		{
			mContents.AppendFormat("({0}) Tj\r\n", text);
		}
		/// <summary>
		/// Reuses the key of any page Font entry that already refers to fontID. Otherwise it adds
		/// "Fabc" plus the ID and writes the whole dictionary back. For example, ID 12 at size 10.5
		/// gives "/Fabc12 10.5 Tf".
		/// </summary>
		public void SetFont(int fontID, double fontSize)
		{
			string dict = mDoc.GetInfo(mDoc.Page, "/Resources*/Font*");
			string fontName = "";
			DictAtom dictAtom = Atom.FromString(dict) as DictAtom;
			if (dictAtom != null)
			{
				foreach (KeyValuePair<string, Atom> entry in dictAtom)
				{
					RefAtom refAtom = entry.Value as RefAtom;
					if ((refAtom != null) &&
						(refAtom.ID == fontID))
					{
						fontName = entry.Key;
						break;
					}
				}
			}
			if (fontName == "")
			{
				if (dictAtom == null)
					dictAtom = new DictAtom();
				RefAtom refAtom = new RefAtom();
				refAtom.ID = fontID;
				fontName = "Fabc" + fontID.ToString(FormatProvider);
				dictAtom.Add(fontName, refAtom);
				mDoc.SetInfo(mDoc.Page, "/Resources*/Font", dictAtom.ToString());
			}
			mContents.AppendFormat(FormatProvider, "/{0} {1:0.#####} Tf\r\n", fontName, fontSize);
		}
		/// <summary>
		/// Tm replaces the text matrix and line matrix outright rather than concatenating.
		/// </summary>
		public void SetTextMatrix(double a, double b, double c, double d, double e, double f)
		{
			mContents.AppendFormat(FormatProvider, "{0:0.#####} {1:0.#####} {2:0.#####} {3:0.#####} {4:0.#####} {5:0.#####} Tm\r\n", a, b, c, d, e, f);
		}
		/// <summary>
		/// Moves down by the leading set with SetTextLeading.
		/// </summary>
		public void NextLine()
		{
			mContents.Append("T*\r\n");
		}
		public void TextMove(double tx, double ty)
		{
			mContents.AppendFormat(FormatProvider, "{0:0.#####} {1:0.#####} Td\r\n", tx, ty);
		}
		/// <summary>
		/// Returns false when no pattern can be built (one or zero stops, or an unsupported
		/// gradient type); outColor and outOpacity then carry any single stop. It also returns
		/// false when the uniform opacity is exactly 0. On input, a true hasSMask stops
		/// GetPatternDict from building a mask; on output it tells whether a mask was set here. A
		/// negative outOpacity sets no alpha.
		/// </summary>
		public bool SetShading(Gradient gradient, bool stroke, ref bool hasSMask,
			out Attributes.ColorAttribute outColor, out double outOpacity)
		{
			string outOpacityPatternDict;
			string patternDict = GetPatternDict(gradient, !hasSMask, out outOpacityPatternDict,
				out outColor, out outOpacity);
			if (patternDict == null)
			{
				hasSMask = false;
				return false;
			}

			// Mask path: a DeviceGray transparency-group form covering the target box is filled
			// with the opacity pattern and becomes a luminosity soft mask. /BC [1] makes the area
			// outside the group fully opaque. This pattern name comes straight from the counter
			// without probing, and it is stored in the form's resources, not the page's.
			if (outOpacityPatternDict != null)
			{
				int pat = mDoc.AddObject(outOpacityPatternDict);
				string patName = "sh" + mResources.mPatternNumber.ToString(FormatProvider);
				++mResources.mPatternNumber;
				XRect bbox = gradient.TargetBBox;
				int frm = mDoc.AddObject("<</Type /XObject /Subtype /Form /Group <</Type /Group /S /Transparency /CS /DeviceGray /I true>>>>stream\nendstream\n");
				mDoc.SetInfo(frm, "/BBox:Rect", bbox.String);
				mDoc.SetInfo(frm, "/Resources*/Pattern*/" + patName + ":Ref", pat);
				string rectStream = string.Format(FormatProvider, "/Pattern cs /{0} scn\r\n{1:0.#####} {2:0.#####} {3:0.#####} {4:0.#####} re\r\nf\r\n", patName, bbox.Left, bbox.Bottom, bbox.Width, bbox.Height);
				mDoc.SetInfo(frm, "stream", rectStream);
				ExtGState extState = new ExtGState();
				extState.Name = GetNextGSName();
				extState.SMask = string.Format(FormatProvider, "<</Type /Mask /S /Luminosity /BC [1] /G {0} 0 R>>", frm);
				mExtGStates.Add(extState);
				mContents.Append("/").Append(extState.Name).Append(" gs\r\n");
				hasSMask = true;
			}
			else
			{
				hasSMask = false;
				if (outOpacity > 0)
				{
					if (stroke)
						SetStrokeAlpha(outOpacity);
					else
						SetNonStrokeAlpha(outOpacity);
				}
				else if (outOpacity == 0)
					return false;
			}

			// The pattern object itself is written later by AddToDoc. Stroking uses CS/SCN;
			// filling uses cs/scn.
			Pattern pattern = new Pattern();
			pattern.Name = GetNextPatternName();
			pattern.PdfObject = patternDict;
			mPatterns.Add(pattern);

			if (stroke)
				mContents.Append("/Pattern CS /").Append(pattern.Name).Append(" SCN\r\n");
			else
				mContents.Append("/Pattern cs /").Append(pattern.Name).Append(" scn\r\n");
			return true;
		}

		/// <summary>
		/// Builds a pattern whose shading stitches linear colour ramps between consecutive stops
		/// with increasing offsets. Stops at equal offsets add no ramp, which gives a hard edge. An
		/// outOpacity of -1 means the opacity is varying or unspecified; 0 or more means one
		/// uniform value.
		/// </summary>
		private static string GetPatternDict(Gradient gradient, bool allowSMask,
			out string outOpacityPatternDict,
			out Attributes.ColorAttribute outColor, out double outOpacity)
		{
			List<GradientStop> stops = gradient.GetUpdatedStops();
			// A single stop yields no pattern; its colour and opacity let the caller paint a solid
			// colour instead.
			if (stops.Count == 1)
			{
				outColor = stops[0].Color;
				outOpacity = stops[0].Opacity;
				outOpacityPatternDict = null;
				return null;
			}

			outColor = null;
			outOpacity = -1;
			outOpacityPatternDict = null;
			if (stops.Count <= 1)
				return null;

			MatrixD matrix = gradient.TransformMatrix;

			StringBuilder patternDict = new StringBuilder();
			patternDict.AppendFormat(FormatProvider, "<</Type /Pattern /PatternType 2 /Matrix [{0:0.#####} {1:0.#####} {2:0.#####} {3:0.#####} {4:0.#####} {5:0.#####}] /Shading <</ColorSpace /DeviceRGB", matrix.Matrix00, matrix.Matrix01, matrix.Matrix10, matrix.Matrix11, matrix.Matrix20, matrix.Matrix21);
			// The text between common and after (shading type, coordinates, bounds and encode) is
			// copied into the opacity pattern so both share the same geometry.
			int common = patternDict.Length;
			if (gradient is LinearGradient)
			{
				LinearGradient linear = gradient as LinearGradient;
				patternDict.AppendFormat(FormatProvider, " /ShadingType 2 /Coords [{0:0.#####} {1:0.#####} {2:0.#####} {3:0.#####}]", linear.x1, linear.y1, linear.x2, linear.y2);
			}
			else if (gradient is RadialGradient)
			{
				RadialGradient radial = gradient as RadialGradient;
				// The focal point with radius 0 is the start circle; (cx, cy, r) is the end
				// circle.
				patternDict.AppendFormat(FormatProvider, " /ShadingType 3 /Coords [{0:0.#####} {1:0.#####} {2} {3:0.#####} {4:0.#####} {5:0.#####}]", radial.fx, radial.fy, 0, radial.cx, radial.cy, radial.r);
			}
			else
				return null;

			patternDict.Append(" /Function <</Domain [0 1] /FunctionType 3 /Bounds [");
			int boundsStart = patternDict.Length;
			// For offsets 0, 0.3, 0.3, 1, stop 1 is skipped because it does not lie before the
			// next offset, and stop 2 gives Bounds [0.3]. Encode then becomes [0 1 0 1], one pair
			// per ramp.
			for (int index = 1; index < (stops.Count - 1); ++index)
			{
				if ((stops[index].Offset > stops[0].Offset) && (stops[index].Offset < stops[index + 1].Offset))
				{
					if (patternDict.Length > boundsStart)
						patternDict.Append(" ");
					patternDict.Append(stops[index].Offset.ToString(FloatFormat, FormatProvider));
				}
			}
			patternDict.Append("] /Encode [");
			for (int index = 0; index < (stops.Count - 1); ++index)
			{
				if (stops[index].Offset < stops[index + 1].Offset)
					patternDict.Append((stops[index].Offset > stops[0].Offset) ? " 0 1" : "0 1");
			}
			patternDict.Append("] /Functions [");

			int after = patternDict.Length;

			// outOpacity starts from the last stop. A stop with a different opacity sets needSMask
			// when both values are 0 or more. If the last stop's opacity is negative
			// (unspecified), the differing value is adopted instead. For example, opacities 1 and
			// 0.5 need a mask.
			bool needSMask = !allowSMask;
			outOpacity = stops[stops.Count - 1].Opacity;
			for (int index = 0; index < (stops.Count - 1); ++index)
			{
				if (stops[index].Offset < stops[index + 1].Offset)
				{
					if (!needSMask && (stops[index].Opacity != outOpacity))
					{
						if (outOpacity >= 0)
							needSMask = (stops[index].Opacity >= 0);
						else
							outOpacity = stops[index].Opacity;
					}
					if (index > 0)
						patternDict.Append(" ");
					Attributes.ColorAttribute startColor = stops[index].Color;
					Attributes.ColorAttribute endColor = stops[index + 1].Color;
					patternDict.AppendFormat(FormatProvider, "<</FunctionType 2 /Domain [0 1] /N 1 /C0 [{0:0.#####} {1:0.#####} {2:0.#####}] /C1 [{3:0.#####} {4:0.#####} {5:0.#####}]>>", startColor.Red, startColor.Green, startColor.Blue, endColor.Red, endColor.Green, endColor.Blue);
				}
			}
			patternDict.Append("]>>>>>>");
			string result = patternDict.ToString();
			// Without a mask, outOpacity carries the uniform value that the caller applies as ca
			// or CA.
			if (!allowSMask || !needSMask)
				return result;

			// when there are translucent stops, return a separate dictionary with just the opacities, so
			// it can be drawn as an image mask to produce an equivalent alpha channel on the device.
			outOpacity = -1;
			XRect bbox = gradient.TargetBBox;
			patternDict.Length = 0;
			// The matrix scales by the target box's width and height and moves to its lower-left
			// corner.
			patternDict.AppendFormat(FormatProvider, "<</Type /Pattern /PatternType 2 /Matrix [{0:0.#####} 0 0 {1:0.#####} {2:0.#####} {3:0.#####}] /Shading <</ColorSpace /DeviceGray", bbox.Width, bbox.Height, bbox.Left, bbox.Bottom);
			patternDict.Append(result, common, after - common);
			for (int index = 0; index < (stops.Count - 1); ++index)
			{
				if (stops[index].Offset < stops[index + 1].Offset)
				{
					if (index > 0)
						patternDict.Append(" ");
					double startOpacity = stops[index].Opacity;
					double endOpacity = stops[index + 1].Opacity;
					// Unspecified (negative) opacities become 1, fully opaque; these gray values
					// act as luminosity in the mask.
					patternDict.AppendFormat(FormatProvider, "<</FunctionType 2 /Domain [0 1] /N 1 /C0 [{0:0.#####}] /C1 [{1:0.#####}]>>", 
						(startOpacity >= 0) ? startOpacity : 1, (endOpacity >= 0) ? endOpacity : 1);
				}
			}
			outOpacityPatternDict = patternDict.ToString();
			// The colour pattern is returned directly and the opacity pattern through the out
			// parameter; outOpacity -1 tells the caller not to apply a uniform alpha.
			return result;
		}
	}
}
