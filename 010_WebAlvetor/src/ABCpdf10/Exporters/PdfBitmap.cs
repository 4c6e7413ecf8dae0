/*
 * Wraps one image handed over by the native exporter. Deserialize reads its fixed description from
 * a message: transform, pixel size, name, alpha, stencil fill, colour space, soft mask id and
 * managed info. Filters, palette, raw bytes and scan data are instead requested on demand through
 * ExecuteNativeFcn and read back from memoryPoolPtr. Each such request is made under SyncRoot
 * together with its read of the shared buffer, so the two stay paired. DisableScanMasking only
 * sets a flag, and the matching native request is sent just before the next palette or scan
 * request.
 */
using WebAlvetor.ABCpdf10.Internal;
using WebAlvetor.ABCpdf10.Objects;
using WebAlvetor.ABCpdf10.Operations;
using WebAlvetor.ABCpdf10.Text;

namespace WebAlvetor.ABCpdf10.Exporters
{
	sealed class PdfBitmap : DeserializableCallback
	{
		// request ids to native
		enum RequestId : int
		{
			Filters = 1,
			Palette,
			Raw,
			Scan,
			DisableScanMasking
		};

		PdfMatrix					_transform = new PdfMatrix();

		int							_pixelsWidth;
		int							_pixelsHeight;
		string						_name;
		bool						_hasEmbeddedAlpha;
		double						_alpha;
		/// <summary>
		/// Stays -1 until Deserialize stores the id read from the message.
		/// </summary>
		int							_softMaskId = -1;
		bool						_isMask;
		PdfBrush					_stencilFill;
		PdfBlendInfo				_stencilBlendInfo = new PdfBlendInfo();
		PdfColorSpace				_colorSpace = new PdfColorSpace();
		PdfManagedInfo				_managedInfo = new PdfManagedInfo();
		ScanInfo					_scanInfo;
		/// <summary>
		/// Set by DisableScanMasking and cleared once the native request has been sent.
		/// </summary>
		bool						_disableScanMasking;

		/// <summary>
		/// The null checks are needed because _stencilFill stays null when the message carried no
		/// stencil.
		/// </summary>
		public override void Dispose()
		{
			if (_transform != null)
				_transform.Dispose();
			if (_stencilFill != null)
				_stencilFill.Dispose();
			if (_stencilBlendInfo != null)
				_stencilBlendInfo.Dispose();
			if (_colorSpace != null)
				_colorSpace.Dispose();
			if (_managedInfo != null)
				_managedInfo.Dispose();
			if (_scanInfo != null)
				_scanInfo.Dispose();
			base.Dispose();
		}

		/// <summary>
		/// Fields are read in one fixed order that must match the writer. A stencil flag chooses
		/// between a blend info plus brush, whose Alpha becomes _alpha, and a bare double alpha.
		/// The base part is read last.
		/// </summary>
		public override void Deserialize(MessageReader reader)
		{
			_transform.Deserialize(reader);
			_pixelsWidth = reader.ReadInt32();
			_pixelsHeight = reader.ReadInt32();
			_name = reader.ReadStringAnsi();
			_hasEmbeddedAlpha = reader.ReadBoolean();
			_isMask = reader.ReadBoolean();
			bool stencilFlag = reader.ReadBoolean();
			if (stencilFlag)
			{
				_stencilBlendInfo = new PdfBlendInfo();
				_stencilBlendInfo.Deserialize(reader);
				_stencilFill = new PdfBrush();
				this.StencilFill.Deserialize(reader);
				_alpha = _stencilBlendInfo.Alpha;
			}
			else
			{
				_alpha = reader.ReadDouble();
			}
			_colorSpace.Deserialize(reader);
			_softMaskId = reader.ReadInt32();
			_managedInfo.Deserialize(reader);
			base.Deserialize(reader);
		}

		public PdfMatrix Transform
		{
			get { return _transform; }
		}

		public int PixelsWidth
		{
			get { return _pixelsWidth; }
		}

		public int PixelsHeight
		{
			get { return _pixelsHeight; }
		}

		public string Name
		{
			get { return _name; }
		}

		public bool HasEmbeddedAlpha
		{
			get { return _hasEmbeddedAlpha; }
		}

		public double Alpha
		{
			get { return _alpha; }
		}

		public int SoftMaskId
		{
			get { return _softMaskId; }
		}

		public bool IsMask
		{
			get { return _isMask; }
		}

		public PdfBrush StencilFill
		{
			get { return _stencilFill; }
		}

		public PdfBlendInfo StencilBlendInfo
		{
			get { return _stencilBlendInfo; }
		}

		public PdfColorSpace ColorSpace
		{
			get { return _colorSpace; }
		}

		public PdfManagedInfo ManagedInfo
		{
			get { return _managedInfo; }
		}

		/// <summary>
		/// Asked of the native side on every get and never cached.
		/// </summary>
		public string[] Filters
		{
			get
			{
				string[] sa;
				lock (this.SyncRoot)
				{
					this.ExecuteNativeFcn((int)RequestId.Filters);
					sa = MessageReader.ReadStringAnsiArray(this.memoryPoolPtr);
				}
				return sa;
			}
		}

		/// <summary>
		/// Sends any pending scan-masking disable first, then requests the palette. Returns null
		/// when no message comes back.
		/// </summary>
		public PdfPalette NewPalette()
		{
			PdfPalette newPalette = null;
			lock (this.SyncRoot)
			{
				if (_disableScanMasking)
				{
					_disableScanMasking = false;
					this.ExecuteNativeFcn((int)RequestId.DisableScanMasking);
				}
				this.ExecuteNativeFcn((int)RequestId.Palette);
				MessageReader reader = MessageReader.ReadMessageReader(this.memoryPoolPtr);
				if (reader != null)
				{
					newPalette = new PdfPalette();
					newPalette.Deserialize(reader);
				}
			}
			return newPalette;
		}

		/// <summary>
		/// Fetched anew from the native side on each get.
		/// </summary>
		public byte[] RawData
		{
			get
			{
				byte[] data;
				lock (this.SyncRoot)
				{
					this.ExecuteNativeFcn((int)RequestId.Raw);
					data = MessageReader.ReadByteArray(this.memoryPoolPtr);
				}
				return data;
			}
		}

		/// <summary>
		/// Built only on the first call and kept afterwards. Later calls return the same ScanInfo
		/// without a native request, so a DisableScanMasking made after the first scan is not sent
		/// from here.
		/// </summary>
		public ScanInfo Scan()
		{
			if (_scanInfo == null)
			{
				_scanInfo = new ScanInfo();
				lock (this.SyncRoot)
				{
					if (_disableScanMasking)
					{
						_disableScanMasking = false;
						this.ExecuteNativeFcn((int)RequestId.DisableScanMasking);
					}
					this.ExecuteNativeFcn((int)RequestId.Scan);
					MessageReader reader = MessageReader.ReadMessageReader(this.memoryPoolPtr);
					_scanInfo.Deserialize(reader);
				}
			}
			return _scanInfo;
		}

		/// <summary>
		/// Takes effect only at the next NewPalette call or the first Scan call.
		/// </summary>
		public void DisableScanMasking()
		{
			_disableScanMasking = true;
		}	
	}
}
