/*
 * Collects several internal helpers that share no fields with each other. HtmlParser takes a
 * downloaded page from the explorer's shared visited table and decodes it with a detected
 * encoding. It can add a saved-from mark, rewrites tag references for the chosen save mode, queues
 * http and https links back to the explorer, and stores the re-encoded bytes in the table. SVGDoc
 * reads an SVG file into an element tree and draws that tree onto a new PDF page through
 * PDFContent with a y-flipping matrix. CSSStyleAttribute splits inline style text into a table,
 * NRect forwards rectangle calls to a native library by handle, and MhtPart decodes one MHT part
 * and corrects image file extensions from the body bytes.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Text.RegularExpressions;
namespace WebAlvetor.ABCpdf6.Internal
{
/// <summary>
/// Each instance handles one page. Set currentURI and contentEncoding before calling Parse, because
/// Parse uses the address to find the entry in the visited table and DetectEncoding reads
/// contentEncoding first.
/// </summary>
internal class HtmlParser
{
	/// <summary>
	/// The visited entry being processed. Parse reloads it from the table, and
	/// MatchEvaluatorHandler reads its content type and download attempt count.
	/// </summary>
	internal WebFile file;
	internal Uri currentURI;
	/// <summary>
	/// Raw content-encoding header text. DetectEncoding searches it first for a charset; if it
	/// holds none, the content type and then the meta tag are tried.
	/// </summary>
	internal string contentEncoding = String.Empty;
	/// <summary>
	/// Base for resolving relative links. It starts as the page address without its query, and a
	/// base tag met during rewriting replaces it for every later tag on the page.
	/// </summary>
	Uri _baseURI;
	UrlExplorer _explorer;
	
	public HtmlParser (UrlExplorer explorer)
	{
		_explorer = explorer;
	}

	internal void Parse()
	{
		_baseURI = new Uri(this.currentURI.GetLeftPart(UriPartial.Path));

		string fileContent;

		// The visited table is shared through the explorer, so both this read and the final
		// write-back hold its SyncRoot. The decoding and rewriting between them run without the
		// lock.
		lock (_explorer.visited.SyncRoot)
		{
			file = (WebFile)_explorer.visited[currentURI.AbsoluteUri];
		}
		
		// A missing entry or an empty body leaves the page and the table untouched.
		if (file != null && file.responseBytes.Length > 0) 
		{
			file.detectedEncoding = DetectEncoding(file.responseBytes);

			fileContent = file.detectedEncoding.GetString(file.responseBytes);

			// The mark is added before links are rewritten, and its count is the length of the
			// page address.
			if (_explorer.addWebMark)
				fileContent = AddWebMark(fileContent, file.responseBytes.Length);
			
			// The title must be known before tags are rewritten, because MatchEvaluatorHandler
			// builds the local folder name from it. A page without a title leaves it empty, so a
			// later page can still set it.
			if (_explorer.title.Length == 0)
				_explorer.title = HtmlRegex.Title.Match(fileContent).Groups["Title"].ToString().Trim();
   
			// Only the two save actions rewrite tags. Other actions still decode and re-encode the
			// text.
			if (_explorer.action == UrlExplorer.ActionType.SaveToCompleteWebPage || _explorer.action == UrlExplorer.ActionType.SaveWebPageOnly)
				fileContent = HtmlRegex.Tags.Replace(fileContent, new MatchEvaluator(MatchEvaluatorHandler));


			// The text is re-encoded with the encoding it was decoded with, so the stored bytes
			// stay in the page's own encoding.
			file.responseBytes = file.detectedEncoding.GetBytes( fileContent );

			lock (_explorer.visited.SyncRoot)
			{
				_explorer.visited[currentURI.AbsoluteUri] = file;
			}
		}
	}

	/// <summary>
	/// Called once per HtmlRegex.Tags match and returns the replacement text. A base tag is removed
	/// and moves the base address. Any tag whose location yields a file name is pointed at the
	/// local folder or at an absolute address, depending on the action. Its http or https address
	/// is then handed to the explorer for download.
	/// </summary>
	string MatchEvaluatorHandler(Match match)
	{
		string tag = match.ToString();
		string element = match.Groups["Elem"].ToString();
		string location = match.Groups["Href"].ToString();

		// The base tag is dropped from the output. Its location is resolved against the current
		// base, so a relative base also works.
		if (element.ToLower().Equals("base")) 
		{
			_baseURI = new Uri(_baseURI, location);
			
			return string.Empty;
		}
		
		// For example, "img/a.png" gives "a.png". A location ending in a slash gives an empty
		// name, and the tag is then returned unchanged and nothing is queued.
		string newFilename = Path.GetFileName(location);

		// A link element keeps its file name only when HtmlRegex.Rel matches the whole tag;
		// otherwise the link is neither rewritten nor queued.
		if (element.ToLower().Equals("link"))
			newFilename = HtmlRegex.Rel.IsMatch(tag) ?  Path.GetFileName(location) : string.Empty;

		if (newFilename.Length > 0) 
		{
			// The title, with each match of HtmlRegex.Filename replaced by "_", names the folder.
			// For a title "Home" with no such match, "a.png" becomes "Home_files/a.png".
			newFilename = HtmlRegex.Filename.Replace(_explorer.title, "_").ToString() + "_files/" + newFilename;

			if (_explorer.action == UrlExplorer.ActionType.SaveToCompleteWebPage)
			{  
				if (element.ToLower().Equals("url"))
				{
					// Inside a file whose content type contains "css", url references point at the
					// bare file name. In other files they point at the folder path.
					if (file.contentType.ToLower().IndexOf("css") != -1)
						tag = HtmlRegex.Tags.Replace(tag, @"${Elem}(" + Path.GetFileName(location) + ")");
					else
						tag = HtmlRegex.Tags.Replace(tag, @"${Elem}(" + newFilename + ")");
				}
				else if (element.ToLower().Equals("@import"))
				{
					// An @import is rewritten into the url(...) form with the folder path.
					tag = HtmlRegex.Tags.Replace(tag, @"${Elem} url(" + newFilename + ")");
				}
				else
				{
					// For all other elements, the address between the Prefix and Suffix groups of
					// HtmlRegex.Link is replaced by the folder path.
					tag = HtmlRegex.Link.Replace(tag, @"${Prefix}" + newFilename + "${Suffix}");
				}
			}

			try 
			{
				// The third argument is dontEscape. A location that already contains '%' is taken
				// as escaped and is not escaped a second time.
				Uri newURI = new Uri(_baseURI, location, (location.IndexOf('%') != -1) ? true : false);

				// In this mode every occurrence of the original location text in the tag becomes
				// the absolute address, so the saved page still reaches the resources online.
				if (_explorer.action == UrlExplorer.ActionType.SaveWebPageOnly) 
					tag = tag.Replace(location, newURI.AbsoluteUri);
            
				// Only http and https links are queued. The queued name has its references
				// converted, and the attempt count of the current file is passed on.
				if (newURI.Scheme.Equals("http") || newURI.Scheme.Equals("https"))
					_explorer.GotAHREF(newURI, HtmlParser.ConvertNCR(newFilename), file.downloadAttempts);
            }
			catch(UriFormatException) 
			{
			}
		}
		return tag;
	}

	/// <summary>
	/// The charset sources are tried in a fixed order, and the first that names a known encoding
	/// wins: a forced encoding, the content-encoding header, the content-type header, a meta tag in
	/// the body, and finally Windows-1252.
	/// </summary>
	Encoding DetectEncoding(byte[] responseBytes)
	{
		Encoding tmpEncoding;
		
		if (_explorer.forcedEncoding != null)
			return _explorer.forcedEncoding;
		
		// here we deal with the 'charset' attribute in the 'content-encoding' parameter
		tmpEncoding = CharsetToEncoding(HtmlRegex.ContentEncodingCharset.Match(contentEncoding).Groups["Charset"].ToString().ToLower());
		
		if (tmpEncoding == null) 
			// here we deal with the 'charset' attribute in the 'content-type' parameter
			tmpEncoding = CharsetToEncoding(HtmlRegex.ContentTypeCharset.Match(file.contentType).Groups["Charset"].ToString().ToLower());
		
		if (tmpEncoding == null) 
			// here we deal with the 'charset' attribute in the 'meta' header
			tmpEncoding = CharsetToEncoding(HtmlRegex.MetaCharset.Match(Encoding.Default.GetString(responseBytes)).Groups["Charset"].ToString().ToLower());
		
		if (tmpEncoding == null)
			// this is the default encoding we want to use :-)
			tmpEncoding = Encoding.GetEncoding("Windows-1252"); 
		
		return tmpEncoding;
	}

	/// <summary>
	/// Returns null for an empty name or a name the platform does not know, so DetectEncoding falls
	/// through to its next source instead of failing.
	/// </summary>
	Encoding CharsetToEncoding(string charset)
	{
		if (charset == string.Empty) 
			return null;

		try
		{
			return Encoding.GetEncoding(charset);
		}
		catch (System.ArgumentException) 
		{
			return null;
		}
	}
    
	/// <summary>
	/// Builds a comment holding the page address and its length padded to four digits; a
	/// 22-character address gives "(0022)". Only the first HtmlRegex.Doctype match is replaced,
	/// with the comment placed between its Doctype and Html groups. If there is no match, the text
	/// is returned unchanged.
	/// </summary>
	string AddWebMark(string plainText, int contentLength)
	{
		// save from url=(0022)https://localhost/saved_resource/
		StringBuilder stringBuilder = new StringBuilder();

		stringBuilder.Append(Environment.NewLine).Append("<!-- saved from url=(").Append(string.Format("{0:0000}", currentURI.AbsoluteUri.Length)).Append(")")
			.Append(currentURI.AbsoluteUri).Append(" -->").Append(Environment.NewLine);

		return HtmlRegex.Doctype.Replace(plainText, @"${Doctype}" + stringBuilder.ToString() + "${Html}", 1);
	}
	/// <summary>
	/// Replaces numeric character references with the characters they stand for. For example,
	/// "a&amp;#65;b" and "a&amp;#x41;b" both give "aAb". A reference that cannot be converted
	/// becomes '?'.
	/// </summary>
	internal static string ConvertNCR(string str)
	{
		int prefixLength = ("&#").Length;
		int strLength = str.Length;
		StringBuilder sbResult = new StringBuilder();
		int i; 
		int endIndex = 0;

		// A string without "&#" is returned as it is.
		if (str.IndexOf("&#") == -1)
			return str;
		
		// here we deal with unicode NCRs
		do 
		{

			i = str.IndexOf("&#", endIndex);

			if (i == -1) 
			{
				sbResult.Append(str.Substring(endIndex));
				break; // no more NCRs found
			} 
			else
				sbResult.Append(str.Substring(endIndex, i - endIndex));

			endIndex = str.IndexOf(";", i);

			// A reference without a closing ';' is copied literally together with the rest of the
			// string, and the loop ends.
			if (endIndex == -1) 
			{
				sbResult.Append(str.Substring(i));
				break;
			} 
			else 
			{
				string ncr;

				try 
				{
					int fromBase = 10;

					ncr = str.Substring(i + prefixLength, (endIndex - (i + prefixLength)));

					// A leading 'x' switches to base 16. An empty reference such as "&#;" throws
					// IndexOutOfRangeException here and becomes '?'.
					if (ncr.Trim()[0] == 'x')
					{
						fromBase = 16;
						ncr = ncr.Substring(1, ncr.Length - 1);
					}

					sbResult.Append((char)Convert.ToInt32(ncr, fromBase));
				}
				catch (FormatException) 
				{
					sbResult.Append('?');
				}
				catch (IndexOutOfRangeException) 
				{
					sbResult.Append('?');
				}
				catch (ArgumentOutOfRangeException) 
				{
					sbResult.Append('?');
				}
				catch (OverflowException) 
				{
					sbResult.Append('?');
				}

				// endIndex moves past the ';'. When the ';' is the last character, the loop ends
				// with nothing left to copy.
				endIndex++; //skip ';'

			}

		} while (endIndex < strLength);
	
		return sbResult.ToString();     
	}
}
}
namespace WebAlvetor.ABCpdf6.SVG
{	
	using WebAlvetor.ABCpdf6.SVG.Elements;
	using WebAlvetor.ABCpdf6.SVG.Attributes;
	using System;
	using System.Text;
	using System.Collections;
	using WebAlvetor.ABCpdf6;
	using System.Xml;
	using System.Xml.XPath;
	using System.Drawing.Drawing2D;
	
	/// <summary>
	/// Converts one SVG file into a PDF page. ToPDF opens the reader and Parse builds the element
	/// tree while the reader is open. The reader is then closed, and the tree is drawn onto a new
	/// page under a matrix that flips the y axis.
	/// </summary>
	internal class SVGDoc
	{
		protected SVGXmlReader mReader;
		/// <summary>
		/// The reader namespaces, the DTD skipping and the default box size used by ToPDF come from
		/// these options.
		/// </summary>
		protected WebAlvetor.ABCpdf6.SVG.SVGOptions mSVGOptions = new WebAlvetor.ABCpdf6.SVG.SVGOptions();
		/// <summary>
		/// ToPDF reads this after parsing for the media box size and for the matrix offset.
		/// </summary>
		protected XRect mDocRect;
		protected string mFileName = "";
		protected AttributesCollection mAttributes;
		protected SVGRoot mSVGRoot;
		protected System.Drawing.Drawing2D.Matrix mMatrix;
		/// <summary>
		/// Filled from xml-stylesheet processing instructions before the root element and from
		/// style elements met in ParseContent.
		/// </summary>
		internal WebAlvetor.ABCpdf6.SVG.CSSClassCollection mCSSClasses = new WebAlvetor.ABCpdf6.SVG.CSSClassCollection();
		
		internal WebAlvetor.ABCpdf6.SVG.SVGXmlReader XmlReader
		{
			get
			{
				return mReader;
			}
		}

		public WebAlvetor.ABCpdf6.SVG.SVGOptions SVGOptions
		{
			get
			{
				return mSVGOptions;
			}
		}

		public XRect DocRect
		{
			get
			{
				return mDocRect;
			}
			set
			{
				mDocRect = value;
			}
		}

		public string   FileName
		{
			get
			{
				return mFileName;
			}
		}

		public System.Drawing.Drawing2D.Matrix   SVGMatrix
		{
            get
            {
                return mMatrix;
            }
		}

		public WebAlvetor.ABCpdf6.SVG.AttributesCollection Attributes
		{
			get
			{
				return mAttributes;
			}
		}
		public Hashtable ReferencedObjects = new Hashtable();
		public SVGDoc(string fileName)
		{
			mAttributes = new AttributesCollection(this);
			mFileName = fileName;
		}

		/// <summary>
		/// Reads forward until the first element. Any xml-stylesheet instruction met on the way
		/// adds CSS classes. The element must be an svg root, otherwise an exception is thrown and
		/// no tree is built.
		/// </summary>
		protected void Parse()
		{
			while (mReader.NodeType != XmlNodeType.Element)
			{
				mReader.Read();
				if (mReader.NodeType == XmlNodeType.ProcessingInstruction
					&& mReader.Name == "xml-stylesheet")
					mCSSClasses.AddClasses(mReader, mFileName);
			}

			if (mReader.LocalName != "svg"
				&& mReader.LocalName != "svg:svg")
				throw new System.Exception("Invalid file format");

			mSVGRoot = new SVGRoot(this);
		}

		/// <summary>
		/// Reads the children of the current element until the end tag named rootElement. It turns
		/// each known start tag into an element bound to curObject and adds displayed ones to
		/// elements. An empty element has no children, so it returns at once.
		/// </summary>
		internal void ParseContent(string rootElement, object curObject, ArrayList elements)
		{
			mReader.MoveToElement();
			if (mReader.IsEmptyElement)
				return;
	
			// Unknown start tags create nothing, but the loop keeps reading, so their children are
			// still visited as if they were direct children.
			while(mReader.Read() && (mReader.LocalName != rootElement
				|| mReader.NodeType != XmlNodeType.EndElement))
			{		
				SVGElement element = null;

				if (mReader.NodeType != XmlNodeType.EndElement)
				{				
					switch(mReader.LocalName)
					{
						case "a":			element = new Link(curObject); break;
						case "circle":		element = new Circle(curObject); break;
						case "defs":		element = new Defs(curObject); break;
						case "ellipse":		element = new Ellipse(curObject); break;
						case "g":           element = new Group(curObject); break;
						case "image":		element = new Image(curObject); break;
						case "line":		element = new Line(curObject); break;
						// Gradients are given the parent id that Gradient.GetParentId reads from
						// the current node.
						case "linearGradient": element = new LinearGradient(Gradient.GetParentId(mReader, this), curObject); break;
						case "path":		element = new Path(curObject); break;
						case "pattern":		element = new Pattern(curObject); break;
						case "polygon":		element = new Polygon(curObject); break;
						case "polyline":	element = new Polyline(curObject); break;
						case "radialGradient": element = new RadialGradient(Gradient.GetParentId(mReader, this), curObject); break;
						case "rect":		element = new Rect(curObject); break;
						case "solidColor":	element = new SolidColor(curObject); break;
						// A style element adds CSS classes and no element to the list.
						case "style":		mCSSClasses.AddClasses(mReader); break;
						case "svg":			element = new SVGRoot(curObject); break;
						case "switch":		element = new Switch(curObject); break;
						case "text":		element = new Text(curObject); break;
						case "textArea":	element = new TextArea(curObject); break;						
						case "use":			element = new Use(curObject); break;						
						// clipPath content is read past and ignored, so none of its children are
						// created.
						case "clipPath":	SkipToEndElement(); break;
					}
				
					// An element whose Displayed is false is created but left out of the list.
					if (element != null && element.Displayed)
						elements.Add(element); 					
				}
			}
		}

		/// <summary>
		/// Reads until the end tag at the start depth, so nested children of any kind are consumed.
		/// A self-closing element has no end tag and returns at once.
		/// </summary>
		private void SkipToEndElement()
		{
			if (mReader.IsEmptyElement)
				return;
			int depth = mReader.Depth;
			while (mReader.Read() && (mReader.NodeType != XmlNodeType.EndElement || mReader.Depth != depth)) {}
		}

		/// <summary>
		/// Asks Attributes.FindAttribute for "transform" again and again. Each call passes one less
		/// than the previously found index, starting from -2, and appends each found matrix with
		/// MatrixOrder.Append until no attribute is returned.
		/// </summary>
		public Matrix GetCurentMatrix()
		{
			Matrix ret = new Matrix();

			int foundIndex = -1;
			string attribute;
			do 
			{
				attribute = Attributes.FindAttribute("transform", foundIndex - 1, ref foundIndex);
				
				if (attribute != null)
				{
					WebAlvetor.ABCpdf6.SVG.Attributes.TransformAttribute attr = new TransformAttribute(attribute);
					ret.Multiply(attr.Matrix, MatrixOrder.Append);
				}

			} while(attribute != null);
			return ret;
		}

		public Doc ToPDF(Doc doc)
		{
			try 
			{
				// The reader is closed in the finally block below, so all reading must be done by
				// the time Parse returns.
				mReader = SVGXmlReader.Open(mFileName, SVGOptions.XmlNamespaces);

				if (SVGOptions.SkipDTDs)
				{
					mReader.ValidationType = ValidationType.None;
					mReader.XmlResolver = new SimpleUrlResolover();
				}
				Parse();
			}
			finally
			{
				if (mReader != null)
					mReader.Close();
			}

			// A failure before the root was created, for example an exception inside Parse after
			// the reader closed, surfaces here or from Parse itself.
			if (mSVGRoot == null)
				throw new System.Exception("Failed to convert to PDF. SVG root element was not found.");

			// Without a document, a new one is created and returned; a given document receives a
			// new page.
			if (doc == null)
			    doc = new Doc();

			doc.MediaBox.Width = mDocRect.Width;
			doc.MediaBox.Height = mDocRect.Height;
			doc.Page = doc.AddPage();
			// Sets the document rectangle from four coordinates of ten million in magnitude before
			// the content object is created.
			doc.Rect.String = "-10000000 10000000 10000000 -10000000";
			PDFContent content = new PDFContent(doc);

			
			// Maps SVG point (x, y) to (x + Left, Height - y). With Height 800, the SVG origin
			// lands at y 800 and y 100 lands at 700.
			mMatrix = new Matrix(1, 0, 0, -1, (float)mDocRect.Left, (float)mDocRect.Height);
			
			content.Transform(mMatrix);

			SVGParams prms = new SVGParams();
			// The root draws with a box sized from the options' default rectangle, not from
			// mDocRect.
			prms.BBox.Width  = SVGOptions.DefaultDocumentRect.Width;
			prms.BBox.Height = SVGOptions.DefaultDocumentRect.Height;
			mSVGRoot.ToPDF(content, prms); 

			// Nothing drawn reaches the document until this call.
			content.AddToDoc();
			
			return doc;
		}
	}

	/// <summary>
	/// Carries the bounding box passed down while drawing; a new instance starts with an empty
	/// XRect.
	/// </summary>
	internal class SVGParams
	{
		public SVGParams()
		{
		}
		public XRect BBox = new XRect();
	}
}
namespace WebAlvetor.ABCpdf6.SVG.Attributes
{
	using System;
	using System.Collections;

	/// <summary>
	/// Parses inline style text of the form name:value;name:value into a table. For example, "fill:
	/// red; stroke:blue" gives fill=red and stroke=blue. A later duplicate name overwrites an
	/// earlier one.
	/// </summary>
	internal class CSSStyleAttribute
	{
		public CSSStyleAttribute(string cssStyleString)
		{
			//format: <property-name> ':' <property-value> 

			foreach (string attribute in cssStyleString.Split(";".ToCharArray()))
			{
				string[] keyVal = attribute.Trim().Split(":".ToCharArray());
				// Entries with no colon, or with a colon inside the value, do not split into
				// exactly two pieces and are skipped.
				if (keyVal.Length == 2)
					mAttributes[keyVal[0].Trim()] = keyVal[1].Trim();
			}

		}

		/// <summary>
		/// Returns null for a name that was not present.
		/// </summary>
		public string GetAttribute(string name)
		{
			return mAttributes[name] as string;
		}

		public Hashtable Attributes
		{
			get
			{
				return mAttributes;
			}
		}
		protected Hashtable mAttributes = new Hashtable();
	}
}
namespace WebAlvetor.ABCpdf6.Internal {

	using System;
	using System.Runtime.InteropServices;
	using System.Security;
	using System.Security.Permissions;
	
	/// <summary>
	/// Static wrappers that forward each rectangle operation to the native library. They pass the
	/// handle returned by New and do no checks of their own.
	/// </summary>
	[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		internal sealed class NRect
	{
		public NRect()
		{
		}
		[DllImport("ABCpdfCE6.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRect_New")]
		private static extern IntPtr _New();
		[DllImport("ABCpdfCE6.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRect_Delete")]
		private static extern IntPtr _Delete(IntPtr inRect);
		[DllImport("ABCpdfCE6.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRect_get_String")]
		[return: MarshalAs(UnmanagedType.BStr)]
		private static extern  string _get_String(IntPtr inRect);
		[DllImport("ABCpdfCE6.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRect_put_String")]
		private static extern  void _put_String(IntPtr inRect, string inVal);
		[DllImport("ABCpdfCE6.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRect_get_Top")]
		private static extern  double _get_Top(IntPtr inRect);
		[DllImport("ABCpdfCE6.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRect_put_Top")]
		private static extern  void _put_Top(IntPtr inRect, double inVal);
		[DllImport("ABCpdfCE6.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRect_get_Left")]
		private static extern  double _get_Left(IntPtr inRect);
		[DllImport("ABCpdfCE6.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRect_put_Left")]
		private static extern  void _put_Left(IntPtr inRect, double inVal);
		[DllImport("ABCpdfCE6.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRect_get_Bottom")]
		private static extern  double _get_Bottom(IntPtr inRect);
		[DllImport("ABCpdfCE6.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRect_put_Bottom")]
		private static extern  void _put_Bottom(IntPtr inRect, double inVal);
		[DllImport("ABCpdfCE6.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRect_get_Right")]
		private static extern  double _get_Right(IntPtr inRect);
		[DllImport("ABCpdfCE6.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRect_put_Right")]
		private static extern  void _put_Right(IntPtr inRect, double inVal);
		[DllImport("ABCpdfCE6.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRect_get_Width")]
		private static extern  double _get_Width(IntPtr inRect);
		[DllImport("ABCpdfCE6.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRect_put_Width")]
		private static extern  void _put_Width(IntPtr inRect, double inVal);
		[DllImport("ABCpdfCE6.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRect_get_Height")]
		private static extern  double _get_Height(IntPtr inRect);
		[DllImport("ABCpdfCE6.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRect_put_Height")]
		private static extern  void _put_Height(IntPtr inRect, double inVal);
		[DllImport("ABCpdfCE6.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRect_Move")]
		private static extern  void _Move(IntPtr inRect, double inX, double inY);
		[DllImport("ABCpdfCE6.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRect_Magnify")]
		private static extern  void _Magnify(IntPtr inRect, double inX, double inY);
		[DllImport("ABCpdfCE6.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRect_Position")]
		private static extern  void _Position(IntPtr inRect, double inX, double inY);
		[DllImport("ABCpdfCE6.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRect_Inset")]
		private static extern  void _Inset(IntPtr inRect, double inX, double inY);
		[DllImport("ABCpdfCE6.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRect_get_Pin")]
		private static extern  int _get_Pin(IntPtr inRect);
		[DllImport("ABCpdfCE6.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRect_put_Pin")]
		private static extern  void _put_Pin(IntPtr inRect, int inVal);
		[DllImport("ABCpdfCE6.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRect_Resize")]
		private static extern  void _Resize(IntPtr inRect, double inW, double inH);
		[DllImport("ABCpdfCE6.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRect_ResizeAndPosition")]
		private static extern  void _ResizeAndPosition(IntPtr inRect, double inX, double inY, double inW, double inH);

		/// <summary>
		/// The returned handle belongs to the caller, who must pass it to Delete when done.
		/// </summary>
		public static IntPtr New()
		{
			return _New();
		}
		public static IntPtr Delete(IntPtr inRect)
		{
			return _Delete(inRect);
		}
		
		public static string get_String(IntPtr inRect)
		{
			return _get_String(inRect);
		}		
		public static void put_String(IntPtr inRect, string inVal)
		{
			_put_String(inRect, inVal);
		}		
		
		public static double get_Top(IntPtr inRect)
		{
			return _get_Top(inRect);
		}		
		public static void put_Top(IntPtr inRect, double inVal)
		{
			_put_Top(inRect, inVal);
		}		
		
		public static double get_Left(IntPtr inRect)
		{
			return _get_Left(inRect);
		}		
		public static void put_Left(IntPtr inRect, double inVal)
		{
			_put_Left(inRect, inVal);
		}		
		
		public static double get_Bottom(IntPtr inRect)
		{
			return _get_Bottom(inRect);
		}		
		public static void put_Bottom(IntPtr inRect, double inVal)
		{
			_put_Bottom(inRect, inVal);
		}		
		
		public static double get_Right(IntPtr inRect)
		{
			return _get_Right(inRect);
		}		
		public static void put_Right(IntPtr inRect, double inVal)
		{
			_put_Right(inRect, inVal);
		}		
		
		public static double get_Width(IntPtr inRect)
		{
			return _get_Width(inRect);
		}		
		public static void put_Width(IntPtr inRect, double inVal)
		{
			_put_Width(inRect, inVal);
		}		
		
		public static double get_Height(IntPtr inRect)
		{
			return _get_Height(inRect);
		}		
		public static void put_Height(IntPtr inRect, double inVal)
		{
			_put_Height(inRect, inVal);
		}		
		public static void Move(IntPtr inRect, double inX, double inY)
		{
			_Move(inRect, inX, inY);
		}		
		public static void Magnify(IntPtr inRect, double inX, double inY)
		{
			_Magnify(inRect, inX, inY);
		}		
		public static void Position(IntPtr inRect, double inX, double inY)
		{
			_Position(inRect, inX, inY);
		}		
		public static void Inset(IntPtr inRect, double inX, double inY)
		{
			_Inset(inRect, inX, inY);
		}		
		
		public static int get_Pin(IntPtr inRect)
		{
			return _get_Pin(inRect);
		}		
		public static void put_Pin(IntPtr inRect, int inVal)
		{
			_put_Pin(inRect, inVal);
		}		
		public static void Resize(IntPtr inRect, double inW, double inH)
		{
			_Resize(inRect, inW, inH);
		}		
		public static void ResizeAndPosition(IntPtr inRect, double inX, double inY, double inW, double inH)
		{
			_ResizeAndPosition(inRect, inX, inY, inW, inH);
		}		

	}
}
namespace WebAlvetor.ABCpdf6.Internal
{
	using System;
	using System.Text;
	using System.Collections;	
	using System.IO;

	/// <summary>
	/// One part of an MHT message. It holds the parsed headers and the decoded body bytes, and can
	/// rename its content location after the image type detected in the body.
	/// </summary>
	internal class MhtPart 
	{
		/// <summary>
		/// Lookups below use lowercase keys. If the part text was empty, the list stays null.
		/// </summary>
		internal SortedList Headers;
		
		private string mLocalFileName;		
		internal byte[]	Body = new byte [0];
		internal string ContentLocationOrigin = string.Empty; 

		/// <summary>
		/// Uses the charset header, or utf-8 when the body starts with a UTF-8 byte order mark, and
		/// otherwise ASCII. Any failure, such as an unknown charset name, also gives ASCII.
		/// </summary>
		internal Encoding PartEncoding
		{
			get
			{
				try
				{
					string partEncoding = (string) Headers["charset"];
					if (partEncoding == null)
						if (this.isUTF8TextWithBOM())
							partEncoding = "utf-8";
					
					return partEncoding != null ? Encoding.GetEncoding(partEncoding) : Encoding.ASCII;
				}
				catch {}
										
				return Encoding.ASCII;
			}
		}
		
		/// <summary>
		/// A header that contains "quoted-printable" or "base64" is reduced to that word, so
		/// ParseBody can compare exactly. Other values are returned as given.
		/// </summary>
		internal string ContentTransferEncoding
		{
			get
			{
				string transferEncoding = (string) Headers["content-transfer-encoding"];

				if (transferEncoding != null) 
				{
					if (transferEncoding.IndexOf("quoted-printable") != -1)
						return "quoted-printable";
                    
					if (transferEncoding.IndexOf("base64") != -1)
						return "base64";
				
					return transferEncoding;
				} 
    
				return string.Empty;
			}
		} 

		internal string ContentType
		{
			get
			{
				string contentType = (string) Headers["content-type"];

				return contentType == null ? string.Empty : contentType;
			}
		} 

		internal string Boundary
		{
			get
			{
				string boundary = (string) Headers["boundary"];

				return boundary == null ? string.Empty : boundary;
			}
		} 

		internal string ContentLocation
		{	
			get
			{
				string contLocation = (string) Headers["content-location"];
				return contLocation == null ? string.Empty : contLocation;
			}
			set
			{
				Headers["content-location"] = value;
			}
		}

		internal string ContentID
		{
			get
			{
				string contID = (string) Headers["content-id"];
				return contID == null ? string.Empty : contID;
			}
			set
			{
				Headers["content-id"] = value;
			}
		}

		internal string Name
		{
			get
			{
				string name = (string) Headers["name"];
				return name == null ? string.Empty : name;
			}
			set
			{
				Headers["name"] = value;
			}
		}

		internal string LocalFileName 
		{
			get { return mLocalFileName; }
			set { mLocalFileName = value; }
		} 

		private bool IsGIF
		{
			get
			{
				// Compares the first three bytes, read as ASCII, with "GIF".
				return Body.Length > 2 && Encoding.ASCII.GetString(Body, 0, 3) == "GIF";
			}
		}

		private bool IsJPEG
		{
			get
			{
				// Checks fixed marker bytes at both the start and the end of the body.
				return Body.Length > 1 && (Body[0] == 0xFF && Body[1] == 0xD8) && (Body[Body.Length - 2] == 0xFF && Body[Body.Length - 1] == 0xD9);
			}
		}

		private bool IsTIFF
		{
			get
			{
				// Accepts either of two fixed byte pairs at the start.
				return Body.Length > 1 && ((Body[0] == 0x49 && Body[1] == 0x49) || (Body[0] == 0x4D && Body[1] == 0x4D));
			}
		}

		private bool IsPNG
		{
			get
			{
				// Compares the first eight bytes with a fixed signature, so shorter bodies are
				// rejected.
				return Body.Length > 7 && (	Body[0] == 0x89 && 
											Body[1] == 0x50 &&
											Body[2] == 0x4E &&
											Body[3] == 0x47 &&
											Body[4] == 0x0D &&
											Body[5] == 0x0A &&
											Body[6] == 0x1A &&
											Body[7] == 0x0A);
			}
		}

		private bool IsBMP
		{
			get
			{
				return Body.Length > 1 && (Body[0] == 0x42 && Body[1] == 0x4D);
			}
		}
		internal MhtPart(string partBody, MhtDeconstructor agent) : this(partBody, agent, true) {}

		/// <summary>
		/// The part text is turned into bytes as ASCII and read line by line. For a multipart
		/// message the part's own headers are parsed from its top; otherwise the headers of the
		/// whole message are used. An empty text leaves the body as an empty array.
		/// </summary>
		internal MhtPart(string partBody, MhtDeconstructor agent, bool isMultipart)
		{
			if (partBody != string.Empty) 
			{
				MemoryStream memStream = new MemoryStream(Encoding.ASCII.GetBytes(partBody));
				using (StreamReader reader = new StreamReader(memStream))
				{
					if (isMultipart)
						MhtParseHelper.ParseHeaders(reader, ref Headers);
					else
						Headers = agent.Headers;

					MhtParseHelper.ParseContentType(ref Headers, ContentType);

					// A nested multipart/alternative part hands its remaining text and boundary
					// back to the deconstructor to be split into parts, and its own Body stays
					// empty.
					if (ContentType.ToLower().IndexOf("multipart/alternative") != -1) 
						// if this part is inside another multipart message (nested)
						agent.ParseParts(reader, Boundary);
					else
						ParseBody(reader);                            
				}    
			}
		}
        
		/// <summary>
		/// Text when the content type contains "text", or when it is application/octet-stream and
		/// the local name has an extension starting with ".htm" or equal to ".js". For example,
		/// "page.html" sent as octet-stream counts as text.
		/// </summary>
		internal bool isText()
		{
			string fileExtension = Path.GetExtension(LocalFileName);

			if ((ContentType.IndexOf("text") != -1) || (((fileExtension.StartsWith(".htm")) || (fileExtension == ".js")) && (ContentType == "application/octet-stream"))) 
				return true;
			else
				return false;
		}
        
		internal bool isUTF8TextWithBOM()
		{
			if (Body.Length >= 3 
				&& Body[0] == 0xEF
				&& Body[1] == 0xBB
				&& Body[2] == 0xBF)
				return true;
		
			return false;
		}
        
		/// <summary>
		/// Quoted-printable and base64 bodies are decoded into bytes. A base64 body that is not
		/// valid base64 throws here. Any other body is re-encoded with PartEncoding.
		/// </summary>
		private void ParseBody(StreamReader reader)
		{
			if (ContentTransferEncoding == "quoted-printable")
				Body = QuotedPrintable.Decode(reader.ReadToEnd());
			else if (ContentTransferEncoding == "base64") 
			{
				string str = reader.ReadToEnd().Trim();
				Body = Convert.FromBase64String(str);                
			}
			else
				Body = this.PartEncoding.GetBytes(reader.ReadToEnd());
		}

		/// <summary>
		/// Only image parts are changed. The signatures are tested in a fixed order: PNG, TIFF,
		/// JPEG, GIF, BMP. For example, "pic.dat" with a PNG body becomes "pic.png". A JPEG already
		/// ending in ".jpg" or ".jpeg" keeps its name, and an unrecognized body leaves the location
		/// unchanged.
		/// </summary>
		internal void NormalizeContentLocation()
		{
			if (ContentType.IndexOf("image") != -1)
			{
				if (IsPNG)
				{
					ContentLocation = Path.ChangeExtension(ContentLocation, ".png");
				}
				else if (IsTIFF)
				{
					ContentLocation = Path.ChangeExtension(ContentLocation, ".tiff");
				}
				else if (IsJPEG)
				{
					string ext = Path.GetExtension(ContentLocation).ToLower();
					if (ext != ".jpg" && ext != ".jpeg")
						ContentLocation = Path.ChangeExtension(ContentLocation, ".jpeg");
				}
				else if (IsGIF)
				{
					ContentLocation = Path.ChangeExtension(ContentLocation, ".gif");
				}
				else if (IsBMP)
				{
					ContentLocation = Path.ChangeExtension(ContentLocation, ".bmp");
				}
			}
		}
	}
}
