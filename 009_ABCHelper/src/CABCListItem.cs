using System.Collections.Generic;
using System.Drawing.Printing;
using WebAlvetor.ABCpdf12;

namespace ABCHelper
{
    /// <summary>
    /// A document to print: the source file, the file that was read (a copy in the helper folder
    /// when the source cannot be read in place) and the document read from it.
    /// </summary>
    public class CABCListItem
    {
        public Doc m_abcDoc;
        public string m_sLoadedFilePath;
        public string m_sSrcFilePath;
        /// <summary>
        /// Paper the item is printed on; null keeps the paper the print settings chose.
        /// </summary>
        public PaperSize m_PapSize;

        public CABCListItem()
        {
            m_abcDoc = null;
            m_sLoadedFilePath = null;
            m_sSrcFilePath = null;
            m_PapSize = null;
        }
    }

    /// <summary>
    /// Numbers of the pages to print, in print order; m_nActualItemPos is the one being printed.
    /// </summary>
    public class CListOfPages
    {
        private List<int> m_lstPages;
        public int m_nActualItemPos;

        public CListOfPages()
        {
            m_lstPages = new List<int>();
            m_nActualItemPos = 0;
        }

        public void Add(int nPage)
        {
            m_lstPages.Add(nPage);
        }

        public int GetItem(int nPos)
        {
            return m_lstPages[nPos];
        }

        public int GetItemsCount()
        {
            return m_lstPages.Count;
        }
    }

    /// <summary>
    /// A page rendered to a file, with where and how it is drawn on the paper.
    /// </summary>
    public class CRenderedPageData
    {
        public string m_sPagePath;                                  //Out: the rendered page file
        public System.Drawing.Drawing2D.Matrix m_Transform;         //Out: GDI Matrix transformation
        public System.Drawing.RectangleF m_outRect;                 //Out: output rectangle in GDI+ units
        public int m_nPageNum;                                      //Out: rendered page number
        public bool m_bRendered;                                    //Out: True if the page has been rendered without errors
        public FileFormat m_nFileFmt;                               //Out: file format of the render result
        public System.Drawing.RectangleF m_pageRect;                //Out: the printable area of the paper

        public CRenderedPageData()
        {
            m_sPagePath = null;
            m_Transform = null;
            m_outRect = new System.Drawing.RectangleF();
            m_nPageNum = 0;
            m_bRendered = false;
            m_nFileFmt = FileFormat.UNKNOWN;
            m_pageRect = new System.Drawing.RectangleF();
        }
    }

    /// <summary>
    /// Rendered pages in print order; m_nActualItemPos is the one being printed.
    /// </summary>
    public class CListOfRenderedPages
    {
        private List<CRenderedPageData> m_lstPages;
        public int m_nActualItemPos;

        public CListOfRenderedPages()
        {
            m_lstPages = new List<CRenderedPageData>();
            m_nActualItemPos = 0;
        }

        public void Add(CRenderedPageData rpd)
        {
            lock (m_lstPages)
                m_lstPages.Add(rpd);
        }

        public CRenderedPageData GetItem(int nPos)
        {
            if (nPos < 0 || nPos >= m_lstPages.Count)
                return null;
            return m_lstPages[nPos];
        }

        public int GetItemsCount()
        {
            return m_lstPages.Count;
        }
    }
}
