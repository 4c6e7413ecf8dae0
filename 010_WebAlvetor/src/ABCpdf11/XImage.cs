/*
 * Wraps a native image handle (NImage) and the state left behind by a read: the read options, a
 * temporary or caller file path, the source stream, a source Doc, and cached metrics. The static
 * From* factories delegate loading to XReadOptions and then record whether the caller's file or
 * stream is still in use. The Set* methods load content straight into the native handle, calling
 * Clear first so earlier read state is released. Properties read either the native handle or the
 * cached fields, depending on Unmanaged(). Dispose and Clear release read state, and their out
 * overloads first hand the options and a still-needed stream back to the caller.
 */
#region -- using --

using System;
using System.Drawing;
using System.IO;
using WebAlvetor.ABCpdf14;
using WebAlvetor.ABCpdf14.Interop.Callbacks;
using WebAlvetor.ABCpdf14.Internal;
using SC = WebAlvetor.ABCpdf14.Internal.Sentinels;
using System.ComponentModel;
using System.Diagnostics;

#endregion

namespace WebAlvetor.ABCpdf11 {
	/// <summary>
	/// Image class.
	/// </summary>
	[Category("Component"), Description("Image class.")]
	public class XImage  : IDisposable {

		#region Fields

		/// <summary>
		/// Native image handle; it is deleted on dispose only while mManageImage is true.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal NImage mImage;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal XReadOptions mReadOptions;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string mReadPath;
		/// <summary>
		/// True when mReadPath names a file this object must delete in FreeRead.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool mOwnPath;
		/// <summary>
		/// Set by FromFile when the loaded image still reads from the caller's path.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool mNeedsFile;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal Stream mReadStream;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal Doc mReadDoc;
		/// <summary>
		/// Set by FromStream when the image kept the caller's stream; FreeRead(out, out) then hands
		/// the stream back instead of letting DisposeOfRead dispose it.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool mNeedsStream;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool mManageImage = true;
		/// <summary>
		/// Cached metrics for managed reads; properties return them when Unmanaged() is false, and
		/// DisposeOfRead resets them all to zero.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal int mDocCount;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal int mPageCount;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal int mFrameCount;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal double mFrameRate;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal double mWidth;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal double mHeight;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal double mHRes;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal double mVRes;
		/// <summary>
		/// Soft mask stored by reference only; neither Dispose nor Clear disposes it.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal XImage mMask;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool mInvertMask;

		#endregion
		#region Constructors

		/// <summary>
		/// Image constructor.
		/// </summary>
		[Category("Settings"), Description("Image constructor.")]
		public XImage() {
			mImage = NImage.New();
			// A null handle means the native image could not be created, so construction fails
			// instead of leaving an unusable object.
			if (mImage.IsNull) {
				throw PDFException.Create(SC.S_IMAGE_HANDLE_EXCEPTION_ERROR);
			}
		}

		/// <summary>
		/// XPoint destructor.
		/// </summary>
		[Category("Settings"), Description("XPoint destructor.")]
		~XImage() {
			// The finalizer passes false, so only the native handle and any owned temporary file
			// are released; managed objects such as streams are left to their own finalizers.
			Dispose(false);
		}

		#endregion
		#region -- create ---------------------------------------------------------------


		#region -- dispose

		/// <summary>
		/// Dispose of the XImage.
		/// </summary>
		[Category("Settings"), Description("Dispose of the XImage.")]
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Dispose of the XImage.
		/// </summary>
		[Category("Settings"), Description("Dispose of the XImage.")]
		public void Dispose(out WebAlvetor.ABCpdf11.XReadOptions outOptions, out Stream outStream) {
			// Detaching first nulls mReadOptions and, when needed, mReadStream, so the Dispose
			// that follows cannot dispose the objects returned to the caller.
			FreeRead(out outOptions, out outStream);
			Dispose();
		}

