// Stand-in for the ZPL label service, which is not on this machine: it takes the labels posted to
// .../{dpmm}dpmm/labels/{width}x{height}/ (size in inches) and answers a PDF with one page of that size
// per label (each "^XA ... ^XZ"), showing the label's field data (^FD ... ^FS) as lines of text. Bar
// codes and graphics are not drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using WebAlvetor.ABCpdf12;

namespace LabelService
{
    public class LabelServer : IDisposable
    {
        private readonly HttpListener m_Listener = new HttpListener();
        private Thread m_Thread;

        public LabelServer(string prefix)
        {
            m_Listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            m_Listener.Start();
            m_Thread = new Thread(Serve) { IsBackground = true };
            m_Thread.Start();
        }

        public void Dispose()
        {
            m_Listener.Close();
        }

        private void Serve()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_Listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Answer(context);
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            using (HttpListenerResponse response = context.Response)
            {
                Match size = Regex.Match(context.Request.Url.AbsolutePath, @"/(\d+)dpmm/labels/([0-9.]+)x([0-9.]+)/?$");
                if (context.Request.HttpMethod != "POST" || !size.Success)
                {
                    response.StatusCode = 404;
                    return;
                }
                string zpl;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    zpl = reader.ReadToEnd();
                double width = double.Parse(size.Groups[2].Value, CultureInfo.InvariantCulture) * 72;
                double height = double.Parse(size.Groups[3].Value, CultureInfo.InvariantCulture) * 72;

                byte[] pdf = LabelsToPdf(zpl, width, height);
                if (pdf == null)
                {
                    response.StatusCode = 400;
                    return;
                }
                response.ContentType = "application/pdf";
                response.ContentLength64 = pdf.Length;
                response.OutputStream.Write(pdf, 0, pdf.Length);
            }
        }

        /// <summary>
        /// One page of width x height points per label; null when there is no label.
        /// </summary>
        public static byte[] LabelsToPdf(string zpl, double width, double height)
        {
            MatchCollection labels = Regex.Matches(zpl, @"\^XA(.*?)\^XZ", RegexOptions.Singleline);
            if (labels.Count == 0)
                return null;
            using (Doc doc = new Doc())
            {
                doc.MediaBox.String = "0 0 " + width.ToString(CultureInfo.InvariantCulture) + " " + height.ToString(CultureInfo.InvariantCulture);
                doc.FontSize = 12;
                foreach (Match label in labels)
                {
                    doc.Page = doc.AddPage();
                    List<string> lines = new List<string>();
                    foreach (Match field in Regex.Matches(label.Groups[1].Value, @"\^FD(.*?)\^FS", RegexOptions.Singleline))
                        lines.Add(field.Groups[1].Value);
                    doc.Rect.SetRect(doc.MediaBox);
                    doc.Rect.Inset(9, 9);
                    if (lines.Count > 0)
                        doc.AddText(string.Join("\n", lines));
                }
                return doc.GetData();
            }
        }
    }
}
