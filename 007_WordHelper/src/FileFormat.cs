namespace WordHelper
{
    /// <summary>
    ///     Output formats.
    /// </summary>
    public enum FileFormat
    {
        /// <summary>
        ///     Standard PDF.
        /// </summary>
        Pdf,

        /// <summary>
        ///     Special PDF for archiving - ISO 19005.
        ///     See http://en.wikipedia.org/wiki/PDF/A
        /// </summary>
        PdfA,

        /// <summary>
        ///     XPS output.
        /// </summary>
        Xps,

        /// <summary>
        ///     DOC output.
        /// </summary>
        Doc
    }
}
