/*
 * Looks up Python module and class objects for the docling and pydantic wrappers, importing each
 * module and finding each class only when it is first requested. Every public class property goes
 * through the four-argument BorrowRef. That method fills a module field and then a class field
 * from the module's dictionary, and returns a borrowed view of the stored reference. Wrappers such
 * as GraphCell read enum classes through their cache. The borrowed references point into this
 * object's fields, so they are usable only until Dispose releases those fields; the PythonCache is
 * released last.
 */
using System;
using System.Diagnostics;
using WebAlvetor.PythonNet.Runtime;

namespace WebAlvetor.ABCpdf14.Internal.Docling;

internal sealed class DocumentCache : IDisposable
{
    /// <summary>
    /// Created with the cache and released at the very end of Dispose, after every class and module
    /// reference.
    /// </summary>
    public readonly ABCpdf14.Internal.Python.PythonCache PythonCache = new();
    
    /// <summary>
    /// Module objects kept for the lifetime of the cache: this one backs AnyUrlClass and the next
    /// backs every docling class property. Each is filled by the first property read that needs it
    /// and hidden from debugger views like every raw reference field here.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ModulePydantic;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ModuleDocling;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassPath;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassAnyUrl;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassDocItemLabel;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassGroupLabel;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassGraphCellLabel;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassGraphLinkLabel;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassCodeLanguageLabel;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassCoordOrigin;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassSize;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassBoundingBox;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassPictureClassificationClass;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassPictureClassificationData;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassDescriptionAnnotation;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassPictureMoleculeData;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassMiscAnnotation;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassChartLine;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassChartBar;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassChartStackedBar;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassChartSlice;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassChartPoint;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassPictureLineChartData;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassPictureBarChartData;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassPictureStackedBarChartData;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassPicturePieChartData;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassPictureScatterChartData;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassTableCell;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassTableData;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassPictureTabularChartData;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassDocumentOrigin;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassRefItem;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassImageRef;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassProvenanceItem;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassGroupItem;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassFormatting;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassFloatingItem;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassTextItem;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassPictureItem;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassTableItem;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassGraphCell;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassGraphLink;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassGraphData;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassKeyValueItem;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassFormItem;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassPageItem;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private NewReference _ClassDoclingDocument;

    /// <summary>
    /// Built lazily by PlaceHolder_PageItem; this cache disposes it.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private PageItem _PlaceHolder_PageItem;

    /// <summary>
    /// Both callers reach this only with a field already known to be non-null, so the nullable form
    /// never returns null here.
    /// </summary>
    private static BorrowedReference BorrowRef(in NewReference v) => v.BorrowNullable();
    
    /// <summary>
    /// Used right after an import or string creation, so a null result stops the lookup instead of
    /// reaching the dictionary calls.
    /// </summary>
    private static BorrowedReference BorrowRefOrThrow(in NewReference v) => v.BorrowOrThrow();
    
