/*
 * Exposes an image whose filters, palette, raw bytes and decoded pixels come on demand from native
 * code through a callback: each request sends an ID, then reads the reply from the callback's
 * memory pool. Raw data, pixels and palette are cached. CheckForChanges drops those caches
 * whenever the color space type reported by ColorSpace differs from the one last seen, so the next
 * reads fetch fresh data. DisableScanMasking likewise drops the pixel and palette caches after its
 * request.
 */
using WebAlvetor.ABCpdf11.Objects;
using WebAlvetor.ABCpdf11.Internal;
using System.Diagnostics;

namespace WebAlvetor.ABCpdf11.Exporters
{
	internal sealed class ImageBitmap : Bitmap
	{
		private enum RequestId
		{
			Filters = 1,
			Palette = 2,
			Raw = 3,
			Scan = 4,
			DisableScanMasking = 5
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ManagedCallback mCallback;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte[] mRawData;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private BitmapPixels mBitmapData;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ColorSpaceType mLastColorSpaceType;


		internal ImageBitmap(
			XTransform transform,
			int width,
			int height,
			string name,
			bool hasEmbeddedAlpha,
			bool isMask,
			double alpha,
			ColorSpace colorSpace,
			int softmaskId,
			SerializableString serializedString,
			ManagedCallback callback
		)
		{
			this.Transform = transform;
			this.Width = width;
			this.Height = height;
			this.Name = name;
			this.HasEmbeddedAlpha = hasEmbeddedAlpha;
			this.IsMask = isMask;
			this.Alpha = alpha;
			this.ColorSpace = colorSpace;
			this.SoftMaskID = softmaskId;
			this.mSerializedString = serializedString;
			this.mCallback = callback;
		}

		internal ImageBitmap(
			XTransform transform,
			int width,
			int height,
			string name,
			bool hasEmbeddedAlpha,
			bool isMask,
			BlendInfo stencilBlendInfo,
			BrushInfo stencilFill,
			double alpha,
			ColorSpace colorSpace,
			int softmaskId,
			SerializableString serializedString,
			ManagedCallback callback
		)
			: this(transform, width, height, name, hasEmbeddedAlpha, isMask, alpha, colorSpace, softmaskId, serializedString, callback)
		{
			// Only this overload sets the stencil fields; the other leaves them null, so
			// StencilFill is false.
			this.StencilBlendInfo = stencilBlendInfo;
			this.StencilFillBrush = stencilFill;
		}

		public ColorSpace ColorSpace { get; private set; }

		public string[] Filters
		{
			get
			{
				string[] array;

				// Holding the lock across the request and the read stops another caller of the
				// same callback from overwriting the memory pool before the reply is read. Filters
				// are not cached, so every read makes a new request.
				lock (mCallback.SyncRoot)
				{
					mCallback.ExecuteNativeFunc((int)RequestId.Filters);
					array = MessageReader.ReadStringAnsiArray(mCallback.MemoryPoolPtr);
				}

				return array;
			}
		}

		internal override PaletteRGBA GetPaletteRGBA()
		{
			PaletteRGBA paletteRGBA = null;

			lock (mCallback.SyncRoot)
			{
				mCallback.ExecuteNativeFunc((int)RequestId.Palette);
				MessageReader reader = MessageReader.ReadMessageReader(mCallback.MemoryPoolPtr);
				// A null reader leaves the palette null, which the base class then caches as no
				// palette.
				if (reader != null) paletteRGBA = reader.ReadPalette();
			}

			return paletteRGBA;
		}

		public override XColor[] Palette
		{
			get
			{
				CheckForChanges();
				return base.Palette;
			}
		}

		public byte[] RawData
		{
			get
			{
				CheckForChanges();

				if (mRawData == null)
				{
					lock (mCallback.SyncRoot)
					{
						mCallback.ExecuteNativeFunc((int)RequestId.Raw);
						mRawData = MessageReader.ReadByteArray(mCallback.MemoryPoolPtr);
					}
				}

				return mRawData;
			}
		}

		public void DisableScanMasking()
		{
			lock (mCallback.SyncRoot)
			{
				mCallback.ExecuteNativeFunc((int)RequestId.DisableScanMasking);
				// Raw data is kept, but the pixels and palette are cleared so the next reads
				// request them again after this change.
				mBitmapData = null;
				mPaletteGotten = false;
				mPalette = null;
			}
		}

		public override ColorSpaceType ColorSpaceType
		{
			// Reads through to ColorSpace, which is what lets CheckForChanges notice a changed
			// color space.
			get { return ColorSpace.ColorSpaceType; }
		}

		public override BitmapPixels Pixels
		{
			get
			{
				CheckForChanges();

				if (mBitmapData == null)
				{
					lock (mCallback.SyncRoot)
					{
						mCallback.ExecuteNativeFunc((int)RequestId.Scan);
						mBitmapData = MessageReader.ReadMessageReader(mCallback.MemoryPoolPtr).ReadScanInfo();
					}
				}
				return mBitmapData;
			}
		}

		private void CheckForChanges()
		{
			// On the first call the last-seen value is the enum's default. The caches are reset
			// only if the current type differs from it, and they are empty then anyway.
			ColorSpaceType DecodedColorSpaceType = ColorSpaceType;
			if (mLastColorSpaceType != DecodedColorSpaceType)
			{
				mRawData = null;
				mBitmapData = null;
				mLastColorSpaceType = DecodedColorSpaceType;

				mPaletteGotten = false;
				mPalette = null;
			}
		}

		public bool HasEmbeddedAlpha { get; private set; }

		public double Alpha { get; private set; }

		public int SoftMaskID { get; private set; }

		public bool IsMask { get; private set; }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal BrushInfo StencilFillBrush { get; private set; }

		public bool StencilFill
		{
			// True whenever a fill brush was supplied, whether solid or pattern.
			get { return StencilFillBrush != null; }
		}

		public PatternBitmap StencilFillPattern
		{
			get { return StencilFillBrush == null ? null : StencilFillBrush.Pattern; }
		}

		public BlendInfo StencilBlendInfo { get; private set; }
	}
}
