/*
 * Resolves inherited SVG attributes through a stack of levels, one per open element, whose base
 * level sets fill to black. ReadLevel pushes a level for each element, and ReleaseLevel must pop
 * it when that element closes. Lookups walk from the innermost level down, so the nearest element
 * that sets an attribute wins.
 */
using System;
using System.Linq;
using System.Xml;
using System.Collections.Generic;

namespace WebAlvetor.ABCpdf11.Internal.SVG
{
    #region AttributesCollection
    internal sealed class AttributesCollection
    {
        public AttributesCollection(SVGDoc doc)
        {
            mDoc = doc;
            AttributesLevel blackLevel = new AttributesLevel(mDoc);
            blackLevel.Attributes.Add("fill", "black");
            mAttributeLevels = new List<AttributesLevel>();
            mAttributeLevels.Add(blackLevel);
        }

        public AttributesCollection(AttributesCollection v)
        {
            mDoc = v.mDoc;
            // Copies the list but not the levels, so a push or pop on the copy leaves the source
            // stack alone.
            mAttributeLevels = new List<AttributesLevel>(v.mAttributeLevels.Count);
            mAttributeLevels.AddRange(v.mAttributeLevels);
        }

        public AttributesLevel ReadLevel(XmlReader reader)
        {
            AttributesLevel level = new AttributesLevel(mDoc);
            level.ReadAttributes(reader);
            AddLevel(level);
            return level;
        }

        public void AddLevel(AttributesLevel newLevel)
        {
            mAttributeLevels.Add(newLevel);
        }

        public void ReleaseLevel()
        {
            // On an empty stack the index is -1, and RemoveAt throws.
            mAttributeLevels.RemoveAt(mAttributeLevels.Count - 1);
        }

        public string FindAttribute(string name)
        {
            int atLevel = -1;
            return FindAttribute(name, mAttributeLevels.Count - 1, ref atLevel);
        }

        /// <summary>
        /// With levels [fill=black, fill=red, no fill], a search from 2 returns red and sets
        /// atLevel to 1. On a miss, atLevel is left unchanged. A startLevel at or past Count
        /// returns null without searching.
        /// </summary>
        public string FindAttribute(string name, int startLevel, ref int atLevel)
        {
            if (startLevel < 0)//this means default -> use the whole stack
                startLevel = mAttributeLevels.Count - 1;
            if (mAttributeLevels.Count > startLevel)
            {
                for (int stackLevel = startLevel; stackLevel >= 0; stackLevel--)
                {
                    AttributesLevel level = mAttributeLevels[stackLevel];
                    if (level != null)
                    {
                        string value = level.FindAttribute(name);
                        if (value != null)
                        {
                            atLevel = stackLevel;
                            return value;
                        }
                    }
                }
            }
            return null;
        }

        SVGDoc mDoc;
        List<AttributesLevel> mAttributeLevels;
    }
    #endregion
}
