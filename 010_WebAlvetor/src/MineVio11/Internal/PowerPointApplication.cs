/*
 * Starts a PowerPoint instance through a COM dispatcher, converts presentations with it and shuts
 * it down. The constructor suppresses alerts, forces macros off, finds the instance's window by
 * giving it a unique caption, records the owning process id, and hides the window unless
 * diagnostic mode is on. OpenDocument returns a nested document that opens the file and exports it
 * with SaveAs. Both the open and the export run inside a SmoothRide guard tied to this window.
 * Quit closes the instance.
 */
using System;
using WebAlvetor.MineVio11.Internal.MSOfficeDetails;
using WebAlvetor.MineVio11.Objects;
using WebAlvetor.MineVio11.Internal.Native;
using WebAlvetor.MineVio11.Operations;

namespace WebAlvetor.MineVio11.Internal {
	internal sealed class PowerPointApplication : BaseApplication, IMSOfficeApplication {

		DispatcherObject _app;
		IntPtr _hwnd;

		public PowerPointApplication(ApplicationBootOptions bootOptions) : base(bootOptions) {
			// This runs once before PowerPoint starts and again at the end of the constructor,
			// once the instance is set up.
			Helpers.PurgeDisabledItems(MSOfficeAppType.PowerPoint);
			_app = new DispatcherObject("PowerPoint.Application");
			_app.SetProp("DisplayAlerts", MSOfficeValues.PpAlertLevel.ppAlertsNone);
			if (Settings.IsDiagnosticMode)
				_app.SetProp("Visible", MSOfficeValues.MsoTriState.msoTrue);

			// Macros stay force-disabled unless a caller calls EnableMacros.
			DisableMacros();

			//Sets a window caption and finds an HWND with that caption
			String newCaption = Guid.NewGuid().ToString();
			// A fresh GUID caption means the caption search finds this instance's window and no
			// other PowerPoint window.
			_app.SetProp("Caption", newCaption);
			_hwnd = Helpers.FindHWndByCaptionPart(newCaption);

			// Each failure path calls Quit before throwing, so the started instance does not
			// outlive the failed constructor.
			if (_hwnd == IntPtr.Zero) {
				Quit();
				throw PDFException.Create("Cannot find application window.");
			}

			uint appPid = 0;
			// The process id comes from the thread that owns the window; a result of 0 means the
			// lookup failed.
			SafePInvoke.GetWindowThreadProcessId(_hwnd, out appPid);
			if (appPid == 0) {
				Quit();
				throw PDFException.Create("Could not determine process ID.");
			}
			this.Pid = (int)appPid;

			if (!Settings.IsDiagnosticMode) {
				// The window is hidden only outside diagnostic mode, which made it visible
				// earlier.
				SafePInvoke.ShowWindow(_hwnd, SafePInvoke.ShowWindowCommand.Hide);
			}

			Helpers.PurgeDisabledItems(MSOfficeAppType.PowerPoint);
		}

		/// <summary>
		/// The instance itself serves as the lock object.
		/// </summary>
		public Object SyncRoot { get { return this; } }

		public void EnableMacros() {
			_app.SetProp("AutomationSecurity", MSOfficeValues.MsoAutomationSecurity.msoAutomationSecurityLow);
		}

		public void DisableMacros() {
			_app.SetProp("AutomationSecurity", MSOfficeValues.MsoAutomationSecurity.msoAutomationSecurityForceDisable);
		}

		/// <summary>
		/// Any non-null password is rejected before PowerPoint is asked to open the file.
		/// </summary>
		public IMSOfficeDocument OpenDocument(String filename, String password, int timeout) {
			if (password != null) {
				throw PDFException.Create("Password-protected PowerPoint document is currently not supported by the MSOffice module.");
			}
			return new PowerPointDocument(this, filename, timeout);
		}

		public void Quit() {
			// Setting _app to null makes a second Quit do nothing.
			if (_app != null) {
				_app.Call("Quit");
				_app.Dispose();
				_app = null;
			}
		}

