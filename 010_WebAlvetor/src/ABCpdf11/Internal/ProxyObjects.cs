/*
 * Converts the library's drawing data into WPF objects and path strings for exporters. BitmapProxy
 * turns pixels and palettes into a BitmapSource, choosing a pixel format from color space, palette
 * size and alpha. GeometryProxy owns a PathGeometry, either cloned or parsed back from an
 * XPS-style path string that CreateXPSPath writes from clip regions or line tessellations, and can
 * transform, intersect or re-serialize it, also as VML. ColorProxy turns an exporter color into a
 * WPF Color plus its transparency info, and BrushProxy builds a WPF Pen from stroke settings. The
 * nested classes share no state.
 */
using CS = WebAlvetor.ABCpdf11.Objects.ColorSpaceType;
using FF = System.Windows.Media.FillRule;
using Color = System.Windows.Media.Color;
using Matrix = System.Windows.Media.Matrix;
using DashStyle = System.Windows.Media.DashStyle;
using System.Windows.Media.Imaging;
using System.Windows.Media;

using System;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using WebAlvetor.ABCpdf11.Exporters;
using WebAlvetor.ABCpdf11.Internal;
using WebAlvetor.ABCpdf11.Objects;

namespace WebAlvetor.ABCpdf11.Internal {
    /// <summary>
    /// This class wraps all the proxy objects into one namespace.
    /// </summary>
    internal static class ProxyObjects {

        #region BitmapProxy

        /// <summary>
        /// Holds one BitmapSource built at construction; the constructors differ only in where
        /// color space, pixels and palette come from.
        /// </summary>
        public sealed class BitmapProxy {
            /// <summary>
            /// Passed as both resolutions to BitmapSource.Create; at 96 DPI one pixel is one WPF
            /// device-independent unit, so the image's size in units equals its pixel size.
            /// </summary>
            public const int DPI = 96;

            private BitmapSource mBitmap;

            public BitmapProxy(ImageBitmap inBitmap) {
                // The color space is normalized before the palette and pixels are read, so both
                // are taken after any switch to DeviceRGB. ConvertIfNeeded only returns Indexed or
                // DeviceRGB, so this constructor never reaches the Cmyk32 or Gray8 formats.
                ColorSpaceType cs = ConvertIfNeeded(inBitmap.ColorSpace, inBitmap.HasEmbeddedAlpha);
                PaletteRGBA palette = inBitmap.GetPaletteRGBA();
                mBitmap = CreateBitmapSource(cs, inBitmap.Pixels, CreatePaletteIfNeeded(palette), inBitmap.Width, inBitmap.Height);
            }
            /// <summary>
            /// No palette is passed, so the pixel format follows the bitmap's own color space type,
            /// with no conversion.
            /// </summary>
            public BitmapProxy(Bitmap inBitmap) {
                mBitmap = CreateBitmapSource(inBitmap.ColorSpaceType, inBitmap.Pixels, null, inBitmap.Width, inBitmap.Height);
            }
            /// <summary>
            /// Uses the pattern's color space as is, but keeps its palette when one exists, which
            /// makes the format indexed.
            /// </summary>
            public BitmapProxy(PatternBitmap inBitmap) {
                mBitmap = CreateBitmapSource(inBitmap.ColorSpaceType, inBitmap.Pixels, CreatePaletteIfNeeded(inBitmap.GetPaletteRGBA()), inBitmap.Width, inBitmap.Height);
            }
			
