/*
 * Renders a URL or an HTML string into the wrapped document through the Gecko engine and returns
 * the id the document assigns to the result. AddHtml saves the markup to a temporary UTF-8 file
 * and passes that file's URI to AddUrl. For screen media or POST requests, AddUrl first downloads
 * the page to a local file. It then widens the shared options for the duration of the native call
 * and restores them afterwards. Any error text reported by the engine is kept in the Exception
 * property instead of being thrown.
 */
namespace WebAlvetor.ABCpdf9.Internal.Gecko {

	using System;
	using System.IO;
	using System.Net;
	using System.Text;

	using WebAlvetor.ABCpdf9.Internal.BinaryFilter;

	internal sealed class DocAddGecko {

		private const string _geckoUserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:2.0b8pre) Gecko/20101214 Firefox/4.0b8pre";
		/*
		 * Private
		 */
		NDoc _doc;
		NHtmlOptions _options;
		HtmlManagedOptions _managedOptions;
		int _width;
		/// <summary>
		/// Set by each AddUrl call: null when the engine reports no error text, otherwise built
		/// from that text and the callback's exception.
		/// </summary>
		Exception _exc;
		/*
		 * Public
		 */
		public DocAddGecko(NDoc doc, HtmlManagedOptions managedOptions, int width) {
			_doc = doc;
			_options = new NHtmlOptions(_doc);
			_managedOptions = managedOptions;
			_width = width;
		}

		public Exception Exception {
			get {
				return _exc;
			}
		}

		public int AddHtml(string html) {
			using (TempFile file = new TempFile(".html")) {
				using (StreamWriter write = new StreamWriter(file.GetFileStream(), Encoding.UTF8)) {
					write.Write(html);
				}
				// The temporary file is disposed only after AddUrl returns, so the engine can
				// still read it from disk.
				return AddUrl(new Uri(file.Path).AbsoluteUri);
			}
		}

		public int AddUrl(string url) {
			int width, geckoWidth;

			//decide on rendered viewport size
			if (_width == 0) {
				width = 0;
				geckoWidth = (int)CalculateGeckoPaperWidth();
			} else {
				width = _options.InitialWidth;
				// Converts a 96-dpi pixel width to 72-dpi points with integer arithmetic, for
				// example 1024 * 72 / 96 = 768.
				geckoWidth = _width * 72 / 96;
			}

			TempFile tempFile = null;
			try {

				//download html for print view
				HttpStatusCode status = 0;
				MediaType mediaType = (MediaType)_options.Media;
				if (mediaType == MediaType.Screen || _options.RequestMethod == RequestMethod.Post) {
					tempFile = new TempFile(".html");
					using (ABCWebClient webClient = new ABCWebClient(_options, _geckoUserAgent)) {
						using (FileStream fileStream = new FileStream(tempFile.Path, FileMode.OpenOrCreate)) {
							webClient.DownloadHtmlToFile(url, fileStream, mediaType == MediaType.Screen ? new IBinaryFilter[] { new SheetPoisonFilter() } : null);
						}
						HttpWebResponse response = webClient.Response as HttpWebResponse;
						if (response != null) {
							status = response.StatusCode;
						}
					}
					// From here on the engine loads the downloaded copy instead of the original
					// address.
					url = new Uri(tempFile.Path).AbsoluteUri;
				}

				//temporarily update initial width for gecko rendering
				if (_width != 0) {
					_options.InitialWidth = geckoWidth;
				}

				using (GeckoCallback callback = new GeckoCallback(_options, _managedOptions)) {
					string capturedGeckoError;
					int id = _doc.AddImageUrlGecko(url, geckoWidth, (int)status, callback.Callback, out capturedGeckoError);
					_exc = capturedGeckoError == null ? null : PDFException.Create(capturedGeckoError, callback.Exception);
					return id;
				}
			} finally {
				//restore initial width
				if (_width != 0) {
					// The finally block puts back the width saved before the call, even when the
					// native call throws.
					_options.InitialWidth = width;
				}

				//dispose of print view
				if (tempFile != null) {
					tempFile.Dispose();
				}
			}
		}

		private double CalculateGeckoPaperWidth() {
			switch ((MediaType)_options.Media) {
				case MediaType.Print:
					// Print media uses the document rectangle's width; the cast in AddUrl
					// truncates it to an int.
					return new NRect.D(_doc.Rect).Width;
				case MediaType.Screen:
					// Screen media converts pixels to points, for example 800 * 72.0 / 96.0 =
					// 600.0.
					return _options.InitialWidth * 72.0 / 96.0;
				default:
					throw PDFException.Create("Unrecognized media type.");
			}
		}
	}
}
