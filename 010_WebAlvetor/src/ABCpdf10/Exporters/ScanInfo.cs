using System;

namespace WebAlvetor.ABCpdf10.Exporters
{
	sealed internal class ScanInfo : Deserializable
	{
		int _stride;
		bool _hasAlpha;
		int _buffSize;
		IntPtr _buffPtr;
		byte[] _buff = null;

		public override void Deserialize(MessageReader reader)
		{
			_stride = reader.ReadInt32();
			_hasAlpha = reader.ReadBoolean();
			_buffSize = reader.ReadInt32();
			_buffPtr = reader.ReadIntPtr();
		}

		/// <summary>
		/// The distance in bytes from the start of a scanline in Buff to the next one.
		/// Could include padding and be greater than the actual total pitch of the pixels.
		/// Pixels are represented with 4 bytes, BGRA or BGRX (X is alpha that must be ignored for BGRX).
		/// </summary>
		public int Stride
		{
			get
			{
				var stride = _stride;
				// Rounds the stride up to a multiple of 4. For example, 10 gives 12, and 12 stays
				// 12.
				return stride + ((3 - (stride + 3) % 4));
			}
		}

		/// <summary>
		/// True if the input has valid alpha values, as with an SVG or PNG; or false if not, as
		/// with JPEG or TIFF. If true then we use the alpha for alpha compositing, if false then
		/// we just make full opacity.
		/// </summary>
		public bool HasAlpha
		{
			get { return _hasAlpha; }
		}
		
		/// <summary>
		/// The pixel data itself in BGRA 32-bit. The pitch will be less than the Stride if there is padding.
		/// Remember also that this data is from top to bottom, the bottom scanline in the array is the top
		/// of the picture. (i.e. Array[0] is the top visible scanline).
		/// We provide both the source and destination here due to .NET lacking a proper safe pointer type
		/// that we would want for 'void*', and we cannot guarantee that the pointers don't get bad during
		/// the processing of a given pixel row because other parts of the renderer might release and
		/// reuse memory while we are capturing. What we have here we control the lifetime of and can
		/// allocate safe arrays for.
		/// </summary>
		public byte[] Buff
		{
			get
			{
				// Note: not safe for concurrent access.
				if (_buff == null)
				{
					using (var stm = MessageReader.CreateStream(_buffPtr, _buffSize))
					{
						var stride = Stride;
						if (stride == _stride)
						{
							_buff = new byte[_buffSize];
							stm.Position = 0;
							stm.Read(_buff, 0, _buffSize);
						}
						else
						{
							// When the padded stride differs, each row of _stride bytes is copied
							// into a row of length stride. The padding bytes remain zero.
							var rows = _buffSize/_stride;
							_buff = new byte[stride*rows];
							stm.Position = 0;
							int total = 0, pos = 0;
							for (int i = 0; i < rows; ++i)
							{
								stm.Read(_buff, total, _stride);
								++pos;
								total += stride;
							}
						}
					}
				}
				return _buff;
			}
		}
		bool _flip = false;
		byte[] _flippedBuff = null;
		
		public bool Flip
		{
			get { return _flip; }
			set { _flip = value; }
		}
		
		public byte[] FlippedBuff
		{
			get
			{
				if (_flippedBuff == null)
				{
					var buff = this.Buff;
					_flippedBuff = new byte[buff.Length];
					var stride = Stride;
					// Rows are counted by the padded stride, and only _stride bytes are copied per
					// row.
					var rows = buff.Length / stride;
					var dst = 0;
					// Copying starts at the last row, so the output runs in reverse row order.
					var src = buff.Length-stride;
					for (int i = 0; i < rows; ++i)
					{
						Array.Copy(buff, src, _flippedBuff, dst, _stride);
						dst += stride;
						src -= stride;
					}
				}
				return _flippedBuff;
			}
		}
	}
}
