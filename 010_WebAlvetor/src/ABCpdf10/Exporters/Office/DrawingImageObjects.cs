/*
 * Turns vector paths and bitmaps into elements of an Open XML word-processing document.
 * DrawingPath wraps a PathObject: PDF paths are added to it, and Serialize then writes a VML
 * v:shape inside a w:pict element, with optional fill and stroke children and a wrap anchored to
 * the page. DrawingPicture wraps an ImageObject: bitmaps or paths are added to it, and Serialize
 * then writes a DrawingML inline picture inside an anchored text box. Each class takes its current
 * style, page transform and shared image collection from the exporter when it is built, and uses
 * its object id as its Hash. Each passes a callback to its wrapped object, which uses it to wrap
 * bitmaps as EmbeddedImage instances. Serialize should run only after all content has been added,
 * and it returns false instead of throwing when building the XML fails.
 */
using System;
using System.IO;
using System.Xml;

namespace WebAlvetor.ABCpdf10.Exporters.Office
{
   /// <summary>
   /// Represents a vector path drawing (VML shape).
   /// </summary>
   internal sealed class DrawingPath : Drawing
   {
      public const String MainNamespace = "http://schemas.openxmlformats.org/drawingml/2006/main";
      public const String PictureNamespace = "http://schemas.openxmlformats.org/drawingml/2006/picture";

      /// <summary>
      /// Scale from page units into the VML coordinate space. Path multiplies the geometry by this
      /// factor, and coordsize and coordorigin are computed with the same factor, so the shape's
      /// coordinate system matches its path. For example, a point at x = 12.5 becomes 250.
      /// </summary>
      private const int CoordScale = 20;
      /// <summary>
      /// Namespace for the v:shape, v:fill and v:stroke elements written by Serialize.
      /// </summary>
      public const String VmlNameSpace = "urn:schemas-microsoft-com:vml";

      /// <summary>
      /// Owned by this drawing and released in Dispose; every geometry, style and position value is
      /// read from it.
      /// </summary>
      private PathObject mPathObject;
      /// <summary>
      /// Cached VML path string, built once by the Path getter.
      /// </summary>
      private String mVmlPath;

      /// <summary>
      /// The path object gets both the page transform and the external transform, plus the
      /// exporter's shared image collection, so pattern images land in the same set as other
      /// images.
      /// </summary>
      public DrawingPath(WordExporter inExporter, XmlDocument inDocument, uint inId)
      {
         mPathObject = new PathObject(inExporter.CurrentStyle, inExporter.WordPage.Transform, inExporter.WordPage.ExternalTransform, inId, inExporter.Images);
         mExporter = inExporter;
         mDocument = inDocument;
         Hash = TextUtils.MakeString(mPathObject.Id);
      }

      protected override void Dispose(bool disposing)
      {
         // The null check makes repeated disposal harmless, and the wrapped object is released
         // only on an explicit dispose, never from a finaliser pass.
         if (disposing && mPathObject != null)
         {
            mPathObject.Dispose();
            mPathObject = null;
         }

         base.Dispose(disposing);
      }

