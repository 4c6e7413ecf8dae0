/*
 * Builds one page's shared resource dictionary as its own XPS part and links it from the page
 * markup. The constructor opens the part's XML root and writes into the page a FixedPage.Resources
 * element pointing at the part's URI, so it must run where the page markup expects resources. Add
 * writes each element into the part at once and records it by key for lookup; Commit closes the
 * root and commits the part, after which the object can no longer be used.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Windows.Xps.Packaging;
using System.Windows;
using W = System.Windows.Media;
using WMI = System.Windows.Media.Imaging;
using System.Windows.Xps;
using System.Windows.Controls;

using WebAlvetor.ABCpdf7.Internal.XpsWriter.Markup;

namespace WebAlvetor.ABCpdf7.Internal.XpsWriter
{
	class XpsPageResourceDictionary
	{
		Dictionary<string, Element> _elements;
		XpsResourceDictionary _dictionary;
		XmlTextWriter _xmlWriter;

		public XpsPageResourceDictionary(IXpsFixedPageWriter pageWriter)
		{
			_dictionary = pageWriter.AddResourceDictionary();
			_xmlWriter = new XmlTextWriter(_dictionary.GetStream(), System.Text.Encoding.UTF8);
			_xmlWriter.WriteStartElement("ResourceDictionary");
			_xmlWriter.WriteAttributeString("xmlns", "http://schemas.microsoft.com/xps/2005/06");
			_xmlWriter.WriteAttributeString("xmlns:x", "http://schemas.microsoft.com/xps/2005/06/resourcedictionary-key");
			_elements = new Dictionary<string, Element>();

			// Page level element
			pageWriter.XmlWriter.WriteStartElement("FixedPage.Resources");

			// Write the resource path element
			pageWriter.XmlWriter.WriteStartElement("ResourceDictionary");
			// The page refers to the dictionary only by this URI; its entries live in the separate
			// part.
			pageWriter.XmlWriter.WriteAttributeString("Source", _dictionary.Uri.ToString());
			pageWriter.XmlWriter.WriteEndElement();

			pageWriter.XmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Writes an inline ResourceDictionary with every recorded element to another writer,
		/// independent of the part's own writer.
		/// </summary>
		public void Write(XpsDocumentResources resources, XmlWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("ResourceDictionary");

			foreach (Element element in Elements.Values)
			{
				element.Add(resources, xmlWriter);
			}

			xmlWriter.WriteEndElement();
		}

		public void Commit()
		{
			// Ends the root opened in the constructor; closing the writer before the part is
			// committed pushes all buffered XML into its stream.
			_xmlWriter.WriteEndElement();
			_xmlWriter.Close();
			_dictionary.Commit();
			_xmlWriter = null;

			_dictionary = null;
			_elements = null;
		}

		public bool Contains(string key)
		{
			return _elements.ContainsKey(key);
		}

		/// <summary>
		/// Writes the element before recording it, so a duplicate key still writes the markup and
		/// then makes Dictionary.Add throw; callers check Contains first.
		/// </summary>
		public void Add(XpsDocumentResources resources, Element element)
		{
			element.Add(resources, _xmlWriter);
			_elements.Add(element.Key, element);
		}

		public Element this[string key]
		{
			get
			{
				if (_elements.ContainsKey(key))
				{
					return _elements[key];
				}
				else
				{
					return null;
				}
			}
		}

		public Dictionary<string, Element> Elements
		{
			get { return _elements; }
		}
	}
}
