/*
 * Keeps track of the binary parts of an XPS package (images, fonts and color profiles), keyed by a
 * caller-chosen name or a file path, so that each one is stored only once per document. When a key
 * is already known, the stored part is only linked to the current page and is not written again.
 * Pages are bracketed by BeginPage and EndPage, and the Add methods need that bracket because they
 * record the part URIs the current page already references. AddFont creates a font part empty, and
 * WriteFont fills it later, XORing its first 32 bytes with a key taken from the GUID in the part
 * name. XpsPageResourceDictionary writes a page-level resource dictionary part, references it from
 * the page markup and indexes the added elements by key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebAlvetor.ABCpdf11.Internal.Xps.Markup;
using System.Windows.Xps.Packaging;
using System.Windows.Markup;
using System.Xml;
using System.IO;
using System.Windows;
using W = System.Windows;
using System.Windows.Media.Imaging;
using System.Security;
using WebAlvetor.ABCpdf11.Exporters;

namespace WebAlvetor.ABCpdf11.Internal.Xps
{
	[System.Security.SecuritySafeCritical]
	internal sealed class XpsDocumentResources
	{
		/// <summary>
		/// Maps a caller's key (name or file path) to its package part for the whole document, so a
		/// key is written into the package at most once.
		/// </summary>
		private Dictionary<string, XpsResource> _dictionary = new Dictionary<string, XpsResource>();
		/// <summary>
		/// Null outside BeginPage/EndPage, and the Add methods dereference it, so they must only be
		/// called while a page is open.
		/// </summary>
		private List<string> _urisAddedToPage; // this is a list of all resources added so far to a page (but only the uri, i.e. 1.jpg, 2.ttf, ...)

		public Dictionary<string, XpsResource> Dictionary { get { return _dictionary; } }

		public void BeginPage() { _urisAddedToPage = new List<string>(); }

		public void EndPage() { _urisAddedToPage = null; }

		public string this[string key]
		{
			// Gives the part URI as a string for a stored key, or null when nothing was stored
			// under it.
			get { XpsResource resource; return (_dictionary.TryGetValue(key, out resource) ? resource.Uri.ToString() : null); }
		}

		public void AddImage(IXpsFixedPageWriter fixedPageWriter, string name, XpsImageType type, System.Windows.Media.Imaging.BitmapEncoder encoder)
		{
			// A known key only links the existing part to this page; otherwise a new image part is
			// created, filled by the encoder, committed and remembered under the name.
			if (!AddExistingResource(fixedPageWriter, name))
			{
				XpsImage image = fixedPageWriter.AddImage(type);
				encoder.Save(image.GetStream());
				image.Commit();
				// The AddExistingResource check above guarantees the key is new here, so
				// Dictionary.Add cannot hit a duplicate.
				_dictionary.Add(name, image);
				_urisAddedToPage.Add(image.Uri.ToString());
			}
		}

		public void AddImage(IXpsFixedPageWriter fixedPageWriter, string name, XpsImageType type, byte[] data)
		{
			if (!AddExistingResource(fixedPageWriter, name))
			{
				XpsImage image = fixedPageWriter.AddImage(type);
				image.GetStream().Write(data, 0, data.Length);
				image.Commit();
				_dictionary.Add(name, image);
				_urisAddedToPage.Add(image.Uri.ToString());
			}
		}

		/// <summary>
		/// The file path itself is the key, so the same file used on several pages is read from
		/// disk only once.
		/// </summary>
		public void AddImage(IXpsFixedPageWriter fixedPageWriter, string path, XpsImageType type)
		{
			if (!AddExistingResource(fixedPageWriter, path))
			{
				XpsImage image = fixedPageWriter.AddImage(type);
				WriteToStream(image.GetStream(), path);
				image.Commit();
				_dictionary.Add(path, image);
				_urisAddedToPage.Add(image.Uri.ToString());
			}
		}

		public void AddFont(IXpsFixedPageWriter fixedPageWriter, string name)
		{
			if (!AddExistingResource(fixedPageWriter, name))
			{
				// The font part is registered empty here; its bytes come later from WriteFont
				// under the same name, and it is committed only by CommitAll.
				XpsFont font = fixedPageWriter.AddFont();
				_dictionary.Add(name, font);
				_urisAddedToPage.Add(font.Uri.ToString());
			}
		}

		public void WriteFont(string name, string path)
		{
			XpsResource resource;
			if (_dictionary.TryGetValue(name, out resource))
			{
				Stream stream = resource.GetStream();
				// Truncating first makes a repeated WriteFont replace the earlier content instead
				// of appending to it.
				stream.SetLength(0);
				WriteObfuscatedStream(resource.Uri.ToString(), path, stream);
			}
			else
			{
				throw new InvalidOperationException("Tried to write non-existing font.");
			}

		}

		public void WriteFont(string name, Stream inStream)
		{
			XpsResource resource;
			if (_dictionary.TryGetValue(name, out resource))
			{
				Stream stream = resource.GetStream();
				stream.SetLength(0);
				WriteObfuscatedStream(resource.Uri.ToString(), inStream, stream);
			}
			else
			{
				throw new InvalidOperationException("Tried to write non-existing font.");
			}
		}

		public void CommitAll()
		{
			// Font parts created by AddFont are committed here, after WriteFont has filled them;
			// images and color contexts were committed when they were added.
			foreach (XpsResource resource in _dictionary.Values)
			{
				resource.Commit();
			}
		}

		public void AddColorContext(IXpsFixedPageWriter fixedPageWriter, string path)
		{
			if (!AddExistingResource(fixedPageWriter, path))
			{
				XpsColorContext context = fixedPageWriter.AddColorContext();
				WriteToStream(context.GetStream(), path);
				context.Commit();
				_dictionary.Add(path, context);
				_urisAddedToPage.Add(context.Uri.ToString());
			}
		}

		public void AddColorContext(IXpsFixedPageWriter fixedPageWriter, string name, Stream inStream)
		{
			if (!AddExistingResource(fixedPageWriter, name))
			{
				XpsColorContext context = fixedPageWriter.AddColorContext();
				FileUtils.StreamToStream(inStream, context.GetStream());
				context.Commit();
				_dictionary.Add(name, context);
				_urisAddedToPage.Add(context.Uri.ToString());
			}
		}

		public void AddResource(IXpsFixedPageWriter fixedPageWriter, string name)
		{
			// Unlike AddExistingResource, this indexer throws KeyNotFoundException for a name that
			// was never stored.
			XpsResource resource = _dictionary[name];
			string uriString = resource.Uri.ToString();
			if (!_urisAddedToPage.Contains(uriString))
			{
				fixedPageWriter.AddResource(resource.GetType(), resource.Uri);
				_urisAddedToPage.Add(uriString);
			}
		}

		/// <summary>
		/// Returns false for an unknown key without touching the page. For a stored key it links
		/// the part to the current page once, using the page's URI list to skip repeats, and
		/// returns true.
		/// </summary>
		public bool AddExistingResource(IXpsFixedPageWriter fixedPageWriter, string name)
		{
			XpsResource resource;
			if (!_dictionary.TryGetValue(name, out resource))
			{
				return false;
			}

			string uriString = resource.Uri.ToString();
			if (!_urisAddedToPage.Contains(uriString))
			{
				fixedPageWriter.AddResource(resource.GetType(), resource.Uri);
				_urisAddedToPage.Add(uriString);
			}
			return true;
		}

		/// <summary>
		/// The using block closes the input file; the output stream is left open so the caller can
		/// commit the part.
		/// </summary>
		private void WriteToStream(Stream outStream, string resource)
		{
			using (FileStream inStream = new FileStream(resource, FileMode.Open, FileAccess.Read))
			{
				FileUtils.StreamToStream(inStream, outStream);
			}
		}

		private void WriteObfuscatedStream(string resourceName, string resourcePath, Stream outStream)
		{
			using (FileStream inStream = new FileStream(resourcePath, FileMode.Open, FileAccess.Read))
			{
				WriteObfuscatedStream(resourceName, inStream, outStream);
			}
		}

		private void WriteObfuscatedStream(string resourceName, Stream inStream, Stream outStream)
		{
			// Takes the text between the last '/' and the last '.'; for "/a/b/NAME.ext", i points
			// after the last slash and l is the length up to the dot, giving "NAME". That text
			// must parse as a Guid, or the constructor throws FormatException.
			int i = resourceName.LastIndexOf('/') + 1;
			int l = resourceName.LastIndexOf('.') - i;
			resourceName = resourceName.Substring(i, l);

			Guid g = new Guid(resourceName);
			// Format "N" gives 32 hex digits with no separators, so the character pair 2k, 2k+1
			// becomes key byte k, for 16 bytes in all.
			string s = g.ToString("N");
			byte[] key = new byte[16];
			for (i = 0; i < key.Length; i++)
			{
				key[i] = Convert.ToByte(s.Substring(i * 2, 2), 16);
			}

			// Only the first 32 bytes are changed, each XORed with the key read backwards: byte 0
			// uses key[15], byte 15 uses key[0], and byte 16 starts again at key[15].
			byte[] data = new byte[32];
			inStream.Read(data, 0, 32);
			for (i = 0; i < 32; i++)
			{
				int j = key.Length - (i % key.Length) - 1;
				data[i] = (byte)(data[i] ^ key[j]);
			}
			outStream.Write(data, 0, 32);

			// The rest of the input follows unchanged after the 32 altered bytes.
			FileUtils.StreamToStream(inStream, outStream);
		}

		private bool StreamsAreIdentical(Stream inStream1, Stream inStream2)
		{
			bool identical = false;
			if (inStream1.Length != inStream2.Length)
			{
				return identical;
			}

			long pos1 = inStream1.Position;
			long pos2 = inStream2.Position;
			inStream1.Position = 0;
			inStream2.Position = 0;

			int a = 0;
			int b = 0;
			do
			{
				a = inStream1.ReadByte();
				b = inStream2.ReadByte();
			} while ((a == b) && ((a != -1) && (b != -1)));
			if (a == b)
			{
				identical = true;
			}

			inStream1.Position = pos1;
			inStream2.Position = pos2;

			return identical;
		}
	}

	/// <summary>
	/// Owns one page's resource dictionary part. The constructor creates the part, opens its root
	/// element and puts a reference to it into the page markup. Add writes each element into the
	/// part and indexes it by key, and Commit closes the root and commits the part.
	/// </summary>
	internal sealed class XpsPageResourceDictionary : IDisposable
	{
		private Dictionary<string, Element> _elements = null;
		private XpsResourceDictionary _dictionary = null;
		private XmlWriter _xmlWriter = null;

		[System.Security.SecuritySafeCritical]
		public XpsPageResourceDictionary(IXpsFixedPageWriter pageWriter)
		{
			_dictionary = pageWriter.AddResourceDictionary();
			_xmlWriter = XmlWriter.Create(_dictionary.GetStream());

			_xmlWriter.WriteStartElement("ResourceDictionary", "http://schemas.microsoft.com/xps/2005/06");
			// Declares the x prefix on the root element for the elements written into this part.
			_xmlWriter.WriteAttributeString("xmlns", "x", null, "http://schemas.microsoft.com/xps/2005/06/resourcedictionary-key");

			_elements = new Dictionary<string, Element>();
			// The page markup holds only a ResourceDictionary whose Source attribute points at the
			// separate part.
			pageWriter.XmlWriter.WriteStartElement("FixedPage.Resources");
			pageWriter.XmlWriter.WriteStartElement("ResourceDictionary");
			pageWriter.XmlWriter.WriteAttributeString("Source", _dictionary.Uri.ToString());
			pageWriter.XmlWriter.WriteEndElement();
			pageWriter.XmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Writes every collected element again into another writer, wrapped in its own
		/// ResourceDictionary element, in the dictionary's enumeration order.
		/// </summary>
		public void Write(XpsDocumentResources resources, XmlWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("ResourceDictionary");
			foreach (Element elem in Elements.Values)
			{
				elem.Add(resources, xmlWriter);
			}
			xmlWriter.WriteEndElement();
		}

		#region IDisposable Members

		/// <summary>
		/// Only closes the XML writer: it neither ends the root element itself nor commits the
		/// part, which Commit does.
		/// </summary>
		public void Dispose()
		{
			if (_xmlWriter != null)
			{
				_xmlWriter.Close();
			}
		}

		#endregion

		[System.Security.SecuritySafeCritical]
		public void Commit()
		{
			// The root element is ended before closing, and the fields are nulled so a second
			// Commit or a later Dispose does nothing. Afterwards _elements is null, so the lookup
			// and Add members must not be used.
			if (_xmlWriter != null)
			{
				_xmlWriter.WriteEndElement();
				_xmlWriter.Close();
				_xmlWriter = null;
			}
			if (_dictionary != null)
			{
				_dictionary.Commit();
				_dictionary = null;
			}
            _elements = null;
		}

		public bool	Contains(string key)
		{
			return _elements.ContainsKey(key);
		}

		public bool TryGetValue(string key, out Element value)
		{
			return _elements.TryGetValue(key, out value);
		}

		public void	Add(XpsDocumentResources resources, Element element)
		{
			// The markup is written before indexing, so a duplicate key throws in Dictionary.Add
			// after the element is already in the part.
			element.Add(resources, _xmlWriter);
			_elements.Add(element.Key, element);
		}

		public Element this[string key]
		{
			get
			{
				Element element;
				// Returns null instead of throwing for an unknown key.
				_elements.TryGetValue(key, out element);
				return element;
			}
		}

		public Dictionary<string, Element> Elements	{ get { return _elements; } }
	}
}
