namespace XLSHelper
{
    /// <summary>
    /// Output format of the convert action (-outfmt pdf, xps, xls or xlsx).
    /// </summary>
    public enum ExcelFileFormat
    {
        Pdf,
        XPS,
        XLS,
        XLSX
    }
}