      public override bool Serialize(XmlElement inRun, Style inStyle)
      {
         // Path is null until some geometry has been added, so a drawing with nothing to draw
         // writes no element and reports false to the caller.
         if (this.Path == null)
         {
            return false;
         }

         try
         {
            OpenXmlFactory factory = new OpenXmlFactory();

            // The shape lives inside a w:pict element that is created under the supplied run.
            XmlElement elDrawing = factory.NewElement(mDocument, inRun, factory.NewParam("w:pict", null, WordDocumentPart.MainNamespace));
            
            // Create the rectangle shape

            XmlElement elShape = factory.NewElementWithAttributes(mDocument, elDrawing, factory.NewParam("v:shape", null, VmlNameSpace),

               factory.NewParam("style", WordElementBuilder.StandardShapeStyle(this.Left, this.Top, this.Width, this.Height, WordElementBuilder.StandardZIndex(mPathObject.Id))),
               factory.NewParam("filled", mPathObject.Filled ? "t" : "f"),
               factory.NewParam("stroked", mPathObject.Stroked ? "t" : "f"),
               factory.NewParam("coordsize", mPathObject.GetSize(CoordScale, CoordScale)),
               factory.NewParam("coordorigin", mPathObject.GetCoordOrigin(CoordScale, CoordScale)),
               factory.NewParam("path", Path)
               );

            // The fill child is written only for filled paths. It uses the same Opacity value as
            // the stroke child below, so fill and stroke cannot differ in transparency.
            if (mPathObject.Filled)
            {
               XmlElement elFill = factory.NewElementWithAttributes(mDocument, elShape, factory.NewParam("v:fill", null, VmlNameSpace),
                  factory.NewParam("opacity", TextUtils.MakeString(mPathObject.Opacity))
                  );

               // The colour goes on the shape itself, not on the v:fill child, and is written as
               // '#' followed by the colour string.
               if (mPathObject.Fill != null)
               {
                  // Not needed unless we change the default colors
                  elShape.SetAttributeNode(factory.NewAttribute(mDocument, "fillcolor", '#' + TextUtils.MakeString(mPathObject.Fill.Color)));
               }

               // A pattern fill points the v:fill element at the embedded image through its
               // relationship id. The type "frame" stretches that image over the shape, and
               // recolor is switched on.
               if (mPathObject.FillPattern != null)
               {
                  EmbeddedImage img = mPathObject.FillPattern as EmbeddedImage;
                  elFill.SetAttributeNode(factory.NewAttribute(mDocument, "id", WordDocumentPart.RelationshipNamespace, img.RelationshipId));
                  elFill.SetAttributeNode(factory.NewAttribute(mDocument, "title", WordDocumentPart.OfficeNamespace, String.Format("FillPattern__{0}", img.EmbeddedId)));
                  elFill.SetAttributeNode(factory.NewAttribute(mDocument, "recolor", "t"));
                  elFill.SetAttributeNode(factory.NewAttribute(mDocument, "type", "frame"));
               }
            }

            // The stroke child maps PDF line join, line cap and dash settings to VML values
            // through the JoinStyle, EndCap and DashStyle properties below.
            if (mPathObject.Stroked)
            {
               XmlElement elStroke = factory.NewElementWithAttributes(mDocument, elShape, factory.NewParam("v:stroke", null, VmlNameSpace),
                  factory.NewParam("joinstyle", this.JoinStyle),
                  factory.NewParam("miterlimit", TextUtils.MakeString(mPathObject.StrokeInfo.MiterLimit)),
                  factory.NewParam("endcap", this.EndCap),
                  factory.NewParam("dashStyle", this.DashStyle),
                  factory.NewParam("opacity", TextUtils.MakeString(mPathObject.Opacity))
                  );

               // [<stroke>] pre-weight tag doesn't work in Word 2007
               elShape.SetAttributeNode(factory.NewAttribute(mDocument, "strokeweight", TextUtils.MakeString(mPathObject.LineWidth) + "pt"));

               // As with the fill, the stroke colour is an attribute on the shape and is written
               // only when a stroke colour object is present.
               if (mPathObject.Stroke != null)
               {
                  // Not needed unless we change the default colors
                  elShape.SetAttributeNode(factory.NewAttribute(mDocument, "strokecolor", '#' + TextUtils.MakeString(mPathObject.Stroke.Color)));
               }

               // Same pattern handling as the fill, applied to the v:stroke element with a
               // "StrokePattern__" title.
               if (mPathObject.StrokePattern != null)
               {
                  EmbeddedImage img = mPathObject.StrokePattern as EmbeddedImage;
                  elStroke.SetAttributeNode(factory.NewAttribute(mDocument, "r:id", WordDocumentPart.RelationshipNamespace, img.RelationshipId));
                  elStroke.SetAttributeNode(factory.NewAttribute(mDocument, "title", WordDocumentPart.OfficeNamespace, String.Format("StrokePattern__{0}", img.EmbeddedId)));
                  elStroke.SetAttributeNode(factory.NewAttribute(mDocument, "recolor", "t"));
                  elStroke.SetAttributeNode(factory.NewAttribute(mDocument, "type", "frame"));
               }
            }

            // wrap around the shape tag
            factory.NewElementWithAttributes(mDocument, elShape, factory.NewParam("w10:wrap", null, WordDocumentPart.OfficeWordNamespace),
               factory.NewParam("anchorx", "page"),
               factory.NewParam("anchory", "page")
               );

            // Together with the preceding wrap element, which anchors the shape to the page on
            // both axes, this locks the shape's anchor.
            factory.NewElement(mDocument, elShape, factory.NewParam("w10:anchorlock", null, WordDocumentPart.OfficeWordNamespace));
         }
         catch (Exception)
         {
            // Any failure while building the XML is reported as false rather than passed up to the
            // caller.
            return false;
         }
         return true;
      }

