/*
 * Builds namespaced XmlElement and XmlAttribute nodes from name/value/namespace triples. Callers
 * describe each node with NewParam and pass it to NewElement, NewElementWithAttributes or
 * NewElementWithValue. These create the node in the given document and append it to the parent
 * when one is given.
 */
using System.Xml;

namespace WebAlvetor.ABCpdf11.Internal.Office {
	/// <summary>
	/// Default construction, as the callers here use, leaves DefaultNamespace null, and every
	/// overload without an explicit namespace passes that on.
	/// </summary>
	internal struct OpenXmlFactory {
		public readonly string DefaultNamespace;

        public OpenXmlFactory( string ns )
        {
            DefaultNamespace = ns;
        }

		public XmlParam NewParam( string inName ) {
			return new XmlParam( inName, null, DefaultNamespace );
		}

		public XmlParam NewParam( string inName, string inValue ) {
			return new XmlParam( inName, inValue, DefaultNamespace );
		}

		public XmlParam NewParam( string inName, string inValue, string inNamespace ) {
			return new XmlParam( inName, inValue, inNamespace );
		}

		/// <summary>
		/// Appends only when a parent is given, so a null parent yields a detached element.
		/// </summary>
		public XmlElement NewElement( XmlDocument inDoc, XmlElement inParent, XmlParam inParam ) {
			XmlElement element = inDoc.CreateElement( inParam.Name, inParam.Namespace );
			if ( inParam.Value != null )
				element.Value = inParam.Value;
			if ( inParent != null )
				inParent.AppendChild( element );
			return element;
		}

		/// <summary>
		/// A null value leaves the attribute with an empty value.
		/// </summary>
		public XmlAttribute NewAttribute( XmlDocument inDoc, string inName, string inNamespace, string inValue ) {
			XmlAttribute attribute = inDoc.CreateAttribute( inName, inNamespace );
			if ( inValue != null )
				attribute.Value = inValue;
			return attribute;
		}

		public XmlAttribute NewAttribute( XmlDocument inDoc, string inName, string inValue ) {
			return NewAttribute( inDoc, inName, DefaultNamespace, inValue );
		}

		/// <summary>
		/// Each attribute takes its own param's namespace, and SetAttributeNode replaces any
		/// attribute already present with the same name and namespace.
		/// </summary>
		public XmlElement NewElementWithAttributes( XmlDocument inDoc, XmlElement inParent, XmlParam inParam, params XmlParam[] inAttrParams ) {
			XmlElement element = NewElement( inDoc, inParent, inParam );
			foreach ( XmlParam param in inAttrParams )
				element.SetAttributeNode( NewAttribute( inDoc, param.Name, param.Namespace, param.Value ) );
			return element;
		}

		/// <summary>
		/// Adds a text child holding the value param's value.
		/// </summary>
		public XmlElement NewElementWithValue( XmlDocument inDoc, XmlElement inParent, XmlParam inParam, XmlParam inValueParam ) {
			XmlElement element = NewElement( inDoc, inParent, inParam );
			if ( element != null ) {
				XmlNode value = inDoc.CreateNode( XmlNodeType.Text, inValueParam.Name, inParam.Namespace );
				if ( inValueParam.Value != null )
					value.Value = inValueParam.Value;
				element.AppendChild( value );
			}
			return element;
        }

		/// <summary>
		/// Immutable name, value and namespace triple describing one element or attribute.
		/// </summary>
		public struct XmlParam {
			public readonly string Name;
			public readonly string Value;
			public readonly string Namespace;

			public XmlParam( string inName, string inValue, string inNamespace ) {
				Name = inName;
				Value = inValue;
				Namespace = inNamespace;
			}
		}

    }
}
