/*
 * Wraps a native image handle together with the resources loaded alongside it: read options, a
 * stream, a document and a file path that may be owned and deleted. The static FromFile, FromData
 * and FromStream loaders always supply an XReadOptions, creating a default one when given null,
 * and load through that object's NewImage methods. The instance SetFile, SetData and SetStream
 * methods build a fresh XImage with those loaders. CopyPriv then moves its whole state into this
 * object, and the temporary is left empty. Size, frame and resolution properties come from the
 * native image when the image is raster, meaning it has no read options or unmanaged ones, and
 * from cached fields otherwise. Clear and Dispose release the path, stream, options and document.
 * mOutput decides whether the native handle is deleted.
 */
using System;
using System.IO;
using WebAlvetor.ABCpdf14.Internal;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Diagnostics;

namespace WebAlvetor.ABCpdf14
{
    /// <summary>
    /// Image class.
    /// </summary>
    [Guid("D44DAB92-4489-451C-9AB0-E59DF13A2606")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IXImage)), ProgId("ABCpdf14.Image"), Category("Component"), Description("Image class.")]
    public class XImage : IXImage, IDisposable
    {
        /// <summary>
        /// Native handle. After Dispose or a CopyPriv transfer it is replaced by an empty NImage,
        /// so IsNull reports that no image is held.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal NImage mImage;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal XReadOptions mReadOptions;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string mReadPath;
        /// <summary>
        /// When true, ClearPath deletes the file at mReadPath. CopyPriv hands this flag to the
        /// target.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool mOwnPath;
        /// <summary>
        /// Set by FromFile only when the loaded image kept the exact path it was given. NeedsFile
        /// reports it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mFile;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Stream mReadStream;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Doc mReadDoc;
        /// <summary>
        /// True when the loaded image holds the very stream the caller passed in. Clear(out, out)
        /// and Dispose(out, out) then return that stream to the caller instead of leaving it for
        /// ClosePriv to dispose.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mReadStreamUsed;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int mDocCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int mPageCount;
        /// <summary>
        /// Cached values used when the image is not raster. ClosePriv resets them all to zero.
        /// </summary>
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
        /// Stored by SetMask. It is not disposed by this class and is nulled on the source by
        /// CopyPriv.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal XImage mMask;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool mInvertMask;

        /// <summary>
        /// True when this object owns mImage and must delete it. It defaults to true for images
        /// created here and is false for handles wrapped by the internal constructor.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mOutput = true;

        /// <exclude/>
        internal XImage(NImage inImage)
        {
            // Wraps an existing handle without owning it, so Dispose will not delete it.
            mImage = inImage;
            mOutput = false;
        }

        /// <summary>
        /// Image constructor.
        /// </summary>
        [Category("Settings"), Description("Image constructor.")]
        public XImage()
        {
            mImage = NImage.New();
            // A null handle means native allocation failed, and the object is not usable.
            if (mImage.IsNull)
                throw PDFException.Create(ad.bjx(1460748213));
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        IComFactory IXImage.ComFactory
        {
            get
            {
                return ComFactory.Instance;
            }
        }

        IntPtr IXImage.GetInternalData(IntPtr p)
        {
            // The handle is returned only when the caller passes the ManagedInvoke.Data value. Any
            // other pointer yields zero.
            if (p == ManagedInvoke.Data)
            {
                return (IntPtr)mImage.P;
            }

            return IntPtr.Zero;
        }

        internal static NImage GetInternalData(IXImage image)
        {
            IntPtr p = image.GetInternalData(ManagedInvoke.Data);
            // A zero pointer means the image gave no handle for the Data request, which is treated
            // as an error.
            if (p == IntPtr.Zero)
            {
                throw PDFException.Create(ad.bjx(1461109209));
            }

            return new NImage(false, p);
        }

        void IXImage.SetData(object data)
        {
            // COM callers may pass any object. Anything that is not a byte array reaches SetData
            // as null.
            SetData(data as byte[]);
        }

        /// <summary>
        /// XPoint destructor.
        /// </summary>
        [Category("Settings"), Description("XPoint destructor.")]
        ~XImage()
        {
            // Passing false means only the native handle and an owned file are released. The
            // options, stream and document are left alone, since they may already have been
            // finalized.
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
        public void Dispose(out XReadOptions outOptions, out Stream outStream)
        {
            // Options and a kept stream are detached first, so the Dispose that follows neither
            // disposes them nor hides them from the caller.
            ClearPriv(out outOptions, out outStream);
            Dispose();
        }

        /// <summary>
        /// Dispose of the XImage.
        /// </summary>
        [Category("Settings"), Description("Dispose of the XImage.")]
        protected virtual void Dispose(bool disposing)
        {
            // The handle is deleted only when owned. It is always replaced by an empty handle, so
            // a second Dispose skips this block.
            if (!mImage.IsNull)
            {
                if (mOutput) mImage.Delete();
                mImage = new NImage();
            }
            mOutput = true;
            // Runs in the finalizer path too, so an owned file is still deleted.
            ClearPath();
            if (disposing)
            {
                ClosePriv();
            }

            // Keeps this object reachable until the native calls above have returned.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Load an image from a file.
        /// </summary>
        [Category("Settings"), Description("Load an image from a file.")]
        public static XImage FromFile(string path, XReadOptions options)
        {
            // Because options is replaced with a default here, the following test always succeeds.
            if (options == null) options = new XReadOptions();
            XImage image = null;
            if (options != null)
            {
                using (XReadResult result = new XReadResult(96, 96))
                {
                    // The read result lives only for this load and is disposed once
                    // NewImageFromFile returns.
                    image = options.NewImageFromFile(path, result);
                }

                // If the loader kept a different path from the one passed in, NeedsFile reports
                // false.
                image.mFile = (image.mReadPath == path);
            }
            else
            {
                image = new XImage();
                image.SetFileUnmanaged(path, options);
            }
            return image;
        }

        /// <summary>
        /// Load an image from data.
        /// </summary>
        [Category("Settings"), Description("Load an image from data.")]
        public static XImage FromData(byte[] data, XReadOptions options)
        {
            if (options == null) options = new XReadOptions();
            if (options != null)
            {
                using (XReadResult result = new XReadResult(96, 96))
                {
                    // Returning inside the using block still disposes the read result before the
                    // caller gets the image.
                    return options.NewImageFromData(data, result);
                }
            }

            XImage image = new XImage();
            image.SetDataUnmanaged(data, options);
            return image;
        }

        /// <summary>
        /// Load an image from a stream.
        /// </summary>
        [Category("Settings"), Description("Load an image from a stream.")]
        public static XImage FromStream(Stream stream, XReadOptions options)
        {
            if (options == null) options = new XReadOptions();
            XImage image;
            if (options != null)
            {
                using (XReadResult result = new XReadResult(96, 96))
                {
                    image = options.NewImageFromStream(stream, result);
                }
                // Compares references. A loader that copied the data into another stream leaves
                // NeedsStream false.
                image.mReadStreamUsed = (image.mReadStream == stream);
                return image;
            }

            image = new XImage();
            image.SetStreamUnmanaged(stream, options, false);
            return image;
        }

        /// <summary>
        /// Load an image from a file.
        /// </summary>
        [Category("Settings"), Description("Load an image from a file.")]
        public virtual void SetFile(string path)
        {
            // This image is cleared before loading, so if FromFile throws, the image is left empty
            // rather than keeping its old content.
            Clear();
            XImage image = FromFile(path, null);
            if (image != null) CopyPriv(image, this);
        }

        internal void SetFileUnmanaged(string path, XReadOptions options)
        {
            Clear();
            SetOptions(options);
            string error = null;
            // The native call reports failure through error. KeepAlive runs first, and the
            // exception is thrown only after the call has completed.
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
            Clear();
            XImage image = FromData(data, null);
            if (image != null) CopyPriv(image, this);
        }

        internal void SetDataUnmanaged(byte[] data, XReadOptions options)
        {
            Clear();
            SetOptions(options);
            string error = null;
            // Null data is passed as length 0.
            mImage.SetData(data, data == null ? 0 : data.Length, out error);
            GC.KeepAlive(this);
            if (error != null)
                throw PDFException.Create(error);
        }

        /// <summary>
        /// Load an image from a stream.
        /// </summary>
        [Category("Settings"), Description("Load an image from a stream.")]
        public virtual void SetStream(Stream stream)
        {
            Clear();
            // FromStream replaces these null options with default ones.
            XReadOptions options = null;
            // Loading starts from the beginning of a seekable stream, whatever its position on
            // entry.
            if (stream.CanSeek && stream.Position != 0)
            {
                stream.Seek(0, SeekOrigin.Begin);
            }

            XImage image = FromStream(stream, options);
            if (image != null) CopyPriv(image, this);
        }

        internal void SetStreamUnmanaged(Stream stream, XReadOptions options, bool currentPos)
        {
            // With currentPos true, reading starts wherever the stream already stands.
            if (!currentPos && stream.CanSeek && stream.Position != 0)
            {
                stream.Seek(0, SeekOrigin.Begin);
            }

            string error = null;
            // Sentinel meaning SetDataAdopt has not run. The finally block writes ptr back into
            // mem only when it has changed from this value.
            IntPtr ptr = Utilities.MinusOnePtr;

            MemStream mem = null;
            try
            {
                // A MemStream is used directly. Any other stream has its remaining bytes copied
                // into a new MemStream. A seekable stream of length 1000 at position 200 gives
                // left = 800. A non-seekable one gives left = -1, and the capacity is Math.Max(0,
                // -1) = 0.
                mem = stream as MemStream;
                if (mem == null)
                {
                    long left = stream.CanSeek ? stream.Length - stream.Position : -1;
                    mem = new MemStream(Math.Max(0, left));
                    FileUtils.StreamToStream(stream, mem, left, long.MaxValue);
                    mem.Position = 0;
                }

                // Clear happens only after the copy, so an exception while reading the source
                // leaves the current image intact.
                Clear();
                SetOptions(options);
                ptr = mem.P;
                // The native image receives the bytes from mem.Position to mem.Length. The final
                // argument is true only when mem is a private copy. ptr is passed by ref, so the
                // call can change it.
                mImage.SetDataAdopt(ref ptr, mem.Position, mem.Length, stream != mem, out error);
                GC.KeepAlive(this);
                GC.KeepAlive(mem);
            }
            catch (PDFException) { throw; }
            catch (Exception es) { throw PDFException.Transcode(es, true); }
            finally
            {
                if (mem != null)
                {
                    // Once SetDataAdopt has run, mem.P takes back whatever pointer value the call
                    // left in ptr.
                    if (ptr != Utilities.MinusOnePtr)
                        mem.P = ptr;

                    // Only the private copy is disposed. A caller's own MemStream stays open.
                    if (stream != mem)
                    {
                        mem.Dispose();
                    }
                }
            }

            // The native error is thrown only after the finally block has restored and released
            // mem.
            if (error != null)
                throw PDFException.Create(error);
        }

        private void SetOptions(XReadOptions a)
        {
            // Null options select module 0 and EPS defaults 0.
            if (a == null)
            {
                mImage.SetModule(0);
                mImage.SetEPSDefaults(0);
            }
            else
            {
                mImage.SetModule((int)a.ReadModule);
                mImage.SetEPSDefaults((int)a.ErrorHandling);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Assign a soft mask to the image.
        /// </summary>
        [Category("Settings"), Description("Assign a soft mask to the image.")]
        public virtual void SetMask(XImage mask, bool invert)
        {
            // The mask is held by reference and is not copied, owned or disposed by this image.
            mMask = mask;
            mInvertMask = invert;
        }

        private bool IsRaster()
        {
            return mReadOptions == null || mReadOptions.IsUnmanaged;
        }

        /// <summary>
        /// The type of image.
        /// </summary>
        [Category("Settings"), Description("The type of image.")]
        public virtual string Type
        {
            get
            {
                if (IsRaster())
                {
                    return XUtils.KeepAlive(this, mImage.Type);
                }

                // For images that are not raster, the type comes from the read module. Several
                // modules map to the same string, and any module not listed gives an empty string.
                switch (mReadOptions.ReadModule)
                {
                    case ReadModuleType.SwfVector: return (ad.bjx(1460748175));
                    case ReadModuleType.Xps: return (ad.bjx(1460748165));
                    case ReadModuleType.XpsAny: return (ad.bjx(1460748165));
                    case ReadModuleType.OpenOffice: return (ad.bjx(1460747899));
                    case ReadModuleType.Pdf: return (ad.bjx(1460747899));
                    case ReadModuleType.Svg: return (ad.bjx(1460747899));
                    case ReadModuleType.RichTextFormat: return (ad.bjx(1460747889));
                    case ReadModuleType.FlashNative: return (ad.bjx(1460748175));
                    default: return string.Empty;
                }
            }
        }

        /// <summary>
        /// The number of frames in the image.
        /// </summary>
        [Category("Settings"), Description("The number of frames in the image.")]
        public virtual int FrameCount
        {
            get
            {
                if (IsRaster())
                {
                    return XUtils.KeepAlive(this, mImage.FrameCount);
                }

                return mFrameCount;
            }
        }

        /// <summary>
        /// The default frame rate for a moving image.
        /// </summary>
        [Category("Settings"), Description("The default frame rate for a moving image.")]
        public virtual double FrameRate
        {
            get
            {
                if (IsRaster())
                {
                    return XUtils.KeepAlive(this, mImage.FrameRate);
                }

                return mFrameRate;
            }
        }

        /// <summary>
        /// The currently selected frame.
        /// </summary>
        [Category("Settings"), Description("The currently selected frame.")]
        public virtual int Frame
        {
            get { return XUtils.KeepAlive(this, mImage.Frame); }
            set
            {
                // Frames outside 1..FrameCount are rejected unless Type equals the string also
                // returned for SwfVector and FlashNative. For example, with FrameCount 3, setting
                // 4 throws for any other type.
                if (value < 1 || value > FrameCount)
                {
                    if (Type != (ad.bjx(1460748175))) throw new ArgumentOutOfRangeException();
                }
                mImage.Frame = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The width of the current frame (pixels).
        /// </summary>
        [Category("Settings"), Description("The width of the current frame (pixels).")]
        public virtual int Width
        {
            get
            {
                if (IsRaster())
                {
                    return XUtils.KeepAlive(this, mImage.Width);
                }

                // The cached double is truncated toward zero, so 612.9 gives 612.
                return (int)mWidth;
            }
        }

        /// <summary>
        /// The height of the current frame (pixels).
        /// </summary>
        [Category("Settings"), Description("The height of the current frame (pixels).")]
        public virtual int Height
        {
            get
            {
                if (IsRaster())
                {
                    return XUtils.KeepAlive(this, mImage.Height);
                }

                return (int)mHeight;
            }
        }

        /// <summary>
        /// Whether the image specifies the resolution.
        /// </summary>
        [Category("Settings"), Description("Whether the image specifies the resolution.")]
        public virtual bool HasRealRes
        {
            get
            {
                // Images that are not raster always report false, without touching the native
                // image.
                return (IsRaster() && XUtils.KeepAlive(this, mImage.HasRealRes));
            }
        }

        /// <summary>
        /// The horizontal resolution of the current frame (DPI).
        /// </summary>
        [Category("Settings"), Description("The horizontal resolution of the current frame (DPI).")]
        public virtual double HRes
        {
            get
            {
                if (IsRaster())
                {
                    return XUtils.KeepAlive(this, mImage.HRes);
                }

                return mHRes;
            }
        }

        /// <summary>
        /// The vertical resolution of the current frame (DPI).
        /// </summary>
        [Category("Settings"), Description("The vertical resolution of the current frame (DPI).")]
        public virtual double VRes
        {
            get
            {
                if (IsRaster())
                {
                    return XUtils.KeepAlive(this, mImage.VRes);
                }

                return mVRes;
            }
        }

        /// <summary>
        /// The orientation of the current frame.
        /// </summary>
        [Category("Settings"), Description("The orientation of the current frame.")]
        public virtual int Orientation
        {
            get
            {
                if (IsRaster())
                {
                    return XUtils.KeepAlive(this, mImage.Orientation);
                }

                // Images that are not raster have no orientation and report 0.
                return 0;
            }
        }

        /// <summary>
        /// The applied orientation of the current frame.
        /// </summary>
        [Category("Settings"), Description("The applied orientation of the current frame.")]
        public virtual int AppliedOrientation
        {
            get
            {
                if (IsRaster())
                {
                    return XUtils.KeepAlive(this, mImage.AppliedOrientation);
                }

                return 0;
            }
            set
            {
                // Orientation can only be applied to raster images. Otherwise this throws.
                if (!IsRaster())
                    throw PDFException.Create(ad.bjx(1460747879));

                mImage.AppliedOrientation = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Get misc. information about the image.
        /// </summary>
        public virtual string GetInfo(string type)
        {
            return mImage.GetInfo(type);
        }

        /// <summary>
        /// The current selection rectangle.
        /// </summary>
        [Category("Settings"), Description("The current selection rectangle.")]
        public virtual XRect Selection
        {
            get { return new XRect(XUtils.KeepAlive(this, mImage.Selection), Height, this); }
        }

        /// <summary>
        /// The physical bounds of the image in points.
        /// </summary>
        [Category("Settings"), Description("The physical bounds of the image in points.")]
        public virtual XRect BoundingBox
        {
            get { return new XRect(XUtils.KeepAlive(this, mImage.BoundingBox), Height, this); }
        }

        /// <summary>
        /// Whether the image can be added indirect.
        /// </summary>
        [Category("Settings"), Description("Whether the image can be added indirect.")]
        public virtual bool Indirect
        {
            get { return XUtils.KeepAlive(this, mImage.Indirect); }
        }

        /// <summary>
        /// Whether the file needs to exist.
        /// </summary>
        [Category("Settings"), Description("Whether the file needs to exist.")]
        public virtual bool NeedsFile
        {
            get { return mFile; }
        }

        /// <summary>
        /// Whether the stream needs be kept open.
        /// </summary>
        [Category("Settings"), Description("Whether the stream needs be kept open.")]
        public virtual bool NeedsStream
        {
            get { return mReadStreamUsed; }
        }

        /// <summary>
        /// Clears the image freeing up resources.
        /// </summary>
        [Category("Operation"), Description("Clears the image freeing up resources.")]
        public virtual void Clear()
        {
            // Unlike Dispose, the native handle is emptied but kept, so the object can be loaded
            // again.
            mImage.Clear();
            GC.KeepAlive(this);
            ClearPath();
            ClosePriv();
        }

        /// <summary>
        /// Clears the image freeing up resources.
        /// </summary>
        [Category("Operation"), Description("Clears the image freeing up resources.")]
        public virtual void Clear(out XReadOptions outOptions, out Stream outStream)
        {
            ClearPriv(out outOptions, out outStream);
            Clear();
        }

        /// <summary>
        /// Options are always detached and returned. The stream is returned only when the caller's
        /// own stream was kept. Otherwise outStream is null, and mReadStream stays behind for
        /// ClosePriv to dispose.
        /// </summary>
        private void ClearPriv(out XReadOptions outOptions, out Stream outStream)
        {
            outOptions = mReadOptions;
            mReadOptions = null;
            outStream = null;
            if (mReadStreamUsed)
            {
                outStream = mReadStream;
                mReadStream = null;
                mReadStreamUsed = false;
            }
        }

        private void ClearPath()
        {
            // Only an owned path that still exists is deleted, and any failure to delete is
            // ignored.
            if (mOwnPath && mReadPath != null && File.Exists(mReadPath))
            {
                try
                {
                    File.Delete(mReadPath);
                }
                catch
                {
                }
            }
            // The path fields are reset even when nothing was deleted, so a later ClearPath does
            // nothing.
            mReadPath = null;
            mOwnPath = false;
            mFile = false;
        }

        private void ClosePriv()
        {
            // Disposes the options, stream and document in that order, then zeroes the cached
            // metrics that serve images that are not raster.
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
            mReadStreamUsed = false;
            mDocCount = 0;
            mPageCount = 0;
            mFrameCount = 0;
            mFrameRate = 0;
            mWidth = 0;
            mHeight = 0;
            mHRes = 0;
            mVRes = 0;
        }

        /// <summary>
        /// Moves ownership of every resource from source to target. The source is emptied so that
        /// its own Clear cannot release what the target now holds.
        /// </summary>
        private static void CopyPriv(XImage source, XImage target)
        {
            target.Clear();
            // Clear only empties the target's handle. An owned handle must be deleted here, or it
            // would be lost when overwritten on the next line.
            if (target.mOutput && !target.mImage.IsNull) target.mImage.Delete();
            target.mOutput = source.mOutput;
            target.mImage = source.mImage;
            target.mReadOptions = source.mReadOptions;
            target.mReadPath = source.mReadPath;
            target.mOwnPath = source.mOwnPath;
            target.mFile = source.mFile;
            target.mReadStream = source.mReadStream;
            target.mReadDoc = source.mReadDoc;
            target.mReadStreamUsed = source.mReadStreamUsed;
            target.mDocCount = source.mDocCount;
            target.mPageCount = source.mPageCount;
            target.mFrameCount = source.mFrameCount;
            target.mFrameRate = source.mFrameRate;
            target.mWidth = source.mWidth;
            target.mHeight = source.mHeight;
            target.mHRes = source.mHRes;
            target.mVRes = source.mVRes;
            target.mMask = source.mMask;
            target.mInvertMask = source.mInvertMask;

            // The source gets an empty handle and null references before its Clear. With mReadPath
            // null, its ClearPath deletes no file, and its ClosePriv disposes nothing the target
            // uses.
            source.mImage = new NImage();
            source.mReadOptions = null;
            source.mReadPath = null;
            source.mReadStream = null;
            source.mReadDoc = null;
            source.mMask = null;
            source.Clear();
        }
    }
}