		public Boolean HasOpenDocuments() {
			return (_app.GetProp("Presentations").Count > 0);
		}

		sealed class PowerPointDocument : IMSOfficeDocument, IDisposable {

			DispatcherObject _presentation;
			PowerPointApplication _parentApp;

			public PowerPointDocument(PowerPointApplication parentApp, String filename, int timeout) {
				_parentApp = parentApp;
				DispatcherObject pres = null;
				bool error = false;
				Helpers.SmoothRide smoothRide = _parentApp.NewSmoothRide();
				// For UNC paths, the guard is told to ignore popups owned by the window.
				if (new Uri(filename).IsUnc)
					smoothRide.IgnoreOwnedPopup = true;
				try {
					smoothRide.Init();
					error = true; //if exception or return is encountered, we'll assume an error and cancel the Smooth Ride

					pres = parentApp._app.GetProp("Presentations");
					if (pres == null) throw PDFException.Create("Failed to get property Presentations.");
					// The open is read-only, not untitled, and has no document window.
					_presentation = pres.GetObjectCall("Open", filename, MSOfficeValues.MsoTriState.msoTrue, MSOfficeValues.MsoTriState.msoFalse, MSOfficeValues.MsoTriState.msoFalse);
					error = false;
				} finally {
					// If error is still true, an exception escaped the open, so the guard is
					// disposed with a delay instead of at once.
					if (error)
						smoothRide.DisposeWithDelay();
					else
						smoothRide.Dispose();
					// The Presentations collection is released on both paths; only the opened
					// presentation is kept.
					if (pres != null)
						pres.Dispose();
				}
			}

			public PostProcessInfo Export(String filename, ExportOptions options) {
				bool error = false;
				Helpers.SmoothRide smoothRide = _parentApp.NewSmoothRide();
				try {
					smoothRide.Init();
					error = true;
					// The third SaveAs argument embeds TrueType fonts; options.PowerPointFormat
					// chooses the output format.
					_presentation.Call("SaveAs", filename, options.PowerPointFormat, MSOfficeValues.MsoTriState.msoTrue);
					error = false;
				} finally {
					if (error)
						smoothRide.DisposeWithDelay();
					else
						smoothRide.Dispose();
				}
				// Always returns null, so there is no post-processing info.
				return null;
			}

			public void Dispose() {
				if (_presentation != null) {
					// Clearing the field after Close makes a repeated Dispose do nothing.
					_presentation.Call("Close");
					_presentation = null;
				}
			}
		}

		Helpers.SmoothRide NewSmoothRide() {
			return NewSmoothRide(MSOfficeAppType.PowerPoint, this._hwnd);
		}

		public static bool CanHandleExtension(string extension) {
			// The match ignores case but needs the leading dot: ".PPTX" matches, while "pptx" does
			// not.
			return extension.Equals(".pptx", StringComparison.OrdinalIgnoreCase) ||
				extension.Equals(".pptm", StringComparison.OrdinalIgnoreCase) ||
				extension.Equals(".potx", StringComparison.OrdinalIgnoreCase) ||
				extension.Equals(".potm", StringComparison.OrdinalIgnoreCase) ||
				extension.Equals(".ppsx", StringComparison.OrdinalIgnoreCase) ||
				extension.Equals(".ppsm", StringComparison.OrdinalIgnoreCase) ||
				extension.Equals(".sldx", StringComparison.OrdinalIgnoreCase) ||
				extension.Equals(".sldm", StringComparison.OrdinalIgnoreCase) ||
				extension.Equals(".ppt", StringComparison.OrdinalIgnoreCase) ||
				extension.Equals(".pot", StringComparison.OrdinalIgnoreCase) ||
				extension.Equals(".pps", StringComparison.OrdinalIgnoreCase) ||
				extension.Equals(".sld", StringComparison.OrdinalIgnoreCase) ||
				extension.Equals(".odp", StringComparison.OrdinalIgnoreCase) ||
				extension.Equals(".xml", StringComparison.OrdinalIgnoreCase);
		}
	}
}
