/*
 * Starts an Office application for COM automation, and turns Word form fields into positioned
 * annotations. ApplicationBootstrapper either creates the object directly from its prog id, or
 * launches the executable on a fresh temp file and polls the running object table until that file
 * shows up, then returns the Parent of the matching object. Settings snapshots its static defaults
 * into each instance. EnvironmentDiagnostics supplies the session and profile checks that pick the
 * launch path and shape error messages. WordHelper builds check box, drop-down and text
 * annotations, all placed through DetermineRangeRect.
 */
namespace WebAlvetor.ABCpdf11.Internal.MSOfficeDetails {
    using System.Collections.Generic;
    using System.IO;
    using System;
    using System.Runtime.InteropServices.ComTypes;

    internal sealed class ApplicationBootstrapper {
        private string _progId;
        private MSOfficeAppType _app;
        private string _exeLocation;
        private ApplicationBootOptions _bootOptions;

        public ApplicationBootstrapper(string progId, MSOfficeAppType app, string exeLocation, ApplicationBootOptions bootOptions) {
            _progId = progId;
            _app = app;
            _exeLocation = exeLocation;
            _bootOptions = bootOptions;
        }

        /// <summary>
        /// Boot runs through ClassicAspLiberator.Run. A failure in session zero with no user
        /// profile loaded is wrapped in a PDFException that adds a hint. Any other failure is
        /// rethrown with `throw;`, which keeps the original stack trace.
        /// </summary>
        public DispatcherObject Bootstrap() {
            try {
                return WebAlvetor.TaskGarden.Core.ClassicAspLiberator.Run(Boot);
            } catch (Exception ex) {
                if (EnvironmentDiagnostics.IsInSessionZero && !EnvironmentDiagnostics.HasLoadUserProfile) {
                    throw PDFException.Create("Failed to bootstrap MSOffice application. Please try enabling Load User Profile.\r\n" + ex.Message, ex);
                }
                throw;
            }
        }

        private static string NormalizePath(string path) {
            return new FileInfo(path).FullName;
        }

        private static string StartProcessWithNewTempFile(System.Diagnostics.Process process, MSOfficeAppType app) {
            // A random name in the temp folder makes the path unique to this launch, so a running
            // object table entry naming it must come from the process started here.
            var path = Path.Combine(Path.GetTempPath(), Path.ChangeExtension(Path.GetRandomFileName(), ".txt"));
            process.StartInfo.Arguments = "/Automation -Embedding \"" + path + "\"";
            // The file is written before process.Start so it already exists when the application
            // opens the path passed in Arguments.
            File.WriteAllText(path, "NTT - Nice Temporary Text");

            Helpers.PurgeDisabledItems(app);

            process.Start();
            return path;
        }

        private DispatcherObject Boot() {
            if (_bootOptions.Settings.ForceRotLaunching || (!_bootOptions.PreferDCOMLaunch && EnvironmentDiagnostics.IsInSessionZero && EnvironmentDiagnostics.HasLoadUserProfile)) {
                int timeout = _bootOptions.Timeout;
                // The timeout is in milliseconds. With 0 the table is still checked once before
                // the loop breaks. With 250, checks happen at 0, 100, 200 and 300 ms, and the loop
                // breaks after the fourth.
                if (timeout < 0) {
                    throw new ArgumentException("Timeout is negative.", "Timeout");
                }

                DispatcherObject value = null;
                string path = null;
                System.Diagnostics.Process process = null;
                try {
                    process = new System.Diagnostics.Process();
                    process.StartInfo.FileName = _exeLocation;

                    path = StartProcessWithNewTempFile(process, _app);

                    try {
                        string normalizedPath = null;
                        int totalTimeWaited = 0;
                        // If the launched process exits before registering, the loop ends and
                        // control falls through to the TimeoutException.
                        while (!process.HasExited) {
                            value = BootUsingRot(path, ref normalizedPath);
                            if (value != null) {
                                return value;
                            }
                            if (totalTimeWaited >= timeout) {
                                break;
                            }
                            // Capping the step at int.MaxValue - totalTimeWaited keeps the running
                            // total from overflowing. For example, a total of int.MaxValue - 50
                            // gives a final step of 50.
                            int timeToWaitNext = Math.Min(100, int.MaxValue - totalTimeWaited);
                            System.Threading.Thread.Sleep(timeToWaitNext);
                            totalTimeWaited += timeToWaitNext;
                        }
                    } catch (System.Runtime.InteropServices.COMException comException) {
                        // Only this one HRESULT becomes a PDFException with guidance. Every other
                        // COMException is rethrown unchanged.
                        if (comException.ErrorCode == unchecked((int)0x8001010A)) {
                            var accessDeniedMessage = "Please mark all files in \"%AppData%\\Microsoft\\Document Building Blocks\" as read-only.";
                            try {
                                // If expansion fails, the message keeps its literal %AppData%
                                // text.
                                accessDeniedMessage = SafeUtils.ExpandEnvironmentVariables("AppData", accessDeniedMessage);
                            } catch {}
                            throw PDFException.Create(accessDeniedMessage, comException);
                        }
                        throw;
                    }
                } finally {
                    if (process != null) {
                        // The process is killed only when no object was obtained. After a
                        // successful return it keeps running, because the returned application
                        // object lives in it.
                        if (value == null) {
                            try {
                                if (!process.HasExited) {
                                    process.Kill();
                                }
                            } catch { }
                        }
                        process.Dispose();
                    }
                    // The temp file is deleted on every exit path, and delete errors are ignored.
                    if (path != null) {
                        try {
                            File.Delete(path);
                        } catch { }
                    }
                }

                // Reached when the timeout elapses or the process exits without the file appearing
                // in the table.
                throw new TimeoutException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Failed to start MSOffice application within timeout ({0} milliseconds).", timeout));
            } else {
                return new DispatcherObject(_progId);
            }
        }

