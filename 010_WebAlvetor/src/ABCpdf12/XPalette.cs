using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
#if WPF
using System.Windows.Documents;
#elif MAUI
using ABCpdf.Maui;
#endif

namespace WebAlvetor.ABCpdf12
{
    /// <summary>
    /// A palette of different colors that may be used.
    /// </summary>
    [Category("Component"), Description("A palette of different colors that may be used.")]
    [DebuggerDisplay("Definition = {Definition}")]
    public sealed class XPalette
    {
        /// <summary>
        /// The type of palette.
        /// </summary>
        [Category("Settings"), Description("The type of palette.")]
        public enum PaletteDefinition
        {
            /// <summary>
            /// Automatically generate a palette.
            /// </summary>
            Adaptive,
            /// <summary>
            /// Web safe color cube.
            /// </summary>
            WebSafe,
            /// <summary>
            /// Windows colors.
            /// </summary>
            Windows,
            /// <summary>
            /// Macintosh colors.
            /// </summary>
            Macintosh,
            /// <summary>
            /// Uniform color cube.
            /// </summary>
            Uniform,
            /// <summary>
            /// Monochrome grayscale.
            /// </summary>
            Grayscale,
            /// <summary>
            /// Black and white.
            /// </summary>
            BlackAndWhite,
            /// <summary>
            /// User specified.
            /// </summary>
            Exact,
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PaletteDefinition mType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte[] mData;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<XColor> mFixedColors;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mDither = true;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int mSize = 256;

        /// <summary>
        /// XPalette constructor.
        /// </summary>
        [Category("Settings"), Description("XPalette constructor.")]
        public XPalette()
        {
            Definition = PaletteDefinition.Adaptive;
            mFixedColors = new List<XColor>();
        }

        /// <summary>
        /// Get the color type.
        /// </summary>
        [Category("Settings"), Description("The type of palette.")]
        public PaletteDefinition Definition
        {
            get
            {
                return mType;
            }

            set
            {
                mType = value;
            }
        }

        /// <summary>
        /// Get the color data.
        /// </summary>
        [Category("Settings"), Description("The palette data.")]
        public byte[] Data
        {
            get
            {
                return mData;
            }

            set
            {
                mData = value;
            }
        }

        /// <summary>
        /// Get the fixed colors.
        /// </summary>
        [Category("Settings"), Description("The palette fixed colors.")]
        public IList<XColor> FixedColors
        {
            get
            {
                return mFixedColors;
            }
        }

        /// <summary>
        /// Whether to dither.
        /// </summary>
        [Category("Settings"), Description("Whether to dither colors when exporting.")]
        public bool Dither
        {
            get
            {
                return mDither;
            }

            set
            {
                mDither = value;
            }
        }

        /// <summary>
        /// The size of the palette.
        /// </summary>
        [Category("Settings"), Description("The target number of colors in the palette.")]
        public int Size
        {
            get
            {
                return mSize;
            }

            set
            {
                mSize = value;
            }
        }

        internal string EncodeName()
        {
            return mType.ToString();
        }

        internal IList<XColor> EncodeFixedColors()
        {
            if (mFixedColors == null || mFixedColors.Count == 0)
                return null;

            XColor[] colors = new XColor[mFixedColors.Count];
            for (int xx = 0; xx < colors.Length; xx++)
                colors[xx] = mFixedColors[xx];
            return colors;
        }

        internal string Encode()
        {
            return Encode(EncodeName(), EncodeFixedColors(), Data);
        }
        private static string Encode(string type, IEnumerable<XColor> colors, byte[] data)
        {
            StringBuilder s = new StringBuilder();
            if (type != null && type.Length > 0)
                s.AppendFormat("HtmlPalType {0};", type);
            if (colors != null)
            {
                StringBuilder b = new StringBuilder();
                int ns = 0;
                foreach (XColor color in colors)
                {
                    ns++;
                    b.AppendFormat("HtmlPalColor {0};", color.mColor.String.Replace(' ', '_'));
                }
                if (ns > 0)
                    s.AppendFormat("HtmlPalColors {0} {1}", ns, b.ToString());
            }
            if (data != null)
            {
                StringBuilder b = new StringBuilder();
                foreach (byte d in data)
                    b.AppendFormat("{0} ", d.ToString("D"));
                s.AppendFormat("HtmlPalData {0} {1}", data.Length, b.ToString());
            }
            return s.ToString().TrimEnd(' ');
        }
    }
}