            /// <summary>
            /// Stride and buffer come straight from the pixel data, so the buffer layout must
            /// already match the chosen format; for DeviceRGB that means Bgr24 or Bgra32 byte
            /// order.
            /// </summary>
            private BitmapSource CreateBitmapSource(ColorSpaceType inColorSpace, BitmapPixels inScanInfo, BitmapPalette inPalette, int inWidth, int inHeight) {
                return BitmapSource.Create(inWidth, inHeight, DPI, DPI, CreatePixelFormat(inColorSpace, inPalette, inScanInfo.HasAlpha), inPalette, inScanInfo.Buffer, inScanInfo.Stride);
            }
            /// <summary>
            /// Returns null when there is no palette, so CreatePixelFormat falls back to the color
            /// space; otherwise copies each entry's alpha and RGB bytes into a WPF palette of the
            /// same length.
            /// </summary>
            private BitmapPalette CreatePaletteIfNeeded(PaletteRGBA inPalette) {
                if (inPalette == null) {
                    return null;
                }
                Color[] paletteColors = new Color[inPalette.Count];
                for (int i = 0; i < inPalette.Count; i++) {
                    PaletteRGBA.Color col = inPalette[i];
                    paletteColors[i].A = col.A;
                    paletteColors[i].R = col.R;
                    paletteColors[i].G = col.G;
                    paletteColors[i].B = col.B;
                }
                return new BitmapPalette(paletteColors);
            }
            /// <summary>
            /// Switches to DeviceRGB unless the type is DeviceRGB already or Indexed without alpha.
            /// DeviceGray or DeviceCMYK become DeviceRGB, Indexed without alpha stays Indexed,
            /// Indexed with alpha becomes DeviceRGB. The ColorSpace object passed in is modified.
            /// </summary>
            private ColorSpaceType ConvertIfNeeded(ColorSpace colorSpace, bool hasAlpha) {
                ColorSpaceType scanCS = colorSpace.ColorSpaceType;
                if ((scanCS != CS.Indexed && scanCS != CS.DeviceRGB) || (scanCS != CS.DeviceRGB && hasAlpha)) {
                    colorSpace.ColorSpaceType = CS.DeviceRGB;
                    // The type is read back after assignment; if the color space did not take
                    // DeviceRGB, construction fails here rather than building a bitmap in a
                    // mismatched format.
                    if ((scanCS = colorSpace.ColorSpaceType) != ColorSpaceType.DeviceRGB) {
                        throw new System.InvalidOperationException("Failed to convert color space to DeviceRGB.");
                    }
                }
                return scanCS;
            }
            /// <summary>
            /// A palette takes priority over the color space. Palette sizes map to bits per pixel:
            /// 2 entries give Indexed1, 4 give Indexed2, 16 give Indexed4, 256 give Indexed8; any
            /// other count, such as 3 or 17, throws.
            /// </summary>
            private PixelFormat CreatePixelFormat(ColorSpaceType cs, BitmapPalette palette, bool hasAlpha) {
                if (palette != null) {
                    if (palette.Colors.Count == 2) return PixelFormats.Indexed1;
                    if (palette.Colors.Count == 4) return PixelFormats.Indexed2;
                    if (palette.Colors.Count == 16) return PixelFormats.Indexed4;
                    if (palette.Colors.Count == 256) return PixelFormats.Indexed8;
                    throw new InvalidOperationException("Invalid palette count: " + palette.Colors.Count);
                }
                // Only CMYK, RGB and gray have formats here; any other type without a palette
                // reaches the throw at the end.
                if (cs == CS.DeviceCMYK) {
                    return PixelFormats.Cmyk32;
                }
                if (cs == CS.DeviceRGB) {
                    // Alpha is taken from the pixel data, not from the color space, and selects a
                    // 32-bit BGRA or a 24-bit BGR layout.
                    if (hasAlpha) {
                        return PixelFormats.Bgra32;
                    } else {
                        return PixelFormats.Bgr24;
                    }
                }
                if (cs == CS.DeviceGray) {
                    return PixelFormats.Gray8;
                }

                throw new InvalidOperationException("Unsupported color space in CreatePixelFormat: " + cs);
            }
            /// <summary>
            /// Returns the stored BitmapSource itself, not a copy.
            /// </summary>
            public BitmapSource Bitmap {
                get { return mBitmap; }
            }
        }

        #endregion

        #region GeometryProxy

        /// <summary>
        /// Owns a PathGeometry that exporters build from several inputs, transform, intersect with
        /// clip shapes and write back out as XPS or VML path strings.
        /// </summary>
        public sealed class GeometryProxy {
            /// <summary>
            /// Formats one point, optionally mapped through a transform, as text for a path
            /// command; NewPoint is the formatter the constructors pass when none is given.
            /// </summary>
            public delegate string PointCallback(double inX, double inY, XTransform inMatrix);

            /// <summary>
            /// Clones the other proxy's geometry, so later Intersect or SetFillRule calls on either
            /// proxy leave the other unchanged.
            /// </summary>
            public GeometryProxy(GeometryProxy inProxy) {
                mGeometry = inProxy.Geometry.Clone();
            }
            public GeometryProxy(PathGeometry inGeometry) {
                mGeometry = inGeometry.Clone();
            }
            /// <summary>
            /// TransformedGeometry returns a new geometry, so the input is left unchanged.
            /// </summary>
            public GeometryProxy(PathGeometry inGeometry, XTransform inMatrix) {
                mGeometry = TransformedGeometry(inGeometry, inMatrix);
            }
            /// <summary>
            /// Clip regions and tessellations are written as a path string and parsed back through
            /// Geometry.Parse into a fresh PathGeometry; the overloads differ only in the transform
            /// and point formatter, a null transform meaning points are written untransformed.
            /// </summary>
            public GeometryProxy(ClipRegion inRegion) {
                string path = CreateXPSPath(inRegion, null, NewPoint);
                mGeometry = new PathGeometry();
                mGeometry.AddGeometry(System.Windows.Media.Geometry.Parse(path));
            }
            public GeometryProxy(ClipRegion inRegion, XTransform inMatrix) {
                string path = CreateXPSPath(inRegion, inMatrix, NewPoint);
                mGeometry = new PathGeometry();
                mGeometry.AddGeometry(System.Windows.Media.Geometry.Parse(path));
            }
            public GeometryProxy(ClipRegion inRegion, XTransform inMatrix, PointCallback inCallback) {
                string path = CreateXPSPath(inRegion, inMatrix, inCallback);
                mGeometry = new PathGeometry();
                mGeometry.AddGeometry(System.Windows.Media.Geometry.Parse(path));
            }
            public GeometryProxy(PathTessellation geo, XTransform inMatrix) {
                string path = CreateXPSPath(geo, inMatrix, NewPoint);
                mGeometry = new PathGeometry();
                mGeometry.AddGeometry(System.Windows.Media.Geometry.Parse(path));
            }
            public GeometryProxy(PathTessellation geo, XTransform inMatrix, PointCallback inCallback) {
                string path = CreateXPSPath(geo, inMatrix, inCallback);
                mGeometry = new PathGeometry();
                mGeometry.AddGeometry(System.Windows.Media.Geometry.Parse(path));
            }

