/*
 * Holds the images found in a document and each place where a content stream draws them. An
 * ImageProperties pairs a document with an image object ID, and Add appends an ImageRendition for
 * each placement. Each rendition stores its page, its stream location and the transform from image
 * space to page space. At construction it works out the effective resolution from that transform.
 * The Dpi properties on ImageProperties report the largest value across all renditions.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;
using WebAlvetor.ABCpdf10;
using WebAlvetor.ABCpdf10.Objects;

namespace WebAlvetor.ABCpdf10.Operations {
    public sealed class ImageProperties {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Doc _doc;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        List<ImageRendition> _renditions = new List<ImageRendition>();

        internal ImageProperties(Doc doc, int id) {
            _doc = doc;
            _id = id;
        }

        /// <summary>
        /// Renditions keep the order in which Add was called. The new rendition is returned so the
        /// caller can refer to it.
        /// </summary>
        internal ImageRendition Add(int pageID, int streamID, int streamOffset, int streamLength, XTransform matrix) {
            ImageRendition res = new ImageRendition(this, pageID, streamID, streamOffset, streamLength, matrix);
            _renditions.Add(res);
            return res;
        }

        internal Doc Doc { get { return _doc; } }
        /// <summary>
        /// The object is looked up in the soup on every read. The as-cast yields null if the ID
        /// does not resolve to a PixMap.
        /// </summary>
        public PixMap PixMap { get { return _doc.ObjectSoup[_id] as PixMap; } }
        public IList<ImageRendition> Renditions { get { return _renditions; } }
        /// <summary>
        /// With no renditions these three getters return 0; otherwise they return the highest value
        /// among the renditions.
        /// </summary>
        public double Dpi { get { double res = 0; foreach (ImageRendition i in _renditions) if (i.Dpi > res) res = i.Dpi; return res; } }
        public double DpiX { get { double res = 0; foreach (ImageRendition i in _renditions) if (i.DpiX > res) res = i.DpiX; return res; } }
        public double DpiY { get { double res = 0; foreach (ImageRendition i in _renditions) if (i.DpiY > res) res = i.DpiY; return res; } }
    }

    public sealed class ImageRendition {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        ImageProperties _image;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _pageID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _streamID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _streamOffset;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _streamLength;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        XTransform _matrix;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        double _xDpi;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        double _yDpi;

        internal ImageRendition(ImageProperties image, int pageID, int streamID, int streamOffset, int streamLength, XTransform matrix) {
            _image = image;
            _pageID = pageID;
            _streamID = streamID;
            _streamOffset = streamOffset;
            _streamLength = streamLength;
            _matrix = matrix;

            // The matrix maps the image's unit square onto the page. The lengths of the mapped
            // unit vectors are the drawn width and height in points.
            double xLen = _matrix.MappedDistance(1, 0);
            double yLen = _matrix.MappedDistance(0, 1);
            // Pixels per point times 72 gives dots per inch. For example, 300 pixels drawn 144
            // points wide gives 300 / 144 * 72 = 150 dpi. Because this is double division, a zero
            // length gives infinity rather than an exception.
            _xDpi = Math.Abs(image.PixMap.Width / xLen) * 72;
            _yDpi = Math.Abs(image.PixMap.Height / yLen) * 72;
        }

        public int PageID { get { return _pageID; } }
        public int StreamID { get { return _streamID; } }
        public StreamObject StreamObject { get { return _image.Doc.ObjectSoup[StreamID] as StreamObject; } }
        public int StreamOffset { get { return _streamOffset; } }
        public int StreamLength { get { return _streamLength; } }
        public XTransform Matrix { get { return _matrix; } }
        /// <summary>
        /// Maps the four corners of the unit square and takes the rectangle that encloses them, so
        /// a rotated or skewed placement yields an axis-aligned box.
        /// </summary>
        public XRect BoundingBox {
            get {
                XPoint[] pts = new XPoint[4];
                pts[0] = new XPoint(0, 1);
                pts[1] = new XPoint(1, 1);
                pts[2] = new XPoint(0, 0);
                pts[3] = new XPoint(1, 0);
                _matrix.TransformPoints(pts);
                return XRect.FromPoints(pts);
            }
        }

        public double Dpi { get { return Math.Max(_xDpi, _yDpi); } }
        public double DpiX { get { return _xDpi; } }
        public double DpiY { get { return _yDpi; } }

        /// <summary>
        /// Points the document at this placement by setting its page, a unit-square rect and the
        /// rendition's matrix. The saver is restored in the finally block, so its saved state is
        /// put back even if one of those settings throws.
        /// </summary>
        public void Focus() {
            TopDownSaver tds = new TopDownSaver(_image.Doc);
            try {
                _image.Doc.Page = _pageID;
                _image.Doc.Rect.SetRect(0, 0, 1, 1);
                _image.Doc.Transform.SetTransform(_matrix);
            } finally {
                tds.Restore();
            }
        }
    }
}
