/*
 * Pairs a leveled attribute collection with a flag set of inheritable properties. FindAttribute
 * with a flag records that property as looked up. RefindAttribute then searches again only for
 * recorded properties, so a later pass can reuse earlier results for the rest.
 */
namespace WebAlvetor.ABCpdf11.Internal.SVG
{
	internal class InheritedAttributes
	{
		private AttributesCollection mAttributes;
		private InheritableAttributes mInherited;

		public InheritedAttributes(AttributesCollection attributes, InheritableAttributes inherited)
		{
			mAttributes = attributes;
			mInherited = inherited;
		}

		public AttributesCollection Attributes { get { return mAttributes; } }
		public InheritableAttributes Inherited { get { return mInherited; } }

		public void AddLevel(AttributesLevel newLevel)
		{
			mAttributes.AddLevel(newLevel);
		}

		public void ReleaseLevel()
		{
			mAttributes.ReleaseLevel();
		}

		public string FindAttribute(string name, InheritableAttributes attribute)
		{
			// The flag is set before the search, so even a lookup that returns null counts as
			// recorded.
			mInherited |= attribute;
			return mAttributes.FindAttribute(name);
		}

		public bool RefindAttribute(string name, InheritableAttributes attribute, out string outV)
		{
			// Returning false without searching tells the caller to keep its previous value.
			if ((mInherited & attribute) == 0)
			{
				outV = null;
				return false;
			}
			outV = mAttributes.FindAttribute(name);
			return true;
		}

		public string FindAttribute(string name, int startLevel, ref int atLevel)
		{
			return mAttributes.FindAttribute(name, startLevel, ref atLevel);
		}
	}
}
