/*
 * Wraps a native image handle that loads a picture from a file path, a byte array or a stream, and
 * reports its type, frames, size, resolution and bounds. The static From methods either pass
 * loading to an XReadOptions factory or create a plain image and call the matching Set method with
 * no read options. Each Set method clears the old state, selects the native read module, loads,
 * and turns any returned error ID into a PDFException. The getters read the native handle when
 * mReadOptions is null or reports IsUnmanaged, and otherwise return the cached managed fields.
 * Clear and Dispose release the native data, an owned temporary file, and the read options, stream
 * and document.
 */
using System;
using System.Drawing;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using WebAlvetor.ABCpdf14;
using WebAlvetor.ABCpdf14.Internal;

namespace WebAlvetor.ABCpdf9
{
    /// <summary>
    /// Image class.
    /// </summary>
    [Category("Component")]
    [Description("Image class.")]
    public class XImage : IDisposable
    {
		////////////////////////////////////////////////////////////////////////////////////////////

        #region Fields and Properties

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal NImage   mImage;
        /// <summary>
        /// Options the image was read through. When set and not unmanaged, the size, frame and
        /// resolution getters return the cached fields below instead of asking the native handle.
        /// Clear and Dispose(true) dispose these options unless StealStream has taken them first.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal XReadOptions mReadOptions;
        /// <summary>
        /// Path the image was read from; ClearInternal deletes that file only when mOwnPath is
        /// true.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string   mReadPath;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool     mOwnPath;
        /// <summary>
        /// Set only by FromFile, when the factory-made image reads straight from the caller's path.
        /// Every clear resets it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private  bool     mNeedsFile;
        /// <summary>
        /// Stream held by the image. It is disposed on clear unless mNeedsStream is set and
        /// StealStream hands it back first.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Stream   mReadStream;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Doc      mReadDoc;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private  bool     mNeedsStream;
        /// <summary>
        /// When false, Dispose(bool) drops the native handle without deleting it, and then sets
        /// this back to true.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private  bool   mOwnImage = true;
        /// <summary>
        /// The cached metrics from here down are returned only for managed reads, and
        /// ClearInternal2 sets them to zero.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int  mDocCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int  mPageCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int  mFrameCount;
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
        /// Soft mask held by reference only. Neither Clear nor Dispose touches it, so the caller
        /// keeps ownership of the mask image.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal XImage mMask;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool mInvertMask;

        #endregion

		////////////////////////////////////////////////////////////////////////////////////////////

        #region Methods

        /// <summary>
        /// Image constructor.
        /// </summary>
        [Category("Settings")]
        [Description("Image constructor.")]
        public XImage()
        {
            // Each instance starts with its own native image, which it deletes on dispose while
            // mOwnImage stays true. A null handle means allocation failed.
            mImage = NImage.New();
            if (mImage.IsNull) throw PDFException.Create("Out of Memory");
        }
        
        /// <summary>
        /// XPoint destructor.
        /// </summary>
        [Category("Settings")]
        [Description("XPoint destructor.")]
        ~XImage()
        {
            // On the finalizer path only the native memory and an owned temporary file are
            // released. The read options, stream and document are managed objects and are left to
            // their own finalization.
            Dispose(false);
        }

