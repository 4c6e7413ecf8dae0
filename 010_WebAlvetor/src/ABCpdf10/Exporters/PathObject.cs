/*
 * Holds one vector path prepared for export. The constructor stores the style, the two page
 * transforms, the id (whose text is also the hash) and the shared image cache. AddPath then fills
 * the remaining state: a combined matrix, a bounding rectangle, a geometry whose points are
 * relative to that rectangle's left/bottom corner, and solid or pattern fill and stroke brushes.
 * The getters, GetSize and Dispose all expect AddPath to have run first. Pattern images go through
 * the shared ImageCache, so paths with identical pattern bytes reuse one embedded image.
 */
#region Using directives

using System;
using System.Windows;
using System.Windows.Media;

#endregion

namespace WebAlvetor.ABCpdf10.Exporters {
    internal sealed class PathObject : HashableObject, IDisposable {
        private Style mStyle;
        private XTransform mPageTransform;
        private XTransform mPageExternalTransform;
        private bool mEvenOdd;
        private RenderUtils.GeometryProxy mGeometry;
        private XRect mRect;
        private XTransform mMatrix;
        private SolidColorBrush mFill;
        private IEmbeddedImage mFillPattern;
        private SolidColorBrush mStroke;
        private IEmbeddedImage mStrokePattern;
        private PdfStrokeInfo mStrokeInfo;
        private double mStrokeWidth;
        private double mOpacity;
        private uint mId;
        private ImageCache mImageCache;

        public PathObject(Style inStyle, XTransform inPageTransform, XTransform inPageExternalTransform,
            uint inId, ImageCache inImageCache) {
            this.mStyle = inStyle;
            this.mPageTransform = inPageTransform;
            this.mPageExternalTransform = inPageExternalTransform;
            this.mId = inId;
            // The hash is simply the id as invariant text, so ToString and any hash lookups key on
            // the id.
            this.Hash = TextUtils.MakeString(mId);
            this.mImageCache = inImageCache;
        }

        /// <summary>
        /// Releases the rectangle, matrix and stroke info that AddPath set. Each one is nulled
        /// after disposal, so a second call does nothing.
        /// </summary>
        public void Dispose() {
            if (mRect != null) {
                mRect.Dispose();
                mRect = null;
            }
            if (mMatrix != null) {
                mMatrix.Dispose();
                mMatrix = null;
            }
            if (mStrokeInfo != null) {
                mStrokeInfo.Dispose();
                mStrokeInfo = null;
            }
        }

        /// <summary>
        /// This is the stroke width after the path matrix, worked out in AddPath, not the raw PDF
        /// line width.
        /// </summary>
        public double LineWidth {
            get {
                return mStrokeWidth;
            }
        }

        /// <summary>
        /// True for a solid stroke or a pattern stroke, since exactly one of the two is set for a
        /// stroked path.
        /// </summary>
        public bool Stroked {
            get {
                return mStroke != null || mStrokePattern != null;
            }
        }

        public bool Filled {
            get {
                return mFill != null || mFillPattern != null;
            }
        }

        public string GetCoordOrigin(int scaleX, int scaleY) {
            // The origin is always "0,0" whatever the scale, because the geometry points are
            // already shifted to the rectangle's corner.
            return "0," + "0";
        }

        /// <summary>
        /// Scales the bounding size, e.g. width 12.5 at scaleX 2 gives "25". This needs mRect, so
        /// AddPath must have run.
        /// </summary>
        public string GetSize(int scaleX, int scaleY) {
            return TextUtils.MakeString(mRect.Width * scaleX) + "," +
                TextUtils.MakeString(mRect.Height * scaleY);
        }

        public string AddPath(PdfPath inPath, ImageCache.CreateMethod inPatternImageCB) {
            return AddPath(inPath, null, inPatternImageCB);
        }

