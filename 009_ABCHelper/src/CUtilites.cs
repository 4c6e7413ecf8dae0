using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Globalization;
using Microsoft.VisualBasic;
using WebAlvetor.ABCpdf12;

namespace ABCHelper
{
    /// <summary>
    /// Where a page goes on the paper, in GDI display units (1/100 inch) and in the coordinates the
    /// page image is drawn in (turned by m_RotAngle): m_docRect holds the page image, m_pageRect the
    /// area of the paper it may use.
    /// </summary>
    public class CPageMetrix
    {
        public double m_RotAngle;
        public RectangleF m_docRect;
        public RectangleF m_pageRect;

        public CPageMetrix()
        {
            m_RotAngle = 0.0;
            m_docRect = new RectangleF();
            m_pageRect = new RectangleF();
        }
    }

    public class CUtilites
    {
        /// <summary>
        /// Document units (1/72 inch) to GDI display units (1/100 inch).
        /// </summary>
        public static double ABC2Point(double dValue)
        {
            return dValue * 100.0 / 72.0;
        }

        /// <summary>
        /// Millimetres to GDI display units (1/100 inch).
        /// </summary>
        public static double MM2Point(double dMM)
        {
            return dMM * 100.0 / 25.4;
        }

        public static decimal Points2MM(decimal dPoints)
        {
            return dPoints * 25.4m / 100m;
        }

        /// <summary>
        /// The /Rotate of the current page in degrees: 0, 90, 180 or 270.
        /// </summary>
        public static int GetPageRotation(ref Doc doc)
        {
            string sRotate = doc.GetInfo(doc.Page, "/Rotate:Num");
            if (sRotate.Length == 0)
                return 0;
            int nRotate = Convert.ToInt32(double.Parse(sRotate, CultureInfo.InvariantCulture));
            return ((nRotate % 360) + 360) % 360;
        }

        /// <summary>
        /// Places a page of dPageW x dPageH (unturned) on the paper. The page is turned by its own
        /// rotation and, with bAutoRotate, by 90 degrees more when its orientation differs from the
        /// paper's. Scale modes: 0 fits the page to the printable area, 1 shrinks only pages larger
        /// than it, 2 keeps the actual size, 3 fits the page to the whole paper. Coordinates start
        /// at the printable area's top left corner. For a turn of 90 degrees either way the
        /// rectangles are given with x and y swapped, as the GDI transform turns them back.
        /// </summary>
        public static CPageMetrix GetPrnPageMetrix(double dPageW, double dPageH, double dMarginL, double dMarginT, double dMarginR, double dMarginB, double dPaperW, double dPaperH, bool bAutoRotate, int nScaleMode, bool bCenter, PagePreprocessingMode mode, int nPageRotation)
        {
            CPageMetrix pm = new CPageMetrix();

            RectangleF area;
            if (nScaleMode == 3)
                area = new RectangleF((float)-dMarginL, (float)-dMarginT, (float)dPaperW, (float)dPaperH);
            else
                area = new RectangleF(0f, 0f, (float)(dPaperW - dMarginL - dMarginR), (float)(dPaperH - dMarginT - dMarginB));

            int nRot = ((nPageRotation % 360) + 360) % 360;
            double w = dPageW, h = dPageH;
            if (nRot == 90 || nRot == 270)
            {
                w = dPageH;
                h = dPageW;
            }

            if (bAutoRotate && w != h && (w > h) != (area.Width > area.Height))
            {
                nRot = (nRot + 90) % 360;
                double t = w;
                w = h;
                h = t;
            }

            double k = Math.Min(area.Width / w, area.Height / h);
            if (nScaleMode == 1)
                k = Math.Min(k, 1.0);
            else if (nScaleMode == 2)
                k = 1.0;

            RectangleF docRect = new RectangleF(area.X, area.Y, (float)(w * k), (float)(h * k));
            if (bCenter)
            {
                docRect.X += (area.Width - docRect.Width) / 2f;
                docRect.Y += (area.Height - docRect.Height) / 2f;
            }

            if (nRot == 90 || nRot == 270)
            {
                docRect = new RectangleF(docRect.Y, docRect.X, docRect.Height, docRect.Width);
                area = new RectangleF(area.Y, area.X, area.Height, area.Width);
            }

            pm.m_RotAngle = nRot == 270 ? -90.0 : nRot;
            pm.m_docRect = docRect;
            pm.m_pageRect = area;
            return pm;
        }

        /// <summary>
        /// Draws text on a printer's Graphics. Mono's libgdiplus places printer text in points and
        /// sizes its font as 96 dpi pixels, whatever the page unit; there the text is drawn through
        /// a transform that puts it where, and as large as, the page unit says.
        /// </summary>
        public static void DrawPrinterString(Graphics g, string s, Font fnt, Brush brush, PointF pt, StringFormat sf)
        {
            if (Type.GetType("Mono.Runtime") == null)
            {
                g.DrawString(s, fnt, brush, pt, sf);
                return;
            }

            GraphicsState state = g.Save();
            g.TranslateTransform(pt.X, pt.Y);
            g.ScaleTransform(0.75f, 0.75f);
            g.DrawString(s, fnt, brush, new PointF(0f, 0f), sf);
            g.Restore(state);
        }

        /// <summary>
        /// Expands %HDIRNAME% (helper folder), %SFNAME% and %SFEXT% (name and extension of sSrcFile)
        /// and %PAGENO% in sTemplate. With bCreateFile the name is made unique and the empty file
        /// is created to hold it.
        /// </summary>
        public static string GenerateOutFileName(string sTemplate, string sSrcFile, int nPage, ref CABCHelperData data, bool bCreateFile)
        {
            string sOut = sTemplate
                .Replace("%HDIRNAME%", data.m_hlpVars.m_sHelperFolder)
                .Replace("%SFNAME%", CFileTools2.GetFileName(ref sSrcFile))
                .Replace("%SFEXT%", CFileTools2.GetFileExt(ref sSrcFile))
                .Replace("%PAGENO%", nPage.ToString());

            return CFileTools2.CreateUnicueFileName(ref sOut, bCreateFile);
        }

        /// <summary>
        /// Makes sPrinterName the user's default printer (CUPS lpoptions -d) unless it already is;
        /// an empty name changes nothing.
        /// </summary>
        public static bool SetDefaultPrinter(string sPrinterName)
        {
            if (Information.IsNothing(sPrinterName) || sPrinterName.Length == 0 || sPrinterName == new PrinterSettings().PrinterName)
                return true;

            try
            {
                using (Process p = Process.Start(new ProcessStartInfo("lpoptions", "-d \"" + sPrinterName + "\"") { UseShellExecute = false, RedirectStandardOutput = true }))
                {
                    p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    return p.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
