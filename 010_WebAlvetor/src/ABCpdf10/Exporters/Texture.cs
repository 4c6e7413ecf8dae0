/*
 * Turns a PdfBitmap or PdfPatternBitmap into a WPF BitmapSource at 96 DPI. It can pad the image to
 * power-of-two dimensions, and it exports the result as a PNG or JPEG file or as base64 text. Each
 * constructor first fixes the source and target sizes through SetDimensions, then derives a
 * palette and a PixelFormat from the source's color space. It then either wraps the scanned pixel
 * buffer directly or copies its rows into a larger zero-filled buffer. The resulting mBitmap is
 * what both export methods read. Width and Height report the padded size, while OriginalWidth and
 * OriginalHeight keep the source size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.IO;

namespace WebAlvetor.ABCpdf10.Exporters
{
    using Objects;
    internal sealed class Texture : IDisposable
    {
        /// <summary>
        /// Selects the encoder in SaveAsImageFile and the data-URI prefix in GetAsBase64String;
        /// SaveAsImageFile writes any value other than PNG as JPEG.
        /// </summary>
        public enum EImageType
        {
            PNG = 0,
            JPG = 1
        }
        #region Construction and Destruction

        public Texture( PdfBitmap inBitmap, bool padToNextPow2 )
        {
            // Sizes are set first because the branch below compares mWidth/mHeight with the
            // original size to decide whether rows must be copied into a padded buffer.
            SetDimensions( (uint)inBitmap.PixelsWidth, (uint)inBitmap.PixelsHeight, padToNextPow2 );

            // ConvertIfNeeded may switch the bitmap's color space to DeviceRGB, and it runs before
            // Scan() below, so the buffer is scanned after any such change.
            ColorSpaceType cs = ConvertIfNeeded( inBitmap.ColorSpace, inBitmap.HasEmbeddedAlpha );
            BitmapPalette palette = CreatePaletteIfNeeded( inBitmap.NewPalette() );
            // cs comes back only as Indexed or DeviceRGB, so this resolves to an indexed format
            // from the palette or to Bgr24/Bgra32. An Indexed space with no palette makes
            // CreatePixelFormat throw.
            PixelFormat pixelFormat = CreatePixelFormat( cs, palette, inBitmap.HasEmbeddedAlpha );
            int dpi = 96;  // All internally stored images are 96 DPI
            ScanInfo scanInfo = inBitmap.Scan();
            if( mOriginalWidth != mWidth || mOriginalHeight != mHeight ) //Need a stretch operation beforehand?
            {
                // The padded buffer assumes 3 bytes per pixel, or 4 with alpha, which matches
                // Bgr24 and Bgra32.
                int bytesPerPixel = inBitmap.HasEmbeddedAlpha ? 4 : 3;
                int dataPitch = (int)( mWidth * bytesPerPixel );
                int dataSize = (int)mHeight * dataPitch;
                byte[] data = new byte[dataSize];
                int offset = 0;
                // Rows are placed at the bottom of the padded buffer, leaving zeroed rows on top
                // and zeroed bytes to the right of each row. For example, a 100x60 RGB image
                // padded to 128x64 gives a 384-byte pitch, a 24576-byte buffer and a first
                // destination offset of (64-60)*384 = 1536.
                int resizedOffset = (int)( ( mHeight - mOriginalHeight ) * dataPitch );
                for( int curScanLine = 0 ; curScanLine < mOriginalHeight ; ++curScanLine)
                {
                    // Each copy moves one full source stride, so the stride must fit within
                    // dataPitch or Array.Copy throws on the last row.
                    Array.Copy( scanInfo.Buff, offset, data, resizedOffset, scanInfo.Stride );
                    offset += scanInfo.Stride;
                    resizedOffset += dataPitch;
                }
                // For non-indexed formats the palette is null, which BitmapSource.Create accepts.
                mBitmap = BitmapSource.Create( (int)mWidth, (int)mHeight, dpi, dpi, pixelFormat, palette, data, dataPitch );
            }
            else
            {
                //No resizing required...
                mBitmap = BitmapSource.Create( (int)mWidth, (int)mHeight, dpi, dpi, pixelFormat, palette, scanInfo.Buff, scanInfo.Stride );
            }
        }

        public Texture( PdfPatternBitmap inBitmap, bool padToNextPow2 )
        {
            mOriginalWidth = (uint)inBitmap.Width;
            mOriginalHeight = (uint)inBitmap.Height;
            mWidth = NextPowerOf2( mOriginalWidth );
            mHeight = NextPowerOf2( mOriginalHeight );
            // Decides whether the target size is the source size or its power-of-two round-up, per
            // padToNextPow2.
            SetDimensions( (uint)inBitmap.Width, (uint)inBitmap.Height, padToNextPow2 );

            BitmapPalette palette = CreatePaletteIfNeeded( inBitmap.Palette );
            // Unlike the PdfBitmap constructor, this one uses the color space as given, so CMYK
            // and gray sources reach Cmyk32 and Gray8 here.
            PixelFormat pixelFormat = CreatePixelFormat( inBitmap.ColorSpace, palette, inBitmap.ScanInfo.HasAlpha );
            int dpi = 96;  // All internally stored images are 96 DPI

            if( mOriginalWidth != mWidth || mOriginalHeight != mHeight ) //Need a stretch operation beforehand?
            {
                // Four bytes per pixel are assumed when the scan has alpha or the format is
                // 32-bit, which covers Bgra32 and Cmyk32; every other format is treated as 3
                // bytes.
                int bytesPerPixel = inBitmap.ScanInfo.HasAlpha || pixelFormat.BitsPerPixel == 32 ? 4 : 3;
                int dataPitch = (int)( mWidth * bytesPerPixel );
                int dataSize = (int)mHeight * dataPitch;
                byte[] data = new byte[dataSize];
                int offset = 0;
                // Same bottom-aligned row placement as in the PdfBitmap constructor.
                int resizedOffset = (int)( ( mHeight - mOriginalHeight ) * dataPitch );
                for( int curScanLine = 0 ; curScanLine < mOriginalHeight ; ++curScanLine )
                {
                    Array.Copy( inBitmap.ScanInfo.Buff, offset, data, resizedOffset, inBitmap.ScanInfo.Stride );
                    offset += inBitmap.ScanInfo.Stride;
                    resizedOffset += dataPitch;
                }
                mBitmap = BitmapSource.Create( (int)mWidth, (int)mHeight, dpi, dpi, pixelFormat, palette, data, dataPitch );
            }
            else
            {
                //No resizing required...
                mBitmap = BitmapSource.Create( (int)mWidth, (int)mHeight, dpi, dpi, pixelFormat, palette, inBitmap.ScanInfo.Buff, inBitmap.ScanInfo.Stride );
            }
        }

        /// <summary>
        /// Only releases the reference held in mImgData; mBitmap is left as is.
        /// </summary>
        public void Dispose()
        {
            if( mImgData != null )
            {
                mImgData = null;
            }
        }

        #endregion

        #region Public Methods

        public bool SaveAsImageFile( string filename, EImageType imgType = EImageType.PNG )
        {
            // An empty name returns false without touching the disk; a null name throws from the
            // Length access.
            if( filename.Length == 0 )
            {
                return false;
            }

            BitmapEncoder encoder;
            if( imgType == EImageType.PNG )
            {
                encoder = new PngBitmapEncoder();
            }
            else //JPEG
            {
                encoder = new JpegBitmapEncoder();
            }
            // The single encoded frame is mBitmap at its padded size, including any zero-filled
            // rows and columns.
            BitmapFrame outputFrame = BitmapFrame.Create( mBitmap );
            encoder.Frames.Add( outputFrame );

            // FileMode.Create replaces an existing file, and the stream is closed when the using
            // block exits after the return value is set.
            using( FileStream stream = new FileStream( filename, FileMode.Create, FileAccess.Write ) )
            {
                encoder.Save( stream );
                return true;
            }
        }

        public String GetAsBase64String( bool includePrefix, EImageType imgType = EImageType.PNG )
        {
            // The image is serialized into memory as a PNG-encoded stream before base64
            // conversion.
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            BitmapFrame outputFrame = BitmapFrame.Create( mBitmap );
            encoder.Frames.Add( outputFrame );

            MemoryStream mem = new MemoryStream();
            encoder.Save(mem);

            // With includePrefix the result is a data URI whose media type follows imgType;
            // without it, only the base64 text is returned.
            string prefix = imgType == EImageType.JPG ? "data:image/jpeg;base64," : "data:image/png;base64,";
            string outputString = (includePrefix ? prefix : "") + Convert.ToBase64String(mem.ToArray());
            return outputString;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Padded width; it equals OriginalWidth when padding was not requested.
        /// </summary>
        public uint Width
        {
            get
            {
                return mWidth;
            }
        }

        public uint Height
        {
            get
            {
                return mHeight;
            }
        }

        /// <summary>
        /// Source width before any power-of-two padding.
        /// </summary>
        public uint OriginalWidth
        {
            get
            {
                return mOriginalWidth;
            }
        }

        public uint OriginalHeight
        {
            get
            {
                return mOriginalHeight;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Each dimension is rounded up independently when padToPow2 is set, so 100x60 becomes
        /// 128x64; otherwise the target equals the source.
        /// </summary>
        private void SetDimensions( uint width, uint height, bool padToPow2 )
        {
            mOriginalWidth = width;
            mOriginalHeight = height;
            if( padToPow2 )
            {
                mWidth = NextPowerOf2( mOriginalWidth );
                mHeight = NextPowerOf2( mOriginalHeight );
            }
            else
            {
                mWidth = mOriginalWidth;
                mHeight = mOriginalHeight;
            }
        }

        /// <summary>
        /// Subtracting one, copying the top set bit into every lower bit, then adding one rounds up
        /// to a power of two. For example, 100 becomes 99, then 127, then 128, and an exact 64
        /// stays 64. In unchecked uint arithmetic, 0 wraps around and comes back as 0, and values
        /// above 2^31 come back as 0.
        /// </summary>
        private uint NextPowerOf2( uint num )
        {
            num--;
            num |= (num >> 1);
            num |= (num >> 2);
            num |= (num >> 4);
            num |= (num >> 8);
            num |= (num >> 16);
            num++;
            return num;
        }

        /// <summary>
        /// Returns null when there is no source palette, which CreatePixelFormat reads as a
        /// non-indexed image. Otherwise it copies each ARGB entry in order, so pixel indices keep
        /// their meaning.
        /// </summary>
        private BitmapPalette CreatePaletteIfNeeded( PdfPalette inPalette )
        {
            if( inPalette == null )
            {
                return null;
            }

            // Color is a struct, so assigning components through the array element updates the
            // stored entry in place.
            System.Windows.Media.Color[] Colors = new System.Windows.Media.Color[inPalette.Count];
            for( int idx = 0; idx < inPalette.Count; ++idx )
            {
                PdfPalette.Color argb = inPalette[idx];
                Colors[idx].A = argb.A;
                Colors[idx].R = argb.R;
                Colors[idx].G = argb.G;
                Colors[idx].B = argb.B;
            }
            return new BitmapPalette( Colors );
        }

        /// <summary>
        /// Leaves DeviceRGB, and Indexed without alpha, untouched. Every other space, including
        /// Indexed with alpha, is switched to DeviceRGB on the source color space object.
        /// </summary>
        private ColorSpaceType ConvertIfNeeded( PdfColorSpace colorSpace, bool hasAlpha )
        {
            ColorSpaceType cs = colorSpace.ColorSpaceType;
            // && binds tighter than ||, so this reads as (not Indexed and not RGB) or (not RGB and
            // has alpha).
            if( cs != ColorSpaceType.Indexed && cs != ColorSpaceType.DeviceRGB
                || cs != ColorSpaceType.DeviceRGB && hasAlpha == true )
            {
                // The change is written back and then re-read; if the object did not take
                // DeviceRGB, an InvalidOperationException is thrown.
                colorSpace.ColorSpaceType = ColorSpaceType.DeviceRGB;
                cs = colorSpace.ColorSpaceType;
                if( cs != ColorSpaceType.DeviceRGB )
                {
                    throw new System.InvalidOperationException( "Failed to convert color space to DeviceRGB." );
                }
            }
            return cs;
        }

        /// <summary>
        /// A palette takes precedence over the color space and must have exactly 2, 4, 16 or 256
        /// entries, giving 1, 2, 4 or 8 bits per index. For example, 16 entries give Indexed4,
        /// while 3 or 200 entries throw.
        /// </summary>
        private PixelFormat CreatePixelFormat( ColorSpaceType cs, BitmapPalette palette, bool hasAlpha )
        {
            PixelFormat pf;
            if( palette != null )
            {
                if( palette.Colors.Count == 2 )
                {
                    pf = PixelFormats.Indexed1;
                }
                else if( palette.Colors.Count == 4 )
                {
                    pf = PixelFormats.Indexed2;
                }
                else if( palette.Colors.Count == 16 )
                {
                    pf = PixelFormats.Indexed4;
                }
                else if( palette.Colors.Count == 256 )
                {
                    pf = PixelFormats.Indexed8;
                }
                else
                {
                    throw new System.InvalidOperationException( "Invalid palette count: " + palette.Colors.Count.ToString() );
                }
            }
            else if( cs == ColorSpaceType.DeviceCMYK )
            {
                // Without a palette, CMYK maps to Cmyk32, RGB maps to Bgra32 or Bgr24 depending on
                // alpha, gray maps to Gray8, and any other space throws.
                pf = PixelFormats.Cmyk32;
            }
            else if( cs == ColorSpaceType.DeviceRGB )
            {
                if( hasAlpha == true )
                {
                    pf = PixelFormats.Bgra32;
                }
                else
                {
                    pf = PixelFormats.Bgr24;
                }
            }
            else if( cs == ColorSpaceType.DeviceGray )
            {
                pf = PixelFormats.Gray8;
            }
            else
            {
                throw new System.InvalidOperationException( "Unsupported color space in CreatePixelFormat: " + cs.ToString() );
            }

            return pf;
        }
#endregion

#region Private Members

private byte[] mImgData;

private uint mOriginalWidth;

private uint mOriginalHeight;

/// <summary>
/// Target width after optional padding; mBitmap is created at this size.
/// </summary>
private uint mWidth;

private uint mHeight;

/// <summary>
/// Built once by a constructor and read by both export methods.
/// </summary>
private BitmapSource mBitmap;
#endregion
    }
}