        /// <summary>
        /// Dispose of the XImage.
        /// </summary>
        [Category("Settings")]
        [Description("Dispose of the XImage.")]
        public void Dispose()
        {
            Dispose(true);
            // The native image is already freed here, so the finalizer would have nothing left to
            // do.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose of the XImage.
        /// </summary>
        [Category("Settings")]
        [Description("Dispose of the XImage.")]
        public void Dispose(out XReadOptions outOptions, out Stream outStream)
        {
            // The options and a needed stream are detached first, so the disposal below leaves
            // them open and the caller takes over ownership of them.
            StealStream(out outOptions, out outStream);
            Dispose();
        }
        
        /// <summary>
        /// Dispose of the XImage.
        /// </summary>
        [Category("Settings")]
        [Description("Dispose of the XImage.")]
        protected virtual void Dispose(bool disposing)
        {
            if (!mImage.IsNull)
            {
                if (mOwnImage)
                    mImage.Delete();
                // Swapping in an empty handle makes a second Dispose skip the delete, so the
                // native image is not freed twice.
                mImage = new NImage();
            }
            mOwnImage = true;
            ClearInternal();
            if (disposing) ClearInternal2();
            // Keeps this object reachable until the native calls above have returned, so the
            // finalizer cannot free the same handle while they run.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Load an image from a file.
        /// </summary>
        [Category("Settings")]
        [Description("Load an image from a file.")]
        public static XImage FromFile(string path, XReadOptions options)
        {
            if (options != null)
            {
                XImage img = options.NewImageFromFile(path);
                // True only when the image's recorded path equals the caller's path, so the
                // caller's file must stay in place. A different or null recorded path gives false
                // for a non-null path.
                img.mNeedsFile = img.mReadPath == path;
                return img;
            }
            else
            {
                // Without options, the native reader loads the file directly with read module 0,
                // and NeedsFile stays false.
                XImage img = new XImage();
                img.SetFile(path);
                return img;
            }
        }

        /// <summary>
        /// Load an image from data.
        /// </summary>
        [Category("Settings")]
        [Description("Load an image from data.")]
        public static XImage FromData(byte[] data, XReadOptions options)
        {
            if (options != null)
            {
                return options.NewImageFromData(data);
            }
            else
            {
                XImage img = new XImage();
                img.SetData(data);
                return img;
            }
        }

        /// <summary>
        /// Load an image from a stream.
        /// </summary>
        [Category("Settings")]
        [Description("Load an image from a stream.")]
        public static XImage FromStream(Stream stream, XReadOptions options)
        {
            if (options != null)
            {
                XImage img = options.NewImageFromStream(stream);
                // True only when the image kept the very stream it was given, so the caller must
                // keep that stream open while the image is in use.
                img.mNeedsStream = img.mReadStream == stream;
                return img;
            }
            else
            {
                XImage img = new XImage();
                img.SetStream(stream);
                return img;
            }
        }

        /// <summary>
        /// Load an image from a file.
        /// </summary>
        [Category("Settings")]
        [Description("Load an image from a file.")]
        public virtual void SetFile(string path)
        {
            SetFile(path, null);
        }

        internal void SetFile(string path, XReadOptions options)
        {
            // Clearing first frees the previous image, temporary file and cached metrics, so a
            // failed load leaves the image empty and does not keep the old picture.
            Clear();
            SetReadOptionsForModule(options);
            string strID = null;
            // The native loader reports failure through an error ID string rather than an
            // exception; a null ID means success.
            mImage.SetFile(path, out strID);
            GC.KeepAlive(this);
            if (strID != null) throw PDFException.Create(strID);
        }


        /// <summary>
        /// Load an image from data.
        /// </summary>
        [Category("Settings")]
        [Description("Load an image from data.")]
        public virtual void SetData(byte[] data)
        {
            SetData(data, null);
        }

        internal void SetData(byte[] data, XReadOptions options)
        {
            Clear();
            SetReadOptionsForModule(options);
            string strID = null;
            // A null array is passed with length 0, so any failure comes back from the native
            // loader as an error ID.
            mImage.SetData(data, data == null ? 0 : data.Length, out strID);
            GC.KeepAlive(this);
            if (strID != null) throw PDFException.Create(strID);
        }

        /// <summary>
        /// Load an image from a stream.
        /// </summary>
        [Category("Settings")]
        [Description("Load an image from a stream.")]
        public virtual void SetStream(Stream stream)
        {
            SetStream(stream, null, false);
        }

        internal void SetStream(Stream stream, XReadOptions options, bool currentPos)
        {
            // The public overload always reads from the start, so a seekable stream at Position
            // 100 is rewound to 0. Internal callers can pass currentPos to read from where the
            // stream already is.
            if (!currentPos && stream.CanSeek && stream.Position != 0)
            {
                stream.Seek(0, SeekOrigin.Begin);
            }
            string strId = null;
            IntPtr ptr = Utilities.MinusOnePtr;
            // A MemStream's native buffer is used directly; any other stream is first copied into
            // a temporary MemStream.
            MemStream memCopy = stream as MemStream;
            try
            {
                if (memCopy == null)
                {
                    // For a seekable stream the copy size is the bytes left, e.g. Length 5000 at
                    // Position 1000 gives 4000. An unseekable stream gives -1, and Math.Max makes
                    // the buffer start with capacity 0.
                    long rem = stream.CanSeek ? stream.Length - stream.Position : -1;
                    memCopy = new MemStream(Math.Max(0, rem));
                    FileUtils.StreamToStream(stream, memCopy, rem, long.MaxValue);
                    memCopy.Position = 0;
                }
                // The clear comes only after the copy succeeds, so a read failure on the source
                // stream leaves the current image intact.
                Clear();
                SetReadOptionsForModule(options);
                ptr = memCopy.P;
                // Reading starts at memCopy.Position, so a caller's own MemStream is read from its
                // current position. The last flag is true only for the temporary copy.
                mImage.SetDataAdopt(ref ptr, memCopy.Position, memCopy.Length, memCopy != stream, out strId);
                GC.KeepAlive(this);
                // Both objects must stay reachable until the native call that uses the buffer
                // pointer has returned.
                GC.KeepAlive(memCopy);
            }
            catch (PDFException)
            {
                // Library exceptions pass through unchanged; any other failure is converted by
                // PDFException.Transcode.
                throw;
            }
            catch (Exception e)
            {
                throw PDFException.Transcode(e, false);
            }
            finally
            {
                if (memCopy != null)
                {
                    // ptr still equals MinusOnePtr only if the failure happened before the buffer
                    // pointer was taken. After that, whatever value ptr holds is written back into
                    // the MemStream before a temporary copy is disposed.
                    if (ptr != Utilities.MinusOnePtr) memCopy.P = ptr;
                    // Only the temporary copy is disposed; a MemStream passed in by the caller
                    // stays open.
                    if (memCopy != stream) memCopy.Dispose();
                }
            }
            // The error ID is raised after the finally block, so the temporary copy is already
            // disposed by then.
            if (strId != null) throw PDFException.Create(strId);
        }
        /// <summary>
        /// Sets the native read module and EPS defaults to 0 for both when there are no options.
        /// Otherwise it uses the ReadModule and ErrorHandling values as integers.
        /// </summary>
        private void SetReadOptionsForModule(XReadOptions options)
        {
            if (options == null)
            {
                mImage.SetModule(0);
                mImage.SetEPSDefaults(0);
            }
            else
            {
                mImage.SetModule((int)options.ReadModule);
                mImage.SetEPSDefaults((int)options.ErrorHandling);
            }
            GC.KeepAlive(this);
        }

        [Category("Settings")]
        [Description("Assign a soft mask to the image.")]
        public virtual void SetMask(XImage mask, bool invert)
        {
            mMask = mask;
            mInvertMask = invert;
        }

        /// <summary>
        /// True when there are no read options or they report IsUnmanaged. The getters below then
        /// read the native handle instead of the cached fields.
        /// </summary>
        private bool IsUnmanaged()
        {
            return mReadOptions == null || mReadOptions.IsUnmanaged;
        }

        /// <summary>
        /// The type of image.
        /// </summary>
        [Category("Settings")]
        [Description("The type of image.")]
        public virtual string Type
        {
            get
            {
                if (IsUnmanaged()) return XUtils.KeepAlive(this, mImage.Type);
                else
                {
                    // Managed reads report a fixed type per module, e.g. an Svg read reports
                    // "PDF". Any other module yields an empty string.
                    switch (mReadOptions.ReadModule)
                    {
                        case ReadModuleType.SwfVector: return "SWF";
                        case ReadModuleType.Xps: return "XAML";
                        case ReadModuleType.XpsAny: return "XAML";
                        case ReadModuleType.OpenOffice: return "PDF";
                        case ReadModuleType.Pdf: return "PDF";
                        case ReadModuleType.Svg: return "PDF";
                    }
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// The number of frames in the image.
        /// </summary>
        [Category("Settings")]
        [Description("The number of frames in the image.")]
        public virtual int FrameCount
        {
            get { return IsUnmanaged() ? XUtils.KeepAlive(this, mImage.FrameCount) : mFrameCount; }
        }

        /// <summary>
        /// The default frame rate for a moving image.
        /// </summary>
        [Category("Settings")]
        [Description("The default frame rate for a moving image.")]
        public virtual double FrameRate
        {
            get { return IsUnmanaged() ? XUtils.KeepAlive(this, mImage.FrameRate) : mFrameRate; }
        }

        /// <summary>
        /// The currently selected frame.
        /// </summary>
        [Category("Settings")]
        [Description("The currently selected frame.")]
        public virtual int Frame
        {
            get { return XUtils.KeepAlive(this, mImage.Frame); }
            set
            {
                // Values outside 1..FrameCount are rejected except for SWF images, which pass any
                // value to the native side. For example, with FrameCount 3, setting 4 on a non-SWF
                // image throws.
                if (value < 1 || value > FrameCount)
                {
                    if (Type != "SWF") throw new ArgumentOutOfRangeException();
                }
                mImage.Frame = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The width of the current frame (pixels).
        /// </summary>
        [Category("Settings")]
        [Description("The width of the current frame (pixels).")]
        public virtual int Width
        {
            // The int cast truncates the cached double, so 612.9 becomes 612.
            get { return IsUnmanaged() ? XUtils.KeepAlive(this, mImage.Width) : (int)mWidth; }
        }

        /// <summary>
        /// The height of the current frame (pixels).
        /// </summary>
        [Category("Settings")]
        [Description("The height of the current frame (pixels).")]
        public virtual int Height
        {
            get { return IsUnmanaged() ? XUtils.KeepAlive(this, mImage.Height) : (int)mHeight; }
        }

        /// <summary>
        /// Whether the image specifies the resolution.
        /// </summary>
        [Category("Settings")]
        [Description("Whether the image specifies the resolution.")]
        public virtual bool HasRealRes
        {
            // Managed reads always report false, whatever resolution is cached in mHRes and mVRes.
            get { return IsUnmanaged() && XUtils.KeepAlive(this, mImage.HasRealRes); }
        }

        /// <summary>
        /// The horizontal resolution of the current frame (DPI).
        /// </summary>
        [Category("Settings")]
        [Description("The horizontal resolution of the current frame (DPI).")]
        public virtual double HRes
        {
            get { return IsUnmanaged() ? XUtils.KeepAlive(this, mImage.HRes) : mHRes; }
        }

        /// <summary>
        /// The vertical resolution of the current frame (DPI).
        /// </summary>
        [Category("Settings")]
        [Description("The vertical resolution of the current frame (DPI).")]
        public virtual double VRes
        {
            get { return IsUnmanaged() ? XUtils.KeepAlive(this, mImage.VRes) : mVRes; }
        }

        /// <summary>
        /// The current selection rectangle.
        /// </summary>
        [Category("Settings")]
        [Description("The current selection rectangle.")]
        public virtual XRect Selection
        {
            get { return new XRect(XUtils.KeepAlive(this, mImage.Selection), Height, this); }
        }

        /// <summary>
        /// The physical bounds of the image in points.
        /// </summary>
        [Category("Settings")]
        [Description("The physical bounds of the image in points.")]
        public virtual XRect BoundingBox
        {
            get { return new XRect(XUtils.KeepAlive(this, mImage.BoundingBox), Height, this); }
        }

        /// <summary>
        /// Whether the image can be added indirect.
        /// </summary>
        [Category("Settings")]
        [Description("Whether the image can be added indirect.")]
        public virtual bool Indirect
        {
            get { return XUtils.KeepAlive(this, mImage.Indirect); }
        }

        /// <summary>
        /// Whether the file needs to exist.
        /// </summary>
        [Category("Settings")]
        [Description("Whether the file needs to exist.")]
        public virtual bool NeedsFile
        {
            get { return mNeedsFile; }
        }

        /// <summary>
        /// Whether the stream needs be kept open.
        /// </summary>
        [Category("Settings")]
        [Description("Whether the stream needs be kept open.")]
        public virtual bool NeedsStream
        {
            get { return mNeedsStream; }
        }


        /// <summary>
        /// Clears the image freeing up resources.
        /// </summary>
        [Category("Operation")]
        [Description("Clears the image freeing up resources.")]
        public virtual void Clear()
        {
            // Unlike Dispose, this keeps the native handle and empties its content, so the image
            // can be loaded again.
            mImage.Clear();
            GC.KeepAlive(this);
            ClearInternal();
            ClearInternal2();
        }

        /// <summary>
        /// Clears the image freeing up resources.
        /// </summary>
        [Category("Operation")]
        [Description("Clears the image freeing up resources.")]
        public virtual void Clear(out XReadOptions outOptions, out Stream outStream)
        {
            // Detaching first means the Clear below cannot dispose the options or a needed stream
            // that is handed back to the caller.
            StealStream(out outOptions, out outStream);
            Clear();
        }

        private void StealStream(out XReadOptions options, out Stream stream)
        {
            // The read options are always handed over, even when null. The stream is handed over
            // only when mNeedsStream is set; otherwise outStream is null and the stream is
            // disposed by the clear that follows.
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

        private void ClearInternal()
        {
            // Only a file this image owns is deleted. A failed delete is ignored, so clearing and
            // finalization do not throw from here.
            if (mOwnPath && mReadPath != null && File.Exists(mReadPath))
            {
                try { File.Delete(mReadPath); }
                catch { }
            }
            mReadPath = null;
            mOwnPath = false;
            mNeedsFile = false;
        }

        /// <summary>
        /// This touches other managed objects, so Clear and Dispose(true) call it but the finalizer
        /// does not.
        /// </summary>
        private void ClearInternal2()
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
            // Zeroing the cached metrics means a later managed-path getter reports 0 rather than
            // the previous image's values.
            mNeedsStream = false;
            mDocCount = 0;
            mPageCount = 0;
            mFrameCount = 0;
            mFrameRate = 0.0;

            mWidth = 0;
            mHeight = 0;
            mHRes = 0;
            mVRes = 0;
        }

        #endregion
    }
}
