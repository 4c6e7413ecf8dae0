/*
 * Binds one image to the Word package. Embed takes an id from the exporter, creates a media part
 * and a relationship to it from the main document part, and writes the image bytes into it. An
 * instance either builds and owns its TransformedImage or wraps one passed in by the caller, and
 * Dispose releases the image only in the first case.
 */
using System;
using System.IO.Packaging;
using System.IO;
using System.Windows.Media.Imaging;
using WebAlvetor.ABCpdf11.Exporters;

namespace WebAlvetor.ABCpdf11.Internal.Office {
	internal sealed class EmbeddedImage : IEmbeddedImage, IDisposable {
		private PackagePart mImagePart;
		private static int mEmebeddedIdCounter = 0;
		private int mEmebddedId;
		private string mRelationshipId;
		private Drawing mParent;
		private TransformedImage mImage;

        /// <summary>
        /// True only when the constructor built mImage itself; it decides whether Dispose disposes
        /// the image.
        /// </summary>
        private bool mOwnsImage;

        public EmbeddedImage( Drawing inParent, XTransform inMatrix, Style inStyle, BitmapSource inBitmap, bool isMask ) {
			mParent = inParent;
            mImage = new TransformedImage( inStyle, inBitmap, inMatrix, inParent.Page.Transform, isMask, true );
            mOwnsImage = true;
        }

        public EmbeddedImage( Drawing inParent, TransformedImage inImage ) {
            mParent = inParent;
            mImage = inImage;
            mOwnsImage = false;
        }

        /// <summary>
        /// Returns at once if a relationship id already exists, so each image is written to the
        /// package once. One exporter id names both the relationship and the part: 7 gives rId7 and
        /// /word/media/image7.png, or .jpg when PNG encoding is not used. Substring(6) drops the
        /// leading /word/, so the relationship target is media/image7.png, relative to the main
        /// document.
        /// </summary>
        public void Embed() {
			if ( mRelationshipId != null )
				return;
			mEmebddedId = mParent.Exporter.NextRelIdCounter();
			mRelationshipId = string.Format( "rId{0}", mEmebddedId );
			string strName = string.Format( "/word/media/image{0}{1}", mEmebddedId, mImage.UsePngEncoder ? ".png" : ".jpg" );
			string strMine = mImage.UsePngEncoder ? "image/png" : "image/jpg";
			mImagePart = mParent.Exporter.XmlPackage.CreatePart( new Uri( strName, UriKind.Relative ), strMine );
			string relType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image";
			mParent.Exporter.MainDocumentPart.CreateRelationship( new Uri( strName.Substring( 6 ), UriKind.Relative ), TargetMode.Internal, relType, mRelationshipId );
			using ( Stream mediaStream = mImagePart.GetStream( FileMode.Create, FileAccess.ReadWrite ) )
				mImage.Write( this, mediaStream );
		}

		public double Width {
			get {
				return mImage.Width;
			}
		}

		public double Height {
			get {
				return mImage.Height;
			}
		}

        bool IEmbeddedImage.UsesTransformedResolution {
            get {
                return false;
            }
        }
        void IEmbeddedImage.SetView( double x, double y, double width, double height ) {
            // nothing to do here
        }

        /// <summary>
        /// Always drops the image reference, but disposes it only when owned.
        /// </summary>
        public void Dispose() {
            if ( mImage != null ) {
                if ( mOwnsImage )
                    mImage.Dispose();
                mImage = null;
            }
        }

        public string RelationshipId {
			get {
				return mRelationshipId;
			}
		}

		public int EmbeddedId {
			get {
				return mEmebddedId;
			}
		}
	}
}
