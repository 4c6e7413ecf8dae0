using System;

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace SEHelper
{
    public partial class CSolidEdgeProcessor
    {
		/// <summary>
		/// Prints the whole document with the command line's printer ("" is the default one), copies,
		/// black-and-white and collation; the orientation is passed only when -pageorient picks one
		/// (1 portrait, 2 landscape). Each printed copy counts as one processed page.
		/// </summary>
		public bool PrintSEFile(object _objDoc)
		{
            bool PrintSEFile = default;
            if (m_nCopiesToPrint < 1)
            {
                ErrorMsgToLog("  PrintSEFile() failed: m_nCopiesToPrint = " + m_nCopiesToPrint.ToString());
                return PrintSEFile;
            }
            object[] printArgs = new object[] { m_sPrinterName, m_nCopiesToPrint, m_bColorAsBlack, m_bCollatePrintedCopies, 0 };
            string[] printArgNames = new string[] { "Printer", "NumCopies", "ColorAsBlack", "Collate", "Orientation" };
            switch (m_nPageOrientation)
            {
                case EPageOrientation.Portright:
                    {
                        printArgs[4] = 1;
                        break;
                    }
                case EPageOrientation.Landscape:
                    {
                        printArgs[4] = 2;
                        break;
                    }
                default:
                    {
                        Array.Resize(ref printArgs, 4);
                        Array.Resize(ref printArgNames, 4);
                        break;
                    }
            }
            try
            {
                SpannedMsgToLog("  PrintSEFile(): try call PrintOut( '" + m_sPrinterName + "', " + m_nCopiesToPrint.ToString() + " )");
                NewLateBinding.LateCall(_objDoc, null, "PrintOut", printArgs, printArgNames, null, null, true);
                m_ProcessedPagesCounter += m_nCopiesToPrint;
                PrintSEFile = true;
                SpannedMsgToLog("  PrintSEFile(): Document is printed.");
            }
            catch (Exception ex)
            {

                ErrorMsgToLog("  PrintSEFile(): Document PrintOut() attempt failed! Exception message: '" + ex.Message + "'.");
            }
            return PrintSEFile;
		}
    }
}
