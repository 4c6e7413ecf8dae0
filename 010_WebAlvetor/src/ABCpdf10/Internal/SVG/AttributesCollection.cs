/*
 * Keeps a stack of SVG attribute levels so that values set on outer elements are inherited by
 * inner ones. The base level holds the default fill of black. ReadLevel or AddLevel pushes a
 * level, and ReleaseLevel pops the top one, so each push needs one matching pop. Lookups walk from
 * the top level down to the base, so the innermost value wins.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace WebAlvetor.ABCpdf10.Internal.SVG
{
	internal sealed class AttributesCollection
	{
		SVGDoc mDoc;
		List<AttributesLevel> mAttributeLevels;

		public AttributesCollection(SVGDoc doc)
		{
			mDoc = doc;

			AttributesLevel attributes = new AttributesLevel(mDoc);
			attributes.Attributes.Add("fill", "black"); // SVG default fill.

			mAttributeLevels = new List<AttributesLevel>();
			mAttributeLevels.Add(attributes);
		}

		public AttributesCollection(AttributesCollection v)
		{
			mDoc = v.mDoc;

			// The new list holds the same level entries, so later pushes and pops on the copy
			// leave the original's stack untouched.
			mAttributeLevels = new List<AttributesLevel>(v.mAttributeLevels.Count);
			mAttributeLevels.AddRange(v.mAttributeLevels);
		}

		public AttributesLevel ReadLevel(XmlReader reader)
		{
			AttributesLevel newLevel = new AttributesLevel(mDoc);
			newLevel.ReadAttributes(reader);
			AddLevel(newLevel);
			return newLevel;
		}

		public void AddLevel(AttributesLevel newLevel)
		{
			mAttributeLevels.Add(newLevel);
		}

		public void ReleaseLevel()
		{
			// On an empty list this is RemoveAt(-1), which throws; an extra pop can also remove
			// the base level.
			mAttributeLevels.RemoveAt(mAttributeLevels.Count - 1);
		}

		public string FindAttribute(string name)
		{
			int atLevel = -1;
			return FindAttribute(name, mAttributeLevels.Count - 1, ref atLevel);
		}

		/// <summary>
		/// A negative startLevel means the top level, and a startLevel past the top returns null.
		/// With [base fill=black, g fill=red], "fill" gives "red" with atLevel 1; starting at 0
		/// gives "black". atLevel is written only on a hit, and null levels are skipped.
		/// </summary>
		public string FindAttribute(string name, int startLevel, ref int atLevel)
		{
			if (startLevel < 0)
				startLevel = mAttributeLevels.Count - 1;
			if (mAttributeLevels.Count > startLevel)
			{
				for (int idx = startLevel; idx >= 0; --idx)
				{
					AttributesLevel level = mAttributeLevels[idx];
					if (level != null)
					{
						string result = level.FindAttribute(name);
						if (result != null)
						{
							atLevel = idx;
							return result;
						}
					}
				}
			}
			return null;
		}
	}
}