        /// <summary>
        /// Returns "" for an empty geometry and null otherwise, including when the clip hides the
        /// path entirely. In that case mGeometry stays unset while mRect and mMatrix are already
        /// built.
        /// </summary>
        public string AddPath(PdfPath inPath, XTransform inMatrix, ImageCache.CreateMethod inPatternImageCB) {
            GeometryInfo geometryInfo;
            PdfPath.TesselationSettings path = new PdfPath.TesselationSettings(2, 8, 0u);
            inPath.GenerateGeometry(path, out geometryInfo);
            if (geometryInfo.GeometryType == GeometryType.Empty) {
                return "";
            }

            // calculate the path's completed transformation matrix
            this.mMatrix = new XTransform();
            if (inMatrix != null) {
                this.mMatrix.SetTransform(inMatrix);
            }
            if (!this.mPageTransform.Matrix.IsIdentity) {
                this.mMatrix.PreCombine(this.mPageTransform);
            }
            if (inPath.StrokeInfo != null && !inPath.StrokeInfo.LineMatrix.IsIdentity) {
                this.mMatrix.PreCombine(inPath.StrokeInfo.LineMatrix.Transform);
            }

            this.mEvenOdd = geometryInfo.EvenOdd;

            // Determine the path's bounding box
            this.mRect = new XRect();
            this.mMatrix.Map(geometryInfo.Bounds.Left, geometryInfo.Bounds.Bottom,
                geometryInfo.Bounds.Right, geometryInfo.Bounds.Top, this.mRect);
            // Grows the box by the untransformed line width on every side, e.g. 10x20 at (0,0)
            // with width 1 becomes 12x22 at (-1,-1). This reads StrokeInfo whenever Stroke is set.
            if (inPath.Stroke != null) {
                double lineWidth = inPath.StrokeInfo.LineWidth;
                this.mRect.Move(-lineWidth, -lineWidth);
                this.mRect.Resize(this.mRect.Width + 2 * lineWidth, this.mRect.Height + 2 * lineWidth);
            }

            // The clip is transformed by the same page and optional matrices as the path, so the
            // two can be compared in one space.
            if (this.mStyle.Clip != null) {
                PathGeometry stylePath;
                if (inMatrix == null) {
                    stylePath = this.mStyle.Clip.TransformedGeometry(this.mPageTransform);
                } else if (this.mPageTransform.Matrix.IsIdentity) {
                    stylePath = this.mStyle.Clip.TransformedGeometry(inMatrix);
                } else {
                    using (XTransform o = new XTransform()) {
                        o.SetTransform(inMatrix);
                        o.PreCombine(this.mPageTransform);
                        stylePath = this.mStyle.Clip.TransformedGeometry(o);
                    }
                }

                // use geometry intersections - wasted effort if the full path is contained in the page (most cases?)
                {
                    // FillContainsWithDetail tells us whether the clip misses, fully holds or
                    // partly overlaps the transformed path. Only a partial overlap pays for an
                    // intersection.
                    RenderUtils.GeometryProxy data = new RenderUtils.GeometryProxy(geometryInfo, this.mMatrix);
                    IntersectionDetail intersectionDetail = stylePath.FillContainsWithDetail(data.Geometry);
                    if (intersectionDetail == IntersectionDetail.Empty) {
                        return null;
                    }
                    if (intersectionDetail == IntersectionDetail.FullyContains) {
                        // Translating by the negated left/bottom makes the geometry relative to
                        // the box corner, the same shift NewPoint applies.
                        this.mGeometry = new RenderUtils.GeometryProxy(data.Geometry,
                            new XTransform(1, 0, 0, 1, -this.mRect.Left, -this.mRect.Bottom));
                    } else {
                        data.Intersect(stylePath);
                        this.mGeometry = new RenderUtils.GeometryProxy(data.Geometry,
                            new XTransform(1, 0, 0, 1, -this.mRect.Left, -this.mRect.Bottom));
                    }
                }
            }
            else {
                // With no clip, each point is passed to NewPoint while the proxy is built, so
                // mRect must already be set at this point.
                this.mGeometry = new RenderUtils.GeometryProxy(geometryInfo, this.mMatrix, NewPoint);
            }

            if (inPath.Fill != null) {
                if (inPath.Fill.BrushType == PdfBrushType.Pattern) {
                    this.mFillPattern = AddPatternBitmap(inPath.Fill.Pattern, inPatternImageCB);
                } else {
                    // The solid colour comes from the style, not from the path's brush object.
                    this.mFill = new SolidColorBrush(this.mStyle.Fill);
                }
                // Fill and stroke both set the opacity from the same path alpha, so the value is
                // the same either way.
                this.mOpacity = inPath.Alpha;
            }
            if (inPath.Stroke != null) {
                if (inPath.Stroke.BrushType == PdfBrushType.Pattern) {
                    this.mStrokePattern = AddPatternBitmap(inPath.Stroke.Pattern, inPatternImageCB);
                } else {
                    this.mStroke = new SolidColorBrush(this.mStyle.Stroke);
                }
                this.mOpacity = inPath.Alpha;
                this.mStrokeInfo = inPath.StrokeInfo;
                // the calculation here for the line thickness seems to work well:
                XRect rect = XRect.FromSides(0, 0, mStrokeInfo.LineWidth, mStrokeInfo.LineWidth);
                XPoint[] transformed = this.mMatrix.TransformPoints(rect.GetCorners());
                XRect rectLine = XRect.FromPoints(transformed);
                this.mStrokeWidth = (Math.Abs(rectLine.Width) + Math.Abs(rectLine.Height)) / 2.0;
            }
            return null;
        }

