using System;
using System.Diagnostics;
#if WPF
#elif MAUI
using ABCpdf.Maui;
#endif
using WebAlvetor.ABCpdf14.Internal;
using WebAlvetor.ABCpdf14;
using System.ComponentModel;

namespace WebAlvetor.ABCpdf12
{
    /// <summary>
    /// Image class.
    /// </summary>
    [Category("Component"), Description("Image class.")]
    public class XImage : IDisposable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal NImage mImage;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal XReadOptions mReadOptions;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string mReadPath;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool mOwnPath;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mNeedsFile;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal System.IO.Stream mReadStream;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Doc mReadDoc;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mNeedsStream;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int mDocCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int mPageCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int mFrameCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double mFrameRate;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double mWidth;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double mHeight;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double mHRes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double mVRes;

        /// <summary>
        /// The image used as a soft mask.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal XImage mMask;

        /// <summary>
        /// Whether the default soft mask direction is inverted.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool mInvertMask;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mOwnImage = true;

        /// <summary>
        /// XImage constructor.
        /// </summary>
        [Category("Settings"), Description("Image constructor.")]
        public XImage()
        {
            mImage = NImage.New();
            if (mImage.IsNull) throw PDFException.Create(StringTable.XImage_OutOfMemory);
        }

        /// <summary>
        /// XImage destructor.
        /// </summary>
        [Category("Settings"), Description("XPoint destructor.")]
        ~XImage()
        {
            Dispose(false);
        }

        /// <summary>
        /// Dispose of the XImage.
        /// </summary>
        [Category("Settings"), Description("Dispose of the XImage.")]
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose of the XImage.
        /// </summary>
        [Category("Settings"), Description("Dispose of the XImage.")]
        public void Dispose(out XReadOptions outOptions, out System.IO.Stream outStream)
        {
            ClearFields(out outOptions, out outStream);
            Dispose();
        }