            /// <summary>
            /// Writes the XPS path mini-language: M starts a figure, L adds a line, C adds a cubic
            /// Bezier with two control points and an end point, z closes the figure. Each point is
            /// formatted by inPointCallback, which may apply inMatrix.
            /// </summary>
            public static string CreateXPSPath(ClipRegion inRegion, XTransform inMatrix, PointCallback inPointCallback) {
                StringBuilder building = new StringBuilder();
                if (!inRegion.EvenOdd) {
                    // "F 1" selects the nonzero winding rule in XPS syntax, so it is written here
                    // only when the region is not even-odd.
                    building.Append("F 1 ");    // use non zero winding fill rule
                }
                for (int i = 0; i < inRegion.Points.Length; i++) {
                    // The 0x80 bit marks a point that closes its subpath, as
                    // PathPointType.CloseSubpath does; masking it off leaves the point type. Any
                    // type other than Start, Line or Bezier writes no command.
                    PathPointType type = (PathPointType)((byte)inRegion.PointTypes[i] & ~0x80);
                    string current = inPointCallback(inRegion.Points[i].X, inRegion.Points[i].Y, inMatrix);
                    if (type == PathPointType.Start) {
                        building.AppendFormat("M {0}", current);
                    }
                    else if (type == PathPointType.Line) {
                        building.AppendFormat(" L {0}", current);
                    }
                    else if (type == PathPointType.Bezier) {
                        // A Bezier uses the current point and the next two; after these increments
                        // i addresses the end point, and the loop's own increment moves past it.
                        i++;
                        string p2 = inPointCallback(inRegion.Points[i].X, inRegion.Points[i].Y, inMatrix);
                        i++;
                        string p3 = inPointCallback(inRegion.Points[i].X, inRegion.Points[i].Y, inMatrix);
                        building.AppendFormat(" C {0} {1} {2}", current, p2, p3);
                    }
                    // The close marker is tested on the point last consumed, which for a Bezier is
                    // its end point, so z follows that point's command.
                    if ((inRegion.PointTypes[i] & ClipRegion.PointType.Closed) == ClipRegion.PointType.Closed) {
                        building.Append(" z ");
                    }
                }
                return building.ToString();
            }
            /// <summary>
            /// Writes the same syntax as the ClipRegion overload from parallel Vertices and Flags
            /// arrays, each flag holding a PathPointType in its low bits and the close marker in
            /// bit 0x80.
            /// </summary>
            public static string CreateXPSPath(PathTessellation geo, XTransform inMatrix, PointCallback inPointCallback) {
                // Only line-based tessellations can be written; any other geometry type throws
                // GraphicsException, as does a flags array whose length differs from the vertex
                // array.
                if (geo.Type != PathObject.GeometryType.Lines) {
                    throw new GraphicsException("CreateXPSPath: Unexpected type of Geometry!");
                }
                if (geo.Flags.Length != geo.Vertices.Length) {
                    throw new GraphicsException("CreateXPSPath: Mismatching array sizes for vertices and flags!");
                }
                StringBuilder building = new StringBuilder();
                // This overload writes "F 1" (nonzero) when the geometry is not even-odd, which is
                // the same condition as the ClipRegion and PathGeometry overloads.
                if (!geo.EvenOdd) {
                    building.Append("F 1 ");    // use non zero winding fill rule
                }
                for (int i = 0; i < geo.Vertices.Length; i++) {
                    byte flag = geo.Flags[i];
                    PathPointType type = (PathPointType)(flag & ~0x80);
                    // Read before the type test so Start and Line points can close a figure; the
                    // Bezier branch replaces it with its end point's flag.
                    bool closed = (flag & 0x80) != 0;
                    if (type == PathPointType.Start) {
                        string current = inPointCallback(geo.Vertices[i].X, geo.Vertices[i].Y, inMatrix);
                        building.AppendFormat("M {0}", current);
                    }
                    else if (type == PathPointType.Line) {
                        string current = inPointCallback(geo.Vertices[i].X, geo.Vertices[i].Y, inMatrix);
                        building.AppendFormat(" L {0}", current);
                    }
                    else if (type == PathPointType.Bezier) {
                        string p1 = inPointCallback(geo.Vertices[i+0].X, geo.Vertices[i+0].Y, inMatrix);
                        string p2 = inPointCallback(geo.Vertices[i+1].X, geo.Vertices[i+1].Y, inMatrix);
                        string p3 = inPointCallback(geo.Vertices[i+2].X, geo.Vertices[i+2].Y, inMatrix);
                        // The loop increment adds one more, so a Bezier takes exactly three
                        // vertices; the close flag read is the one on the end vertex.
                        i += 2;
                        closed = (geo.Flags[i] & 0x80) != 0;
                        building.AppendFormat(" C {0} {1} {2}", p1, p2, p3);
                    }
                    if (closed) {
                        building.Append(" z ");
                    }
                }
				return building.ToString();
			}
			/// <summary>
			/// Transforms a clone only for a non-null, non-identity matrix; otherwise the input
			/// geometry is written directly without copying.
			/// </summary>
			public static string CreateXPSPath(PathGeometry inGeometry, XTransform inMatrix) {
                if (inMatrix != null && !inMatrix.Matrix.IsIdentity) {
                    inGeometry = TransformedGeometry(inGeometry, inMatrix);
                }
                return CreateXPSPath(inGeometry);
            }
            /// <summary>
            /// Writes a WPF geometry in the same syntax used for clip regions. Only line, Bezier,
            /// polyline and poly-Bezier segments are written; arc and quadratic segments reach the
            /// throw below.
            /// </summary>
            public static string CreateXPSPath(PathGeometry inGeometry) {
                StringBuilder building = new StringBuilder();
                if (inGeometry.FillRule != System.Windows.Media.FillRule.EvenOdd) {
                    // The condition tests for a rule other than EvenOdd, since "F 1" stands for nonzero in XPS
                    // syntax; the ClipRegion overload has the same pairing.
                    building.Append("F 1 ");    // use non zero winding fill rule
                }
                foreach (PathFigure fig in inGeometry.Figures) {
                    // Points go to TextUtils.MakeString untransformed, since any transform was
                    // applied to the geometry beforehand.
                    building.AppendFormat("M {0}", TextUtils.MakeString(fig.StartPoint));
                    foreach (PathSegment seg in fig.Segments) {
                        if (seg is LineSegment) {
                            LineSegment tmp = seg as LineSegment;
                            building.AppendFormat(" L {0}", TextUtils.MakeString(tmp.Point));
                        } else if (seg is BezierSegment) {
                            BezierSegment tmp = seg as BezierSegment;
                            building.AppendFormat(" C {0} {1} {2}", TextUtils.MakeString(tmp.Point1), TextUtils.MakeString(tmp.Point2), TextUtils.MakeString(tmp.Point3));
                        } else if (seg is PolyLineSegment) {
                            PolyLineSegment tmp = seg as PolyLineSegment;
                            foreach (Point pt in tmp.Points) {
                                building.AppendFormat(" L {0}", TextUtils.MakeString(pt));
                            }
                        } else if (seg is PolyBezierSegment) {
                            PolyBezierSegment tmp = seg as PolyBezierSegment;
                            // Each group of three points becomes one C command; six points give
                            // two curves.
                            for (int idx = 0; idx < tmp.Points.Count; idx += 3) {
                                building.AppendFormat(" C {0} {1} {2}", TextUtils.MakeString(tmp.Points[idx]), TextUtils.MakeString(tmp.Points[idx+1]), TextUtils.MakeString(tmp.Points[idx+2]));
                            }
                        } else {
                            throw new InvalidOperationException("Unexpected segment type.");
                        }
                    }
                    if (fig.IsClosed) {
                        building.Append(" z ");
                    }
                }
                return building.ToString();
            }
            /// <summary>
            /// Handles the transform as the XPS overload does and produces VML syntax instead.
            /// </summary>
            public static string CreateVMLPath(PathGeometry inGeometry, XTransform inMatrix) {
                if (inMatrix != null && !inMatrix.Matrix.IsIdentity) {
                    inGeometry = TransformedGeometry(inGeometry, inMatrix);
                }
                return CreateVMLPath(inGeometry);
            }
            /// <summary>
            /// Writes VML commands: m, l and c match M, L and C above, x closes a figure and a
            /// final e ends the path. No fill rule is written, and NewVmlPoint rounds every
            /// coordinate to a whole number.
            /// </summary>
            public static string CreateVMLPath(PathGeometry inGeometry) {
                StringBuilder building = new StringBuilder();
                foreach (PathFigure fig in inGeometry.Figures) {
                    building.AppendFormat("m {0}", NewVmlPoint(fig.StartPoint));
                    foreach (PathSegment seg in fig.Segments) {
                        if (seg is LineSegment) {
                            LineSegment tmp = seg as LineSegment;
                            building.AppendFormat(" l {0}", NewVmlPoint(tmp.Point));
                        } else if (seg is BezierSegment) {
                            BezierSegment tmp = seg as BezierSegment;
                            building.AppendFormat(" c {0} {1} {2}", NewVmlPoint(tmp.Point1), NewVmlPoint(tmp.Point2), NewVmlPoint(tmp.Point3));
                        } else if (seg is PolyLineSegment) {
                            PolyLineSegment tmp = seg as PolyLineSegment;
                            foreach (Point pt in tmp.Points) {
                                building.AppendFormat(" l {0}", NewVmlPoint(pt));
                            }
                        } else if (seg is PolyBezierSegment) {
                            PolyBezierSegment tmp = seg as PolyBezierSegment;
                            for (int idx = 0; idx < tmp.Points.Count; idx += 3) {
                                building.AppendFormat(" c {0} {1} {2}", NewVmlPoint(tmp.Points[idx]), NewVmlPoint(tmp.Points[idx+1]), NewVmlPoint(tmp.Points[idx+2]));
                            }
                        } else {
                            throw new InvalidOperationException("Unexpected segment type.");
                        }
                    }
                    if (fig.IsClosed) {
                        building.Append(" x ");
                    }
                }
                // Appended even when there are no figures, so an empty geometry gives just "e".
                building.Append("e");
                return building.ToString();
            }
            public PathGeometry TransformedGeometry(XTransform inMatrix) {
                return TransformedGeometry(Geometry, inMatrix);
            }
            /// <summary>
            /// Returns a transformed deep clone and never edits the input. Line, Bezier, quadratic,
            /// arc and the three poly segment types are handled; points go through the matrix
            /// directly, while arcs get new radii and rotation, since an affine map turns an
            /// ellipse into another ellipse whose axes cannot be found by moving points alone.
            /// </summary>
            public static PathGeometry TransformedGeometry(PathGeometry inGeometry, XTransform inMatrix) {
                // A null or identity matrix still yields a clone, so the caller always owns the
                // result.
                if (inMatrix == null || inMatrix.Matrix.IsIdentity) {
                    return inGeometry.Clone();
                }
                double[] elements = inMatrix.Elements;
                PathGeometry geo = inGeometry.Clone();
                // The six elements fill the WPF Matrix constructor in order, so Elements must be
                // laid out as M11, M12, M21, M22, OffsetX, OffsetY.
                Matrix matrix = new Matrix(elements[0], elements[1], elements[2], elements[3], elements[4], elements[5]);
                foreach (PathFigure fig in geo.Figures) {
                    // Figures are edited in place on the clone; the start point moves with the
                    // same matrix as every segment point.
                    fig.StartPoint = matrix.Transform(fig.StartPoint);
                    foreach (PathSegment seg in fig.Segments) {
                        LineSegment lineSeg = seg as LineSegment;
                        if (lineSeg != null) {
                            lineSeg.Point = matrix.Transform(lineSeg.Point);
                            continue;
                        }
                        BezierSegment bezierSeg = seg as BezierSegment;
                        if (bezierSeg != null) {
                            bezierSeg.Point1 = matrix.Transform(bezierSeg.Point1);
                            bezierSeg.Point2 = matrix.Transform(bezierSeg.Point2);
                            bezierSeg.Point3 = matrix.Transform(bezierSeg.Point3);
                            continue;
                        }
                        QuadraticBezierSegment quadraticBezierSeg = seg as QuadraticBezierSegment;
                        if (quadraticBezierSeg != null) {
                            quadraticBezierSeg.Point1 = matrix.Transform(quadraticBezierSeg.Point1);
                            quadraticBezierSeg.Point2 = matrix.Transform(quadraticBezierSeg.Point2);
                            continue;
                        }
                        ArcSegment arcSeg = seg as ArcSegment;
                        if (arcSeg != null) {
                            // The arc's start is the previous segment's end, which is transformed
                            // with that segment, so only the end point is mapped here.
                            arcSeg.Point = matrix.Transform(arcSeg.Point);
                            // DX & DY are ignored and forced to zero in WPF
                            // They need to be zeroed here because the code below expects them to be zero
                            // When non-zero, the resulting matrix was not identity and would introduce distortions

                            Matrix transform = matrix;
                            // With translation removed, a matrix that only shifts, say by (10, 5),
                            // becomes identity, and the arc falls through with only its end point
                            // moved.
                            transform.OffsetX = 0;
                            transform.OffsetY = 0;
                            if (!transform.IsIdentity)
                            {

                                // Prepending the arc's own rotation, and below its radii, makes
                                // transform map the unit circle in the arc's frame onto the final
                                // ellipse, so the ellipse's axes follow from this one matrix.
                                if (arcSeg.RotationAngle != 0.0)
                                {
                                    transform.RotatePrepend(arcSeg.RotationAngle);
                                }

                                Size r = arcSeg.Size;
                                double rex = Math.Abs(r.Width);
                                double rey = Math.Abs(r.Height);

                                // Equal radii are not folded in here; they are multiplied into the
                                // eigenvalues further down.
                                if (rex != rey) {
                                    transform.ScalePrepend(rex, rey);
                                }

                                // The sign says whether the map mirrors; the value is also reused
                                // below to detect a map that collapses the ellipse.
                                double expand = transform.Determinant;
                                if (expand<0) {
                                    // when matrix expands a shape inside-out, the sweep direction needs to be inverted
                                    arcSeg.SweepDirection = arcSeg.SweepDirection == SweepDirection.Clockwise ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;
                                }

                                // compute svd of the 2x2 matrix that is left after removing translation and final rotation
                                double M11_2 = transform.M12 * transform.M12 + transform.M22 * transform.M22;
                                // These are entries of the product of the transpose with the
                                // matrix: M11_2 is the squared length of the column (M12, M22),
                                // M12_2 that of (M11, M21), and Cupper the dot product of the two
                                // columns.
                                double M12_2 = transform.M11 * transform.M11 + transform.M21 * transform.M21;
                                double Cupper = transform.M11 * transform.M12 + transform.M21 * transform.M22;
                                // The eigenvalues of that symmetric 2x2 matrix solve x² − trace·x
                                // + det = 0, giving (trace ± sqrt(trace² − 4·det)) / 2; they are
                                // the squared stretch factors along the ellipse's two axes.
                                double TraceAtA = M11_2 + M12_2;
                                double rootpart = (TraceAtA * TraceAtA) - 4.0 * (M11_2 * M12_2 - Cupper * Cupper);
                                // For a symmetric matrix this discriminant is not negative in
                                // exact arithmetic; rounding can push it just below zero, so it is
                                // clamped before the square root.
                                rootpart = rootpart <= 0.0 ? 0.0 : Math.Sqrt(rootpart);
                                // diag_a1 is the larger eigenvalue, diag_a2 the smaller.
                                double diag_a1 = (TraceAtA + rootpart) / 2.0;
                                double diag_a2 = (TraceAtA - rootpart) / 2.0;

                                // find eigenvector using first or second column of M*(M')-diag_a1 I
                                // a vector in the null space of M*(M')-diag_a1*I is
                                // (A' A - diag_a1 I) * [Mxx, Mxy] = [0 0] so if A' A - diag_a1 I is [[a, b], [c, d]] then ax + by = 0 and cx + dy = 0
                                // so [-b, a] is in the null space given the ranks are okay (it is for affine transformations)
                                double diff11_x = M11_2 - diag_a1;
                                double diff21_x = M11_2 - diag_a2;
                                double diff;
                                bool xaxis_revert;
                                // Of the two differences against M11_2, the one larger in
                                // magnitude is kept, so the row used is not close to zero;
                                // xaxis_revert records that it came from the smaller eigenvalue
                                // diag_a2.
                                if (Math.Abs(diff11_x) < Math.Abs(diff21_x))
                                {
                                    diff = diff21_x;
                                    xaxis_revert = true;
                                }
                                else
                                {
                                    diff = diff11_x;
                                    xaxis_revert = false;
                                }
                                double diff11_y = M12_2 - diag_a1;
                                double diff21_y = M12_2 - diag_a2;
                                double diffy;
                                bool yaxis_revert;
                                // The same choice for the other diagonal entry M12_2, recorded in
                                // yaxis_revert.
                                if (Math.Abs(diff11_y) < Math.Abs(diff21_y))
                                {
                                    diffy = diff21_y;
                                    yaxis_revert = true;
                                }
                                else
                                {
                                    diffy = diff11_y;
                                    yaxis_revert = false;
                                }

                                double nullspacex, nullspacey;
                                bool xaxis_eigenval_big;
                                // The larger-magnitude difference of the two candidates is paired
                                // with Cupper to form a vector along one axis of the ellipse, and
                                // xaxis_eigenval_big takes the flag of the candidate chosen.
                                if (Math.Abs(diff) < Math.Abs(diffy))
                                {
                                    nullspacey = diffy;
                                    nullspacex = Cupper;
                                    xaxis_eigenval_big = yaxis_revert;
                                }
                                else
                                {
                                    nullspacey = Cupper;
                                    nullspacex = diff;
                                    xaxis_eigenval_big = xaxis_revert;
                                }

                                // When both components are within double.Epsilon no axis direction
                                // is found, and the arc keeps its current size and rotation angle.
                                if ( (nullspacey > double.Epsilon || nullspacey < -double.Epsilon) || (nullspacex > double.Epsilon || nullspacex < -double.Epsilon) ) {
                                    // lengths of projected vectors using th diag_a1 vector when it is not zero
                                    bool width_smaller_than_height;
                                    // A determinant near zero means the map squashes the ellipse
                                    // toward a line, so axis order comes from the original radii
                                    // instead of from projections.
                                    if (expand >= -double.Epsilon && expand <= double.Epsilon) {
                                        width_smaller_than_height = rex < rey;
                                    } else {
                                        // Each value is the squared length of the projection of
                                        // (nullspacey, nullspacex) onto one matrix row, (M11, M12)
                                        // or (M21, M22); M11_2 and M12_2 are reused as scratch.
                                        M11_2 = nullspacey * transform.M11 + nullspacex * transform.M12;
                                        M11_2 = M11_2 * M11_2 / (transform.M11 * transform.M11 + transform.M12 * transform.M12);
                                        M12_2 = nullspacey * transform.M21 + nullspacex * transform.M22;
                                        M12_2 = M12_2 * M12_2 / (transform.M21 * transform.M21 + transform.M22 * transform.M22);
                                        // M11_2 is sum of squared X, Y components of projected nullspace vector which gives the rotation
                                        width_smaller_than_height = M11_2 < M12_2;
                                    }


                                    // Turns the vector a quarter turn, using Cupper as a temporary
                                    // since it is not read again.
                                    if (width_smaller_than_height) { // transpose because rotate angle is the row of the transpose with the biggest component
                                        Cupper = nullspacex;

                                        nullspacex = -nullspacey;
                                        nullspacey = Cupper;
                                    }

                                    // Atan2 takes nullspacex as its first argument and nullspacey
                                    // as its second; the radians are converted to degrees.
                                    M11_2 = Math.Atan2(nullspacex, nullspacey) * 180.0 / Math.PI;
                                    // An ellipse turned by 180 degrees is the same ellipse, so the
                                    // angle is folded into the range above −90 up to 90: 135
                                    // becomes −45 and −90 becomes 90.
                                    if (M11_2 > 90)
                                    {
                                        M11_2 -= 180;
                                    }
                                    else if (M11_2 <= -90)
                                    {
                                        M11_2 += 180;
                                    }
                                    // The prepended arc rotation is part of transform, so this
                                    // angle replaces the old one rather than adding to it.
                                    arcSeg.RotationAngle = M11_2;

                                    // With equal radii no scale was prepended, so the radius is
                                    // applied here: for a radius of 3 the eigenvalues grow
                                    // ninefold and their square roots below threefold.
                                    if (rey == rex) {
                                        diag_a1 *= rex * rex;
                                        diag_a2 *= rex * rex;
                                    }

                                    // Radii are taken as magnitudes. The values here are the
                                    // square roots of the eigenvalues of the squared matrix.
                                    diag_a1 = Math.Sqrt(Math.Abs(diag_a1));
                                    diag_a2 = Math.Sqrt(Math.Abs(diag_a2));

                                    // Width gets the larger radius when width_smaller_than_height
                                    // equals xaxis_eigenval_big, otherwise the smaller one.
                                    if (width_smaller_than_height != xaxis_eigenval_big)
                                    {
                                        r.Width = diag_a2;
                                        r.Height = diag_a1;
                                    }
                                    else
                                    {
                                        r.Width = diag_a1;
                                        r.Height = diag_a2;
                                    }

                                    // Size is a struct, so the edited copy must be assigned back
                                    // for the arc to change.
                                    arcSeg.Size = r;
                                }

                                // Handled arcs skip the point-collection code; an arc with an
                                // identity linear part falls through, but points stays null for
                                // it, so nothing more changes.
                                continue;
                            }
                        }
                        // Each poly segment type holds a PointCollection; whichever one matches is
                        // transformed in place, and a segment matching none leaves points null.
                        PointCollection points = null;
                        if (points == null) {
                            PolyLineSegment polyLineSeg = seg as PolyLineSegment;
                            if (polyLineSeg != null) {
                                points = polyLineSeg.Points;
                            }
						}
						if (points == null) {
							PolyBezierSegment polyBezierSeg = seg as PolyBezierSegment;
							if (polyBezierSeg != null) {
								points = polyBezierSeg.Points;
							}
						}
						if (points == null) {
							PolyQuadraticBezierSegment polyQuadraticBezierSeg = seg as PolyQuadraticBezierSegment;
							if (polyQuadraticBezierSeg != null) {
								points = polyQuadraticBezierSeg.Points;
							}
						}
						if (points != null) {
							for (int i = 0; i < points.Count; ++i) {
								points[i] = matrix.Transform(points[i]);
							}
						}
					}
				}
				return geo;
			}
			/// <summary>
			/// Maps the point through inMatrix when one is given, and passes
			/// NumberFormatInfo.InvariantInfo to the formatter instead of the current culture's
			/// settings.
			/// </summary>
			public static string NewPoint(double inX, double inY, XTransform inMatrix) {
				if (inMatrix != null) {
					double nx, ny;
					inMatrix.Map(inX, inY, out nx, out ny);
					return TextUtils.MakeString(new Point(nx, ny), NumberFormatInfo.InvariantInfo);
				}
				return TextUtils.MakeString(new Point(inX, inY), NumberFormatInfo.InvariantInfo);
			}
			/// <summary>
			/// VML coordinates are whole numbers: each axis goes through Math.Round, which rounds
			/// halves to even (2.5 gives 2, 3.5 gives 4), and the two are joined as "x,y".
			/// </summary>
			public static string NewVmlPoint(Point inPoint) {
				return TextUtils.MakeString((int)Math.Round(inPoint.X, 0)) + "," + TextUtils.MakeString((int)Math.Round(inPoint.Y, 0));
			}
			public void Intersect(GeometryProxy inGeometry) {
				Intersect(inGeometry.mGeometry);
			}
			/// <summary>
			/// Replaces mGeometry with its intersection with inGeometry. A shape counts as empty
			/// when its bounds' width or height is at most double.Epsilon, and as rectangular when
			/// its area equals its bounds' area within double.Epsilon.
			/// </summary>
			public void Intersect(Geometry inGeometry) {
				bool emptyNew = (inGeometry.Bounds.Width <= double.Epsilon || inGeometry.Bounds.Height <= double.Epsilon);
				bool emptyOld = (mGeometry.Bounds.Width <= double.Epsilon || mGeometry.Bounds.Height <= double.Epsilon);
				// Bug#11151, avoid exception, if boundary is empty.
				// If both shapes are empty, or one is empty and the other is rectangular (as determined
				// from its area vs its bounds), the cheaper rectangle intersection is used rather than
				// the more costly geometric intersection of the shape boundaries.
				if ((emptyNew && emptyOld) ||
						(emptyNew && ((Math.Abs(mGeometry.GetArea() - (mGeometry.Bounds.Width * mGeometry.Bounds.Height)) <= double.Epsilon))) ||
						(emptyOld && ((Math.Abs(inGeometry.GetArea() - (inGeometry.Bounds.Width * inGeometry.Bounds.Height)) <= double.Epsilon)))
						) {
					Rect rcOld = mGeometry.Bounds;
					rcOld.Intersect(inGeometry.Bounds);
					// Flattening keeps mGeometry a PathGeometry, the type the Geometry property
					// and the path writers work on.
					mGeometry = new RectangleGeometry(rcOld).GetFlattenedPathGeometry();
				} else {
					// Geometry.Combine returns a PathGeometry, so the field type still holds; the
					// null transform combines the shapes as they stand.
					mGeometry = System.Windows.Media.Geometry.Combine(mGeometry, inGeometry, GeometryCombineMode.Intersect, null);
				}
			}
			/// <summary>
			/// Edits the owned geometry in place; the XPS writers add "F 1" only for a rule other
			/// than EvenOdd.
			/// </summary>
			public void SetFillRule(FillRule inRule) {
				mGeometry.FillRule = inRule;
			}
			/// <summary>
			/// Uses the untransformed XPS writer, so arc or quadratic segments throw here as well.
			/// </summary>
			public override string ToString() {
				return CreateXPSPath(Geometry);
			}
			/// <summary>
			/// Returns the owned geometry itself; changes made through it alter this proxy.
			/// </summary>
			public PathGeometry Geometry {
				get {
					return mGeometry;
				}
			}
			PathGeometry mGeometry;
		}

