/*
 * Drives a Word instance through automation to open documents and export them to PDF or another
 * fixed format. The outer class starts Word, turns off alerts and macros, and finds Word's window
 * handle and process id through a unique caption. The nested document class opens a file while a
 * SmoothRide watches for popups, and retries read-only when it sees a password error. Before a PDF
 * export it may collect form-field annotations and rewrite file hyperlinks, bookmarks and comments
 * as command URIs. It then calls ExportAsFixedFormat and checks that the output file exists.
 */
using System.IO;
using System.Text;
using WebAlvetor.ABCpdf11.Internal.MSOfficeDetails;

namespace WebAlvetor.ABCpdf11.Internal
{
    /// <summary>
    /// An application wrapper that understands Word Files.
    /// </summary>
    internal sealed class WordApplication : BaseApplication, IMSOfficeApplication
    {
        /// <summary>
        /// Word automation object; Quit sets it to null, and members that use it must not be called
        /// after that.
        /// </summary>
        private MSOfficeDetails.DispatcherObject _app;
        /// <summary>
        /// Word's main window handle, found by caption in the constructor and given to each
        /// SmoothRide made for this application.
        /// </summary>
        private System.IntPtr _hwnd;

        /// <summary>
        /// Initializes a new instance of the <see cref="WordApplication"/> class.
        /// </summary>
        public WordApplication(ApplicationBootOptions bootOptions)
            : base(bootOptions)
        {
            // Bootstrap returns the dispatcher for a Word application started with the given boot
            // options, and every later step in this constructor depends on it.
            _app = new ApplicationBootstrapper("Word.Application", MSOfficeAppType.Word, MSOfficeUtils.GetOfficeInfo(MSOfficeAppType.Word).WordExe, bootOptions).Bootstrap();

            // Let's turn off the annoying message boxes.
            _app.SetProp("DisplayAlerts", MSOfficeValues.WdAlertLevel.wdAlertsNone);
            // The window is shown only in diagnostic mode, while screen updating stays on either
            // way.
            _app.SetProp("Visible", Settings.IsDiagnosticMode);

            _app.SetProp("ScreenUpdating", true);

            // Macros are force-disabled from the start; EnableMacros is the only member here that
            // lowers this level again.
            DisableMacros();

            // A fresh GUID caption makes the window title unique, so FindHWndByCaptionPart can
            // pick out this Word instance when others are running too.
            string caption = System.Guid.NewGuid().ToString();
            _app.SetProp("Caption", caption);
            _hwnd = Helpers.FindHWndByCaptionPart(caption);
            if (_hwnd == System.IntPtr.Zero)
            {
                // Word is told to quit before the exception is thrown, so the instance that was
                // just started is not left running untracked.
                Quit();
                throw PDFException.Create("Cannot find application window.");
            }
            System.UInt32 processId = 0;
            // The process id comes from the thread that owns the window; zero means the lookup
            // failed, and Pid is set only when it succeeded.
            SafePInvoke.GetWindowThreadProcessId(_hwnd, out processId);

            if (processId == 0)
            {
                Quit();
                throw PDFException.Create("Could not determine process ID.");
            }
            this.Pid = (int)processId;
            
            Helpers.PurgeDisabledItems(MSOfficeAppType.Word);
        }

        #region IMSOfficeApplication Members

        /// <summary>
        /// Returns the application itself, so callers that lock on SyncRoot serialize all their
        /// work on this one Word instance.
        /// </summary>
        public object SyncRoot
        {
            get { return this; }
        }

        /// <summary>
        /// Lowers automation security so macros in documents opened afterwards can run;
        /// DisableMacros restores the forced-disabled level that the constructor sets.
        /// </summary>
        public void EnableMacros()
        {
            _app.SetProp("AutomationSecurity", MSOfficeValues.MsoAutomationSecurity.msoAutomationSecurityLow);
        }

        public void DisableMacros()
        {
            _app.SetProp("AutomationSecurity", MSOfficeValues.MsoAutomationSecurity.msoAutomationSecurityForceDisable);
        }

        public IMSOfficeDocument OpenDocument(string filename, string password, int timeout)
        {
            return WordDocument.CreateWordDocument(this, filename, password, timeout);
        }

        /// <summary>
        /// Passes false for Word's SaveChanges argument, so open documents are not saved. After the
        /// first call _app is null, and any later call does nothing.
        /// </summary>
        public void Quit()
        {
            if (_app != null)
            {
                _app.Call("Quit", MSOfficeValues.False, MSOfficeValues.Missing, MSOfficeValues.Missing);
                _app.Dispose();
                _app = null;
            }
        }

        /// <summary>
        /// Counts the documents still open in Word; this throws if called after Quit, because _app
        /// is then null.
        /// </summary>
        public bool HasOpenDocuments()
        {
            return _app.GetProp("Documents").Count > 0;
        }

