/*
 * Treats a PDF stream object as a pixel map, reading and setting its image properties through
 * integer, boolean and string ObjectMethod calls on the underlying NStreamObject. Transforms such
 * as resize, rotate, flip, resample and vectorize are sent to the owning NDoc as invariant-culture
 * text commands keyed by this object's ID. Commands and compression calls return an error string,
 * and a non-empty one becomes a PDFException.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf10.Internal
{
[StructLayout(LayoutKind.Auto)]
internal struct NPixMap : INOwnedPtr, INPtr
{
	private NStreamObject _streamObj;

	/// <summary>
	/// An indirect object is first viewed as a stream object, since every property and compression
	/// call goes through NStreamObject.
	/// </summary>
	internal NPixMap(NIndirectObject obj) : this(new NStreamObject(obj)) {}
	internal NPixMap(NStreamObject streamObj)
	{
		_streamObj = streamObj;
	}

	// --- INOwnedPtr ---

	public bool IsNull    { get { return _streamObj.IsNull; } }
	
	public NIndirectObject Obj { get { return _streamObj.Obj; } }

	public NStreamObject StreamObj { get { return _streamObj; } }

	public override bool Equals(object obj) { return obj is NPixMap && (NPixMap)obj == this; }
	public override int  GetHashCode() { return _streamObj.GetHashCode(); }
	public static bool operator ==(NPixMap v0, NPixMap v1) { return v0._streamObj == v1._streamObj; }
	public static bool operator !=(NPixMap v0, NPixMap v1) { return v0._streamObj != v1._streamObj; }

	// --- Methods ---

	public void Delete()
	{
		_streamObj.Delete();
	}

	public NPixMap Clone()
	{
		NIndirectObject obj = Obj;
		NIndirectObject clone = obj.Clone();
		// A clone of a different object type is deleted before the InvalidCastException, so it is
		// not left behind; a null clone is returned without the type check.
		if (!clone.IsNull && clone.Type != obj.Type) {
			clone.Delete();
			throw new InvalidCastException();
		}
		return new NPixMap(clone);
	}

	// --- Properties ---

	public int ID { get { return _streamObj.ID; } }
	public int Gen { get { return _streamObj.Gen; } }
	public int Width { get { return _streamObj.get_PropInt32(ObjectMethod.Width, 0); } }
	public int Height { get { return _streamObj.get_PropInt32(ObjectMethod.Height, 0); } }
	public int Components { get { return _streamObj.get_PropInt32(ObjectMethod.Components, 0); } }
	public int BitsPerComponent { get { return _streamObj.get_PropInt32(ObjectMethod.BitsPerComponent, 0); } }
	public int ColorSpaceType { get { return _streamObj.get_PropInt32(ObjectMethod.ColorSpaceType, 0); } }
	public int ColorSpaceID { get { return _streamObj.get_PropInt32(ObjectMethod.ColorSpace, 0); } }
	public void SetColorSpaceID(int value) { _streamObj.set_PropInt32(ObjectMethod.ColorSpace, 0, value); }
	public bool AutoFix { get { return _streamObj.get_PropBool(ObjectMethod.AutoFix, 0); } }
	public void SetAutoFix(bool value) { _streamObj.set_PropBool(ObjectMethod.AutoFix, 0, value); }
	public bool ImageMask { get { return _streamObj.get_PropBool(ObjectMethod.ImageMask, 0); } }
	/// <summary>
	/// The tolerance is scaled by 65535 and rounded, so 0.01 gives 655. The cutoff is where
	/// tolerance * 65535 + 0.5 reaches Int32.MaxValue, so larger values are capped there instead of
	/// overflowing the unchecked cast.
	/// </summary>
	public bool RgbIsReallyGrayscale(double tolerance) { return _streamObj.get_PropBool(ObjectMethod.RgbIsReallyGrayscale, tolerance >= 32768.49998474098 ? Int32.MaxValue : unchecked((int)(tolerance * 65535 + 0.5))); }
	public bool GrayscaleIsReallyBlackAndWhite(double tolerance) { return _streamObj.get_PropBool(ObjectMethod.GrayscaleIsReallyBlackAndWhite, tolerance >= 32768.49998474098 ? Int32.MaxValue : unchecked((int)(tolerance * 65535 + 0.5))); }
	/// <summary>
	/// Convert.ToInt32 rounds to the nearest integer, with ties going to even, so 2.5 becomes 2.
	/// </summary>
	public void SetAlpha(double alpha) { _streamObj.set_PropInt32(ObjectMethod.Alpha, 0, Convert.ToInt32(alpha)); }
	public void SetChromakey(string chromakey) { _streamObj.set_PropString(ObjectMethod.Chromakey, 0, chromakey); }
	public void ToGrayscale() { _streamObj.set_PropInt32(ObjectMethod.Grayscale, 0, 0); }

	// --- Conversion ---

	public void InvokeSelector(NDoc doc, string selector)
	{
		// GetInfo's reply is read as an error message; null or empty means the command succeeded.
		string outErr = doc.GetInfo(ID, selector);
		if (!String.IsNullOrEmpty(outErr)) { throw PDFException.Create(outErr); }
	}

	public bool Decompress(NDoc doc, int width, int height)
	{
		const string resizeHintFormat = "resizehint {0},{1}";
		IFormatProvider provider = NumberFormatInfo.InvariantInfo;
		// The hint is formatted with the invariant culture so the numbers parse the same on every
		// locale; its reply is not checked, and only the stream decompression result is returned.
		string command = String.Format(provider, resizeHintFormat, width, height);
		doc.GetInfo(ID, command);
		return _streamObj.Decompress();
	}

	public void Realize(NDoc doc)
	{
		InvokeSelector(doc, "realize");
	}

	public void Vectorize(NDoc doc, bool isScannedImage)
	{
		// Masks are rejected here, before any command reaches the document.
		if (ImageMask) { throw PDFException.Create("Image is a mask and cannot be vectorized."); }
		string command = "vectorize " + (isScannedImage ? "1" : "0");
		InvokeSelector(doc, command);
	}

	public void Resample(NDoc doc, int value)
	{
		string command = "resample " + value.ToString(NumberFormatInfo.InvariantInfo);
		InvokeSelector(doc, command);
	}

	public void Resize(NDoc doc, int width, int height, int interpolation)
	{
		const string format = "resize {0},{1},{2}";
		IFormatProvider provider = NumberFormatInfo.InvariantInfo;
		string command = String.Format(provider, format, width, height, interpolation);
		InvokeSelector(doc, command);
	}

	public void CompressJpeg(int quality)
	{
		// Quality is passed as the method's integer argument, and the returned string carries any
		// error.
		string outErr = _streamObj.get_PropString(ObjectMethod.CompressJPEG, quality);
		if (!String.IsNullOrEmpty(outErr)) { throw PDFException.Create(outErr); }
	}

	public void CompressCcitt()
	{
		string outErr = _streamObj.get_PropString(ObjectMethod.CompressCCITT, 0);
		if (!String.IsNullOrEmpty(outErr)) { throw PDFException.Create(outErr); }
	}

	public void CompressJpx(int quality)
	{
		string outErr = _streamObj.get_PropString(ObjectMethod.CompressJPEG2000, quality);
		if (!String.IsNullOrEmpty(outErr)) { throw PDFException.Create(outErr); }
	}

	public void CompressJbig2()
	{
		string outErr = _streamObj.get_PropString(ObjectMethod.CompressJBIG2, 0);
		if (!String.IsNullOrEmpty(outErr)) { throw PDFException.Create(outErr); }
	}

	public void Rotate90(NDoc doc)
	{
		InvokeSelector(doc, "rotate90");
	}

	public void Rotate270(NDoc doc)
	{
		InvokeSelector(doc, "rotate270");
	}

	public void FlipX(NDoc doc)
	{
		InvokeSelector(doc, "flipx");
	}

	public void FlipY(NDoc doc)
	{
		InvokeSelector(doc, "flipy");
	}
}
}
