/*
 * Turns a vector path, recorded into a PathObject, into a VML shape inside a Word run. AddPath
 * feeds geometry into the PathObject through a transform that flips y against the Word page
 * height. Serialize later writes a w:pict/v:shape whose style, coordsize, coordorigin and path
 * attribute all come from that object. The VML path string is built from the geometry at
 * CoordScale on first use and cached. Fill and stroke child elements are added only when the
 * object is filled or stroked, and pattern images are referenced through EmbeddedImage
 * relationship ids.
 */
using System.Xml;
using System.Windows.Media.Imaging;
using WebAlvetor.ABCpdf11.Exporters;
using WebAlvetor.FlashWrite;
using System.Text;
using System;

namespace WebAlvetor.ABCpdf11.Internal.Office {
	internal sealed class DrawingPath : Drawing {
		public const string MainNamespace = "http://schemas.openxmlformats.org/drawingml/2006/main";
		public const string PictureNamespace = "http://schemas.openxmlformats.org/drawingml/2006/picture";
		public const string VmlNameSpace = "urn:schemas-microsoft-com:vml";
		/// <summary>
		/// Scale applied both to the geometry when the VML path text is built and to
		/// coordsize/coordorigin, so path units and the shape's coordinate space stay in step;
		/// changing it for one of them alone would distort the shape.
		/// </summary>
		private const int CoordScale = 20;
		private PathObject mPathObject;
		/// <summary>
		/// Cached VML path text; it stays null until Path is read while geometry is present.
		/// </summary>
		private string mVmlPath;

        /// <summary>
        /// Captures the exporter's current style, page transforms and image collection into a new
        /// PathObject. Hash is just the id as text, so two DrawingPath instances share a hash only
        /// when they share an id.
        /// </summary>
        public DrawingPath( WordExporter inExporter, XmlDocument inDocument, uint inId ) {
            mPathObject = new PathObject( inExporter.CurrentStyle, inExporter.WordPage.Transform, inExporter.WordPage.ExternalTransform, inId, inExporter.Images );
            mExporter = inExporter;
            mDocument = inDocument;
            Hash = TextUtils.MakeString( mPathObject.Id );
        }

        protected override void Dispose( bool disposing ) {
            base.Dispose( disposing );
        }

