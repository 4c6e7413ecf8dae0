/*
 * Adds a URL or an HTML string to a Doc through the MSHTML engine. AddUrl checks that a local file
 * exists and applies IE-version options, then takes one of three routes: an out-of-process render
 * through a staged temp file, an in-process render after a one-time bootstrap, or downloading the
 * page itself with an IE8 compatibility filter and rendering the local copy. The bootstrap method
 * is decided from doc settings, but the bootstrap work runs only once per process. AddHtml writes
 * the HTML to a temp file and passes its URI back through AddUrl.
 */
using System;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using WebAlvetor.TaskGarden;
using WebAlvetor.TaskGarden.Core;
using WebAlvetor.ABCpdf8.Internal.BinaryFilter;

namespace WebAlvetor.ABCpdf8.Internal.MSHtml
{
	static class DocAddMSHtml
	{
		private const string _ie8UserAgent = "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.1; Trident/4.0)";
		static bool sBootstrappedIE9 = false;

		enum IEBootstrapMethod
		{
			DoNothing = 0,
			OutProcDllHook = 1,
			HackRegistry = 2,
			WriteToRegistry = 3,
			InProcDllHook = 4
		}

		/// <summary>
		/// The first stage renders into a temp .dat file with the page cache off, restored in
		/// finally. AddImageUrlStaged then reads that file as stage 2.
		/// </summary>
		static int AddUrlOutProc(Doc doc, String url, bool paged, int width, bool disableCache, out String err)
    {
      using (TempFile tempFile = new TempFile(".dat"))
      {
        bool originalState = doc.HtmlOptions.PageCacheEnabled;
        doc.HtmlOptions.PageCacheEnabled = false;
        try
        {
          WebAlvetor.ABCpdf8.Internal.MSHtml.FirstStageRendererAgent.Render(url, paged, width, disableCache, tempFile.Path, doc.HtmlOptions);
        }
        finally
        {
          doc.HtmlOptions.PageCacheEnabled = originalState;
        }
        return doc.mDoc.AddImageUrlStaged(url, paged, width, disableCache, out err, 2, tempFile.Path);
      }
 		}

    static int AddUrlImpl(Doc doc, String url, bool paged, int width, bool disableCache, out String err)
    {
      return doc.mDoc.AddImageUrl(url, paged, width, disableCache, out err);
    }

		/// <summary>
		/// A nonzero IEPreferOutProc wins. MSHtmlBootstrap values 1, 2 and 3 are used as given.
		/// Anything else falls back by IE version; for example, IEPreferOutProc 0 with
		/// MSHtmlBootstrap 0 on IE9 yields WriteToRegistry.
		/// </summary>
		static IEBootstrapMethod DecideIEBootstrapMethod(Doc doc)
		{
			var preferOutProc = doc.GetInfoInt(0, "IEPreferOutProc");
			if (preferOutProc != 0)
				return IEBootstrapMethod.OutProcDllHook;

			var setting = (IEBootstrapMethod)doc.GetInfoInt(0, "MSHtmlBootstrap");
			// These are fine, do as requested
			if (setting == IEBootstrapMethod.OutProcDllHook
				|| setting == IEBootstrapMethod.HackRegistry
				|| setting == IEBootstrapMethod.WriteToRegistry)
			{
				return setting;
			}

			// Any version after IE9 don't load gdi32 with the registry keys typically set on a machine with IE9
			// so don't do anything.
			if (IEMediator.IsIE9)
				return IEBootstrapMethod.WriteToRegistry;
			
			return IEBootstrapMethod.DoNothing;
		}

    /// <summary>
    /// Renders a trivial local page in a throwaway Doc so the engine starts up under the
    /// bootstrapped settings. A zero result while the HKLM-only registry policy is present is
    /// reported as a configuration failure.
    /// </summary>
    static void AddDummyHtml()
    {
      ClassicAspLiberator.Run(delegate
      {
        using (Doc hackDoc = new Doc())
        {
					using (var tempFile = new TempFile(".html"))
					{
						File.WriteAllText(tempFile.Path, "hello world");
						hackDoc.HtmlOptions.HostWebBrowser = false;
            string hackErr;
            var text = AddUrlImpl(hackDoc, tempFile.Uri, false, 0, true, out hackErr);
            if (text == 0 && IERegistryReader.IsHklmOnly)
            {
              throw PDFException.Create("Failed to configure MSHTML engine due to the presence of registry key HKLM\\SOFTWARE\\Policies\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\Security_HKLM_only. Please refer to the 'MSHtmlBootstrap' option for an alternative configuration method.");
            }
          }
        }
      });
    }

