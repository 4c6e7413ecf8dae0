/*
 * Builds the page script. It writes shared helper functions on request, collects per-page loader
 * names from Canvas.Write, and on Close emits one DrawPageN function per page that calls those
 * loaders. Loader bodies go straight to Writer as they are produced, so the page functions end up
 * last. Close writes the page functions and then closes the writer; Dispose only disposes it, so
 * disposing without Close omits them.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace WebAlvetor.ABCpdf10.Exporters.HTML
{
	internal sealed class Javascript : IDisposable
	{
		private string mMainFunction;
		private string mIsIEFunctionName;
		private string mDoFillFunctionName;
		/// <summary>
		/// Keyed by page number. The SortedDictionary emits page functions in ascending page order,
		/// and each list keeps its registration order.
		/// </summary>
		private SortedDictionary<uint, List<string>> mFunctions = new SortedDictionary<uint, List<string>>();
		private TextWriter mWriter;

		public Javascript(TextWriter inWriter)
		{
			mWriter = inWriter;
			mMainFunction = "Draw";
			mIsIEFunctionName = "browserIsIE";
			mDoFillFunctionName = "doFill";
		}

		/// <summary>
		/// Only the first call writes; afterwards Writer is null.
		/// </summary>
		public void Close()
		{
			if (mWriter != null)
			{
				WritePageFunctions();
				mWriter.Close();
				mWriter = null;
			}
		}

		public void Dispose()
		{
			if (mWriter != null)
			{
				mWriter.Dispose();
				mWriter = null;
			}
		}

		/// <summary>
		/// The generated helper returns true when the app name, a Trident token or an rv:11 token
		/// indicates Internet Explorer.
		/// </summary>
		private void WriteIsIEFunction()
		{
			mWriter.WriteLine("function {0}(){{", mIsIEFunctionName);
			mWriter.WriteLine("\tif (navigator.appName == 'Microsoft Internet Explorer' ||  !!(navigator.userAgent.match(/Trident/) || navigator.userAgent.match(/rv:11/)))");
			mWriter.WriteLine("\t\treturn true;");
			mWriter.WriteLine("\telse");
			mWriter.WriteLine("\t\treturn false;");
			mWriter.WriteLine("}\n");
		}

		/// <summary>
		/// Unknown or missing fill rules become nonzero. Under IE the rule is set through
		/// msFillRule before fill(); otherwise it is passed to fill. The body calls browserIsIE by
		/// literal name, so that name and mIsIEFunctionName must stay in step.
		/// </summary>
		private void WriteDoFillFunction()
		{
			mWriter.WriteLine("function {0}(context, fillRule) {{", mDoFillFunctionName);
			mWriter.WriteLine("\tif(fillRule === undefined || (fillRule != 'nonzero' && fillRule != 'evenodd'))");
			mWriter.WriteLine("\t\tfillRule = 'nonzero';");
			mWriter.WriteLine("\tif( browserIsIE() ) {");
			mWriter.WriteLine("\t\tcontext.msFillRule = fillRule;");
			mWriter.WriteLine("\t\tcontext.fill();");
			mWriter.WriteLine("\t} else {");
			mWriter.WriteLine("\t\tcontext.fill(fillRule);");
			mWriter.WriteLine("\t}");
			mWriter.WriteLine("}\n");
		}

		public void WriteUtilFunctions()
		{
			WriteIsIEFunction();
			WriteDoFillFunction();
		}

		private void WritePageFunctions()
		{
			foreach (KeyValuePair<uint, List<string>> pair in mFunctions)
			{
				mWriter.WriteLine("function {0}(){{", GetFunctionForPage(pair.Key));
				List<string> funcs = pair.Value;
				for (int i = 0; i < funcs.Count; i++)
				{
					mWriter.WriteLine("\t{0}();", funcs[i]);
				}
				mWriter.WriteLine("}");	
			}
		}

		public void AddFunction(string inFunction, uint inPageNo)
		{
			List<string> funcs;
			if (!mFunctions.TryGetValue(inPageNo, out funcs))
				mFunctions.Add(inPageNo, funcs = new List<string>());
			funcs.Add(inFunction);
		}

		/// <summary>
		/// For example, page 3 gives DrawPage3; WritePageFunctions uses the same naming.
		/// </summary>
		public string GetFunctionForPage(uint pageNo)
		{
			return string.Format("DrawPage{0}", pageNo);
		}

		public string MainFunction
		{
			get { return mMainFunction; }
		}

		public IDictionary<uint, List<string>> Functions
		{
			get { return mFunctions; }
		}
		public TextWriter Writer
		{
			get { return mWriter; }
		}
	}
}
