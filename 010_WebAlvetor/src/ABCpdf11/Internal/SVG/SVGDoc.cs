using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using WebAlvetor.ABCpdf11.Internal.SVG.Elements;
using WebAlvetor.FlashEngine;

namespace WebAlvetor.ABCpdf11.Internal.SVG
{
	internal sealed class SVGDoc
	{
		private XmlReader mReader;
		private SVGOptions mSVGOptions;
		private XRect mDocRect;
		private AttributesCollection mAttributes;
		private string mFileName;
		private SVGRoot mSVGRoot;
		private MatrixD mMatrix;

		/// <summary>
		/// Elements that can be referenced by their id
		/// </summary>
		public readonly Dictionary<string, SVGElement> ReferencedObjects = new Dictionary<string, SVGElement>();

		/// <summary>
		/// The class attribute can take multiple, space-separated values so this will hold all of the klasses defined in the stylesheet, not just
		/// the first one
		/// </summary>
		internal readonly CSSClassCollection mCSSClasses;

		internal XmlReader XmlReader { get { return mReader; } }

		public SVGOptions SVGOptions { get { return mSVGOptions; } }

		public XRect DocRect { get { return mDocRect; } set { mDocRect = value; } }

		public string FileName { get { return mFileName; } }

		public MatrixD SVGMatrix { get { return mMatrix; } }

		public AttributesCollection Attributes { get { return mAttributes; } }

		public SVGDoc(string fileName)
		{
			mSVGOptions = new SVGOptions();
			mAttributes = new AttributesCollection(this);
			mFileName = fileName;
			mCSSClasses = new CSSClassCollection();
		}

		private void Parse()
		{
			// Moves to the first element, collecting xml-stylesheet classes on the way.
			while (mReader.NodeType != XmlNodeType.Element)
			{
				mReader.Read();

				if (mReader.NodeType == XmlNodeType.ProcessingInstruction && mReader.Name == "xml-stylesheet")
				{
					mCSSClasses.AddClasses(mReader, mFileName);
				}
			}

			// Anything other than an svg root is rejected.
			if (mReader.LocalName != "svg" && mReader.LocalName != "svg:svg")
			{
				throw PDFException.Create("Invalid file format.");
			}

			// All reading has to happen within this constructor chain, because ToPDF closes the
			// reader right after Parse.
			mSVGRoot = new SVGRoot(this);
		}

		/// <summary>
		/// Recursively parses child elements and adds them to 'elements'
		/// </summary>
		/// <param name="rootElement">The parent element's type - used to decide when we're done processing it</param>
		/// <param name="curObject">The parent element instance - passed to the constructors of the child elements because of the inheritance hierarchy</param>
		/// <param name="elements">This is the list to be added to with the instantiated child elements</param>
		internal void ParseContent(string rootElement, SVGElement curObject, List<SVGElement> elements)
		{
			mReader.MoveToElement();
			// Returns on an empty element or at end of input, leaving nothing to parse.
			if ((mReader.IsEmptyElement) || (!mReader.Read()))
			{
				return;
			}

			while (true)
			{
				if (mReader.NodeType == XmlNodeType.EndElement)
				{
					// Only the end tag named rootElement ends this level. Other end tags are read
					// past.
					if (mReader.LocalName == rootElement || !mReader.Read())
					{
						break;
					}
					continue;
				}

				SVGElement obj = null;
				switch (mReader.LocalName)
				{
					case "a": obj = new Link(curObject); break;
					case "circle": obj = new Circle(curObject); break;
					case "defs": obj = new Defs(curObject); break;
					case "ellipse": obj = new Ellipse(curObject); break;
					case "g": obj = new Group(curObject); break;
					case "image": obj = new Image(curObject); break;
					case "line": obj = new Line(curObject); break;
					// The parent id is read before the constructor moves the reader.
					case "linearGradient": obj = new LinearGradient(Gradient.GetParentId(mReader, this), curObject); break;
					case "path": obj = new Elements.Path(curObject); break;
					case "pattern": obj = new Pattern(curObject); break;
					case "polygon": obj = new Polygon(curObject); break;
					case "polyline": obj = new Polyline(curObject); break;
					case "radialGradient": obj = new RadialGradient(Gradient.GetParentId(mReader, this), curObject); break;
					case "rect": obj = new Rect(curObject); break;
					case "solidColor": obj = new SolidColor(curObject); break;
					case "style":
						mCSSClasses.AddClasses(mReader);
						if (!mReader.Read())
							return;
						break;
					case "svg": obj = new SVGRoot(curObject); break;
					case "switch": obj = new Switch(curObject); break;
					case "text": obj = Text.New(curObject); break;
					case "textArea": obj = new TextArea(curObject); break;
					case "use": obj = new Use(curObject); break;

					// Skip moves past the end tag, so no extra Read is done here.
					case "clipPath":
						//Unsupported; just skip the element
						mReader.Skip();
						break;

					default:
						// Reading into an unknown element means its children are parsed at this
						// level, as if they were siblings.
						if (!mReader.Read())
							return;
						break;
				}

				if (obj != null)
				{
					// Elements that are not displayed are still constructed, but are kept out of
					// the list.
					if (obj.Displayed)
					{
						elements.Add(obj);
					}
					if (!mReader.Read())
						break;
				}
			}
		}

