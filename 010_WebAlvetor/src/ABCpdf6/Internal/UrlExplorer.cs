/*
 * Downloads web pages for a crawler and records each result in a table shared with a UrlExplorer.
 * A WebFile holds one downloaded resource: its bytes, content type, local path and attempt count.
 * A UrlSpider issues a GET for webPage, reads the whole body, stores a WebFile in explorer.visited
 * under the final absolute URI, and hands text responses to an HtmlParser that shares the same
 * explorer. Status codes and errors go back to the explorer. Writes to visited and StartPage
 * happen under the table's SyncRoot lock, because several spiders can share one explorer. webPage
 * must be set before Download is called.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Mime;
using System.Text;
using System.Diagnostics;

namespace WebAlvetor.ABCpdf6.Internal
{
	#region WebFile
	internal class WebFile
	{
		internal byte[] responseBytes;
		internal string localPath = String.Empty;
		internal string contentType = String.Empty;
		/// <summary>
		/// Starts at 1 and is passed back to GotAHREF when a 403 page is queued again.
		/// </summary>
		internal short downloadAttempts = 1;
		internal System.Text.Encoding detectedEncoding;
		public WebFile(string path)
		{
			localPath = path;
		}
		public WebFile()
			: this(String.Empty)
		{ }
	}
	#endregion
	#region UrlSpider
	internal class UrlSpider
	{
		/// <summary>
		/// Set by the caller before Download; after a successful response it is replaced by the
		/// response URI, so redirects change it.
		/// </summary>
		internal Uri webPage;
		HtmlParser _parser = null;
		UrlExplorer _explorer;

		internal UrlSpider(UrlExplorer explorer)
		{
			_explorer = explorer;
			_parser = new HtmlParser(_explorer);
		}

		internal void Download()
		{
			Download(String.Empty);
		}

		internal void Download(string localPath)
		{
			HttpWebResponse response = null;

			try
			{
				DateTime dtStart, dtEnd;
				TimeSpan span;

				try
				{
					dtStart = DateTime.Now;

					Trace.WriteLine(">>>START:  " + webPage.AbsoluteUri + " Start Time: " + dtStart.ToString());
					// HttpWebRequest throws a WebException for error statuses such as 404 or 403,
					// so those reach the catch block instead of the OK test below.
					response = (HttpWebResponse)CreateRequest("GET").GetResponse();

					dtEnd = DateTime.Now;
					Trace.WriteLine(">>>END:  " + webPage.AbsoluteUri + " END Time: " + dtEnd.ToString());


					span = dtEnd.Subtract(dtStart);
					Trace.WriteLine("Time elapsed: " + (long)span.TotalMilliseconds);


					if (response.StatusCode == HttpStatusCode.OK)
					{
						byte[] temp = ReadToEnd(response.GetResponseStream(), response.ContentLength);
						WebFile newEntry = new WebFile(localPath);

						newEntry.responseBytes = temp;

						newEntry.contentType = response.ContentType;

						// Keying visited by ResponseUri stores a redirected page under its final
						// address.
						webPage = response.ResponseUri;

						// The first spider to store a page also fixes StartPage; the lock keeps
						// that test-and-set and the table write atomic across threads.
						lock (_explorer.visited.SyncRoot)
						{
							if (_explorer.StartPage == null)
							{
								_explorer.StartPage = webPage.AbsoluteUri;
							}
							_explorer.visited[webPage.AbsoluteUri] = newEntry;
						}

						// Any content type containing "text" is parsed, for example text/html or
						// text/css. The parser gets the URI for resolving links and the response's
						// Content-Encoding value.
						if (response.ContentType.IndexOf("text") != -1)
						{
							_parser.currentURI = webPage;
							_parser.contentEncoding = response.ContentEncoding;
							_parser.Parse();
						}
					}

					// Reached for every response that did not throw, including non-OK statuses
					// that stored nothing.
					_explorer.ReportStatusCode(webPage.AbsoluteUri, response.StatusCode);
				}
				catch (WebException webEx)
				{
					if (webEx.Response != null)
					{
						HttpStatusCode statusCode = ((HttpWebResponse)webEx.Response).StatusCode;
						_explorer.ReportStatusCode(webPage.AbsoluteUri, statusCode);
						_explorer.ReportError(this, webPage.AbsoluteUri, webEx);

						if (statusCode == HttpStatusCode.Forbidden)
						{
							//If we get a 403 deny status.  Ignore this page so that we dont try to download it again, as we
							//already have it once.  Then resend the request so that another thread can pick it up.
							lock (_explorer.visited.SyncRoot)
							{
								WebFile entry = (WebFile)_explorer.visited[webPage.AbsoluteUri];
								if (entry != null)
								{
									_explorer.GotAHREF(webPage, entry.localPath, entry.downloadAttempts);
								}
							}
						}
						// Closes the error response; the finally block sees only the normal
						// response variable, which is still null here.
						webEx.Response.Close();
					}
					else
					{
						_explorer.ReportError(this, webPage.AbsoluteUri, webEx);
					}
				}

			}
			finally
			{
				// Any response received is closed here.
				if (response != null)
				{
					response.Close();
					response = null;
				}
			}
		}


		/// <summary>
		/// The proxy is used only when proxyUrl is not empty. Named credentials for the proxy or
		/// the site are used only when both user and password are non-empty; otherwise the
		/// process's default credentials are sent.
		/// </summary>
		private HttpWebRequest CreateRequest(string method)
		{

			HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(webPage);
			if (_explorer.proxyUrl != String.Empty)
			{
				WebProxy myProxy = new WebProxy(_explorer.proxyUrl);
				if (_explorer.proxyUser != String.Empty && _explorer.proxyPassword != String.Empty)
				{
					myProxy.Credentials = new System.Net.NetworkCredential(_explorer.proxyUser, _explorer.proxyPassword);
				}
				else
				{
					myProxy.Credentials = CredentialCache.DefaultCredentials;
				}
				request.Proxy = myProxy;
			}

			if (_explorer.authenticationUser != String.Empty && _explorer.authenticationPassword != String.Empty)
			{
				request.Credentials = new System.Net.NetworkCredential(_explorer.authenticationUser, _explorer.authenticationPassword);
			}
			else
			{
				request.Credentials = CredentialCache.DefaultCredentials;
			}


			request.Method = method;
			request.Timeout = _explorer.requestTimeout;
			request.UserAgent = _explorer.userAgent;

			return request;
		}
		/// <summary>
		/// Reads a stream whose length may be unknown. For example, with ContentLength -1 and a
		/// 40000-byte body, the buffer starts at 32768 bytes. When it fills, a one-byte probe finds
		/// more data, so the buffer doubles to 65536 and position becomes 32769. Reading stops at
		/// 40000 bytes, and the result is trimmed to that size. If the probe returns -1, the full
		/// buffer is returned without copying.
		/// </summary>
		private static byte[] ReadToEnd(Stream stream, long initialLength)
		{
			if (stream == null)
			{
				return null;
			}

			// Initialize buffer
			if (initialLength < 1)
			{
				// Default
				initialLength = 32768;
			}

			byte[] buffer = new byte[initialLength];
			int position = 0;
			int chunk = 0;
			while ((chunk = stream.Read(buffer, position, buffer.Length - position)) > 0)
			{
				position += chunk;

				// If we reached the end of the buffer check to see if there's more data
				if (position == buffer.Length)
				{
					int nextByte = stream.ReadByte();
					if (nextByte == -1)
					{
						// Great we are done, the buffer is exactly the right size
						return buffer;
					}

					// Resize the buffer
					byte[] newBuffer = new byte[buffer.Length * 2];
					Array.Copy(buffer, newBuffer, buffer.Length);
					newBuffer[position] = (byte)nextByte;
					buffer = newBuffer;
					position++;
				}
			}

			// We are done, trim to size and return
			byte[] trimmedBuffer = new byte[position];
			Array.Copy(buffer, trimmedBuffer, position);
			return trimmedBuffer;
		}
	}
	#endregion
}
