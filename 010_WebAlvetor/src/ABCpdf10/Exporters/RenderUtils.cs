/*
 * Adapts PDF rendering data to WPF types. BitmapProxy turns PDF bitmaps into 96-DPI BitmapSource
 * objects, and GeometryProxy owns a PathGeometry and writes it out as XPS or VML path markup.
 * ColorProxy carries a WPF color with its PDF transparency info, and BrushProxy builds a WPF Pen
 * from PDF stroke settings. Region and vertex data reach WPF geometry as text: CreateXPSPath
 * formats each point through a callback, and Geometry.Parse reads the string back. Transforms are
 * applied either while points are formatted or by TransformedGeometry on a clone.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Markup;
using System.Windows.Interop;
using System.Security.Cryptography;
using System.Printing;
using System.Globalization;
using System.Text;
using System.Linq;
using WebAlvetor.ABCpdf10.Objects;
using PathPointType = System.Drawing.Drawing2D.PathPointType;

namespace WebAlvetor.ABCpdf10.Exporters
{
	internal static class RenderUtils
	{
		/// <summary>
		/// Holds one BitmapSource built at construction; the constructors differ only in where
		/// pixels, palette and size come from.
		/// </summary>
		public sealed class BitmapProxy
		{
			public const int DPI = 96;

			private BitmapSource mBitmap;

			public BitmapProxy(PdfBitmap inBitmap)
			{
				// ConvertIfNeeded runs before Scan and NewPalette, which read the bitmap
				// afterwards.
				ColorSpaceType cs = ConvertIfNeeded(inBitmap.ColorSpace, inBitmap.HasEmbeddedAlpha);
				// The PdfPalette is disposed once its entries are copied into a WPF BitmapPalette;
				// a null palette gives a non-indexed pixel format.
				using (PdfPalette palette = inBitmap.NewPalette())
					mBitmap = CreateBitmapSource(cs, inBitmap.Scan(), CreatePaletteIfNeeded(palette), inBitmap.PixelsWidth, inBitmap.PixelsHeight);
			}

			public BitmapProxy(PdfRenderedBitmap inBitmap)
			{
				mBitmap = CreateBitmapSource(inBitmap.ColorSpace, inBitmap.ScanInfo, null, inBitmap.Width, inBitmap.Height);
			}

			public BitmapProxy(PdfPatternBitmap inBitmap)
			{
				mBitmap = CreateBitmapSource(inBitmap.ColorSpace, inBitmap.ScanInfo, CreatePaletteIfNeeded(inBitmap.Palette), inBitmap.Width, inBitmap.Height);
			}

			private BitmapSource CreateBitmapSource(ColorSpaceType inColorSpace, ScanInfo inScanInfo, BitmapPalette inPalette, int inWidth, int inHeight)
			{
				// The pixel format follows from the palette or color space, while buffer and
				// stride come straight from the ScanInfo, so the scan layout has to match that
				// format.
				return BitmapSource.Create(inWidth, inHeight, DPI, DPI, CreatePixelFormat(inColorSpace, inPalette, inScanInfo.HasAlpha), inPalette, inScanInfo.Buff, inScanInfo.Stride);
			}

			private BitmapPalette CreatePaletteIfNeeded(PdfPalette inPalette)
			{
				if (inPalette == null)
					return null;

				Color[] colors = new Color[inPalette.Count];
				// Copies each entry's A, R, G and B in palette order, so pixel indices keep their
				// meaning.
				for (int i = 0; i < inPalette.Count; i++)
				{
					PdfPalette.Color clr = inPalette[i];
					colors[i].A = clr.A;
					colors[i].R = clr.R;
					colors[i].G = clr.G;
					colors[i].B = clr.B;
				}

				return new BitmapPalette(colors);
			}

			private ColorSpaceType ConvertIfNeeded(PdfColorSpace colorSpace, bool hasAlpha)
			{
				ColorSpaceType cs = colorSpace.ColorSpaceType;
				// DeviceRGB and Indexed without alpha pass unchanged; any other type, or Indexed
				// with alpha, is set to DeviceRGB, e.g. DeviceCMYK or DeviceGray. If the setter
				// did not take effect the constructor throws instead of building a bitmap in the
				// wrong format.
				if ((cs != ColorSpaceType.Indexed && cs != ColorSpaceType.DeviceRGB) || (cs != ColorSpaceType.DeviceRGB && hasAlpha))
				{
					colorSpace.ColorSpaceType = ColorSpaceType.DeviceRGB;
					cs = colorSpace.ColorSpaceType;
					if (cs != ColorSpaceType.DeviceRGB)
						throw new InvalidOperationException("Failed to convert color space to DeviceRGB.");
				}
				return cs;
			}

			private PixelFormat CreatePixelFormat(ColorSpaceType cs, BitmapPalette palette, bool hasAlpha)
			{
				PixelFormat pf;
				if (palette != null)
				{
					// Palette size picks bits per pixel: 2 gives Indexed1, 4 Indexed2, 16
					// Indexed4, 256 Indexed8; any other count, e.g. 3 or 200, throws.
					if (palette.Colors.Count == 2)
						pf = PixelFormats.Indexed1;
					else if (palette.Colors.Count == 4)
						pf = PixelFormats.Indexed2;
					else if (palette.Colors.Count == 16)
						pf = PixelFormats.Indexed4;
					else if (palette.Colors.Count == 256)
						pf = PixelFormats.Indexed8;
					else
						throw new InvalidOperationException("Invalid palette count: " + palette.Colors.Count);
				}
				else
				{
					// Without a palette: CMYK gives Cmyk32, RGB gives Bgra32 when the scan has
					// alpha and Bgr24 otherwise, gray gives Gray8, and other spaces throw.
					if (cs == ColorSpaceType.DeviceCMYK)
						pf = PixelFormats.Cmyk32;
					else if (cs == ColorSpaceType.DeviceRGB)
					{
						if (hasAlpha)
							pf = PixelFormats.Bgra32;
						else
							pf = PixelFormats.Bgr24;
					}
					else if (cs == ColorSpaceType.DeviceGray)
						pf = PixelFormats.Gray8;
					else
						throw new InvalidOperationException("Unsupported color space in CreatePixelFormat: " + cs);
				}

				return pf;
			}

			public BitmapSource Bitmap
			{
				get { return mBitmap; }
			}
		}

		/// <summary>
		/// Owns a PathGeometry that Intersect and SetFillRule change in place; each constructor
		/// clones or parses, so those changes do not reach a geometry passed in.
		/// </summary>
		public sealed class GeometryProxy
		{
            /// <summary>
            /// Turns one point, mapped by the matrix when one is given, into path-markup text;
            /// NewPoint is the default.
            /// </summary>
            public delegate string PointCallback(double inX, double inY, XTransform inMatrix);

			private PathGeometry mGeometry;

			public GeometryProxy(GeometryProxy inProxy)
			{
				mGeometry = inProxy.Geometry.Clone();
			}

			public GeometryProxy(PathGeometry inGeometry)
			{
				mGeometry = inGeometry.Clone();
			}

			public GeometryProxy(PathGeometry inGeometry, XTransform inMatrix)
			{
				mGeometry = TransformedGeometry(inGeometry, inMatrix);
			}

            public GeometryProxy(PdfRegion inRegion)
            {
                // A null matrix leaves points unmapped; the markup string is parsed back into a
                // geometry.
                String pXPSPath = CreateXPSPath(inRegion, null, NewPoint);

                mGeometry = new PathGeometry();
                mGeometry.AddGeometry(System.Windows.Media.Geometry.Parse(pXPSPath));
            }

            public GeometryProxy(PdfRegion inRegion, XTransform inMatrix)
            {
                String pXPSPath = CreateXPSPath(inRegion, inMatrix, NewPoint);

                mGeometry = new PathGeometry();
                mGeometry.AddGeometry(System.Windows.Media.Geometry.Parse(pXPSPath));
            }

            public GeometryProxy(PdfRegion inRegion, XTransform inMatrix, PointCallback inCallback)
            {
                String pXPSPath = CreateXPSPath(inRegion, inMatrix, inCallback);

                mGeometry = new PathGeometry();
                mGeometry.AddGeometry(System.Windows.Media.Geometry.Parse(pXPSPath));
            }

            public GeometryProxy(GeometryInfo geo, XTransform inMatrix)
            {
                String pXPSPath = CreateXPSPath(geo, inMatrix, NewPoint);

                mGeometry = new PathGeometry();
                mGeometry.AddGeometry(System.Windows.Media.Geometry.Parse(pXPSPath));
            }

            public GeometryProxy(GeometryInfo geo, XTransform inMatrix, PointCallback inCallback)
            {
                String pXPSPath = CreateXPSPath(geo, inMatrix, inCallback);

                mGeometry = new PathGeometry();
                mGeometry.AddGeometry(System.Windows.Media.Geometry.Parse(pXPSPath));
            }

            public static String CreateXPSPath(PdfRegion inRegion, XTransform inMatrix, PointCallback inPointCallback)
            {
                StringBuilder pXPSPath = new StringBuilder();

                // Path markup defaults to even-odd, so only nonzero filling needs the "F 1"
                // prefix.
                if (!inRegion.EvenOdd)
                    pXPSPath.Append("F 1 ");
	            for (int i = 0; i < inRegion.Points.Length; i++)
	            {
		            // Each flag holds a PathPointType in its low seven bits and a close-subpath
		            // marker in bit 0x80.
		            PathPointType type = (PathPointType)(inRegion.Flags[i] & 0x7F);
                    String point = inPointCallback(inRegion.Points[i].X, inRegion.Points[i].Y, inMatrix);

		            if (type == PathPointType.Start)
                        pXPSPath.AppendFormat("M {0}", point);
		            else if(type == PathPointType.Line)
                        pXPSPath.AppendFormat(" L {0}", point);
		            else if(type == PathPointType.Bezier)
		            {
			            // A Bezier entry also consumes the next two points, so i advances twice
			            // and the close flag below is read from the last of the three. Flags
			            // [0,1,3,3,0x83] give "M p0 L p1 C p2 p3 p4 z". Entries of any other type
			            // add no command but still have their close flag checked.
			            String cp1 = inPointCallback(inRegion.Points[++i].X, inRegion.Points[i].Y, inMatrix);
			            String cp2 = inPointCallback(inRegion.Points[++i].X, inRegion.Points[i].Y, inMatrix);

                        pXPSPath.AppendFormat(" C {0} {1} {2}", point, cp1, cp2);
		            }

		            if ((inRegion.Flags[i] & 0x80) == 0x80)
                        pXPSPath.Append(" z ");
	            }

                return pXPSPath.ToString();
            }

            public static String CreateXPSPath(GeometryInfo geo, XTransform inMatrix, PointCallback inPointCallback)
            {
                // Arrays of different length give an empty string instead of a path.
                if (geo.Flags.Length != geo.Vertices.Length)
                    return "";

                StringBuilder pXPSPath = new StringBuilder();

                if (!geo.EvenOdd)
                    pXPSPath.Append("F 1 ");
                for (int i = 0; i < geo.Vertices.Length; i++)
                {
                    byte flag = geo.Flags[i];
                    PathPointType type = (PathPointType)(flag & 0x7F);
                    bool closed = (flag & 0x80) != 0;

                    if (type == PathPointType.Start)
                    {
                        String point = inPointCallback(geo.Vertices[i].X, geo.Vertices[i].Y, inMatrix);
                        pXPSPath.AppendFormat("M {0}", point);
                    }
                    else if (type == PathPointType.Line)
                    {
                        String point = inPointCallback(geo.Vertices[i].X, geo.Vertices[i].Y, inMatrix);
                        pXPSPath.AppendFormat(" L {0}", point);
                    }
                    else if (type == PathPointType.Bezier)
                    {
                        // Here the three stored vertices are written as first control point,
                        // second control point and end point, and the close flag is taken from the
                        // third.
                        String cp1 = inPointCallback(geo.Vertices[i].X, geo.Vertices[i].Y, inMatrix);
                        String cp2 = inPointCallback(geo.Vertices[i + 1].X, geo.Vertices[i + 1].Y, inMatrix);
                        String point = inPointCallback(geo.Vertices[i + 2].X, geo.Vertices[i + 2].Y, inMatrix);
                        i += 2;
                        closed = (geo.Flags[i] & 0x80) != 0;

                        pXPSPath.AppendFormat(" C {0} {1} {2}", cp1, cp2, point);
                    }

                    if (closed)
                        pXPSPath.Append(" z ");
                }

                return pXPSPath.ToString();
            }

			public static String CreateXPSPath(PathGeometry inGeometry, XTransform inMatrix)
			{
				// A null or identity matrix writes the geometry as is; otherwise a transformed
				// clone is written.
				if (inMatrix != null && !inMatrix.Matrix.IsIdentity)
					inGeometry = TransformedGeometry(inGeometry, inMatrix);

				return CreateXPSPath(inGeometry);
			}

			public static String CreateXPSPath(PathGeometry inGeometry)
			{
				StringBuilder pXPSPath = new StringBuilder();

				if (inGeometry.FillRule == FillRule.Nonzero)
					pXPSPath.Append("F 1 ");
				// Only line and cubic Bezier segments, single or poly, can be written; arc and
				// quadratic segments throw.
				foreach (PathFigure figure in inGeometry.Figures)
				{
					pXPSPath.AppendFormat("M {0}", TextUtils.MakeString(figure.StartPoint));
					foreach (PathSegment segment in figure.Segments)
					{
						PointCollection points = new PointCollection();
						if (segment is LineSegment)
						{
							LineSegment ls = segment as LineSegment;
                            pXPSPath.AppendFormat(" L {0}", TextUtils.MakeString(ls.Point));
						}
						else if (segment is BezierSegment)
						{
							BezierSegment bs = segment as BezierSegment;
                            pXPSPath.AppendFormat(" C {0} {1} {2}", TextUtils.MakeString(bs.Point1), TextUtils.MakeString(bs.Point2), TextUtils.MakeString(bs.Point3));
						}
						else if (segment is PolyLineSegment)
						{
							PolyLineSegment pls = segment as PolyLineSegment;
							foreach (Point inPoint in pls.Points)
								pXPSPath.AppendFormat(" L {0}", TextUtils.MakeString(inPoint));
						}
						else if (segment is PolyBezierSegment)
						{
							PolyBezierSegment pbs = segment as PolyBezierSegment;
							// Poly-Bezier points are taken three at a time, so the count is
							// expected to be a multiple of three.
							for (int i = 0; i < pbs.Points.Count; i += 3)
								pXPSPath.AppendFormat(" C {0} {1} {2}", TextUtils.MakeString(pbs.Points[i]), TextUtils.MakeString(pbs.Points[i + 1]), TextUtils.MakeString(pbs.Points[i + 2]));
						}
						else
							throw new InvalidOperationException("Unexpected segment type.");
					}
					if (figure.IsClosed)
						pXPSPath.Append(" z ");
				}

				return pXPSPath.ToString();
			}

			public static String CreateVMLPath(PathGeometry inGeometry, XTransform inMatrix)
			{
				if (inMatrix != null && !inMatrix.Matrix.IsIdentity)
					inGeometry = TransformedGeometry(inGeometry, inMatrix);

				return CreateVMLPath(inGeometry);
			}

			public static String CreateVMLPath(PathGeometry inGeometry)
			{
				StringBuilder pXPSPath = new StringBuilder();

				// VML form: lowercase commands, coordinates rounded to whole numbers, "x" closing
				// a figure and a final "e" ending the path; the fill rule is not written.
				foreach (PathFigure figure in inGeometry.Figures)
				{
					pXPSPath.AppendFormat("m {0}", NewVmlPoint(figure.StartPoint));
					foreach (PathSegment segment in figure.Segments)
					{
						PointCollection points = new PointCollection();
						if (segment is LineSegment)
						{
							LineSegment ls = segment as LineSegment;
							pXPSPath.AppendFormat(" l {0}", NewVmlPoint(ls.Point));
						}
						else if (segment is BezierSegment)
						{
							BezierSegment bs = segment as BezierSegment;
							pXPSPath.AppendFormat(" c {0} {1} {2}", NewVmlPoint(bs.Point1), NewVmlPoint(bs.Point2), NewVmlPoint(bs.Point3));
						}
						else if (segment is PolyLineSegment)
						{
							PolyLineSegment pls = segment as PolyLineSegment;
							foreach (Point inPoint in pls.Points)
								pXPSPath.AppendFormat(" l {0}", NewVmlPoint(inPoint));
						}
						else if (segment is PolyBezierSegment)
						{
							PolyBezierSegment pbs = segment as PolyBezierSegment;
							for (int i = 0; i < pbs.Points.Count; i += 3)
								pXPSPath.AppendFormat(" c {0} {1} {2}", NewVmlPoint(pbs.Points[i]), NewVmlPoint(pbs.Points[i + 1]), NewVmlPoint(pbs.Points[i + 2]));
						}
						else
							throw new InvalidOperationException("Unexpected segment type.");
					}
					if (figure.IsClosed)
						pXPSPath.Append(" x ");
				}
				pXPSPath.Append("e");

				return pXPSPath.ToString();
			}

			public PathGeometry TransformedGeometry(XTransform inMatrix)
			{
				return TransformedGeometry(Geometry, inMatrix);
			}

			public static PathGeometry TransformedGeometry(PathGeometry inGeometry, XTransform inMatrix)
			{
				// Both branches return a new geometry, so the caller's geometry is not modified.
				if (inMatrix == null || inMatrix.Matrix.IsIdentity)
					return inGeometry.Clone();

				double[] e = inMatrix.Elements;
				PathGeometry pCloned = inGeometry.Clone();
				// The six Elements are read as M11, M12, M21, M22, OffsetX and OffsetY, and every
				// point of the clone is then transformed in place.
				Matrix m = new Matrix(e[0], e[1], e[2], e[3], e[4], e[5]);
				foreach (PathFigure figure in pCloned.Figures)
				{
					figure.StartPoint = m.Transform(figure.StartPoint);
					foreach (PathSegment segment in figure.Segments)
					{
						if (segment is LineSegment)
						{
							LineSegment ls = segment as LineSegment;
							ls.Point = m.Transform(ls.Point);
						}
						else if (segment is BezierSegment)
						{
							BezierSegment bs = segment as BezierSegment;
							bs.Point1 = m.Transform(bs.Point1);
							bs.Point2 = m.Transform(bs.Point2);
							bs.Point3 = m.Transform(bs.Point3);
						}
						else if (segment is QuadraticBezierSegment)
						{
							QuadraticBezierSegment qbs = segment as QuadraticBezierSegment;
							qbs.Point1 = m.Transform(qbs.Point1);
							qbs.Point2 = m.Transform(qbs.Point2);
						}
						else if (segment is ArcSegment)
						{
							ArcSegment arcs = segment as ArcSegment;
							arcs.Point = m.Transform(arcs.Point);

							// The end point moves with the full matrix, but radii, rotation and
							// sweep depend only on the linear part, so the offsets are cleared;
							// for a pure translation the size and angle stay as they were.
							Matrix matrix2 = m;
							matrix2.OffsetX = 0.0;
							matrix2.OffsetY = 0.0;
							if (!matrix2.IsIdentity)
							{
								// fix arc's size and angle
								if (arcs.RotationAngle != 0)
									matrix2.RotatePrepend(arcs.RotationAngle);

								Size size = arcs.Size;

								double width = Math.Abs(size.Width);
								double height = Math.Abs(size.Height);
								if (width != height)
									matrix2.ScalePrepend(width, height);

								// check if we have to swap sweep direction because of matrix transform
								double det = matrix2.Determinant;
								// A negative determinant means the linear part mirrors the plane,
								// which reverses the arc's turning direction, so the sweep flag is
								// flipped.
								if (det < 0)
									arcs.SweepDirection = arcs.SweepDirection == SweepDirection.Clockwise ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;

								// recalculate the size area
								double m21 = matrix2.M12 * matrix2.M12 + matrix2.M22 * matrix2.M22;
								double m22 = matrix2.M11 * matrix2.M11 + matrix2.M21 * matrix2.M21;
								double m12 = matrix2.M11 * matrix2.M12 + matrix2.M21 * matrix2.M22;
								double sum = m21 + m22;
								double sqrt = sum * sum - 4.0 * (m21 * m22 - m12 * m12);
								if (sqrt <= 0.0)
								{
									sqrt = 0.0;
								}
								else
								{
									sqrt = Math.Sqrt(sqrt);
								}
								double eigen1 = (sum + sqrt) / 2.0;
								double eigen2 = (sum - sqrt) / 2.0;
								double diff1, diff2;
								bool closer1, closer2;
								// Each diagonal entry is compared with both eigenvalues and the
								// farther one is subtracted. The entry whose difference is larger
								// in magnitude supplies, together with m12, the eigenvector
								// components, and its closer flag becomes ccw.
								if (Math.Abs(m21 - eigen1) < Math.Abs(m21 - eigen2))
								{
									diff1 = m21 - eigen2;
									closer1 = true;
								}
								else
								{
									diff1 = m21 - eigen1;
									closer1 = false;
								}
								if (Math.Abs(m22 - eigen1) < Math.Abs(m22 - eigen2))
								{
									diff2 = m22 - eigen2;
									closer2 = true;
								}
								else
								{
									diff2 = m22 - eigen1;
									closer2 = false;
								}
								double newEigenX, newEigenY;
								bool ccw;
								if (Math.Abs(diff1) < Math.Abs(diff2))
								{
									newEigenY = diff2;
									newEigenX = m12;
									ccw = closer2;
								}
								else
								{
									newEigenY = m12;
									newEigenX = diff1;
									ccw = closer1;
								}
								// If both components are within double.Epsilon of zero no
								// direction is defined, and the arc keeps its angle and size.
								if (newEigenY > double.Epsilon || newEigenY < -double.Epsilon || newEigenX > double.Epsilon || newEigenX < -double.Epsilon)
								{
									bool swapped;
									// For a singular matrix the swap depends only on the radii.
									// Otherwise the squared projections of the eigenvector onto
									// matrix2's two rows are compared, and the vector is turned 90
									// degrees when the first is smaller.
									if (det <= double.Epsilon && det >= -double.Epsilon)
										swapped = width < height;
									else
									{
										double tmpX = newEigenY * matrix2.M11 + newEigenX * matrix2.M12;
										tmpX = tmpX * tmpX / (matrix2.M11 * matrix2.M11 + matrix2.M12 * matrix2.M12);
										double tmpY = newEigenY * matrix2.M21 + newEigenX * matrix2.M22;
										tmpY = tmpY * tmpY / (matrix2.M21 * matrix2.M21 + matrix2.M22 * matrix2.M22);

										swapped = tmpX < tmpY;
									}
									if (swapped)
									{
										double oldX = newEigenX;
										newEigenX = -newEigenY;
										newEigenY = oldX;
									}

									// compute new angle from eigenvector
									arcs.RotationAngle = Math.Atan2(newEigenX, newEigenY) * 180 / Math.PI;
									// Folds the angle into (-90, 90], since an ellipse turned by
									// 180 degrees has the same shape; e.g. 135 becomes -45.
									if (arcs.RotationAngle > 90.0)
									{
										arcs.RotationAngle = arcs.RotationAngle - 180.0;
									}
									else if (arcs.RotationAngle <= -90.0)
									{
										arcs.RotationAngle = arcs.RotationAngle + 180.0;
									}

									// compute new size
									eigen1 = Math.Sqrt(Math.Abs(eigen1));
									eigen2 = Math.Sqrt(Math.Abs(eigen2));
									if (width == height)
									{
										eigen1 = eigen1 * width;
										eigen2 = eigen2 * width;
									}
									eigen1 = Math.Abs(eigen1);
									eigen2 = Math.Abs(eigen2);
									if (swapped != ccw)
									{
										size.Width = eigen2;
										size.Height = eigen1;
									}
									else
									{
										size.Width = eigen1;
										size.Height = eigen2;
									}
									arcs.Size = size;
								}
							}
						}
						else
						{
							IList<Point> points = null;
							if (points == null)
							{
								PolyLineSegment pls = segment as PolyLineSegment;
								if (pls != null)
									points = pls.Points;
							}
							if (points == null)
							{
								PolyBezierSegment pbs = segment as PolyBezierSegment;
								if (pbs != null)
									points = pbs.Points;
							}
							if (points == null)
							{
								PolyQuadraticBezierSegment pbs = segment as PolyQuadraticBezierSegment;
								if (pbs != null)
									points = pbs.Points;
							}
							// Poly segments expose their points through IList, so each point is
							// overwritten in the existing collection.
							if (points != null)
							{
								for (int l = 0; l < points.Count; l++)
									points[l] = m.Transform(points[l]);
							}
						}
					}
				}
				return pCloned;
			}

			public static String NewPoint(double inX, double inY, XTransform inMatrix)
			{
				if (inMatrix != null)
				{
                    double x, y;
                    inMatrix.Map(inX, inY, out x, out y);
                    return TextUtils.MakeString(new Point(x, y), NumberFormatInfo.InvariantInfo);
				}

                return TextUtils.MakeString(new Point(inX, inY), NumberFormatInfo.InvariantInfo);
			}

			public static String NewVmlPoint(Point inPoint)
			{
				return TextUtils.MakeString((int)Math.Round(inPoint.X, 0)) + "," + TextUtils.MakeString((int)Math.Round(inPoint.Y, 0));
			}

			public void Intersect(GeometryProxy inGeometry)
			{
				Intersect(inGeometry.mGeometry);
			}

			public void Intersect(Geometry inGeometry)
			{
				bool oneIsRect, otherIsRect;
				// Each flag marks bounds with zero width or height.
				oneIsRect = inGeometry.Bounds.Width <= double.Epsilon || inGeometry.Bounds.Height <= double.Epsilon;
				otherIsRect = mGeometry.Bounds.Width <= double.Epsilon || mGeometry.Bounds.Height <= double.Epsilon;

				// If both are degenerate, or one is and the other fills its bounding box exactly
				// (area equal to width × height, e.g. a 10 × 10 rectangle of area 100), the result
				// is the overlap of the two bounding boxes as a flattened rectangle. Otherwise
				// Geometry.Combine computes the true intersection, with no extra transform.
				if ((oneIsRect && otherIsRect) || (oneIsRect && Math.Abs(mGeometry.GetArea() - mGeometry.Bounds.Width * mGeometry.Bounds.Height) <= double.Epsilon) || (otherIsRect && Math.Abs(inGeometry.GetArea() - inGeometry.Bounds.Width * inGeometry.Bounds.Height) <= double.Epsilon))
				{
					Rect pIntersect = mGeometry.Bounds;
					pIntersect.Intersect(inGeometry.Bounds);
					mGeometry = new RectangleGeometry(pIntersect).GetFlattenedPathGeometry();
					return;
				}

				mGeometry = System.Windows.Media.Geometry.Combine(mGeometry, inGeometry, GeometryCombineMode.Intersect, null);
			}

			public void SetFillRule(FillRule inRule)
			{
				mGeometry.FillRule = inRule;
			}

			public override String ToString()
			{
				// Gives the XPS path markup of the current geometry, with no transform applied.
				return CreateXPSPath(Geometry);
			}

			public PathGeometry Geometry
			{
				get { return mGeometry; }
			}
		}

		/// <summary>
		/// Pairs a WPF color with the PDF transparency info it came from; the info is kept by
		/// reference.
		/// </summary>
		public sealed class ColorProxy
		{
			private System.Windows.Media.Color mColor;
			private PdfTransparencyInfo mTransparencyInfo;

			public ColorProxy(System.Windows.Media.Color inColor, PdfTransparencyInfo inTransparencyInfo)
			{
				mColor = CopyColor(inColor);
				mTransparencyInfo = inTransparencyInfo;
			}

			public ColorProxy(ColorProxy inColor)
			{
				mColor = CopyColor(inColor.Color);
				mTransparencyInfo = inColor.TransparencyInfo;
			}

			public ColorProxy(PdfColor inColor)
			{
				mColor = ConvertColor(inColor);
				mTransparencyInfo = inColor.TransparencyInfo;
			}

			public static System.Windows.Media.Color CopyColor(System.Windows.Media.Color inColor)
			{
				return new System.Windows.Media.Color { R = inColor.R, G = inColor.G, B = inColor.B, A = inColor.A };
			}

			public static System.Windows.Media.Color ConvertColor(PdfColor inColor)
			{
				System.Windows.Media.Color color = new System.Windows.Media.Color();

				// Sets the caller's PdfColor to DeviceRGB before its channels are read. Each value
				// is multiplied by 255 and truncated by the byte cast, e.g. 0.5 gives 127, and
				// alpha comes from TransparencyInfo, not from the channels.
				inColor.ColorSpace.ColorSpaceType = ColorSpaceType.DeviceRGB;
				color.R = (byte)(inColor.Channels[0] * 255);
				color.G = (byte)(inColor.Channels[1] * 255);
				color.B = (byte)(inColor.Channels[2] * 255);
				color.A = (byte)(inColor.TransparencyInfo.Alpha * 255);

				return color;
			}

			public override String ToString()
			{
				// Hex of R, G, B, then A, with alpha last.
				return String.Format("{0}{1}{2}{3}",
							TextUtils.MakeStringHex(mColor.R),
							TextUtils.MakeStringHex(mColor.G),
							TextUtils.MakeStringHex(mColor.B),
							TextUtils.MakeStringHex(mColor.A));
			}

			public System.Windows.Media.Color Color
			{
				get { return mColor; }
			}

			public PdfTransparencyInfo TransparencyInfo
			{
				get { return mTransparencyInfo; }
			}
		}

		public sealed class BrushProxy
		{
			public static Pen CreatePen(Brush inBrush, PdfStrokeInfo inStrokeInfo)
			{
				// LineWidth becomes Thickness, and one cap is used for both ends and for dashes.
				Pen pen = new Pen(inBrush, (double)inStrokeInfo.LineWidth);

				pen.MiterLimit = inStrokeInfo.MiterLimit;
				// Butt maps to Flat, Round to Round, and anything else to Square; for joins, Bevel
				// and Miter map directly and anything else becomes Round.
				pen.StartLineCap = pen.EndLineCap = pen.DashCap = (inStrokeInfo.LineCap == PdfLineCap.Butt ? PenLineCap.Flat : inStrokeInfo.LineCap == PdfLineCap.Round ? PenLineCap.Round : PenLineCap.Square);
				pen.LineJoin = (inStrokeInfo.LineJoin == PdfLineJoin.Bevel ? PenLineJoin.Bevel : (inStrokeInfo.LineJoin == PdfLineJoin.Miter ? PenLineJoin.Miter : PenLineJoin.Round));

				// An empty dash array gives a solid line.
				if (inStrokeInfo.DashArray.Length > 0)
				{
					int count = inStrokeInfo.DashArray.Length;
					// WPF dash and phase lengths are multiples of the pen thickness, so PDF
					// lengths are divided by it and left as they are at zero thickness. An odd
					// count is padded with a copy of the first entry: [3] at width 2 becomes [1.5,
					// 1.5], meaning 3 units on and 3 off.
					double[] da = new double[count + (count % 2)];

					for (int i = 0; i < count; i++)
					{
						double dash = inStrokeInfo.DashArray[i];
						da[i] = (pen.Thickness != 0 ? dash / pen.Thickness : dash);
					}
					if (count < da.Length)
						da[count] = da[0];
					double dashPhase = (pen.Thickness != 0 ? inStrokeInfo.DashPhase / pen.Thickness : inStrokeInfo.DashPhase);

					pen.DashStyle = new DashStyle(da, dashPhase);
				}
				else
					pen.DashStyle = DashStyles.Solid;

				return pen;
			}
		}
	}
}
