/*
 * Renders a Shockwave Flash movie into a bitmap. It hosts the Flash ActiveX control in a Windows
 * Forms container, has the control's IViewObject draw into the device context of an EMF+ metafile,
 * and copies that metafile into a Bitmap. CallWithSwfBitmap locks the resulting pixels and passes
 * them to a native callback. GetBitmap either hands off to SwfImportHelper or, given a positive
 * waitTime, loads the movie itself and waits before drawing. FlashContainer owns the control pair:
 * Initialize must run before Draw, and Dispose releases the container and its child control.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using AxShockwaveFlashObjects;
using WebAlvetor.Ole.Interop;
using WebAlvetor.ABCpdf7.Internal;
using WebAlvetor.ABCpdf7.Flash.Internal;

namespace WebAlvetor.ABCpdf7.Flash
{
	internal sealed class SwfImport
	{
		public static IntPtr CallWithSwfBitmap(string filePath, int width, int height, int frameNum, int waitTime, [In] ref FlashPlayerParams @params, IntPtr clientData)
        {
            using (Bitmap bmp = GetBitmap(filePath, width, height, frameNum, waitTime, ref @params))
            {
                // Locks the whole bitmap in its own pixel format, so the Stride and PixelFormat
                // passed on describe the data as stored, with no conversion.
                BitmapData bmpData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, bmp.PixelFormat);
                try
                {
                    // Scan0 stays valid only until UnlockBits runs in the finally block, so the
                    // callback must use the pixels before it returns. Its IntPtr result is
                    // returned unchanged.
                    return NDoc.BitmapCallback(clientData, bmpData.Width, bmpData.Height, bmpData.Stride, bmpData.PixelFormat, bmpData.Scan0);
                }
                finally
                {
                    bmp.UnlockBits(bmpData);
                }
            }
        }

		public static Bitmap GetBitmap(string filePath, int width, int height, int frameNum, int waitTime, [In] ref FlashPlayerParams @params)
        {
            // With a zero or negative wait, SwfImportHelper handles frameNum. With a positive
            // wait, frameNum is ignored and -1 is passed, so no frame is selected; the movie is
            // drawn after sleeping waitTime milliseconds.
            if (waitTime <= 0)
            {
                return SwfImportHelper.GetBitmap(filePath, width, height, frameNum, ref @params);
            }

            using (SwfImportHelper.FlashContainer container = new SwfImportHelper.FlashContainer())
            {
                container.Initialize(filePath, width, height, -1, ref @params);
                Thread.Sleep(waitTime);
                using (Image origImg = NewImage(width, height))
                {
                    using (Graphics graphics = Graphics.FromImage(origImg))
                    {
                        // GetHdc locks the Graphics object, so ReleaseHdc must run, here in
                        // finally, before the Graphics is disposed or drawn with again.
                        IntPtr hdc = graphics.GetHdc();
                        try
                        {
                            container.Draw(hdc, width, height);
                        }
                        finally
                        {
                            graphics.ReleaseHdc(hdc);
                        }
                    }
                    // Rasterizes the recorded metafile into a pixel Bitmap, which outlives the
                    // metafile that the using block disposes.
                    return new Bitmap(origImg);
                }
            }
        }

        /// <summary>
        /// Captures immediately with no delay, and a non-negative frameNum is applied right after
        /// loading. ActiveX controls need a single-threaded apartment thread, so this has to run on
        /// one.
        /// </summary>
        internal static Bitmap GetBitmapSTA(string filePath, int width, int height, int frameNum, [In] ref FlashPlayerParams @params)
        {
            using (FlashContainer container = new FlashContainer())
            {
                container.Initialize(filePath, width, height, frameNum, ref @params);
                using (Image origImg = NewImage(width, height))
                {
                    using (Graphics graphics = Graphics.FromImage(origImg))
                    {
                        IntPtr hdc = graphics.GetHdc();
                        try
                        {
                            container.Draw(hdc, width, height);
                        }
                        finally
                        {
                            graphics.ReleaseHdc(hdc);
                        }
                    }
                    return new Bitmap(origImg);
                }
            }
        }

		/// <summary>
		/// Creates an empty EMF+ metafile of width by height pixels to draw into. The 1x1 bitmap
		/// only supplies a reference device context, whose handle is released before that bitmap is
		/// disposed.
		/// </summary>
		private static Image NewImage(int width, int height)
		{
			using (Bitmap img = new Bitmap(1, 1))
			{
				using (Graphics graphics = Graphics.FromImage(img))
				{
					IntPtr hdc = graphics.GetHdc();
					try
					{
						return new Metafile(hdc, new Rectangle(0, 0, width, height), MetafileFrameUnit.Pixel, EmfType.EmfPlusOnly);
					}
					finally
					{
						graphics.ReleaseHdc(hdc);
					}
				}
			}
		}

		internal sealed class FlashContainer : IDisposable
		{
            /// <summary>
            /// _flash is a child control of _container. Disposing the container disposes its
            /// children, which is why Dispose only clears _flash.
            /// </summary>
            private ContainerControl _container;
            private AxShockwaveFlash _flash;

			/// <summary>
			/// Runs as a thread body. It initializes the control, then signals threadEvent whether
			/// or not that succeeded. A setup failure is stored in outExc and no message loop
			/// starts, so a waiter should check outExc once signalled.
			/// </summary>
			public void InitializeForNewThread(ManualResetEvent threadEvent, ref Exception outExc, string filePath, int width, int height, int frameNum, [In] ref FlashPlayerParams @params)
			{
				try
				{
					try
					{
						Initialize(filePath, width, height, frameNum, ref @params);
					}
					catch (Exception ex)
					{
						outExc = ex;
						return;
					}
					finally
					{
						threadEvent.Set();
					}
					// Pumps messages on this thread until DisposeForNewThread calls
					// Application.ExitThread, letting other threads reach the control via Invoke
					// or BeginInvoke. Exceptions from the loop are also stored in outExc.
					Application.Run();
				}
				catch (Exception ex)
				{
					outExc = ex;
				}
			}

            [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Assert, Name = "FullTrust")]
            public void Initialize(string filePath, int width, int height, int frameNum, [In] ref FlashPlayerParams @params)
			{
				_container = new ContainerControl();
				_flash = new AxShockwaveFlash();
				_container.Controls.Add(_flash);
				// Reading Handle forces the native windows of the control and its container to be
				// created, so that GetOcx below returns the live ActiveX object.
				IntPtr forceCreateHandle;
				forceCreateHandle = _flash.Handle;
				forceCreateHandle = _container.Handle;
				_flash.Size = new Size(width, height);
				// Each optional setting below sits in its own empty catch, so a value the player
				// rejects is skipped and the remaining settings are still applied.
				ShockwaveFlashObjects.IShockwaveFlash flash = (ShockwaveFlashObjects.IShockwaveFlash)_flash.GetOcx();
				if (@params.TestUseFlags(FlashPlayerParamsUseFlags.Loop))
				{
					try
					{
						flash.Loop = @params.Loop;
					}
					catch { }
				}
				if (@params.TestUseFlags(FlashPlayerParamsUseFlags.Menu))
				{
					try
					{
						flash.Menu = @params.Menu;
					}
					catch { }
				}
				if (@params.TestUseFlags(FlashPlayerParamsUseFlags.DeviceFont))
				{
					try
					{
						flash.DeviceFont = @params.DeviceFont;
					}
					catch { }
				}
				if (!SwfImportHelper.IsNullOrEmpty(@params.Quality))
				{
					try
					{
						flash.Quality2 = @params.Quality;
					}
					catch { }
				}
				if (!SwfImportHelper.IsNullOrEmpty(@params.Scale))
				{
					try
					{
						flash.Scale = @params.Scale;
					}
					catch { }
				}
				// Align is assigned to SAlign as well. When both are given, SAlign is assigned
				// second and wins.
				if (!SwfImportHelper.IsNullOrEmpty(@params.Align)) // legacy wrong case - should be SAlign
				{
					try
					{
						flash.SAlign = @params.Align;
					}
					catch { }
				}
				if (!SwfImportHelper.IsNullOrEmpty(@params.SAlign))
				{
					try
					{
						flash.SAlign = @params.SAlign;
					}
					catch { }
				}
				if (!SwfImportHelper.IsNullOrEmpty(@params.WMode))
				{
					try
					{
						flash.WMode = @params.WMode;
					}
					catch { }
				}
				if (!SwfImportHelper.IsNullOrEmpty(@params.BgColor))
				{
					try 
					{
						flash.BGColor = @params.BgColor;
					}
					catch { }
				}
				if (!SwfImportHelper.IsNullOrEmpty(@params.Base))
				{
					try
					{
						flash.Base = @params.Base;
					}
					catch { }
				}
				if (!SwfImportHelper.IsNullOrEmpty(@params.FlashVars))
				{
					try
					{
						flash.FlashVars = @params.FlashVars;
					}
					catch { }
				}
				if (!SwfImportHelper.IsNullOrEmpty(@params.SWRemote))
				{
					try
					{
						flash.SWRemote = @params.SWRemote;
					}
					catch { }
				}
				if (!SwfImportHelper.IsNullOrEmpty(@params.AllowFullScreen))
				{
					try
					{
						flash.AllowFullScreen = @params.AllowFullScreen;
					}
					catch { }
				}
				if (!SwfImportHelper.IsNullOrEmpty(@params.AllowNetworking))
				{
					try
					{
						flash.AllowNetworking = @params.AllowNetworking;
					}
					catch { }
				}
				if (!SwfImportHelper.IsNullOrEmpty(@params.AllowScriptAccess))
				{
					try
					{
						flash.AllowScriptAccess = @params.AllowScriptAccess;
					}
					catch { }
				}
				// Runs after all settings are applied, loading into layer 0. Unlike the settings,
				// failures of LoadMovie or FrameNum are not caught and reach the caller.
				flash.LoadMovie(0, filePath);
				if (frameNum >= 0)
				{
					flash.FrameNum = frameNum;
				}
			}

            [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Assert, Name = "FullTrust")]
            public void Draw(IntPtr hdc, int width, int height)
			{
				// Both the bounds and window-bounds arguments get the same rectangle, 0,0 to
				// width,height. lindex -1 with DVASPECT_CONTENT requests the whole content.
				RECT[] outRect = new RECT[1];
				outRect[0].left = 0;
				outRect[0].top = 0;
				outRect[0].right = width;
				outRect[0].bottom = height;
				IViewObject vo = (IViewObject)_flash.GetOcx();
				vo.Draw((uint)System.Runtime.InteropServices.ComTypes.DVASPECT.DVASPECT_CONTENT, -1, IntPtr.Zero, null, IntPtr.Zero, hdc, outRect, outRect, null, IntPtr.Zero);
			}


			#region helper methods

			/// <summary>
			/// These forward to the Flash control so work can be marshalled onto the thread that
			/// created it, such as a thread running InitializeForNewThread.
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
			/// Application.ExitThread ends the message loop of the current thread, so this must be
			/// called on the thread that ran InitializeForNewThread, for example through Invoke.
			/// </summary>
			public void DisposeForNewThread()
			{
				Dispose();
				Application.ExitThread();
			}

			public void Dispose()
			{
				// A repeated call only clears _flash again, because _container is already null
				// after the first call.
				if (_container != null)
				{
					_container.Dispose();
					_container = null;
				}
				_flash = null;

				GC.SuppressFinalize(this);
			}
			#endregion
		}
	}
}
