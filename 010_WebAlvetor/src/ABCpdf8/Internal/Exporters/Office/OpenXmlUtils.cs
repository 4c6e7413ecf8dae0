/*
 * Builds XML DOM nodes for the Office exporter. XmlParam bundles a name, an optional text value
 * and a namespace. The helpers create elements and attributes from it, appending each element to a
 * parent when one is given. The namespace falls back to the static XmlParam.DefaultNamespace, so
 * callers must set that before building params that rely on it.
 */
using System.Xml;

namespace WebAlvetor.ABCpdf8.Internal.Exporters.Office
{
	internal static class OpenXmlUtils
	{
		public struct XmlParam
		{
			/// <summary>
			/// Shared by every XmlParam built without an explicit namespace and by the
			/// three-argument NewXmlAttribute. It is copied at construction, so later changes leave
			/// existing params unchanged.
			/// </summary>
			public static string DefaultNamespace;

			public string Name;
			public string Value;

			public string Namespace;

			public XmlParam(string inName)
			{
				Name = inName;
				Value = null;
				Namespace = DefaultNamespace;
			}

			public XmlParam(string inName, string inValue)
			{
				Name = inName;
				Value = inValue;
				Namespace = DefaultNamespace;
			}

			public XmlParam(string inName, string inValue, string inNamespace)
			{
				Name = inName;
				Value = inValue;
				Namespace = inNamespace;
			}
		}

		/// <summary>
		/// A null Value leaves the element empty, and a null parent returns the element detached.
		/// </summary>
		public static XmlElement NewXmlElement(XmlDocument inDoc, XmlElement inParent, XmlParam inParam)
		{
			XmlElement xmlElement = inDoc.CreateElement(inParam.Name, inParam.Namespace);

			if (inParam.Value != null)
			{
				xmlElement.InnerText = inParam.Value;
			}

			if (inParent != null)
			{
				inParent.AppendChild(xmlElement);
			}

			return xmlElement;
		}

		public static XmlAttribute NewXmlAttribute(XmlDocument inDoc, string inName, string inNamespace, string inValue)
		{
			XmlAttribute xmlAttribute = inDoc.CreateAttribute(inName, inNamespace);
			if (inValue != null)
			{
				xmlAttribute.Value = inValue;
			}
			return xmlAttribute;
		}

		public static XmlAttribute NewXmlAttribute(XmlDocument inDoc, string inName, string inValue)
		{
			return NewXmlAttribute(inDoc, inName, XmlParam.DefaultNamespace, inValue);
		}

		public static XmlElement NewXmlElementWithAttributes(XmlDocument inDoc, XmlElement inParent, XmlParam inParam, params XmlParam[] inAttrParams)
		{
			XmlElement element = NewXmlElement(inDoc, inParent, inParam);
			foreach (XmlParam attrParam in inAttrParams)
				element.SetAttributeNode(NewXmlAttribute(inDoc, attrParam.Name, attrParam.Namespace, attrParam.Value));
			return element;
		}

		/// <summary>
		/// Adds the value as a separate text node in the element's namespace, passing
		/// inValueParam.Name as the node name; a null value leaves that text node empty.
		/// </summary>
		public static XmlElement NewXmlElementWithValue(XmlDocument inDoc, XmlElement inParent, XmlParam inParam, XmlParam inValueParam)
		{
			XmlElement element = NewXmlElement(inDoc, inParent, inParam);
			if (element != null)
			{
				XmlNode texNode = inDoc.CreateNode(XmlNodeType.Text, inValueParam.Name, inParam.Namespace);
				if (inValueParam.Value != null)
				{
					texNode.Value = inValueParam.Value;
				}
				element.AppendChild(texNode);
			}
			return element;
		}
	}
}
