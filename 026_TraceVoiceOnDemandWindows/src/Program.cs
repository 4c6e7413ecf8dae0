/*
 * Starts the desktop application as a single instance and either hands a protocol-launch MRN to an
 * already-running copy or logs the user in and runs the main window. Main wires up exception
 * logging and calls CheckOpenProtocols, which holds a machine-wide named mutex for the whole life
 * of the process. Only the first instance migrates old settings, registers the tvod URL scheme,
 * parses its own command line and calls LaunchApplication. LaunchApplication auto-logs in or shows
 * the login dialog, and LaunchTvodMainWindow then runs a splash screen on its own STA thread and
 * the main window on the main thread. The static fields carry login state and both windows between
 * these calls.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Trace.VoiceOnDemand.Windows.AppCode;
using Trace.VoiceOnDemand.Windows.Forms;
using Trace.VoiceOnDemand.Windows.Models;
using LandaRen.Core.Utilities;
using LandaRen.TraceVoice.Lib;
using static LandaRen.TraceVoice.Lib.Utilities.Logging;

namespace Trace.VoiceOnDemand.Windows
{
    static class Program
    {
        /// <summary>
        /// Scheme name, used as the key name directly under HKEY_CLASSES_ROOT and as the prefix of
        /// launch URLs.
        /// </summary>
        private const string TVOD_URL_PROTOCOL = "tvod";
        /// <summary>
        /// Set true by LaunchTvodMainWindow before the main window is built; LaunchApplication
        /// reads it together with mainTraceVoiceWindow to choose between a full launch and only
        /// running a search.
        /// </summary>
        private static bool isTraceUserLoggedIn = false;
        /// <summary>
        /// Assigned in LaunchTvodMainWindow; its Load and FormClosed handlers close the splash
        /// screen.
        /// </summary>
        private static MainWindow mainTraceVoiceWindow;
        /// <summary>
        /// Created on the main thread but run on a separate STA thread; CloseSplashScreen sets it
        /// back to null so later close calls do nothing.
        /// </summary>
        private static SplashScreen splashScreen;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Both settings must be applied before any window is created, which is why they come
            // first.
            Application.SetCompatibleTextRenderingDefault(false);

            // Set error event handling for UI
            Application.ThreadException += delegate (object sender, ThreadExceptionEventArgs args)
            {
                // UI-thread exceptions are only logged; with CatchException mode set below, the
                // message loop keeps running after them.
                DiagnosticLog.AddToDiagnosticLog(Application.ProductName, args.Exception);
            };

            // Set default exception error handling to our error handler
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

            // Set general exception handling to our error handler
            AppDomain.CurrentDomain.UnhandledException += delegate (object sender, UnhandledExceptionEventArgs args)
            {
                try
                {
                    // ExceptionObject is typed object, so it is cast; a non-Exception object makes
                    // the cast throw and lands in the catch below.
                    DiagnosticLog.AddToDiagnosticLog(Application.ProductName, (Exception)args.ExceptionObject);
                }
                catch (Exception ex)
                {
                    // This alert will only be shown if exception logging fails.
                    MessageBox.Show("An error was detected and " + Application.ProductName + " is not able to continue. The error is not able to be logged: " + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    DiagnosticLog.AddToDiagnosticLog(Application.ProductName, ex);
                }
            };

            // All launch work runs from here, and because it ends in the main window's message
            // loop, Main returns only when the application closes.
            CheckOpenProtocols();
        }

        #region Application Launch Methods

        private static void CheckOpenProtocols()
        {
            // Set unique application key to make sure only one instance of application is running
            string attributeValue = ((GuidAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(GuidAttribute), false).GetValue(0)).Value;
            // The Global\ prefix makes the mutex visible across all user sessions, so a copy
            // started in another session is detected too.
            string appMutexKey = @"Global\{" + attributeValue + "}";

            // Created without initial ownership; this process owns it only if the WaitOne below
            // succeeds.
            using (Mutex mutex = new Mutex(false, appMutexKey))
            {
                bool hasHandle = false;

                try
                {
                    // A zero timeout tests without blocking: true means this is the first instance
                    // and now owns the mutex.
                    hasHandle = mutex.WaitOne(0, false);

                    if (!hasHandle)
                    {
                        try
                        {
                            // A second instance does nothing but pass the MRN from its own command
                            // line to the running copy.
                            TvodProtocolSearchArguments protocolSearch = CheckForProtocolMessage();
                            string patientLoadFilePath = Path.Combine(TraceDirectories.AppDirectory.FullName, "patientloadfile.txt");
                            // Deleting before writing leaves the file holding only this launch's
                            // MRN rather than appending to an older one.
                            FileUtility.DeleteIfExists(patientLoadFilePath);
                            FileUtility.AppendTextToFile(protocolSearch.MRN, patientLoadFilePath);
                        }
                        catch (Exception ex)
                        {
                            // This file is used to auto index in the running instance.
                            MessageBox.Show("Error loading auto indexing: " + ex.Message);
                            DiagnosticLog.AddToDiagnosticLog("Trace Voice", ex);
                        }

                        // This application is already running so shut it down by returning from the Main procedure.
                        Environment.Exit(0);
                        return;
                    }

                    // Migrate settings from Program Files to ProgramData
                    string oldAppSettingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "TraceVoice");
                    // The old location is the TraceVoice folder under Program Files.
                    oldAppSettingsPath = Path.Combine(oldAppSettingsPath, "ApplicationSettings.xml");
                    string newAppSettingsPath = Path.Combine(SettingsManager5.ProgramDataTraceVoiceDirectory.FullName, "ApplicationSettings.xml");
                    // Runs at most once: after the new file has been created here it exists on
                    // every later start, so this block is skipped.
                    if (File.Exists(oldAppSettingsPath)
                        && !File.Exists(newAppSettingsPath))
                    {
                        // Create the file
                        FileUtility.AppendTextToFile("<settings></settings>", newAppSettingsPath);

                        // Only the URL protocol key and the data source are carried over, and
                        // empty or missing values are not written.
                        string oldValue = GetSetting(ApplicationSettingsEnum.EpicURLProtocolKey.ToString(), string.Empty, oldAppSettingsPath);
                        if (!string.IsNullOrEmpty(oldValue))
                        {
                            new SettingsManager5().SaveApplicationSetting(ApplicationSettingsEnum.EpicURLProtocolKey, oldValue);
                        }

                        oldValue = GetSetting(ApplicationSettingsEnum.ApplicationDataSource.ToString(), string.Empty, oldAppSettingsPath);
                        if (!string.IsNullOrEmpty(oldValue))
                        {
                            new SettingsManager5().SaveApplicationSetting(ApplicationSettingsEnum.ApplicationDataSource, oldValue);
                        }
                    }

                    // Continue with the application main form loading
                    // Check to see if MRN is set - which means that the application was launched from a web site
                    bool mrnIsSet = false;
                    // Stays null if registration or parsing throws; LaunchApplication then gets
                    // mrnIsSet false and checks search for null before any search.
                    TvodProtocolSearchArguments search = null;
                    try
                    {
                        // Called on every first-instance start, but it only writes when the scheme
                        // key is missing.
                        RegisterUrlProtocol();
                        search = CheckForProtocolMessage();
                        if (!string.IsNullOrEmpty(search.MRN))
                        {
                            mrnIsSet = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                        DiagnosticLog.AddToDiagnosticLog(Application.ProductName, ex);
                    }

                    // The whole UI runs inside this try, so the mutex stays owned until the main
                    // window closes and later copies keep taking the second-instance path.
                    LaunchApplication(mrnIsSet, search);
                }
                finally
                {
                    if (hasHandle)
                    {
                        // Released only when WaitOne returned true, because releasing a mutex this
                        // thread does not own throws.
                        mutex.ReleaseMutex();
                    }
                }
            }
        }

        private static void LaunchApplication(bool isMrnSet, TvodProtocolSearchArguments search)
        {
            // In a fresh process both fields are unset, so the full login path always runs here;
            // the else branch only searches in an already-open window.
            if (!isTraceUserLoggedIn || mainTraceVoiceWindow == null)
            {
                var isLoginNeeded = true;

                // If Auto-login is enabled then launch the main application
                if (AutoLogin.IsAutoLoginEnabled())
                {
                    // .Result blocks the UI thread until the status check finishes; login is
                    // skipped only when it reports true.
                    isLoginNeeded = !AutoLogin.CheckUserStatus().Result;

                    if (!isLoginNeeded)
                    {
                        // Load settings
                        // Catch exception for missing settings file
                        try
                        {
                            // Wait() wraps failures in an AggregateException, which the catch
                            // below takes as any Exception.
                            AutoLogin.SetAutoLoginUser().Wait();
                        }
                        catch (Exception aggE)
                        {
                            // If this fails, it could be because the password has been changed on this machine,
                            // and the cached password does not match the new password.
                            DiagnosticLog.AddToDiagnosticLog(Application.ProductName + "; Unable to login - locally cached password may have changed", aggE);
                            MessageBox.Show("Unable to automatically login. Please re-open this application and login again.");
                            // No main window has started yet, so the return ends the launch and
                            // Main then finishes.
                            Application.Exit();

                            return;
                        }

                        // Blocks inside Application.Run until the main window closes.
                        LaunchTvodMainWindow(isMrnSet, search);
                    }
                }

                // Reached when auto-login is off or the user status check returned false.
                if (isLoginNeeded)
                {
                    DialogResult result;
                    // The using disposes the login form once ShowDialog returns; only its result
                    // is kept.
                    using (LoginWindow loginForm = new LoginWindow())
                    {
                        result = loginForm.ShowDialog();
                    }

                    // Any result other than OK, such as cancel or close, runs no main window, so
                    // the process ends.
                    if (result == DialogResult.OK)
                    {
                        LaunchTvodMainWindow(isMrnSet, search);
                    }
                }
            }
            else
            {
                // User is logged in so need to just run URL Integration Search
                if (isMrnSet && search != null)
                {
                    // Reuses the existing window instead of building a new one.
                    mainTraceVoiceWindow.RunUrlIntegrationSearch(search);
                }
            }
        }

        private static void LaunchTvodMainWindow(bool isMrnSet, TvodProtocolSearchArguments search)
        {
            isTraceUserLoggedIn = true;

            try
            {
                // Add splash screen threaded process
                splashScreen = new SplashScreen();
                // A local copy lets the splash thread keep its form even after CloseSplashScreen
                // sets the field to null.
                var splash = splashScreen;
                // Starts unsignaled; it is set by HandleCreated, or by the finally if
                // Application.Run ends first, so the WaitOne below cannot hang.
                var splashReady = new ManualResetEvent(false);
                splash.HandleCreated += delegate (object sender, EventArgs args)
                {
                    splashReady.Set();
                };
                var splashThread = new Thread(() =>
                {
                    try
                    {
                        // Gives the splash its own message loop, so its handle belongs to this
                        // thread and other threads must close it through Invoke.
                        Application.Run(splash);
                    }
                    finally
                    {
                        splashReady.Set();
                    }
                });
                // WinForms windows need a single-threaded apartment, and the state must be set
                // before Start.
                splashThread.SetApartmentState(ApartmentState.STA);
                splashThread.Start();

                // Wait until the splash screen handle exists so it can be closed on its own thread
                splashReady.WaitOne();

                // Launch TVOD main window
                mainTraceVoiceWindow = new MainWindow()
                {
                    Text = Application.ProductName + " [" + Application.ProductVersion + "]"
                };

                // Close splashscreen after load
                mainTraceVoiceWindow.Load += delegate (object sender, EventArgs args)
                {
                    // Runs on the main thread, so CloseSplashScreen takes the Invoke path to the
                    // splash thread; closing ends that thread's message loop.
                    CloseSplashScreen();

                    // Bring application to top of desktop LIFO stack so user is focused on this application
                    mainTraceVoiceWindow.TopMost = true;
                    mainTraceVoiceWindow.Activate();
                    // TopMost is cleared right after Activate so the window rises once without
                    // staying above other applications.
                    mainTraceVoiceWindow.TopMost = false;
                };

                mainTraceVoiceWindow.FormClosed += delegate (object sender, FormClosedEventArgs args)
                {
                    // Covers a main window that closes before Load ran; after a normal load the
                    // field is already null and this does nothing.
                    CloseSplashScreen();
                };

                // Run URL Integration Search if URL integration
                if (isMrnSet && search != null)
                {
                    // Called before Application.Run, so it runs before the window is shown and
                    // before its Load event.
                    mainTraceVoiceWindow.RunUrlIntegrationSearch(search);
                }

                // Blocks until the main window closes; the calls then unwind back to
                // CheckOpenProtocols, which releases the mutex.
                Application.Run(mainTraceVoiceWindow);
            }
            catch (Exception ex)
            {
                // The splash is closed so its thread can end, and the rethrow keeps the original
                // stack for the handlers set up in Main.
                DiagnosticLog.AddToDiagnosticLog(Application.ProductName, ex);
                CloseSplashScreen();
                throw;
            }
        }

        private static void CloseSplashScreen()
        {
            // Skips when a previous call already cleared the field or the form is already
            // disposed.
            if (splashScreen != null
                && !splashScreen.Disposing
                && !splashScreen.IsDisposed)
            {
                try
                {
                    // True when called from a thread other than the splash thread that created the
                    // handle, as from the main window's handlers.
                    if (splashScreen.InvokeRequired)
                    {
                        splashScreen.Invoke(new Action(() =>
                        {
                            splashScreen.Close();
                            splashScreen.Dispose();
                        }));
                    }
                    else
                    {
                        splashScreen.Close();
                        splashScreen.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    // Failure is only logged; the finally still clears the field.
                    DiagnosticLog.AddToDiagnosticLog(Application.ProductName + "; Error closing splash screen", ex);
                }
                finally
                {
                    // Clearing the field makes every later call a no-op.
                    splashScreen = null;
                }
            }
        }

        private static void RegisterUrlProtocol()
        {
            Microsoft.Win32.RegistryKey key = null;

            try
            {
                // Get executable path - but verify it first
                string exePath = Application.ExecutablePath;

                // Validate executable path
                if (string.IsNullOrWhiteSpace(exePath) || !File.Exists(exePath))
                {
                    // A missing path is logged and registration is skipped without throwing to the
                    // caller.
                    DiagnosticLog.AddToDiagnosticLog(Application.ProductName, new InvalidOperationException("Invalid executable path for protocol registration"));
                    return;
                }

                // Ensure path doesn't contain dangerous characters
                if (exePath.IndexOfAny(new[] { '\n', '\r', '\0', '\t' }) >= 0)
                {
                    DiagnosticLog.AddToDiagnosticLog(Application.ProductName, new System.Security.SecurityException("Executable path contains invalid control characters: " + exePath));
                    return;
                }

                // Check if the protocol registration key exists in the registry
                key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(TVOD_URL_PROTOCOL, true);

                // An existing key is not rewritten, so the command registered first stays in
                // place.
                if (key == null)
                {
                    // If the key doesn't exist, create it and add the default settings
                    key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(TVOD_URL_PROTOCOL);
                    if (key == null)
                    {
                        throw new InvalidOperationException("Unable to create registry key for URL protocol");
                    }

                    key.SetValue("", "URL: tvod Protocol");
                    // The empty "URL Protocol" value is what marks the key as a URL scheme to
                    // Windows; the default value is its display name.
                    key.SetValue("URL Protocol", "");

                    // Create command subkey
                    using (Microsoft.Win32.RegistryKey commandKey = key.CreateSubKey(@"shell\open\command"))
                    {
                        if (commandKey != null)
                        {
                            // Properly quote the executable path
                            commandKey.SetValue("", "\"" + exePath + "\" %1");
                        }
                        else
                        {
                            // Thrown inside the try, so it ends in the general catch below and is
                            // only logged.
                            throw new InvalidOperationException("Unable to create command registry key");
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                // Registry access denied - log but don't fail
                DiagnosticLog.AddToDiagnosticLog(Application.ProductName + "; Registry access denied - protocol registration skipped", ex);
            }
            catch (System.Security.SecurityException ex)
            {
                // Security error - log but don't fail
                DiagnosticLog.AddToDiagnosticLog(Application.ProductName + "; Security restriction on registry access", ex);
            }
            catch (Exception ex)
            {
                // Other errors - log but don't fail
                DiagnosticLog.AddToDiagnosticLog(Application.ProductName + "; Error registering URL protocol", ex);
            }
            finally
            {
                // key is null if opening and creating both failed early, hence the
                // null-conditional calls.
                key?.Close();
                key?.Dispose();
            }
        }

        /// <summary>
        /// Look at the command line arguments that launched this application. Look for the URL Protocol e.g. TVOD:\\. and the message, which in our case will be MRN:<number> e.g. TVOD:\\MRN:1234
        /// </summary>
        private static TvodProtocolSearchArguments CheckForProtocolMessage()
        {
            // Returned with MRN unset on every early exit, which is why callers test MRN with
            // IsNullOrEmpty.
            TvodProtocolSearchArguments search = new TvodProtocolSearchArguments();

            string[] args = Environment.GetCommandLineArgs();
            // args[0] is the executable path, so the launch URL is the first real argument.
            if (args.Length > 1)
            {
                // Without a stored key nothing is parsed at all, the legacy form included.
                var decryptionKey = new SettingsManager5().GetApplicationSetting(ApplicationSettingsEnum.EpicURLProtocolKey, null);
                if (decryptionKey != null)
                {
                    string argument = args[1];
                    // Only one trailing slash is removed before parsing.
                    if (argument.EndsWith("/"))
                    {
                        argument = argument.Substring(0, argument.Length - 1);
                    }

                    try
                    {
                        // A string that is not an absolute URI throws here and falls to the legacy
                        // catch below.
                        var uri = new Uri(argument);
                        // Only the data query value is used; ParseQueryString URL-decodes it.
                        var dataQueryParam = System.Web.HttpUtility.ParseQueryString(uri.Query)["data"];

                        if (dataQueryParam == null)
                        {
                            MessageBox.Show("Failed to receive data.");
                            return search;
                        }

                        string decryptedData = null;
                        bool ensureSuccess = Trace.Clients.Helpers.EpicDecryptionHelper.EnsureEpicDecryptionKeyIsLoaded(decryptionKey);
                        // These early returns are inside the try, so they end parsing without
                        // trying the legacy form.
                        if (!ensureSuccess)
                        {
                            MessageBox.Show("Unable to load decryption key.");
                            return search;
                        }

                        try
                        {
                            decryptedData = Trace.Clients.Helpers.EpicDecryptionHelper.Decrypt(dataQueryParam, Trace.Clients.Helpers.EpicDecryptionHelper.EpicDecryptionKey, true);
                        }
                        catch (Exception)
                        {
                            MessageBox.Show("Failed to receive data.");
                            return search;
                        }

                        // The decrypted text is itself a query string; for example "mrn=1234&x=1"
                        // sets MRN to "1234".
                        var queryParams = System.Web.HttpUtility.ParseQueryString(decryptedData);

                        if (queryParams["mrn"] != null)
                        {
                            search.MRN = queryParams["mrn"];
                        }
                        else
                        {
                            return search;
                        }
                    }
                    catch
                    {
                        // Legacy MRN - just parse the argument for MRN
                        try
                        {
                            // For example "MRN=1234" is not a valid absolute URI; splitting gives
                            // "MRN" and "1234", the first part ends with "mrn" after lowercasing,
                            // so MRN becomes "1234". Only the second piece is taken if more '='
                            // signs follow.
                            string[] parameters = argument.Split('=');
                            if (parameters.Length > 1 && parameters[0].Trim().ToLower().EndsWith("mrn"))
                            {
                                search.MRN = parameters[1].Trim();
                            }
                        }
                        catch { }
                    }
                }
            }

            return search;
        }

        /// <summary>
        /// Reads a direct child element of the settings root by name and returns defaultValue when
        /// absent; Load throws for a missing file or invalid XML.
        /// </summary>
        private static string GetSetting(string settingName, string defaultValue, string settingsPath)
        {
            System.Xml.XmlDocument settingsXmlDocument = new System.Xml.XmlDocument();
            settingsXmlDocument.Load(settingsPath);
            var node = settingsXmlDocument.SelectSingleNode("settings/" + settingName);
            if (node != null)
            {
                return node.InnerText;
            }

            return defaultValue;
        }

        #endregion
    }
}
