/*
 * Describes one image drawn by the native renderer. Deserialize fills its fixed metadata from a
 * message, while the larger data (filters, palette, raw bytes and scan lines) is fetched only when
 * asked for. Each of those members sends a RequestId through ExecuteNativeFcn and then parses the
 * reply from memoryPoolPtr, holding thislock across both steps so that another request on this
 * object can't slip between the call and the read. Nothing fetched is cached, so every access
 * makes a fresh native request.
 */
using WebAlvetor.ABCpdf7.Objects;

namespace WebAlvetor.ABCpdf7.Internal.Render
{
    internal class PdfBitmap : DeserializableCallback
    {
        //constructor
        public PdfBitmap()
        {
        }

        //our follow on calls
        private enum RequestId
        {
            /// <summary>
            /// Sent as ints starting at 1, so Palette, Raw and Scan take 2, 3 and 4 by position.
            /// </summary>
            Filters = 1,
            Palette,
            Raw,
            Scan,
        }

        //instance variables
        private PdfMatrix _transform = new PdfMatrix();
        private int _pixelsWidth;
        private int _pixelsHeight;
        private string _name;
        private bool _hasEmbeddedAlpha;
        private double _alpha;
        /// <summary>
        /// Deserialize replaces this -1 with the value read from the message.
        /// </summary>
        private int _softMaskId = -1;
        private bool _isMask;
        private PdfColorSpace _colorSpace = new PdfColorSpace();

        /// <summary>
        /// Each read consumes the next bytes, so this order has to be kept: matrix, width, height,
        /// name, embedded-alpha flag, mask flag, color space, alpha, soft-mask id, then the base
        /// part. Moving any read shifts every later field.
        /// </summary>
        public override void Deserialize(MessageReader reader)
        {
            _transform.Deserialize(reader);
            this._pixelsWidth = reader.ReadInt32();
            this._pixelsHeight = reader.ReadInt32();
            this._name = reader.ReadStringAnsi();
            this._hasEmbeddedAlpha = reader.ReadBoolean();
            this._isMask = reader.ReadBoolean();
            _colorSpace.Deserialize(reader);
            this._alpha = reader.ReadDouble();
            this._softMaskId = reader.ReadInt32();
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

        public PdfColorSpace ColorSpace
        {
            get { return _colorSpace; }
        }

        public string[] Filters
        {
            get
            {
                lock (thislock)
                {
                    // The reply is left in the shared memory pool and is parsed while the lock is
                    // still held.
                    ExecuteNativeFcn((int)RequestId.Filters);
                    return MessageReader.ReadStringAnsiArray(memoryPoolPtr);
                }
            }
        }

        public PdfPalette Palette
        {
            get
            {
                PdfPalette palette = null;
                lock (thislock)
                {
                    ExecuteNativeFcn((int)RequestId.Palette);
                    MessageReader paletteReader = MessageReader.ReadMessageReader(memoryPoolPtr);
                    // A null reply reader gives a null Palette, so callers have to handle an image
                    // without one.
                    if (paletteReader != null)
                    {
                        palette = new PdfPalette();
                        palette.Deserialize(paletteReader);
                    }
                }
                return palette;
            }
        }

        public byte[] RawData
        {
            get
            {
                lock (thislock)
                {
                    ExecuteNativeFcn((int)RequestId.Raw);
                    return MessageReader.ReadByteArray(memoryPoolPtr);
                }
            }
        }

        public ScanInfo Scan()
        {
            ScanInfo scanInfo = new ScanInfo();
            lock (thislock)
            {
                // Each call makes a new native request and returns a new ScanInfo filled from its
                // reply.
                ExecuteNativeFcn((int)RequestId.Scan);
                MessageReader reader = MessageReader.ReadMessageReader(memoryPoolPtr);
                scanInfo.Deserialize(reader);
            }
            return scanInfo;
        }
    }
}