      /// <summary>
      /// Factory callback handed to PathObject.AddPath. It wraps a pattern bitmap in a new
      /// EmbeddedImage that creates and owns its own TransformedImage.
      /// </summary>
      private IEmbeddedImage CreatePatternImage(System.Windows.Media.Imaging.BitmapSource inBitmap, String inHash, Style inStyle, XTransform inMatrix, Boolean isTransparent)
      {
         return new EmbeddedImage(this, inMatrix, inStyle, inBitmap, isTransparent);
      }


      /// <summary>
      /// Flips the y axis before the path is added, because the matrix (1, 0, 0, -1, 0, H) maps y
      /// to H - y. For example, with a page height of 792, a PDF point at y = 100 becomes 692. The
      /// matrix is disposed as soon as the call returns.
      /// </summary>
      public override string AddPath(PdfPath inPath)
      {
         using (XTransform m = new XTransform(1, 0, 0, -1, 0, mExporter.WordPage.Height))
         {
            return mPathObject.AddPath(inPath, m, CreatePatternImage);
         }
      }

      /// <summary>
      /// Built lazily on first read and then cached, so paths added after the first read are not
      /// reflected. Read it only once every path is in.
      /// </summary>
      private String Path
      {
         get
         {
            if (mVmlPath == null && mPathObject.Geometry != null)
            {
               // VML coords are in fractions of an inch
               using (XTransform matrix = new XTransform(CoordScale, 0, 0, CoordScale, 0, 0))
               {
                  // Each coordinate is multiplied by CoordScale with no offset, matching the
                  // coordsize and coordorigin written by Serialize.
                  mVmlPath = RenderUtils.GeometryProxy.CreateVMLPath(mPathObject.Geometry.Geometry, matrix);
               }
            }
            return mVmlPath;
         }
      }

      /// <summary>
      /// Maps the PDF line join to a VML joinstyle value; any value outside the three known joins
      /// falls back to "miter".
      /// </summary>
      private String JoinStyle
      {
         get
         {
            switch (mPathObject.StrokeInfo.LineJoin)
            {
               case PdfLineJoin.Bevel:
                  return "bevel";
               case PdfLineJoin.Miter:
                  return "miter";
               case PdfLineJoin.Round:
                  return "round";
               default:
                  return "miter";
            }
         }
      }

      /// <summary>
      /// Maps the PDF line cap to a VML endcap value. A PDF butt cap is called "flat" in VML, and
      /// unknown caps also become "flat".
      /// </summary>
      private String EndCap
      {
         get
         {
            switch (mPathObject.StrokeInfo.LineCap)
            {
               case PdfLineCap.Butt:
                  return "flat";
               case PdfLineCap.Square:
                  return "square";
               case PdfLineCap.Round:
                  return "round";
               default:
                  return "flat";
            }
         }
      }

      /// <summary>
      /// Builds the VML dashstyle. An empty dash array gives "solid", and a non-zero dash phase
      /// gives the preset "dashed". Otherwise each dash length is divided by the line width and
      /// rounded, giving a space-separated list in multiples of the line width. For example, [6, 2]
      /// at width 2 gives "3 1 ".
      /// </summary>
      private String DashStyle
      {
         get
         {
            PdfStrokeInfo strokeInfo = mPathObject.StrokeInfo;
            if (strokeInfo.DashArray.Length == 0)
               return "solid";

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (strokeInfo.DashPhase > 0.0)
            {
               // Word seems to ignore the dash array on slanted words
               return "dashed";
            }
            for (int i = 0; i < strokeInfo.DashArray.Length; ++i)
            {
               sb.Append(TextUtils.MakeString(Math.Round(strokeInfo.DashArray[i] / strokeInfo.LineWidth, 0)));
               sb.Append(' ');
            }
            // An odd-length array gets its first length added once more, so the list has an even
            // number of entries. For example, [4] at width 2 gives "2 2".
            if (strokeInfo.DashArray.Length % 2 != 0)
               sb.Append(TextUtils.MakeString(Math.Round(strokeInfo.DashArray[0] / strokeInfo.LineWidth, 0)));

            return sb.ToString();
         }
      }

      /// <summary>
      /// Text form comes entirely from the wrapped path object.
      /// </summary>
      public override string ToString()
      {
         return mPathObject.ToString();
      }