    /// <summary>
    /// Two-level lazy lookup where v holds the module and d holds the attribute. When d is already
    /// set, nothing is imported or looked up and its borrow is returned at once. Otherwise the
    /// module is imported into v if needed, its dictionary is fetched, and id is looked up with a
    /// temporary Python string key. Example: the first read of SizeClass imports
    /// docling_core.types.doc.document into _ModuleDocling and stores its 'Size' entry in
    /// _ClassSize. A later read of BoundingBoxClass reuses _ModuleDocling and does only the
    /// dictionary lookup.
    /// </summary>
    private static BorrowedReference BorrowRef(ref NewReference v, string moduleName, ref NewReference d, string id)
    {
        if (NewReference.IsNull(d))
        {
            BorrowedReference m;
            // A module field filled by an earlier class lookup is reused, so after one successful
            // import the module is not imported again for this cache.
            if (NewReference.IsNull(v))
            {
                NewReference t = PythonNet.Runtime.Runtime.PyImport_ImportModule(moduleName);
                m = BorrowRefOrThrow(t);
                // Rejects a non-module result before it is stored in v, so a filled module field
                // always holds a module.
                if (!PyModule.IsModule(m))
                {
                    throw new InvalidCastException("Cache key must be a module");
                }
                // Ownership of the import result moves into the caller's field only after the
                // module check has passed.
                v = t;
            }
            else
            {
                m = BorrowRef(v);
            }
            // The dictionary comes back as a borrowed reference, so nothing has to be released for
            // it.
            BorrowedReference mdict = PythonNet.Runtime.Runtime.PyModule_GetDict(m);
            // The key string is an owned temporary, released in the finally block whether or not
            // the lookup succeeds.
            NewReference idKe = PythonNet.Runtime.Runtime.PyString_FromString(id);
            try
            {
                // Indexes the module dictionary, so only names present in it are found. A missing
                // name gives a null result, and the pending Python error is raised as a CLR
                // exception below.
                d = PythonNet.Runtime.Runtime.PyObject_GetItem(mdict, BorrowRefOrThrow(idKe));
                if (NewReference.IsNull(d))
                {
                    // Throwing leaves d null, so a later read of the same property runs the whole
                    // lookup again.
                    throw PythonException.ThrowLastAsClrException();
                }
            }
            finally
            {
                idKe.Dispose();
            }
        }
        return BorrowRef(d);
    }
    
    /// <summary>
    /// Used for a class whose module is not kept: the module reference lives in a local that is
    /// disposed on exit, so only the class stays cached. PathClass uses this for pathlib's 'Path'.
    /// </summary>
    private static BorrowedReference BorrowRef(string moduleName, ref NewReference d, string id)
    {
        NewReference noCleanup = default(NewReference);
        try
        {
            return BorrowRef(ref noCleanup, moduleName, ref d, id);
        }
        finally
        {
            noCleanup.Dispose();
        }
    }
    
    /// <summary>
    /// Looks up a name in pydantic_core._pydantic_core, keeping that module in _ModulePydantic;
    /// only AnyUrlClass goes through it.
    /// </summary>
    private BorrowedReference DocumentClass(ref NewReference d, string id) =>
        BorrowRef(ref _ModulePydantic, "pydantic_core._pydantic_core", ref d, id);
    
    /// <summary>
    /// Looks up a name in docling_core.types.doc.document, sharing _ModuleDocling. Every remaining
    /// class property uses it, so the module is imported by whichever of them is read first.
    /// </summary>
    private BorrowedReference DocItemsClass(ref NewReference d, string id) =>
        BorrowRef(ref _ModuleDocling, "docling_core.types.doc.document", ref d, id);

