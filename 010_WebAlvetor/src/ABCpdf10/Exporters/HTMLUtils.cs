/*
 * Writes each texture of a TextureManager as a hidden img element carrying its PNG data as base64.
 * Its id texture_N is the same name that JSONUtils gives texture N, so geometry references and
 * images share names.
 */
using System.Xml;

namespace WebAlvetor.ABCpdf10.Exporters
{
	//
	// HTMLUtils (internal)
	//
	internal static class HTMLUtils
	{
		public static void WriteTexturesAsHiddenImages(TextureManager texManager, XmlWriter writer)
		{
			if (texManager == null || writer == null) throw new GraphicsException("HTMLUtils.WriteTexturesAsHiddenImages() with invalid TextureManager and/or XmlWriter");

			for (int i = 0; i < texManager.NumTextures; ++i)
			{
				string textureName = "texture_" + i;
				writer.WriteStartElement("img");
				writer.WriteAttributeString("id", textureName);
				writer.WriteAttributeString("width", texManager[i].Width.ToString());
				writer.WriteAttributeString("height", texManager[i].Height.ToString());
				writer.WriteAttributeString("style", "display:none");
				writer.WriteAttributeString("src", texManager[i].GetAsBase64String(true, Texture.EImageType.PNG));
				writer.WriteEndElement();
			}
		}
	}

} // namespace