      public override uint Id { get { return mPathObject.Id; } }

      public override double Left { get { return mPathObject.Rect.Left; } }
      /// <summary>
      /// Unlike DrawingPicture.Top, no page height is subtracted here. AddPath has already flipped
      /// y using the page height, so the rect's Bottom value serves directly as the top offset.
      /// </summary>
      public override double Top { get { return mPathObject.Rect.Bottom; } }
      public override double Width { get { return mPathObject.Rect.Width; } }
      public override double Height { get { return mPathObject.Rect.Height; } }
   }

   /// <summary>
   /// Represents an embedded image drawing (DrawingML).
   /// </summary>
   internal sealed class DrawingPicture : Drawing
   {
      /// <summary>
      /// Namespaces for the a: (DrawingML main) and pic: (picture) elements written by Serialize;
      /// the picture namespace also tags the graphicData contents.
      /// </summary>
      public const String MainNamespace = "http://schemas.openxmlformats.org/drawingml/2006/main";
      public const String PictureNamespace = "http://schemas.openxmlformats.org/drawingml/2006/picture";

      /// <summary>
      /// Owned by this drawing and released in Dispose; image, id, rect, name and alpha are all
      /// read from it.
      /// </summary>
      private ImageObject mImageObject;

      public DrawingPicture(WordExporter inExporter, XmlDocument inDocument, uint inId)
      {
         // Unlike DrawingPath, only the page transform is passed, not the external transform.
         mImageObject = new ImageObject(inExporter.CurrentStyle, inExporter.WordPage.Transform, inId, inExporter.Images);
         mDocument = inDocument;
         mExporter = inExporter;
         Hash = TextUtils.MakeString(mImageObject.Id);
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing && mImageObject != null)
         {
            mImageObject.Dispose();
            mImageObject = null;
         }

         base.Dispose(disposing);
      }


      /// <summary>
      /// Factory callback handed to the image object. Each bitmap or path image is wrapped in a new
      /// EmbeddedImage that creates and owns its TransformedImage.
      /// </summary>
      private IEmbeddedImage CreateEmbeddedImage(System.Windows.Media.Imaging.BitmapSource inBitmap, String inHash, Style inStyle, XTransform inMatrix, Boolean isTransparent)
      {
         return new EmbeddedImage(this, inMatrix, inStyle, inBitmap, isTransparent);
      }

      /// <summary>
      /// Both bitmap overloads compute the image hash from the bitmap first, then let the image
      /// object add it using CreateEmbeddedImage as the wrapper factory.
      /// </summary>
      public override String AddBitmap(PdfBitmap inBitmap)
      {
         mImageObject.CreateHash(inBitmap);
         return mImageObject.AddBitmap(inBitmap, CreateEmbeddedImage);
      }

      public override String AddBitmap(PdfRenderedBitmap inBitmap)
      {
         mImageObject.CreateHash(inBitmap);
         return mImageObject.AddBitmap(inBitmap, CreateEmbeddedImage);
      }

      /// <summary>
      /// No y-flip matrix is applied here, unlike DrawingPath.AddPath; the image object handles the
      /// path with its own transform.
      /// </summary>
      public override String AddPath(PdfPath inPath)
      {
         return mImageObject.AddPath(inPath, CreateEmbeddedImage);
      }

      public override void DecodeInfo(String inObjectInfo)
      {
         mImageObject.DecodeInfo(inObjectInfo);
      }