		/// <summary>
		/// Dispose of the XImage.
		/// </summary>
		[Category("Settings"), Description("Dispose of the XImage.")]
		protected virtual void Dispose(bool disposing) {
			if (!mImage.IsNull) {
				if (mManageImage) {
					mImage.Delete();
				}
				// Replaces the deleted handle so this object no longer holds it.
				mImage = new NImage(); 
			}
			mManageImage = true;
			// Runs on both paths, so an owned temporary file is deleted even from the finalizer.
			FreeRead();
			if (disposing) {
				// Disposing options, stream and Doc touches other managed objects, which is only
				// done from an explicit Dispose.
				DisposeOfRead();
			}
			// Keeps this object reachable until the native calls above have finished, so the
			// finalizer cannot run during them.
			GC.KeepAlive(this);
		}

		#endregion
		#region -- file

		#region -- load

		/// <summary>
		/// Load an image from a file.
		/// </summary>
		[Category("Settings"), Description("Load an image from a file.")]
		public static WebAlvetor.ABCpdf11.XImage FromFile(string path, WebAlvetor.ABCpdf11.XReadOptions options) {
			if (options == null) {
				// A null argument is replaced with default options, so loading always goes through
				// XReadOptions.
				options = new XReadOptions();
			}
			if (options != null) {
				var image = new XImage();
				using (var result = new XReadResult()) {
					image = options.NewImageFromFile(path, result);
				}
				// True only when the image still reads from the caller's path, meaning that file
				// must not be deleted or moved while the image is used.
				image.mNeedsFile = image.mReadPath == path;
				return image;
			}
			var image2 = new XImage();
			image2.SetFile(path);
			return image2;
		}

		/// <summary>
		/// Load an image from data.
		/// </summary>
		[Category("Settings"), Description("Load an image from data.")]
		public static WebAlvetor.ABCpdf11.XImage FromData(byte[] data, WebAlvetor.ABCpdf11.XReadOptions options) {
			if (options == null) {
				options = new XReadOptions();
			}
			if (options != null) {
				using (var result = new XReadResult()) {
					// No NeedsFile or NeedsStream flag is set, because the data is passed in as an
					// array.
					return options.NewImageFromData(data, result);
				}
			}
			var image2 = new XImage();
			image2.SetData(data);
			return image2;
		}

		/// <summary>
		/// Load an image from a stream.
		/// </summary>
		[Category("Settings"), Description("Load an image from a stream.")]
		public static WebAlvetor.ABCpdf11.XImage FromStream(Stream stream, WebAlvetor.ABCpdf11.XReadOptions options) {
			if (options == null) {
				options = new XReadOptions();
			}
			if (options != null) {
                XImage image;
				using (var result = new XReadResult()) {
					image = options.NewImageFromStream(stream, result);
				}
				// True when the image kept the caller's stream as its source; NeedsStream then
				// tells the caller to keep it open.
				image.mNeedsStream = image.mReadStream == stream;
				return image;
			}
			var image2 = new XImage();
			image2.SetStream(stream);
			return image2;
		}

		/// <summary>
		/// Load an image from a file.
		/// </summary>
		[Category("Settings"), Description("Load an image from a file.")]
		public virtual void SetFile(string path) {
			SetFile(path, null);
		}
        internal void SetFile(string path, XReadOptions options) {
			// Clear releases the previous native content and read state before the new file is
			// loaded.
			Clear();
			ApplyReadOptions(options);
			string error = null;
			mImage.SetFile(path, out error);
			GC.KeepAlive(this);
			// The native call reports failure through the error string instead of throwing.
			if (error != null) {
				throw PDFException.Create(error);
			}
		}

		/// <summary>
		/// Load an image from data.
		/// </summary>
		[Category("Settings"), Description("Load an image from data.")]
		public virtual void SetData(byte[] data) {
            SetData(data, null);
		}
        internal void SetData(byte[] data, XReadOptions options) {
			Clear();
			ApplyReadOptions(options);
			string error;
			// A null array is passed with length 0, leaving the native side to report any error.
			mImage.SetData(data, data == null ? 0 : data.Length, out error);
			GC.KeepAlive(this);
			if (error != null) {
				throw PDFException.Create(error);
			}
		}

