/*
 * Starts a Word automation instance, opens a document in it and exports it to a fixed format,
 * returning any form annotations and command URIs gathered along the way. The constructor boots
 * Word, turns off alerts and macros, and finds the Word window and process id. OpenDocument builds
 * a nested WordDocument, which opens the file while a SmoothRide from the parent watches for
 * popups. Export then optionally leaves protected view, extracts form fields, and rewrites file
 * hyperlinks, bookmarks and comments as command-URI hyperlinks before calling ExportAsFixedFormat.
 * Each document holds the parent's COM application object, so Quit must not run while a document
 * is still in use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using WebAlvetor.ABCpdf10.Internal.MSOfficeDetails;

namespace WebAlvetor.ABCpdf10.Internal
{
	/// <summary>
	/// Owns one running Word instance plus its top-level window handle and process id, both found
	/// once in the constructor.
	/// </summary>
	internal sealed class WordApplication : BaseApplication, IMSOfficeApplication
	{
        /// <summary>
        /// COM dispatcher for the Word Application object; null after Quit, which makes a second
        /// Quit a no-op.
        /// </summary>
        private DispatcherObject _app = null;
		/// <summary>
		/// Word's main window handle, used to scope the SmoothRide popup watcher to this instance.
		/// </summary>
		private IntPtr _hwnd = IntPtr.Zero;

		public WordApplication(ApplicationBootOptions bootOptions)
            : base(bootOptions)
		{
			// Boots Word through the bootstrapper using the Word executable path reported by the
			// Office install info.
			_app = new ApplicationBootstrapper("Word.Application", MSOfficeAppType.Word, MSOfficeUtils.GetOfficeInfo(MSOfficeAppType.Word).WordExe, bootOptions).Bootstrap();
            _app.SetProp("DisplayAlerts", MSOfficeValues.WdAlertLevel.wdAlertsNone);
            // The window is only shown in diagnostic mode; otherwise Word runs hidden.
            _app.SetProp("Visible", Settings.IsDiagnosticMode);
            _app.SetProp("ScreenUpdating", true);

			// Macros are force-disabled before any document is opened, so no document opened here
			// can run macros unless EnableMacros is called first.
			DisableMacros();

            // A fresh GUID caption makes this instance's window identifiable even when other Word
            // windows are open.
            string caption = Guid.NewGuid().ToString();
            _app.SetProp("Caption", caption);
			_hwnd = Helpers.FindHWndByCaptionPart(caption);
			// Quit is called before throwing so a half-started Word process does not stay running.
			if (_hwnd == IntPtr.Zero) { Quit(); throw PDFException.Create("Cannot find application window."); }

			uint pid = 0;
			// The process id comes from the window handle, so it depends on the window search
			// above having succeeded.
			SafePInvoke.GetWindowThreadProcessId(_hwnd, out pid);
			if (pid == 0) { Quit(); throw PDFException.Create("Could not determine process ID."); }
			this.Pid = (int)pid;

            Helpers.PurgeDisabledItems(MSOfficeAppType.Word);
		}

		#region IMSOfficeApplication Members

		/// <summary>
		/// Returns the application itself as the lock object, so callers serialize on this
		/// instance.
		/// </summary>
		public object SyncRoot
		{
			get { return this; }
		}

		public void EnableMacros()
		{
			this._app.SetProp("AutomationSecurity", MSOfficeValues.MsoAutomationSecurity.msoAutomationSecurityLow);
		}

		public void DisableMacros()
		{
            this._app.SetProp("AutomationSecurity", MSOfficeValues.MsoAutomationSecurity.msoAutomationSecurityForceDisable);
		}
        
        /// <summary>
        /// The timeout is passed through unchanged to the document constructor.
        /// </summary>
        public IMSOfficeDocument OpenDocument(
            string filename,
            string password,
            int timeout)
		{
            return WordDocument.CreateWordDocument(this, filename, password, timeout);
		}

		/// <summary>
		/// Passes false as the first Quit argument so Word does not save changes, then releases the
		/// dispatcher.
		/// </summary>
		public void Quit()
		{
			if (this._app != null)
			{
                this._app.Call("Quit", MSOfficeValues.False, MSOfficeValues.Missing, MSOfficeValues.Missing);
				this._app.Dispose();
				this._app = null;
			}
		}

        public bool HasOpenDocuments()
        {
            // True when Word's Documents collection holds at least one document; this dereferences
            // _app, so it throws after Quit.
            return _app.GetProp("Documents").Count > 0;
        }

		private Helpers.SmoothRide NewSmoothRide()
		{
            // Binds the popup watcher to Word and this instance's window; a new one is created for
            // each open and export.
            return NewSmoothRide(MSOfficeAppType.Word, _hwnd);
		}
		#endregion IMSOfficeApplication Members

		/// <summary>
		/// Matches the extension, including its leading dot, case-insensitively against eight Word
		/// formats, e.g. ".DOCX" is accepted and "docx" is not; a null extension throws
		/// NullReferenceException.
		/// </summary>
		public static bool CanHandleExtension(string extension)
		{
            return extension.Equals(".docx", StringComparison.OrdinalIgnoreCase) ||
                extension.Equals(".docm", StringComparison.OrdinalIgnoreCase) ||
                extension.Equals(".dotx", StringComparison.OrdinalIgnoreCase) ||
                extension.Equals(".dotm", StringComparison.OrdinalIgnoreCase) ||
                extension.Equals(".doc", StringComparison.OrdinalIgnoreCase) ||
                extension.Equals(".dot", StringComparison.OrdinalIgnoreCase) ||
                extension.Equals(".rtf", StringComparison.OrdinalIgnoreCase) ||
                extension.Equals(".odt", StringComparison.OrdinalIgnoreCase);
		}

        /// <summary>
        /// Wraps one open Word document; Dispose closes it without saving, so edits made during
        /// export stay out of the source file.
        /// </summary>
        private sealed class WordDocument : IMSOfficeDocument, IDisposable
        {
            #region types
            /// <summary>
            /// Sort key for one bookmark or comment: story type, then start position, then original
            /// index, which also records whether the item came from Bookmarks or Comments.
            /// </summary>
            private struct RangeData : IComparable<RangeData>
            {
                public enum DispatcherType
                {
                    Bookmark = 0,
                    Comment = 1,
                }

                public MSOfficeValues.WdStoryType StoryType;
                public int Start;
                public DispatcherType Type;
                public int Index;

                /// <summary>
                /// Reads StoryType and Start from the bookmark's Range or the comment's Scope;
                /// Index is set separately by the caller.
                /// </summary>
                public void SetData(DispatcherObject range, DispatcherType type)
                {
                    this.StoryType = (MSOfficeValues.WdStoryType)range.GetPropValue("StoryType");
                    this.Start = (int)range.GetPropValue("Start");
                    this.Type = type;
                }

                /// <summary>
                /// Orders by story type, then start offset, then index; the index tie-break makes
                /// the order deterministic, so at equal starts bookmarks (indexed first) come
                /// before comments.
                /// </summary>
                public int CompareTo(RangeData v)
                {
                    // sort by story type first
                    if (this.StoryType < v.StoryType) { return -1; }
                    if (this.StoryType > v.StoryType) { return 1; }

                    // sort by start
                    int sr = this.Start.CompareTo(v.Start);
                    if (sr != 0) { return sr; }

                    // when all else equal, sort by index
                    return this.Index.CompareTo(v.Index);
                }

                /// <summary>
                /// Incrementally decides whether the collected list must be sorted; needsSort is 0
                /// at first, -1 once story types have risen, -2 once they have fallen, and 1 when a
                /// sort is required.
                /// </summary>
                public void NeedsSort(ref int needsSort, RangeData v)
                {
                    if (this.StoryType < v.StoryType)
                    {
                        // A rise after a fall (state -2) switches to 1; repeated rises keep -1.
                        if (needsSort != -1) { needsSort = (needsSort == 0) ? -1 : 1; }
                    }
                    else if (this.StoryType > v.StoryType)
                    {
                        // A fall after a rise (state -1) switches to 1; repeated falls keep -2,
                        // since a one-way change of story type still keeps each story's entries
                        // adjacent.
                        if (needsSort != -2) { needsSort = (needsSort == 0) ? -2 : 1; }
                    }
                    else if (this.Start > v.Start)
                    {
                        // Within one story, a start lower than the previous one always forces a
                        // sort, e.g. starts 300 then 120.
                        needsSort = 1;
                    }
                }
            }

            /// <summary>
            /// Per story type, ranges that added hyperlinks must avoid: ForAll holds form-field
            /// ranges, ForBookmark holds those plus full field ranges and is used only for
            /// bookmarks.
            /// </summary>
            private sealed class AvoidRanges
            {
                public CommandUriAdder.AvoidRangesT ForAll;
                public CommandUriAdder.AvoidRangesT ForBookmark;
            }
            #endregion types

            #region vars
            /// <summary>
            /// Used both as the thrown message and as the marker CreateWordDocument compares
            /// against to decide on a read-only retry.
            /// </summary>
            private const string _passwordError = "Unable to open password protected document in non-read-only mode.";
            private DispatcherObject _doc = null;
            private WordApplication _parentApp = null;
            /// <summary>
            /// Set whenever a hyperlink is rewritten or added in the open document.
            /// </summary>
            private bool _tainted = false;
            #endregion vars

            #region properties
            private bool IsProtected
            {
                get
                {
                    // Any protection type other than wdNoProtection counts as protected; Export
                    // then skips form extraction and bookmark and comment marking.
                    return ((MSOfficeValues.WdProtectionType)_doc.GetPropValue("ProtectionType")) != MSOfficeValues.WdProtectionType.wdNoProtection;
                }
            }
            #endregion properties

            #region ctor, CreateWordDocument
            /// <summary>
            /// Opens first without forcing read-only; only the password error message triggers a
            /// second, read-only attempt, and if that also fails the first exception is rethrown.
            /// </summary>
            public static WordApplication.WordDocument CreateWordDocument(
                WordApplication parentApp,
                string filename,
                string password,
                int timeout)
            {
                WordApplication.WordDocument doc = null;
                try
                {
                    doc = new WordDocument(parentApp, filename, password, timeout, false);
                }
                catch (Exception e)
                {
                    if (e.Message != _passwordError) { throw; }
                    try
                    {
                        doc = new WordDocument(parentApp, filename, password, timeout, true);
                    }
                    catch
                    {
                        throw e;
                    }
                }
                return doc;
            }

            /// <summary>
            /// Opens the file through Word's Documents.Open and fails if Word returns no document
            /// or an empty FullName.
            /// </summary>
            public WordDocument(
                WordApplication parentApp,
                string filename,
                string password,
                int timeout,
                bool forceReadOnly)
            {
                _parentApp = parentApp;
                object actualName;

                DispatcherObject docs = null;
                // Read-only is the default; only Word major version 15 or later without
                // forceReadOnly asks for write mode.
                object ro = MSOfficeValues.True;
                if (!forceReadOnly && MSOfficeUtils.GetOfficeInfo(MSOfficeAppType.Word).MajorVersion >= 15)
                {
                    // when available, we try to use on open direct edit in protected view
                    ro = MSOfficeValues.False;
                }

                // Stays true from Init until Open returns; if Open throws, the finally block uses
                // DisposeWithDelay instead of Dispose.
                bool leaveOpen = false;
                Helpers.SmoothRide smoothRide = _parentApp.NewSmoothRide();

                // Requires filename to be an absolute path or URI; the Uri constructor throws on a
                // relative path.
                bool isUNC = new Uri(filename).IsUnc;
                if (isUNC)
                {
                    // Unc cause dialogs that cannot be unstuck.
                    smoothRide.IgnoreOwnedPopup = true;
                }

                try
                {
                    smoothRide.Init();

                    leaveOpen = true;
                    docs = _parentApp._app.GetProp("Documents");
                    if (docs == null) { throw PDFException.Create("Failed to get property Documents."); }
                    // The arguments follow Documents.Open's positional order, with Missing for
                    // parameters left at Word's defaults and NoEncodingDialog true to suppress
                    // that prompt.
                    _doc = docs.GetObjectCall(
                        "Open",
                        filename,
                        MSOfficeValues.False,   // ConfirmConversions
                        ro,                     // ReadOnly
                        MSOfficeValues.False,   // AddToRecentFiles
                        password ?? "10D6205B0C0C46C", // PasswordDocument
                        MSOfficeValues.Missing, // PasswordTemplate
                        MSOfficeValues.True,    // Revert
                        MSOfficeValues.Missing, // WritePasswordDocument
                        MSOfficeValues.Missing, // WritePasswordTemplate
                        MSOfficeValues.Missing, // Format
                        MSOfficeValues.Missing, // Encoding
                        MSOfficeValues.Missing, // Visible
                        MSOfficeValues.False,   // OpenAndRepair
                        MSOfficeValues.Missing, // DocumentDirection
                        MSOfficeValues.True,    // NoEncodingDialog
                        MSOfficeValues.Missing  // XMLTransform
                        );
                    actualName = (_doc != null) ? _doc.GetPropValue("FullName") : null;
                    leaveOpen = false;
                }
                catch (Exception e)
                {
                    // If the watcher saw a password popup while write mode was requested, the
                    // error is replaced by the password message so CreateWordDocument retries
                    // read-only.
                    if (smoothRide.PopupsSeen.Contains("Password") && ro == MSOfficeValues.False)
                    {
                        // We asked for write mode, it may failed because of password.
                        throw new Exception(_passwordError, e);
                    }
                    throw;
                }
                finally
                {
                    if (leaveOpen) { smoothRide.DisposeWithDelay(); }
                    else { smoothRide.Dispose(); }
                    // The Documents collection is released in every path; only the document itself
                    // is kept.
                    if (docs != null) { docs.Dispose(); }
                }

                if ((actualName == null) || string.IsNullOrEmpty(actualName.ToString()))
                {
                    // Releases any half-opened document before reporting failure, leaving _doc
                    // null so Dispose does nothing.
                    if (_doc != null) { _doc.Dispose(); _doc = null; }
                    throw PDFException.Create("Could not open document \"" + filename + "\".");
                }
            }
            #endregion ctor, CreateWordDocument

            private static bool IsUriBasedAddress(string href)
            {
                if (href == null || CommandUri.IsCommandUri(href)) { return false; }
                return href.Contains("://") || href.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase);
            }

            private static bool IsFileAddress(string href)
            {
                if (href == null || CommandUri.IsCommandUri(href)) { return false; }
                if (href.Contains(":") && !href.Contains(":\\") && !href.Contains(":/")) { return false; }
                return !IsUriBasedAddress(href);
            }

            /// <summary>
            /// Converts check box, drop-down and text-input form fields into annotations; other
            /// field types are skipped and null results are dropped.
            /// </summary>
            private List<AnnotationsWithPosition> ExtractAnnotations()
            {
                var annotations = new List<AnnotationsWithPosition>();

                foreach (DispatcherObject field in _doc.GetProp("FormFields").GetEnumerableCall())
                {
                    MSOfficeValues.WdFieldType type = (MSOfficeValues.WdFieldType)field.GetPropValue("Type");
                    switch (type)
                    {
                        case MSOfficeValues.WdFieldType.wdFieldFormCheckBox:
                        case MSOfficeValues.WdFieldType.wdFieldFormDropDown:
                        case MSOfficeValues.WdFieldType.wdFieldFormTextInput:
                            break;
                        default: continue;
                    }
                    var anno = WordHelper.AnnotationFromFormField(type, field);
                    if (anno != null) { annotations.Add(anno); }
                }

                return annotations;
            }

            /// <summary>
            /// Turns file hyperlinks, bookmarks and comments into command-URI hyperlinks inside the
            /// document and returns the collected command URIs.
            /// </summary>
            private CommandUriCollection MarkCommandUris(bool isProtected)
            {
                CommandUriCollection cUris = new CommandUriCollection();
                DispatcherObject bookmarks = null;
                DispatcherObject comments = null;
                DispatcherObject hyperlinks = null;
                DispatcherObject[] bookRangesOrComComponents = null;
                SortedList<MSOfficeValues.WdStoryType, AvoidRanges> avoidRangesDictionary = null;
                // The adder writes into cUris, so every URI it creates ends up in the returned
                // collection.
                CommandUriAdder helper = new CommandUriAdder() { CUris = cUris };

                try
                {
                    // File hyperlinks are rewritten even in protected documents; their target
                    // moves into the URI's FileLink with backslashes turned into forward slashes.
                    hyperlinks = _doc.GetProp("Hyperlinks");
                    foreach (DispatcherObject hyperlink in hyperlinks.GetEnumerableCall())
                    {
                        string fullAddress = CommandUriAdder.GetFullAddress(hyperlink);
                        if (IsFileAddress(fullAddress))
                        {
                            CommandUri cUri = cUris.Add();
                            cUri.Annotations.FileLink = fullAddress.Replace('\\', '/');
                            hyperlink.SetProp("Address", cUri.ToString());
                            // SubAddress is cleared so the link points only at the command URI.
                            hyperlink.SetProp("SubAddress", null);
                            _tainted = true;
                        }
                    }
                    hyperlinks.Dispose(); hyperlinks = null;

                    if (!isProtected)
                    {
                        bookmarks = _doc.GetProp("Bookmarks");
                        comments = _doc.GetProp("Comments");
                        // Math.Max guards against a negative Count so the array sizes below never
                        // go negative.
                        int nActBooks = Math.Max(0, bookmarks.Count);
                        int nActComms = Math.Max(0, comments.Count);

                        int nObjs = nActBooks + nActComms;
                        // Bookmarks fill the first nActBooks slots and comments the rest, so
                        // rangeData and this array stay index-aligned.
                        bookRangesOrComComponents = new DispatcherObject[nObjs];
                        RangeData[] rangeData = new RangeData[nObjs];
                        int needsSort = 0; int rangeCount = 0;
                        for (int b = 1; b <= nActBooks; b++)
                        {
                            bookRangesOrComComponents[rangeCount] = bookmarks.GetItemCall(b);
                            DispatcherObject bookmarkRange = bookRangesOrComComponents[rangeCount].GetProp("Range");
                            rangeData[rangeCount].SetData(bookmarkRange, RangeData.DispatcherType.Bookmark);
                            rangeData[rangeCount].Index = rangeCount;
                            // Each new entry is checked against the previous one only while no
                            // sort is known to be needed.
                            if (needsSort <= 0 && rangeCount > 0) { rangeData[rangeCount - 1].NeedsSort(ref needsSort, rangeData[rangeCount]); }
                            bookmarkRange.Dispose();
                            rangeCount++;
                        }
                        for (int c = 1; c <= nActComms; c++)
                        {
                            bookRangesOrComComponents[rangeCount] = comments.GetItemCall(c);
                            DispatcherObject commentRange = bookRangesOrComComponents[rangeCount].GetProp("Scope");
                            rangeData[rangeCount].SetData(commentRange, RangeData.DispatcherType.Comment);
                            rangeData[rangeCount].Index = rangeCount;
                            if (needsSort <= 0 && rangeCount > 0) { rangeData[rangeCount - 1].NeedsSort(ref needsSort, rangeData[rangeCount]); }
                            commentRange.Dispose();
                            rangeCount++;
                        }

                        // Sorts the key array and the COM object array together, keeping each
                        // object next to its RangeData.
                        if (needsSort > 0) { Array.Sort(rangeData, bookRangesOrComComponents, 0, rangeCount); }

                        if (rangeCount > 0)
                        {
                            // Pass 0 collects FormFields ranges for all hyperlinks; pass 1
                            // collects Fields via the selection and feeds only bookmarks.
                            string[] forms = new string[] { "FormFields", "Fields" };
                            bool[] moveSelection = new bool[] { false, true };
                            for (int f = 0; f < forms.Length; f++)
                            {
                                // Field ranges are only used for bookmarks, so that pass is
                                // skipped when there are none.
                                if (f == 1 && nActBooks == 0) { continue; }
                                hyperlinks = _doc.GetProp(forms[f]);
                                int formFieldCount = hyperlinks.Count;
                                // Created once, on the first collection with any items, so it
                                // stays null when the document has no form fields or fields.
                                if (avoidRangesDictionary == null && formFieldCount > 0) { avoidRangesDictionary = new SortedList<MSOfficeValues.WdStoryType, AvoidRanges>(); }
                                for (int i = 1; i <= formFieldCount; i++)
                                {
                                    DispatcherObject field = hyperlinks.GetItemCall(i);
                                    DispatcherObject range;
                                    if (f >= moveSelection.Length || !moveSelection[f])
                                    {
                                        range = field.GetProp("Range");
                                    }
                                    else
                                    {
                                        // Selecting the field and duplicating the selection range
                                        // gives a range object separate from the selection.
                                        field.Call("Select");
                                        var window = _doc.GetProp("ActiveWindow");
                                        var selection = window.GetProp("Selection");
                                        window.Dispose();
                                        var fullRange = selection.GetProp("Range");
                                        selection.Dispose();
                                        range = fullRange.GetProp("Duplicate");
                                        fullRange.Dispose();
                                    }
                                    int start = (int)range.GetPropValue("Start");
                                    int end = (int)range.GetPropValue("End");
                                    // Empty ranges, where start equals end, are released at once
                                    // and never added.
                                    if (start < end)
                                    {
                                        MSOfficeValues.WdStoryType storyType = (MSOfficeValues.WdStoryType)range.GetPropValue("StoryType");
                                        AvoidRanges avoidRanges;
                                        if (!avoidRangesDictionary.TryGetValue(storyType, out avoidRanges))
                                        {
                                            avoidRanges = new AvoidRanges();
                                            if (f == 1)
                                            {
                                                avoidRanges.ForBookmark = new CommandUriAdder.AvoidRangesT();
                                                if (avoidRanges.ForAll != null) { avoidRanges.ForBookmark.Ranges.AddRange(avoidRanges.ForAll.Ranges); }
                                            }
                                            else
                                            {
                                                avoidRanges.ForAll = new CommandUriAdder.AvoidRangesT();
                                            }
                                            avoidRangesDictionary.Add(storyType, avoidRanges);
                                        }
                                        if (f == 1)
                                        {
                                            if (avoidRanges.ForBookmark == null)
                                            {
                                                avoidRanges.ForBookmark = new CommandUriAdder.AvoidRangesT();
                                                // When the story already has form-field ranges, the
                                                // bookmark list starts as a copy of them and then
                                                // gets the field ranges.
                                                if (avoidRanges.ForAll != null) { avoidRanges.ForBookmark.Ranges.AddRange(avoidRanges.ForAll.Ranges); }
                                            }
                                            avoidRanges.ForBookmark.Ranges.Add(range);
                                        }
                                        else
                                        {
                                            avoidRanges.ForAll.Ranges.Add(range);
                                        }
                                    }
                                    else
                                    {
                                        range.Dispose();
                                    }
                                    field.Dispose();
                                }
                                hyperlinks.Dispose();
                            }
                            hyperlinks = null;
                        }

                        StringBuilder commentText = null;
                        for (int i = 0; i < rangeCount; i++)
                        {
                            DispatcherObject bookmarkOrComment = bookRangesOrComComponents[i];
                            switch (rangeData[i].Type)
                            {
                                case RangeData.DispatcherType.Bookmark:
                                    DispatcherObject bookRange = bookmarkOrComment.GetProp("Range");
                                    // The bookmark may extend only up to the next entry's start in
                                    // the same story, e.g. starts 100 and 140 give 40; otherwise
                                    // there is no limit.
                                    int avoidLength = int.MaxValue;
                                    if (i + 1 < rangeData.Length && rangeData[i + 1].StoryType == rangeData[i].StoryType) { avoidLength = rangeData[i + 1].Start - rangeData[i].Start; }
                                    if (avoidRangesDictionary != null)
                                    {
                                        avoidRangesDictionary.TryGetValue(rangeData[i].StoryType, out AvoidRanges v);
                                        // Bookmarks prefer the story's combined list and fall back
                                        // to form-field ranges only.
                                        helper.AvoidRanges = v == null ? null : v.ForBookmark ?? v.ForAll;
                                    }
                                    var cUri = helper.ToAddAsHyperlink(bookRange, false, avoidLength, CommandUri.ContentType.Bookmark);
                                    if (cUri != null)
                                    {
                                        cUri.Annotations.Bookmark = (string)bookmarkOrComment.GetPropValue("Name");
                                        // The Hyperlinks collection is fetched lazily once and
                                        // reused for every later addition.
                                        if (hyperlinks == null) { hyperlinks = _doc.GetProp("Hyperlinks"); }
                                        helper.AddHyperlink(hyperlinks, cUri);
                                        _tainted = true;
                                    }
                                    // Closed after each bookmark so the adder's state does not
                                    // carry over into the next item.
                                    helper.Close();
                                    bookRange.Dispose();
                                    continue;
                                case RangeData.DispatcherType.Comment:
                                    break;
                                default: continue;
                            }
                            // Comments anchor to their Scope, the commented text, and avoid
                            // form-field ranges only.
                            DispatcherObject comRange = bookmarkOrComment.GetProp("Scope");
                            {
                                int avoidLength = int.MaxValue;
                                if (i + 1 < rangeData.Length && rangeData[i + 1].StoryType == rangeData[i].StoryType) { avoidLength = rangeData[i + 1].Start - rangeData[i].Start; }
                                if (avoidRangesDictionary != null)
                                {
                                    avoidRangesDictionary.TryGetValue(rangeData[i].StoryType, out AvoidRanges v);
                                    helper.AvoidRanges = v == null ? null : v.ForAll;
                                }
                                var cUri = helper.ToAddAsHyperlink(comRange, false, avoidLength, CommandUri.ContentType.Comment);
                                if (cUri != null)
                                {
                                    cUri.Annotations.Comment = new Comment();
                                    cUri.Annotations.Comment.Author = (string)bookmarkOrComment.GetPropValue("Author");
                                    cUri.Annotations.Comment.Date = (DateTime)bookmarkOrComment.GetPropValue("Date");
                                    if (commentText == null) { commentText = new StringBuilder(); }
                                    else { commentText.Clear(); }
                                    // The comment's own text is rebuilt by concatenating each
                                    // paragraph's Range.Text.
                                    DispatcherObject arange = bookmarkOrComment.GetProp("Range"), paragraphs = arange.GetProp("Paragraphs");
                                    arange.Dispose();
                                    foreach (DispatcherObject d in paragraphs.GetEnumerableCall())
                                    {
                                        arange = d.GetProp("Range");
                                        commentText.Append(arange.GetPropValue("Text").ToString());
                                        arange.Dispose();
                                    }
                                    paragraphs.Dispose();
                                    cUri.Annotations.Comment.Text = commentText.ToString();
                                    if (hyperlinks == null) { hyperlinks = _doc.GetProp("Hyperlinks"); }
                                    helper.AddHyperlink(hyperlinks, cUri);
                                    _tainted = true;
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // The finally block releases every COM object gathered here, whether marking
                    // finished or threw.
                    helper.Close();
                    if (avoidRangesDictionary != null)
                    {
                        for (int i = 0; i < avoidRangesDictionary.Count; i++)
                        {
                            AvoidRanges rangesPair = avoidRangesDictionary.Values[i];
                            int nHyperRanges = rangesPair.ForAll == null ? 0 : rangesPair.ForAll.Ranges.Count;
                            for (int j = 0; j < nHyperRanges; j++) { rangesPair.ForAll.Ranges[j].Dispose(); }
                            nHyperRanges = rangesPair.ForBookmark == null ? 0 : rangesPair.ForBookmark.Ranges.Count;
                            for (int j = 0; j < nHyperRanges; j++) { rangesPair.ForBookmark.Ranges[j].Dispose(); }
                        }
                    }

                    if (bookRangesOrComComponents != null)
                    {
                        for (int i = 0; i < bookRangesOrComComponents.Length; i++)
                        {
                            if (bookRangesOrComComponents[i] != null) { bookRangesOrComComponents[i].Dispose(); }
                        }
                    }
                    if (hyperlinks != null) { hyperlinks.Dispose(); }
                    if (comments != null) { comments.Dispose(); }
                    if (bookmarks != null) { bookmarks.Dispose(); }
                }

                // Runs after all COM objects are released, calling Unite on each URI with the full
                // collection.
                foreach (var cUri in cUris) { cUri.Unite(cUris); }
                return cUris;
            }

            #region Export
            /// <summary>
            /// Runs the optional marking steps only for the Normal format, then always exports; a
            /// missing output file afterwards raises an error.
            /// </summary>
            public PostProcessInfo Export(string filename, ExportOptions options)
            {
                PostProcessInfo result = null;
                bool leaveOpen = false;
                Helpers.SmoothRide smoothRide = _parentApp.NewSmoothRide();
                try
                {
                    smoothRide.Init();
                    leaveOpen = true;
                    if (options.Format == ExportFormat.Normal)
                    {
                        try
                        {
                            // Leaves protected view when a protected window exists; any failure is
                            // ignored so export still goes ahead.
                            var protectedWindow = _parentApp._app.GetProp("ActiveProtectedViewWindow");
                            if (protectedWindow != null) { protectedWindow.Call("Edit"); }
                        }
                        catch { }
                        result = new PostProcessInfo();
                        DispatcherObject view = null;
                        object oldValue = null;
                        try
                        {
                            try
                            {
                                view = _doc.GetProp("ActiveWindow").GetProp("View");
                                oldValue = view.GetPropValue("ShowFieldCodes");
                                // Field codes are hidden unless the setting was already false, so
                                // fields export as results rather than codes.
                                if (!(oldValue is bool) || ((bool)oldValue)) { view.SetProp("ShowFieldCodes", false); }
                            }
                            catch { view = null; }

                            bool isProtected = IsProtected;
                            // Annotation and command-URI failures are swallowed; the export still
                            // runs, and the result just lacks that data.
                            try { if (options.AddForms && !isProtected) { result.Annotations = ExtractAnnotations(); } }
                            catch (Exception) { }
                            try { if (_parentApp.Settings.UseCommandUris) { result.CommandUris = MarkCommandUris(isProtected); } }
                            catch (Exception) { }
                        }
                        finally
                        {
                            if (view != null)
                            {
                                // Restores the old setting only when it was changed above.
                                if (!(oldValue is bool) || ((bool)oldValue)) { try { view.SetProp("ShowFieldCodes", oldValue); } catch { } }
                            }
                        }
                    }
                    // Exports the whole document; DocStructureTags is always true while the
                    // format, optimization, item, bookmarks and PDF/A flag come from the options.
                    _doc.Call("ExportAsFixedFormat",
                        filename,
                        options.WordFormat,
                        false,          // OpenAfterExport
                        options.WordOptimizeFor,
                        MSOfficeValues.WdExportRange.wdExportAllDocument,
                        0,              // From
                        0,              // To
                        options.WordItem,
                        false,          // IncludeDocProps
                        false,          // KeepIRM (permissions)
                        options.WordCreateBookmarks,
                        true,           // DocStructureTags
                        false,          // BitmapMissingFonts
                        options.MakeIso19005_1,
                        MSOfficeValues.Missing // FixedFormatExtClassPtr
                        );
                    // Reached only when the export call returned; otherwise the watcher is
                    // disposed with a delay.
                    leaveOpen = false;
                }
                finally
                {
                    if (leaveOpen) { smoothRide.DisposeWithDelay(); }
                    else { smoothRide.Dispose(); }
                }

                // Success is judged by the output file existing, not by the export call returning.
                if (!File.Exists(filename)) { throw PDFException.Create("Could not export to fixed format."); }
                return result;
            }
            #endregion Export

            public void Dispose()
            {
                if (_doc != null)
                {
                    // Closes without saving, so hyperlinks and other edits made during Export are
                    // discarded; later calls are no-ops.
                    _doc.Call("Close", MSOfficeValues.False, MSOfficeValues.Missing, MSOfficeValues.Missing);
                    _doc = null;
                }
            }
        }
	}
}
