/*
 * Receives exporter callbacks for EPUB output in the order StartDoc, pages, EndDoc. StartDoc has
 * to run first: it works out the absolute and relative output folders, creates the folder, picks a
 * title, copies the document scale into the shared PageData and allocates the page index list.
 * StartPage counts pages, clip and graphics-state calls go to a GraphicsStack, and EndDoc hands
 * over to WriteAllContents.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace WebAlvetor.ABCpdf11.Internal.EPUB
{
    internal sealed class EPUBExporter : Exporters.IExporter, IDisposable
    {
        private GraphicsStack mGraphicsStack;
        private Exporters.ExporterFlags mTextOpts;
        private string mFolder;
        private string mFolderRelative;
        private string mTitle;
        private List<ushort> mIndexRenderPages;

        private ushort mCurrentPage;
        private PageData mPageData;

        public EPUBExporter()
        {
            mGraphicsStack = new GraphicsStack();
            // Reported to the caller through RenderingFlags; the exporter asks for page layout and
            // for text ascent and descent.
            mTextOpts = Exporters.ExporterFlags.RequiresPageLayout | Exporters.ExporterFlags.UseTextAscentDescent;
            mPageData = new PageData();
            // Zero before any page, so the first StartPage call makes it 1; in an unchecked
            // context the ushort wraps back to 0 after 65535 pages.
            mCurrentPage = 0;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            GC.KeepAlive(this);
        }

        Exporters.ExporterFlags Exporters.IExporter.RenderingFlags
        {
            get { return mTextOpts; }
        }

        void Exporters.IExporter.StartDoc(Doc inDoc, Stream outputStream)
        {
            // Fills both folder fields through out parameters and returns the absolute save path,
            // which can be null; the folder is created before anything is written into it.
            string absSavePath = ExporterUtils.GetRelativeAndAbsoluteSavePath(inDoc, outputStream, out mFolder, out mFolderRelative);
            ExporterUtils.CheckCreateFolder(mFolder, true);

            // Falls back to the save file name without extension, e.g. a path ending in book.epub
            // gives the title book; with no save path the title stays as the helper set it.
            if (!ExporterUtils.GetDocumentTitle(inDoc, out mTitle))
            {
                if (absSavePath != null)
                    mTitle = System.IO.Path.GetFileNameWithoutExtension(absSavePath);
            }

            double scaleX = 1.0;
            double scaleY = 1.0;
            // The 1.0 starting values are overwritten, since out arguments must be assigned by the
            // callee.
            ExporterUtils.CalculateDocScale(inDoc, out scaleX, out scaleY);
            mPageData.ScaleX = scaleX;
            mPageData.ScaleY = scaleY;

            mIndexRenderPages = new List<ushort>();
        }

        void Exporters.IExporter.EndDoc()
        {
            WriteAllContents();
        }

        void Exporters.IExporter.StartPage(Exporters.PageInfo inPage)
        {
            mCurrentPage++;
        }

        void Exporters.IExporter.EndPage(Exporters.PageLayout inPageLayout)
        {
        }

        bool Exporters.IExporter.AddText(Exporters.TextObject inText)
        {
            return false;
        }

        void Exporters.IExporter.AddPath(Exporters.PathObject inPath)
        {
        }

        void Exporters.IExporter.AddImage(Exporters.ImageBitmap inBitmap)
        {
        }

        void Exporters.IExporter.AddClip(Exporters.ClipRegion inRegion)
        {
            mGraphicsStack.NewClip(new ProxyObjects.GeometryProxy(inRegion));
        }

        void Exporters.IExporter.SaveGraphicsState()
        {
            mGraphicsStack.Save();
        }

        void Exporters.IExporter.RestoreGraphicsState()
        {
            mGraphicsStack.Restore();
        }

        bool Exporters.IExporter.SetCurrentFont(Exporters.Font inFont)
        {
            // A font that cannot be substituted is disposed here and false is returned, so the
            // caller must not use it afterwards.
            if (!inFont.Substitute())
            {
                inFont.Dispose();
                return false;
            }
            return true;
        }

        void Exporters.IExporter.PaintShade(Exporters.PatternBitmap pattern)
        {
        }

        void Exporters.IExporter.SetCurrentColor(Exporters.Color color)
        {
        }

        void Exporters.IExporter.PushTransparencyGroup(Exporters.TransparencyGroup group)
        {
        }

        void Exporters.IExporter.PopTransparencyGroup(Exporters.BlendInfo blendInfo)
        {
        }

        private void WriteAllContents()
        {
        }
    }
}