        /// <summary>
        /// One poll walks every registered moniker and compares each file display name, by full
        /// path, with the launch file. normalizedPath is passed by ref so the caller's loop
        /// normalizes the temp path only once across all polls. Returning null tells the caller to
        /// wait and retry.
        /// </summary>
        private static DispatcherObject BootUsingRot(string path, ref string normalizedPath) {
            IBindCtx bindCtx = null;

            IRunningObjectTable outTable = null;
            IEnumMoniker outEnumMoniker = null;
            // The single slot is reused for each Next call. Whatever it holds is the moniker still
            // owned, so the finally block releases it after a return or an exception.
            var rm = new IMoniker[1];
            try {
                int hr = SafePInvoke.CreateBindCtx(0, out bindCtx);
                if (HResult.Failed(hr)) {
                    throw new System.Runtime.InteropServices.COMException("Failed to create bind context.", hr);
                }

                bindCtx.GetRunningObjectTable(out outTable);
                outTable.EnumRunning(out outEnumMoniker);
                while (outEnumMoniker.Next(1, rm, IntPtr.Zero) == HResult.S_OK) {
                    var ele = rm[0];
                    // A null moniker ends the enumeration, just as a non-S_OK result from Next
                    // does.
                    if (ele == null) {
                        break;
                    }

                    string ppszDisplayName;
                    ele.GetDisplayName(bindCtx, null, out ppszDisplayName);

                    // Display names that are not existing files, such as non-file monikers, are
                    // dropped without being normalized.
                    if (!File.Exists(ppszDisplayName)) {
                        ppszDisplayName = null;
                    } else {
                        if (normalizedPath == null) {
                            normalizedPath = NormalizePath(path);
                        }
                        if (NormalizePath(ppszDisplayName) != normalizedPath) {
                            ppszDisplayName = null;
                        }
                    }

                    if (ppszDisplayName != null) {
                        object name;
                        outTable.GetObject(ele, out name);
                        // If the object is not a dispatch object, the whole poll returns null
                        // instead of moving on to the next moniker.
                        using (var dispatcherObject = DispatcherObject.FromValue(name)) {
                            if (dispatcherObject == null) {
                                return null;
                            }
                            // Parent is read before Close so the application survives while the
                            // document it opened is shut. The using block then disposes only the
                            // document wrapper.
                            var parent = dispatcherObject.GetProp("Parent");
                            dispatcherObject.Call("Close", MSOfficeValues.False, MSOfficeValues.Missing, MSOfficeValues.Missing);
                            return parent;
                        }
                    }

                    // Clearing the slot before releasing stops the finally block from releasing
                    // the same moniker again.
                    rm[0] = null;
                    SafeUtils.Marshal_ReleaseComObject(ele);
                }
            } finally {
                if (rm[0] != null) {
                    SafeUtils.Marshal_ReleaseComObject(rm[0]);
                }
                if (outEnumMoniker != null) {
                    SafeUtils.Marshal_ReleaseComObject(outEnumMoniker);
                }
                if (outTable != null) {
                    SafeUtils.Marshal_ReleaseComObject(outTable);
                }
                if (bindCtx != null) {
                    SafeUtils.Marshal_ReleaseComObject(bindCtx);
                }
            }

            return null;
        }
    }