		/// <summary>
		/// Load an image from a stream.
		/// </summary>
		[Category("Settings"), Description("Load an image from a stream.")]
        public virtual void SetStream(Stream stream) {
            SetStream(stream, null, false);
        }
		internal void SetStream(Stream stream, XReadOptions options, bool currentPos) {
			// Unless currentPos is set, a seekable stream is rewound so the whole content is read;
			// a non-seekable stream is read from wherever it currently is.
			if (!currentPos && stream.CanSeek && stream.Position != 0) {
				stream.Seek(0, SeekOrigin.Begin);
			}
			string error = null;
			// Sentinel meaning no pointer has been taken yet, so the finally block knows whether
			// to write one back.
			var tempPtr = Utilities.MinusOnePtr;
			var managedStream = stream as MemStream;
			try {
				if (managedStream == null) {
					// Seekable streams copy only the remaining bytes: length 1000 at position 200
					// gives 800. Non-seekable streams give -1, and Math.Max turns the capacity
					// into 0.
					long length = stream.CanSeek ? stream.Length - stream.Position : -1;
					managedStream = new MemStream(Math.Max(0, length));
					FileUtils.StreamToStream(stream, managedStream, length, long.MaxValue);
					// Rewinds the copy so the native call starts at its first byte.
					managedStream.Position = 0;
				}

				// Clear runs only after the copy succeeds, so a failed read leaves the previous
				// image in place.
				Clear();
				ApplyReadOptions(options);
				tempPtr = managedStream.P;
				// The last flag is true only for a private copy, not when the caller passed a
				// MemStream; tempPtr is passed by ref and may be changed.
				mImage.SetDataAdopt(ref tempPtr, managedStream.Position, managedStream.Length, !ReferenceEquals(managedStream, stream), out error);
				
				GC.KeepAlive(this);
				GC.KeepAlive(managedStream);
			} catch (PDFException) {
				throw;
			} catch (Exception ex) {
				throw PDFException.Transcode(ex, false);
			} finally  {
				if (managedStream != null) {
					// Writes the pointer left by SetDataAdopt back into managedStream.P before
					// that stream may be disposed.
					if (tempPtr != Utilities.MinusOnePtr) {
						managedStream.P = tempPtr;
					}
					// Only the temporary copy is disposed here; the caller's stream is never
					// closed.
					if (!ReferenceEquals(managedStream, stream)) {
						managedStream.Dispose();
					} 
				}
			}
			// The native error is raised after the finally block has already cleaned up the copy.
			if (error != null) {
				throw PDFException.Create(error);
			}
		}

		#endregion
		#region -- read

		private void ApplyReadOptions(XReadOptions readOptions) {
			if (readOptions == null) {
				// Without options the native module and error-handling settings are 0; with
				// options they are the int values of ReadModule and ErrorHandling.
				mImage.SetModule(0);
				mImage.SetEPSDefaults(0);
			} else {
				mImage.SetModule((int)readOptions.ReadModule);
				mImage.SetEPSDefaults((int)readOptions.ErrorHandling);
			}
			GC.KeepAlive(this);
		}

		#endregion

		#endregion
		#endregion

		#region -- methods --------------------------------------------------------------


		/// <summary>
		/// Assign a soft mask to the image.
		/// </summary>
		[Category("Settings"), Description("Assign a soft mask to the image.")]
		public virtual void SetMask(WebAlvetor.ABCpdf11.XImage mask, bool invert) {
			mMask = mask;
			mInvertMask = invert;
		}
        
		#endregion
        #region -- properties -----------------------------------------------------------

		private bool Unmanaged() {
			// True when there are no read options or the options report IsUnmanaged; properties
			// then query the native handle instead of the cached fields.
			return mReadOptions == null || mReadOptions.IsUnmanaged;
		}

