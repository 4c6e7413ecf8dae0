/*
 * Represents one colour handed over by the native exporter. Deserialize reads the base part, the
 * colour space and a purpose byte. Channel values and transparency are fetched from native code on
 * each property get, under SyncRoot together with the read of memoryPoolPtr.
 */
using System;
using WebAlvetor.ABCpdf10.Encryptors;
using WebAlvetor.ABCpdf10.Internal;
using WebAlvetor.ABCpdf10.Objects;
using WebAlvetor.ABCpdf10.Operations;
using WebAlvetor.ABCpdf10.Text;

namespace WebAlvetor.ABCpdf10.Exporters
{
	sealed class PdfColor : DeserializableCallback
	{
		// request ids to native
		enum RequestId : int
		{
			Channels = 1,
			Transparency
		}

		PdfColorPurpose _purpose;
		PdfColorSpace _colorSpace = new PdfColorSpace();

		public override void Dispose()
		{
			if (_colorSpace != null)
				_colorSpace.Dispose();
			base.Dispose();
		}

		public override void Deserialize(MessageReader reader)
		{
			base.Deserialize(reader);
			_colorSpace.Deserialize(reader);
			// The byte is cast straight to PdfColorPurpose with no range check.
			_purpose = (PdfColorPurpose)reader.ReadByte();
		}

		public PdfColorPurpose Purpose
		{
			get { return _purpose; }
		}

		public PdfColorSpace ColorSpace
		{
			get { return _colorSpace; }
		}

		/// <summary>
		/// Only device spaces are checked: DeviceRGB needs 3 values, DeviceCMYK 4 and DeviceGray 1.
		/// For example, 4 values under DeviceRGB throws InvalidOperationException, while other
		/// spaces accept any count.
		/// </summary>
		public double[] Channels
		{
			get
			{
				double[] ra;
				lock (this.SyncRoot)
				{
					this.ExecuteNativeFcn((int)RequestId.Channels);
					ra = MessageReader.ReadDoubleArray(this.memoryPoolPtr);
				}
				ColorSpaceType cst = this.ColorSpace.ColorSpaceType;
				if ((cst == ColorSpaceType.DeviceRGB && ra.Length != 3) ||
					(cst == ColorSpaceType.DeviceCMYK && ra.Length != 4) ||
					(cst == ColorSpaceType.DeviceGray && ra.Length != 1))
					throw new InvalidOperationException("Invalid number of channels for dev cs " + cst.ToString() + ", " + ra.Length.ToString());
				return ra;
			}
		}

		public PdfTransparencyInfo TransparencyInfo
		{
			get
			{
				PdfTransparencyInfo pti;
				lock (this.SyncRoot)
				{
					this.ExecuteNativeFcn((int)RequestId.Transparency);
					// The native buffer is marshalled into a PdfTransparencyInfo struct, whose
					// layout has to match the native one.
					pti = (PdfTransparencyInfo)SafeUtils.Marshal_PtrToStructure(this.memoryPoolPtr, typeof(PdfTransparencyInfo));
				}
				return pti;
			}
		}
	}
}
