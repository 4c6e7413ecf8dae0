using System;
using System.IO;

using WebAlvetor.ABCpdf11.Objects;
using GraphicsException = WebAlvetor.ABCpdf11.Internal.GraphicsException;

namespace WebAlvetor.ABCpdf11.Exporters {
	/// <summary>
	/// A bitmask of rendering attributes that define the specific role of an <see cref="IExporter"/>.
	/// </summary>
	[Flags]
	internal enum ExporterFlags {
		/// <summary>
		/// Export and embed data in the target format for all annotations on the page.
		/// </summary>
		TransferPageData              = 1 << 0,

		/// <summary>
		/// Exporter will obtain page layout from the document.  If this flag is not specified, the exporter will be
		/// presented with some necessary layout information at the beginning of the document, which it should acknowledge.
		/// </summary>
		RequiresPageLayout            = 1 << 1,

		/// <summary>
		/// If set, exporter may recognize individual characters in vertical text as a whole word.  Otherwise each
		/// character will be reported separately.
		/// </summary>
		AllowVerticalTextRuns         = 1 << 2,

		/// <summary>
		/// Use per-font and per-glyph Ascent/Descent to report lines spacing for a <see cref="TextObject"/> - they'll never overlap
		/// While same values leads to original PDF values, sometimes case it causes excessive space generation in output format
		/// (which do not support new/re-calculated values, like DOCX)
		/// </summary>
		UseTextAscentDescent          = 1 << 3,

		/// <summary>
		/// If set, any alpha in the geometry pattern will not be applied to the clipping mask, just to the paint itself.
		/// </summary>
		IgnorePatternAlpha            = 1 << 4,
	}

	/// <summary>
	/// The main interface for all rendering backends.
	/// </summary>
	/// <remarks>
	/// While a single instance of an IExporter can be used to render multiple pages in a given Doc, an instance
	/// cannot be safely shared among multiple concurrently running tasks.  An exporter can throw an Exception at
	/// any of its interface method calls (typically StartPage, StartDoc, EndDoc, EndPage).  The implementation must
	/// ensure the object can be safely disposed at any point in its interface protocol.
	/// </remarks>
	internal interface IExporter : IDisposable {
		/// <summary>Attributes that define the nature of this IExporter.</summary>
		ExporterFlags RenderingFlags {
			// Read once per exporter to decide page layout, text run and pattern alpha handling;
			// the value should stay the same for the lifetime of the instance.
			get;
		}

		/// <summary>Initiate the doc-level work, called before any objects are passed to IExporter.</summary>
		/// <param name="doc">The Doc instance currently bound to the session.</param>
		/// <param name="stream">The stream to export to, valid only when outputting to a filename or stream.
		/// This will be null when rendering in singular or multi page mode.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="doc"/> is null.</exception>
		/// <exception cref="System.IO.IOException">There was an error writing to the stream.</exception>
		/// <exception cref="GraphicsException">A matching exporter could not be found for the requested m_format.</exception>
		/// <exception cref="System.InvalidOperationException">StartDoc has already been called or the underlying exporter is otherwise unable to execute.</exception>
		void StartDoc(Doc doc, Stream stream);

		/// <summary>
		/// Initiate the work for a given physical page layout.  Any export of document-level data should be done here.
		/// </summary>
		/// <exception cref="GraphicsException">The exporter discovered an error when processing data for this page.</exception>
		void StartPage(PageInfo page);

		/// <summary>
		/// Notify the IExporter that the currently processing page has finished.  If <see cref="ExporterFlags.RequiresPageLayout"/>
		/// is set, <paramref name="inPageLayout"/> will be null.  In this case the exporter will receive layout information
		/// on the next call to <see cref="StartPage"/>.
		/// </summary>
		/// <param name="inPageLayout">Completed layout information for the page that's about to end.  This will
		/// be null if <see cref="ExporterFlags.RequiresPageLayout"/> is set and the layout engine is still running.</param>
		void EndPage(PageLayout inPageLayout);

		/// <summary>Notify the IExporter that there is no more work to do.</summary>
		void EndDoc();

		/// <summary>
		/// Execute an exporter-specific text drawing operation.
		/// </summary>
		/// <param name="inText">The text to draw</param>
		/// <returns>True if it is necessary to fall back to drawing paths for this text object.</returns>
		/// <exception cref="GraphicsException">This exception is thrown if the text contains glyphs that cannot be drawn.</exception>
		bool AddText(TextObject inText);

		/// <summary>
		/// Execute an exporter-specific path drawing operation.  This is used when the underlying graphics library doesn't
		/// know anything about the structures involved.
		/// </summary>
		/// <param name="inPath">The path to paint</param>
		/// <exception cref="GraphicsException">This exception is thrown if an under-lying exception is caught.</exception>
		void AddPath(PathObject inPath);

		/// <summary>
		/// Execute an exporter-specific image drawing operation.
		/// </summary>
		/// <param name="inBitmap">The image to draw</param>
		/// <exception cref="GraphicsException">This exception is thrown if an under-lying exception is caught.</exception>
		void AddImage(ImageBitmap inBitmap);

		/// <summary>
		/// Execute an exporter-specific clipping operation.  The state in force when this is called will remain active until
		/// the next call to RestoreGraphicsState.
		/// </summary>
		/// <param name="inRegion">The area in which subsequent drawing operations should be constrained.</param>
		/// <exception cref="GraphicsException">This exception is thrown if an under-lying exception is caught.</exception>
		void AddClip(ClipRegion inRegion);

		/// <summary>
		/// Execute an exporter-specific graphics state saving operation.
		/// </summary>
		/// <exception cref="GraphicsException">This exception is thrown if an under-lying exception is caught.</exception>
		void SaveGraphicsState();

		/// <summary>
		/// Execute an exporter-specific graphics state restore operation.  If there are any pending transparency groups active,
		/// they need to be popped at this time.
		/// </summary>
		/// <exception cref="GraphicsException"> is thrown if an under-lying exception is caught.</exception>
		void RestoreGraphicsState();

		/// <summary>
		/// Tries to set the current font for the context.  Calling with a null is valid and will cause vector drawing to be used
		/// until the next non-null font is set.
		/// </summary>
		/// <param name="inFont">An initialized PDF font dictionary, or null.  The contents of this dictionary should be assumed
		/// to be immutable - the Write() method, which pushes transient state into a baking process, should never have been called
		/// on this object.</param>
		/// <returns>True, when the font could be used; False, when the caller should always render glyphs as paths. </returns>
		bool SetCurrentFont(Font inFont);

	    /// <summary>
	    /// Paints a shading pattern bitmap over the current clip area.
	    /// </summary>
	    void PaintShade(PatternBitmap pattern);

        /// <summary>
        /// Sets the colour used by later fill and stroke operations until the next call.
        /// </summary>
        void SetCurrentColor(Color color);
        /// <summary>
        /// Opens a transparency group; every push must be matched by a PopTransparencyGroup, and
        /// RestoreGraphicsState must pop any groups still open.
        /// </summary>
        void PushTransparencyGroup(TransparencyGroup group);
        /// <summary>
        /// Closes the innermost open transparency group and composites it with the given blend
        /// settings.
        /// </summary>
        void PopTransparencyGroup(BlendInfo blendInfo);
    }
}
