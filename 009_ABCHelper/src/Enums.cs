namespace ABCHelper
{
    /// <summary>
    /// Formats of the files a page is rendered to or a document is saved as.
    /// </summary>
    public enum FileFormat
    {
        UNKNOWN = 0,
        EMF,
        PNG,
        JPEG,
        TIFF,
        Pdf,
        PdfA1a,
        PdfA1b,
        XPS
    }

    /// <summary>
    /// Result of the last attempt to read a document.
    /// </summary>
    public enum iRetcode
    {
        irc_Ok = 0,
        irc_IncorrectPassword = 1,
        irc_Uncknown = 2
    }

    /// <summary>
    /// How the page is drawn on the paper: GDI draws the rendered page image through the printer's
    /// Graphics.
    /// </summary>
    public enum PagePreprocessingMode
    {
        GDI = 0
    }
}