        #endregion

        #region ColorProxy

        /// <summary>
        /// Pairs a WPF Color with the exporter's transparency info, which is kept by reference and
        /// not converted.
        /// </summary>
        public sealed class ColorProxy {
            public ColorProxy(Color inColor, Exporters.Color.TransparencyInfo inTransparencyInfo) {
                Color = CopyColor(inColor);
                TransparencyInfo = inTransparencyInfo;
            }
            public ColorProxy(ColorProxy inColor) {
                Color = CopyColor(inColor.Color);
                TransparencyInfo = inColor.TransparencyInfo;
            }
            /// <summary>
            /// ConvertColor switches the input color to DeviceRGB; the transparency object is
            /// stored as given.
            /// </summary>
            public ColorProxy(Exporters.Color inColor) {
                Color = ConvertColor(inColor);
                TransparencyInfo = inColor.Transparency;
            }
            public static Color CopyColor(Color inColor) {
                Color newColor = new Color();
                newColor.R = inColor.R;
                newColor.G = inColor.G;
                newColor.B = inColor.B;
                newColor.A = inColor.A;
                return newColor;
            }
            /// <summary>
            /// Assigning DeviceRGB changes the caller's color object before its first three
            /// components are read, so the input stays in DeviceRGB afterwards.
            /// </summary>
            public static Color ConvertColor(Exporters.Color inColor) {
                Color color = new Color();
                inColor.ColorSpace.ColorSpaceType = ColorSpaceType.DeviceRGB;
                // Components are scaled from the range 0 to 1 to bytes with a truncating cast: 0.5
                // gives 127 and 1.0 gives 255.
                color.R = (byte)(inColor.Components[0] * 255);
                color.G = (byte)(inColor.Components[1] * 255);
                color.B = (byte)(inColor.Components[2] * 255);
                // Alpha uses the same truncating scale but comes from the transparency info, not
                // from a color component.
                color.A = (byte)(inColor.Transparency.Alpha * 255);
                return color;
			}
			/// <summary>
			/// Joins the hex forms of R, G, B and A in that order, alpha last.
			/// </summary>
			public override string ToString() {
				return string.Format("{0}{1}{2}{3}",
					TextUtils.MakeStringHex(Color.R),
					TextUtils.MakeStringHex(Color.G),
					TextUtils.MakeStringHex(Color.B),
					TextUtils.MakeStringHex(Color.A));
			}
			public Color Color {
				get;
				private set;
			}
			public Exporters.Color.TransparencyInfo TransparencyInfo {
				get;
				private set;
			}
		}

