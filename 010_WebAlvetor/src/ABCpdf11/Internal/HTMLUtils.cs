/*
 * Writes every texture held by a TextureManager into an XML or HTML stream as a hidden img
 * element, with the id texture_N, so a page can look each one up by its index.
 */
using System.Xml;
using WebAlvetor.ABCpdf11.Internal;

namespace WebAlvetor.ABCpdf11.Internal
{
    internal static class HTMLUtils
    {
        #region Public Interface

        public static void WriteTexturesAsHiddenImages(TextureManager texManager, XmlWriter writer)
        {
            // Both arguments are required. A null in either one throws a GraphicsException before
            // anything is written.
            if (texManager == null || writer == null)
            {
                throw new GraphicsException("HTMLUtils.WriteTexturesAsHiddenImages() with invalid TextureManager and/or XmlWriter");
            }

            for (int i = 0; i < texManager.NumTextures; i++)
            {
                // The id uses the same texture_N pattern as the JSON texture names and the image
                // file names, so index 2 becomes texture_2 in all three.
                string texName = "texture_" + i;

                writer.WriteStartElement("img");
                  writer.WriteAttributeString("id", texName);
                  writer.WriteAttributeString("width", texManager[i].Width.ToString());
                  writer.WriteAttributeString("height", texManager[i].Height.ToString());
                  writer.WriteAttributeString("style", "display:none");
                  writer.WriteAttributeString("src", texManager[i].GetAsBase64String(true));
                writer.WriteEndElement();
            }       
        }

        #endregion

    }

}
