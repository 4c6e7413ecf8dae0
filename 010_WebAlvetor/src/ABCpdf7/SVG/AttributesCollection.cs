/*
 * Keeps a stack of SVG attribute levels for inherited lookup. The bottom level sets fill to black,
 * ReadLevel pushes the attributes of the element being read, and ReleaseLevel pops the top level.
 * FindAttribute searches from the top down, so the nearest level that defines a name wins.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Xml;


namespace WebAlvetor.ABCpdf7.SVG
{
	internal class AttributesCollection
	{
		protected SVGDoc mDoc = null;
		
		protected List<AttributesLevel> mAttributeLevels = new List<AttributesLevel>();
		public AttributesCollection(SVGDoc doc)
		{
			mDoc = doc;

			AttributesLevel defaultAttributes = new AttributesLevel(mDoc);

			defaultAttributes.Attributes.Add("fill", "black");

			mAttributeLevels.Add(defaultAttributes);
		}

		public void ReadLevel(XmlReader reader)
		{
			AttributesLevel newattributes = new AttributesLevel(mDoc);
			newattributes.ReadAttributes(reader);

			mAttributeLevels.Add(newattributes);
		}

		public void ReleaseLevel()
		{
			// Must pair with an earlier ReadLevel. An extra call removes the default level, and a
			// call on an empty list throws.
			mAttributeLevels.RemoveAt(mAttributeLevels.Count - 1);
		}


		public string FindAttribute(string name)
		{
			int notused = -1;
			return FindAttribute(name, mAttributeLevels.Count - 1, ref notused);
		}


		/// <summary>
		/// A negative startLevel means the top level, and a startLevel at or past Count returns
		/// null. atLevel receives the index where the value was found and is left unchanged on a
		/// miss. For example, with levels [default, g, rect] and fill set only at default, indices
		/// 2, 1, 0 are checked and atLevel becomes 0.
		/// </summary>
		public string FindAttribute(string name, int startLevel, ref int atLevel)
		{
			if (startLevel < 0)
				startLevel = mAttributeLevels.Count - 1;

			if (mAttributeLevels.Count > startLevel) 
			{
				for (int levelIndex = startLevel; levelIndex >= 0; levelIndex--)
				{
					AttributesLevel level = mAttributeLevels[levelIndex];

					if (level != null)
					{
                        string attributeValue = level.FindAttribute(name);

						if (attributeValue != null)
						{
							atLevel = levelIndex;
							return attributeValue;
						}
					}
				}
			}


			return null;
		}

	}
}