		static void BootstrapIEIfNeeded(Doc doc)
		{
			// The flag is set after the switch even for DoNothing, so later calls skip
			// bootstrapping even if the doc settings change.
			if (sBootstrappedIE9)
				return;
			var bootstrapMethod = DecideIEBootstrapMethod(doc);
			switch (bootstrapMethod)
			{
				case IEBootstrapMethod.HackRegistry:
					using (new IEMediator.GdiRegistryHack())
					{
						AddDummyHtml();
					}
					break;
				case IEBootstrapMethod.InProcDllHook:
					IEMediator.Hijack();
					break;
				case IEBootstrapMethod.WriteToRegistry:
					IEMediator.ConfigureIEForGdi();
					AddDummyHtml();
					break;
				case IEBootstrapMethod.DoNothing:
				case IEBootstrapMethod.OutProcDllHook:
					break;
				default:
					Debug.Assert(false);
					break;
			}
			sBootstrappedIE9 = true;
		}

		public static int AddUrl(Doc doc, String url, bool paged, int width, bool disableCache, out string err)
    {
      var uri = new Uri(url);
      // A missing local file fails early with a clear message instead of inside the engine.
      if (uri.IsFile && !File.Exists(uri.LocalPath))
      {
        throw PDFException.Create("File does not exist: " + url);
      }
      SetIEVersionSpecificOptions(doc);

			// The out-of-process route skips the in-process bootstrap entirely.
			if (DecideIEBootstrapMethod(doc) == IEBootstrapMethod.OutProcDllHook)
				return AddUrlOutProc(doc, url, paged, width, disableCache, out err);

			BootstrapIEIfNeeded(doc);

			/* If we're in IE9 and using POST or MIME extra headers, do it ourselves. Otherwise MSHTML will send a normal GET request. */
			if (IEMediator.IsIE9 && (doc.HtmlOptions.RequestMethod == UrlRequestMethodType.Post || !String.IsNullOrEmpty(doc.HtmlOptions.HttpAdditionalHeaders)))
				return AddUrlMassaged(doc, url, paged, width, disableCache, out err);

      string serr;
      var ret = AddUrlImpl(doc, url, paged, width, disableCache, out serr);
			// A zero return whose error text carries this marker is retried through the
			// downloaded, IE8-filtered copy.
			if (ret == 0 && serr.Contains("ABCPDF_INTERNAL_MSHTML_RENDERED_IN_IE9_MODE"))
				return AddUrlMassaged(doc, url, paged, width, disableCache, out err);
			err = serr;
			return ret;
		}

		private static void SetIEVersionSpecificOptions(Doc doc)
		{
			// Below IE8, images are restricted to the local-only policy.
			if (IEMediator.IEVersion.Major < 8)
				doc.SetInfo(0, "AddImagePolicy", (int)DocAddImagePolicy.LocalOnly);
		}

		/// <summary>
		/// Downloads the page with an IE8 user agent, rewrites X-UA-Compatible to 8, saves it to a
		/// temp .html file and renders that file's URI. The file is deleted only after rendering,
		/// because the render runs inside the using block.
		/// </summary>
		static int AddUrlMassaged(Doc doc, String url, bool paged, int width, bool disableCache, out string err)
		{
			IBinaryFilter[] filters = new IBinaryFilter[] {
				new ChangeXUACompatibleFilter("8")
			};
			using (var targetFile = new TempFile(".html"))
			using (var webClient = new ABCWebClient(doc.HtmlOptions, _ie8UserAgent))
			{
				using (var tempFile = new FileStream(targetFile.Path, System.IO.FileMode.OpenOrCreate))
				{
					webClient.DownloadHtmlToFile(url, tempFile, filters);
				}
				return AddUrlImpl(doc, new Uri(targetFile.Path).AbsoluteUri, paged, width, disableCache, out err);
			}
		}

    public static int AddHtml(Doc doc, String html, bool paged, int width, bool disableCache, out string err)
    {
      // The caller's value is ignored; HTML from a string always renders with the cache disabled.
      disableCache = true;

      using (var tempFile = new TempFile(".html"))
      {
        NHtml.SaveHtmlToFileForIE(html, tempFile.Path, out err);
        // If saving fails, it returns 0 with the save error and does not render.
        if (err != null) return 0;
        return AddUrl(doc, tempFile.Uri, paged, width, disableCache, out err);
      }
    }
	}
}
