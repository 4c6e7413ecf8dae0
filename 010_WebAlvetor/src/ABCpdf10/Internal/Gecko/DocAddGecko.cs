/*
 * Renders a URL or an HTML string into the document through a Gecko renderer. AddHtml saves the
 * markup to a temporary UTF-8 file and passes that file's URI to AddUrl. AddUrl works out a layout
 * width in points and may download the page into a temporary file first. It then makes a first
 * AddImageUrlGecko call to learn render options and a size, and a second call that draws data
 * streamed from a GeckoRpc progress, retrying on failure. Failures return 0 and leave their cause
 * in Exception.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf10.Internal.BinaryFilter;

namespace WebAlvetor.ABCpdf10.Internal.Gecko
{
   internal sealed class DocAddGecko
   {
      private NDoc _doc;
      private NHtmlOptions _options; // cached
      private HtmlManagedOptions _managedOptions;
      /// <summary>
      /// Layout width in pixels; zero means take it from the media settings instead.
      /// </summary>
      private int _width;
      /// <summary>
      /// Failure cause from the last AddUrl call, read back through Exception because AddUrl itself
      /// only returns an item id or 0.
      /// </summary>
      private Exception _exc;

      public DocAddGecko(NDoc doc, HtmlManagedOptions managedOptions, int width)
      {
         _doc = doc;
         _options = new NHtmlOptions(_doc);
         _managedOptions = managedOptions;
         _width = width;
      }

      public Exception Exception
      {
         get { return _exc; }
      }

      public int AddHtml(string html)
      {
         // The temporary file outlives the AddUrl call, so the renderer can still read it; the
         // writer is closed first so the content is flushed to disk.
         using (TempFile file = new TempFile(".html"))
         {
            using (Stream fileStream = file.GetFileStream())
            using (StreamWriter writer = new StreamWriter(fileStream, Encoding.UTF8))
            {
               writer.Write(html);
            }
            return this.AddUrl(new Uri(file.Path).AbsoluteUri);
         }
      }

      public int AddUrl(string url)
      {
         if (string.IsNullOrEmpty(url))
         {
            _exc = PDFException.Create("No URL supplied.");
            return 0;
         }
         double extentX;
         string defaultUserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:38.0) Gecko/20100101 Firefox/38.0";
         // Pixels become points at 72/96, e.g. an InitialWidth of 1024 gives 768; print media
         // already has the document rect width in points.
         if (_width == 0)
         {
            switch ((MediaType)_options.Media)
            {
               case MediaType.Print:
                  extentX = new NRect.D(_doc.Rect).Width;
                  break;
               case MediaType.Screen:
                  extentX = _options.InitialWidth * 72.0 / 96.0;
                  break;
               default:
                  _exc = PDFException.Create("Unrecognized media type.");
                  return 0;
            }
         }
         else
         {
            extentX = _width * 72.0 / 96.0;
         }
         TempFile tempFile = null;
         GeckoRpc.AddUrlProgress progress = null;
         HttpStatusCode statusCode = 0;
         try
         {
            MediaType media = (MediaType)_options.Media;
            string additionalHeaders = _options.HttpAdditionalHeaders; // cache
            // Screen media, POST requests and extra headers are handled by fetching the page here;
            // the renderer is then pointed at the local copy instead of the original URL.
            if (media == MediaType.Screen || _options.RequestMethod == HtmlMethod.Post || ABCWebClient.HasHeaders(additionalHeaders))
            {
               tempFile = new TempFile(".html");
               using (var client = new ABCWebClient(_options, defaultUserAgent, additionalHeaders))
               {
                  using (FileStream fileStream = new FileStream(tempFile.Path, FileMode.OpenOrCreate))
                  {
                     client.DownloadHtmlToFile(url, fileStream, media == MediaType.Screen ? new IBinaryFilter[] { new SheetPoisonFilter() } : null);
                  }
                  HttpWebResponse httpResponse = client.Response as HttpWebResponse;
                  // The status stays 0 when the page was not fetched here or the response was not
                  // HTTP; it is passed to the second AddImageUrlGecko call.
                  if (httpResponse != null) statusCode = httpResponse.StatusCode;
               }
               url = new Uri(tempFile.Path).AbsoluteUri;
            }
            byte[] options = null;
            double width = 0.0;
            double height = 0.0;
            string error;
            // This call only collects data through the callback: a pointer and an int32 length for
            // the options bytes, followed by two doubles for width and height.
            _doc.AddImageUrlGecko(extentX, 0.0, null, -201504, delegate(IntPtr data, IntPtr parameters)
            {
               IntPtr string_data = SafeUtils.Marshal_ReadIntPtr(parameters);
               int int_offset = Marshal.SizeOf(typeof(IntPtr));
               int int_data = SafeUtils.Marshal_ReadInt32(parameters, int_offset);
               if (string_data != IntPtr.Zero)
               {
                  options = new byte[int_data];
                  SafeUtils.Marshal_Copy(string_data, options, 0, int_data);
               }

               int double_offset = int_offset + Marshal.SizeOf(typeof(int));
               width = BitConverter.Int64BitsToDouble(SafeUtils.Marshal_ReadInt64(parameters, double_offset));
               height = BitConverter.Int64BitsToDouble(SafeUtils.Marshal_ReadInt64(parameters, double_offset + Marshal.SizeOf(typeof(Double))));
            }, IntPtr.Zero, out error);
            int item = 0;
            GeckoRpc rpcFactory = null;
            if (error == null)
            {
               // Both sizes are scaled by 127/360 (equal to 25.4/72) with a small margin added,
               // e.g. 612 gives 215.9 + 0.001.
               double width64 = width * 127.0 / 360.0 + 1e-3;
               double height64 = height * 127.0 / 360.0 + 1e-3;
               bool renderHTMLAsync = _doc.GetInfoBool(0, "RenderHTMLAsync");
               rpcFactory = new GeckoRpc(_options, _managedOptions);
               progress = new GeckoRpc.AddUrlProgress(rpcFactory, url, options, width64, height64);
               progress.Start(renderHTMLAsync);
               // Without managed options the loop allows three retries.
               int tries = _managedOptions != null ? _managedOptions.PoolRetryCount : 3;
               while (true)
               {
                  _exc = rpcFactory.Exception;
                  if (_exc == null)
                  {
                     error = null;
                     // Any item drawn by a failed earlier attempt is deleted, so at most one item
                     // remains.
                     if (item != 0) _doc.DeleteItem(item);
                     try { item = _doc.AddImageUrlGecko(width, height, options, (int)statusCode, progress.ReadData, IntPtr.Zero, out error); }
                     catch (Exception ex) { _exc = ex; }
                  }
                  // Stops on success or once the retries are used up, keeping the last error.
                  if ((error == null && _exc == null) || tries <= 0) break;
                  if (!progress.Retry() && rpcFactory.Exception == null)
                  {
                     // When the progress cannot retry and the RPC layer reports nothing, only a
                     // blank render leads to a fresh progress; any other error ends the loop.
                     if (error != "HTML render is blank.\r\n") break;
                     progress.Dispose();
                     progress = new GeckoRpc.AddUrlProgress(rpcFactory, url, options, width64, height64);
                     progress.Start(renderHTMLAsync);
                  }
                  tries--;
               }
               progress.Dispose();
               progress = null;
            }
            // A failbit error that comes with an RPC exception is not wrapped; the RPC exception
            // is reported directly instead.
            if (error != null && (rpcFactory == null || rpcFactory.Exception == null || error != "ios_base::failbit set\r\n"))
            {
               _exc = PDFException.Create(error, (rpcFactory == null) ? null : rpcFactory.Exception);
            }
            else if (rpcFactory.Exception != null)
            {
               if (error != null || _exc != null)
               {
                  _exc = rpcFactory.Exception;
               }
            }
            return item;
         }
         finally
         {
            // Also runs on early exits and exceptions, so the downloaded copy and any live
            // progress are released.
            if (tempFile != null) tempFile.Dispose();
            if (progress != null) progress.Dispose();
         }
      }
   }
}
