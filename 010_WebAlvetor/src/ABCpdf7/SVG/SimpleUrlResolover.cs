/*
 * Answers every XML external reference that has an absolute URI with an empty stream, so resolved
 * entities and DTDs read as empty content.
 */
using System;
using System.IO;

namespace WebAlvetor.ABCpdf7.SVG
{
	internal class SimpleUrlResolover : System.Xml.XmlUrlResolver
	{
		public SimpleUrlResolover() : base() { }
		public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
		{
			//ignore URIs
			if (absoluteUri != null && absoluteUri.AbsoluteUri != null)
			{
				return new MemoryStream();
			}
			// Reached when absoluteUri or its AbsoluteUri is null.
			return base.GetEntity(absoluteUri, role, ofObjectToReturn);
		}
	}
}
