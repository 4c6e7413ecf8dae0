/*
 * Wraps a native image handle (NImage) and, when an image is read through a managed read module,
 * keeps its frame count, size and resolution in fields rather than asking the handle. The static
 * From* methods have XReadOptions build a new image, then record whether that image still refers
 * to the caller's file or stream. The public Set* methods build such an image and transfer its
 * whole state into this object through Move. The Set*Unmanaged methods apply the read module and
 * error-handling settings, then load bytes straight into the native handle. NeedsUnmanaged decides
 * whether each property reads the handle or the cached fields. Clear, Reset and Cleanup release
 * the read path, options, stream and document, and Dispose also deletes the handle when this
 * object owns it.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;
using WebAlvetor.ABCpdf14.Internal;

namespace WebAlvetor.ABCpdf13
{
	[Category("Component")]
	[Description("Image class.")]
	public class XImage : IDisposable
	{
		/// <summary>
		/// Native image handle. Every unmanaged property reads through it, and Dispose deletes it
		/// only while mImageIsOwned is true.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal NImage		mImage;
		/// <summary>
		/// Read options. When null, or when they report IsUnmanaged, properties read from mImage
		/// instead of the cached fields below.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal XReadOptions	mReadOptions;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string		mReadPath;
		/// <summary>
		/// When true, Reset deletes the file at mReadPath.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool			mOwnPath;
		/// <summary>
		/// Set by FromFile when the loaded image's read path equals the path passed in; exposed as
		/// NeedsFile and cleared by Reset.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool			mNeedsFile;
		/// <summary>
		/// Disposed by Cleanup unless StealFileStreamOptions hands it to the caller first.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal Stream		mReadStream;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal Doc			mReadDoc;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool			mNeedsStream;
		/// <summary>
		/// Cached values returned by the properties for managed reads. Cleanup sets them back to
		/// zero, and Width and Height truncate mWidth and mHeight to int.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal int			mDocCount;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal int			mPageCount;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal int			mFrameCount;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal double		mFrameRate;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal double		mWidth;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal double		mHeight;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal double		mHRes;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal double		mVRes;
		/// <summary>
		/// Mask and invert flag stored by SetMask. Move carries them to the target image.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal XImage		mMask;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool			mInvertMask;
		/// <summary>
		/// Starts true for images that allocate their own handle. The wrapping constructor sets it
		/// false so that Dispose never deletes a handle it was given.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool			mImageIsOwned = true;
		/// <summary>
		/// Wraps an existing handle without taking ownership of it.
		/// </summary>
		internal XImage(NImage inImage)
		{
			mImage = inImage;
			mImageIsOwned = false;
		}
		[Category("Settings")]
		[Description("Image constructor.")]
		public XImage()
		{
			// Allocates a fresh native handle and throws a PDFException if the result is a null
			// handle.
			mImage = NImage.New();
			if (mImage.IsNull)
				throw ABCpdf14.PDFException.Create("Failed to create image.");
		}
		[Category("Settings")]
		[Description("XPoint destructor.")]
		~XImage()
		{
			// Runs with disposing false. The owned handle is still deleted and Reset still removes
			// an owned file, but Cleanup is skipped, so the options, stream and document are not
			// disposed from the finalizer.
			Dispose(false);
		}
		[Category("Settings")]
		[Description("Dispose of the XImage.")]
		public void					Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		[Category("Settings")]
		[Description("Dispose of the XImage.")]
		public void					Dispose(out XReadOptions outOptions, out Stream outStream)
		{
			// The options are handed to the caller, and the stream only when mNeedsStream is set.
			// Cleanup inside Dispose therefore does not dispose them.
			StealFileStreamOptions(out outOptions, out outStream);
			Dispose();
		}
		[Category("Settings")]
		[Description("Dispose of the XImage.")]
		protected virtual void		Dispose(bool disposing)
		{
			// Replacing the handle with an empty NImage makes a second Dispose skip deletion.
			// Ownership is set back to true afterwards.
			if (!mImage.IsNull)
			{
				if (mImageIsOwned)
					mImage.Delete();
				mImage = new NImage();
			}
			mImageIsOwned = true;
			Reset();
			if (disposing)
				Cleanup();
			// Keeps this object reachable until the native calls above have finished.
			GC.KeepAlive(this);
		}
		[Category("Settings")]
		[Description("Load an image from a file.")]
		public static XImage		FromFile(string path, XReadOptions options)
		{
			if (options == null)
				options = new XReadOptions();

			XImage image = null;

			if (options != null)
			{
				// The XReadResult is disposed as soon as the options have produced the image.
				using (XReadResult readResult = new XReadResult(96.0, 96.0))
					image = options.NewImageFromFile(path, readResult);
				// True only when the returned image's read path is the very path that was passed
				// in.
				image.mNeedsFile = image.mReadPath == path;
			}
			else
			{
                image = new XImage();
                image.SetFileUnmanaged(path, options);
            }

			return image;
		}
		[Category("Settings")]
		[Description("Load an image from data.")]
		public static XImage		FromData(byte[] data, XReadOptions options)
		{
			if (options == null)
				options = new XReadOptions();

			XImage image = null;

			if (options != null)
			{
				// No dependency flag is set here, since only a byte array is supplied.
				using (XReadResult readResult = new XReadResult(96.0, 96.0))
					image = options.NewImageFromData(data, readResult);
			}
			else
			{
				image = new XImage();
				image.SetDataUnmanaged(data, options);
			}

			return image;
		}
		[Category("Settings")]
		[Description("Load an image from a stream.")]
		public static XImage		FromStream(Stream stream, XReadOptions options)
		{
			if (options == null)
				options = new XReadOptions();

			XImage image = null;

			if (options != null)
			{
				using (XReadResult readResult = new XReadResult(96.0, 96.0))
					image = options.NewImageFromStream(stream, readResult);
				// True when the image kept the caller's stream. Cleanup will later dispose that
				// stream unless the Dispose or Clear overloads with out parameters take it first.
				image.mNeedsStream = image.mReadStream == stream;
			}
			else
			{
				image = new XImage();
                image.SetStreamUnmanaged(stream, options, false);
			}

			return image;
		}
		[Category("Settings")]
		[Description("Load an image from a file.")]
		public virtual void			SetFile(string path)
		{
			// Clears this image, loads into a temporary XImage with PreferFlashOverVectorSWFModule
			// enabled, then moves that image's state into this one. Move leaves the temporary
			// empty.
			Clear();
            XReadOptions options = null;
			if (options == null)
				options = new XReadOptions();
			options.PreferFlashOverVectorSWFModule = true;
			XImage image = XImage.FromFile(path, options);
			if (image != null)
				XImage.Move(image, this);
		}
		internal void SetFileUnmanaged(string path, XReadOptions options)
		{
			Clear();
			SetCachedOptions(options);
			string err;
			// The module and EPS settings must be applied before loading. A non-null err from the
			// native call is rethrown as a PDFException.
			mImage.SetFile(path, out err);
			GC.KeepAlive(this);
			if (err != null)
				throw ABCpdf14.PDFException.Create(err);
		}
		[Category("Settings")]
		[Description("Load an image from data.")]
		public virtual void			SetData(byte[] data)
		{
			Clear();
			XReadOptions options = null;
			if (options == null)
				options = new XReadOptions();
			options.PreferFlashOverVectorSWFModule = true;
			XImage image = XImage.FromData(data, options);
			if (image != null)
				XImage.Move(image, this);
		}
		internal void SetDataUnmanaged(byte[] data, XReadOptions options)
		{
			Clear();
			SetCachedOptions(options);
			string err;
			// Null data is passed as length 0.
			mImage.SetData(data, data == null ? 0 : data.Length, out err);
			GC.KeepAlive(this);
			if (err != null)
				throw ABCpdf14.PDFException.Create(err);
		}
		[Category("Settings")]
		[Description("Load an image from a stream.")]
		public virtual void			SetStream(Stream stream)
		{
			Clear();
			XReadOptions options = null;
			if (options == null)
				options = new XReadOptions();
			options.PreferFlashOverVectorSWFModule = true;
			// Reads from the start when the stream can seek.
			if (stream.CanSeek && stream.Position != 0)
				stream.Seek(0, SeekOrigin.Begin);
			XImage image = XImage.FromStream(stream, options);
			if (image != null)
				XImage.Move(image, this);
		}
		/// <summary>
		/// When currentPos is false, a seekable stream is rewound first. A MemStream is used
		/// directly. Any other stream is copied into a new MemStream holding what remains: for
		/// example, with currentPos true, a seekable stream of 1000 bytes at position 200 gives a
		/// length of 800. An unseekable stream passes -1 to the copy and starts with capacity 0.
		/// </summary>
		internal void SetStreamUnmanaged(Stream stream, XReadOptions options, bool currentPos)
		{
			if (!currentPos && stream.CanSeek && stream.Position != 0)
				stream.Seek(0, SeekOrigin.Begin);

            string err = null;
            IntPtr memBlock = Utilities.MinusOnePtr;
            MemStream memStream = stream as MemStream;
            try
            {
                if (memStream == null)
                {
                    long length = stream.CanSeek
                        ? stream.Length - stream.Position
                        : -1;
                    memStream = new MemStream(Math.Max(0, length));
                    FileUtils.StreamToStream(stream, memStream, length, long.MaxValue);
                    memStream.Position = 0;
                }

                Clear();
                SetCachedOptions(options);
                // memBlock is passed by ref. The last argument is true only when memStream is the
                // private copy.
                memBlock = memStream.P;
                mImage.SetDataAdopt(ref memBlock, memStream.Position, memStream.Length, memStream != stream, out err);
                GC.KeepAlive(this);
                GC.KeepAlive(memStream);
            }
            catch (ABCpdf14.PDFException) { throw; }
            catch (Exception e) { throw ABCpdf14.PDFException.Transcode(e, false); }
            finally
            {
                if (memStream != null)
                {
                    // Once memBlock has been assigned, whatever SetDataAdopt left in it is written
                    // back to the MemStream's pointer.
                    if (memBlock != Utilities.MinusOnePtr)
                        memStream.P = memBlock;
                    // Only the private copy is disposed; a MemStream supplied by the caller stays
                    // open.
                    if (memStream != stream)
                        memStream.Dispose();
                }
            }
            
            // The native error is raised only after the finally block has restored or disposed the
            // buffer.
            if (err != null)
                throw ABCpdf14.PDFException.Create(err);
		}
		private void SetCachedOptions(XReadOptions options)
		{
			// Null options select module 0 and EPS defaults 0. Otherwise the ReadModule and
			// ErrorHandling enum values are passed as ints.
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
		public virtual void			SetMask(XImage mask, bool invert)
		{
			mMask = mask;
			mInvertMask = invert;
		}
		private bool					NeedsUnmanaged()
		{
			return (mReadOptions == null || mReadOptions.IsUnmanaged);
		}
		[Category("Settings")]
		[Description("The type of image.")]
		public virtual string       Type
		{
			get
			{
				if (NeedsUnmanaged())
					return XUtils.KeepAlive(this, mImage.Type);
				// For managed reads, the type name comes from the read module. Any module not
				// listed gives an empty string.
				switch (mReadOptions.ReadModule)
				{
					case ReadModuleType.SwfVector: return "SWF Vector";
					case ReadModuleType.Xps:
					case ReadModuleType.XpsAny: return "XPS";
					case ReadModuleType.OpenOffice:
					case ReadModuleType.Pdf:
					case ReadModuleType.Svg: return "Vector Image";
					case ReadModuleType.RichTextFormat: return "RTF";
					default: return string.Empty;
				}
			}
		}
		[Category("Settings")]
		[Description("The number of frames in the image.")]
		public virtual int          FrameCount															{ get { return NeedsUnmanaged() ? XUtils.KeepAlive(this, mImage.FrameCount) : mFrameCount; } }
		[Category("Settings")]
		[Description("The default frame rate for a moving image.")]
		public virtual double       FrameRate															{ get { return NeedsUnmanaged() ? XUtils.KeepAlive(this, mImage.FrameRate) : mFrameRate; } }
		[Category("Settings")]
		[Description("The currently selected frame.")]
        public virtual int          Frame																{ get { return XUtils.KeepAlive(this, mImage.Frame); }
			// Values outside 1 to FrameCount throw, except when Type is "SWF Vector", which
			// accepts any value. For example, with FrameCount 3, setting 4 throws for every other
			// type.
			set { if (value < 1 || value > FrameCount) if (Type != "SWF Vector") throw new ArgumentOutOfRangeException();
				mImage.Frame = value; GC.KeepAlive(this); } }
		[Category("Settings")]
		[Description("The width of the current frame (pixels).")]
		public virtual int          Width																{ get { return NeedsUnmanaged() ? XUtils.KeepAlive(this, mImage.Width) : (int)mWidth; } }
		[Category("Settings")]
		[Description("The height of the current frame (pixels).")]
        public virtual int          Height                                                              { get { return NeedsUnmanaged() ? XUtils.KeepAlive(this, mImage.Height) : (int)mHeight; } }
		[Category("Settings")]
		[Description("Whether the image specifies the resolution.")]
		public virtual bool			HasRealRes															{ get { return NeedsUnmanaged() && XUtils.KeepAlive(this, mImage.HasRealRes); } }
		[Category("Settings")]
		[Description("The horizontal resolution of the current frame (DPI).")]
		public virtual double       HRes																{ get { return NeedsUnmanaged() ? XUtils.KeepAlive(this, mImage.HRes) : mHRes; } }
		[Category("Settings")]
		[Description("The vertical resolution of the current frame (DPI).")]
		public virtual double       VRes																{ get { return NeedsUnmanaged() ? XUtils.KeepAlive(this, mImage.VRes) : mVRes; } }
        [Category("Settings")]
        [Description("The orientation of the current frame.")]
        public virtual int          Orientation                                                         { get { return NeedsUnmanaged() ? XUtils.KeepAlive(this, mImage.Orientation) : 0; } }
		[Category("Settings")]
		[Description("The applied orientation of the current frame.")]
		public virtual int			AppliedOrientation          										{ get { return NeedsUnmanaged() ? XUtils.KeepAlive(this, mImage.AppliedOrientation) : 0;  } 
			set { if (NeedsUnmanaged()) { mImage.AppliedOrientation = value; GC.KeepAlive(this); } else throw ABCpdf14.PDFException.Create("The Transform option is not supported for the current read option."); } }
		public virtual string			GetInfo(string type)                                                { return mImage.GetInfo(type); }
		[Category("Settings")]
		[Description("The current selection rectangle.")]
		public virtual XRect		Selection															{ get { return new XRect(XUtils.KeepAlive(this, mImage.Selection), Height, this); } }
		[Category("Settings")]
		[Description("The physical bounds of the image in points.")]
		public virtual XRect		BoundingBox															{ get { return new XRect(XUtils.KeepAlive(this, mImage.BoundingBox), Height, this); } }
		[Category("Settings")]
		[Description("Whether the image can be added indirect.")]
		public virtual bool			Indirect															{ get { return XUtils.KeepAlive<bool>(this, mImage.Indirect); } }
		[Category("Settings")]
		[Description("Whether the file needs to exist.")]
		public virtual bool			NeedsFile															{ get { return mNeedsFile; } }
		[Category("Settings")]
		[Description("Whether the stream needs be kept open.")]
		public virtual bool			NeedsStream															{ get { return mNeedsStream; } }
		[Category("Operation")]
		[Description("Clears the image freeing up resources.")]
		public virtual void			Clear()
		{
			// Empties the handle without deleting it, then Reset and Cleanup zero the cached
			// values and dispose the options, stream and document. mMask is left as it is.
			mImage.Clear();
			GC.KeepAlive(this);
			Reset();
			Cleanup();
		}
		[Category("Operation")]
		[Description("Clears the image freeing up resources.")]
		public virtual void			Clear(out XReadOptions outOptions, out Stream outStream)
		{
			StealFileStreamOptions(out outOptions, out outStream);
			Clear();
		}
		/// <summary>
		/// The options are always handed out and set to null. The stream is handed out only when
		/// mNeedsStream is true. Otherwise outStream is null and the stream stays behind for
		/// Cleanup to dispose.
		/// </summary>
		private void StealFileStreamOptions(out XReadOptions outOptions, out Stream outStream)
		{
			outOptions = mReadOptions;
			mReadOptions = null;
			outStream = null;
			if (mNeedsStream)
			{
				outStream = mReadStream;
				mReadStream = null;
				mNeedsStream = false;
			}
		}
		private void Reset()
		{
			// Removes an owned file if it exists. Any exception from the delete is ignored.
			if (mOwnPath && mReadPath != null && File.Exists(mReadPath))
				try { File.Delete(mReadPath); }
				catch { }
			mReadPath = null;
			mOwnPath = false;
			mNeedsFile = false;
		}
		private void Cleanup()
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
			mFrameRate = 0;
			mWidth = 0;
			mHeight = 0;
			mHRes = 0;
			mVRes = 0;
		}
		/// <summary>
		/// Transfers all state from a to b. First b is cleared and any handle it owns is deleted.
		/// After copying, a's references are set to null and a gets an empty handle before
		/// a.Clear(). Without that step, clearing a would clear the moved handle and dispose the
		/// options, stream and document that b now holds.
		/// </summary>
		private static void Move(XImage a, XImage b)
		{
			b.Clear();
			if (b.mImageIsOwned && !b.mImage.IsNull)
				b.mImage.Delete();
			b.mImageIsOwned = a.mImageIsOwned;
			b.mImage = a.mImage;
			b.mReadOptions = a.mReadOptions;
			b.mReadPath = a.mReadPath;
			b.mOwnPath = a.mOwnPath;
			b.mNeedsFile = a.mNeedsFile;
			b.mReadStream = a.mReadStream;
			b.mReadDoc = a.mReadDoc;
			b.mNeedsStream = a.mNeedsStream;
			b.mDocCount = a.mDocCount;
			b.mPageCount = a.mPageCount;
			b.mFrameCount = a.mFrameCount;
			b.mFrameRate = a.mFrameRate;
			b.mWidth = a.mWidth;
			b.mHeight = a.mHeight;
			b.mHRes = a.mHRes;
			b.mVRes = a.mVRes;
			b.mMask = a.mMask;
			b.mInvertMask = a.mInvertMask;
			a.mImage = new NImage();
			a.mReadOptions = null;
			a.mReadPath = null;
			a.mReadStream = null;
			a.mReadDoc = null;
			a.mMask = null;
			a.Clear();
		}
	}
}
