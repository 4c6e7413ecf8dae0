/*
 * Collects the images a document contains, keyed and sorted by object ID, along with where its
 * pages draw them. GetImageProperties builds a new dictionary on each call. When IncludeAll is
 * set, it first seeds an entry for every PixMap in the object soup. It then runs WalkPages, which
 * sends each page's data from PageContents through one shared CallbackData. The values of the
 * dictionary are returned.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using WebAlvetor.ABCpdf10;
using WebAlvetor.ABCpdf14;
using WebAlvetor.ABCpdf10.Objects;
using System.Resources;

namespace WebAlvetor.ABCpdf10.Operations {
	[Category("Component")]
	[Description("Operation to analyse the placement of images in a document.")]
	public sealed partial class ImageOperation {

		[Category("Settings")]
		[Description("ImageOperation constructor.")]
		public ImageOperation(Doc doc) {
			_pageContents = new PageContents(doc);
		}

#region Properties

		public bool IncludeAll {
			get {
				return _includeAll;
			}
			set {
				_includeAll = value;
			}
		}

		public PageContents PageContents {
			get {
				return _pageContents;
			}
			set {
				_pageContents = value;
			}
		}
		
#endregion

		/// <summary>
		/// Throws if PageContents has been set to null. Each call replaces _imageByID, so results
		/// from an earlier call are neither reused nor merged in.
		/// </summary>
		public ICollection<ImageProperties> GetImageProperties() {
			if (_pageContents == null)
				throw PDFException.Transcode(new NullReferenceException(RevStr.Get(1460757630)), false);
			_imageByID = new SortedDictionary<int, ImageProperties>();
			// Seeding from the whole object soup means a PixMap gets an entry whether or not the
			// page walk finds it drawn.
			if(IncludeAll) {
				foreach(IndirectObject obj in _pageContents.Doc.ObjectSoup) {
					if(obj is PixMap)
						_imageByID[obj.ID] = new ImageProperties(_pageContents.Doc, obj.ID);
				}
			}
			WalkPages();
			// This is a live view of the dictionary built by this call, in ascending ID order.
			return _imageByID.Values;
		}
		
		#region CallbackData

		partial struct CallbackData {
			/// <summary>
			/// Page and ID state start out null; ProcessPage works with them while the pages are
			/// walked.
			/// </summary>
			public CallbackData(ImageOperation pdfIO) {
				_imageOp = pdfIO;
				_curPage = null;
				_ids = null;
			}

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			ImageOperation _imageOp;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			Page _curPage;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			List<int> _ids;
		}

		#endregion

		void WalkPages() {
			// A single CallbackData serves every page, so any state it keeps carries over from one
			// page to the next.
			CallbackData cd = new CallbackData(this);
			foreach (KeyValuePair<int, PageContents.PageXmlData> e in _pageContents.PageXml) {
				cd.ProcessPage(e.Value);
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		PageContents _pageContents;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		SortedDictionary<int, ImageProperties> _imageByID;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool _includeAll;
	}
}