    /// <summary>
    /// Each property below does its lookup on the first read and afterwards only borrows the cached
    /// field. The caller does not own the result and must not use it after Dispose.
    /// </summary>
    public BorrowedReference PathClass =>
        BorrowRef("pathlib", ref _ClassPath, "Path");
    public BorrowedReference AnyUrlClass =>
        DocumentClass(ref _ClassAnyUrl, "AnyUrl");
    public BorrowedReference DocItemLabelClass =>
        DocItemsClass(ref _ClassDocItemLabel, "DocItemLabel");
    public BorrowedReference GroupLabelClass =>
        DocItemsClass(ref _ClassGroupLabel, "GroupLabel");
    public BorrowedReference GraphCellLabelClass =>
        DocItemsClass(ref _ClassGraphCellLabel, "GraphCellLabel");
    public BorrowedReference GraphLinkLabelClass =>
        DocItemsClass(ref _ClassGraphLinkLabel, "GraphLinkLabel");
    public BorrowedReference CodeLanguageLabelClass =>
        DocItemsClass(ref _ClassCodeLanguageLabel, "CodeLanguageLabel");
    public BorrowedReference CoordOriginClass =>
        DocItemsClass(ref _ClassCoordOrigin, "CoordOrigin");
    public BorrowedReference SizeClass =>
        DocItemsClass(ref _ClassSize, "Size");
    public BorrowedReference BoundingBoxClass =>
        DocItemsClass(ref _ClassBoundingBox, "BoundingBox");
    public BorrowedReference PictureClassificationClassClass =>
        DocItemsClass(ref _ClassPictureClassificationClass, "PictureClassificationClass");
    public BorrowedReference PictureClassificationDataClass =>
        DocItemsClass(ref _ClassPictureClassificationData, "PictureClassificationData");
    public BorrowedReference DescriptionAnnotationClass =>
        DocItemsClass(ref _ClassDescriptionAnnotation, "DescriptionAnnotation");
    public BorrowedReference PictureMoleculeDataClass =>
        DocItemsClass(ref _ClassPictureMoleculeData, "PictureMoleculeData");
    public BorrowedReference MiscAnnotationClass =>
        DocItemsClass(ref _ClassMiscAnnotation, "MiscAnnotation");
    public BorrowedReference ChartLineClass =>
        DocItemsClass(ref _ClassChartLine, "ChartLine");
    public BorrowedReference ChartBarClass =>
        DocItemsClass(ref _ClassChartBar, "ChartBar");
    public BorrowedReference ChartStackedBarClass =>
        DocItemsClass(ref _ClassChartStackedBar, "ChartStackedBar");
    public BorrowedReference ChartSliceClass =>
        DocItemsClass(ref _ClassChartSlice, "ChartSlice");
    public BorrowedReference ChartPointClass =>
        DocItemsClass(ref _ClassChartPoint, "ChartPoint");
    public BorrowedReference PictureLineChartDataClass =>
        DocItemsClass(ref _ClassPictureLineChartData, "PictureLineChartData");
    public BorrowedReference PictureBarChartDataClass =>
        DocItemsClass(ref _ClassPictureBarChartData, "PictureBarChartData");
    public BorrowedReference PictureStackedBarChartDataClass =>
        DocItemsClass(ref _ClassPictureStackedBarChartData, "PictureStackedBarChartData");
    public BorrowedReference PicturePieChartDataClass =>
        DocItemsClass(ref _ClassPicturePieChartData, "PicturePieChartData");
    public BorrowedReference PictureScatterChartDataClass =>
        DocItemsClass(ref _ClassPictureScatterChartData, "PictureScatterChartData");
    public BorrowedReference TableCellClass =>
        DocItemsClass(ref _ClassTableCell, "TableCell");
    public BorrowedReference TableDataClass =>
        DocItemsClass(ref _ClassTableData, "TableData");
    public BorrowedReference PictureTabularChartDataClass =>
        DocItemsClass(ref _ClassPictureTabularChartData, "PictureTabularChartData");
    public BorrowedReference DocumentOriginClass =>
        DocItemsClass(ref _ClassDocumentOrigin, "DocumentOrigin");
    public BorrowedReference RefItemClass =>
        DocItemsClass(ref _ClassRefItem, "RefItem");
    public BorrowedReference ImageRefClass =>
        DocItemsClass(ref _ClassImageRef, "ImageRef");
    public BorrowedReference ProvenanceItemClass =>
        DocItemsClass(ref _ClassProvenanceItem, "ProvenanceItem");
    public BorrowedReference GroupItemClass =>
        DocItemsClass(ref _ClassGroupItem, "GroupItem");
    public BorrowedReference FormattingClass =>
        DocItemsClass(ref _ClassFormatting, "Formatting");
    public BorrowedReference FloatingItemClass =>
        DocItemsClass(ref _ClassFloatingItem, "FloatingItem");
    public BorrowedReference TextItemClass =>
        DocItemsClass(ref _ClassTextItem, "TextItem");
    public BorrowedReference PictureItemClass =>
        DocItemsClass(ref _ClassPictureItem, "PictureItem");
    public BorrowedReference TableItemClass =>
        DocItemsClass(ref _ClassTableItem, "TableItem");
    public BorrowedReference GraphCellClass =>
        DocItemsClass(ref _ClassGraphCell, "GraphCell");
    public BorrowedReference GraphLinkClass =>
        DocItemsClass(ref _ClassGraphLink, "GraphLink");
    public BorrowedReference GraphDataClass =>
        DocItemsClass(ref _ClassGraphData, "GraphData");
    public BorrowedReference KeyValueItemClass =>
        DocItemsClass(ref _ClassKeyValueItem, "KeyValueItem");
    public BorrowedReference FormItemClass =>
        DocItemsClass(ref _ClassFormItem, "FormItem");
    public BorrowedReference PageItemClass =>
        DocItemsClass(ref _ClassPageItem, "PageItem");
    public BorrowedReference DoclingDocumentClass =>
        DocItemsClass(ref _ClassDoclingDocument, "DoclingDocument");
    
    
    /// <summary>
    /// Created on first read over BorrowedReference.Null rather than a Python object. Once Dispose
    /// has cleared the field, another read would build a fresh one.
    /// </summary>
    public PageItem PlaceHolder_PageItem => _PlaceHolder_PageItem ??= new PageItem(this,
        BorrowedReference.Null);