        #endregion

        /// <summary>
        /// Every SmoothRide made for this application targets the window handle found when it was
        /// constructed.
        /// </summary>
        private Helpers.SmoothRide NewSmoothRide()
        {
            return NewSmoothRide(MSOfficeAppType.Word, _hwnd);
        }

        /// <summary>
        /// Returns true if the file extension is one that Word can open.
        /// </summary>
        public static bool CanHandleExtension(string extension)
        {
            return extension.Equals(".docx", System.StringComparison.OrdinalIgnoreCase)
                || extension.Equals(".docm", System.StringComparison.OrdinalIgnoreCase)
                || extension.Equals(".dotx", System.StringComparison.OrdinalIgnoreCase)
                || extension.Equals(".dotm", System.StringComparison.OrdinalIgnoreCase)
                || extension.Equals(".doc", System.StringComparison.OrdinalIgnoreCase)
                || extension.Equals(".dot", System.StringComparison.OrdinalIgnoreCase)
                || extension.Equals(".rtf", System.StringComparison.OrdinalIgnoreCase)
                || extension.Equals(".odt", System.StringComparison.OrdinalIgnoreCase)
                || extension.Equals(".wpd", System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// This class represents an instance of a document open in an
        /// instance of Word.
        /// </summary>
        private sealed class WordDocument : IMSOfficeDocument, System.IDisposable
        {
            #region Nested type: RangeData

            /// <summary>
            /// Sort key for one bookmark or comment: its story type, its start position, its kind,
            /// and its slot in the parallel dispatcher array.
            /// </summary>
            private struct RangeData : System.IComparable<RangeData>
            {
                public MSOfficeValues.WdStoryType StoryType;
                public int Start;
                public DispatcherType Type;
                public int Index;

                /// <summary>
                /// Reads StoryType and Start from a Word range; the caller assigns Index
                /// separately.
                /// </summary>
                public void SetData(MSOfficeDetails.DispatcherObject range, DispatcherType type)
                {
                    StoryType = (MSOfficeValues.WdStoryType)range.GetPropValue("StoryType");
                    Start = (int)range.GetPropValue("Start");
                    Type = type;
                }

                /// <summary>
                /// Orders by story type, then by start position, then by original index. The index
                /// tie-break keeps entries at the same position in collection order, so a bookmark
                /// stays ahead of a comment that starts at the same place.
                /// </summary>
                public int CompareTo(RangeData v)
                {
                    if (StoryType < v.StoryType) return -1;
                    if (StoryType > v.StoryType) return 1;
                    int cmp = Start.CompareTo(v.Start);
                    if (cmp != 0) return cmp;
                    return Index.CompareTo(v.Index);
                }

                /// <summary>
                /// Tracks, pair by pair, whether entries are already grouped. needsSort starts at
                /// 0, becomes -1 at the first rise in story type or -2 at the first fall, and
                /// becomes 1 when the direction flips or Start goes backwards within a story. For
                /// example, story types 1,1,2 with rising starts end at -1, while 1,2,1 ends at 1.
                /// </summary>
                public void NeedsSort(ref int needsSort, RangeData v)
                {
                    if (StoryType < v.StoryType)
                    {
                        if (needsSort != -1) needsSort = needsSort == 0 ? -1 : 1;
                    }
                    else if (StoryType > v.StoryType)
                    {
                        if (needsSort != -2) needsSort = needsSort == 0 ? -2 : 1;
                    }
                    else if (Start > v.Start)
                    {
                        needsSort = 1;
                    }
                }

                /// <summary>
                /// The two valid dispatcher types
                /// </summary>
                public enum DispatcherType
                {
                    /// <summary>
                    /// Bookmark
                    /// </summary>
                    Bookmark = 0,
                    /// <summary>
                    /// Comment
                    /// </summary>
                    Comment = 1,
                }
            }

            #endregion

            #region Nested type: AvoidRanges

            /// <summary>
            /// Per-story ranges that new links must avoid. ForAll holds the non-empty form field
            /// ranges. ForBookmark holds those ranges plus the non-empty field ranges and is used
            /// only for bookmarks.
            /// </summary>
            private sealed class AvoidRanges
            {
                public CommandUriAdder.AvoidRangesT ForAll;
                public CommandUriAdder.AvoidRangesT ForBookmark;
            }

            #endregion

            /// <summary>
            /// The open Word document; it is null after Dispose, or when opening fails.
            /// </summary>
            private MSOfficeDetails.DispatcherObject _doc;
            private WordApplication _parentApp;
            /// <summary>
            /// Set whenever MarkCommandUris changes hyperlinks in the open document.
            /// </summary>
            private bool _tainted;
            /// <summary>
            /// CreateWordDocument compares exception messages with this text exactly to decide
            /// whether to retry read-only.
            /// </summary>
            private const string _passwordError = "Unable to open password protected document in non-read-only mode.";

            /// <summary>
            /// Queries Word on each access and is true for any protection type other than none.
            /// </summary>
            private bool IsProtected
            {
                get
                {
                    return (MSOfficeValues.WdProtectionType.wdNoProtection != (MSOfficeValues.WdProtectionType)_doc.GetPropValue("ProtectionType"));
                }
            }

            /// <summary>
            /// This is the only valid way to create WordDocuments (call this
            /// from the Application)
            /// </summary>
            /// <param name="parentApp"></param>
            /// <param name="filename"></param>
            /// <param name="password"></param>
            /// <param name="timeout"></param>
            /// <returns></returns>
            public static WordDocument CreateWordDocument(WordApplication parentApp, string filename, string password, int timeout)
            {
                WordDocument result = null;
                // First tries to open with write access where allowed. Only the exact password
                // message from the constructor leads to a second, read-only attempt. If that
                // attempt also fails, the first exception is thrown, so the caller sees the
                // password error and any other failure propagates unchanged.
                try
                {
                    result = new WordDocument(parentApp, filename, password, timeout, false);
                }
                catch (System.Exception ex)
                {
                    if (ex.Message != _passwordError) throw;
                    try
                    {
                        result = new WordDocument(parentApp, filename, password, timeout, true);
                    }
                    catch
                    {
                        throw ex;
                    }
                }
                return result;                
            }

            /// <summary>
            /// Opens filename in the parent's Word instance and throws a PDFException when Word
            /// returns no document, or a document whose full name is empty.
            /// </summary>
            public WordDocument(WordApplication parentApp, string filename, string password, int timeout, bool forceReadOnly)
            { 
                _parentApp = parentApp;

                DispatcherObject docs = null;                
                object resultObj;

                // Read-only is the default; write access is asked for only on Word major version
                // 15 or later, and only when the caller did not force read-only.
                object readOnly = MSOfficeValues.True;
                if (!forceReadOnly && MSOfficeUtils.GetOfficeInfo(MSOfficeAppType.Word).MajorVersion >= 15)
                    readOnly = MSOfficeValues.False;

                bool delayDispose = false;
                Helpers.SmoothRide smoothRide = _parentApp.NewSmoothRide();
                // filename must be an absolute path or URI here, because the System.Uri
                // constructor throws on a relative string.
                if (new System.Uri(filename).IsUnc) smoothRide.IgnoreOwnedPopup = true; // if file is on network, don't worry about ownedpopup
                try
                {
                    smoothRide.Init();
                    // From here until the open finishes, an exception leaves delayDispose true, so
                    // the finally block calls DisposeWithDelay instead of Dispose.
                    delayDispose = true;
                    docs = _parentApp._app.GetProp("Documents");
                    // A null password is replaced by a fixed non-empty string, so Word always
                    // receives an explicit PasswordDocument value; the Documents collection is
                    // released in the finally block whether or not Open succeeds.
                    if (docs == null) throw PDFException.Create("Failed to get property Documents.");
                    // Will throw an exception if arguments are wrong.
                    _doc = docs.GetObjectCall("Open",
                        filename,
                        MSOfficeValues.False,             // Confirm Conversions
                        readOnly,                         // ReadOnly
                        MSOfficeValues.False,             // AddToRecentFiles
                        password ?? "10D6205B0C0C46C",    //  PasswordDocument
                        MSOfficeValues.Missing,           // PasswordTemplate
                        MSOfficeValues.True,              // Revert
                        MSOfficeValues.Missing,           // WritePasswordDocument
                        MSOfficeValues.Missing,           // WritePasswordTemplate 
                        MSOfficeValues.Missing,           // Format
                        MSOfficeValues.Missing,           // Encoding
                        MSOfficeValues.False,             // Visible
                        MSOfficeValues.Missing,           // OpenAndRepair
                        MSOfficeValues.True,              // DocumentDirection
                        MSOfficeValues.Missing);          // NoEncodingDialog

                    // Because the document opening can fail
                    resultObj = (_doc == null) ?
                       null : _doc.GetPropValue("FullName");
                    // Reached only when both Open and the FullName read returned without throwing.
                    delayDispose = false;
                }
                catch (System.Exception ex)
                {
                    // A password popup during a write-access open is rethrown with the fixed
                    // password message, which makes CreateWordDocument retry read-only. The
                    // comparison is by reference, and it holds because readOnly was assigned
                    // MSOfficeValues.False directly.
                    if (smoothRide.PopupsSeen.Contains("Password") && readOnly == MSOfficeValues.False)
                        throw new System.Exception(_passwordError, ex);
                    throw;
                }
                finally
                {
                    if (delayDispose) smoothRide.DisposeWithDelay();
                    else smoothRide.Dispose();
                    if (docs != null) docs.Dispose();
                }

                // A missing or empty FullName counts as failure: the partly opened document is
                // released and a PDFException naming the file is thrown.
                if (resultObj == null || string.IsNullOrEmpty(resultObj.ToString()))
                {
                    if (_doc != null)
                    {
                        _doc.Dispose();
                        _doc = null;
                    }
                    throw PDFException.Create("Could not open document \"" + filename + "\".");
                }
            }

            /// <summary>
            /// return true if the href *looks* like a valid address, and not a command uri
            /// </summary>
            /// <param name="href"></param>
            /// <returns></returns>
            private static bool IsUriBasedAddress(string href)
            {
                // ":" is used because there needs to be a protocol. In most cases it's "://".
                // (there are a few protocols like "mailto:" that don't have the double slash).
                if (href == null || CommandUri.IsCommandUri(href)) return false;
                // typically would be something like http://
                return href.Contains("://") || href.StartsWith("mailto:", System.StringComparison.OrdinalIgnoreCase);
            }

            private static bool IsFileAddress(string href)
            {
                if (href == null || CommandUri.IsCommandUri(href)) return false;
                // On Windows and Mac - there could be character like
                // ":\" or ":/" - colon followed by slash or backslash.
                // On Unix aka Linux aka Android it is easier. Just check for an actual colon
                if (href.Contains(":") && !href.Contains(":\\") && !href.Contains(":/")) return false;
                return !IsUriBasedAddress(href);
            }

            /// <summary>
            /// Collects annotations for check boxes, text inputs and drop-downs only, in the order
            /// Word lists its form fields. Other field types are skipped, and a null result from
            /// WordHelper is dropped.
            /// </summary>
            private System.Collections.Generic.List<AnnotationsWithPosition> ExtractAnnotations()
            {
                var list = new System.Collections.Generic.List<AnnotationsWithPosition>();
                foreach (var field in _doc.GetProp("FormFields").GetEnumerableCall())
                {
                    var type = (MSOfficeValues.WdFieldType)field.GetPropValue("Type");
                    switch (type)
                    {
                        case MSOfficeValues.WdFieldType.wdFieldFormCheckBox:
                        case MSOfficeValues.WdFieldType.wdFieldFormTextInput:
                        case MSOfficeValues.WdFieldType.wdFieldFormDropDown:
                            break;
                        default:
                            continue;
                    }
                    var withPosition = WordHelper.AnnotationFromFormField(type, field);
                    if (withPosition != null)
                        list.Add(withPosition);
                }
                return list;
            }

            /// <summary>
            /// Rewrites parts of the open document as command URIs and returns them: file
            /// hyperlinks always, and for unprotected documents also bookmarks and comments, which
            /// become new hyperlinks placed around form fields and fields. Temporary references are
            /// held in locals so the finally block can release them if any step throws.
            /// </summary>
            private CommandUriCollection MarkCommandUris(bool isProtected)
            {
                var commandUris = new CommandUriCollection();
                DispatcherObject bookmarks = null;
                DispatcherObject comments = null;
                DispatcherObject hyperlinks = null;
                DispatcherObject[] dos = null;
                System.Collections.Generic.SortedList<MSOfficeValues.WdStoryType, AvoidRanges> avoidRanges = null;
                AvoidRanges avoid;
                DispatcherObject tmpDispatcher = null;
                DispatcherObject tmpRange = null;
                DispatcherObject tmpSelection = null;
                DispatcherObject tmpWindow = null;

                // One adder serves all bookmarks and comments. Its AvoidRanges is switched for
                // each entry, and Close runs after each bookmark and again in the finally block.
                CommandUriAdder cUriAdder = new CommandUriAdder
                {
                    CUris = commandUris,
                };

                try
                {
                    hyperlinks = _doc.GetProp("Hyperlinks");
                    // Only file addresses are rewritten; web and mail links keep their address.
                    foreach (var hyperlink in hyperlinks.GetEnumerableCall())
                    {
                        string fullAddress = CommandUriAdder.GetFullAddress(hyperlink);
                        if (IsFileAddress(fullAddress))
                        {
                            // Converting these to command uris is a more correct implementation
                            // because it avoids situations where the link is also
                            // hijacked by an NSFlowTile without the overflow extension enabled.
                            var cUri = commandUris.Add();
                            // Backslashes become forward slashes, so "C:\a\b.doc" is stored as
                            // "C:/a/b.doc".
                            cUri.Annotations.FileLink = fullAddress.Replace('\\', '/');
                            hyperlink.SetProp("Address", cUri.ToString());
                            // Clearing the anchors is required because ABCpdf could
                            // otherwise find the text to the two ends in the intrinsic link
                            // text.
                            hyperlink.SetProp("SubAddress", null);
                            _tainted = true;
                        }
                    }
                    // Released early and set to null; the bookmark and comment steps fetch the
                    // collection again only when they add a link.
                    hyperlinks.Dispose(); hyperlinks = null;
                    // For protected documents, only the file hyperlinks above are converted.
                    if (!isProtected)
                    {
                        bookmarks = _doc.GetProp("Bookmarks");
                        comments = _doc.GetProp("Comments");

                        // Taking the maximum with 0 keeps the array sizes non-negative even if
                        // Count reports a negative value.
                        int numBookmarks = System.Math.Max(0, bookmarks.Count);
                        int numComments = System.Math.Max(0, comments.Count);

                        int total = numBookmarks + numComments;

                        // dos and rangeDatas are parallel arrays. Bookmarks fill the first
                        // numBookmarks slots and comments fill the rest, each with Index equal to
                        // its slot.
                        dos = new DispatcherObject[total];
                        RangeData[] rangeDatas = new RangeData[dos.Length];

                        int needsSort = 0;
                        int i = 0;
                        // Word collections are 1-based, so b runs from 1 through numBookmarks.
                        for (int b = 1; b <= numBookmarks; b++)
                        {
                            dos[i] = bookmarks.GetItemCall(b);
                            tmpRange = dos[i].GetProp("Range");
                            rangeDatas[i].SetData(tmpRange, RangeData.DispatcherType.Bookmark);
                            rangeDatas[i].Index = i;
                            // Once needsSort reaches 1, the remaining pair checks are skipped.
                            if (needsSort <= 0 && i > 0)
                            {
                                rangeDatas[i - 1].NeedsSort(ref needsSort, rangeDatas[i]);
                            }
                            tmpRange.Dispose();
                            i++;
                        }

                        for (int c = 1; c <= numComments; c++)
                        {
                            dos[i] = comments.GetItemCall(c);
                            // A comment's position comes from its Scope, the commented text,
                            // rather than from the comment's own Range.
                            tmpRange = dos[i].GetProp("Scope");
                            rangeDatas[i].SetData(tmpRange, RangeData.DispatcherType.Comment);
                            rangeDatas[i].Index = i;
                            if (needsSort <= 0 && i > 0)
                            {
                                rangeDatas[i - 1].NeedsSort(ref needsSort, rangeDatas[i]);
                            }
                            tmpRange.Dispose();
                            i++;
                        }

                        tmpRange = null;

                        // The sort uses rangeDatas as keys and moves dos along with them, so the
                        // two arrays stay aligned. When no sort is needed, entries of each story
                        // type are already together with rising starts, which the length
                        // calculation below relies on.
                        if (needsSort > 0)
                        {
                            System.Array.Sort<RangeData, DispatcherObject>(rangeDatas, dos, 0, i);
                        }

                        // Avoid ranges are gathered only when there is at least one bookmark or
                        // comment.
                        if (i > 0)
                        {
                            string[] propNames = { "FormFields", "Fields" };
                            bool[] selectFirst = { false, true };  // ensures .Range rather than .FormField.Range on FormField
                            for (int p = 0; p < propNames.Length; p++)
                            {
                                // Fields are collected only when bookmarks exist, because only
                                // bookmarks use ForBookmark.
                                if (p == 1 && numBookmarks <= 0) continue;
                                tmpDispatcher = _doc.GetProp(propNames[p]);
                                int aCount = tmpDispatcher.Count;

                                // The sorted list is created for the first collection that has
                                // items, so it stays null when there are neither form fields nor
                                // fields.
                                if (avoidRanges == null)
                                {
                                    if (aCount > 0)
                                    {
                                        avoidRanges = new System.Collections.Generic.SortedList<MSOfficeValues.WdStoryType, AvoidRanges>();
                                    }
                                }

                                for (int j = 1; j <= aCount; j++)
                                {
                                    var tmpItem = tmpDispatcher.GetItemCall(j);
                                    // For fields, the item is selected, its Range is read from the
                                    // window selection, and Duplicate gives a separate range
                                    // object to store. This moves the document's selection as a
                                    // side effect.
                                    if (p < selectFirst.Length && selectFirst[p])
                                    {
                                        tmpItem.Call("Select");
                                        tmpWindow = _doc.GetProp("ActiveWindow");
                                        tmpSelection = tmpWindow.GetProp("Selection");
                                        tmpWindow.Dispose();
                                        tmpRange = tmpSelection.GetProp("Range");
                                        tmpSelection.Dispose();
                                        tmpSelection = tmpRange.GetProp("Duplicate");
                                        tmpRange.Dispose();
                                        tmpRange = tmpSelection;
                                    }
                                    else
                                    {
                                        tmpRange = tmpItem.GetProp("Range");
                                    }

                                    // Only ranges with content are kept. For example, Start 120
                                    // and End 120 is an empty form field, and its range is
                                    // released right away.
                                    int start = (int)tmpRange.GetPropValue("Start");
                                    int end = (int)tmpRange.GetPropValue("End");
                                    
                                    if (start < end)
                                    {
                                        // track the ranges that we could avoid using
                                        var storyType = (MSOfficeValues.WdStoryType)tmpRange.GetPropValue("StoryType");
                                        // avoidRanges is non-null here, because it was created
                                        // when this collection reported a positive count.
                                        if (!avoidRanges.TryGetValue(storyType, out avoid))
                                        {
                                            avoid = new AvoidRanges();

                                            if (p == 1)
                                            {
                                                // Fields
                                                avoid.ForBookmark = new CommandUriAdder.AvoidRangesT();

                                                if (avoid.ForAll != null)
                                                {
                                                    avoid.ForBookmark.Ranges.AddRange(avoid.ForAll.Ranges);
                                                }
                                            }
                                            else
                                            {
                                                // FormFields
                                                avoid.ForAll = new CommandUriAdder.AvoidRangesT();
                                            }

                                            avoidRanges.Add(storyType, avoid);
                                        }

                                        if (p == 1)
                                        {
                                            // Fields
                                            if (avoid.ForBookmark == null)
                                            {
                                                avoid.ForBookmark = new CommandUriAdder.AvoidRangesT();
                                                // All form fields are handled in the earlier pass,
                                                // so ForAll is already complete when it is copied.
                                                // ForBookmark therefore ends up with every form
                                                // field range of the story plus every field range,
                                                // sharing the same range objects.
                                                if (avoid.ForAll != null) avoid.ForBookmark.Ranges.AddRange(avoid.ForAll.Ranges);
                                            }
                                            // Stored ranges belong to avoidRanges and are released
                                            // in the finally block.
                                            avoid.ForBookmark.Ranges.Add(tmpRange);
                                        }
                                        else
                                        {
                                            // FormFields
                                            avoid.ForAll.Ranges.Add(tmpRange);
                                        }
                                    }
                                    else
                                    {
                                        // empty (eg, form field with no text)
                                        tmpRange.Dispose();
                                    }

                                    tmpItem.Dispose();
                                }

                                tmpDispatcher.Dispose();
                            }
                            // These references now belong to avoidRanges or have been released, so
                            // the locals are cleared to keep the finally block from releasing them
                            // a second time.
                            tmpDispatcher = null;
                            tmpRange = null;
                            tmpSelection = null;
                            tmpWindow = null;
                        }
                        StringBuilder sb = null;
                        // Walks the entries in sorted order and turns each bookmark or comment
                        // into a command URI hyperlink when the adder accepts its range.
                        for (int k = 0; k < total; k++)
                        {
                            DispatcherObject dobj = dos[k];
                            switch (rangeDatas[k].Type)
                            {
                                    #region Bookmarks
                                case RangeData.DispatcherType.Bookmark:
                                    tmpRange = dobj.GetProp("Range");
                                    // The usable length runs up to the next entry's start in the
                                    // same story, and is unlimited when the next entry is in
                                    // another story or there is none. For example, starts 100 and
                                    // 140 in the same story give a length of 40.
                                    int length = int.MaxValue;
                                    if (k + 1 < rangeDatas.Length && rangeDatas[k + 1].StoryType == rangeDatas[k].StoryType)
                                    {
                                        length = rangeDatas[k + 1].Start - rangeDatas[k].Start;
                                    }

                                    if (avoidRanges != null)
                                    {
                                        avoidRanges.TryGetValue(rangeDatas[k].StoryType, out avoid);
                                        // A bookmark avoids fields and form fields when
                                        // ForBookmark exists, and otherwise only form fields; a
                                        // story with no recorded ranges gives null.
                                        cUriAdder.AvoidRanges = avoid == null ? null : avoid.ForBookmark ?? avoid.ForAll;
                                    }

                                    // A null result means the range was not turned into a link, so
                                    // nothing is added for this bookmark.
                                    var cUri = cUriAdder.ToAddAsHyperlink(tmpRange, false, length, CommandUri.ContentType.Bookmark);
                                    if (cUri != null)
                                    {
                                        cUri.Annotations.Bookmark = (string)dobj.GetPropValue("Name");
                                        // The Hyperlinks collection is fetched on the first link
                                        // that is added, and released in the finally block.
                                        if (hyperlinks == null) hyperlinks = _doc.GetProp("Hyperlinks");
                                        cUriAdder.AddHyperlink(hyperlinks, cUri);
                                        _tainted = true;
                                    }
                                    cUriAdder.Close();
                                    tmpRange.Dispose();
                                    break;
                                #endregion Bookmarks
                                #region Comments
                                case RangeData.DispatcherType.Comment:
                                    tmpRange = dobj.GetProp("Scope");
                                    int length2 = int.MaxValue;
                                    if (k + 1 < rangeDatas.Length && rangeDatas[k + 1].StoryType == rangeDatas[k].StoryType)
                                    {
                                        length2 = rangeDatas[k + 1].Start - rangeDatas[k].Start;
                                    }

                                    if (avoidRanges != null)
                                    {
                                        avoidRanges.TryGetValue(rangeDatas[k].StoryType, out avoid);
                                        // Comments avoid only form field ranges.
                                        cUriAdder.AvoidRanges = avoid == null ? null : avoid.ForAll;
                                    }
                                    cUri = cUriAdder.ToAddAsHyperlink(tmpRange, false, length2, CommandUri.ContentType.Comment);
                                    if (cUri != null)
                                    {
                                        cUri.Annotations.Comment = new Comment();
                                        cUri.Annotations.Comment.Author = (string)dobj.GetPropValue("Author");
                                        cUri.Annotations.Comment.Date = (System.DateTime)dobj.GetPropValue("Date");
                                        // One StringBuilder is reused across comments and cleared
                                        // before each one.
                                        if (sb == null) sb = new StringBuilder();
                                        else sb.Clear();
                                        // The comment text joins the Text of each paragraph in the
                                        // comment's own Range, in paragraph order.
                                        tmpDispatcher = dobj.GetProp("Range");
                                        tmpSelection = tmpDispatcher.GetProp("Paragraphs");
                                        tmpDispatcher.Dispose();
                                        foreach (var par in tmpSelection.GetEnumerableCall())
                                        {
                                            tmpDispatcher = par.GetProp("Range");
                                            sb.Append(tmpDispatcher.GetPropValue("Text").ToString());
                                            tmpDispatcher.Dispose();
                                        }
                                        tmpSelection.Dispose();
                                        cUri.Annotations.Comment.Text = sb.ToString();
                                        if (hyperlinks == null) hyperlinks = _doc.GetProp("Hyperlinks");
                                        cUriAdder.AddHyperlink(hyperlinks, cUri);
                                        _tainted = true;
                                    }
                                    break;
                                    #endregion Comments
                            }
                        }
                        tmpRange = null;
                    }
                }
                finally
                {
                    // Runs on success and on failure. Avoid-range lists and the dispatcher array
                    // are released first, then the shared collections and any temporary still
                    // held.
                    cUriAdder.Close();
                    // we are responsible (don't forget the backup strategy has aliasing)
                    if (avoidRanges != null)
                    {
                        for (int i = 0; i < avoidRanges.Count; i++)
                        {
                            var tmpAvoidRanges = avoidRanges.Values[i];
                            int count = tmpAvoidRanges.ForAll == null ? 0 : tmpAvoidRanges.ForAll.Ranges.Count;
                            for (int j = 0; j < count; j++) tmpAvoidRanges.ForAll.Ranges[j].Dispose();
                            count = tmpAvoidRanges.ForBookmark == null ? 0 : tmpAvoidRanges.ForBookmark.Ranges.Count;
                            for (int j = 0; j < count; j++) tmpAvoidRanges.ForBookmark.Ranges[j].Dispose();
                        }
                    }
                    if (dos != null)
                    {
                        for (int i = 0; i < dos.Length; i++)
                        {
                            if (dos[i] != null)
                            {
                                dos[i].Dispose();
                            }
                        }
                    }
                    if (tmpDispatcher != null) tmpDispatcher.Dispose();
                    if (bookmarks != null) bookmarks.Dispose();
                    if (comments != null) comments.Dispose();
                    if (hyperlinks != null) hyperlinks.Dispose();
                    if (tmpRange != null) tmpRange.Dispose();
                    if (tmpSelection != null) tmpSelection.Dispose();
                    if (tmpWindow != null) tmpWindow.Dispose();
                    if (tmpSelection != null) tmpSelection.Dispose();
                }

                // Reached only when no step threw; each command URI is united with the whole
                // collection before the collection is returned.
                foreach (var cUri in commandUris) cUri.Unite(commandUris);

                return commandUris;
            }

            /// <summary>
            /// Save the document
            /// </summary>
            /// <param name="filename"></param>
            /// <param name="options"></param>
            public PostProcessInfo Export(string filename, ExportOptions options)
            {
                // Exports the open document to filename in the chosen format. Only PDF first
                // gathers annotations and command URIs, which the returned PostProcessInfo
                // carries; for other formats the result is null.
                PostProcessInfo result = null;
                bool delayDispose = false;
                Helpers.SmoothRide smoothRide = _parentApp.NewSmoothRide();
                try
                {
                    smoothRide.Init();
                    // Any exception before the export returns leaves delayDispose true, so the
                    // popup watcher is disposed with a delay.
                    delayDispose = true;
                    if (options.Format == FormatType.Pdf)
                    {
                        #region RunPdfWordOperations

                        // Even when app.Visible=false, when the ActiveProtectedViewWindow is
                        // active, ConvertorThread (main UI thread) will blocked from PInvoke to call SendMessageTimeout/GetWindowTextW
                        // rendering the whole export process unable to proceed.
                        // Escape from protected view will clear the ActiveProtectedViewWindow property
                        try
                        {
                            // Failures while leaving protected view are ignored, and the export
                            // continues.
                            var activeProtectedViewWindow = _parentApp._app.GetProp("ActiveProtectedViewWindow");
                            if (activeProtectedViewWindow != null)
                            {
                                activeProtectedViewWindow.Call("Edit");
                            }
                        }
                        catch { }

                        result = new PostProcessInfo();
                        DispatcherObject tmp = null;
                        object showFields = null;
                        try
                        {
                            // Prevent a printed field code on an otherwise empty page.
                            try
                            {
                                // Field code display is turned off unless it reads as a plain
                                // false. tmp is kept so the finally block can restore the old
                                // value.
                                tmp = _doc.GetProp("ActiveWindow").GetProp("View");
                                showFields = tmp.GetPropValue("ShowFieldCodes");
                                if (!(showFields is bool) || (bool)showFields)
                                {
                                    tmp.SetProp("ShowFieldCodes", false);
                                }
                            }
                            catch
                            {
                                // With tmp null, the finally block leaves the view setting alone.
                                tmp = null;
                            }

                            // Protection is read once and shared by both steps below.
                            bool isProtected = IsProtected;

                            try
                            {
                                // Failures in annotation extraction or command URI marking are
                                // swallowed, so the export still runs with whatever result already
                                // holds.
                                if (options.AddForms && !isProtected)
                                {
                                    result.Annotations = ExtractAnnotations();
                                }
                            }
                            catch (System.Exception)
                            {// May know already of this bug http://support.microsoft.com/kb/302112/
                                // but unsure when fixed so far. (At least affects Word 2002 from Office XP.)
                            }
                            try
                            {
                                if (_parentApp.Settings.UseCommandUris)
                                {
                                    result.CommandUris = MarkCommandUris(isProtected);
                                }
                            }
                            catch (System.Exception)
                            {// May know already of this bug http://support.microsoft.com/kb/302112/
                                // but unsure when fixed so far. (At least affects Word 2002 from Office XP.)
                            }
                        }
                        finally
                        {
                            if (tmp != null)
                            {
                                // Restores the setting only when it was changed above, that is
                                // when it was true or not a bool; a value of false was never
                                // touched.
                                if (!(showFields is bool) || (bool)showFields)
                                {
                                    try
                                    {
                                        tmp.SetProp("ShowFieldCodes", showFields);
                                    }
                                    catch { }
                                }
                            }
                        }

                        #endregion RunPdfWordOperations
                    }
                    // Runs for every format and exports the whole document, since
                    // wdExportAllDocument ignores the zero From and To values. Hyperlinks
                    // rewritten above are already in the open document when it is exported.
                    _doc.Call("ExportAsFixedFormat",
                        filename,
                        options.WordFormat,
                        false,                              // openAfterExport
                        options.WordOptimizeFor,
                        MSOfficeValues.WdExportRange.wdExportAllDocument,
                        0,
                        0,                                  // from and to 
                        options.WordItem,
                        false,                              // includeDocProps
                        false,                              // keepIRM
                        options.WordCreateBookmarks,        //CreateBookmarkOptions
                        true,                               // documentStructureTags
                        false,                              // bitmapMissingFonts
                        options.MakeIso19005_1,            // makeISO19005_1
                        MSOfficeValues.Missing);            // UseISO19005-1 (2013+)

                    delayDispose = false;
                }
                finally
                {
                    if (delayDispose)
                    {
                        smoothRide.DisposeWithDelay();
                    }
                    else
                    {
                        smoothRide.Dispose();
                    }
                }
                // Success is judged only by the output file existing once the export call returns.
                if (!File.Exists(filename))
                {
                    throw PDFException.Create("Could not export to fixed format.");
                }

                return result;
            }

            /// <summary>
            /// Closes the document, passing false for Word's SaveChanges argument, so hyperlink
            /// edits made for the export are not written back to the source file. A second call
            /// does nothing.
            /// </summary>
            public void Dispose()
            {
                if (_doc != null)
                {
                    _doc.Call("Close", MSOfficeValues.False, MSOfficeValues.Missing, MSOfficeValues.Missing);
                    _doc = null;
                }
            }
        }
    }
}