    /// <summary>
    /// The public statics are process-wide defaults. Each instance copies them when it is
    /// constructed, so later changes to the statics do not affect existing instances. The values
    /// are reachable only through the ISettings interface.
    /// </summary>
    internal sealed class Settings : ISettings {
        public static bool PreferDCOMLaunch = false;
        public static bool UseCommandUris = true;
        public static bool IsDiagnosticMode = false;
        public static bool ForceRotLaunching = false;

        private bool _preferDCOMLaunch = PreferDCOMLaunch;
        private bool _useCommandUris = UseCommandUris;
        private bool _isDiagnosticMode = IsDiagnosticMode;
        private bool _forceRotLaunching = ForceRotLaunching;

        bool ISettings.PreferDCOMLaunch {
            get { return _preferDCOMLaunch; }
            set { _preferDCOMLaunch = value; }
        }

        bool ISettings.UseCommandUris {
            get { return _useCommandUris; }
            set { _useCommandUris = value; }
        }

        bool ISettings.IsDiagnosticMode {
            get { return _isDiagnosticMode; }
            set { _isDiagnosticMode = value; }
        }

        bool ISettings.ForceRotLaunching {
            get { return _forceRotLaunching; }
            set { _forceRotLaunching = value; }
        }
    }

    internal static class EnvironmentDiagnostics {
        public static bool IsInSessionZero {
            get {
                // Session 0 is the non-interactive Windows services session.
                return System.Diagnostics.Process.GetCurrentProcess().SessionId == 0;
            }
        }

        public static bool HasLoadUserProfile {
            get {
                // A profile counts as loaded unless UserProfile contains "SYSTEMPROFILE", compared
                // case-insensitively. A missing variable also counts as loaded.
                var userProfiles = SafeUtils.GetEnvironmentVariable("UserProfile");
                return userProfiles == null || userProfiles.IndexOf("SYSTEMPROFILE", StringComparison.OrdinalIgnoreCase) < 0;
            }
        }
    }

    internal static class WordHelper {
        /// <summary>
        /// Builds a check box annotation from the field's name and checked state. Its rectangle and
        /// page come from the field's Range.
        /// </summary>
        private static AnnotationsWithPosition AnnotationFromFormFieldCheckBox(DispatcherObject field) {
            var ret = new AnnotationsWithPosition();
            ret.CheckBox = new CheckBox();
            ret.CheckBox.Name = (string)field.GetPropValue("Name");
            ret.CheckBox.IsChecked = (bool)field.GetProp("CheckBox").GetPropValue("Value");

            // Otherwise it gets drawn twice - once by the annotation, once by the internal drawing machinery.
            if (ret.CheckBox.IsChecked) {
                field.GetProp("CheckBox").SetProp("Value", false);
            }

            var range = field.GetProp("Range");
            ret.Rect = DetermineRangeRect(range);
            ret.PageNumber = GetRangePageNumber(range);
            return ret;
        }

        private static AnnotationsWithPosition AnnotationFromFormFieldDropDown(DispatcherObject field) {
            var ret = new AnnotationsWithPosition();
            ret.DropDownList = new DropDownList();
            ret.DropDownList.Name = (string)field.GetPropValue("Name");
            // Each list entry's name is used as both key and value of the drop-down entry.
            foreach (DispatcherObject entryValue in field.GetProp("DropDown").GetProp("ListEntries").GetEnumerableCall()) {
                string entry = (string)entryValue.GetPropValue("Name");
                ret.DropDownList.Entries.Add(new KeyValuePair<string, string>(entry, entry));
            }

            var range = field.GetProp("Range");
            // The font size of the field's range becomes the drop-down's font size.
            ret.DropDownList.FontSize = (float)range.GetProp("Font").GetPropValue("Size");
            ret.Rect = DetermineRangeRect(range);
            ret.PageNumber = GetRangePageNumber(range);
            return ret;
        }

