/*
 * Renders a Flash movie into a Bitmap by hosting the Shockwave ActiveX control in an unshown
 * WinForms container. The control draws through IViewObject into an EMF+ metafile, which is then
 * rasterized. FlashPlayerParams carries the player settings from native callers. CallWithSwfBitmap
 * hands the locked pixels to NDoc.BitmapCallback. FlashContainer.Initialize must run before Draw
 * or Invoke, and InitializeForNewThread/DisposeForNewThread bracket a message loop on a dedicated
 * thread.
 */
using System;
using System.Drawing;
using System.Security.Permissions;
using System.Security;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WebAlvetor.Ole.Interop;

namespace WebAlvetor.ABCpdf11.Internal.Flash
{
	// must define structures of size (pack) 1
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode, Pack=1)]
	internal struct FlashPlayerParams
	{
		/// <summary>
		/// Selects which of Loop, Menu and DeviceFont Initialize applies. The string settings are
		/// applied whenever they are non-empty, whatever the flags say.
		/// </summary>
		public FlashPlayerParamsUseFlags UseFlags;
		[MarshalAs(UnmanagedType.U1)]
		public bool Play;
		[MarshalAs(UnmanagedType.U1)]
		public bool Loop;
		[MarshalAs(UnmanagedType.U1)]
		public bool Menu;
		[MarshalAs(UnmanagedType.U1)]
		public bool SeamlessTabbing;
		[MarshalAs(UnmanagedType.U1)]
		public bool DeviceFont;
		[MarshalAs(UnmanagedType.U1)]
		public bool EmbedMovie;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string Quality;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string Scale;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string Align;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string SAlign;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string WMode;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string BgColor;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string Base;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string FlashVars;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string SWRemote;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string AllowFullScreen;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string AllowNetworking;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string AllowScriptAccess;
		[MarshalAs(UnmanagedType.U1)]
		public bool Profile;
		public Int32 ProfilePort;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string ProfileAddress;

		/// <summary>
		/// True only when every bit of flag is set in UseFlags, so a combined flag needs all its
		/// parts.
		/// </summary>
		public bool TestUseFlags(FlashPlayerParamsUseFlags flag)
		{
			return (UseFlags & flag) == flag;
		}
	};

	internal sealed class SwfImport
	{
		// constructs just a Bitmap from the callback
		public static IntPtr CallWithSwfBitmap(string filePath, int width, int height, int frameNum, int waitTime,
			[In] ref FlashPlayerParams parameters, IntPtr clientData)
		{
			// create bitmap
			using (Bitmap bitmap = GetBitmap(filePath, width, height, frameNum, waitTime, ref parameters))
			{
				// lock it in memory
				System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(
					new Rectangle(0, 0, bitmap.Width, bitmap.Height),
					System.Drawing.Imaging.ImageLockMode.ReadOnly,
					bitmap.PixelFormat);
				// The bits stay locked only for the callback. Its return value is passed straight
				// back, and finally unlocks even if the callback throws.
				try
				{
					// call the internal callback
					return NDoc.BitmapCallback(
						clientData, bitmapData.Width, bitmapData.Height, bitmapData.Stride,
						(int)bitmapData.PixelFormat, bitmapData.Scan0);
				}
				finally
				{
					bitmap.UnlockBits(bitmapData);
				}
			}
		}

		/// <summary>
		/// With waitTime &lt;= 0 the helper builds the bitmap. Otherwise the control is created on
		/// the calling thread and given waitTime ms before drawing. Here frameNum is not used, and
		/// -1 is passed so no frame is forced.
		/// </summary>
		public static Bitmap GetBitmap(string filePath, int width, int height, int frameNum,
			int waitTime, [In] ref FlashPlayerParams parameters)
		{
			// without a wait, let the helper create the bitmap
			if (waitTime <= 0)
				return SwfImportHelper.GetBitmap(filePath, width, height, frameNum, ref parameters);

			// get the bitmap on this thread
			// create control and host it
			using (SwfImportHelper.FlashContainer container = new SwfImportHelper.FlashContainer())
			{
				container.Initialize(filePath, width, height, -1, ref parameters);

				// optional wait for asychronous content download/initialization/whatever
				Thread.Sleep(waitTime);

				// The control draws into a metafile the size of the movie.
				using (Image img = NewImage(width, height))
				{
					using (Graphics G = Graphics.FromImage(img))
					{
						IntPtr hDC = G.GetHdc();
						try
						{
							container.Draw(hDC, width, height);
						}
						finally
						{
							G.ReleaseHdc(hDC);
						}
					}
					// new Bitmap(img) makes a raster copy, so the result survives the disposal of
					// the metafile and the container.
					return new Bitmap(img);
				}
			}
		}

		/// <summary>
		/// Same drawing sequence as the waiting path of GetBitmap, but with no sleep, and it seeks
		/// to frameNum when that is &gt;= 0.
		/// </summary>
		internal static Bitmap GetBitmapSTA(string filePath, int width, int height, int frameNum, [In] ref FlashPlayerParams parameters)
		{
			Bitmap retVal;
			using (FlashContainer container = new FlashContainer())
			{
				container.Initialize(filePath, width, height, frameNum, ref parameters);

				using (Image img = NewImage(width, height))
				{
					using (Graphics G = Graphics.FromImage(img))
					{
						IntPtr hDC = G.GetHdc();
						try
						{
							container.Draw(hDC, width, height);
						}
						finally
						{
							G.ReleaseHdc(hDC);
						}
					}
					retVal = new Bitmap(img);
				}
			}
			return retVal;
		}

		/// <summary>
		/// Uses the DC of a throwaway 1x1 bitmap only as the reference device for the metafile. The
		/// frame is width x height in pixels, so a 400x300 request gives a 400x300 drawing surface.
		/// </summary>
		private static Image NewImage(int width, int height)
		{
			Image img;
			using (Bitmap tempImg = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(tempImg))
			{
				IntPtr hdc = g.GetHdc();
				try
				{
					img = new System.Drawing.Imaging.Metafile(hdc,
						new Rectangle(0, 0, width, height),
						System.Drawing.Imaging.MetafileFrameUnit.Pixel,
						System.Drawing.Imaging.EmfType.EmfPlusOnly
						);
				}
				finally
				{
					g.ReleaseHdc(hdc);
				}
			}
			return img;
		}

		/// <summary>
		/// Owns a ContainerControl that holds the Flash control. Dispose releases both.
		/// </summary>
		internal sealed class FlashContainer : IDisposable
		{
			/// <summary>
			/// The event is set in finally, so a thread waiting on it wakes whether Initialize
			/// succeeded or threw. On failure the exception goes to outExc and no message loop
			/// starts. On success Application.Run blocks until DisposeForNewThread calls ExitThread
			/// on this thread.
			/// </summary>
			public void InitializeForNewThread(ManualResetEvent threadEvent, ref Exception outExc,
				string filePath, int width, int height, int frameNum, [In] ref FlashPlayerParams parameters)
			{
				try
				{
					try
					{
						Initialize(filePath, width, height, frameNum, ref parameters);
					}
					catch (Exception exc)
					{
						outExc = exc;
						return;
					}
					finally
					{
						threadEvent.Set();
					}
					// Start a Windows Forms message loop on this thread.
					// Do NOT provide a parameter to Application.Run().
					Application.Run();
				}
				catch (Exception runExc)
				{
					outExc = runExc;
				}
			}

			[SecuritySafeCritical]
			[PermissionSetAttribute(SecurityAction.Assert, Name = "FullTrust")]
			public void Initialize(string filePath, int width, int height, int frameNum, [In] ref FlashPlayerParams parameters)
			{
				_container = new ContainerControl();
				_flash = new AxShockwaveFlashObjects.AxShockwaveFlash();
				_container.Controls.Add(_flash);
				// Create control handles without showing them.
				IntPtr h = _flash.Handle;
				h = _container.Handle;
				// Initialize the control.
				_flash.Size = new Size(width, height);
				// The control's handle was created above, before its underlying object is fetched
				// here.
				ShockwaveFlashObjects.IShockwaveFlash ocx = (ShockwaveFlashObjects.IShockwaveFlash)_flash.GetOcx();
				// Each setting is assigned in its own try, so a value the player rejects is
				// skipped and the remaining settings are still applied.
				if (parameters.TestUseFlags(FlashPlayerParamsUseFlags.Loop))
				{
					try { ocx.Loop = parameters.Loop; } catch { }
				}
				if (parameters.TestUseFlags(FlashPlayerParamsUseFlags.Menu))
				{
					try { ocx.Menu = parameters.Menu; } catch { }
				}
				if (parameters.TestUseFlags(FlashPlayerParamsUseFlags.DeviceFont))
				{
					try { ocx.DeviceFont = parameters.DeviceFont; } catch { }
				}
				if (!SwfImportHelper.IsNullOrEmpty(parameters.Quality))
				{
					try { ocx.Quality2 = parameters.Quality; } catch { }
				}
				if (!SwfImportHelper.IsNullOrEmpty(parameters.Scale))
				{
					try { ocx.Scale = parameters.Scale; } catch { }
				}
				if (!SwfImportHelper.IsNullOrEmpty(parameters.Align))
				{
					try { ocx.SAlign = parameters.Align; } catch { }
				}
				if (!SwfImportHelper.IsNullOrEmpty(parameters.SAlign))
				{
					try { ocx.SAlign = parameters.SAlign; } catch { }
				}
				if (!SwfImportHelper.IsNullOrEmpty(parameters.WMode))
				{
					try { ocx.WMode = parameters.WMode; } catch { }
				}
				if (!SwfImportHelper.IsNullOrEmpty(parameters.BgColor))
				{
					try { ocx.BGColor = parameters.BgColor; } catch { }
				}
				if (!SwfImportHelper.IsNullOrEmpty(parameters.Base))
				{
					try { ocx.Base = parameters.Base; } catch { }
				}
				if (!SwfImportHelper.IsNullOrEmpty(parameters.FlashVars))
				{
					try { ocx.FlashVars = parameters.FlashVars; } catch { }
				}
				if (!SwfImportHelper.IsNullOrEmpty(parameters.SWRemote))
				{
					try { ocx.SWRemote = parameters.SWRemote; } catch { }
				}
				if (!SwfImportHelper.IsNullOrEmpty(parameters.AllowFullScreen))
				{
					try { ocx.AllowFullScreen =	parameters.AllowFullScreen; } catch { }
				}
				if (!SwfImportHelper.IsNullOrEmpty(parameters.AllowNetworking))
				{
					try { ocx.AllowNetworking = parameters.AllowNetworking; } catch { }
				}
				if (!SwfImportHelper.IsNullOrEmpty(parameters.AllowScriptAccess))
				{
					try { ocx.AllowScriptAccess = parameters.AllowScriptAccess; } catch { }
				}
				// The movie loads into layer 0. A negative frameNum, such as the -1 from
				// GetBitmap, leaves the frame where loading put it.
				ocx.LoadMovie(0, filePath);
				if (frameNum >= 0)
					ocx.FrameNum = frameNum;
			}

			[SecuritySafeCritical]
			[PermissionSetAttribute(SecurityAction.Assert, Name = "FullTrust")]
			public void Draw(IntPtr hdc, int width, int height)
			{
				// The same rectangle from (0,0) to (width,height) is passed as both the bounds and
				// the metafile bounds, so the content aspect fills exactly the requested area of
				// hdc.
				RECT[] rc = new RECT[1];
				rc[0].left = 0;
				rc[0].top = 0;
				rc[0].right = width;
				rc[0].bottom = height;
				IViewObject viewObject = (IViewObject)_flash.GetOcx();
				viewObject.Draw((UInt32)DVASPECT.DVASPECT_CONTENT, -1, IntPtr.Zero, null, IntPtr.Zero, hdc, rc, rc, null, IntPtr.Zero);
			}

			/// <summary>
			/// Runs the delegate on the thread that created the Flash control's handle, which
			/// matters when the container lives on its own message-loop thread.
			/// </summary>
			public object Invoke(Delegate method)
			{
				return _flash.Invoke(method);
			}

			public object Invoke(Delegate method, params object[] args)
			{
				return _flash.Invoke(method, args);
			}

			public IAsyncResult BeginInvoke(Delegate method)
			{
				return _flash.BeginInvoke(method);
			}

			public IAsyncResult BeginInvoke(Delegate method, params object[] args)
			{
				return _flash.BeginInvoke(method, args);
			}

			/// <summary>
			/// Must run on the thread that called InitializeForNewThread, because
			/// Application.ExitThread ends the message loop of the current thread only.
			/// </summary>
			public void DisposeForNewThread()
			{
				Dispose();
				Application.ExitThread();
			}

			/// <summary>
			/// Disposing the container also disposes its child controls, including the Flash
			/// control. A second call does nothing because _container is set to null.
			/// </summary>
			public void Dispose()
			{
				if (_container != null)
				{
					_container.Dispose();
					_container = null;
				}
				_flash = null;
			}

			private ContainerControl _container = null;
			private AxShockwaveFlashObjects.AxShockwaveFlash _flash = null;
		}
	}
}
