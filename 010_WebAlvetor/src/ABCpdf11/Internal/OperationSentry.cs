using System;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf11.Internal
{
    /// <summary>
    /// Holds the managed callback so it stays reachable while native rendering may call it.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct OperationSentry
    {
		#region public ctor
		/// <summary>
        /// Creates a new instance of the OperationSentry.
        /// </summary>
        /// <param name="callback">Managed OperationCallback.</param>
		public OperationSentry(OperationCallbackDelegate callback)
        {
            this._callback = callback;
        }
		#endregion

		#region public nethods
		/// <summary>
		/// Turns the callback into a function pointer given as text inside the path, so no extra
		/// marshalling thunks are needed.
		/// </summary>
		public string GetCallbackDataString()
		{
			return ConvertCallback.GetCallbackDataString(_callback);
		}

		/// <summary>
		/// Prepare the default parameter strings we need when converting a PDF.
		/// </summary>
		/// <returns>The path string containing the callback address.</returns>
		public string GetParameterString(string path)
		{
			// Format is path|[callback]. The second overload appends [prepare].
			return path + "|[" + GetCallbackDataString() + "]";
		}

		/// <summary>
		/// Prepare the default parameter strings we need when converting a PDF and seqentially append output.
		/// </summary>
		/// <param name="path">Path/filename of the output file.</param>
		/// <param name="prepare">Callback used to prepare the output.</param>
		/// <returns>The path string containing the callback addresses.</returns>
		public string GetParameterString(string path, OperationCallbackDelegate prepare)
		{
			return path + "|[" + GetCallbackDataString() + "][" + ConvertCallback.GetCallbackDataString(prepare) + "]";
		}

		public void KeepAlive()
		{
			GC.KeepAlive(_callback);
		}

		private void RenderSave(NIndirectObject page, NRenderOpts renderOptions, string path, OperationCallbackDelegate prepare)
		{
			XPath.DemandWrite(ref path);

			string parameterString = GetParameterString(path, prepare);
			string msg = page.RenderSave(parameterString, renderOptions);
			// The prepare delegate and the callback must stay alive until the native render
			// returns, because native code only holds their raw addresses.
			GC.KeepAlive(prepare);
			KeepAlive();
			if (!String.IsNullOrEmpty(msg)) throw PDFException.Create(msg);
		}

		public void RenderSave(NIndirectObject page, NRenderOpts renderOptions, string path, bool append)
		{
			// Append uses the shared prepare method, and without append no prepare callback is
			// sent.
			RenderSave(page, renderOptions, path, append ? XUtils.RenderPreparer.PrepareAlwaysMethod : null);
		}

		public void RenderSave(NIndirectObject page, NRenderOpts renderOptions, string name, Stream stream, bool append)
		{
			TempFile file = null;
			try
			{
				// The render goes to a temporary file with the same extension as name, so the
				// format follows that name. The file is then copied into the stream and deleted in
				// finally.
				file = new TempFile(Path.GetExtension(name));

				XUtils.RenderPreparer preparer = append ? new XUtils.RenderPreparer(stream, file.Path) : null;
				RenderSave(page, renderOptions, file.Path, preparer == null ? null : preparer.PrepareMethod);
				using (FileStream fileStream = new FileStream(file.Path, FileMode.Open, FileAccess.Read))
				{
					// When the preparer ran, the stream is truncated before the copy, so the
					// output replaces the stream's earlier contents.
					if (preparer != null && preparer.Prepared)
						stream.SetLength(0);
					FileUtils.StreamToStream(fileStream, stream);
				}
			}
			catch (PDFException) { throw; }
			catch (Exception e) { throw PDFException.Transcode(e); }
			finally { if (file != null) file.Dispose(); }
		}

		public byte[] RenderGetData(NIndirectObject page, NRenderOpts renderOptions, string name)
		{
			IntPtr ptr = IntPtr.Zero;
			Int32 length = 0;
			NRenderRef handle = new NRenderRef();

			string parameterString = GetParameterString(name);
			try
			{
				string msg = page.RenderData(parameterString, renderOptions, out length, out ptr, out handle);
				KeepAlive();
				if (!String.IsNullOrEmpty(msg)) throw PDFException.Create(msg);

				// A negative length gives an empty array. A null data pointer gives a zeroed
				// buffer of the reported length.
				if (length <= 0) length = 0;
				byte[] buf = new byte[length];
				if (ptr != IntPtr.Zero)
					SafeUtils.Marshal_Copy(ptr, buf, 0, length);

				return buf;
			}
			catch (PDFException) { throw; }
			catch (Exception e) { throw PDFException.Transcode(e); }
			finally { handle.Delete(); }
		}

		public System.Drawing.Bitmap RenderGetBitmap(NIndirectObject page, NRenderOpts renderOptions)
		{
			Int32 format;
			Int32 width;
			Int32 height;
			// The native side sets the pixel format and size, and the bitmap is created to match
			// before rendering into its locked bits.
			string msg = page.GetRenderBitmapInfo(renderOptions, out format, out width, out height);
			if (!String.IsNullOrEmpty(msg)) throw PDFException.Create(msg);

			System.Drawing.Bitmap bitmap = null;
			try
			{
				bitmap = new System.Drawing.Bitmap(width, height, (System.Drawing.Imaging.PixelFormat)format);

				// This path is only used to carry the callback address.
				string parameterString = GetParameterString("dummy");
				System.Drawing.Imaging.BitmapData bitmapData = null;
				try
				{
					bitmapData = bitmap.LockBits(
						new System.Drawing.Rectangle(0, 0, width, height),
						System.Drawing.Imaging.ImageLockMode.WriteOnly,
						(System.Drawing.Imaging.PixelFormat)format
					);
					msg = page.RenderBitmap(parameterString, renderOptions, (Int32)bitmapData.PixelFormat, bitmapData.Width, bitmapData.Height, bitmapData.Stride, bitmapData.Scan0);
				}
				finally { if (bitmapData != null) bitmap.UnlockBits(bitmapData); }
				KeepAlive();
				if (!String.IsNullOrEmpty(msg)) throw PDFException.Create(msg);

				XUtils.RenderUpdatePalette(bitmap);
			}
			catch (Exception e)
			{
				// On any failure the bitmap is disposed and the error is rethrown as a
				// PDFException.
				if (bitmap != null) bitmap.Dispose();
				if (e is PDFException) throw;
				throw PDFException.Transcode(e);
			}
			return bitmap;
		}
		#endregion

		#region struct ConvertCallback
		private struct ConvertCallback
		{
			[MarshalAs(UnmanagedType.FunctionPtr)]
			public OperationCallbackDelegate Callback;

			/// <summary>
			/// Construct a new instance of the ConvertCallback from an OperationCallback.
			/// </summary>
			/// <param name="callback">Managed OperationCallback.</param>
			public ConvertCallback(OperationCallbackDelegate callback)
			{
				this.Callback = callback;
			}

			/// <summary>
			/// Allocate memory for the current ConvertCallback and fill it from the OperationCallback supplied in the class constructor.
			/// </summary>
			/// <returns>A pointer to beginning of the buffer containing the current ConvertCallback.</returns>
			public IntPtr ToIntPtr()
			{
				// Marshals the struct into a pinned one-element array to read the delegate's
				// native function pointer. The pointer stays valid only while the delegate is
				// alive.
				IntPtr[] handle = new IntPtr[1];
				GCHandle buffer = new GCHandle();
				try
				{
					buffer = SafeUtils.GCHandle_Alloc(handle, GCHandleType.Pinned);
					IntPtr ptr = SafeUtils.GCHandle_AddrOfPinnedObject(ref buffer);
					SafeUtils.Marshal_StructureToPtr(this, ptr, false);
					SafeUtils.Marshal_DestroyStructure(ptr, typeof(ConvertCallback));
				}
				finally { if (buffer.IsAllocated) SafeUtils.GCHandle_Free(ref buffer); }
				return handle[0];
			}

			public static string GetCallbackDataString(OperationCallbackDelegate callback)
			{
				// We use this representation to avoid reentrancy issues when marshalling
				// the path string (no marshalling of data and no other thunks are needed, so
				// no callbacks are generated).
				ConvertCallback wrapper = new ConvertCallback(callback);
				return Utilities.GetAddressString(wrapper.ToIntPtr());
			}
		}
        #endregion
    }
}
