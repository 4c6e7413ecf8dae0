/*
 * Wraps System.Drawing (GDI+) objects behind internal types with matching names, so calling code
 * uses these types and only the wrappers touch GDI+. Each wrapper stores its GDI+ object in a
 * field and hands it back through implicit or explicit conversion operators. Enum arguments are
 * cast by numeric value to their GDI+ counterparts. Disposable wrappers dispose the held object
 * and suppress finalization, and their finalizers call the same Dispose. Image encoding goes
 * through a single JPEG codec description, and DrawingUtils adds point parsing and affine
 * transforms over PointV arrays.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using WebAlvetor.ABCpdf14.Internal.Drawing;
using WebAlvetor.FlashEngine;

namespace WebAlvetor.ABCpdf14.Internal.WSG.Drawing
{

    using DrawingFont = System.Drawing.Font;

    #region Bitmap

    /// <summary>
    /// Keeps the GDI+ bitmap in a typed field and also in the base Image._v, so Graphics.FromImage
    /// and the Bitmap members reach the same object.
    /// </summary>
    internal sealed class Bitmap : Image
    {
        private Bitmap()
        {
        }

        public Bitmap(Stream stm)
        {
            bitmap = new System.Drawing.Bitmap(stm);
            _v = bitmap;
        }

        /// <summary>
        /// Creates a new GDI+ bitmap from the other wrapper's underlying image; the source stays
        /// owned by its own wrapper.
        /// </summary>
        public Bitmap(Image img)
        {
            bitmap = new System.Drawing.Bitmap(img._v);
            _v = bitmap;
        }

        /// <summary>
        /// The PixelFormat is cast by numeric value, so the local enum must keep GDI+'s values.
        /// 32-bit ARGB is the default.
        /// </summary>
        public Bitmap(int width, int height, PixelFormat format = PixelFormat.Format32bppArgb)
        {
            bitmap = new System.Drawing.Bitmap(width, height, (global::System.Drawing.Imaging.PixelFormat)format);
            _v = bitmap;
        }

        public static implicit operator System.Drawing.Bitmap(Bitmap bm)
        {
            return bm.bitmap;
        }

        /// <summary>
        /// Checks _v because the private constructor leaves it unset, and Dispose would otherwise
        /// dereference null during finalization.
        /// </summary>
        ~Bitmap()
        {
            if(_v != null)
                Dispose();
        }

        /// <summary>
        /// Disposing _v also releases the object held in the bitmap field, since both refer to one
        /// object.
        /// </summary>
        public override void Dispose()
        {
            _v.Dispose();
            System.GC.SuppressFinalize(this);
        }

        public int Width
        {
            get { return bitmap.Width; }
        }

        public int Height
        {
            get { return bitmap.Height; }
        }

        public PixelFormat PixelFormat
        {
            get { return (PixelFormat)bitmap.PixelFormat; }
        }

        /// <summary>
        /// Locks the area through GDI+ and wraps the result. Pass the returned BitmapData to
        /// UnlockBits, which hands its inner GDI+ data back.
        /// </summary>
        public BitmapData LockBits(Rectangle rect, ImageLockMode flags, PixelFormat format)
        {
            return new BitmapData(bitmap.LockBits((global::System.Drawing.Rectangle)rect, (global::System.Drawing.Imaging.ImageLockMode)flags, (global::System.Drawing.Imaging.PixelFormat)format));
        }

        public void UnlockBits(BitmapData data)
        {
            bitmap.UnlockBits(data._v);
        }

        /// <summary>
        /// The getter wraps whatever GDI+ returns in a new ColorPalette; the setter unwraps it
        /// through ColorPalette's implicit conversion.
        /// </summary>
        public ColorPalette Palette
        {
            get
            {
                var palette = bitmap.Palette;
                return new ColorPalette(palette);
            }
            set
            {
                bitmap.Palette = (global::System.Drawing.Imaging.ColorPalette)value;
            }
        }

        /// <summary>
        /// Writes the bitmap to the stream in the GDI+ JPEG format.
        /// </summary>
        public void Save(Stream stm, ImageFormat format)
        {
            bitmap.Save(stm, global::System.Drawing.Imaging.ImageFormat.Jpeg);
        }

        /// <summary>
        /// Reads the quality from the first parameter slot, which must be filled, and rebuilds it
        /// as a GDI+ Quality parameter in a one-slot EncoderParameters. The encoder is the first
        /// local entry, which is the JPEG description. The GDI+ encoder with the matching FormatID
        /// then performs the save.
        /// </summary>
        public void Save(Stream stm, ImageCodecInfo codec, EncoderParameters pars)
        {
            var qualityParamID = pars.Param[0].Value;
            var myEncoder = ImageCodecInfo.GetImageEncoders()[0];
            var myEncoderParameter = new global::System.Drawing.Imaging.EncoderParameter(global::System.Drawing.Imaging.Encoder.Quality, (long)qualityParamID);
            var myEncoderParameters = new global::System.Drawing.Imaging.EncoderParameters();
            myEncoderParameters.Param[0] = myEncoderParameter;
            // GDI+ encoders are matched by format GUID, because the local ImageCodecInfo carries
            // only that GUID.
            var gdiCodec = Array.Find(global::System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders(), e => e.FormatID == myEncoder.FormatID);
            bitmap.Save(stm, gdiCodec, myEncoderParameters);
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private System.Drawing.Bitmap bitmap;
    }
    #endregion

    #region BitmapData

    /// <summary>
    /// Read-only view over a locked GDI+ area. Scan0 and Stride describe the raw pixel memory,
    /// which is usable only until UnlockBits.
    /// </summary>
    internal sealed class BitmapData
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Drawing.Imaging.BitmapData _v;

        internal BitmapData(System.Drawing.Imaging.BitmapData data)
        {
            _v = data;
        }

        public int Width
        {
            get { return _v.Width; }
        }

        public int Height
        {
            get { return _v.Height; }
        }

        /// <summary>
        /// Stride is the number of bytes per row, which can be larger than Width times bytes per
        /// pixel because rows are padded.
        /// </summary>
        public int Stride
        {
            get { return _v.Stride; }
        }

        public IntPtr Scan0
        {
            get { return _v.Scan0; }
        }

        public PixelFormat PixelFormat
        {
            get { return (PixelFormat)_v.PixelFormat; }
        }
    }
    #endregion

    #region Color

    /// <summary>
    /// Wrapper over a System.Drawing.Color; it exposes only R, G, B and the packed ARGB value.
    /// </summary>
    internal sealed class Color
    {
        public Color(in System.Drawing.Color c)
        {
            color = c;
        }

        public static Color FromArgb(int red, int green, int blue)
        {
            var c = System.Drawing.Color.FromArgb(255, red, green, blue);
            return new Color(c);
        }

        /// <summary>
        /// Unpacks a 0xAARRGGBB int: bits 24–31 are alpha, 16–23 red, 8–15 green and 0–7 blue.
        /// Masking with 255 undoes the sign extension of the arithmetic shift, so 0x80FF0000, which
        /// is negative as an int, gives A=128, R=255, G=0, B=0.
        /// </summary>
        public static Color FromArgb(int argb)
        {
            var c = System.Drawing.Color.FromArgb((argb >> 24) & 255, (argb >> 16) & 255, (argb >> 8) & 255, argb & 255);
            return new Color(c);
        }

        public int ToArgb()
        {
            return color.ToArgb();
        }

        public Byte R => color.R;

        public Byte G => color.G;

        public Byte B => color.B;

        /// <summary>
        /// Builds a new opaque instance on each access.
        /// </summary>
        static public Color Black
        {
            get { return FromArgb(0, 0, 0); }
        }

        static public Color White
        {
            get { return FromArgb(255, 255, 255); }
        }

        public static implicit operator System.Drawing.Color(Color v)
        {
            return v.color;
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private System.Drawing.Color color;
    }
    #endregion

    #region ColorPalette

    internal class ColorPalette
    {
        protected ColorPalette()
        {
        }

        internal ColorPalette(in System.Drawing.Imaging.ColorPalette p)
        {
            _v = p;
        }

        /// <summary>
        /// Builds a fresh array of wrappers on every read, so writing into the returned array does
        /// not alter the palette.
        /// </summary>
        public Color[] Entries
        {
            get
            {
                var cs = _v.Entries;
                var n = cs.Length;
                var entries = new Color[n];
                for(var i = 0; i < n; i++)
                    entries[i] = new Color(cs[i]);
                return entries;
            }
        }

        public static implicit operator System.Drawing.Imaging.ColorPalette(ColorPalette v)
        {
            return v._v;
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Drawing.Imaging.ColorPalette _v;
    }
    #endregion

    #region DrawingUtils

    internal static class DrawingUtils
    {
        public static PointV Scale(PointV pt, double scale)
        {
            return new PointV(pt.X * scale, pt.Y * scale);
        }

        /// <summary>
        /// Splits on spaces, commas and semicolons, drops empty pieces, then pairs the numbers as
        /// X,Y. An odd trailing number is dropped by integer division: "1,2 3;4 5" yields five
        /// parts and the two points (1,2) and (3,4). Parsing uses the invariant culture, so '.' is
        /// the decimal separator, and a non-numeric piece throws FormatException.
        /// </summary>
        public static PointV[] StringParamToPointVArray(String s)
        {
            var parts = s.Split(new char[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);

            var points = new PointV[parts.Length / 2];
            for(var i = 0; i < points.Length; i++)
            {
                points[i].X = Double.Parse(parts[i*2], System.Globalization.NumberFormatInfo.InvariantInfo);
                points[i].Y = Double.Parse(parts[i*2+1], System.Globalization.NumberFormatInfo.InvariantInfo);
            }
            return points;
        }

        /// <summary>
        /// Overwrites each point in place with its matrix-transformed position.
        /// </summary>
        public static void TransformPoints(MatrixD matrix, PointV[] points)
        {
            for(int i = 0, n = points.Length; i < n; i++)
                matrix.TransformPoint(points[i].X, points[i].Y, out points[i].X, out points[i].Y);
        }

        public static void TransformPoints(NTransform trans, PointV[] points)
        {
            // Starts from identity values because GetTransform takes the six coefficients by ref.
            double a = 1.0, b = 0.0, c = 0.0, d = 1.0, e = 0.0, f = 0.0;
            trans.GetTransform(ref a, ref b, ref c, ref d, ref e, ref f);

            int ie = points.Length, i = 0;
            while(i < ie)
            {
                double x = points[i].X, y = points[i].Y;
                // Applies the affine form x' = a·x + c·y + e and y' = b·x + d·y + f. With a=d=2,
                // b=c=0, e=10 and f=5, the point (1,1) becomes (12,7).
                points[i].X = a * x + c * y + e;
                points[i].Y = b * x + d * y + f;
                i++;
            }
        }
    }
    #endregion

    #region EncoderParameter

    /// <summary>
    /// Pairs an Encoder with an integer value; Bitmap.Save reads Value as the JPEG quality.
    /// </summary>
    internal class EncoderParameter
    {
        public Encoder Encoder;
        public int Value = 75;

        public EncoderParameter(Encoder encoder, int value)
        {
            this.Encoder = encoder;
            this.Value = value;
        }
    }
    #endregion

    #region EncoderParameters

    internal class EncoderParameters
    {
        /// <summary>
        /// Holds one slot, which Bitmap.Save reads at index 0; it starts null and must be set
        /// before saving.
        /// </summary>
        public EncoderParameter[] Param = new EncoderParameter[1];
    }
    #endregion

    #region Font

    internal sealed class Font : IDisposable
    {
        /// <summary>
        /// Builds the GDI+ font, then caches a FontFamily wrapper around the family GDI+ resolved
        /// for it.
        /// </summary>
        public Font(FontFamily family, float emSize, FontStyle fontStyle, GraphicsUnit unit)
        {
            // The style and unit enums are cast by numeric value to the GDI+ enums.
            _v = new DrawingFont(family._v, emSize, (global::System.Drawing.FontStyle)fontStyle, (global::System.Drawing.GraphicsUnit)unit);
            FontFamily = new FontFamily(_v.FontFamily);
        }

        public Font(string name, float emSize, FontStyle fontStyle, GraphicsUnit unit)
        {
            _v = new DrawingFont(name, emSize, (global::System.Drawing.FontStyle)fontStyle, (global::System.Drawing.GraphicsUnit)unit);
            FontFamily = new FontFamily(_v.FontFamily);
        }

        /// <summary>
        /// Calls Dispose unconditionally. Because Dispose suppresses finalization, a font disposed
        /// explicitly is not disposed again here.
        /// </summary>
        ~Font()
        {
            Dispose();
        }

        public void Dispose()
        {
            _v.Dispose();
            System.GC.SuppressFinalize(this);
        }

        public FontFamily FontFamily
        {
            get { return fontFamily; }
            private set { fontFamily = value; }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Drawing.Font _v;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private FontFamily fontFamily;
    }
    #endregion

    #region FontFamily

    internal sealed class FontFamily
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Drawing.FontFamily _v;

        public FontFamily(System.Drawing.FontFamily family)
        {
            _v = family;
        }

        /// <summary>
        /// Shared wrappers over the GDI+ generic families, created once when the type initialises.
        /// </summary>
        public static FontFamily GenericSerif = new FontFamily(System.Drawing.FontFamily.GenericSerif);
        public static FontFamily GenericSansSerif = new FontFamily(System.Drawing.FontFamily.GenericSansSerif);
        public static FontFamily GenericMonospace = new FontFamily(System.Drawing.FontFamily.GenericMonospace);

        public string Name => _v.Name;

        /// <summary>
        /// Line spacing, ascent and descent come back in the family's design units, not in pixels
        /// or points.
        /// </summary>
        public int GetLineSpacing(FontStyle fontStyle)
        {
            return _v.GetLineSpacing((global::System.Drawing.FontStyle)fontStyle);
        }

        public int GetCellAscent(FontStyle fontStyle)
        {
            return _v.GetCellAscent((global::System.Drawing.FontStyle)fontStyle);
        }

        public int GetCellDescent(FontStyle fontStyle)
        {
            return _v.GetCellDescent((global::System.Drawing.FontStyle)fontStyle);
        }
    }
    #endregion

    #region Graphics

    internal sealed class Graphics : IDisposable
    {
        private Graphics()
        {
        }

        private Graphics(System.Drawing.Graphics graphics)
        {
            _v = graphics;
        }

        /// <summary>
        /// Reads the base Image._v, so it works for any wrapper that has set it, such as Bitmap.
        /// </summary>
        public static Graphics FromImage(Image image)
        {
            return new Graphics(System.Drawing.Graphics.FromImage(image._v));
        }

        ~Graphics()
        {
            Dispose();
        }

        public void Dispose()
        {
            _v.Dispose();
            System.GC.SuppressFinalize(this);
        }

        public SizeF MeasureString(String text, Font font, SizeF size)
        {
            return (SizeF)_v.MeasureString(text, font._v, new System.Drawing.SizeF(size.Width, size.Height));
        }

        /// <summary>
        /// The int is used for both width and height of the layout box; for example, 100 measures
        /// within 100×100.
        /// </summary>
        public SizeF MeasureString(String text, Font font, int size)
        {
            return (SizeF)_v.MeasureString(text, font._v, new System.Drawing.Size(size, size));
        }

        public SizeF MeasureString(String text, Font font)
        {
            return (SizeF)_v.MeasureString(text, font._v);
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Drawing.Graphics _v;
    }
    #endregion

    #region GraphicsPath

    internal sealed class GraphicsPath : IDisposable
    {
        public GraphicsPath() : this(null)
        {
        }

        /// <summary>
        /// A null source gives a new empty path; otherwise the GDI+ path is cloned so the two
        /// wrappers do not share geometry. PathPoints is created after path is set because it reads
        /// through this instance.
        /// </summary>
        private GraphicsPath(GraphicsPath source)
        {
            path = source != null ? (System.Drawing.Drawing2D.GraphicsPath)source.path.Clone() : new System.Drawing.Drawing2D.GraphicsPath();
            PathPoints = new PointArray(this);
        }

        ~GraphicsPath()
        {
            Dispose();
        }

        public void Dispose()
        {
            path.Dispose();
            System.GC.SuppressFinalize(this);
        }

        public int PointCount
        {
            get { return path.PointCount; }
        }

        public byte[] PathTypes
        {
            get { return path.PathTypes; }
        }

        public PointArray PathPoints
        {
            get
            {
                return pathPoints;
            }
            private set
            {
                pathPoints = value;
            }
        }

        public void CloseFigure()
        {
            path.CloseFigure();
        }

        public void StartFigure()
        {
            path.StartFigure();
        }

        /// <summary>
        /// Coordinates are narrowed from double to float for GDI+, which can lose precision on
        /// large values.
        /// </summary>
        public void AddLine(PointV pt1, PointV pt2)
        {
            path.AddLine((float)pt1.X, (float)pt1.Y, (float)pt2.X, (float)pt2.Y);
        }

        public void AddBezier(PointV pt1, PointV pt2, PointV pt3, PointV pt4)
        {
            path.AddBezier((float)pt1.X, (float)pt1.Y, (float)pt2.X, (float)pt2.Y, (float)pt3.X, (float)pt3.Y, (float)pt4.X, (float)pt4.Y);
        }

        public static implicit operator System.Drawing.Drawing2D.GraphicsPath(GraphicsPath v)
        {
            // A null wrapper converts to a null GDI+ path instead of throwing.
            if(v == null) return null;
            return v.path;
        }

        /// <summary>
        /// Holds only a reference to the owning wrapper and reads its path on each access, so
        /// Length and the items reflect figures added after PathPoints was obtained. The float
        /// coordinates widen to PointV.
        /// </summary>
        internal struct PointArray
        {
            public PointArray(GraphicsPath mom)
            {
                owner = mom;
            }

            public int Length
            {
                get { return owner.path.PathPoints.Length; }
            }

            public PointV this[int i]
            {
                get
                {
                    var p = owner.path.PathPoints[i];
                    return new PointV(p.X, p.Y);
                }
            }
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private GraphicsPath owner;
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private System.Drawing.Drawing2D.GraphicsPath path;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private PointArray pathPoints;
    }
    #endregion

    #region Image

    /// <summary>
    /// Base for Bitmap and Metafile. Subclasses set _v, which Graphics.FromImage and the Bitmap
    /// copy constructor read.
    /// </summary>
    internal abstract class Image : IDisposable
    {
        public abstract void Dispose();
        protected Image()
        {
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Drawing.Image _v;
    }
    #endregion

    #region ImageCodecInfo

    /// <summary>
    /// Describes an encoder by its format GUID alone. The only registered entry is JPEG, so
    /// GetImageEncoders()[0] is the JPEG codec, and the shared static array itself is returned.
    /// </summary>
    internal class ImageCodecInfo
    {
        public readonly Guid FormatID;
        private ImageCodecInfo(Guid formatID)
        {
            FormatID = formatID;
        }

        public static ImageCodecInfo[] GetImageEncoders()
        {
            return encoders;
        }
        private static ImageCodecInfo[] encoders = new[] { new ImageCodecInfo(ImageFormat.Jpeg.Guid) };
    }
    #endregion

    #region ImageFormat

    internal class ImageFormat
    {
        public readonly Guid Guid;
        private ImageFormat(Guid guid)
        {
            Guid = guid;
        }

        public static ImageFormat Jpeg = new ImageFormat(System.Drawing.Imaging.ImageFormat.Jpeg.Guid);
    }
    #endregion

    #region Metafile

    internal sealed class Metafile : Image
    {
        ~Metafile()
        {
            Dispose();
        }

        /// <summary>
        /// Disposes the image held in the base _v.
        /// </summary>
        public override void Dispose()
        {
            _v.Dispose();
            System.GC.SuppressFinalize(this);
        }
    }
    #endregion

    #region Point

    /// <summary>
    /// Integer point stored in a GDI+ Point; equality and hashing defer to that point.
    /// </summary>
    internal struct Point
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private System.Drawing.Point point;

        public Point()
        {
            point = new System.Drawing.Point();
        }

        public Point(int x, int y)
        {
            point = new System.Drawing.Point();
            point.X = x;
            point.Y = y;
        }

        /// <summary>
        /// Both coordinates are zero, which is what IsEmpty tests.
        /// </summary>
        public static readonly Point Empty = new Point();

        public int X
        {
            get { return point.X; }
            set { point.X = value; }
        }

        public int Y
        {
            get { return point.Y; }
            set { point.Y = value; }
        }

        public bool IsEmpty
        {
            get { return X == 0 && Y == 0; }
        }

        public override Boolean Equals(Object obj)
        {
            return obj is Point && ((Point)obj).point == point;
        }

        public override int GetHashCode()
        {
            return point.GetHashCode();
        }

        /// <summary>
        /// Conversions to PointF and PointV are implicit; the conversion from a GDI+ Point is
        /// explicit.
        /// </summary>
        public static implicit operator PointF(Point v)
        {
            return new PointF(v.X, v.Y);
        }

        public static implicit operator PointV(Point v)
        {
            return new PointV(v.X, v.Y);
        }

        public static explicit operator Point(System.Drawing.Point v)
        {
            return new Point(v.X, v.Y);
        }
    }
    #endregion

    #region PointF

    internal struct PointF
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private System.Drawing.PointF point;

        public PointF()
        {
            point = new System.Drawing.PointF();
        }

        public PointF(float x, float y)
        {
            point = new System.Drawing.PointF();
            point.X = x;
            point.Y = y;
        }

        public static readonly PointF Empty = new PointF();

        public float X
        {
            get { return point.X; }
            set { point.X = value; }
        }

        public float Y
        {
            get { return point.Y; }
            set { point.Y = value; }
        }

        public bool IsEmpty
        {
            get { return X == 0f && Y == 0f; }
        }

        public override Boolean Equals(Object obj)
        {
            return obj is PointF && ((PointF)obj).point == point;
        }

        public override int GetHashCode()
        {
            return point.GetHashCode();
        }

        public static implicit operator PointV(PointF v)
        {
            return new PointV(v.X, v.Y);
        }

        public static explicit operator Point(PointF v)
        {
            // Rounds each coordinate with Math.Round's default round-half-to-even rule, so 2.5
            // becomes 2 and 3.5 becomes 4.
            return new Point((int)Math.Round(v.X), (int)Math.Round(v.Y));
        }

        public static implicit operator System.Drawing.PointF(PointF v)
        {
            return v.point;
        }

        public static explicit operator PointF(System.Drawing.PointF v)
        {
            return new PointF(v.X, v.Y);
        }
    }
    #endregion

    #region Rectangle

    internal struct Rectangle
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private System.Drawing.Rectangle rect;

        public Rectangle(int x, int y, int w, int h)
        {
            rect = new System.Drawing.Rectangle(x, y, w, h);
        }

        public static implicit operator System.Drawing.Rectangle(Rectangle v)
        {
            return v.rect;
        }

        /// <summary>
        /// Relies on System.Drawing's own implicit Rectangle-to-RectangleF conversion.
        /// </summary>
        public static implicit operator System.Drawing.RectangleF(Rectangle v)
        {
            return v.rect;
        }
    }
    #endregion

    #region RectangleF

    internal struct RectangleF
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private System.Drawing.RectangleF rect;

        public RectangleF(float x, float y, float w, float h)
        {
            rect = new System.Drawing.RectangleF(x, y, w, h);
        }

        public static implicit operator System.Drawing.RectangleF(RectangleF v)
        {
            return v.rect;
        }

        public static explicit operator System.Drawing.Rectangle(RectangleF v)
        {
            // Rounds X, Y, Width and Height independently with round-half-to-even, so (0.5, 1.5,
            // 2.5, 3.5) becomes (0, 2, 2, 4). The far edges are not rounded on their own.
            return new System.Drawing.Rectangle((int)Math.Round(v.rect.X), (int)Math.Round(v.rect.Y), (int)Math.Round(v.rect.Width), (int)Math.Round(v.rect.Height));
        }
    }
    #endregion

    #region Region

    internal sealed class Region : IDisposable
    {
        /// <summary>
        /// Adopts the given GDI+ region without cloning; this wrapper then disposes it.
        /// </summary>
        internal Region(System.Drawing.Region rgn)
        {
            region = rgn;
        }

        public Region()
        {
            region = new System.Drawing.Region();
        }

        public Region(Region v)
        {
            // Clones a non-null source so each wrapper disposes its own region. A null source
            // yields a new GDI+ region, which covers the whole plane.
            region = v != null ? (System.Drawing.Region)v.region.Clone() : new System.Drawing.Region();
        }

        public Region(GraphicsPath v)
        {
            // Converts through GraphicsPath's implicit operator; the path's shape at this moment
            // is what the region takes.
            region = new System.Drawing.Region(v);
        }

        ~Region()
        {
            Dispose();
        }

        public void Dispose()
        {
            region.Dispose();
            System.GC.SuppressFinalize(this);
        }

        public Region Clone()
        {
            return new Region(region.Clone());
        }

        public bool IsVisible(PointV pt)
        {
            // Narrows the point to float before the hit test.
            return region.IsVisible((float)pt.X, (float)pt.Y);
        }

        public void Intersect(GraphicsPath path)
        {
            // Modifies this region in place, keeping only the area that also lies inside the path.
            region.Intersect(path);
        }

        public static implicit operator System.Drawing.Region(Region v)
        {
            if(v == null)
                return null;
            return v.region;
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private System.Drawing.Region region;
    }
    #endregion

    #region Size

    internal struct Size
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private System.Drawing.Size size;

        public Size(int width, int height)
        {
            size = new System.Drawing.Size();
            size.Width = width;
            size.Height = height;
        }

        public static Size Empty
        {
            // Returns default(Size), whose wrapped size is zero by zero.
            get { return new Size(); }
        }

        public int Width
        {
            get { return size.Width; }
            set { size.Width = value; }
        }

        public int Height
        {
            get { return size.Height; }
            set { size.Height = value; }
        }

        public bool IsEmpty
        {
            get { return Width == 0 && Height == 0; }
        }

        public override bool Equals(object obj)
        {
            return obj is Size && ((Size)obj).size == size;
        }

        public override int GetHashCode()
        {
            return size.GetHashCode();
        }

        public static implicit operator SizeVInt(Size v)
        {
            return new SizeVInt(v.Width, v.Height);
        }

        public static explicit operator SizeF(Size v)
        {
            // Explicit conversion to SizeF; int to float can lose precision for very large values.
            return new SizeF(v.Width, v.Height);
        }

        public static implicit operator System.Drawing.Size(Size v)
        {
            return v.size;
        }

        public static explicit operator Size(System.Drawing.Size v)
        {
            return new Size(v.Width, v.Height);
        }
    }
    #endregion

    #region SizeF

    internal struct SizeF
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private System.Drawing.SizeF size;

        public SizeF(float width, float height)
        {
            size = new System.Drawing.SizeF();
            size.Width = width;
            size.Height = height;
        }

        public static SizeF Empty
        {
            get { return new SizeF(); }
        }

        public static SizeF Infinite
        {
            // Both dimensions are positive infinity, which can serve as an unbounded layout box
            // for MeasureString.
            get { return new SizeF(float.PositiveInfinity, float.PositiveInfinity); }
        }

        public float Width
        {
            get { return size.Width; }
            set { size.Width = value; }
        }

        public float Height
        {
            get { return size.Height; }
            set { size.Height = value; }
        }

        public bool IsEmpty
        {
            get { return Width == 0f && Height == 0f; }
        }

        public override bool Equals(object obj)
        {
            return obj is SizeF && ((SizeF)obj).size == size;
        }

        public override int GetHashCode()
        {
            return size.GetHashCode();
        }

        public static explicit operator SizeVInt(SizeF v)
        {
            // Rounds through the Size conversion, then uses Size's implicit conversion to
            // SizeVInt; for example, 10.5 by 11.5 becomes 10 by 12.
            return (SizeVInt)new Size((int)Math.Round(v.Width), (int)Math.Round(v.Height));
        }

        public static explicit operator Size(SizeF v)
        {
            // Uses round-half-to-even for each dimension, so 2.5 becomes 2 and 3.5 becomes 4.
            return new Size((int)Math.Round(v.Width), (int)Math.Round(v.Height));
        }

        public static implicit operator System.Drawing.SizeF(SizeF v)
        {
            return v.size;
        }

        public static explicit operator SizeF(System.Drawing.SizeF v)
        {
            return new SizeF(v.Width, v.Height);
        }
    }
    #endregion
}
