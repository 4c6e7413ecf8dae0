/*
 * Turns a contiguous slice of vector path objects into one HTML canvas element and a JavaScript
 * loader function that redraws those paths with the 2D canvas API. The constructor scans the slice
 * once to find the union box of the paths that have area and the highest object Id. Write
 * registers the loader with the exporter's Javascript page list, emits fill and stroke code for
 * each path in slice order, and then writes the canvas tag at that box. Geometry is shifted so the
 * box corner becomes the canvas origin, and it is scaled from points to pixels. mIndentation is
 * shared by every writing helper to indent the generated script.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using WebAlvetor.ABCpdf10;

namespace WebAlvetor.ABCpdf10.Exporters.HTML
{
	internal sealed class Canvas
	{
		/// <summary>
		/// Tab depth for generated script lines; StartBlock and EndBlock must stay balanced or all
		/// later output is misindented.
		/// </summary>
		private int mIndentation;
		/// <summary>
		/// The paths drawn are mPathObjs[mIndex] through mPathObjs[mIndex + mCount - 1]. The list
		/// reference is kept rather than copied, so its contents must not change between
		/// construction and Write.
		/// </summary>
		private IList<PathObject> mPathObjs;
		private int mIndex;
		private int mCount;
		/// <summary>
		/// Union box in points of the slice's path rectangles. mTop holds the smallest Rect.Bottom
		/// and mBottom the largest Rect.Top, so mTop is the canvas's CSS top and mBottom - mTop is
		/// its height.
		/// </summary>
		private double mLeft;
		private double mTop;
		private double mRight;
		private double mBottom;
		/// <summary>
		/// Highest Id in the slice, written as the canvas z-index.
		/// </summary>
		private uint mId;
		private string mResourceFolder;
		public Canvas(IList<PathObject> inPathObjs, int inIndex, int inCount, string inResourceFolder)
		{
			mPathObjs = inPathObjs;
			mIndex = inIndex;
			mCount = inCount;
			for (int i = 0; i < mCount; i++)
			{
				PathObject obj = mPathObjs[mIndex + i];
				// Paths with no rectangle or zero area do not widen the box, but their Id still
				// counts and Write still draws them.
				if (obj.Rect != null && obj.Rect.HasArea)
				{
					// While the box collected so far has no width or height (it starts all zero),
					// the rectangle replaces it instead of extending it. Without this, the union
					// would include the zero starting corner; for example, a first rect spanning
					// 10..50 would become 0..50.
					if (Math.Abs(mRight - mLeft) <= 1.401298464324817E-45 || Math.Abs(mBottom - mTop) <= 1.401298464324817E-45)
					{
						mLeft = obj.Rect.Left;
						mTop = obj.Rect.Bottom;
						mRight = obj.Rect.Right;
						mBottom = obj.Rect.Top;
					}
					else
					{
						// Grow each edge outward. For example, box 10..50 by 20..40 plus rect
						// 40..80 by 5..30 gives 10..80 by 5..40.
						double val;
						if ((val = obj.Rect.Left) < mLeft)
							mLeft = val;
						if ((val = obj.Rect.Bottom) < mTop)
							mTop = val;
						if ((val = obj.Rect.Right) > mRight)
							mRight = val;
						if ((val = obj.Rect.Top) > mBottom)
							mBottom = val;
					}
				}
				if (obj.Id > mId)
					mId = obj.Id;
			}
			mResourceFolder = inResourceFolder;
		}

		public void Write(HTMLExporter inExporter)
		{
			Javascript js = inExporter.JsWriter;
			XmlWriter writer = inExporter.Writer;
			string canvasId = "_canv_";
			string functionName;
			{
				// The exporter-wide counter keeps both the element id and the loader name unique;
				// for example, 7 gives id _canv_7 and function load_canv_7.
				uint next = inExporter.NextUniqueCounter();
				canvasId += next.ToString();
				functionName = "load" + canvasId;
			}
			// Registering under the current page puts a call to this loader into that page's
			// DrawPageN function when the Javascript writer is closed.
			js.AddFunction(functionName, inExporter.PageNumber);
			TextWriter jsWriter = js.Writer;
			mIndentation++;
			StartBlock(jsWriter, "function " + functionName + "()");
			WriteLine(jsWriter, "var canvas = document.getElementById(\"" + canvasId + "\");\n");
			// The generated code does nothing if the element is missing or the browser lacks
			// canvas support.
			StartBlock(jsWriter, "if (canvas && canvas.getContext)");
			WriteLine(jsWriter, "var ctx = canvas.getContext(\"2d\");");
			// Each path is filled before it is stroked, and paths are painted in slice order, so
			// later paths cover earlier ones. Pattern paths are the exception: they paint when
			// their image loads.
			for (int i = 0; i < mCount; i++)
			{
				PathObject pathObj = mPathObjs[mIndex + i];
				WriteFillProperties(jsWriter, pathObj);
				WriteStrokeProperties(jsWriter, pathObj);
			}
			EndBlock(jsWriter);
			EndBlock(jsWriter);
			WriteLine(jsWriter, "");
			mIndentation--;

			writer.WriteStartElement("canvas");
			writer.WriteAttributeString("id", canvasId);
			// The floor of 1pt keeps a degenerate box visible; for example, a slice whose
			// rectangles all lack area leaves the box at zero and becomes 1pt by 1pt.
			double width = Math.Max(1, mRight - mLeft);
			double height = Math.Max(1, mBottom - mTop);
			// The CSS size is in points, while the width and height attributes set the drawing
			// surface in pixels through Scale. One surface pixel therefore matches one CSS pixel,
			// and the scaled path coordinates line up.
			writer.WriteAttributeString("style", string.Format("position:absolute;left:{0}pt;top:{1}pt;width:{2}pt;height:{3}pt;z-index:{4};", new object[] {
				TextUtils.MakeString(mLeft),
				TextUtils.MakeString(mTop),
				TextUtils.MakeString(width), 
				TextUtils.MakeString(height),
				TextUtils.MakeString((double)mId)
			}));
			writer.WriteAttributeString("width", TextUtils.MakeString(Scale(width)));
			writer.WriteAttributeString("height", TextUtils.MakeString(Scale(height)));
			writer.WriteString("Your browser does not support the canvas tag!");
			writer.WriteFullEndElement();
		}

		/// <summary>
		/// Converts points to CSS pixels at 96/72; for example, 36 gives 48 and 72 gives 96.
		/// </summary>
		private double Scale(double inVal)
		{
			return inVal * 96.0 / 72.0;
		}

		/// <summary>
		/// Emits fill code for one path. An unfilled path gets nothing. When FillPattern is set,
		/// the path gets a repeating image pattern (FillPattern must be an HTMLImage or the cast
		/// throws). Otherwise it gets an rgba colour whose alpha is the path's Opacity.
		/// </summary>
		private void WriteFillProperties(TextWriter inWriter, PathObject inPathObj)
		{
			if (!inPathObj.Filled)
				return;
			else if (inPathObj.FillPattern != null)
			{
				HTMLImage image = (HTMLImage)inPathObj.FillPattern;
				WriteLine(inWriter, "var fillImg = new Image();");
				// The folder's backslashes are doubled so the JavaScript string literal keeps
				// them, and the separator in the format becomes one backslash in the script.
				WriteLine(inWriter, string.Format("fillImg.src = \"{0}\\\\{1}\";", mResourceFolder.Replace("\\", "\\\\"), image.File));
				// The region is drawn inside onload, so it is painted only after the image loads,
				// possibly after shapes that follow it in the loader; the callback uses the outer
				// ctx.
				StartBlock(inWriter, "fillImg.onload = function()");
				WriteLine(inWriter, "var fillImg = this;");
				double width = Scale(image.Width);
				double height = Scale(image.Height);
				// An offscreen canvas is used whenever scaling changes the size or a view is set.
				// Because Scale changes any nonzero size, only a zero-sized image with no view is
				// patterned directly.
				if (width != image.Width || height != image.Height || image.ViewX != 0 || image.ViewY != 0 || image.ViewWidth != 0 || image.ViewHeight != 0)
				{
					string widthStr = TextUtils.MakeString(width);
					string heightStr = TextUtils.MakeString(height);
					WriteLine(inWriter, "var canvas0 = document.createElement(\"canvas\");");
					// The tile is the scaled image, or the scaled image plus view extent when a
					// view width or height is set. For example, a 30 by 20 image with no view
					// gives 40 by 26.67; with ViewWidth 10 the width becomes Scale(40) = 53.33.
					WriteLine(inWriter, string.Format("canvas0.width = {0};", image.ViewWidth == 0 ? widthStr : TextUtils.MakeString(Scale(image.Width + image.ViewWidth))));
					WriteLine(inWriter, string.Format("canvas0.height = {0};", image.ViewHeight == 0 ? heightStr : TextUtils.MakeString(Scale(image.Height + image.ViewHeight))));
					WriteLine(inWriter, "var ctx0 = canvas0.getContext(\"2d\");");
					// With a view, the image is drawn at the scaled ViewX, ViewY offset but still
					// at its scaled image size.
					if (image.ViewX != 0 || image.ViewY != 0 || image.ViewWidth != 0 || image.ViewHeight != 0)
						WriteLine(inWriter, string.Format("ctx0.drawImage(fillImg, {0}, {1}, {2}, {3});", TextUtils.MakeString(Scale(image.ViewX)), 
							TextUtils.MakeString(Scale(image.ViewY)), widthStr, heightStr));
					else
						WriteLine(inWriter, string.Format("ctx0.drawImage(fillImg, 0, 0, {0}, {1});", widthStr, heightStr));
					WriteLine(inWriter, "var ptrn = ctx.createPattern(canvas0, 'repeat');");
				}
				else
				{
					WriteLine(inWriter, "var ptrn = ctx.createPattern(fillImg, 'repeat');");
				}
				WriteLine(inWriter, "ctx.fillStyle = ptrn;");
				WriteRegion(inWriter, inPathObj, true, false);
				EndBlock(inWriter);
			}
			else
			{
				// Channels are written as integers 0 to 255 and Opacity as the alpha; for example,
				// red at Opacity 0.5 gives rgba(255,0,0,0.5).
				Color clr = inPathObj.Fill.Color;
				WriteLine(inWriter, string.Format("ctx.fillStyle = \"rgba({0},{1},{2},{3})\";", new object[] {
					TextUtils.MakeString((int)clr.R),
					TextUtils.MakeString((int)clr.G),
					TextUtils.MakeString((int)clr.B), 
					TextUtils.MakeString(inPathObj.Opacity)}));
				WriteRegion(inWriter, inPathObj, true, false);
			}
		}

		private void WriteStrokeProperties(TextWriter inWriter, PathObject inPathObj)
		{
			// Width, cap, join and miter limit are set only when stroke info exists; otherwise the
			// context keeps whatever an earlier path set.
			if (!inPathObj.Stroked)
				return;
			PdfStrokeInfo info = inPathObj.StrokeInfo;
			if (info != null)
			{
				WriteLine(inWriter, string.Format("ctx.lineWidth = {0};", TextUtils.MakeString(Scale(inPathObj.LineWidth))));
				WriteLine(inWriter, string.Format("ctx.lineCap = '{0}';", GetLineCap(inPathObj)));
				WriteLine(inWriter, string.Format("ctx.lineJoin = '{0}';", GetLineJoin(inPathObj)));
				WriteLine(inWriter, string.Format("ctx.miterLimit = {0};", TextUtils.MakeString(Scale(info.MiterLimit))));
			}
			// Pattern strokes load their image like pattern fills, but the image is used as is,
			// with no offscreen rescaling or view.
			if (inPathObj.StrokePattern != null)
			{
				HTMLImage image = (HTMLImage)inPathObj.StrokePattern;
				WriteLine(inWriter, "var strokeImg = new Image();");
				WriteLine(inWriter, string.Format("strokeImg.src = \"{0}\\\\{1}\";", mResourceFolder.Replace("\\", "\\\\"), image.File));
				StartBlock(inWriter, "strokeImg.onload = function()");
				WriteLine(inWriter, "var strokeImg = this;");
				WriteLine(inWriter, "var ptrn = ctx.createPattern(strokeImg, 'repeat');");
				WriteLine(inWriter, "ctx.strokeStyle = ptrn;");
				WriteRegion(inWriter, inPathObj, false, true);
				EndBlock(inWriter);
			}
			else
			{
				Color clr = inPathObj.Stroke.Color;
				WriteLine(inWriter, string.Format("ctx.strokeStyle = \"rgba({0},{1},{2},{3})\";", new object[] {
					TextUtils.MakeString((int)clr.R),
					TextUtils.MakeString((int)clr.G),
					TextUtils.MakeString((int)clr.B), 
					TextUtils.MakeString(inPathObj.Opacity)}));
				WriteRegion(inWriter, inPathObj, false, true);
			}
		}

		/// <summary>
		/// Any cap value other than the three listed falls back to butt.
		/// </summary>
		private static string GetLineCap(PathObject inPathObj)
		{
			switch (inPathObj.StrokeInfo.LineCap)
			{
				case PdfLineCap.Butt:
					return "butt";
				case PdfLineCap.Square:
					return "square";
				case PdfLineCap.Round:
					return "round";
				default:
					return "butt";
			}
		}

		/// <summary>
		/// Any join value other than the three listed falls back to miter.
		/// </summary>
		private static string GetLineJoin(PathObject inPathObj)
		{
			switch (inPathObj.StrokeInfo.LineJoin)
			{
				case PdfLineJoin.Bevel:
					return "bevel";
				case PdfLineJoin.Miter:
					return "miter";
				case PdfLineJoin.Round:
					return "round";
				default:
					return "miter";
			}
		}

		/// <summary>
		/// Writes one path as a fresh canvas path, then fills and/or strokes it. Points are treated
		/// as relative to the path's Rect.Left and Rect.Bottom, so they are shifted by that
		/// corner's distance from the canvas box and then scaled. For example, box left 100,
		/// Rect.Left 120 and point X 5 give (20 + 5) * 96 / 72 = 33.33.
		/// </summary>
		private void WriteRegion(TextWriter inWriter, PathObject inPathObj, bool fill, bool stroke)
		{
			// beginPath drops the previous path's subpaths, so only this path is filled or
			// stroked.
			WriteLine(inWriter, "ctx.beginPath();");
			double offsetX = inPathObj.Rect.Left - mLeft;
			double offsetY = inPathObj.Rect.Bottom - mTop;
			PathGeometry geom = inPathObj.Geometry.Geometry;
			foreach (PathFigure figure in geom.Figures)
			{
				WriteLine(inWriter, string.Format("ctx.moveTo({0},{1});",
					TextUtils.MakeString(Scale(offsetX + figure.StartPoint.X)),
					TextUtils.MakeString(Scale(offsetY + figure.StartPoint.Y))));
				foreach (PathSegment segment in figure.Segments)
				{
					// Only line, cubic Bezier, polyline and poly-Bezier segments are handled; any
					// other kind, such as an arc or a quadratic curve, throws
					// InvalidOperationException and aborts the write.
					if (segment is LineSegment)
					{
						LineSegment line = (LineSegment)segment;
						WriteLine(inWriter, string.Format("ctx.lineTo({0},{1});",
							TextUtils.MakeString(Scale(offsetX + line.Point.X)),
							TextUtils.MakeString(Scale(offsetY + line.Point.Y))));

					}
					else if (segment is BezierSegment)
					{
						BezierSegment bezier = (BezierSegment)segment;
						WriteLine(inWriter, string.Format("ctx.bezierCurveTo({0},{1},{2},{3},{4},{5});", 
							TextUtils.MakeString(Scale(offsetX + bezier.Point1.X)),
							TextUtils.MakeString(Scale(offsetY + bezier.Point1.Y)),
							TextUtils.MakeString(Scale(offsetX + bezier.Point2.X)),
							TextUtils.MakeString(Scale(offsetY + bezier.Point2.Y)),
							TextUtils.MakeString(Scale(offsetX + bezier.Point3.X)),
							TextUtils.MakeString(Scale(offsetY + bezier.Point3.Y))));
					}
					else if (segment is PolyLineSegment)
					{
						PolyLineSegment polyLine = (PolyLineSegment)segment;
						foreach (global::System.Windows.Point pt in polyLine.Points)
						{
							WriteLine(inWriter, string.Format("ctx.lineTo({0},{1});",
								TextUtils.MakeString(Scale(offsetX + pt.X)),
								TextUtils.MakeString(Scale(offsetY + pt.Y))));
						}
					}
					else if (segment is PolyBezierSegment)
					{
						PolyBezierSegment polyBezier = (PolyBezierSegment)segment;
						// Points are consumed three at a time: two control points, then the end
						// point.
						for (int i = 0; i < polyBezier.Points.Count; i += 3)
						{
							WriteLine(inWriter, string.Format("ctx.bezierCurveTo({0},{1},{2},{3},{4},{5});",
								TextUtils.MakeString(Scale(offsetX + polyBezier.Points[i].X)),
								TextUtils.MakeString(Scale(offsetY + polyBezier.Points[i].Y)),
								TextUtils.MakeString(Scale(offsetX + polyBezier.Points[i + 1].X)),
								TextUtils.MakeString(Scale(offsetY + polyBezier.Points[i + 1].Y)),
								TextUtils.MakeString(Scale(offsetX + polyBezier.Points[i + 2].X)),
								TextUtils.MakeString(Scale(offsetY + polyBezier.Points[i + 2].Y))));
						}
					}
					else
						throw new InvalidOperationException("Unexpected segment type.");
				}
				if (figure.IsClosed)
				{
					WriteLine(inWriter, "ctx.closePath();");
				}
			}
			// doFill is the helper emitted by Javascript.WriteUtilFunctions; it must be present in
			// the script or this call fails when the page runs.
			if (fill)
			{
				if (inPathObj.EvenOdd)
					WriteLine(inWriter, "doFill(ctx, \"evenodd\");");
				else
					WriteLine(inWriter, "doFill(ctx, \"nonzero\");");
			}
			if (stroke)
				WriteLine(inWriter, "ctx.stroke();");
		}

		/// <summary>
		/// Every StartBlock needs a matching EndBlock to restore the indentation.
		/// </summary>
		private void StartBlock(TextWriter inWriter, string inLine)
		{
			WriteLine(inWriter, inLine + "{");
			mIndentation++;
		}
		private void EndBlock(TextWriter inWriter)
		{
			mIndentation--;
			WriteLine(inWriter, "}");
		}

		private void WriteLine(TextWriter inWriter, string inLine)
		{
			for (int i = 0; i < mIndentation; i++)
				inWriter.Write('\t');
			inWriter.WriteLine(inLine);
		}
	}
}
