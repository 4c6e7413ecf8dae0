/*
 * Wraps a pixel block held at a native pointer and copies it into managed arrays on first use,
 * padding each row to a four-byte boundary. FlippedBuffer builds a second copy from that padded
 * buffer with the rows in reverse order.
 */
using System;
using System.Diagnostics;
using WebAlvetor.ABCpdf11.Internal;

namespace WebAlvetor.ABCpdf11.Exporters
{
	// A class to represent native bitmaps from native generated images
	// Allows images to create pixels on call
	internal sealed class BitmapPixels
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int mBuffSize;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IntPtr mBuffPtr;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte[] mBuff;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte[] mFlippedBuff;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int mStride;


		internal BitmapPixels() { }

		internal BitmapPixels(int stride, bool hasAlpha, int buffSize, IntPtr buffPtr)
		{
			mStride = stride;
			HasAlpha = hasAlpha;
			mBuffSize = buffSize;
			mBuffPtr = buffPtr;
		}

		public byte[] Buffer
		{
			get
			{
				if (mBuff == null)
				{
					using (System.IO.Stream stream = SafeUtils.NewReadPtrStream(mBuffPtr, mBuffSize))
					{
						int withStride = Stride;
						// If the native row length is already a multiple of four, the whole block
						// is copied. Otherwise each row of mStride bytes goes to the start of a
						// padded row, and the pad bytes stay zero. Example: 30 bytes at stride 10
						// make 3 rows in a 36-byte array.
						if (withStride == mStride)
						{
							mBuff = new byte[mBuffSize];
							stream.Seek(0, System.IO.SeekOrigin.Begin);
							stream.Read(mBuff, 0, mBuffSize);
						}
						else
						{
							int lines = mBuffSize / mStride;
							mBuff = new byte[withStride * lines];
							stream.Seek(0, System.IO.SeekOrigin.Begin);
							int offset = 0;
							for (int i = 0; i < lines; i++)
							{
								stream.Read(mBuff, offset, mStride);
								offset += withStride;
							}
						}
					}
				}
				return mBuff;
			}
		}

		public byte[] FlippedBuffer
		{
			get
			{
				if (mFlippedBuff == null)
				{
					byte[] pxlData = Buffer;

					mFlippedBuff = new byte[pxlData.Length];
					int stride = Stride;
					int lines = pxlData.Length / stride;
					int ptrInFlipped = 0;
					// Starts at the last row of the source and walks back, so the first output row
					// is the source's bottom row.
					int ptrInPxl = pxlData.Length - stride;
					for (int i = 0; i < lines; i++)
					{
						Array.Copy(pxlData, ptrInPxl, mFlippedBuff, ptrInFlipped, mStride);
						ptrInFlipped += stride;
						ptrInPxl -= stride;
					}
				}
				return mFlippedBuff;
			}
		}

		public bool Flip { get; set; }

		public int Stride
		{
			// Rounds the native stride up to a multiple of four: 10 gives 13 - 1 = 12, and 12
			// stays 12.
			get { return mStride + 3 - (mStride + 3) % 4; }
		}

		public bool HasAlpha { get; private set; }
	}
}