        #endregion

        #region BrushProxy

        public sealed class BrushProxy {
            /// <summary>
            /// Cap and join types map one to one, with a default for anything unmatched; dash
            /// values are rescaled because WPF dash entries are multiples of the pen thickness, not
            /// absolute lengths.
            /// </summary>
            public static Pen CreatePen(Brush inBrush, StrokeInfo inStrokeInfo) {
                Pen pen = new Pen(inBrush, inStrokeInfo.LineWidth);
                // One cap style serves the start, the end and every dash: Butt maps to Flat, Round
                // to Round, any other value to Square.
                pen.StartLineCap = pen.EndLineCap = pen.DashCap = (inStrokeInfo.LineCap == Exporters.PathObject.LineCapType.Butt ? PenLineCap.Flat : (inStrokeInfo.LineCap == Exporters.PathObject.LineCapType.Round ? PenLineCap.Round : PenLineCap.Square));
                // Bevel and Miter map directly; any other join becomes Round.
                pen.LineJoin = (inStrokeInfo.LineJoin == Exporters.PathObject.LineJoinType.Bevel ? PenLineJoin.Bevel : (inStrokeInfo.LineJoin == Exporters.PathObject.LineJoinType.Miter ? PenLineJoin.Miter : PenLineJoin.Round));
                pen.MiterLimit = inStrokeInfo.MiterLimit;
                if (inStrokeInfo.DashArray.Length != 0) {
                    int numEntries = inStrokeInfo.DashArray.Length;
                    // An odd count gets one extra slot so on and off entries pair up; the extra
                    // entry copies the first dash below.
                    double[] dashArray = new double[(numEntries + numEntries % 2)];
                    for (int i = 0; i < numEntries; i++) {
                        double dashSegment = (double)inStrokeInfo.DashArray[i];
                        // With a nonzero thickness each length is divided by it, so a dash of 6
                        // with width 2 becomes 3; a zero width keeps the raw values and avoids
                        // dividing by zero.
                        dashArray[i] = (pen.Thickness != 0) ? (dashSegment /= pen.Thickness) : dashSegment;
                    }
                    // Fills the padding slot: a single dash of 3 with width 1 becomes [3, 3],
                    // equal on and off lengths.
                    if (numEntries < dashArray.Length) {
                        dashArray[numEntries] = dashArray[0];
                    }
                    // The phase is scaled like the dash lengths, since the DashStyle offset is
                    // also in thickness units.
                    double offset = (pen.Thickness != 0) ? inStrokeInfo.DashPhase / pen.Thickness : inStrokeInfo.DashPhase;
                    pen.DashStyle = new DashStyle(dashArray, offset);
                }
                else {
                    // An empty dash array gives a solid line.
                    pen.DashStyle = DashStyles.Solid;
                }
                return pen;
            }
        }
        #endregion
    }
}
