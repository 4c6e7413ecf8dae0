/*
 * Turns an input file of many kinds into one PDF library Doc, chosen by the file's extension in
 * ReadFile. HTML is rendered by LoadHTML. Each image frame becomes a page. Text files have their
 * encoding detected, are escaped into a temporary HTML page and rendered. ZPL label files are cut
 * into packs of up to 50 labels, each pack is posted to a label web service, and the PDFs it
 * returns are merged by LoadDocs. Everything else goes through LoadDoc, which tries each
 * configured password. Failures are logged through m_Data, which also supplies the helper folder
 * and the command settings, and signatures are validated last if the settings ask for it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using WebAlvetor.ABCpdf12;
using WebAlvetor.ABCpdf8;
using System.IO;
using System.Text;
using System.Net;
using System.Configuration;
using System.Threading;

namespace ABCHelper
{
    /// <summary>
    /// Derives from the signature validator so that ReadFile can call its ValidateSignatures on the
    /// finished Doc.
    /// </summary>
    public class CABCFileReader : CABCSignatureValidator
    {
        /// <summary>
        /// Shared context for every method here: the log methods, the error code that LoadDoc sets,
        /// the helper folder used for temporary and ZPL output files, and the command settings that
        /// ReadFile reads.
        /// </summary>
        public CABCHelperData m_Data;
        // " Ctor
        public CABCFileReader(ref CABCHelperData data) : base()
        {
            m_Data = null;
            m_Data = data;
        }
        /// <summary>
        /// Returns the text from nStartPos up to and including the nMaxLabelsQty-th "^XZ" end
        /// marker, or up to the last marker if there are fewer. It returns "" when no marker is
        /// found. For example, "^XA1^XZ^XA2^XZ" from 0 with a maximum of 50 gives the whole string.
        /// </summary>
        public string GetNextLabelsPack(string srcStr, int nStartPos, int nMaxLabelsQty)
        {
            string result;
            int nCur = 0;
            int nStopPos = 0;
            int nLabelsCnt = 0;
            do
            {
                // The first search starts at nStartPos; each later one starts just past the
                // previous marker.
                if (nStopPos > 0)
                    nCur = srcStr.IndexOf("^XZ", nStopPos);
                else
                    nCur = srcStr.IndexOf("^XZ", nStartPos);
                // IndexOf gives -1 when no marker is left; that, or any index of 3 or less, ends
                // the scan.
                if (nCur > 3)
                {
                    // Moves the stop past the marker so the substring keeps "^XZ"; a marker at 10
                    // gives nStopPos 13.
                    nStopPos = nCur + "^XZ".Length;
                    nLabelsCnt += 1;
                }
                else
                    break;
                // The count is checked only after a marker is taken, so even a maximum of 0 or
                // less returns one label.
                if (nLabelsCnt >= nMaxLabelsQty)
                    break;
            } while (true);

            // ^XZ не вдалось знайти в файлі. Повертаємо порожній рядок
            if (nStopPos == 0)
                result = "";
            else
                result = srcStr.Substring(nStartPos, nStopPos - nStartPos);
            return result;
        }
        /// <summary>
        /// 25.4 mm per inch, so 100 mm gives about 3.937 inches.
        /// </summary>
        public double MM2Inch(double mm)
        {
            return (mm / 25.4);
        }
        /// <summary>
        /// Posts the ZPL text as a UTF-8 body and writes the PDF response to sOutFile. It returns
        /// false after logging only when a WebException occurs; other exceptions, such as a failure
        /// to create the file, reach the caller.
        /// </summary>
        public bool LabelsPackToPDF(string srcStr, string sOutFile, int zpl_dpmm, double zpl_width, double zpl_height)
        {
            double wInch = MM2Inch(zpl_width);
            double hInch = MM2Inch(zpl_height);
            byte[] byteArray = Encoding.UTF8.GetBytes(srcStr);
            // The |= adds TLS 1.2 to the protocols allowed for the whole process and keeps those
            // already set.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            // The label service takes the label size in inches, formatted with the invariant culture
            // so the decimal separator is always '.', e.g. 100 x 150 mm becomes
            // "3.93700787401575x5.90551181102362". Its address is the LabelServiceUrl setting.
            HttpWebRequest httpRequest = ((HttpWebRequest)HttpWebRequest.Create(ConfigurationManager.AppSettings["LabelServiceUrl"] + zpl_dpmm.ToString() + "dpmm" + "/labels/" + wInch.ToString(CultureInfo.InvariantCulture) + "x" + hInch.ToString(CultureInfo.InvariantCulture) + "/"));
            httpRequest.Method = "POST";
            httpRequest.Accept = "application/pdf";
            httpRequest.ContentType = "application/x-www-form-urlencoded";
            // The length is the UTF-8 byte count, which differs from srcStr.Length when the labels
            // hold non-ASCII characters.
            httpRequest.ContentLength = byteArray.Length;
            try
            {
                Stream outputStream = httpRequest.GetRequestStream();
                outputStream.Write(byteArray, 0, byteArray.Length);
                outputStream.Close();
                // GetResponse throws WebException for HTTP error statuses as well as for
                // connection failures, so both end in the catch below.
                Stream srcStream = (httpRequest.GetResponse() as HttpWebResponse).GetResponseStream();

                // File.Create overwrites any existing file at this path.
                Stream dstStream = File.Create(sOutFile);

                srcStream.CopyTo(dstStream);
                srcStream.Close();
                dstStream.Close();
            }
            catch (WebException e)
            {
                string sMsg = "LabelsPackToPDF() throws an exception: " + e.Message;
                this.m_Data.ErrorMsgToLog(ref sMsg);
                return false;
            }

            return true;
        }
        // " Метод конвертує файл у форматі ZPL на диску 
        // " і повертає список преобразованих файлів у форматі PDF
        // " Cписок преобразованих файлів
        public List<string> ConvertZPL2PDF(string sZPLFile, string sOutFolder, int zpl_dpmm, double zpl_width, double zpl_height)
        {
            // Cписок преобразованих файлів
            List<string> lstDestFiles = new List<string>();

            // Указатель на следующую позицию, с которой сывается форма по формированию PDF

            // Зчитуємо файл, як правило, в один проход потока PDF займає до 200 мс.
            // Важно: Ограничение на кол-во обращений labelary для free-аккаунта 5 вызовов в секунду
            int nSrcFilePos = 0;
            // A DateTime is a value type, so IsNothing below is never true. The elapsed time is
            // therefore computed on every pass; on the first pass, measured from MinValue, it is
            // huge and no sleep happens.
            DateTime dStartFormingPDF = DateTime.MinValue;
            // At least 250 ms are kept between the end of one request and the start of the next,
            // which allows at most four calls per second.
            double dWorkingTime = 250;
            using (StreamReader srSrcFile = new StreamReader(sZPLFile, Encoding.UTF8))
            {
                string srcStr = srSrcFile.ReadToEnd();
                do
                {
                    // Packs hold at most 50 labels, so a file of 120 labels becomes three requests
                    // of 50, 50 and 20.
                    string srcLabelsPack = GetNextLabelsPack(srcStr, nSrcFilePos, 50);
                    // Empty means no "^XZ" remains after nSrcFilePos, so any text after the last
                    // marker is never sent.
                    if (srcLabelsPack.Length == 0)
                        break;
                    if (Information.IsNothing(dStartFormingPDF) == false)
                    {
                        // Measures the time since the previous request returned, not how long that
                        // request took.
                        dWorkingTime = (DateTime.Now.ToLocalTime() - dStartFormingPDF).TotalMilliseconds;
                    }

                    // Сформувати унікальне ім'я файла
                    string sOutFile = CFileTools2.CombinePath(sOutFolder, (CFileTools2.GetFileName(ref sZPLFile) + ".pdf"));
                    string sUniqueOutFile = CFileTools2.CreateUnicueFileName(ref sOutFile, false);
                    // For example, 20 ms spent since the last request leads to a sleep of 230 ms.
                    if (dWorkingTime < 250)
                        Thread.Sleep(unchecked((int)Math.Round(250 - dWorkingTime)));
                    // A pack that fails is skipped, so the list holds only the files written
                    // successfully, in label order.
                    if (LabelsPackToPDF(srcLabelsPack, sUniqueOutFile, zpl_dpmm, zpl_width, zpl_height))
                        lstDestFiles.Add(sUniqueOutFile);
                    dStartFormingPDF = DateTime.Now.ToLocalTime();
                    // Advancing by the pack length makes the next search start just after the last
                    // marker taken.
                    nSrcFilePos += srcLabelsPack.Length;
                }
                while (true);
            }
            // The list is empty when the file has no markers or every request failed.
            return lstDestFiles;
        }
        /// <summary>
        /// Appends the pages of each listed file to one new Doc, in list order, and disposes each
        /// source Doc after its pages are appended. An empty list returns an empty Doc, not null;
        /// the caller owns the result.
        /// </summary>
        public Doc LoadDocs(List<string> lst)
        {
            // One options object is reused for every file; LoadDoc sets ExtraChecks back to false
            // after its retry, so each file starts from the same options.
            XReadOptions xr = new XReadOptions();
            Doc outDoc = new Doc();
            foreach (string s in lst)
            {
                using (Doc doc = this.LoadDoc(s, xr))
                {
                    // Команда способна склеювати PDF файли
                    outDoc.Append(doc);
                }
            }
            return outDoc;
        }
        /// <summary>
        /// Reads sFile and sets the error code to Ok on success. On failure it logs the error,
        /// records an incorrect-password code, or retries once with ExtraChecks on; if nothing
        /// succeeds, it disposes the Doc and returns null.
        /// </summary>
        public Doc LoadDoc(string sFile, XReadOptions xr)
        {
            Doc doc = new Doc();
            try
            {
                doc.Read(sFile, xr);
                this.m_Data.m_hlpVars.m_nErrorCode = iRetcode.irc_Ok;
                return doc;
            }
            catch (Exception e)
            {
                string sMsg = "ReadDoc() error in file '" + sFile + "'. " + "Exception message: " + e.Message;
                this.m_Data.ErrorMsgToLog(ref sMsg);
                // Lower-casing the message and using a binary compare means only that exact text,
                // in any letter case, counts as a wrong password.
                var sMessage = e.Message.ToLower();
                if ((Operators.CompareString(sMessage, "pdf password is incorrect.", false) == 0))
                {
                    this.m_Data.m_hlpVars.m_nErrorCode = iRetcode.irc_IncorrectPassword;
                }
                else if ((xr.ExtraChecks == false))
                {
                    xr.ExtraChecks = true;
                    try
                    {
                        doc.Read(sFile, xr);
                        this.m_Data.m_hlpVars.m_nErrorCode = iRetcode.irc_Ok;
                        // Restores the caller's options so the next read does not inherit
                        // ExtraChecks.
                        xr.ExtraChecks = false;
                        return doc;
                    }
                    catch (Exception e2)
                    {
                        string sRetryMsg = "'xr.ExtraChecks = True', but ReadDoc() fails again " + ("in file '" + sFile + "'. " + "Exception message: " + e2.Message);
                        this.m_Data.ErrorMsgToLog(ref sRetryMsg);
                        this.m_Data.m_hlpVars.m_nErrorCode = iRetcode.irc_Uncknown;
                        xr.ExtraChecks = false;
                    }
                }
            }
            // On every failure path the Doc is disposed here, so callers receive either a readable
            // Doc or null.
            doc.Dispose();
            return null;
        }
        // Typical BOMs: 
        //   2B 2F 76 = utf-7 
        //   EF BB BF = utf-8 
        //   FF FE = ucs-2le, ucs-4le, and ucs-16le 
        //   FE FF = utf-16 and ucs-2 
        //   00 00 FE FF = ucs-4       
        public static Encoding GetFileEncoding(string sFile)
        {
            Encoding result;
            byte[] buffer = new byte[5];
            using (var reader = new FileStream(sFile, FileMode.Open, FileAccess.Read))
            {
                // Bytes not read because the file is short stay 0, so a file of fewer than four
                // bytes with no mark falls through to the scan.
                reader.Read(buffer, 0, 4);
            }
            if (buffer[0] == 0x2B && buffer[1] == 0x2F && buffer[2] == 0x76)
                result = Encoding.UTF7;
            else if (buffer[0] == 0xEF && buffer[1] == 0xBB && buffer[2] == 0xBF)
                result = Encoding.UTF8;
            else if (buffer[0] == 0xFF && buffer[1] == 0xFE)
                result = Encoding.Unicode;
            else if (buffer[0] == 0xFE && buffer[1] == 0xFF)
                result = Encoding.BigEndianUnicode;
            else if (buffer[0] == 0 && buffer[1] == 0 && buffer[2] == 0xFE && buffer[3] == 0xFF)
                result = Encoding.UTF32;
            else
            {
                // Файл без BOM: перевіряємо, чи всі байти утворюють коректні послідовності UTF-8
                byte[] bytes = File.ReadAllBytes(sFile);
                long nLength = new FileInfo(sFile).Length;
                int nPos = 0;
                bool bUTF8 = false;
                // The loop stops one byte before the end; "abc" (length 3) is checked only at
                // indices 0 and 1. This bound keeps the read of nPos + 1 below in range.
                while (nPos < nLength - 1)
                {
                    // ASCII bytes never set bUTF8, so a pure ASCII file returns the default
                    // encoding.
                    if (bytes[nPos] <= 0x7F)
                        nPos += 1;
                    else if (bytes[nPos] >= 0xC2 && bytes[nPos] <= 0xDF
                        && bytes[nPos + 1] >= 0x80 && bytes[nPos + 1] < 0xC0)
                    {
                        nPos += 2;
                        bUTF8 = true;
                    }
                    else if (nPos + 2 < bytes.Length
                        && bytes[nPos] >= 0xE0 && bytes[nPos] <= 0xEF
                        && bytes[nPos + 1] >= 0x80 && bytes[nPos + 1] < 0xC0
                        && bytes[nPos + 2] >= 0x80 && bytes[nPos + 2] < 0xC0)
                    {
                        nPos += 3;
                        bUTF8 = true;
                    }
                    else if (nPos + 3 < bytes.Length
                        && bytes[nPos] >= 0xF0 && bytes[nPos] <= 0xF4
                        && bytes[nPos + 1] >= 0x80 && bytes[nPos + 1] < 0xC0
                        && bytes[nPos + 2] >= 0x80 && bytes[nPos + 2] < 0xC0
                        && bytes[nPos + 3] >= 0x80 && bytes[nPos + 3] < 0xC0)
                    {
                        nPos += 4;
                        bUTF8 = true;
                    }
                    else
                    {
                        // One invalid sequence anywhere makes the whole file non-UTF-8, even after
                        // valid sequences were seen.
                        bUTF8 = false;
                        break;
                    }
                }
                if (bUTF8)
                    result = Encoding.UTF8;
                else
                    result = Encoding.Default;
            }
            return result;
        }
        /// <summary>
        /// Wraps the text in a UTF-8 HTML pre block, escapes markup characters and turns characters
        /// 160 to 255 into numeric entities. Once more than 85 characters have followed the last
        /// line break, the next space is replaced by a carriage return, so long lines wrap at word
        /// boundaries.
        /// </summary>
        public string HtmlEncode(string s)
        {
            // Null input gives null, not an empty page.
            if (Microsoft.VisualBasic.Information.IsNothing(s))
                return null;
            // The 1.2 factor plus 4 is only a starting capacity; the builder grows when escapes
            // need more room.
            StringBuilder builder = new StringBuilder(Convert.ToInt32(s.Length * 1.2 + 4.0));
            builder.Append("<html><head><meta charset=\"UTF-8\"></head><body><pre>");
            int nCntInSringAfterReturn = 0;
            foreach (char ch in s)
            {
                switch (ch)
                {
                    case '<':
                        builder.Append("&lt;");
                        break;
                    case '>':
                        builder.Append("&gt;");
                        break;
                    case '"':
                        builder.Append("&quot;");
                        break;
                    case '\'':
                        builder.Append("&#39;");
                        break;
                    case '&':
                        builder.Append("&amp;");
                        break;
                    case ' ':
                        // The carriage return takes the space's place instead of being added after
                        // it.
                        if (nCntInSringAfterReturn > 85) {
                            builder.Append(Convert.ToChar(13));
                            nCntInSringAfterReturn = 0;
                        } else
                            builder.Append(" ");
                        break;
                    default:
                        // Characters 160..255 are written as numeric entities, e.g. '©' (169)
                        // becomes "&#169;".
                        if ((ch >= 160) & (ch < 256))
                        {
                            builder.Append("&#");
                            builder.Append(Convert.ToInt16(ch).ToString(CultureInfo.InvariantCulture));
                            builder.Append(";");
                        }
                        else
                            builder.Append(ch);
                        break;
                }
                // The counter follows source characters: CR or LF in the input resets it. After an
                // inserted break it restarts at 1, because the replaced space still counts.
                if ((ch != Convert.ToChar(13))
                 && (ch != Convert.ToChar(10)))
                    nCntInSringAfterReturn += 1;
                else
                    nCntInSringAfterReturn = 0;
            }
            builder.Append("</pre></body></html>");
            return builder.ToString();
        }
        /// <summary>
        /// Renders the file through the HTML engine chosen by nEngineType and flows the content
        /// over as many pages as it needs. It returns null after logging if any step throws.
        /// </summary>
        public Doc LoadHTML(string sFile, int nEngineType)
        {
            Doc doc = new Doc();
            try
            {
                // The default page is made 60 points taller, and the drawing rect is set to cover
                // the whole page.
                doc.MediaBox.Height += 60.0;
                doc.Rect.SetRect(doc.MediaBox);
                // An absolute local path becomes a file URI; a relative path makes the Uri
                // constructor throw, and the catch below handles it.
                Uri uri = new Uri(sFile);
                doc.HtmlOptions.Engine = (EngineType)nEngineType;
                int nID = doc.AddImageUrl(uri.ToString());
                do
                {
                    // Chainable stays true while rendered content is still left over; each pass
                    // adds a page and continues the chain onto it.
                    if (!doc.Chainable(nID))
                        break;
                    doc.Page = doc.AddPage();
                    nID = doc.AddImageToChain(nID);
                }
                while (true);
                return doc;
            }
            catch (Exception e)
            {
                string sMsg = "LoadHTML() error in file '" + sFile + "'. " + "Exception message: " + e.Message;
                this.m_Data.ErrorMsgToLog(ref sMsg);
            }
            doc.Dispose();
            return null;
        }
        /// <summary>
        /// Checks that the file exists, loads it by extension, and optionally validates signatures.
        /// A missing file returns null; a zero-length file is only logged as a warning before
        /// loading goes on.
        /// </summary>
        public Doc ReadFile(string sFile)
        {
            string sMsg;
            if (CFileTools2.IsFileExists(ref sFile) == false)
            {
                sMsg = "ReadFile() error: File '" + sFile + "' not found.";
                this.m_Data.ErrorMsgToLog(ref sMsg);
                return null;
            }
            if (CFileTools2.GetFileLength(ref sFile) == 0)
            {
                sMsg = "ReadFile() warning: Length of file '" + sFile + "' = " + CFileTools2.GetFileLength(ref sFile).ToString();
                this.m_Data.SpannedMsgToLog(ref sMsg);
            }

            Doc docDest = null;
            // A null extension becomes "" and goes to the default branch; lower-casing makes the
            // matching case-insensitive.
            string sFileExt = (CFileTools2.GetFileExt(ref sFile) ?? "").ToLower();
            switch (sFileExt)
            {
                case ".htm":
                case ".html":
                case ".mht":
                case ".mhtml":
                    docDest = LoadHTML(sFile, 0);
                    break;

                case ".psd":
                case ".pdd":
                case ".emf":
                case ".wmf":
                case ".png":
                case ".gif":
                case ".tif":
                case ".tiff":
                case ".bmp":
                case ".swf":
                case ".jpg":
                case ".jpeg":
                case ".jpe":
                    {
                        // Each frame, numbered from 1, becomes its own page sized in points at 72
                        // per inch. A 600 x 300 pixel frame at 300 dpi gives 144 x 72 points.
                        XImage xi = new XImage();
                        xi.SetFile(sFile);
                        docDest = new Doc();
                        int iFrame;
                        var loopTo = xi.FrameCount;
                        for (iFrame = 1; iFrame <= loopTo; iFrame++)
                        {
                            xi.Frame = iFrame;
                            docDest.MediaBox.Height = xi.Height * 72 / xi.VRes;
                            docDest.MediaBox.Width = xi.Width * 72 / xi.HRes;
                            docDest.Page = docDest.AddPage();
                            // The rect is set after the page is sized so the image fills the page.
                            docDest.Rect.SetRect(docDest.MediaBox);
                            docDest.AddImageObject(xi, true);
                        }
                        xi.Clear();
                        xi.Dispose();
                        break;
                    }

                case ".zpl":
                    {
                        // The PDFs are written into the helper folder and not removed here. If
                        // none were produced, LoadDocs returns an empty Doc rather than null.
                        List<string> destFiles = ConvertZPL2PDF(sFile, m_Data.m_hlpVars.m_sHelperFolder, m_Data.m_cmdSet.zpl_dpmm, m_Data.m_cmdSet.zpl_width, m_Data.m_cmdSet.zpl_height);
                        docDest = LoadDocs(destFiles);
                        break;
                    }

                case ".txt":
                case ".php":
                case ".vbs":
                case ".vb":
                case ".cmd":
                case ".bat":
                case ".cpp":
                case ".h":
                case ".java":
                    {
                        Encoding encoding;
                        encoding = GetFileEncoding(sFile);
                        string sText, sHtml;
                        string source;
                        using (StreamReader sr = new StreamReader(sFile, encoding))
                        {
                            sText = sr.ReadToEnd();
                            if (sText.Length == 0)
                                sText = " ";
                            // The escaped page is written to a temporary HTML file in the helper
                            // folder because LoadHTML renders from a file path.
                            sHtml = HtmlEncode(sText);
                            string sTempName = "temp";
                            source = CFileTools2.CombinePath(this.m_Data.m_hlpVars.m_sHelperFolder, (CFileTools2.GetFileName(ref sTempName) + ".html"));
                        }
                        string dest = CFileTools2.CreateUnicueFileName(ref source, false);
                        FileStream stream = new FileStream(dest, FileMode.Create);
                        // StreamWriter without an explicit encoding writes UTF-8 with no byte
                        // order mark, which matches the charset declared by HtmlEncode.
                        StreamWriter w = new StreamWriter(stream);
                        w.Write(sHtml);
                        w.Close();
                        stream.Close();
                        docDest = LoadHTML(dest, 0);
                        break;
                    }

                case ".ppt":
                case ".pptx":
                    {
                        // Presentations are read once with default options and no password.
                        XReadOptions xr = new XReadOptions();
                        docDest = LoadDoc(sFile, xr);
                        break;
                    }

                default:
                    {
                        // Each configured password is tried in order and the first successful read
                        // wins. With an empty password list the loop never runs, so the file is
                        // reported as unopenable.
                        XReadOptions xr = new XReadOptions();
                        xr.OpenPortfolios = false;
                        foreach (var password in m_Data.m_cmdSet.m_SrcPasswords)
                        {
                            xr.Password = password;
                            docDest = LoadDoc(sFile, xr);
                            if (docDest != null)
                                break;
                        }
                        if (docDest == null)
                        {
                            sMsg = "ReadFile() error: Unable to open file '" + sFile + "'.";
                            this.m_Data.ErrorMsgToLog(ref sMsg);
                            return null;
                        }
                        break;
                    }
            }

            // Signature validation runs only when the settings ask for it, and the same Doc is
            // returned either way.
            if (!m_Data.m_cmdSet.m_bValidateSignatures)
                return docDest;
            else
            {
                ValidateSignatures(docDest, this.m_Data);
                return docDest;
            }
        }
    }
}
