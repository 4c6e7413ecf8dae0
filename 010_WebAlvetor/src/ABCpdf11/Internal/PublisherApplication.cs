/*
 * Drives Publisher through COM automation to open documents read-only and export them to fixed
 * formats. The constructor starts the application with macros disabled and finds its window by a
 * unique caption. It then records the process id and hides the window unless diagnostic mode is
 * on. PublisherDocument opens and exports files through the parent's COM object, wrapping each
 * call in a SmoothRide obtained from the parent. Quit ends the application, and the constructor
 * also calls it when it fails.
 */
using System;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf11.Internal.MSOfficeDetails;
using WebAlvetor.ABCpdf11.Internal.MSOfficeDetails.MSOfficeValues;


// ReSharper disable CheckNamespace
namespace WebAlvetor.ABCpdf11.Internal
// ReSharper restore CheckNamespace
{
    sealed class PublisherApplication: BaseApplication, IMSOfficeApplication
    {
        public PublisherApplication(ApplicationBootOptions bootOptions) : base(bootOptions)
        {
            Helpers.PurgeDisabledItems(MSOfficeAppType.Publisher);

            _app = new DispatcherObject("Publisher.Application");

            DisableMacros();

            // Hide the program window, we don't really need it
            
            var activeWindow = _app.GetProp("ActiveWindow");
            activeWindow.SetProp("Visible", Settings.IsDiagnosticMode);
            // A fresh GUID caption lets FindHWndByCaptionPart find this instance's window rather
            // than another Publisher window.
            var captionStr = Guid.NewGuid().ToString();
            activeWindow.SetProp("Caption", captionStr);
            _hwnd = Helpers.FindHWndByCaptionPart(captionStr);
            // Each failure path calls Quit before throwing, so the instance started above is told
            // to exit before the exception leaves.
            if (_hwnd == IntPtr.Zero)
            {
                Quit();
                throw PDFException.Create("Cannot find application window.");
            }
            uint pid;
            SafePInvoke.GetWindowThreadProcessId(_hwnd, out pid);
            if (pid == 0)
            {
                Quit();
                throw PDFException.Create("Could not determine process ID.");
            }
            Pid = (int)pid;
            if (!Settings.IsDiagnosticMode)
                SafePInvoke.ShowWindow(_hwnd, SafePInvoke.ShowWindowCommand.Hide);

            // and purge it again right away

            Helpers.PurgeDisabledItems(MSOfficeAppType.Publisher);
        }

        #region IMSOfficeApplication Members

        public object SyncRoot { get { return this; } }

        public void EnableMacros()
        {
            _app.SetProp("AutomationSecurity", MsoAutomationSecurity.msoAutomationSecurityLow);
        }

        public void DisableMacros()
        {
            _app.SetProp("AutomationSecurity", MsoAutomationSecurity.msoAutomationSecurityForceDisable);
        }

        /// <summary>
        /// The password is cleared and not passed on; the file and timeout go to PublisherDocument.
        /// </summary>
        public IMSOfficeDocument OpenDocument(string filename, string password, int timeout)
        {
            password = null;
            return new PublisherDocument(this, filename, timeout);
        }

        /// <summary>
        /// _app is cleared after it is disposed, so a second call does nothing.
        /// </summary>
        public void Quit()
        {
            if (_app != null)
            {
                _app.Call("Quit");
                _app.Dispose();
                _app = null;
            }
        }

        public bool HasOpenDocuments() 
        {
            return false;
        }

        #endregion

        #region Private members

        /// <summary>
        /// Ties each SmoothRide to Publisher and to this instance's window handle.
        /// </summary>
        Helpers.SmoothRide NewSmoothRide()
        {
            return NewSmoothRide(MSOfficeAppType.Publisher, _hwnd);
        }

        DispatcherObject _app;
        IntPtr _hwnd;

        #endregion

        #region Nested types

        sealed class PublisherDocument: IMSOfficeDocument
        {
            public PublisherDocument(PublisherApplication parentApp, string filename, int timeout)
            {
                _parentApp = parentApp;
                // The flag is true only between a successful Init and a successful Open. A failing
                // Open therefore ends with DisposeWithDelay, while success or a failing Init ends
                // with plain Dispose.
                var doLeaveSmoothRide = false;
                // new Uri below needs an absolute path, so a relative filename throws before Init
                // is reached.
                var smoothRide = _parentApp.NewSmoothRide();

                // For network (UNC) paths, owned popup windows are ignored.
                if (new Uri(filename).IsUnc)
                        smoothRide.IgnoreOwnedPopup = true;

                try
                {
                    smoothRide.Init();
                    doLeaveSmoothRide = true;

                    _doc = parentApp._app.GetObjectCall(
                        "Open", 
                        new object[] 
                            { 
                                filename,   // Filename 
                                true,       // ReadOnly
                                false,      // AddToMru - - prevent them from appearing in the Recent Documents list
                                PbSaveOption.pbDoNotSaveChanges
                            });
                    doLeaveSmoothRide = false;
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    if (doLeaveSmoothRide)
                        smoothRide.DisposeWithDelay();
                    else
                        smoothRide.Dispose();
                }
            }

            /// <summary>
            /// Follows the same SmoothRide pattern as the constructor. options.PublisherFormat
            /// chooses the output format, the remaining arguments are fixed, and the method always
            /// returns null.
            /// </summary>
            public PostProcessInfo Export(string filename, ExportOptions options) 
            {
                var doLeaveSmoothRide = false;
                var smoothRide = _parentApp.NewSmoothRide();
                try
                {
                    smoothRide.Init();
                    doLeaveSmoothRide = true;

                    _doc.Call(
                        "ExportAsFixedFormat", 
                        new object[]
                            {
                                options.PublisherFormat,        //const PbFixedFormatType
                                filename,                       //BSTR                      
                                PbFixedFormatIntent.pbIntentStandard,  //const PbFixedFormatIntent 
                                true,                           //VARIANT_BOOL            
                                -1,                             //long                    
                                -1,                             //long                    
                                -1,                             //long                    
                                -1,                             //long                    
                                -1,                             //long                    
                                -1,                             //long                    
                                -1,                             //long                    
                                false,                          //VARIANT_BOOL            
                                PbPrintStyle.pbPrintStyleDefault,      //const PbPrintStyle      
                                true,                           //VARIANT_BOOL            
                                true,                           //VARIANT_BOOL            
                                false,                          //VARIANT_BOOL            
                            });
                    doLeaveSmoothRide = false;
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    if (doLeaveSmoothRide)
                        smoothRide.DisposeWithDelay();
                    else
                        smoothRide.Dispose();
                }

                return null;
            }

            /// <summary>
            /// Closes the document once and clears the reference, so repeated Dispose calls do
            /// nothing more.
            /// </summary>
            public void Dispose()
            {
                if (_doc != null)
                {
                    _doc.Call("Close");
                    _doc = null;
                }
            }

            DispatcherObject _doc;
            PublisherApplication _parentApp;
        }

        #endregion

        /// <summary>
        /// Expects the extension with its leading dot; "pub" without the dot does not match.
        /// </summary>
        public static bool CanHandleExtension(string extension)
        {
            return extension.Equals(".pub", StringComparison.OrdinalIgnoreCase);
        }
    }
}
