using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using BitMiracle.LibTiff.Classic;
using WebAlvetor.ABCpdf12;
using WebAlvetor.ABCpdf7.Objects;

namespace LandaRen.Core.Imaging
{
    /// <summary>
    /// Page-level work on PDF documents: picking pages, joining files and turning a document into a
    /// fax image.
    /// </summary>
    public static class PdfDocument
    {
        /// <summary>
        /// Resolution of fax images (fine mode) in dots per inch.
        /// </summary>
        private const int FaxDotsPerInch = 200;

        /// <summary>
        /// A new PDF of the given pages (numbered from 1), in the order given; a page listed twice
        /// appears twice. Each page keeps its size.
        /// </summary>
        public static byte[] Parse(byte[] pdfData, int[] pages)
        {
            using (var source = new Doc())
            using (var result = new Doc())
            {
                source.Read(pdfData);
                foreach (var page in pages)
                {
                    source.PageNumber = page;
                    var box = source.MediaBox.String;
                    result.Page = result.AddPage();
                    result.MediaBox.String = box;
                    result.Rect.String = box;
                    result.AddImageDoc(source, page, null);
                }

                return result.GetData();
            }
        }

        /// <summary>
        /// Joins the PDF files, in the order given, into one file.
        /// </summary>
        public static void Append(string[] pdfFiles, string outputFile)
        {
            using (var result = new Doc())
            {
                foreach (var file in pdfFiles)
                {
                    using (var part = new Doc())
                    {
                        part.Read(file);
                        result.Append(part);
                    }
                }

                result.Save(outputFile);
            }
        }

        /// <summary>
        /// A black and white multi-page TIFF (CCITT group 4, 200 dpi), one page per PDF page, as fax
        /// services take it. The halftone names how grays become dots (e.g. "ErrorDiffusion").
        /// </summary>
        public static byte[] ToFaxableTIFFBytes(byte[] pdfData, string halftone)
        {
            using (var doc = new Doc())
            {
                doc.Read(pdfData);
                doc.Rendering.DotsPerInch = FaxDotsPerInch;
                doc.Rendering.ColorSpace = ColorSpaceType.DeviceGray;
                doc.Rendering.BitsPerChannel = 1;
                doc.Rendering.AntiAliasText = false;
                doc.Rendering.AntiAliasImages = false;
                doc.Rendering.DefaultHalftone = halftone;

                using (var output = new MemoryStream())
                {
                    using (var tiff = Tiff.ClientOpen("fax.tif", "w", output, new TiffStream()))
                    {
                        for (var page = 1; page <= doc.PageCount; page++)
                        {
                            doc.PageNumber = page;
                            doc.Rect.String = doc.MediaBox.String;
                            using (var bitmap = doc.Rendering.GetBitmap())
                            {
                                WriteGroup4Page(tiff, bitmap, page - 1, doc.PageCount, FaxDotsPerInch, FaxDotsPerInch);
                            }
                        }
                    }

                    return output.ToArray();
                }
            }
        }

        /// <summary>
        /// Writes the bitmap as one black-and-white CCITT Group 4 page (page index pageIndex of pageCount) of the
        /// TIFF: a pixel darker than mid-grey is black.
        /// </summary>
        public static void WriteGroup4Page(Tiff tiff, Bitmap bitmap, int pageIndex, int pageCount, double xDpi, double yDpi)
        {
            int width = bitmap.Width, height = bitmap.Height;
            tiff.SetField(TiffTag.IMAGEWIDTH, width);
            tiff.SetField(TiffTag.IMAGELENGTH, height);
            tiff.SetField(TiffTag.BITSPERSAMPLE, 1);
            tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
            tiff.SetField(TiffTag.COMPRESSION, Compression.CCITTFAX4);
            tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISWHITE);
            tiff.SetField(TiffTag.FILLORDER, FillOrder.MSB2LSB);
            tiff.SetField(TiffTag.ROWSPERSTRIP, height);
            tiff.SetField(TiffTag.XRESOLUTION, xDpi);
            tiff.SetField(TiffTag.YRESOLUTION, yDpi);
            tiff.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
            tiff.SetField(TiffTag.SUBFILETYPE, FileType.PAGE);
            tiff.SetField(TiffTag.PAGENUMBER, pageIndex, pageCount);

            var data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                var pixels = new int[width];
                var row = new byte[(width + 7) / 8];
                for (var y = 0; y < height; y++)
                {
                    System.Runtime.InteropServices.Marshal.Copy(data.Scan0 + y * data.Stride, pixels, 0, width);
                    Array.Clear(row, 0, row.Length);
                    for (var x = 0; x < width; x++)
                    {
                        var color = Color.FromArgb(pixels[x]);
                        if (color.R + color.G + color.B < 3 * 128)
                        {
                            row[x >> 3] |= (byte)(0x80 >> (x & 7));
                        }
                    }

                    tiff.WriteScanline(row, y);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }

            tiff.WriteDirectory();
        }
    }
}