        /// <summary>
        /// Returns true for an empty string. Null is never passed here, because the caller checks
        /// for it first.
        /// </summary>
        private static bool IsTextAllWhiteSpaceOrEmpty(string text) {
            foreach (char ch in text) {
                if (!char.IsWhiteSpace(ch)) {
                    return false;
                }
            }
            return true;
        }

        private static AnnotationsWithPosition AnnotationFromFormFieldText(DispatcherObject field) {
            var ret = new AnnotationsWithPosition();

            var range = field.GetProp("Range");
            var value = (string)range.GetPropValue("Text");
            // Only blank text fields, whose text is null, empty or all whitespace, become
            // annotations. A field with real content returns null.
            if (value != null && !IsTextAllWhiteSpaceOrEmpty(value)) {
                return null;
            }

            ret.TextField = new TextField();
            ret.TextField.Name = (string)field.GetPropValue("Name");
            ret.TextField.FontSize = (float)range.GetProp("Font").GetPropValue("Size");
            ret.TextField.Value = string.Empty;
            ret.Rect = DetermineRangeRect(range);
            ret.PageNumber = GetRangePageNumber(range);
            return ret;
        }

        /// <summary>
        /// Dispatches on the Word field type. Any type other than check box, drop-down or text
        /// input yields null.
        /// </summary>
        public static AnnotationsWithPosition AnnotationFromFormField(MSOfficeValues.WdFieldType type, DispatcherObject field) {
            if (type == MSOfficeValues.WdFieldType.wdFieldFormCheckBox) {
                return AnnotationFromFormFieldCheckBox(field);
            } else if (type == MSOfficeValues.WdFieldType.wdFieldFormDropDown) {
                return AnnotationFromFormFieldDropDown(field);
            } else if (type == MSOfficeValues.WdFieldType.wdFieldFormTextInput) {
                return AnnotationFromFormFieldText(field);
            }
            return null;
        }

        public static float GetRangeLeft(DispatcherObject range) {
            // Reads the page-relative horizontal position through Word's Information property.
            // DetermineRangeRect also calls it on the selection to find the right edge.
            return (float)range.GetPropValue("Information", MSOfficeValues.WdInformation.wdHorizontalPositionRelativeToPage);
        }

        private static float GetRangeTop(DispatcherObject range) {
            return (float)range.GetPropValue("Information", MSOfficeValues.WdInformation.wdVerticalPositionRelativeToPage);
        }

        private static bool IsWithinTable(DispatcherObject range) {
            return (bool)range.GetPropValue("Information", MSOfficeValues.WdInformation.wdWithInTable);
        }

        public static int GetRangePageNumber(DispatcherObject range) {
            return (int)range.GetPropValue("Information", MSOfficeValues.WdInformation.wdActiveEndPageNumber);
        }

        /// <summary>
        /// Left and top come from the start of the range. Height is estimated as font size times
        /// 1.23, so a 10 pt font gives 12.3. The right edge is found by selecting the range and
        /// collapsing the selection to its end, which changes the document's current selection. A
        /// null result is stored as the annotation's Rect by the callers.
        /// </summary>
        public static Rect DetermineRangeRect(DispatcherObject range) {
            var left = GetRangeLeft(range);
            var top = GetRangeTop(range);
            var height = (float)range.GetProp("Font").GetPropValue("Size") * 1.23f;

            var doc = range.GetProp("Document");
            var app = doc.GetProp("Application");
            var pageSetup = doc.GetProp("PageSetup");
            var pageHeight = (float)pageSetup.GetPropValue("PageHeight");
            range.Call("Select");
            var selection = app.GetProp("Selection");
            selection.Call("EndOf", MSOfficeValues.WdUnits.wdCharacter, MSOfficeValues.WdMovementType.wdMove);
            var right = GetRangeLeft(selection);
            // An end that lies left of the start means the range wraps onto another line. In that
            // case the right edge becomes the page width minus the right margin, for example 612 -
            // 72 = 540. If that is still left of the start, no rectangle is returned.
            if (right < left) {
                var pageRight = (float)pageSetup.GetPropValue("PageWidth") - (float)pageSetup.GetPropValue("RightMargin");
                right = pageRight;
                if (right < left) {
                    return null;
                }
            }
            var width = right - left;
            return new Rect(left, top, width, height);
        }
    }
}