      public override bool Serialize(XmlElement inRun, Style inStyle)
      {
         try
         {
            // Element chain built below: anchored text box, then run, then w:drawing, then
            // wp:inline. The inline element holds the extent, effect extent, docPr, frame
            // properties and the a:graphic with its pic:pic. The text box is one unit wider than
            // the image.
            OpenXmlFactory factory = new OpenXmlFactory();

            // Create the root shape which we will anchor to the outside document
            XmlElement elRoot = WordElementBuilder.CreateTextBoxWithTopAlignHack(factory, mDocument, inRun, WordElementBuilder.StandardShapeStyle(this.Left, this.Top, this.Width + 1, this.Height, WordElementBuilder.StandardZIndex(mImageObject.Id)));
            
            // Wrap some text around the anchored box
            XmlElement elTextRun = WordElementBuilder.CreateTextRun(factory, mDocument, elRoot, false);

            // This holds all the images for this text run. Theres only one drawing in the run as the text boxes
            // are anchored, as such there is no need to have more than one image per run
            XmlElement elDrawing = factory.NewElement(mDocument, elTextRun, factory.NewParam("w:drawing", null, WordDocumentPart.MainNamespace));
            
            // The actual image
            XmlElement elInlinedImage = null;

            // The image is placed inline within the anchored text box
            elInlinedImage = factory.NewElementWithAttributes(mDocument, elDrawing, factory.NewParam("wp:inline", null, WordDrawingsPart.WpNamespace),
               factory.NewParam("distT", "0"),
               factory.NewParam("distB", "0"),
               factory.NewParam("distL", "0"),
               factory.NewParam("distR", "0")
               );

            // Don't encode as it breaks the next factory method. It will already be encoded when we get it, so we don't need to do it again
            factory.NewElementWithAttributes(mDocument, elInlinedImage, factory.NewParam("wp:extent", null, WordDrawingsPart.WpNamespace),
               factory.NewParam("cx", TextUtils.MakeString((double)WordCoords.ToEMUs(this.Width))), factory.NewParam("cy", TextUtils.MakeString((double)WordCoords.ToEMUs(this.Height))));

            // Don't care - just set effects to a 0 transform (straight copy of the image)
            factory.NewElementWithAttributes(mDocument, elInlinedImage, factory.NewParam("wp:effectExtent", null, WordDrawingsPart.WpNamespace),
               factory.NewParam("l", "0"), factory.NewParam("t", "0"), factory.NewParam("r", "0"), factory.NewParam("b", "0"));

            // Set the descriptor of this drawing object
            factory.NewElementWithAttributes(mDocument, elInlinedImage, factory.NewParam("wp:docPr", null, WordDrawingsPart.WpNamespace),
               factory.NewParam("id", TextUtils.MakeString(this.EmbeddedId), null),
               factory.NewParam("name", this.Name), factory.NewParam("descr", this.Name));

            // Picture properties - we don't change anything
            XmlElement elPicProps = factory.NewElement(mDocument, elInlinedImage, factory.NewParam("wp:cNvGraphicFramePr", null, WordDrawingsPart.WpNamespace));
            // Don't care - we aren't changing aspect
            factory.NewElementWithAttributes(mDocument, elPicProps, factory.NewParam("a:graphicFrameLocks", null, MainNamespace),
               factory.NewParam("noChangeAspect", "0"));

            // This is the all important graphic data for this drawing
            XmlElement elGraphic = factory.NewElement(mDocument, elInlinedImage, factory.NewParam("a:graphic", null, MainNamespace));
            // The uri marks the graphic data as a picture, so its content must be the pic:pic
            // element built next.
            XmlElement elGraphicData = factory.NewElementWithAttributes(mDocument, elGraphic, factory.NewParam("a:graphicData", null, MainNamespace),
               factory.NewParam("uri", PictureNamespace));
            
            // This is the Picture container
            XmlElement elGraphicDataPicContainer = factory.NewElement(mDocument, elGraphicData, factory.NewParam("pic:pic", null, PictureNamespace));
            // The non-visual properties repeat the same id and name already written in wp:docPr.
            XmlElement elGraphicDataPicPr = factory.NewElement(mDocument, elGraphicDataPicContainer, factory.NewParam("pic:nvPicPr", null, PictureNamespace));
            factory.NewElementWithAttributes(mDocument, elGraphicDataPicPr, factory.NewParam("pic:cNvPr", null, WordDocumentPart.DrawingPictureNamespace), 
               factory.NewParam("id", TextUtils.MakeString(this.EmbeddedId)), 
               factory.NewParam("name", this.Name)
               );
            factory.NewElement(mDocument, elGraphicDataPicPr, factory.NewParam("pic:cNvPicPr", null, WordDocumentPart.DrawingPictureNamespace));

            // Add the relationship ID
            XmlElement elPicBlipFill = factory.NewElement(mDocument, elGraphicDataPicContainer, factory.NewParam("pic:blipFill", null, WordDocumentPart.DrawingPictureNamespace));
            // r:embed holds the relationship id, which stays null until the image's
            // EmbeddedImage.Embed has run. Embedding must therefore happen before this drawing is
            // serialized.
            XmlElement elPicBlipFillBlip = factory.NewElementWithAttributes(mDocument, elPicBlipFill, factory.NewParam("a:blip", null, WordDocumentPart.DrawingMainNamespace),
               factory.NewParam("r:embed", this.RelationshipId, WordDocumentPart.RelationshipNamespace),
               factory.NewParam("cstate", "print"));

            // Embed the alpha level
            if (this.Alpha != 1.0)
            {
               // amt is written in thousandths of a percent, so 100000 is fully opaque. An Alpha
               // of 0.25 gives 25000, and the element is left out entirely when Alpha is exactly
               // 1.
               factory.NewElementWithAttributes(mDocument, elPicBlipFillBlip, factory.NewParam("a:alphaModFix", null, WordDocumentPart.DrawingMainNamespace),
                  factory.NewParam("amt", TextUtils.MakeString((int)Math.Round(this.Alpha * 100000.0, 1)))
                  );
            }

            // We use the full extent of this image. We don't do cropping
            XmlElement elPicBlipFillStretch = factory.NewElement(mDocument, elPicBlipFill, factory.NewParam("a:stretch", null, WordDocumentPart.DrawingMainNamespace));
            // An empty fillRect with stretch makes the whole image fill the frame without
            // cropping.
            factory.NewElement(mDocument, elPicBlipFillStretch, factory.NewParam("a:fillRect", null, WordDocumentPart.DrawingMainNamespace));

            // Properties
            XmlElement elPicProps1 = factory.NewElement(mDocument, elGraphicDataPicContainer, factory.NewParam("pic:spPr", null, WordDocumentPart.DrawingPictureNamespace));

            // Transforms
            XmlElement elPicTr = factory.NewElementWithAttributes(mDocument, elPicProps1, factory.NewParam("a:xfrm", null, WordDocumentPart.DrawingMainNamespace));
            
            // Set the offset
            factory.NewElementWithAttributes(mDocument, elPicTr, factory.NewParam("a:off", null, WordDocumentPart.DrawingMainNamespace),
               factory.NewParam("x", TextUtils.MakeString((double)WordCoords.ToEMUs(0.0)), null),
               factory.NewParam("y", TextUtils.MakeString((double)WordCoords.ToEMUs(0.0)), null)
               );

            // Set the extents of this image
            factory.NewElementWithAttributes(mDocument, elPicTr, factory.NewParam("a:ext", null, WordDocumentPart.DrawingMainNamespace),
               factory.NewParam("cx", TextUtils.MakeString((double)WordCoords.ToEMUs(this.Width)), null),
               factory.NewParam("cy", TextUtils.MakeString((double)WordCoords.ToEMUs(this.Height)), null)
               );

            // Geometry. We're using a basic rectangle here, which is all there really is
            XmlElement elPicPropsPrstGeo = factory.NewElementWithAttributes(mDocument, elPicProps1, factory.NewParam("a:prstGeom", null, WordDocumentPart.DrawingMainNamespace),
               factory.NewParam("prst", "rect")
               );
            // An empty adjustment list; the plain "rect" preset takes no adjustments.
            factory.NewElement(mDocument, elPicPropsPrstGeo, factory.NewParam("a:avLst", null, WordDocumentPart.DrawingMainNamespace));
         }
         catch (Exception)
         {
            // Any failure while building the XML is reported as false to the caller.
            return false;
         }

         return true;
      }

      public override IEmbeddedImage Image { get { return mImageObject.Image; } }
      public override uint Id { get { return mImageObject.Id; } }

      private XRect Rect { get { return mImageObject.Rect; } }
      public override double Left { get { return this.Rect.Left; } }
      /// <summary>
      /// Converts from the PDF y-up rect to a top-down offset by subtracting from the page height.
      /// For example, with a page height of 792 and Rect.Top at 700, the result is 92.
      /// </summary>
      public override double Top { get { return this.Page.Height - this.Rect.Top; } }
      public override double Width { get { return this.Rect.Width; } }
      public override double Height { get { return this.Rect.Height; } }

      public override Boolean UseFixedPar { get { return false; } }

      private String Name { get { return mImageObject.Name; } }
      private double Alpha { get { return mImageObject.Alpha; } }

      /// <summary>
      /// Both values come from casting the image to EmbeddedImage. They are only meaningful once
      /// that image has been embedded; before that the id is 0 and the relationship id is null.
      /// </summary>
      private Int32 EmbeddedId { get { return (mImageObject.Image as EmbeddedImage).EmbeddedId; } }
      private String RelationshipId { get { return (mImageObject.Image as EmbeddedImage).RelationshipId; } }

   }
}