		/// <summary>
		/// Opens the file for reading, unzipping it first if it is an svgz file
		/// </summary>
		/// <param name="skipDTDs">If true then external DTDs are not loaded</param>
		private static XmlReader OpenXml(string fileName, bool skipDTDs, Dictionary<string, string> namespaces)
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			// When skipDTDs is set, SimpleUrlResolver returns an empty stream for any absolute
			// URI, so DTDs and external entities resolve to nothing.
			settings.DtdProcessing = DtdProcessing.Parse;
			// Closing the returned reader also closes the file or memory stream.
			settings.CloseInput = true;
			if (skipDTDs)
			{
				settings.ValidationType = ValidationType.None;
				settings.XmlResolver = new SimpleUrlResolver();
			}
			else
			{
				settings.ValidationType = ValidationType.DTD;
				settings.XmlResolver = new XmlUrlResolver();
			}
			XmlParserContext context = null;
			Stream fileContent;

			if (namespaces != null)
			{
				// Prefixes such as xlink resolve even if the document never declares them.
				XmlNamespaceManager nsmg = new XmlNamespaceManager(new NameTable());
				foreach (KeyValuePair<string, string> item in namespaces)
				{
					nsmg.AddNamespace(item.Key, item.Value);
				}
				context = new XmlParserContext(null, nsmg, null, XmlSpace.None);
			}

			// The .svgz match ignores case. The file is decompressed fully into memory.
			if (fileName.EndsWith(".svgz", StringComparison.OrdinalIgnoreCase))
			{
				byte[] data = ZipUtility.UnZip(fileName);
				fileContent = new MemoryStream(data);
			}
			else
			{
				fileContent = File.OpenRead(fileName);
			}

			return XmlReader.Create(fileContent, settings, context);
		}

		/// <summary>
		/// Resolver that returns an empty stream instead of loading external entities
		/// </summary>
		sealed class SimpleUrlResolver : XmlUrlResolver
		{
			public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
			{
				// at the moment we don't support loading external DTDs, but try to continue parsing
				if (absoluteUri != null && absoluteUri.AbsoluteUri != null)
				{
					return new MemoryStream();
				}
				else
				{
					return base.GetEntity(absoluteUri, role, ofObjectToReturn);
				}
			}
		}

		public void ToPDF(Doc doc)
		{
			try
			{
				mReader = OpenXml(mFileName, SVGOptions.SkipDTDs, SVGOptions.XmlNamespaces);
				Parse();
			}
			finally
			{
				// The reader is closed even when Parse throws.
				if (mReader != null) mReader.Close();
			}

			if (mSVGRoot == null)
			{
				throw PDFException.Create("Failed to convert to PDF. SVG root element was not found.");
			}

			// The media box is sized from mDocRect as it stands after parsing.
			doc.MediaBox.Width = mDocRect.Width;
			doc.MediaBox.Height = mDocRect.Height;

			doc.Page = doc.AddPage();

			// The viewBox is fitted into the media box, centred with its aspect kept.
			XRect artbox = new XRect(mSVGRoot.ViewBox.ToString());
			artbox.FitIn(doc.MediaBox, ContentAlign.Center, ContentScaleMode.ShowAll);
			doc.SetInfo(doc.Page, "/ArtBox:Rect", artbox.ToString());
			doc.Rect.String = artbox.ToString();

			PDFContent content = new PDFContent(doc);
			// Flips y. With left 0 and height 792, the point (10, 0) maps to (10, 792). SVGMatrix
			// is null until this line runs.
			mMatrix = new MatrixD(1, 0, 0, -1, mDocRect.Left, mDocRect.Height);
			content.Transform(mMatrix);
			SVGParams parameters = new SVGParams();
			parameters.BBox.Width = mDocRect.Width;
			parameters.BBox.Height = mDocRect.Height;
			mSVGRoot.ToPDF(content, parameters, null);

			content.AddToDoc();
		}
	}
}
