/*
 * Maps between native colour space codes and the managed ColorSpaceType, and wraps one native
 * colour space object. A code can be read straight from a message with ReadColorSpaceType. It can
 * also be fetched or set through native requests, with the byte passed through memoryPoolPtr under
 * SyncRoot. An attached ICC profile can be exposed as a stream. The mapping is not one-to-one, so
 * a code that is read and written back may come out as a different code.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf10.Encryptors;
using WebAlvetor.ABCpdf10.Internal;
using WebAlvetor.ABCpdf10.Objects;
using WebAlvetor.ABCpdf10.Objects.Internal;
using WebAlvetor.ABCpdf10.Operations;
using WebAlvetor.ABCpdf10.Text;

namespace WebAlvetor.ABCpdf10.Exporters
{
	sealed class PdfColorSpace : DeserializableCallback
	{
		// request ids to native
		enum RequestId : int
		{
			Get = 1,
			ICCProfile,
			Set
		}

		// keep in sync with native cs
		enum EPdfColorSpace : byte
		{
			Gray = 0,
			RGB = 1,
			CMYK = 2,
			Lab = 3,
			CMY = 4,
			HSL = 5,
			CIEA = 6,
			CalGray = 7,
			CalRGB = 8,
			CIEABC = 9,
			CIEDEF = 10,
			CIEDEFG = 11,
			CIEXYZ = 12,
			Indexed = 13,
			Separation = 14,
			DeviceN = 15,
			Pattern = 16,
			ICCBased = 17,
			/// <summary>
			/// Max marks the end of the range and has no ColorSpaceType, so ToColorSpaceType throws
			/// for it.
			/// </summary>
			Max = 18,
		};

		/// <summary>
		/// Several native codes collapse onto one managed type: CMY becomes DeviceCMYK, HSL becomes
		/// DeviceRGB, and the five CIE codes become ICCBased. Max, or any byte outside the enum,
		/// throws ArgumentException.
		/// </summary>
		static ColorSpaceType ToColorSpaceType(EPdfColorSpace cs)
		{
			switch (cs)
			{
				case EPdfColorSpace.Gray: return ColorSpaceType.DeviceGray;
				case EPdfColorSpace.RGB: return ColorSpaceType.DeviceRGB;
				case EPdfColorSpace.CMYK: return ColorSpaceType.DeviceCMYK;

				case EPdfColorSpace.Lab: return ColorSpaceType.Lab;
				case EPdfColorSpace.CMY: return ColorSpaceType.DeviceCMYK;
				case EPdfColorSpace.HSL: return ColorSpaceType.DeviceRGB;
				case EPdfColorSpace.CalGray: return ColorSpaceType.CalGray;
				case EPdfColorSpace.CalRGB: return ColorSpaceType.CalRGB;
				case EPdfColorSpace.CIEA:
				case EPdfColorSpace.CIEABC:
				case EPdfColorSpace.CIEDEF:
				case EPdfColorSpace.CIEDEFG:
				case EPdfColorSpace.CIEXYZ: return ColorSpaceType.ICCBased;
				case EPdfColorSpace.Indexed: return ColorSpaceType.Indexed;
				case EPdfColorSpace.Separation: return ColorSpaceType.Separation;
				case EPdfColorSpace.DeviceN: return ColorSpaceType.DeviceN;
				case EPdfColorSpace.Pattern: return ColorSpaceType.Pattern;
				case EPdfColorSpace.ICCBased: return ColorSpaceType.ICCBased;
                default: throw new ArgumentException("Invalid native color space");
			}
		}

		/// <summary>
		/// Maps in the other direction, and None throws. This is not the exact inverse of
		/// ToColorSpaceType, so native CMY (4) read and written back becomes CMYK (2).
		/// </summary>
		static EPdfColorSpace ToPdfColorSpace(ColorSpaceType cs)
		{
			switch (cs)
			{
				case ColorSpaceType.DeviceGray: return EPdfColorSpace.Gray;
				case ColorSpaceType.DeviceRGB: return EPdfColorSpace.RGB;
				case ColorSpaceType.DeviceCMYK: return EPdfColorSpace.CMYK;
				case ColorSpaceType.CalGray: return EPdfColorSpace.CalGray;
                case ColorSpaceType.CalRGB: return EPdfColorSpace.CalRGB;
				case ColorSpaceType.ICCBased: return EPdfColorSpace.ICCBased;
				case ColorSpaceType.Lab: return EPdfColorSpace.Lab;
				case ColorSpaceType.Indexed: return EPdfColorSpace.Indexed;
				case ColorSpaceType.Pattern: return EPdfColorSpace.Pattern;
				case ColorSpaceType.Separation: return EPdfColorSpace.Separation;
                case ColorSpaceType.DeviceN: return EPdfColorSpace.DeviceN;

				case ColorSpaceType.None:
				default: throw new ArgumentException("Invlid managed cs");
			}
		}

		/// <summary>
		/// Reads one byte and maps it, for callers that have a code in a message but no native
		/// colour space object.
		/// </summary>
		public static ColorSpaceType ReadColorSpaceType(MessageReader reader)
		{
			EPdfColorSpace ept = (EPdfColorSpace)reader.ReadByte();
			return ToColorSpaceType(ept);
		}

		public ColorSpaceType ColorSpaceType
		{
			get
			{
				ColorSpaceType cst;
				lock (this.SyncRoot)
				{
					this.ExecuteNativeFcn((int)RequestId.Get);
					cst = ToColorSpaceType((EPdfColorSpace)SafeUtils.Marshal_ReadByte(this.memoryPoolPtr));
				}
				return cst;
			}

			// The value is converted before the lock, so an unmapped value throws without touching
			// the shared buffer. The byte must be written before the Set request runs.
			set
			{
				EPdfColorSpace ept = ToPdfColorSpace(value);
				lock (this.SyncRoot)
				{
					SafeUtils.Marshal_WriteByte(this.memoryPoolPtr, (byte)ept);
					this.ExecuteNativeFcn((int)RequestId.Set);
				}
			}
		}

		/// <summary>
		/// The packed sequential layout makes the marshalled fields line up as a 32-bit length
		/// directly followed by a pointer.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		struct IccProfileMarshal
		{
			public Int32 ProfileLen;
			public System.IntPtr ProfilePtr;
		}

		/// <summary>
		/// Returns null when the native length is zero or less. The stream is created over the
		/// native pointer and length. Name holds the pointer's numeric value as text, not a profile
		/// name.
		/// </summary>
		public PdfIccProfile NewIccProfile()
		{
			IccProfileMarshal icm;
			lock (this.SyncRoot)
			{
				this.ExecuteNativeFcn((int)RequestId.ICCProfile);
				icm = (IccProfileMarshal)SafeUtils.Marshal_PtrToStructure(this.memoryPoolPtr, typeof(IccProfileMarshal));
			}
			PdfIccProfile prof = null;
			if (icm.ProfileLen > 0)
			{
				prof = new PdfIccProfile();
				prof.Name = icm.ProfilePtr.ToString();
				prof.Stream = MessageReader.CreateStream(icm.ProfilePtr, icm.ProfileLen);
			}
			return prof;
		}
	}

	/// <summary>
	/// Dispose releases only the stream, since Name needs no cleanup.
	/// </summary>
	sealed class PdfIccProfile : IDisposable
	{
		public System.IO.Stream		Stream;
		public string				Name;

		public void Dispose()
		{
			if (this.Stream != null)
				this.Stream.Dispose();
		}
	}
}
