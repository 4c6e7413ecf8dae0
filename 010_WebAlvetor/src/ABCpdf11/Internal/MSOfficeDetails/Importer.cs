/*
 * Imports an Office document by having its application, taken from a shared pool, export it to a
 * temporary PDF or XPS file. That file is then read into the IDoc and post-processed. Import
 * checks its arguments and calls ImportFromApp, which runs the export on a worker thread
 * (TimedImport) bounded by the timeout, and tries again when the pooled process has died. For PDF
 * output the outline's /Last entry is checked and fonts are embedded. ProcessPdf then turns
 * positioned form annotations and command-URI placeholder links into fields, comments, links and
 * bookmarks, deferring page and AcroForm edits to PostProcessor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Globalization;
using System.Windows.Xps.Packaging;
using System.Security.RightsManagement;

namespace WebAlvetor.ABCpdf11.Internal.MSOfficeDetails
{
    internal static class Importer
    {
        /// <summary>
        /// State shared between the importing thread and the worker running Start. The worker
        /// writes TempFile, Info and Failure, which are volatile so the waiting thread reads
        /// current values. The temp file is released by whichever side calls DisposeOnSecond last.
        /// </summary>
        private sealed class TimedImport
        {
            string Path;
            IReadOptions Options;
            ExportOptions _exportOptions;

            public IMSOfficeApplication App;
            public volatile TempFile TempFile;
            public volatile PostProcessInfo Info;
            public volatile Exception Failure;
            bool _dispose;

            public TimedImport (string path, IReadOptions options)
            {
                Path = path;
                Options = options;
            }

            /// <summary>
            /// Called once by the worker when it ends and once by ImportFromApp after starting it.
            /// The first call only marks; the second disposes TempFile. The file therefore survives
            /// until both exporter and reader are done, even after a timeout.
            /// </summary>
            public void DisposeOnSecond()
            {
                lock (this)
                {
                    if (_dispose && TempFile != null)
                    {
                        TempFile.Dispose();
                        TempFile = null;
                    }
                    _dispose = true;
                }
            }

            /// <summary>
            /// Built on first use and then reused, so the export and the format switch in
            /// ImportFromApp see the same object. Item is 1 for WithMarkup content, else 0, and
            /// bookmarks are created when Bookmarks is 0 or Heading.
            /// </summary>
            public ExportOptions ExportOptions
            {
                get
                {
                    if (_exportOptions == null)
                    {
                        _exportOptions = new ExportOptions(MSOfficeValues.FileFormat.Pdf);
                        _exportOptions.OptimizeFor = MSOfficeValues.OptimizeFor.Print;
                        _exportOptions.Item = (MSOfficeValues.Item) (Options.ContentItem == ContentItemType.WithMarkup ? 1 : 0);
                        _exportOptions.SheetNumber = (int) Options.Frame;
                        _exportOptions.CreateBookmarks = Options.Bookmarks == 0 || Options.Bookmarks == BookmarkType.Heading;
                        _exportOptions.AddForms = Options.AddForms;
                        _exportOptions.MakeIso19005_1 = false;
                    }
                    return _exportOptions;
                }
            }

            /// <summary>
            /// Runs on the worker thread. Exceptions are stored in Failure for ImportFromApp to
            /// read after Join, an empty password is passed as null, and cleanup errors are ignored
            /// so that DisposeOnSecond always runs.
            /// </summary>
            public void Start()
            {
                IMSOfficeDocument appDoc = null;
                try
                {
                    if (Options.EnableMSOfficeMacros)
                        App.EnableMacros();
                    try
                    {
                        appDoc = App.OpenDocument(Path, Options.Password == "" ? null : Options.Password, Options.Timeout);
                    }
                    catch (Exception x)
                    {
                        throw PDFException.Create("Error opening document \"" + Path + "\".\r\n" + x.Message, x);
                    }
                    // The temp file takes its extension from the export format, and Info receives
                    // the annotation and command-URI data used by ProcessPdf.
                    ExportOptions exportOptions = ExportOptions;
                    TempFile = new TempFile(exportOptions.FormatExtension);
                    Info = appDoc.Export(TempFile.Path, exportOptions);
                }
                catch (Exception x)
                {
                    Failure = x;
                }
                finally
                {
                    if (appDoc != null)
                        try
                        {
                            appDoc.Dispose();
                        }
                        catch
                        {
                        }
                    if (Options.EnableMSOfficeMacros)
                        try
                        { 
                            App.DisableMacros();
                        }
                        catch
                        {
                        }
                    DisposeOnSecond();
                }
            }
        }

        /// <summary>
        /// Subject given to every comment annotation made from a command URI.
        /// </summary>
        private const string kCommentDefaultSubject = "Comments";

        // Launch the application and export the file. A PDF export is read from the temporary file, an XPS export is read as an XPS document.
        private static MSOfficeValues.FileFormat ImportFromApp(IDoc doc, string path, IReadOptions options, ISettings settings, out PostProcessInfo outInfo)
        {
            // Up to five attempts, but only a pooled application whose process is no longer alive
            // leads to another try. Any exception ends the import at once, after the finally block
            // has released the lock and the temp file.
            ApplicationBootOptions bootOptions = new ApplicationBootOptions(settings);
            bootOptions.Timeout = options.Timeout;
            bootOptions.PreferDCOMLaunch = NSettings.GetPrefInt("PreferDCOMLaunch") != 0;

            for (int tryAttempt = 0; tryAttempt < 5; tryAttempt++)
            {
                object exclusiveAppMutex = null;
                bool timedImportWasStarted = false;
                TimedImport timedImport = new TimedImport(path, options);
                try
                {
                    // The pool may return a lock object in exclusiveAppMutex, which is exited with
                    // Monitor. The inner finally exits it as soon as the export ends or times out,
                    // before the file is read; the outer finally covers every earlier exit.
                    timedImport.App = MSOfficeApplicationPool.Instance.GetAppForFile(path, bootOptions, ref exclusiveAppMutex);
                    if (timedImport.App == null)
                        throw PDFException.Create("Could not spawn application process for file \"" + path + "\".");
                    if (!string.IsNullOrEmpty(options.Password) && timedImport.App is PowerPointApplication)
                        throw PDFException.Create("Importing password protected PowerPoint documents is currently not supported by the MSOffice read module.");

                    // A dead process is removed from the pool, and the loop tries again.
                    if (!timedImport.App.ProcessIsAlive())
                    {
                        MSOfficeApplicationPool.Instance.DisposeApp(timedImport.App);
                        continue;
                    }
                    else
                    {
                        timedImportWasStarted = true;
                        bool timedImportCompleted = false;
                        try
                        {
                            Thread thread = new Thread(timedImport.Start);
                            thread.Start();
                            // Join waits at most options.Timeout milliseconds.
                            timedImportCompleted = thread.Join(options.Timeout);
                            // An exception from the worker means the application answered, so it
                            // counts as completed and stays in the pool. Only a timeout disposes
                            // the application.
                            if (timedImport.Failure != null)
                            {
                                timedImportCompleted = true;
                                throw PDFException.Create("Application threw an exception: " + timedImport.Failure.Message, timedImport.Failure);
                            }
                            if (!timedImportCompleted)
                                throw PDFException.Create("Application did not respond within timeout.");
                        }
                        finally
                        {
                            if (!timedImportCompleted)
                                MSOfficeApplicationPool.Instance.DisposeApp(timedImport.App);
                            if (exclusiveAppMutex != null)
                            {
                                // Set to null so that the outer finally does not exit the monitor
                                // a second time.
                                System.Threading.Monitor.Exit(exclusiveAppMutex);
                                exclusiveAppMutex = null;
                            }
                        }

                        // Reached only when the worker finished without error. A PDF export is
                        // passed to ReadPDFDoc through TempFile.Detach, while an XPS export is
                        // read from its path before DisposeOnSecond runs in the finally.
                        switch (timedImport.ExportOptions.Format)
                        {
                            case MSOfficeValues.FileFormat.Pdf: // PDF loaded via physical file using native pdf open method
                                string error = doc.ReadPDFDoc(timedImport.TempFile.Detach(), null, true, options);
                                if (error != null)
                                    throw PDFException.Create(error);
                                break;
                            case MSOfficeValues.FileFormat.Xps: // XPS file read as an XPS document
                                doc.ReadXPSDoc(timedImport.TempFile.Path, options);
                                break;
                            default:
                                throw PDFException.Create("Invalid MS Office export format.");
                        }
                    }
                }
                finally
                {
                    if (exclusiveAppMutex != null)
                        System.Threading.Monitor.Exit(exclusiveAppMutex);
                    if (timedImportWasStarted)
                        timedImport.DisposeOnSecond();
                }
                outInfo = timedImport.Info;
                return timedImport.ExportOptions.Format; // exit loop
            }
            // Reached only after five dead processes in a row.
            throw PDFException.Create("MSOffice read module failed to import \"" + path + "\".");
        }

        /// <summary>
        /// Collects edits while ProcessPdf walks each page's /Annots array by index, and applies
        /// them only in Commit, so those arrays do not change during the walk.
        /// </summary>
        private struct PostProcessor
        {
            List<KeyValuePair<int, int>> _addList;
            List<int> _removeList;
            List<int> _fieldList;

            /// <summary>
            /// The parameter is not read. A constructor with an argument is what creates the lists,
            /// since a default PostProcessor would leave them null.
            /// </summary>
            public PostProcessor (bool dummy)
            {
                _addList = new List<KeyValuePair<int, int>>();
                _removeList = new List<int>();
                _fieldList = new List<int>();
            }

            public void AddAnnot(int pageId, int annotId)
            {
                _addList.Add(new KeyValuePair<int, int> (pageId, annotId));
            }

            /// <summary>
            /// A field goes into its page's /Annots and, on Commit, into the document's
            /// /AcroForm/Fields as well.
            /// </summary>
            public void AddField (int pageId, int annotId)
            {
                AddAnnot (pageId, annotId);
                _fieldList.Add (annotId);
            }

            public void RemoveAnnot(int annotId)
            {
                _removeList.Add(annotId);
            }

            public bool ToRemove(int annotId)
            {
                return _removeList.Contains(annotId);
            }

            /// <summary>
            /// Order: page /Annots additions first, then deletion of the replaced link annotations,
            /// then the /AcroForm/Fields entries.
            /// </summary>
            public void Commit (IDoc doc)
            {
                foreach (KeyValuePair<int, int> kvp in _addList)
                    doc.SetInfo(kvp.Key, "/Annots[]:Ref", kvp.Value);
                foreach (int annotId in _removeList)
                    doc.Delete(annotId);
                foreach (int fieldId in _fieldList)
                    doc.SetInfo(doc.Root, "/AcroForm/Fields[]:Ref", fieldId);
            }
        }

        /// <summary>
        /// When makeUnique is set, an empty name, or one already handed out, is replaced by the
        /// next generated name not yet used. So "A", "A", "" yields "A", then the generated names
        /// with counter 0 and 1. Without makeUnique, names pass through unchanged, null included.
        /// </summary>
        private struct FieldNameMaker
        {
            bool _makeUnique;
            int _counter;
            List<string> _nameList;

            public FieldNameMaker (bool makeUnique)
            {
                _makeUnique = makeUnique;
                _counter = 0;
                _nameList = _makeUnique ? new List<string>() : null;
            }

            public string GetName (string name)
            {
                if (_makeUnique)
                {
                    if (String.IsNullOrEmpty (name))
                        name = GetNextInSequence();
                    while (_nameList.Contains(name))
                        name = GetNextInSequence();
                    _nameList.Add(name);
                }
                return name;
            }

            private string GetNextInSequence ()
            {
                return "ABCpdf_Field" + (_counter++).ToString(NumberFormatInfo.InvariantInfo);
            }
        }

        // Post process command uris and annotations (respectively) to PDF document
        private static void ProcessPdf (IDoc doc, PostProcessInfo ppi, IReadOptions options)
        {
            // Two passes over all pages: first the positioned form annotations, then the
            // command-URI links found on each page. The page selected on entry is restored in the
            // finally block, and Commit runs only when both passes finished without an exception.
            PostProcessor builder = new PostProcessor(false);
            FieldNameMaker fieldNameMaker = new FieldNameMaker(options.MakeFieldNamesUnique);
            int currentPage = doc.Page;
            try
            {
                if (ppi.Annotations != null && ppi.Annotations.Count > 0)
                {
                    // One check box appearance is built on first need and shared by all check
                    // boxes.
                    AnnotationBuilder.CheckBoxAppearance cbAppearance = null;
                    // in order to have new annots last in the drawing order, iterate by page.
                    for (int i = 1, pageCount = doc.PageCount; i <= pageCount; ++i)
                    {
                        doc.PageNumber = i;
                        int pageId = 0;
                        // Each annotation without a Rect is skipped; any other yields at most one
                        // field, with check box taking precedence over drop-down list and then
                        // text field. The rectangle is converted with the current page's MediaBox
                        // height.
                        foreach (AnnotationsWithPosition annotation in ppi.Annotations)
                        {
                            if (annotation.PageNumber == i && annotation.Rect != null)
                            {
                                if (annotation.CheckBox != null)
                                {
                                    if (pageId == 0)
                                        pageId = doc.Page;
                                    if (cbAppearance == null)
                                        cbAppearance = new AnnotationBuilder.CheckBoxAppearance(doc);
                                    int annotId = AnnotationBuilder.MakeCheckBox(doc, annotation.Rect.ToPdfRectString(doc.MediaBox.Height), pageId, fieldNameMaker.GetName(annotation.CheckBox.Name), annotation.CheckBox.IsChecked, cbAppearance);
                                    builder.AddField(pageId, annotId);
                                }
                                else if (annotation.DropDownList != null)
                                {
                                    if (pageId == 0)
                                        pageId = doc.Page;
                                    builder.AddField(pageId, AnnotationBuilder.MakeComboBox(doc, annotation.Rect.ToPdfRectString(doc.MediaBox.Height), annotation.DropDownList.FontSize, pageId, fieldNameMaker.GetName(annotation.DropDownList.Name), annotation.DropDownList.Entries));
                                }
                                else if (annotation.TextField != null)
                                {
                                    if (pageId == 0)
                                        pageId = doc.Page;
                                    builder.AddField(pageId, AnnotationBuilder.MakeTextField(doc, pageId, annotation.Rect.ToPdfRectString(doc.MediaBox.Height), annotation.TextField.FontSize, fieldNameMaker.GetName(annotation.TextField.Name), annotation.TextField.Value));
                                }
                            }
                        }
                    }
                }

                // begin iterate the command uris
                CommandUriCollection curis = ppi.CommandUris;
                // Per page, maps each handled command URI ID to a one-element array holding its
                // comment annotation ID, or to null when only a bookmark was made. It is cleared
                // for every page, so the same ID on another page is processed again.
                SortedDictionary<int, int[]> usedUris = new SortedDictionary<int, int[]>();
                if (curis != null && curis.Count > 0)
                {
                    for (int i = 1, pageCount = doc.PageCount; i <= pageCount; ++i)
                    {
                        doc.PageNumber = i;
                        usedUris.Clear();
                        int pageId = doc.Page;
                        // iAnnot is read once. Additions and removals reach /Annots only in
                        // Commit, so the indexes stay valid during the loop.
                        for (int iAnnot = doc.GetInfoInt(pageId, "/Annots:Count"), iHint = 0; iHint < iAnnot; ++iHint)
                        {
                            // find the next annot that carries a uri
                            int annotId = doc.GetInfoInt(pageId, "/Annots[" + iHint.ToString(NumberFormatInfo.InvariantInfo) + "]:Ref");
                            if (annotId == 0 || doc.GetInfo(annotId, "/Subtype:Name") != "Link")
                                continue;
                            string uri = doc.GetInfo(annotId, "/A/URI:Text");
                            if (!CommandUri.IsCommandUri(uri))
                                continue;
                            // we found a command uri. look up the CommandUri.
                            int uriId = CommandUri.IDFromString(uri);
                            int[] annotationArray;
                            // Later links with an ID already handled on this page make no new
                            // annotations: their rectangle is added to the first comment and the
                            // link is removed. IDs with neither comment nor bookmark are not
                            // recorded, so each of their links gets its own annotations.
                            if (usedUris.TryGetValue (uriId, out annotationArray))
                            {
                                // this command uri has been used before. delete the annot.
                                if (!builder.ToRemove(annotId))
                                {
                                    if (annotationArray != null && annotationArray[0] != 0)
                                        AnnotationBuilder.MakeCommentIncludeRect(doc, annotationArray[0], doc.GetInfo(annotId, "/Rect:Rect"));
                                    builder.RemoveAnnot(annotId);
                                }
                                continue;
                            }
                            // Indexing by ID relies on IDs matching list positions, as
                            // CommandUriCollection.Add assigns them.
                            CommandUri curi = curis[uriId];
                            // found a command URI. check what data "content" it contains, and add annotations and remove the old one
                            string rect = doc.GetInfo (annotId, "/Rect:Rect");
                            if (curi.Annotations.Comment != null)
                            {
                                int annotComment = AnnotationBuilder.MakeComment(doc, rect, curi.Annotations.Comment.Author, kCommentDefaultSubject, curi.Annotations.Comment.Text, curi.Annotations.Comment.Date);
                                builder.AddAnnot(pageId, annotComment);
                                usedUris.TryGetValue(uriId, out annotationArray);
                                if (annotationArray == null)
                                    usedUris[uriId] = annotationArray = new int [1];
                                annotationArray[0] = annotComment;
                            }
                            if (curi.Uri != null)
                            {
                                int annotComment = AnnotationBuilder.MakeUriLink(doc, rect, curi.Uri);
                                builder.AddAnnot(pageId, annotComment);
                            }
                            if (curi.Annotations.FileLink != null)
                            {
                                int annotLink = AnnotationBuilder.MakeFileLink(doc, rect, curi.Annotations.FileLink);
                                builder.AddAnnot(pageId, annotLink);
                            }
                            if (curi.Annotations.Bookmark != null)
                            {
                                BookmarkBuilder.MakeAndAddBookmark(doc, rect, curi.Annotations.Bookmark, pageId);
                                if (!usedUris.ContainsKey(uriId))
                                    usedUris.Add(uriId, null);
                            }
                            if (curi.Annotations.TextField != null)
                            {
                                // Text fields made from command URIs start empty.
                                int annotField = AnnotationBuilder.MakeTextField(doc, pageId, rect, curi.Annotations.TextField.FontSize, fieldNameMaker.GetName(curi.Annotations.TextField.Name), "");
                                builder.AddField(pageId, annotField);
                            }
                            builder.RemoveAnnot(annotId);
                        }
                    }
                }
            }
            finally
            {
                doc.Page = currentPage;
            }
            // Runs after the starting page is restored, and only if no exception escaped the
            // passes.
            builder.Commit(doc);
        }

        // Launch the application and import the exported PDF or XPS data.
        public static void Import (IDoc doc, string path, IReadOptions options)
        {
            // The path, a positive timeout and pool support for the file type are all checked
            // before any application is started.
            if (string.IsNullOrEmpty(path))
                throw PDFException.Create("Invalid path: " + path);
            if (options.Timeout <= 0)
                throw PDFException.Create("Timeout must be positive.");
            if (!MSOfficeApplicationPool.Instance.CanHandleFile(path))
                throw PDFException.Create("The MSOffice read module does not support importing file \"" + path + "\".");

            ISettings settings = new Settings();
            // A non-zero MSOfficeShow preference turns on diagnostic mode in the settings given to
            // the application.
            if (NSettings.GetPrefInt("MSOfficeShow") != 0)
                settings.IsDiagnosticMode = true;

            // Import from native application. (Could be either PDF or XPS data format).
            PostProcessInfo ppi; // post processor data to handle command uris and annotations
            MSOfficeValues.FileFormat importedFormat = ImportFromApp(doc, path, options, settings, out ppi);
            // Outline repair and font embedding apply only to PDF output, while ProcessPdf runs
            // for either format whenever post-process info came back.
            if (importedFormat == MSOfficeValues.FileFormat.Pdf) // PDF/postprocess
            {
                // guard against a root outline item whose last entry does not match its children
                int outlines = doc.GetInfoInt(doc.Root, "/Outlines:Ref");
                if (outlines != 0)
                {
                    int first = doc.GetInfoInt(outlines, "/First:Ref");
                    // /Last is read only when /First exists, and the parent check runs only when
                    // /Last differs from /First; a zero in either leaves the outline untouched.
                    int last = first == 0 ? 0 : doc.GetInfoInt(outlines, "/Last:Ref");
                    // if first == last no corruption is likely
                    int firstParent = last == 0 || last == first ? 0 : doc.GetInfoInt(first, "/Parent:Ref");
                    // The walk follows /Next from /First. It stops at an item without /Next, or at
                    // the first item whose /Parent is not the outline root, and writes that item
                    // as /Last if it differs. For example, root children A→B→C with /Last B end at
                    // C, which becomes /Last.
                    if (firstParent == outlines)
                    {
                        // locate the real last item by moving forward until no longer a child of the root
                        do
                        {
                            int next = doc.GetInfoInt(first, "/Next:Ref");
                            if (next == 0)
                                break;
                            first = next;
                            firstParent = doc.GetInfoInt(first, "/Parent:Ref");
                        }
                        while (firstParent == outlines);
                        if (first != last)
                            doc.SetInfo(outlines, "/Last:Ref", first);
                    }
                }
                FontEmbedder.EmbedFontsInAllPages(doc, "Type1", true);
            }
            // Process command uris and annotations.
            if (ppi != null)
                ProcessPdf(doc, ppi, options);
        }
    }
}