		#region -- properties ---

        
		/// <summary>
		/// The type of image.
		/// </summary>
		[Category("Settings"), Description("The type of image.")]
		public virtual string Type {
			get {
				if (true == Unmanaged()) {
					return this.KeepAlive(mImage.Type);
				} else {
					// A managed read takes its type name from the read module: Svg, Pdf and
					// OpenOffice all report "Pdf", and any unlisted module gives an empty string.
					switch (mReadOptions.ReadModule) {
						case ReadModuleType.SwfVector: {
							return "Swf";
						}
						case ReadModuleType.Xps:
						case ReadModuleType.XpsAny: {
							return "Xps";
						}
						case ReadModuleType.Svg:
						case ReadModuleType.Pdf:
						case ReadModuleType.OpenOffice: {
							return "Pdf";
						}
						case ReadModuleType.RichTextFormat: {
							return "Rtf";
						}
						default: {
							return string.Empty;
						}
					}
				}
			}
		}

		/// <summary>
		/// The number of frames in the image.
		/// </summary>
		[Category("Settings"), Description("The number of frames in the image.")]
		public virtual int FrameCount {
			get {
				if (Unmanaged()) {
					return this.KeepAlive(mImage.FrameCount);
				} else {
					return this.mFrameCount;
				}
			}
		}


		/// <summary>
		/// The default frame rate for a moving image.
		/// </summary>
		[Category("Settings"), Description("The default frame rate for a moving image.")]
		public virtual double FrameRate {
			get {
				if (Unmanaged()) {
					return this.KeepAlive(mImage.FrameRate);
				} else {
					return this.mFrameRate;
				}
			}
		}

		/// <summary>
		/// The currently selected frame.
		/// </summary>
		[Category("Settings"), Description("The currently selected frame.")]
		public virtual int Frame {
			get {
				// The getter always asks the native handle, even for managed reads.
				return this.KeepAlive(mImage.Frame);
			}
			set {
				// Valid frames run from 1 to FrameCount, so with 3 frames a value of 4 throws
				// unless Type is "Swf", which accepts any value.
				if (value < 1 || value > this.FrameCount) {
					if (Type != "Swf") {
						throw new ArgumentOutOfRangeException();
					}
				}
				mImage.Frame = value;
				GC.KeepAlive(this);
			}
		}


		/// <summary>
		/// The width of the current frame (pixels).
		/// </summary>
		[Category("Settings"), Description("The width of the current frame (pixels).")]
		public virtual int Width {
			get {
				if (Unmanaged()) {
					return this.KeepAlive(mImage.Width);
				} else {
					// The cached double is truncated, so 99.7 becomes 99.
					return (int)this.mWidth;
				}
			}
		}

		/// <summary>
		/// The height of the current frame (pixels).
		/// </summary>
		[Category("Settings"), Description("The height of the current frame (pixels).")]
		public virtual int Height {
			get {
				if (Unmanaged()) {
					return this.KeepAlive(mImage.Height);
				} else {
					return (int)this.mHeight;
				}
			}
		}

		/// <summary>
		/// Whether the image specifies the resolution.
		/// </summary>
		[Category("Settings"), Description("Whether the image specifies the resolution.")]
		public virtual bool HasRealRes {
			get {
				// Managed reads always report false.
				return Unmanaged() && (this.KeepAlive(mImage.HasRealRes));
			}
		}

		/// <summary>
		/// The horizontal resolution of the current frame (DPI).
		/// </summary>
		[Category("Settings"), Description("The horizontal resolution of the current frame (DPI).")]
		public virtual double HRes {
			get {
				if (Unmanaged()) {
					return this.KeepAlive(mImage.HRes);
				} else {
					return this.mHRes;
				}
			}
		}

		/// <summary>
		/// The vertical resolution of the current frame (DPI).
		/// </summary>
		[Category("Settings"), Description("The vertical resolution of the current frame (DPI).")]
		public virtual double VRes {
			get {
				if (Unmanaged()) {
					return this.KeepAlive(mImage.VRes);
				} else {
					return this.mVRes;
				}
			}
		}

		/// <summary>
		/// The orientation of the current frame.
		/// </summary>
		[Category("Settings"), Description("The orientation of the current frame.")]
		public virtual int Orientation {
			get {
				if (Unmanaged()) {
					return this.KeepAlive(mImage.Orientation);
				} else {
					// Managed reads report orientation 0, and the setter below refuses to change
					// it.
					return 0;
				}
			}
		}

