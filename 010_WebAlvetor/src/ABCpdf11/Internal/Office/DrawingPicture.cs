/*
 * Wraps a raster image as a Word drawing placed on the page. Bitmaps and paths go to a
 * HashableImageObject, which gets a hash for each bitmap before storing it and creates
 * EmbeddedImage instances through CreateEmbeddedImage. Serialize then writes a text box holding a
 * run with an inline w:drawing. Its extent, picture properties and blip reference come from the
 * image object's rectangle, name and alpha and from the EmbeddedImage's relationship and embedded
 * ids. The image object is owned here and released in Dispose.
 */
using System;
using System.Xml;
using System.Windows.Media.Imaging;
using WebAlvetor.ABCpdf11.Exporters;
using WebAlvetor.FlashWrite;

namespace WebAlvetor.ABCpdf11.Internal.Office {
    internal sealed class DrawingPicture : Drawing {
        public const string MainNamespace = "http://schemas.openxmlformats.org/drawingml/2006/main";
		public const string PictureNamespace = "http://schemas.openxmlformats.org/drawingml/2006/picture";
		/// <summary>
		/// Source of geometry, alpha, name and embedded image for this drawing; owned here and
		/// disposed with it.
		/// </summary>
		private HashableImageObject mImageObject;

        /// <summary>
        /// As in DrawingPath, Hash is the id as text.
        /// </summary>
        public DrawingPicture( WordExporter inExporter, XmlDocument inDocument, uint inId ) {
            mImageObject = new HashableImageObject( inExporter.CurrentStyle, inExporter.WordPage.Transform, inId, inExporter.Images );
            mDocument = inDocument;
            mExporter = inExporter;
            Hash = TextUtils.MakeString( mImageObject.Id );
        }

        /// <summary>
        /// Only a managed dispose releases the image object; nulling the field makes a repeated
        /// call skip it.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if ( disposing && mImageObject != null ) {
                mImageObject.Dispose();
                mImageObject = null;
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Callback handed to the image object; each image it creates builds and owns its
        /// TransformedImage and uses this drawing's page transform.
        /// </summary>
        IEmbeddedImage CreateEmbeddedImage( BitmapSource inBitmap, string inHash, Style inStyle, XTransform inMatrix, bool isTransparent ) {
            return new EmbeddedImage( this, inMatrix, inStyle, inBitmap, isTransparent );
        }

        /// <summary>
        /// Both overloads compute the hash from the bitmap first and only then add it to the image
        /// object.
        /// </summary>
        public override string AddBitmap( ImageBitmap inBitmap ) {
            mImageObject.CreateHash( inBitmap );
            return mImageObject.AddBitmap( inBitmap, CreateEmbeddedImage );
        }

        public override string AddBitmap( Bitmap inBitmap ) {
            mImageObject.CreateHash( inBitmap );
            return mImageObject.AddBitmap( inBitmap, CreateEmbeddedImage );
        }

        public override string AddPath( PathObject inPath ) {
            return mImageObject.AddPath( inPath, CreateEmbeddedImage );
        }

        /// <summary>
        /// Passes the object info text straight to the image object, which defines its format.
        /// </summary>
        public override void DecodeInfo( string inObjectInfo ) {
            mImageObject.DecodeInfo( inObjectInfo );
        }

