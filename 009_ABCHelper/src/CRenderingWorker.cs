using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ABCHelper
{
    /// <summary>
    /// Renders one page: SetData takes the page from the document, DoRenderPage makes its image.
    /// </summary>
    public abstract class CRenderingWorker
    {
        public int m_nPageNum;
        public CABCHelperData m_Data;
        public CRenderingPageSettings m_RPS;
        public CListOfRenderedPages m_listOfRenderedPages;

        public CRenderingWorker()
        {
            m_nPageNum = 0;
            m_Data = null;
            m_RPS = null;
            m_listOfRenderedPages = null;
        }

        public abstract void SetData(ref CABCListItem abcItem, int nPage, ref CABCHelperData data, ref CRenderingPageSettings rps, ref CListOfRenderedPages listOfRenderedPages);

        public abstract void DoRenderPage();
    }

    /// <summary>
    /// Renders the pages of a list with one worker each. The workers take their pages from the
    /// shared document one after another, then render them on several threads at once.
    /// </summary>
    public class CMTProcessing
    {
        private CABCHelperData m_Data;
        private CRenderingPageSettings m_RPS;

        public CMTProcessing(ref CABCHelperData data, ref CRenderingPageSettings rps)
        {
            m_Data = data;
            m_RPS = rps;
        }

        /// <summary>
        /// Returns the rendered pages in the order of the list; a page that failed is in it unrendered.
        /// </summary>
        public CListOfRenderedPages CallMTProcessing<T>(ref CABCListItem abcItem, ref CListOfPages listOfPages) where T : CRenderingWorker, new()
        {
            CListOfRenderedPages listOfRenderedPages = new CListOfRenderedPages();
            List<T> workers = new List<T>();
            string sMsg;

            try
            {
                for (int nPos = 0; nPos < listOfPages.GetItemsCount(); nPos++)
                {
                    T worker = new T();
                    worker.SetData(ref abcItem, listOfPages.GetItem(nPos), ref m_Data, ref m_RPS, ref listOfRenderedPages);
                    workers.Add(worker);
                }
            }
            catch (Exception ex)
            {
                sMsg = "CallMTProcessing() error: page " + (workers.Count + 1).ToString() + " of '" + abcItem.m_sSrcFilePath + "' cannot be prepared. Exception message: " + ex.Message;
                m_Data.ErrorMsgToLog(ref sMsg);
                return new CListOfRenderedPages();
            }

            Parallel.ForEach(workers, new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount }, worker => worker.DoRenderPage());

            return listOfRenderedPages;
        }
    }
}