		/// <summary>
		/// The applied orientation of the current frame.
		/// </summary>
		[Category("Settings"), Description("The applied orientation of the current frame.")]
		public virtual int AppliedOrientation {
			get {
				if (Unmanaged()) {
					return this.KeepAlive(mImage.AppliedOrientation);
				} else {
					return 0;
				}
			}
			set {
				if (!this.Unmanaged()) {
					throw PDFException.Create(SC.S_CANNOT_SET_CLOSED_IMAGE_ERROR);
				}
				this.mImage.AppliedOrientation = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The current selection rectangle.
		/// </summary>
		[Category("Settings"), Description("The current selection rectangle.")]
		public virtual XRect Selection {
			get {
				// The Height passed here follows the same Unmanaged() branch as the Height
				// property.
				return new XRect(this.KeepAlive(mImage.Selection), this.Height, this);
			}
		}

		/// <summary>
		/// The physical bounds of the image in points.
		/// </summary>
		[Category("Settings"), Description("The physical bounds of the image in points.")]
		public virtual XRect BoundingBox {
			get {
				return new XRect(this.KeepAlive(mImage.BoundingBox), this.Height, this);
			}
		}

		/// <summary>
		/// Whether the image can be added indirect.
		/// </summary>
		[Category("Settings"), Description("Whether the image can be added indirect.")]
		public virtual bool Indirect {
			get {
				return (this.KeepAlive(mImage.Indirect));
			}
		}

		/// <summary>
		/// Whether the file needs to exist.
		/// </summary>
		[Category("Settings"), Description("Whether the file needs to exist.")]
		public virtual bool NeedsFile {
			get {
				// Cleared by FreeRead, so it becomes false after Clear or Dispose.
				return mNeedsFile;
			}
		}

		/// <summary>
		/// Whether the stream needs be kept open.
		/// </summary>
		[Category("Settings"), Description("Whether the stream needs be kept open.")]
		public virtual bool NeedsStream {
			get {
				return mNeedsStream;
			}
		}

		#endregion

		#region -- operation ---

        
		/// <summary>
		/// Clears the image freeing up resources.
		/// </summary>
		[Category("Operation"), Description("Clears the image freeing up resources.")]
		public virtual void Clear() {
			// Releases everything: native content, any owned temporary file, read options, stream
			// and Doc, and resets the cached metrics. Use the out overload to keep the options or
			// stream.
			mImage.Clear();
			GC.KeepAlive(this);
			FreeRead();
			DisposeOfRead();
		}

		/// <summary>
		/// Clears the image freeing up resources.
		/// </summary>
		[Category("Operation"), Description("Clears the image freeing up resources.")]
		public virtual void Clear(out WebAlvetor.ABCpdf11.XReadOptions outOptions, out Stream outStream) {
			// Detaches the options and any needed stream first, so Clear does not dispose them.
			FreeRead(out outOptions, out outStream);
			Clear();
		}

		private void FreeRead(out WebAlvetor.ABCpdf11.XReadOptions outOptions, out Stream outStream) {
			// The options are always handed over; the stream only when mNeedsStream is set, and
			// otherwise outStream is null and the stream stays to be disposed.
			outOptions = mReadOptions;
			mReadOptions = null;
			outStream = null;
			if (mNeedsStream) {
				outStream = mReadStream;
				mReadStream = null;
				mNeedsStream = false;
			}
		}

		private void FreeRead() {
			// The file is deleted only when this object owns it and it still exists; a failed
			// delete is ignored so cleanup can continue.
			if (mOwnPath && mReadPath != null && File.Exists(mReadPath)) {
				try {
					File.Delete(mReadPath);
				} catch {
				}
			}
			mReadPath = null;
			mOwnPath = false;
			mNeedsFile = false;
		}

		private void DisposeOfRead() {
			// Each object is disposed and then nulled, so calling this again does nothing more.
			if (mReadOptions != null) {
				mReadOptions.Dispose();
				mReadOptions = null;
			}
			if (mReadStream != null) {
				mReadStream.Dispose();
				mReadStream = null;
			}
			if (mReadDoc != null) {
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

		#endregion

		#endregion
	}
}
