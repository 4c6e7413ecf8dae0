/*
 * Stores one image bitmap inside an Open XML package and links it from the main document part. The
 * first call to Embed takes a number from the exporter, then writes the image as a PNG or JPEG
 * part under /word/media and adds an image relationship named after that number. Later calls
 * return at once, so a single instance shared by a fill and a stroke is stored only once. Disposal
 * releases the TransformedImage only when this instance created it.
 */
using System;
using System.Windows.Media.Imaging;
using System.IO;
using System.IO.Packaging;

namespace WebAlvetor.ABCpdf10.Exporters.Office
{
  /// <summary>
  /// Represents an image embedded in a drawing stream.
  /// </summary>
  internal sealed class EmbeddedImage : IEmbeddedImage, IDisposable
  {
    #region Fields

    PackagePart mImagePart;

    static Int32 mEmebeddedIdCounter;
    /// <summary>
    /// Zero, with a null relationship id, until Embed has run.
    /// </summary>
    Int32 mEmebddedId;
    String mRelationshipId;
    Drawing mParent;
    TransformedImage mImage;
    /// <summary>
    /// True only for the constructor that builds its own TransformedImage; decides whether Dispose
    /// releases the image.
    /// </summary>
    Boolean mOwnsImage;

    #endregion

    #region Constructors

    public EmbeddedImage(Drawing inParent, XTransform inMatrix, Style inStyle, BitmapSource inBitmap, Boolean isMask)
    {
      mParent = inParent;
      mImage = new TransformedImage(inStyle, inBitmap, inMatrix, inParent.Page.Transform, isMask, true);
      mOwnsImage = true;
    }

    public EmbeddedImage(Drawing inParent, TransformedImage inImage)
    {
      mParent = inParent;
      mImage = inImage;
      mOwnsImage = false;
    }

    #endregion

    #region Public Methods

    public void Embed()
    {
      // Check to see if we are already embedded (e.g. could be shared in the case of
      // PathObject fill and stroke images)
      if (mRelationshipId != null)
      {
        return;
      }

      // One number names both the relationship and the file. For example, 7 gives "rId7" and
      // "/word/media/image7.png".
      mEmebddedId = mParent.Exporter.NextRelIdCounter();
      mRelationshipId = String.Format("rId{0}", mEmebddedId);

      String imagePathName = String.Format("/word/media/image{0}{1}", mEmebddedId, mImage.UsePngEncoder ? ".png" : ".jpg");
      String imagePathType = mImage.UsePngEncoder ? "image/png" : "image/jpg";

      // Create the embedded image
      mImagePart = mParent.Exporter.XmlPackage.CreatePart(new Uri(imagePathName, UriKind.Relative), imagePathType);

      // Create the relationship
      String relationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image";
      // Substring(6) removes "/word/" so the target is relative to the main document part; for
      // example, "media/image7.png".
      mParent.Exporter.MainDocumentPart.CreateRelationship(new Uri(imagePathName.Substring(6), UriKind.Relative), TargetMode.Internal, relationshipType, mRelationshipId);

      // Write the image bits
      using (Stream outputStream = mImagePart.GetStream(FileMode.Create, FileAccess.ReadWrite))
      {
        mImage.Write(this, outputStream);
      }
    }

    #endregion

    #region <<IEmbeddedImage>> Members

    public double Width
    {
      get { return mImage.Width; }
    }

    public double Height
    {
      get { return mImage.Height; }
    }

    Boolean IEmbeddedImage.UsesTransformedResolution
    {
      get { return false; }
    }

    /// <summary>
    /// Does nothing, so view changes never affect the stored image.
    /// </summary>
    void IEmbeddedImage.SetView(double x, double y, double width, double height)
    {
    }

    #endregion

    #region IDisposable Members

    public void Dispose()
    {
      if (mImage != null)
      {
        // Be careful to only dispose of images we created,
        // not those supplied from the PathObject
        if (mOwnsImage)
        {
          mImage.Dispose();
        }

        mImage = null;
      }
    }
    #endregion

    #region Public Properties

    public String RelationshipId
    {
      get { return mRelationshipId; }
    }

    public Int32 EmbeddedId
    {
      get { return mEmebddedId; }
    }

    #endregion
  }
}
