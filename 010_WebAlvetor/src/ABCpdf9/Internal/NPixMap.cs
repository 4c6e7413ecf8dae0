/*
 * Presents an image stored as a PDF stream object and drives image operations on it in the native
 * library. Plain attributes are read and written as numbered properties on the NStreamObject.
 * Compression runs as a string property read whose reply is error text. Transformations go as text
 * selectors to NDoc.GetInfo for the object's ID. In InvokeSelector and the Compress methods, any
 * non-empty reply becomes a PDFException.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security;
using WebAlvetor.FlashEngine;

namespace WebAlvetor.ABCpdf9.Internal {
    /// <summary>
    /// Equality, hashing, null state and deletion all defer to the wrapped stream object.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct NPixMap : INOwnedPtr, INPtr {

        /// <summary>
        /// Views an indirect object as a stream object; no type check is made here.
        /// </summary>
        internal NPixMap(NIndirectObject obj)
            : this(new NStreamObject(obj)) { }

        internal NPixMap(NStreamObject streamObj) {
            _streamObj = streamObj;
        }

        public bool IsNull
            => _streamObj.IsNull;

        public NIndirectObject Obj
            => _streamObj.Obj;

        public NStreamObject StreamObj
            => _streamObj;

        public override bool Equals(object obj)
            => obj is NPixMap && this == (NPixMap)obj;

        public override int GetHashCode()
            => _streamObj.GetHashCode();

        public static bool operator ==(NPixMap v0, NPixMap v1)
            => v0._streamObj == v1._streamObj;

        public static bool operator !=(NPixMap v0, NPixMap v1)
            => v0._streamObj != v1._streamObj;

        public void Delete()
            => _streamObj.Delete();

        public NPixMap Clone() {
            var obj = Obj;
            var objClone = obj.Clone();
            // A clone of a different type is deleted before the throw so it does not linger; a
            // null clone is wrapped as it is.
            if (!objClone.IsNull && objClone.Type != obj.Type) { objClone.Delete(); throw new InvalidCastException(); }
            return new NPixMap(objClone);
        }

        public int ID
            => _streamObj.ID;

        public int Gen
            => _streamObj.Gen;

        public int Width
            => _streamObj.get_PropInt32(ObjectMethod.Width, 0);

        public int Height
            => _streamObj.get_PropInt32(ObjectMethod.Height, 0);

        public int Components
            => _streamObj.get_PropInt32(ObjectMethod.Components, 0);

        public int BitsPerComponent
            => _streamObj.get_PropInt32(ObjectMethod.BitsPerComponent, 0);

        public int ColorSpaceType
            => _streamObj.get_PropInt32(ObjectMethod.ColorSpaceType, 0);

        public int ColorSpaceID
            => _streamObj.get_PropInt32(ObjectMethod.ColorSpace, 0);

        public void SetColorSpaceID(int value)
            => _streamObj.set_PropInt32(ObjectMethod.ColorSpace, 0, value);

        public bool AutoFix
            => _streamObj.get_PropBool(ObjectMethod.AutoFix, 0);

        public void SetAutoFix(bool value)
            => _streamObj.set_PropBool(ObjectMethod.AutoFix, 0, value);

        public bool ImageMask
            => _streamObj.get_PropBool(ObjectMethod.ImageMask, 0);

        /// <summary>
        /// Convert.ToInt32 rounds halves to even, so 127.5 becomes 128 and 126.5 becomes 126.
        /// </summary>
        public void SetAlpha(double alpha)
            => _streamObj.set_PropInt32(ObjectMethod.Alpha, 0, Convert.ToInt32(alpha));

        public void SetChromakey(string chromakey)
            => _streamObj.set_PropString(ObjectMethod.Chromakey, 0, chromakey);

        /// <summary>
        /// Conversion is triggered by writing the Grayscale property; the value written is 0.
        /// </summary>
        public void ToGrayscale()
            => _streamObj.set_PropInt32(ObjectMethod.Grayscale, 0, 0);

        /// <summary>
        /// Queries the document for this object's ID with the selector text; a non-empty reply is
        /// taken as an error message.
        /// </summary>
        public void InvokeSelector(NDoc doc, string selector) {
            var info = doc.GetInfo(ID, selector);
            if (!string.IsNullOrEmpty(info)) throw PDFException.Create(info);
        }

        /// <summary>
        /// Sends a resizehint selector with the target size, leaves its reply unexamined, and
        /// returns the stream object's own Decompress result.
        /// </summary>
        public bool Decompress(NDoc doc, int width, int height) {
            var provider = NumberFormatInfo.InvariantInfo;
            // Invariant formatting keeps digits and the minus sign the same on every locale: 640
            // and 480 give "resizehint 640,480".
            var selector = "resizehint " + width.ToString((IFormatProvider)provider) + "," + height.ToString((IFormatProvider)provider);
            doc.GetInfo(ID, selector);
            return _streamObj.Decompress();
        }

        public void Realize(NDoc doc)
            => InvokeSelector(doc, "realize");

        public void Vectorize(NDoc doc, bool isScannedImage) {
            // Masks are refused before any native call.
            if (ImageMask) throw PDFException.Create("Image is a mask and cannot be vectorized.");
            var selector = ("vectorize " + (isScannedImage ? "1" : "0"));
            InvokeSelector(doc, selector);
        }

        public void Resample(NDoc doc, int value) {
            var selector = "resample " + value.ToString((IFormatProvider)NumberFormatInfo.InvariantInfo);
            InvokeSelector(doc, selector);
        }

        public void Resize(NDoc doc, int width, int height, int interpolation) {
            var provider = NumberFormatInfo.InvariantInfo;
            // For example, 200, 100 and 1 give "resize 200,100,1".
            var selector = "resize " + width.ToString((IFormatProvider)provider) + "," + height.ToString((IFormatProvider)provider) + "," + interpolation.ToString((IFormatProvider)provider);
            InvokeSelector(doc, selector);
        }

        public void CompressJpeg(int quality) {
            // Quality goes in the property's index slot. The read itself performs the compression
            // and returns error text, which is empty on success.
            var err = _streamObj.get_PropString(ObjectMethod.CompressJPEG, quality);
            if (!string.IsNullOrEmpty(err)) throw PDFException.Create(err);
        }

        public void CompressCcitt() {
            var err = _streamObj.get_PropString(ObjectMethod.CompressCCITT, 0);
            if (!string.IsNullOrEmpty(err)) throw PDFException.Create(err);
        }

        public void CompressJpx(int quality) {
            var err = _streamObj.get_PropString(ObjectMethod.CompressJPEG2000, quality);
            if (!string.IsNullOrEmpty(err)) throw PDFException.Create(err);
        }

        public void CompressJbig2() {
            var err = _streamObj.get_PropString(ObjectMethod.CompressJBIG2, 0);
            if (!string.IsNullOrEmpty(err)) throw PDFException.Create(err);
        }

        public void Rotate90(NDoc doc)
            => InvokeSelector(doc, "rotate90");

        public void Rotate270(NDoc doc)
            => InvokeSelector(doc, "rotate270");

        public void FlipX(NDoc doc)
            => InvokeSelector(doc, "flipx");

        public void FlipY(NDoc doc)
            => InvokeSelector(doc, "flipy");

        NStreamObject _streamObj;
    }
}
