using System;
using System.IO;
using System.Linq;
using System.Text;
using FCTaskProc;
using Utils;
using Xunit;
using static FCTaskProc.ITaskProc;

namespace TaskProc.Tests
{
    public class TaskProcTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "tptest" + Guid.NewGuid().ToString("N").Substring(0, 8));
        readonly CTaskProc tp = new CTaskProc();

        public TaskProcTests()
        {
            Directory.CreateDirectory(dir);
            tp.sWorkFolder = Path.Combine(dir, "work");
            tp.sHelperLogFile = Path.Combine(dir, "work", "tphelpers.log.html");
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        CHelperInfo Info(EHelperID hid, EProcID proc, ERetcode expected)
        {
            var hi = new CHelperInfo { procedureID = proc };
            Assert.Equal(expected, tp.GetHelperInfo(hid, ref hi));
            return hi;
        }

        [Fact]
        public void GetHelperInfoTellsWhatEachHelperDoes()
        {
            Assert.Equal("FC_PDF", string.Join(",", Info(EHelperID.HID_AdobeReader, EProcID.PROC_PrintFile, ERetcode.OK).srcFilesList));
            Assert.Equal("APP_Acrobat", string.Join(",", Info(EHelperID.HID_AdobeReader, EProcID.PROC_PolicyFeature_PrintAsRaster, ERetcode.OK).externalAppsIDs));
            Info(EHelperID.HID_AdobeReader, EProcID.PROC_QueryPrinterCaps_Duplex, ERetcode.UnsupportedFeature);
            Assert.Contains(FileType.FC_XLSX, Info(EHelperID.HID_MsOffice, EProcID.PROC_SinglePrintTask_PrintZoomLevel, ERetcode.OK).srcFilesList);
            Assert.Contains(FileType.FC_PDF, Info(EHelperID.HID_MsOffice, EProcID.PROC_ConvertFile, ERetcode.OK).dstFilesList);
            Assert.Contains(FileType.FC_HTML, Info(EHelperID.HID_ABCHelper, EProcID.PROC_PrintFile, ERetcode.OK).srcFilesList);
            Assert.Contains(FileType.FC_DFT, Info(EHelperID.HID_SolidEdge, EProcID.PROC_QueryPrinterCaps_PrintInGrayscale, ERetcode.OK).srcFilesList);
            Assert.Contains(FileType.FC_XMCD, Info(EHelperID.HID_Mathcad, EProcID.PROC_PrintFile, ERetcode.OK).srcFilesList);
            Assert.Contains(FileType.FC_IDW, Info(EHelperID.HID_Inventor, EProcID.PROC_PrintFile, ERetcode.OK).srcFilesList);
            Assert.Equal("FC_IDW,FC_DWG", string.Join(",", Info(EHelperID.HID_InventorView, EProcID.PROC_PrintFile, ERetcode.OK).srcFilesList));
            Assert.Equal("FC_HTML", string.Join(",", Info(EHelperID.HID_Outlook, EProcID.PROC_ConvertFile, ERetcode.OK).dstFilesList));
            Info(EHelperID.HID_XmlConverter, EProcID.PROC_PrintFile, ERetcode.UnsupportedFeature);
            Assert.Equal("FC_TXT,FC_XML", string.Join(",", Info(EHelperID.HID_XmlConverter, EProcID.PROC_ConvertFile, ERetcode.OK).dstFilesList));
            Info(EHelperID.HID_SumatraPdf, EProcID.PROC_PrintFile, ERetcode.HelperNotFound);

            // with the installation checked, a helper whose program is not in the helpers folder is refused
            tp.sHelpersFolder = dir;
            var hi = new CHelperInfo { procedureID = EProcID.PROC_PrintFile, checkInstalledApps = true };
            Assert.Equal(ERetcode.HelperNotFound, tp.GetHelperInfo(EHelperID.HID_AdobeReader, ref hi));
            hi.procedureID = EProcID.PROC_ConvertFile;
            Assert.Equal(ERetcode.OK, tp.GetHelperInfo(EHelperID.HID_XmlConverter, ref hi));
        }

        [Fact]
        public void XmlHelperConvertsToUtf16XmlAndToPlainText()
        {
            string src = Path.Combine(dir, "doc.xml");
            File.WriteAllText(src, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<a><b>Grüße</b><c><![CDATA[x < y]]></c><d>  </d></a>", new UTF8Encoding(false));
            string outDir = Path.Combine(dir, "out");

            var cde = new Convert_DataExchange { sFile = src, helperID = EHelperID.HID_XmlConverter, SaveSettings = new CXMLSaveSettings { sOutFolder = outDir } };
            Assert.Equal(ERetcode.OK, tp.ConvertFile(ref cde));
            string xmlOut = cde.saOutFilesList.Single().sFilePath;
            Assert.Equal(Path.Combine(outDir, "doc.xml"), xmlOut);
            byte[] bytes = File.ReadAllBytes(xmlOut);
            Assert.Equal(new byte[] { 0xFF, 0xFE }, bytes.Take(2));
            string text = Encoding.Unicode.GetString(bytes, 2, bytes.Length - 2);
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-16\"?>", text);
            Assert.Contains("<b>Grüße</b>", text);
            Assert.Equal(bytes.Length, cde.saOutFilesList[0].nFileSize);

            // the same name again is not overwritten
            cde = new Convert_DataExchange { sFile = src, helperID = EHelperID.HID_XmlConverter, SaveSettings = new CXMLSaveSettings { sOutFolder = outDir } };
            Assert.Equal(ERetcode.OK, tp.ConvertFile(ref cde));
            Assert.Equal(Path.Combine(outDir, "doc(1).xml"), cde.saOutFilesList.Single().sFilePath);

            cde = new Convert_DataExchange { sFile = src, helperID = EHelperID.HID_XmlConverter, SaveSettings = new CTEXTSaveSettings { sOutFolder = outDir } };
            Assert.Equal(ERetcode.OK, tp.ConvertFile(ref cde));
            Assert.Equal(new[] { "Grüße", "x < y" }, File.ReadAllLines(cde.saOutFilesList.Single().sFilePath, Encoding.Unicode));

            File.WriteAllText(src, "<a><b></a>");
            cde = new Convert_DataExchange { sFile = src, helperID = EHelperID.HID_XmlConverter, SaveSettings = new CTEXTSaveSettings { sOutFolder = outDir } };
            Assert.Equal(ERetcode.ConvertError, tp.ConvertFile(ref cde));
            Assert.Empty(cde.saOutFilesList);
            Assert.Contains("ConvertToPlainText() failed", File.ReadAllText(tp.sHelperLogFile));
        }

        [Fact]
        public void PrintFileRefusesWhatNoHelperCanPrint()
        {
            string pdf = Path.Combine(dir, "a.pdf");
            File.WriteAllText(pdf, "%PDF-1.4");
            var pde = new Print_DataExchange { sFile = Path.Combine(dir, "missing.pdf"), helperID = EHelperID.HID_AdobeReader };
            pde.PrintSettings.sPrinterName = "PDF";
            Assert.Equal(ERetcode.FileNotFound, tp.PrintFile(ref pde));
            Assert.False(pde.bCanTryAnotherHelper);

            pde.sFile = pdf;
            pde.helperID = EHelperID.HID_MsOffice;
            Assert.Equal(ERetcode.FileFormatNotSupported, tp.PrintFile(ref pde));
            Assert.True(pde.bCanTryAnotherHelper);

            tp.sHelpersFolder = dir;
            pde.helperID = EHelperID.HID_AdobeReader;
            Assert.Equal(ERetcode.HelperNotFound, tp.PrintFile(ref pde));
            Assert.Contains("AcrobatHelper.exe not found", File.ReadAllText(tp.sHelperLogFile));
            Assert.Equal(-1, pde.nPrintedPages);
        }
    }
}
