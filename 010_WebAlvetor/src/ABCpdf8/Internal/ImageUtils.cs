/*
 * Copies a GDI+ bitmap into a byte array after a 16-byte header of two fixed marker ints, width
 * and height. GetRGBData adds packed RGB triples; GetRGBAData adds the same RGB plane, then one
 * alpha byte per pixel.
 */
#region Using directives

using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;

#endregion
namespace WebAlvetor.ABCpdf8.Internal
{
	internal static unsafe class ImageUtils
	{
		internal static byte[] GetRGBData(Bitmap bitmap)
		{
			Rectangle r = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
			BitmapData bd = bitmap.LockBits(r, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

			int widthBytes = bd.Width * 3;
            // Rows can be padded beyond their pixel bytes; e.g. width 5 gives 15 bytes and stride
            // 16, so 1 byte is skipped per row.
            int offset = bd.Stride - widthBytes;
            int dataLength = widthBytes * bd.Height;

			byte[] image = new byte[dataLength + 16];
			byte* ptr = (byte*)bd.Scan0.ToPointer();
			fixed (byte* dst = image)
			{
                byte* dstPtr = dst + 16;
				int* head = (int*)dst;
				*head = 0x41424370;
				*(head + 1) = 0x52474220;
				*(head + 2) = bd.Width;
				*(head + 3) = bd.Height;

				// Locked pixels sit in memory as blue, green, red, so each is swapped to RGB; the
				// counters only count, while the pointers move forward.
				for (int y = bd.Height; y-- > 0; )
				{
					for (int x = bd.Width; x-- > 0; )
					{
						*dstPtr++ = *(ptr + 2);
						*dstPtr++ = *(ptr + 1);
						*dstPtr++ = *(ptr);
                        ptr += 3;
					}
					ptr += offset;
				}
			}
			bitmap.UnlockBits(bd);
			return image;
		}
		internal static byte[] GetRGBAData(Bitmap bitmap)
		{
			Rectangle r = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
			BitmapData bd = bitmap.LockBits(r, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

			int widthBytes = bd.Width * 4;
            int offset = bd.Stride - widthBytes;
            int dataLength = widthBytes * bd.Height;

			byte[] image = new byte[dataLength + 16];
			byte* ptr = (byte*)bd.Scan0.ToPointer();
			fixed (byte* dst = image)
			{
                byte* dstPtr = dst + 16;
                // Alpha plane follows the width*height*3 colour bytes; for 2x2, colour fills bytes
                // 16-27 and alpha 28-31.
                byte* alphaPtr = dstPtr + (bd.Width * bd.Height) * 3;
                int* head = (int*)dst;
                *head = 0x41424370;
                *(head + 1) = 0x52474241;
                *(head + 2) = bd.Width;
                *(head + 3) = bd.Height;

				for (int y = bd.Height; y-- > 0; )
				{
					for (int x = bd.Width; x-- > 0; )
					{
						*dstPtr++ = *(ptr + 2);
						*dstPtr++ = *(ptr + 1);
						*dstPtr++ = *(ptr);
                        *alphaPtr++ = *(ptr + 3);
                        ptr += 4;
					}
					ptr += offset;
				}
			}
			bitmap.UnlockBits(bd);
			return image;
        }
	}
}
