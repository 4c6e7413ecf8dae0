/*
 * A bitmap held in a native cache, read from a message in this order: transform, colour space
 * byte, size, cache number, scan info, an optional palette behind a flag, and managed info.
 */
using WebAlvetor.ABCpdf10.Internal;
using WebAlvetor.ABCpdf10.Objects;

namespace WebAlvetor.ABCpdf10.Exporters
{
	sealed class PdfCachedBitmap : PdfRenderedBitmap
	{
		public override void Deserialize(MessageReader reader)
		{
			_transform.Deserialize(reader);
			_colorSpace = PdfColorSpace.ReadColorSpaceType(reader);
			_width = reader.ReadInt32();
			_height = reader.ReadInt32();
			_cacheNo = reader.ReadInt32();
			_scanInfo.Deserialize(reader);
			bool paletteFlag = reader.ReadBoolean();
			if (paletteFlag)
			{
				_palette = new PdfPalette();
				_palette.Deserialize(reader);
			}
			_managedInfo.Deserialize(reader);
		}

		PdfManagedInfo	_managedInfo = new PdfManagedInfo();
		int				_cacheNo;

		public int CacheNo
		{
			get { return _cacheNo; }
		}

		/// <summary>
		/// Built from the cache number, so cache 7 gives "CachedImageNo7".
		/// </summary>
		public override string Name
		{
			get { return ("CachedImageNo" + this.CacheNo.ToString()); }
		}

		public PdfManagedInfo ManagedInfo
		{
			get { return _managedInfo; }
		}

		/// <summary>
		/// The base Dispose then frees the transform, scan info and palette.
		/// </summary>
		public override void Dispose()
		{
            if (_managedInfo != null)
                _managedInfo.Dispose();
			base.Dispose();
		}
	}
}
