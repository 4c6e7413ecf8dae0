/*
 * Fetches one URL with a GET request built from the explorer's proxy, credential, timeout and user
 * agent settings, reads the whole body, and on 200 OK stores it in the explorer's Visited map
 * under the final response URI. Text responses are then handed to HtmlParser with that URI and the
 * response's encoding header. Errors are logged through the explorer, and a 403 for a URL already
 * in Visited asks the explorer to queue a retry. One spider serves one work item, and WebPage
 * moves from the requested URI to the redirected one during Download.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Diagnostics;

namespace WebAlvetor.ABCpdf11.Internal
{
    internal sealed class UrlSpider
    {
        // WebPage represents a web page in the site form a given URL become a class member
        public Uri WebPage;

        HtmlParser _parser;

        UrlExplorer _explorer;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="explorer"></param>
        public UrlSpider(UrlExplorer explorer)
        {
            this._explorer = explorer;
            // Parser holds the html content that has been downloaded
            this._parser = new HtmlParser(_explorer);
        }


        public void Download()
        {
            Download("");
        }

        /// <summary>
        /// localPath comes from the work item and is relative to the output folder, or empty for
        /// the main file.
        /// </summary>
        public void Download(string localPath)
        {
            HttpWebResponse webResponse = null;
            try
            {

                DateTime timeStart = DateTime.Now;

                System.Diagnostics.Trace.WriteLine(">>>START:  " + WebPage.AbsoluteUri + " Start Time: " + timeStart.ToString());

                // GetResponse throws WebException for error statuses and network failures, which
                // the catch below handles.
                webResponse = (HttpWebResponse)CreateRequest("GET").GetResponse();


                DateTime timeEnd = DateTime.Now;

                System.Diagnostics.Trace.WriteLine(">>>END:  " + WebPage.AbsoluteUri + " END Time: " + timeEnd.ToString());

                TimeSpan ts = timeEnd.Subtract(timeStart);

                System.Diagnostics.Trace.WriteLine("Time elapsed: " + (long)ts.TotalMilliseconds);


                // Only 200 responses are stored; any other status that does not throw is just
                // reported.
                if (webResponse.StatusCode == HttpStatusCode.OK)
                {
                    // Get the data into a byte array
                    byte[] rsp = ReadToEnd(webResponse.GetResponseStream(), webResponse.ContentLength);

                    WebFile file = new WebFile(localPath);
                    file.ResponseBytes = rsp;
                    file.ContentType = webResponse.ContentType;

                    // Switches to the URI after redirects, so the Visited key, StartPage, the
                    // parser base and the status report all use the final address.
                    WebPage = webResponse.ResponseUri;

                    // StartPage and Visited are set under the lock AddToTheQueue uses; the first
                    // page to succeed in a call becomes StartPage, and the indexer overwrites any
                    // earlier entry for this URI, such as one added before the crawl.
                    lock (((System.Collections.ICollection)_explorer.Visited).SyncRoot)
                    {
                        // If the current web page is the starting point then assign a value to StartPage
                        if (_explorer.StartPage == null)
                            _explorer.StartPage = WebPage.AbsoluteUri;
                        // Save the downloaded html file to the hash table.

                        _explorer.Visited[WebPage.AbsoluteUri] = file;
                    }

                    // If the downloaded file contains some HTML parent the html content to the Parser
                    // Convert the rsp byte array to a string and keep on the HTML tag processing
                    if (webResponse.ContentType.IndexOf("text", StringComparison.Ordinal) != -1)
                    {
                        // start scanning
                        _parser.CurrentURI = WebPage;
                        _parser.ContentEncoding = webResponse.ContentEncoding;
                        // Parsing the HTML (reading tags in the URL source code) and detect the links
                        _parser.Parse();
                    }
                }

                _explorer.ReportStatusCode(WebPage.AbsoluteUri, webResponse.StatusCode);
            }
            catch (WebException err)
            {
                // A WebException with a response means the server answered with an error status;
                // without one it is a connection failure or timeout and is only logged.
                if (err.Response != null)
                {
                    HttpStatusCode statusCode = ((HttpWebResponse)err.Response).StatusCode;
                    _explorer.ReportStatusCode(WebPage.AbsoluteUri, statusCode);
                    _explorer.ReportError(this, WebPage.AbsoluteUri, err);

                    // Only a 403 for a URI already in Visited leads to a retry request, and
                    // GotAHREF decides from the attempt count whether it is queued. AddToTheQueue
                    // takes this same lock again, which Monitor allows on the same thread.
                    if (statusCode == HttpStatusCode.Forbidden)
                    {
                        lock (((System.Collections.ICollection)_explorer.Visited).SyncRoot)
                        {
                            WebFile file;
                            if (_explorer.Visited.TryGetValue(WebPage.AbsoluteUri, out file))
                            {
                                _explorer.GotAHREF(WebPage, file.LocalPath, file.DownloadAttempts);
                            }
                        }
                    }
                    err.Response.Close();
                }
                else
                {
                    _explorer.ReportError(this, WebPage.AbsoluteUri, err);
                }
            }
            finally
            {
                if (webResponse != null)
                {
                    webResponse.Close();
                }
            }
        }

        #region Http Request
        /// <summary>
        /// Empty strings mean unset: no proxy is set without a proxy URL, and default credentials
        /// are used unless both user and password are given. A new cookie container per request
        /// means no cookies carry over between pages.
        /// </summary>
        private HttpWebRequest CreateRequest(string method)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(WebPage);

            // Cookies
            request.CookieContainer = new CookieContainer();

            // Proxy server
            if (_explorer.ProxyUrl != "")
            {
                WebProxy webProxy = new WebProxy(_explorer.ProxyUrl);

                if (_explorer.ProxyUser != "" && _explorer.ProxyPassword != "")
                {
                    webProxy.Credentials = new NetworkCredential(_explorer.ProxyUser, _explorer.ProxyPassword);
                }
                else
                {
                    webProxy.Credentials = CredentialCache.DefaultCredentials;
                }
                request.Proxy = webProxy;
            }


            // Authentication
            if (_explorer.AuthenticationUser != "" && _explorer.AuthenticationPassword != "")
            {
                request.Credentials = new NetworkCredential(_explorer.AuthenticationUser, _explorer.AuthenticationPassword);
            }
            else
            {
                request.Credentials = CredentialCache.DefaultCredentials;
            }

            request.Method = method;
            request.Timeout = _explorer.RequestTimeout;
            request.UserAgent = _explorer.UserAgent;

            return request;
        }

        /// <summary>
        /// Fills a buffer of the Content-Length size, or 32768 bytes when the length is unknown
        /// (-1) or 0. When the buffer fills, one extra byte is read to tell the end of the stream
        /// from more data; if there is more, the buffer doubles. Example: length 100 with 150 bytes
        /// sent fills 100, reads byte 101, grows to 200, reads 49 more and returns a 150-byte copy.
        /// A null stream gives null.
        /// </summary>
        private static byte[] ReadToEnd(Stream stream, long initialLength)
        {
            if (stream == null)
                return null;

            if (initialLength < 1)
                initialLength = 32768L;

            byte[] buffer = new byte[initialLength];
            int read = 0;

            int chunk;
            while ((chunk = stream.Read(buffer, read, buffer.Length - read)) > 0)
            {
                read += chunk;

                if (read == buffer.Length)
                {
                    int nextByte = stream.ReadByte();
                    if (nextByte == -1)
                        return buffer;

                    byte[] newBuffer = new byte[buffer.Length * 2];
                    Array.Copy(buffer, newBuffer, buffer.Length);
                    newBuffer[read] = (byte)nextByte;
                    buffer = newBuffer;
                    read++;
                }
            }
            byte[] ret = new byte[read];
            Array.Copy(buffer, ret, read);
            return ret;
        }
        #endregion
    }
}
