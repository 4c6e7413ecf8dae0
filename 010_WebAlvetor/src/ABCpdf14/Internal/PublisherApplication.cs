/*
 * Starts a Publisher automation instance through a DispatcherObject, finds its main window,
 * records the owning process id and hides the window unless diagnostic mode is on. After the
 * constructor finishes, OpenDocument returns Document objects that open and export files through
 * the same dispatcher. Each document call runs inside a SmoothRide tied to the application window.
 * Quit releases the dispatcher and clears it, so later Quit calls do nothing.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using WebAlvetor.ABCpdf14.Internal.MSOfficeDetails;
using WebAlvetor.ABCpdf14.Internal.MSOfficeDetails.MSOfficeValues;

namespace WebAlvetor.ABCpdf14.Internal {
    internal sealed class PublisherApplication : BaseApplication, IMSOfficeApplication {
        /// <summary>
        /// Automation object for the running application; it is null once Quit has run.
        /// </summary>
        private DispatcherObject _app;
        /// <summary>
        /// Main window handle, found through its caption; NewSmoothRide binds each SmoothRide to
        /// it.
        /// </summary>
        private IntPtr hwnd = IntPtr.Zero;

        public PublisherApplication(ApplicationBootOptions bootOptions)
            : base(bootOptions) {
            Helpers.PurgeDisabledItems(MSOfficeAppType.Publisher);

            _app = new DispatcherObject(ad.bjx(1461157721));
            // Macros are disabled right after the instance is created, before any document can be
            // opened.
            DisableMacros();

            DispatcherObject waiter = _app.GetProp(ad.bjx(1461157693));
            waiter.SetProp(ad.bjx(1460923202), Settings.IsDiagnosticMode);

            // A fresh GUID is written through the dispatcher and then searched for as part of a
            // window caption, so the handle found belongs to this instance rather than to another
            // running copy.
            string id = Guid.NewGuid().ToString();
            waiter.SetProp(ad.bjx(1460772251), id);
            hwnd = Helpers.FindHWndByCaptionPart(id);
            // Quit runs before the exception so the dispatcher is released on this failure path.
            if(hwnd == IntPtr.Zero) {
                Quit();
                throw PDFException.Create(ad.bjx(1461142790));
            }

            uint pid2;
            SafePInvoke.GetWindowThreadProcessId(hwnd, out pid2);
            // A process id of 0 means the window's process could not be found.
            if(pid2 == 0) {
                Quit();
                throw PDFException.Create(ad.bjx(1460923360));
            }
            Pid = (int)pid2;

            if(!Settings.IsDiagnosticMode) {
                SafePInvoke.ShowWindow(hwnd, SafePInvoke.ShowWindowCommand.Hide);
            }

            Helpers.PurgeDisabledItems(MSOfficeAppType.Publisher);
        }
        /// <summary>
        /// Callers that lock on SyncRoot lock on the application object itself.
        /// </summary>
        public Object SyncRoot { get { return this; } }
        public void EnableMacros() {
            _app.SetProp(ad.bjx(1460923322), MsoAutomationSecurity.msoAutomationSecurityLow);
        }
        public void DisableMacros() {
            _app.SetProp(ad.bjx(1460923322), MsoAutomationSecurity.msoAutomationSecurityForceDisable);
        }
        /// <summary>
        /// The password is not passed on; the timeout is handed to Document.
        /// </summary>
        public IMSOfficeDocument OpenDocument(String filename, String password, Int32 timeout) {
            return new Document(this, filename, timeout);
        }
        public void Quit() {
            if(_app != null) {
                _app.Call(ad.bjx(1460923297));
                _app.Dispose();
                _app = null;
            }
        }
        /// <summary>
        /// Always reports no open documents.
        /// </summary>
        public bool HasOpenDocuments() {
            return false;
        }
        private Helpers.SmoothRide NewSmoothRide() {
            return NewSmoothRide(MSOfficeAppType.Publisher, hwnd);
        }
        /// <summary>
        /// Accepts a single extension, compared without regard to case.
        /// </summary>
        public static bool CanHandleExtension(String extension) {
            return extension.Equals(ad.bjx(1461157674), StringComparison.OrdinalIgnoreCase);
        }
        private sealed class Document : IMSOfficeDocument, IDisposable {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private DispatcherObject _doc;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private PublisherApplication _owner;

            public Document(PublisherApplication app, String filename, Int32 timeout) {
                _owner = app;
                // The flag is true only while the open call is in progress. If that call throws,
                // the finally block sees true and calls DisposeWithDelay; after success it calls
                // Dispose.
                Boolean flag = false;
                Helpers.SmoothRide Ressss = _owner.NewSmoothRide();
                // For a UNC path, owned pop-up windows are ignored by the SmoothRide.
                if(new Uri(filename).IsUnc) {
                    Ressss.IgnoreOwnedPopup = true;
                }
                try {
                    Ressss.Init();
                    flag = true;
                    _doc = app._app.GetObjectCall(ad.bjx(1460790731), new Object[]
                    {
                        filename,
                        true,
                        false,
                        PbSaveOption.pbDoNotSaveChanges
                    });
                    flag = false;
                }
                finally {
                    if(flag) {
                        Ressss.DisposeWithDelay();
                    } else {
                        Ressss.Dispose();
                    }
                }
            }
            /// <summary>
            /// Every optional export argument is read with _owner.GetParameter, which takes the
            /// default given next to each name. The flag and finally block work as in the
            /// constructor. The method always returns null.
            /// </summary>
            public PostProcessInfo Export(String filename, ExportOptions options) {
                Boolean flag = false;
                Helpers.SmoothRide Ressss = _owner.NewSmoothRide();
                try {
                    Ressss.Init();
                    flag = true;
                    _doc.Call(ad.bjx(1460925661), new Object[]
                    {
                        options.PublisherFormat,
                        filename,
                        _owner.GetParameter(ad.bjx(1460789898), PbFixedFormatIntent.pbIntentPrinting),
                        _owner.GetParameter(ad.bjx(1461155937), true),
                        _owner.GetParameter(ad.bjx(1461155905), -1),
                        _owner.GetParameter(ad.bjx(1461155877), -1),
                        _owner.GetParameter(ad.bjx(1461155846), -1),
                        _owner.GetParameter(ad.bjx(1461156073), -1),
                        _owner.GetParameter(ad.bjx(1460925681), -1),
                        _owner.GetParameter(ad.bjx(1460925670), -1),
                        _owner.GetParameter(ad.bjx(1461156041), -1),
                        _owner.GetParameter(ad.bjx(1461156028), false),
                        _owner.GetParameter(ad.bjx(1461156014), PbPrintStyle.pbPrintStyleDefault),
                        _owner.GetParameter(ad.bjx(1461155997), true),
                        _owner.GetParameter(ad.bjx(1461155974), true),
                        _owner.GetParameter(ad.bjx(1461157741), false)
                    });
                    flag = false;
                }
                finally {
                    if(flag) {
                        Ressss.DisposeWithDelay();
                    } else {
                        Ressss.Dispose();
                    }
                }
                return null;
            }
            /// <summary>
            /// Clearing _doc after the call makes a second Dispose do nothing.
            /// </summary>
            public void Dispose() {
                if(_doc != null) {
                    _doc.Call(ad.bjx(1460923258));
                    _doc = null;
                }
            }
        }
    }
}
