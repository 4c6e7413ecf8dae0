/*
 * Renders a Flash file to a bitmap, or keeps a Flash container alive, with the SwfImport work
 * placed on single-threaded-apartment (STA) threads. GetBitmap calls SwfImport.GetBitmapSTA
 * directly when the caller is already STA. Otherwise it runs that call on a temporary STA thread
 * and joins it. FlashContainer owns one long-lived STA thread: Initialize starts it and blocks
 * until signalled, Draw hands drawing to the container's Invoke, and Dispose requests teardown and
 * then joins the thread. In GetBitmap, Initialize and Draw, an exception raised inside the worker
 * code is captured and rethrown on the calling thread.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using System.Drawing.Imaging;

namespace WebAlvetor.ABCpdf7.Flash.Internal
{
    internal static class SwfImportHelper
    {
        /// <summary>
        /// True for null or the empty string; a whitespace-only string counts as non-empty.
        /// </summary>
        public static bool IsNullOrEmpty(string v)
        {
            return v == null || v == String.Empty;
        }
        public static Bitmap GetBitmap(string filePath, int width, int height, int frameNum, ref FlashPlayerParams @params)
        {
            // An STA caller runs GetBitmapSTA itself; any other apartment state takes the
            // worker-thread path below.
            if (System.Threading.Thread.CurrentThread.GetApartmentState() == System.Threading.ApartmentState.STA)
            {
                return SwfImport.GetBitmapSTA(filePath, width, height, frameNum, ref @params); ;
            }
            else
            {
                Bitmap image = null;
                Exception excToThrow = null;
                // A lambda can't capture a ref parameter, so the worker uses this copy; if
                // GetBitmapSTA reassigns p, that reassignment doesn't reach the caller's @params
                // on this path.
                FlashPlayerParams p = @params;
                System.Threading.Thread thread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        image = SwfImport.GetBitmapSTA(filePath, width, height, frameNum, ref p);
                    }
                    catch (Exception x)
                    {
                        // An exception left unhandled on a worker thread ends the process instead
                        // of reaching the caller, so it is stored here and rethrown after Join.
                        excToThrow = x;
                    }
                });
                // The apartment state has to be set before Start; setting it afterwards throws.
                thread.SetApartmentState(System.Threading.ApartmentState.STA);
                thread.Start();
                // Join blocks until the worker finishes, so image and excToThrow are final when
                // they are read below.
                thread.Join();
                if (excToThrow != null)
                {
                    throw excToThrow;
                }
                return image;
            }
        }

        /// <summary>
        /// Wraps SwfImport.FlashContainer so that its initialization runs on an STA thread created
        /// here; Initialize is the only place that thread is started.
        /// </summary>
        public sealed class FlashContainer : IDisposable
        {
            private SwfImport.FlashContainer _flashContainer;

            private System.Threading.Thread _thread;
            /// <summary>
            /// True only while InitializeForNewThread is executing on _thread; Dispose uses it to
            /// decide whether teardown has to be posted to that thread.
            /// </summary>
            private bool _threadRunning;

            public FlashContainer()
            {
                _flashContainer = new SwfImport.FlashContainer();
            }

            public void Initialize(string filePath, int width, int height, int frameNum, ref FlashPlayerParams @params)
            {
                Exception excToThrow = null;
                using (System.Threading.ManualResetEvent threadEvent = new System.Threading.ManualResetEvent(false))
                {
                    FlashPlayerParams p = @params;
                    ThreadStart t = new ThreadStart(() =>
                    {
                        _threadRunning = true;
                        // The event is handed to no other code, so this call must set it or
                        // Initialize waits forever; any error to rethrow has to be stored through
                        // the excToThrow ref before the event is set.
                        _flashContainer.InitializeForNewThread(threadEvent, ref excToThrow, filePath, width, height, frameNum, ref p);
                        _threadRunning = false;
                    });
                    _thread = new System.Threading.Thread(t); 
                    _thread.SetApartmentState(System.Threading.ApartmentState.STA);
                    _thread.Start();
                    // The STA thread can still be inside InitializeForNewThread after the event
                    // fires, which is why _thread and _threadRunning are kept for Dispose.
                    threadEvent.WaitOne();
                }
                if (excToThrow != null) throw excToThrow;
            }

            public void Draw(IntPtr hdc, int width, int height)
            {
                Exception excToThrow = null;
                ThreadStart t = new ThreadStart(() =>
                {
                    try
                    {
                        _flashContainer.Draw(hdc, width, height);
                    }
                    catch(Exception x)
                    {
                        excToThrow = x;
                    }
                });
                // excToThrow is read as soon as Invoke returns, so this relies on Invoke having
                // run t to completion by then.
                _flashContainer.Invoke(t);
                if (excToThrow != null) throw excToThrow;
            }
        
            public void Dispose()
            {
                if (_flashContainer != null)
                {
                    // While the thread is still running, teardown is posted to the container's own
                    // thread; if posting throws, the container is disposed from this thread
                    // instead.
                    if (_threadRunning)
                    {
                        try
                        {
                            _flashContainer.BeginInvoke(new ThreadStart(_flashContainer.DisposeForNewThread));
                        }
                        catch
                        {
                            _flashContainer.Dispose();
                        }
                    }
                    else
                    {
                        _flashContainer.Dispose();
                    }
                    // Cleared so that a second Dispose skips this block.
                    _flashContainer = null;
                }
                if (_thread != null)
                {
                    // Runs after teardown is requested, so the thread has been asked to stop
                    // before this call blocks on it.
                    _thread.Join();
                    _thread = null;
                }
            }

        }
    }
}
