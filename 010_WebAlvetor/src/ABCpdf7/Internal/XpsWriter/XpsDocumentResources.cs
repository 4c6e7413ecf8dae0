/*
 * Creates and caches document-wide XPS resource parts (images, fonts, color contexts) keyed by a
 * caller-chosen name or a file path, so each part is written to the package once and then only
 * referenced. Alongside the cache, a per-page list of URIs records which resources the current
 * page already links, so each part is attached to a page at most once. BeginPage must run before
 * any Add call on a page, because the list is null outside a BeginPage/EndPage pair. Image and
 * color-context parts are committed as soon as they are filled. Font parts are created empty by
 * AddFont, filled later by WriteFont and committed by CommitAll.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;

using System.Collections.Generic;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

namespace WebAlvetor.ABCpdf7.Internal.XpsWriter
{
	class XpsDocumentResources
	{
		/// <summary>
		/// Lives for the whole document, so a key added on one page is found on later pages and
		/// only referenced there, not written again.
		/// </summary>
		Dictionary<string, XpsResource> _dictionary = new Dictionary<string, XpsResource>();
		/// <summary>
		/// Holds URIs as strings and is compared with List.Contains, which is a linear scan per
		/// lookup.
		/// </summary>
		List<string> _urisAddedToPage;

		public Dictionary<string, XpsResource> Dictionary
		{
			get { return _dictionary; }
		}

		/// <summary>
		/// Starts a fresh per-page list; without this call, the first new resource on a page fails
		/// because the list is null.
		/// </summary>
		public void BeginPage()
		{
			_urisAddedToPage = new List<string>();
		}

		public void EndPage()
		{
			_urisAddedToPage = null;
		}

		/// <summary>
		/// Gives the part URI as a string for a known key, or null when the key was never added, so
		/// callers can test and build markup in one step.
		/// </summary>
		public string this [string key]
		{
			get
			{
				if (_dictionary.ContainsKey(key))
				{
					return _dictionary[key].Uri.ToString();
				}
				else
				{
					return null;
				}
			}
		}
		/// <summary>
		/// On a first sighting the encoder writes straight into a new image part, which is
		/// committed at once; a repeated name only links the existing part to the current page.
		/// </summary>
		public void AddImage(IXpsFixedPageWriter fixedPageWriter, string name, XpsImageType type, BitmapEncoder encoder)
		{
			if (!_dictionary.ContainsKey(name))
			{
				XpsImage image = fixedPageWriter.AddImage(type);
				encoder.Save(image.GetStream());
				image.Commit();

				// Only the first caller's encoder and type are kept for a name; later calls with
				// the same name and different data still reuse this part.
				_dictionary[name] = image;

				_urisAddedToPage.Add(_dictionary[name].Uri.ToString());
			}
			else
			{
				AddResource(fixedPageWriter, name);
			}
		}

		/// <summary>
		/// Same as the encoder overload, but copies raw, already-encoded bytes into the part in one
		/// write.
		/// </summary>
		public void AddImage(IXpsFixedPageWriter fixedPageWriter, string name, XpsImageType type, byte[] data)
		{
			if (!_dictionary.ContainsKey(name))
			{
				XpsImage image = fixedPageWriter.AddImage(type);
				image.GetStream().Write(data, 0, data.Length);
				image.Commit();

				_dictionary[name] = image;
				_urisAddedToPage.Add(_dictionary[name].Uri.ToString());
			}
			else
			{
				AddResource(fixedPageWriter, name);
			}
		}

		/// <summary>
		/// Keyed by the file path, so the same file used twice shares one part.
		/// </summary>
		public void AddImage(IXpsFixedPageWriter fixedPageWriter, string path, XpsImageType type)
		{
			if (!_dictionary.ContainsKey(path))
			{
				XpsImage image = fixedPageWriter.AddImage(type);
				WriteToStream(image.GetStream(), path);
				image.Commit();

				_dictionary[path] = image;
				_urisAddedToPage.Add(_dictionary[path].Uri.ToString());
			}
			else
			{
				AddResource(fixedPageWriter, path);
			}
		}

		/// <summary>
		/// Creates the font part but leaves it empty and uncommitted; WriteFont must fill it and
		/// CommitAll commits it.
		/// </summary>
		public void AddFont(IXpsFixedPageWriter fixedPageWriter, string name)
		{
			if (!_dictionary.ContainsKey(name))
			{
				XpsFont font = fixedPageWriter.AddFont();

				_dictionary[name] = font;
				_urisAddedToPage.Add(_dictionary[name].Uri.ToString());
			}
			else
			{
				AddResource(fixedPageWriter, name);
			}
		}

		/// <summary>
		/// Requires an earlier AddFont for this name, otherwise throws InvalidOperationException.
		/// </summary>
		public void WriteFont(string name, string path)
		{
			if (_dictionary.ContainsKey(name))
			{
				XpsResource resource = _dictionary[name];
				Stream outStream = resource.GetStream();
				// Truncates the part so a second write replaces the font bytes rather than
				// appending to them.
				outStream.SetLength(0);

				// Passes the part URI because the XOR key for the font bytes is taken from the
				// GUID in that URI's file name.
				WriteObfuscatedStream(resource.Uri.ToString(), path, outStream);
			}
			else
			{
				throw new InvalidOperationException("Tried to write non-existing font");
			}
		}

		public void WriteFont(string name, Stream inStream)
		{
			if (_dictionary.ContainsKey(name))
			{
				XpsResource resource = _dictionary[name];
				Stream outStream = resource.GetStream();

				outStream.SetLength(0);
				WriteObfuscatedStream(resource.Uri.ToString(), inStream, outStream);
			}
			else
			{
				throw new InvalidOperationException("Tried to write non-existing font");
			}
		}

		/// <summary>
		/// Commits every cached part, which is how font parts filled by WriteFont get committed.
		/// </summary>
		public void CommitAll()
		{
			foreach (XpsResource resource in _dictionary.Values)
			{
				resource.Commit();
			}
		}

		/// <summary>
		/// Copies a color profile file into a new part once per path, then links it like an image.
		/// </summary>
		public void AddColorContext(IXpsFixedPageWriter fixedPageWriter, string path)
		{
			if (!_dictionary.ContainsKey(path))
			{
				XpsColorContext colorContext = fixedPageWriter.AddColorContext();
				WriteToStream(colorContext.GetStream(), path);
				colorContext.Commit();

				_dictionary[path] = colorContext;
				_urisAddedToPage.Add(_dictionary[path].Uri.ToString());
			}
			else
			{
				AddResource(fixedPageWriter, path);
			}
		}

		public void AddColorContext(IXpsFixedPageWriter fixedPageWriter, string name, Stream inStream)
		{
			if (!_dictionary.ContainsKey(name))
			{
				XpsColorContext colorContext = fixedPageWriter.AddColorContext();

				byte[] buffer = new byte[5 * 1024];
				int bytesRead = buffer.Length;

				// Loops until Read returns 0; the count passed to each Read is the previous read's
				// size, starting at the full 5 KB.
				while (bytesRead > 0)
				{
					bytesRead = inStream.Read(buffer, 0, bytesRead);
					colorContext.GetStream().Write(buffer, 0, bytesRead);
				}

				colorContext.Commit();

				_dictionary[name] = colorContext;
				_urisAddedToPage.Add(_dictionary[name].Uri.ToString());
			}
			else
			{
				AddResource(fixedPageWriter, name);
			}
		}

		/// <summary>
		/// Precondition: name must already be cached, otherwise the dictionary lookup throws
		/// KeyNotFoundException.
		/// </summary>
		public void AddResource(IXpsFixedPageWriter fixedPageWriter, string name)
		{
			if (!_urisAddedToPage.Contains(_dictionary[name].Uri.ToString()))
			{
				// Registers the existing part on this page using the part's runtime type and URI,
				// without writing any new data.
				fixedPageWriter.AddResource(_dictionary[name].GetType(), _dictionary[name].Uri);
				_urisAddedToPage.Add(_dictionary[name].Uri.ToString());
			}
		}

		private void WriteToStream(Stream outStream, string resource)
		{
			using (FileStream inStream = new FileStream(resource, FileMode.Open, FileAccess.Read))
			{
				WriteToStream(outStream, inStream);
			}
		}

		/// <summary>
		/// Copies in 4 KB chunks until the input's Read returns 0.
		/// </summary>
		private void WriteToStream(Stream outStream, Stream inStream)
		{
			byte[] buffer = new byte[4 * 1024];

			int byteCount = 0;

			while ((byteCount = inStream.Read(buffer, 0, 4 * 1024)) > 0)
			{
				outStream.Write(buffer, 0, byteCount);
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
			int xpsBuffer = 4 * 1024;
			int partKeySize = 16; // From Xps specification
			int obfuscatedPart = 32; // From Xps specification

			// Takes the file name between the last '/' and the last '.': for a URI ending in
			// "/Fonts/NAME.odttf" this yields "NAME", which must parse as a GUID or the Guid
			// constructor throws FormatException.
			int lastSlash = resourceName.LastIndexOf('/') + 1;
			int extension = resourceName.LastIndexOf('.') - lastSlash;
			resourceName = resourceName.Substring(lastSlash, extension);

			Guid guid = new Guid(resourceName);

			// Format "N" gives 32 hex digits with no dashes, so each pair of digits becomes one of
			// the 16 key bytes in text order.
			string guidValue = guid.ToString("N");

			byte[] key = new byte[partKeySize];
			for (int i = 0; i < key.Length; i++)
			{
				key[i] = System.Convert.ToByte(guidValue.Substring(i * 2, 2), 16);
			}

			byte[] buffer = new byte[obfuscatedPart];
			// Only the first 32 bytes of the input are XORed; everything after them is copied
			// unchanged below.
			inStream.Read(buffer, 0, obfuscatedPart);

			for (int i = 0; i < obfuscatedPart; i++)
			{
				//
				// while bitshifting, key is reused
				// Suppose key = byte size of 16, part size of 32
				// i = 0  ~ 15, key = key [ 15 .. 0]
				// i = 16 ~ 31, key = key [ 15 ..  0]
				//

				int index = key.Length - i % key.Length - 1;
				// With a 16-byte key, i = 0 uses key[15], i = 15 uses key[0], and i = 17 uses
				// key[14], so the reversed key is applied twice.
				buffer[i] = (byte)(buffer[i] ^ key[index]);
			}

			outStream.Write(buffer, 0, obfuscatedPart);

			buffer = new byte[xpsBuffer];
			int readLength = 0;

			while ((readLength = inStream.Read(buffer, 0, xpsBuffer)) > 0)
			{
				outStream.Write(buffer, 0, readLength);
			}
		}

		/// <summary>
		/// Compares two streams byte by byte from the start and puts both positions back before
		/// returning.
		/// </summary>
		private bool StreamsAreIdentical(Stream inStream1, Stream inStream2)
		{
			bool result = false;

			// Different lengths are reported as not identical without reading.
			if (inStream1.Length != inStream2.Length)
			{
				return result;
			}

			long initialStream1Position = inStream1.Position;
			long initialStream2Position = inStream2.Position;
			inStream1.Position = 0;
			inStream2.Position = 0;

			int byte1 = 0;
			int byte2 = 0;

			do
			{
				byte1 = inStream1.ReadByte();
				byte2 = inStream2.ReadByte();
			}
			while (byte1 == byte2 && byte1 != -1 && byte2 != -1);

			// Equal lengths mean a full match ends with both reads at -1; any earlier stop has
			// differing bytes.
			if (byte1 == byte2)
			{
				result = true;
			}

			inStream1.Position = initialStream1Position;
			inStream2.Position = initialStream2Position;

			return result;
		}
	}
}