    /// <summary>
    /// Releases the placeholder first, then the class fields in reverse declaration order, then
    /// both modules, and the PythonCache last. Fields that were never filled are disposed in the
    /// same way.
    /// </summary>
    public void Dispose()
    {
        if (_PlaceHolder_PageItem != null)
        {
            _PlaceHolder_PageItem.Dispose();
            _PlaceHolder_PageItem = null;
        }
        
        _ClassDoclingDocument.Dispose();
        _ClassPageItem.Dispose();
        _ClassFormItem.Dispose();
        _ClassKeyValueItem.Dispose();
        _ClassGraphData.Dispose();
        _ClassGraphLink.Dispose();
        _ClassGraphCell.Dispose();
        _ClassTableItem.Dispose();
        _ClassPictureItem.Dispose();
        _ClassTextItem.Dispose();
        _ClassFloatingItem.Dispose();
        _ClassFormatting.Dispose();
        _ClassGroupItem.Dispose();
        _ClassProvenanceItem.Dispose();
        _ClassImageRef.Dispose();
        _ClassRefItem.Dispose();
        _ClassDocumentOrigin.Dispose();
        _ClassPictureTabularChartData.Dispose();
        _ClassTableData.Dispose();
        _ClassTableCell.Dispose();
        _ClassPictureScatterChartData.Dispose();
        _ClassPicturePieChartData.Dispose();
        _ClassPictureStackedBarChartData.Dispose();
        _ClassPictureBarChartData.Dispose();
        _ClassPictureLineChartData.Dispose();
        _ClassChartPoint.Dispose();
        _ClassChartSlice.Dispose();
        _ClassChartStackedBar.Dispose();
        _ClassChartBar.Dispose();
        _ClassChartLine.Dispose();
        _ClassMiscAnnotation.Dispose();
        _ClassPictureMoleculeData.Dispose();
        _ClassDescriptionAnnotation.Dispose();
        _ClassPictureClassificationData.Dispose();
        _ClassPictureClassificationClass.Dispose();
        _ClassBoundingBox.Dispose();
        _ClassSize.Dispose();
        _ClassCoordOrigin.Dispose();
        _ClassCodeLanguageLabel.Dispose();
        _ClassGraphLinkLabel.Dispose();
        _ClassGraphCellLabel.Dispose();
        _ClassGroupLabel.Dispose();
        _ClassDocItemLabel.Dispose();
        _ClassAnyUrl.Dispose();
        _ClassPath.Dispose();
        // Modules are released only after every class taken from their dictionaries.
        _ModuleDocling.Dispose();
        _ModulePydantic.Dispose();
        PythonCache?.Dispose();
    }
}
