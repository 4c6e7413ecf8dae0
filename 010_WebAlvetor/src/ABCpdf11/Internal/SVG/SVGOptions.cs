/*
 * Holds conversion settings and their defaults; SVGDoc reads SkipDTDs and XmlNamespaces when it
 * opens the XML.
 */
using System;
using System.Collections.Generic;

namespace WebAlvetor.ABCpdf11.Internal.SVG
{
	class SVGOptions
	{
		protected XRect mDefaultDocumentRect = new XRect();

		public XRect DefaultDocumentRect { get { return mDefaultDocumentRect; } }

		protected bool mShrinkToFit;

		internal bool ShrinkToFit
		{
			get { return mShrinkToFit; }
			set { mShrinkToFit = value; }
		}

		protected bool mDrawInvisible = false;

		protected string mDefaultFont = "Helvetica";

		public string DefaultFont
		{
			get { return mDefaultFont; }
			set { mDefaultFont = value; }
		}

		protected double mDefaultDpi = 96;

		public double DefaultDpi
		{
			get { return mDefaultDpi; }
			set { mDefaultDpi = value; }
		}

		protected Dictionary<string, string> mXmlNamespaces = new Dictionary<string, string>();

		public Dictionary<string, string> XmlNamespaces
		{
			get { return mXmlNamespaces; }
		}

		/// <summary>
		/// True by default: SVGDoc then turns off DTD validation and uses a resolver that returns
		/// an empty stream for external entities.
		/// </summary>
		protected bool mbSkipDTDs = true;

		public bool SkipDTDs
		{
			get { return mbSkipDTDs; }
			set { mbSkipDTDs = value; }
		}

		public bool DrawInvisible
		{
			get { return mDrawInvisible; }
			set { mDrawInvisible = value; }
		}

		public SVGOptions()
		{
			mDefaultDocumentRect.String = "0 0 612 792";
			// Registering xlink up front lets attributes such as xlink:href be read through the
			// parser context SVGDoc builds from this dictionary.
			mXmlNamespaces["xlink"] = "http://www.w3.org/1999/xlink";
		}
	}
}