        /// <summary>
        /// Images are keyed by a hash of the pattern's scan buffer, so identical bitmaps are
        /// created and embedded only once per cache.
        /// </summary>
        private IEmbeddedImage AddPatternBitmap(PdfPatternBitmap inBitmap, ImageCache.CreateMethod inImageCB) {
            string hash = MakeHash(inBitmap.ScanInfo.Buff);
            IEmbeddedImage imageMain = this.mImageCache.Get(hash);
            if (imageMain == null) {
                RenderUtils.BitmapProxy data = new RenderUtils.BitmapProxy(inBitmap);
                // Places the bitmap at its left/top offset, then applies the page's external
                // transform before calling the creator.
                using (XTransform o = new XTransform(1, 0, 0, 1, inBitmap.Left, inBitmap.Top)) {
                    o.Multiply(this.mPageExternalTransform);
                    imageMain = inImageCB(data.Bitmap, hash, this.mStyle, o, true);
                }
                imageMain.SetView(inBitmap.ViewX, inBitmap.ViewY, inBitmap.ViewWidth, inBitmap.ViewHeight);
                // The view is set before embedding, and only a fully embedded image is added to
                // the cache.
                imageMain.Embed();
                this.mImageCache.Add(hash, imageMain);
            }
            return imageMain;
        }

        /// <summary>
        /// Maps the point, then shifts it by the box corner. With an identity matrix, (15,30) and a
        /// box at left 10, bottom 20 gives "5,10".
        /// </summary>
        public string NewPoint(double inX, double inY, XTransform inMatrix) {
            double newX, newY;
            inMatrix.Map(inX, inY, out newX, out newY);
            newX -= this.mRect.Left;
            newY -= this.mRect.Bottom;
            return TextUtils.MakeString(new Point(newX, newY));
        }

        public override string ToString() {
            return Hash;
        }

        public Style Style {
            get {
                return mStyle;
            }
        }

        public bool EvenOdd {
            get {
                return mEvenOdd;
            }
        }

        public RenderUtils.GeometryProxy Geometry {
            get {
                return mGeometry;
            }
        }

        public XRect Rect {
            get {
                return mRect;
            }
        }

        public XTransform Matrix {
            get {
                return mMatrix;
            }
        }

        public SolidColorBrush Fill {
            get {
                return mFill;
            }
        }

        public IEmbeddedImage FillPattern {
            get {
                return mFillPattern;
            }
        }

        public SolidColorBrush Stroke {
            get {
                return mStroke;
            }
        }

        public IEmbeddedImage StrokePattern {
            get {
                return mStrokePattern;
            }
        }

        public PdfStrokeInfo StrokeInfo {
            get {
                return mStrokeInfo;
            }
        }

        public double Opacity {
            get {
                return mOpacity;
            }
        }

        public uint Id {
            get {
                return mId;
            }
        }
    }
}
