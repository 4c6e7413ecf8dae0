using System.Drawing;

namespace ABCHelper
{
    /// <summary>
    /// The stamp printed on each page: a template with the %PAGENO%, %PAGESQTY%, %SFNAME%, %SFEXT%,
    /// %SFPATH%, %PRNDATE% and %PRNTIME% placeholders, its font, colour and place on the page. A font
    /// size of 0 means no stamp.
    /// </summary>
    public class CPageNumber
    {
        public string m_sTemplate;
        public string m_sFontName;
        public int m_nFontSize;
        public Position m_nHorPosition;
        public Position m_nVertPosition;
        public object m_FontBrush;

        public CPageNumber()
        {
            m_sTemplate = "";
            m_sFontName = "Arial";
            m_nFontSize = 0;
            m_nHorPosition = Position.center;
            m_nVertPosition = Position.bottom;
            m_FontBrush = Brushes.Black;
        }
    }
}