        /// <summary>
        /// Dispose of the XImage.
        /// </summary>
        [Category("Settings"), Description("Dispose of the XImage.")]
        protected virtual void Dispose(bool disposing)
        {
            if (!mImage.IsNull)
            {
                if (mOwnImage) mImage.Delete();
                mImage = new NImage();
            }
            mOwnImage = true;

            ClearFiles();
            if (disposing) ClearContent();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Load an image from a file.
        /// </summary>
        [Category("Settings"), Description("Load an image from a file.")]
        public static XImage FromFile(string path, XReadOptions options)
        {
            if (options == null)
                options = new XReadOptions();

            XImage image = null;
            using (XReadResult result = new XReadResult(96.0, 96.0))
                image = options.NewImageFromFile(path, result);
            image.mNeedsFile = image.mReadPath == path;

            return image;
        }

        /// <summary>
        /// Load an image from data.
        /// </summary>
        [Category("Settings"), Description("Load an image from data.")]
        public static XImage FromData(byte[] data, XReadOptions options)
        {
            if (options == null)
                options = new XReadOptions();

            using (XReadResult result = new XReadResult(96.0, 96.0))
                return options.NewImageFromData(data, result);
        }

        /// <summary>
        /// Load an image from a stream.
        /// </summary>
        [Category("Settings"), Description("Load an image from a stream.")]
        public static XImage FromStream(System.IO.Stream stream, XReadOptions options)
        {
            if (options == null)
                options = new XReadOptions();

            XImage image;
            using (XReadResult result = new XReadResult(96.0, 96.0))
                image = options.NewImageFromStream(stream, result);
            image.mNeedsStream = (object)image.mReadStream == stream;
            return image;
        }

        /// <summary>
        /// Load an image from a file.
        /// </summary>
        [Category("Settings"), Description("Load an image from a file.")]
        public virtual void SetFile(string path)
        {
            SetFile(path, null);
        }
        internal void SetFile(string path, XReadOptions options)
        {
            Clear();
            SetModuleDefaults(options);
            string error;
            mImage.SetFile(path, out error);
            GC.KeepAlive(this);
            if (error != null)
                throw PDFException.Create(error);
        }

        /// <summary>
        /// Load an image from data.
        /// </summary>
        [Category("Settings"), Description("Load an image from data.")]
        public virtual void SetData(byte[] data)
        {
            SetData(data, null);
        }
        internal void SetData(byte[] data, XReadOptions options)
        {
            Clear();
            SetModuleDefaults(options);
            string error;
            mImage.SetData(data, data == null ? 0 : data.Length, out error);
            GC.KeepAlive(this);
            if (error != null)
                throw PDFException.Create(error);
        }

        /// <summary>
        /// Load an image from a stream.
        /// </summary>
        [Category("Settings"), Description("Load an image from a stream.")]
        public virtual void SetStream(System.IO.Stream stream)
        {
            SetStream(stream, null, false);
        }
        internal void SetStream(System.IO.Stream stream, XReadOptions options, bool currentPos)
        {
            if (!currentPos && stream.CanSeek && stream.Position != 0)
                stream.Seek(0, System.IO.SeekOrigin.Begin);

            string error = null;
            IntPtr newP = Utilities.MinusOnePtr;
            MemStream mem = stream as MemStream;
            try
            {
                if (mem == null) // convert to MemStream
                {
                    long length = stream.CanSeek ? stream.Length - stream.Position : -1;
                    mem = new MemStream(Math.Max(0, length));
                    FileUtils.StreamToStream(stream, mem, length, long.MaxValue); // use the length if set
                    mem.Position = 0;
                }

                Clear();
                SetModuleDefaults(options);

                newP = mem.P;
                mImage.SetDataAdopt(ref newP, mem.Position, mem.Length, mem != stream, out error);
                GC.KeepAlive(this);
                GC.KeepAlive(mem);
            }
            catch (PDFException) { throw; }
            catch (Exception ex) { throw PDFException.Transcode(ex, false); }
            finally
            {
                if (mem != null)
                {
                    if (newP != Utilities.MinusOnePtr)
                        mem.P = newP;
                    if (mem != stream) mem.Dispose();
                }
            }

            if (error != null)
                throw PDFException.Create(error);
        }

        private void SetModuleDefaults(XReadOptions options)
        {
            if (options != null)
            {
                mImage.SetModule((int)options.ReadModule);
                mImage.SetEPSDefaults((int)options.ErrorHandling);
            }
            else
            {
                mImage.SetModule(0);
                mImage.SetEPSDefaults(0);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Assign a soft mask to the image.
        /// </summary>
        [Category("Settings"), Description("Assign a soft mask to the image.")]
        public virtual void SetMask(XImage mask, bool invert)
        {
            mMask = mask;
            mInvertMask = invert;
        }

        #region Group

        private bool FromPdfModule()
        {
            return mReadOptions == null || mReadOptions.IsUnmanaged;
        }

        /// <summary>
        /// Get the image type.
        /// </summary>
        [Category("Settings"), Description("The type of image.")]
        public virtual string Type
        {
            get
            {
                if (FromPdfModule()) return XUtils.KeepAlive(this, mImage.Type);

                switch (mReadOptions.ReadModule)
                {
                    case ReadModuleType.SwfVector: return "swf";
                    case ReadModuleType.Xps: return "xps";
                    case ReadModuleType.XpsAny: return "xps";
                    case ReadModuleType.OpenOffice: return "pdf";
                    case ReadModuleType.Pdf: return "pdf";
                    case ReadModuleType.RichTextFormat: return "rtf";
                    case ReadModuleType.Svg: return "pdf";
                    default: return String.Empty;
                }
            }
        }

        /// <summary>
        /// Get the number of frames.
        /// </summary>
        [Category("Settings"), Description("The number of frames in the image.")]
        public virtual int FrameCount
        {
            get
            {
                if (FromPdfModule()) return XUtils.KeepAlive(this, mImage.FrameCount);
                return mFrameCount;
            }
        }

        /// <summary>
        /// Get the default frame rate.
        /// </summary>
        [Category("Settings"), Description("The default frame rate for a moving image.")]
        public virtual double FrameRate
        {
            get
            {
                if (FromPdfModule()) return XUtils.KeepAlive(this, mImage.FrameRate);
                return mFrameRate;
            }
        }

        /// <summary>
        /// Get the frame number.
        /// </summary>
        [Category("Settings"), Description("The currently selected frame.")]
        public virtual int Frame
        {
            get
            {
                return XUtils.KeepAlive(this, mImage.Frame);
            }

            set
            {
                if (value < 1 || value > FrameCount)
                    if (Type != "swf")
                        throw new ArgumentOutOfRangeException();
                mImage.Frame = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Get the framebuffer width.
        /// </summary>
        [Category("Settings"), Description("The width of the current frame (pixels).")]
        public virtual int Width
        {
            get
            {
                if (FromPdfModule()) return XUtils.KeepAlive(this, mImage.Width);
                return (int)mWidth;
            }
        }

        /// <summary>
        /// Get the framebuffer height.
        /// </summary>
        [Category("Settings"), Description("The height of the current frame (pixels).")]
        public virtual int Height
        {
            get
            {
                if (FromPdfModule()) return XUtils.KeepAlive(this, mImage.Height);
                return (int)mHeight;
            }
        }

        /// <summary>
        /// Whether the resolution was described by the image.
        /// </summary>
        [Category("Settings"), Description("Whether the image specifies the resolution.")]
        public virtual bool HasRealRes
        {
            get
            {
                return FromPdfModule() && XUtils.KeepAlive(this, mImage.HasRealRes);
            }
        }

        /// <summary>
        /// Get the horizontal resolution.
        /// </summary>
        [Category("Settings"), Description("The horizontal resolution of the current frame (DPI).")]
        public virtual double HRes
        {
            get
            {
                if (FromPdfModule()) return XUtils.KeepAlive(this, mImage.HRes);
                return mHRes;
            }
        }

        /// <summary>
        /// Get the vertical resolution.
        /// </summary>
        [Category("Settings"), Description("The vertical resolution of the current frame (DPI).")]
        public virtual double VRes
        {
            get
            {
                if (FromPdfModule()) return XUtils.KeepAlive(this, mImage.VRes);
                return mVRes;
            }
        }

        /// <summary>
        /// Get the logical orientation.
        /// </summary>
        [Category("Settings"), Description("The orientation of the current frame.")]
        public virtual int Orientation
        {
            get
            {
                if (FromPdfModule()) return XUtils.KeepAlive(this, mImage.Orientation);
                return 0;
            }
        }

        /// <summary>
        /// Get or set the physical rotation.
        /// </summary>
        [Category("Settings"), Description("The applied orientation of the current frame.")]
        public virtual int AppliedOrientation
        {
            get
            {
                if (FromPdfModule()) return XUtils.KeepAlive(this, mImage.AppliedOrientation);
                return 0;
            }

            set
            {
                if (!FromPdfModule())
                    throw PDFException.Create(StringTable.XImage_Rotate_Managed);
                mImage.AppliedOrientation = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Get miscellaneous images format properties.
        /// </summary>
        public virtual string GetInfo(string type)
        {
            return mImage.GetInfo(type);
        }

        /// <summary>
        /// Get the current selection.
        /// </summary>
        [Category("Settings"), Description("The current selection rectangle.")]
        public virtual XRect Selection
        {
            get
            {
                return new XRect(XUtils.KeepAlive(this, mImage.Selection), Height, this);
            }
        }

        /// <summary>
        /// Get the bounding box in points.
        /// </summary>
        [Category("Settings"), Description("The physical bounds of the image in points.")]
        public virtual XRect BoundingBox
        {
            get
            {
                return new XRect(XUtils.KeepAlive(this, mImage.BoundingBox), Height, this);
            }
        }

        /// <summary>
        /// Whether the image can be added indirect.
        /// </summary>
        [Category("Settings"), Description("Whether the image can be added indirect.")]
        public virtual bool Indirect
        {
            get
            {
                return XUtils.KeepAlive(this, mImage.Indirect);
            }
        }

        /// <summary>
        /// Whether the source filename is required after loading.
        /// </summary>
        [Category("Settings"), Description("Whether the file needs to exist.")]
        public virtual bool NeedsFile
        {
            get { return mNeedsFile; }
        }

        /// <summary>
        /// Whether the source stream is required after loading.
        /// </summary>
        [Category("Settings"), Description("Whether the stream needs be kept open.")]
        public virtual bool NeedsStream
        {
            get { return mNeedsStream; }
        }

        /// <summary>
        /// Clear the image.
        /// </summary>
        [Category("Operation"), Description("Clears the image freeing up resources.")]
        public virtual void Clear()
        {
            mImage.Clear();
            GC.KeepAlive(this);
            ClearFiles();
            ClearContent();
        }

        /// <summary>
        /// Clear the image.
        /// </summary>
        [Category("Operation"), Description("Clears the image freeing up resources.")]
        public virtual void Clear(out XReadOptions outOptions, out System.IO.Stream outStream)
        {
            ClearFields(out outOptions, out outStream);
            Clear();
        }

        private void ClearFields(out XReadOptions options, out System.IO.Stream stream)
        {
            options = mReadOptions;
            mReadOptions = null;
            stream = null;
            if (mNeedsStream)
            {
                stream = mReadStream;
                mReadStream = null;
                mNeedsStream = false;
            }
        }

        private void ClearFiles()
        {
            if (mOwnPath)
            {
                if (mReadPath != null && System.IO.File.Exists(mReadPath))
                {
                    try { System.IO.File.Delete(mReadPath); }
                    catch { }
                }
            }
            mReadPath = null;
            mOwnPath = false;
            mNeedsFile = false;
        }

        private void ClearContent()
        {
            if (mReadOptions != null)
            {
                mReadOptions.Dispose();
                mReadOptions = null;
            }
            if (mReadStream != null)
            {
                mReadStream.Dispose();
                mReadStream = null;
            }
            if (mReadDoc != null)
            {
                mReadDoc.Dispose();
                mReadDoc = null;
            }
            mNeedsStream = false;
            mDocCount = 0;
            mPageCount = 0;
            mFrameCount = 0;
            mFrameRate = 0.0;
            mWidth = 0.0;
            mHeight = 0.0;
            mHRes = 0.0;
            mVRes = 0.0;
        }

        #endregion
    }
}