        /// <summary>
        /// Returns false without writing anything when there is no geometry, and false if any later
        /// step throws; elements already appended to inRun by then are not removed.
        /// </summary>
        public override bool Serialize( XmlElement inRun, Style inStyle ) {
            if ( Path == null )
                return false;
            try {
                // A default-constructed factory has a null DefaultNamespace, so the two-argument
                // NewParam calls below produce attributes with no namespace.
                OpenXmlFactory factory = new OpenXmlFactory();
                XmlElement pictNode = factory.NewElement( mDocument, inRun, factory.NewParam( "w:pict", null, "http://schemas.openxmlformats.org/wordprocessingml/2006/main" ) );
                // The shape box comes from Left/Top/Width/Height and its z-order from the path id;
                // coordsize and coordorigin use the same CoordScale as Path.
                XmlElement shapeNode = factory.NewElementWithAttributes( mDocument, pictNode, factory.NewParam( "v:shape", null, VmlNameSpace ),
                    factory.NewParam( "style", WordElementBuilder.StandardShapeStyle( Left, Top, Width, Height, WordElementBuilder.StandardZIndex( mPathObject.Id ) ) ),
                    factory.NewParam( "filled", mPathObject.Filled ? "t" : "f" ),
                    factory.NewParam( "stroked", mPathObject.Stroked ? "t" : "f" ),
                    factory.NewParam( "coordsize", mPathObject.GetSize( CoordScale, CoordScale ) ),
                    factory.NewParam( "coordorigin", mPathObject.GetCoordOrigin( CoordScale, CoordScale ) ),
                    factory.NewParam( "path", Path )
                    );
                // Fill colour is written on the shape element itself, while opacity and any
                // pattern image go on the v:fill child.
                if ( mPathObject.Filled ) {
                    XmlElement fillNode = factory.NewElementWithAttributes( mDocument, shapeNode, factory.NewParam( "v:fill", null, VmlNameSpace ),
                        factory.NewParam( "opacity", TextUtils.MakeString( mPathObject.Opacity ) ) );
                    if ( mPathObject.Fill != null )
                        shapeNode.SetAttributeNode( factory.NewAttribute( mDocument, "fillcolor", "#" + TextUtils.MakeString( mPathObject.Fill.Color ) ) );
                    // The pattern is referenced by the relationship id of the EmbeddedImage made
                    // by CreatePatternImage, and the title carries its embedded id so each pattern
                    // gets a distinct name.
                    if ( mPathObject.FillPattern != null ) {
                        var p = mPathObject.FillPattern as EmbeddedImage;
                        fillNode.SetAttributeNode( factory.NewAttribute( mDocument, "id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", p.RelationshipId ) );
                        fillNode.SetAttributeNode( factory.NewAttribute( mDocument, "title", "urn:schemas-microsoft-com:office:office", string.Format( "FillPattern__{0}", p.EmbeddedId ) ) );
                        fillNode.SetAttributeNode( factory.NewAttribute( mDocument, "recolor", "t" ) );
                        fillNode.SetAttributeNode( factory.NewAttribute( mDocument, "type", "frame" ) );
                    }
                }
                if ( mPathObject.Stroked ) {
                    XmlElement strokeNode = factory.NewElementWithAttributes( mDocument, shapeNode, factory.NewParam( "v:stroke", null, VmlNameSpace ),
                        factory.NewParam( "joinstyle", JoinStyle ),
                        factory.NewParam( "miterlimit", TextUtils.MakeString( mPathObject.StrokeInfo.MiterLimit ) ),
                        factory.NewParam( "endcap", EndCap ),
                        factory.NewParam( "dashStyle", DashStyle ),
                        factory.NewParam( "opacity", TextUtils.MakeString( mPathObject.Opacity ) )
                        );
                    // Stroke weight is the path's line width written in points; as with fill, the
                    // colour goes on the shape, not on v:stroke.
                    shapeNode.SetAttributeNode( factory.NewAttribute( mDocument, "strokeweight", TextUtils.MakeString( mPathObject.LineWidth ) + "pt" ) );
                    if ( mPathObject.Stroke != null )
                        shapeNode.SetAttributeNode( factory.NewAttribute( mDocument, "strokecolor", "#" + TextUtils.MakeString( mPathObject.Stroke.Color ) ) );
                    if ( mPathObject.StrokePattern != null ) {
                        var p = mPathObject.StrokePattern as EmbeddedImage;
                        strokeNode.SetAttributeNode( factory.NewAttribute( mDocument, "r:id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", p.RelationshipId ) );
                        strokeNode.SetAttributeNode( factory.NewAttribute( mDocument, "title", "urn:schemas-microsoft-com:office:office", string.Format( "StrokePattern__{0}", p.EmbeddedId ) ) );
                        strokeNode.SetAttributeNode( factory.NewAttribute( mDocument, "recolor", "t" ) );
                        strokeNode.SetAttributeNode( factory.NewAttribute( mDocument, "type", "frame" ) );
                    }
                }
                // Anchoring both axes to the page and locking the anchor keep the shape's position
                // tied to the page rather than to surrounding text.
                factory.NewElementWithAttributes( mDocument, shapeNode, factory.NewParam( "w10:wrap", null, "urn:schemas-microsoft-com:office:word" ), factory.NewParam( "anchorx", "page" ), factory.NewParam( "anchory", "page" ) );
                factory.NewElement( mDocument, shapeNode, factory.NewParam( "w10:anchorlock", null, "urn:schemas-microsoft-com:office:word" ) );
            } catch( Exception ) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Callback for PathObject.AddPath to wrap pattern bitmaps; each resulting EmbeddedImage
        /// builds and owns its TransformedImage and uses this drawing's page transform.
        /// </summary>
        private IEmbeddedImage CreatePatternImage( BitmapSource inBitmap, string inHash, Style inStyle, XTransform inMatrix, bool isTransparent ) {
            return new EmbeddedImage( this, inMatrix, inStyle, inBitmap, isTransparent );
        }
        /// <summary>
        /// The transform (1, 0, 0, -1, 0, h), with h the Word page height, maps y to h - y; on a
        /// 792pt page, y = 700 becomes 92. It is disposed as soon as AddPath returns.
        /// </summary>
        public override string AddPath( PathObject inPath ) {
            using ( XTransform t = new XTransform( 1.0, 0.0, 0.0, -1.0, 0.0, mExporter.WordPage.Height ) )
                return mPathObject.AddPath( inPath, t, CreatePatternImage );
        }

        /// <summary>
        /// Computed on the first read only, so all geometry should be added through AddPath before
        /// Serialize reads it; later reads return the cached string.
        /// </summary>
        private string Path {
			get {
				if ( mVmlPath == null && mPathObject.Geometry != null ) {
					using ( XTransform transform = new XTransform( CoordScale, 0.0, 0.0, CoordScale, 0.0, 0.0 ) )
						mVmlPath = ProxyObjects.GeometryProxy.CreateVMLPath( mPathObject.Geometry.Geometry, transform );
				}
				return mVmlPath;
			}
		}

        /// <summary>
        /// Maps the stroke's join type to VML joinstyle text; any value not listed falls back to
        /// miter.
        /// </summary>
        private string JoinStyle {
            get {
                switch( mPathObject.StrokeInfo.LineJoin ) {
                    case PathObject.LineJoinType.Bevel:
                        return "bevel";
                    case PathObject.LineJoinType.Miter:
                        return "miter";
                    case PathObject.LineJoinType.Round:
                        return "round";
                    default:
                        return "miter";
                }
            }
        }

        /// <summary>
        /// Butt caps are written as VML flat; any value not listed also gives flat.
        /// </summary>
        private string EndCap {
            get {
                switch( mPathObject.StrokeInfo.LineCap ) {
                    case PathObject.LineCapType.Butt:
                        return "flat";
                    case PathObject.LineCapType.Square:
                        return "square";
                    case PathObject.LineCapType.Round:
                        return "round";
                    default:
                        return "flat";
                }
            }
        }

        /// <summary>
        /// Produces VML dashstyle text: solid when there is no dash array, otherwise each dash
        /// length divided by the line width and rounded, separated by spaces. An odd-length array
        /// gets its first entry again so the entries come in pairs. For example, {4} at width 2
        /// gives "2 2", and {3, 1} at width 1 gives "3 1 ".
        /// </summary>
        private string DashStyle {
            get {
                StrokeInfo stroke = mPathObject.StrokeInfo;
                if ( stroke.DashArray.Length == 0 )
                    return "solid";
                StringBuilder result = new StringBuilder();
                int i = 0;
                // Any positive phase short-circuits to the generic dashed keyword instead of a
                // custom pattern.
                if ( stroke.DashPhase > 0 )
                    return "dashed";
                for ( int j = 0; j < stroke.DashArray.Length; j++ ) {
                    result.Append( TextUtils.MakeString( Math.Round( stroke.DashArray[(i + j) % stroke.DashArray.Length] / stroke.LineWidth, 0 ) ) );
                    result.Append( ' ' );
                }
                if ( stroke.DashArray.Length % 2 != 0 )
                    result.Append( TextUtils.MakeString( Math.Round( stroke.DashArray[0] / stroke.LineWidth, 0 ) ) );
                return result.ToString();
            }
        }

        public override string ToString() {
            return mPathObject.ToString();
        }

        public override uint Id {
            get {
                return mPathObject.Id;
            }
        }

        public override double Left {
            get {
                return mPathObject.Rect.Left;
            }
        }

        /// <summary>
        /// Top reports the rectangle's Bottom value, unlike DrawingPicture, which subtracts
        /// Rect.Top from the page height.
        /// </summary>
        public override double Top {
            get {
                return mPathObject.Rect.Bottom;
            }
        }

        public override double Width {
            get {
                return mPathObject.Rect.Width;
            }
        }

        public override double Height {
            get {
                return mPathObject.Rect.Height;
            }
        }
    }
}