        /// <summary>
        /// Any exception makes this return false, leaving in inRun whatever elements were already
        /// appended. That includes the one thrown when the image is not an EmbeddedImage and
        /// EmbeddedId or RelationshipId is read.
        /// </summary>
        public override bool Serialize( System.Xml.XmlElement inRun, Style inStyle ) {
            try {
                OpenXmlFactory factory = new OpenXmlFactory();
                // The text box style is one point wider than the image, so a 100pt image gets a
                // 101pt box while wp:extent and a:ext below stay at the 100pt width in EMUs.
                XmlElement drawingNode = WordElementBuilder.CreateTextBoxWithTopAlignHack( factory, mDocument, inRun, WordElementBuilder.StandardShapeStyle( Left, Top, Width + 1.0, Height, WordElementBuilder.StandardZIndex( mImageObject.Id ) ) );
                XmlElement runNode = WordElementBuilder.CreateTextRun( factory, mDocument, drawingNode, false );
                XmlElement graphicContainerNode = factory.NewElement( mDocument, runNode, factory.NewParam( "w:drawing", null, "http://schemas.openxmlformats.org/wordprocessingml/2006/main" ) );
                XmlElement graphicDrawingContainer = null;
                // The picture is an inline drawing with zero wrap distances inside the positioned
                // text box, rather than a floating drawing of its own.
                graphicDrawingContainer = factory.NewElementWithAttributes( mDocument, graphicContainerNode,
                    factory.NewParam( "wp:inline", null, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing" ),
                    factory.NewParam( "distT", "0" ),
                    factory.NewParam( "distB", "0" ),
                    factory.NewParam( "distL", "0" ),
                    factory.NewParam( "distR", "0" )
                );
                factory.NewElementWithAttributes( mDocument, graphicDrawingContainer,
                    factory.NewParam( "wp:extent", null, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing" ),
                    factory.NewParam( "cx", TextUtils.MakeString( WordCoords.ToEMUs( Width ) ) ),
                    factory.NewParam( "cy", TextUtils.MakeString( WordCoords.ToEMUs( Height ) ) )
                    );
                factory.NewElementWithAttributes( mDocument, graphicDrawingContainer,
                    factory.NewParam( "wp:effectExtent", null, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing" ),
                    factory.NewParam( "l", "0" ),
                    factory.NewParam( "t", "0" ),
                    factory.NewParam( "r", "0" ),
                    factory.NewParam( "b", "0" )
                    );
                // docPr and cNvPr both take the embedded id and the image name; these ids are only
                // set once EmbeddedImage.Embed has run, and are zero before that.
                factory.NewElementWithAttributes( mDocument, graphicDrawingContainer,
                    factory.NewParam( "wp:docPr", null, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing" ),
                    factory.NewParam( "id", TextUtils.MakeString( EmbeddedId ), null ),
                    factory.NewParam( "name", Name, null ),
                    factory.NewParam( "descr", Name, null )
                    );
                XmlElement frameLockContainer = factory.NewElement( mDocument, graphicDrawingContainer,
                    factory.NewParam( "wp:cNvGraphicFramePr", null, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing" ) );
                factory.NewElementWithAttributes( mDocument, frameLockContainer,
                    factory.NewParam( "a:graphicFrameLocks", null, MainNamespace ),
                    factory.NewParam( "noChangeAspect", "0" )
                    );
                XmlElement graphicContainerElement = factory.NewElement( mDocument, graphicDrawingContainer,
                    factory.NewParam( "a:graphic", null, MainNamespace ) );
                XmlElement graphicDataContainer = factory.NewElementWithAttributes( mDocument, graphicContainerElement,
                    factory.NewParam( "a:graphicData", null, MainNamespace ),
                    factory.NewParam( "uri", PictureNamespace )
                    );
                XmlElement pictureContainerNode = factory.NewElement( mDocument, graphicDataContainer,
                    factory.NewParam( "pic:pic", null, PictureNamespace ) );
                XmlElement nonVisualsContainer = factory.NewElement( mDocument, pictureContainerNode, factory.NewParam( "pic:nvPicPr", null, PictureNamespace ) );
                factory.NewElementWithAttributes( mDocument, nonVisualsContainer,
                    factory.NewParam( "pic:cNvPr", null, PictureNamespace ),
                    factory.NewParam( "id", TextUtils.MakeString( EmbeddedId ) ),
                    factory.NewParam( "name", Name )
                    );
                factory.NewElement( mDocument, nonVisualsContainer, factory.NewParam( "pic:cNvPicPr", null, PictureNamespace ) );
                XmlElement blipContainer = factory.NewElement( mDocument, pictureContainerNode, factory.NewParam( "pic:blipFill", null, PictureNamespace ) );
                // r:embed points at the media part through the relationship id set by Embed; if
                // that id is still null, the attribute is left with an empty value.
                XmlElement blipNode = factory.NewElementWithAttributes( mDocument, blipContainer,
                    factory.NewParam( "a:blip", null, MainNamespace ),
                    factory.NewParam( "r:embed", RelationshipId, "http://schemas.openxmlformats.org/officeDocument/2006/relationships" ),
                    factory.NewParam( "cstate", "print" )
                    );
                // Alpha is written only when it is not exactly 1, scaled to a 0–100000 amount:
                // Alpha 0.5 gives 50000, and Alpha 0.333333 gives 33333.3 after rounding, cast to
                // 33333.
                if ( Alpha != 1.0 )
                    factory.NewElementWithAttributes( mDocument, blipNode,
                        factory.NewParam( "a:alphaModFix", null, MainNamespace ),
                        factory.NewParam( "amt", TextUtils.MakeString( (int)Math.Round( Alpha * 100000.0, 1 ) ) )
                        );
                // Stretch with an empty fillRect scales the picture to fill its whole frame.
                XmlElement stretchNode = factory.NewElement( mDocument, blipContainer, factory.NewParam( "a:stretch", null, MainNamespace ) );
                factory.NewElement( mDocument, stretchNode, factory.NewParam( "a:fillRect", null, MainNamespace ) );
                XmlElement shapeProperties = factory.NewElement( mDocument, pictureContainerNode, factory.NewParam( "pic:spPr", null, PictureNamespace ) );
                // The offset is zero because the text box does the positioning; the extent repeats
                // the wp:extent size.
                XmlElement transfromElement = factory.NewElementWithAttributes( mDocument, shapeProperties, factory.NewParam( "a:xfrm", null, MainNamespace ) );
                factory.NewElementWithAttributes( mDocument, transfromElement,
                    factory.NewParam( "a:off", null, MainNamespace ),
                    factory.NewParam( "x", TextUtils.MakeString( WordCoords.ToEMUs( 0.0 ) ) ),
                    factory.NewParam( "y", TextUtils.MakeString( WordCoords.ToEMUs( 0.0 ) ) )
                    );
                factory.NewElementWithAttributes( mDocument, transfromElement,
                    factory.NewParam( "a:ext", null, MainNamespace ),
                    factory.NewParam( "cx", TextUtils.MakeString( WordCoords.ToEMUs( Width ) ) ),
                    factory.NewParam( "cy", TextUtils.MakeString( WordCoords.ToEMUs( Height ) ) )
                    );
                XmlElement geometryElement = factory.NewElementWithAttributes( mDocument, shapeProperties,
                    factory.NewParam( "a:prstGeom", null, MainNamespace ),
                    factory.NewParam( "prst", "rect" )
                    );
                factory.NewElement( mDocument, geometryElement, factory.NewParam( "a:avLst", null, MainNamespace ) );
            } catch ( Exception ) {
                return false;
            }
            return true;
        }

        public override IEmbeddedImage Image {
            get {
                return mImageObject.Image;
            }
        }

        public override uint Id {
            get {
                return mImageObject.Id;
            }
        }

        private XRect Rect {
            get {
                return mImageObject.Rect;
            }
        }

        public override double Left {
            get {
                return Rect.Left;
            }
        }

        /// <summary>
        /// Flips the rectangle's Top against the page height; for example, with a 792pt page and a
        /// Top of 700 the result is 92.
        /// </summary>
        public override double Top {
            get {
                return Page.Height - Rect.Top;
            }
        }

        public override double Width {
            get {
                return Rect.Width;
            }
        }

        public override double Height {
            get {
                return Rect.Height;
            }
        }

        public override bool UseFixedPar {
            get {
                return false;
            }
        }

        private string Name {
            get {
                return mImageObject.Name;
            }
        }

        private double Alpha {
            get {
                return mImageObject.Alpha;
            }
        }

		/// <summary>
		/// The as-cast yields null when the image is not an EmbeddedImage, so reading this property
		/// then throws.
		/// </summary>
		private int EmbeddedId {
			get {
				return ( mImageObject.Image as EmbeddedImage ).EmbeddedId;
			}
		}

		private string RelationshipId {
			get {
				return ( mImageObject.Image as EmbeddedImage ).RelationshipId;
			}
		}
    }
}
