/*
 * Downloads one URL per instance for the explorer's worker threads. Download builds a GET request
 * with the explorer's proxy, credentials, timeout and user agent, reads the whole body of a 200
 * response, and stores it as a WebFile in Visited under the final response address. Text responses
 * go to the spider's own HtmlParser, which queues further links. Failures are traced, and after a
 * 403 an existing Visited entry is handed back through GotAHREF for another try.
 */
using System;
using System.Net;
using System.Threading;
using System.IO;
using System.Collections;
using System.Diagnostics;

namespace WebAlvetor.ABCpdf10.Internal {
    internal sealed class UrlSpider {
        /// <summary>
        /// Must be set before Download; replaced by the response address after a redirect.
        /// </summary>
        public Uri WebPage;
        HtmlParser _parser;
        UrlExplorer _explorer;

        public UrlSpider(UrlExplorer explorer) {
            _explorer = explorer;
            _parser = new HtmlParser(_explorer);
        }

        public void Download() {
            Download("");
        }

        /// <summary>
        /// localPath is the relative save path given to the new WebFile, "" for the main page.
        /// </summary>
        public void Download(string localPath) {
            HttpWebResponse webResponse = null;

            DateTime dt, et;
            TimeSpan ts;

            try {
                dt = System.DateTime.Now;

                Trace.WriteLine(">>>START:  " + WebPage.AbsoluteUri + " Start Time: " + dt.ToString());
                // GetResponse throws WebException for error statuses, timeouts and connection
                // failures, handled below.
                webResponse = CreateRequest("GET").GetResponse() as HttpWebResponse;
                et = System.DateTime.Now;

                Trace.WriteLine(">>>END:  " + WebPage.AbsoluteUri + " END Time: " + et.ToString());

                ts = et.Subtract(dt);
                Trace.WriteLine("Time elapsed: " + ts.Milliseconds);

                // Only 200 stores anything; other statuses reaching here are just reported.
                if (webResponse.StatusCode == HttpStatusCode.OK) {
                    // ContentLength is -1 when the server sends none; ReadToEnd then uses its
                    // default buffer.
                    byte[] bytes = ReadToEnd(webResponse.GetResponseStream(), webResponse.ContentLength);
                    WebFile file = new WebFile(localPath);
                    file.ResponseBytes = bytes;
                    file.ContentType = webResponse.ContentType;
                    WebPage = webResponse.ResponseUri; // here we keep intermediate objects which might be created as a result of a redirection or a HTTP authentication
                    // The check and set of StartPage share the Visited lock, so only one thread
                    // sets it.
                    lock (((ICollection)_explorer.Visited).SyncRoot) {
                        if (_explorer.StartPage == null)
                            _explorer.StartPage = WebPage.AbsoluteUri;
                        // The entry queued for this address, or stored by another thread, is
                        // replaced by the downloaded file.
                        _explorer.Visited[WebPage.AbsoluteUri] = file;
                    }
                    // Ordinal, case-sensitive test, e.g. "text/html" and "text/css" are parsed
                    // while "image/png" is not.
                    if (webResponse.ContentType.IndexOf("text", StringComparison.Ordinal) != -1) {
                        _parser.CurrentURI = WebPage;
                        _parser.ContentEncoding = webResponse.ContentEncoding;
                        _parser.Parse();
                    }
                }
                _explorer.ReportStatusCode(WebPage.AbsoluteUri, webResponse.StatusCode);
            }
            catch (WebException e) {
                if (e.Response != null) {
                    HttpStatusCode status = (e.Response as HttpWebResponse).StatusCode;
                    _explorer.ReportStatusCode(WebPage.AbsoluteUri, status);
                    _explorer.ReportError(this, WebPage.AbsoluteUri, e);
                    // A 403 is retried through GotAHREF only when the address already has a
                    // Visited entry; AddToTheQueue bounds the retries. Monitor locks are
                    // reentrant, so GotAHREF can take the same lock again.
                    if (status == HttpStatusCode.Forbidden) {
                        WebFile tmp;
                        lock (((ICollection)_explorer.Visited).SyncRoot) {
                            if (_explorer.Visited.TryGetValue(WebPage.AbsoluteUri, out tmp)) {
                                _explorer.GotAHREF(WebPage, tmp.LocalPath, tmp.DownloadAttempts);
                            }
                        }
                    }
                    e.Response.Close();
                }
                else
                    _explorer.ReportError(this, WebPage.AbsoluteUri, e);
            }
            finally {
                if (webResponse != null) webResponse.Close();
            }
        }

        /// <summary>
        /// Each request gets a new CookieContainer, so cookies are not carried between downloads.
        /// </summary>
        HttpWebRequest CreateRequest(string method) {
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(WebPage);
            webRequest.CookieContainer = new CookieContainer();

            // Proxy credentials are used only when both user and password are set; otherwise the
            // default credentials are sent.
            if (_explorer.ProxyUrl != "") { // create proxy if user chose to do so
                WebProxy proxy = new WebProxy(_explorer.ProxyUrl);
                if (_explorer.ProxyUser != "" && _explorer.ProxyPassword != "")
                    proxy.Credentials = new NetworkCredential(_explorer.ProxyUser, _explorer.ProxyPassword);
                else proxy.Credentials = CredentialCache.DefaultCredentials;
                webRequest.Proxy = proxy;
            }

            if (_explorer.AuthenticationUser != "" && _explorer.AuthenticationPassword != "")
                webRequest.Credentials = new NetworkCredential(_explorer.AuthenticationUser, _explorer.AuthenticationPassword);
            else webRequest.Credentials = CredentialCache.DefaultCredentials;
            webRequest.Method = method;
            webRequest.Timeout = _explorer.RequestTimeout;
            webRequest.UserAgent = _explorer.UserAgent;
            return webRequest;
        }

        /// <summary>
        /// Reads until the stream ends. The buffer starts at the known length or 32768; when it
        /// fills, one extra byte tells the end from more data, and more data doubles the buffer.
        /// E.g. an exact 100-byte length returns the filled buffer as is, while an unknown 50000
        /// bytes grows to 65536 and is trimmed to 50000.
        /// </summary>
        static byte[] ReadToEnd(Stream stream, long initialLength) {
            if (stream == null)
                return null;
            if (initialLength < 1)
                initialLength = 32768; // size of the buffer used in HttpWebRequest class

            int chunk;
            int chunkSize;
            byte[] buffer = new byte[initialLength];
            int totalBytes = 0;

            while ((chunk = stream.Read(buffer, totalBytes, buffer.Length - totalBytes)) > 0) {
                totalBytes += chunk;
                if (totalBytes == buffer.Length) {
                    chunkSize = stream.ReadByte();
                    if (chunkSize == -1)
                        return buffer;

                    byte[] tmp = new byte[buffer.Length * 2];
                    Array.Copy(buffer, tmp, buffer.Length);
                    tmp[totalBytes] = (byte)chunkSize;
                    buffer = tmp;
                    ++totalBytes;
                }
            }
            byte[] result = new byte[totalBytes];
            Array.Copy(buffer, result, totalBytes);
            return result;
        }
    }
}
