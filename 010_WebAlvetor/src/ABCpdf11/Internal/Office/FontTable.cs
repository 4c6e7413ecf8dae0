/*
 * Collects the fonts a Word export uses and builds the package's fontTable.xml. The constructor
 * creates the part, links it from the main document and starts a w:fonts document. AddFont
 * converts or substitutes each new font, records it by identity and adds a w:font entry under a
 * unique name. When allowed, it also embeds the font file as a new part whose first 32 bytes are
 * XORed with a fresh GUID key. The XML is written to its part only in Dispose, so every AddFont
 * call has to come before it.
 */
using System;
using System.Collections.Generic;
using WebAlvetor.ABCpdf11.Exporters;
using WebAlvetor.FlashWrite;
using System.IO.Packaging;
using System.IO;
using System.Xml;

namespace WebAlvetor.ABCpdf11.Internal.Office {
	internal sealed class FontTable : IDisposable {
		private WordExporter mExporter;
		/// <summary>
		/// Fonts that were added successfully, keyed by identity; a font that fails is never
		/// stored, so it is tried again on the next call.
		/// </summary>
		private SortedDictionary<IntPtr, Font> mFontDict;
		/// <summary>
		/// How many times each name has been handed out; FontNameInUse uses it to pick _var
		/// suffixes.
		/// </summary>
		private Dictionary<string, int> mFontNameUseCount;
		private XmlDocument mDocument;
		private PackagePart mFontTablePart;
		private XmlElement mFonts;

		public FontTable( WordExporter inExporter ) {
			mExporter = inExporter;
			mFontDict = new SortedDictionary<IntPtr, Font>( IntPtrComparer.NewInstance() );
			mFontNameUseCount = new Dictionary<string, int>();
			mFontTablePart = mExporter.XmlPackage.CreatePart( new Uri( "/word/fontTable.xml", UriKind.Relative ), "application/vnd.openxmlformats-officedocument.wordprocessingml.fontTable+xml", mExporter.Compression );
			string relId = "rId" + mExporter.NextRelIdCounter();
			mExporter.MainDocumentPart.CreateRelationship( new Uri( "fontTable.xml", UriKind.Relative ), TargetMode.Internal, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/fontTable", relId );
			mDocument = new XmlDocument( inExporter.NameSpaceManager.NameTable );
			mFonts = mDocument.CreateElement( "w:fonts", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
			mFonts.SetAttribute( "xmlns:r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships" );
			mDocument.AppendChild( mFonts );
		}

		/// <summary>
		/// Writes the font table XML once, with the part nulled afterwards, then disposes every
		/// stored font.
		/// </summary>
		public void Dispose() {
			if ( mFontTablePart != null ) {
				mExporter.WriteToPart( mDocument, mFontTablePart );
				mFontTablePart = null;
			}
			foreach ( Font value in mFontDict.Values )
				if ( value != null )
					value.Dispose();
			mFontDict.Clear();
			mFontNameUseCount.Clear();
		}

		/// <summary>
		/// Returns null when the font has no full name, is Type3, cannot be made usable, or has no
		/// metrics. If a font with the same identity is already stored, the stored instance is
		/// returned and no new entry is written.
		/// </summary>
		public Font AddFont( OpenXmlFactory factory, Font inFont ) {
            if ( inFont.FullName == null )
                return null;
            Font font;
            if ( mFontDict.TryGetValue( inFont.Identity, out font ) )
                return font;
            if ( inFont.FontType == Font.TFontType.Type3 )
                return null;

            // In Always mode only substitution is tried; otherwise conversion is tried first and
            // substitution is the fallback.
            if ( mExporter.FontSubstitution == XSaveOptions.FontSubstitutionType.Always ) {
                if ( !inFont.Substitute() )
                    return null;
            } else {
                if ( !inFont.Convert() && !inFont.Substitute() )
                    return null;
            }

			if ( !inFont.LoadMetrics() )
				return null;
			string fontKey = null;
			string relId = null;
			// Substituted fonts are never embedded, so only an embeddable, unsubstituted font gets
			// a key and an embed element.
			if ( inFont.IsEmbeddable && !inFont.IsSubstituted )
				relId = EmbedFont( inFont, out fontKey );
			// The font has to be stored before FontNameInUse runs, because that method looks the
			// font up by identity and would throw otherwise.
			mFontDict.Add( inFont.Identity, inFont );
			XmlElement fontInfo = factory.NewElementWithAttributes( mDocument, mFonts,
				factory.NewParam( "w:font" ),
				factory.NewParam( "w:name", FontNameInUse( inFont ) )
				);
			// Only one embed element is written, chosen by the bold and italic flags, and the key
			// is wrapped in braces, giving {GUID}.
			if ( fontKey != null ) {
				if ( inFont.Bold && inFont.Italic ) {
					factory.NewElementWithAttributes( mDocument, fontInfo,
						factory.NewParam( "w:embedBoldItalic" ),
						factory.NewParam( "r:id", relId.ToString(), "http://schemas.openxmlformats.org/officeDocument/2006/relationships" ),
						factory.NewParam( "w:fontKey", string.Format( "{{{0}}}", fontKey ) )
						);
				} else if ( inFont.Bold ) {
					factory.NewElementWithAttributes( mDocument, fontInfo,
						factory.NewParam( "w:embedBold" ),
						factory.NewParam( "r:id", relId.ToString(), "http://schemas.openxmlformats.org/officeDocument/2006/relationships" ),
						factory.NewParam( "w:fontKey", string.Format( "{{{0}}}", fontKey ) )
						);
				} else if ( inFont.Italic ) {
					factory.NewElementWithAttributes( mDocument, fontInfo,
						factory.NewParam( "w:embedItalic" ),
						factory.NewParam( "r:id", relId.ToString(), "http://schemas.openxmlformats.org/officeDocument/2006/relationships" ),
						factory.NewParam( "w:fontKey", string.Format( "{{{0}}}", fontKey ) )
						);
				} else {
					factory.NewElementWithAttributes( mDocument, fontInfo,
						factory.NewParam( "w:embedRegular" ),
						factory.NewParam( "r:id", relId.ToString(), "http://schemas.openxmlformats.org/officeDocument/2006/relationships" ),
						factory.NewParam( "w:fontKey", string.Format( "{{{0}}}", fontKey ) )
						);
				}
			}
			return inFont;
		}

		/// <summary>
		/// Gives each distinct font a unique name. The first font called Arial keeps Arial and the
		/// Arial count becomes 1; the next gets Arial_var1, or a higher suffix if that name is
		/// taken, and the count becomes 2. Substituted fonts take their family name without
		/// counting. A different instance with a stored identity copies the stored font's name.
		/// </summary>
		internal string FontNameInUse( Font inFont ) {
			if ( inFont.NameInUse == null ) {
				Font original = mFontDict[inFont.Identity];
				if ( original.NameInUse == null ) {
					if ( original.IsSubstituted ) {
						original.NameInUse = original.FamilyName;
					} else {
						int currentUse;
						mFontNameUseCount.TryGetValue( original.Name, out currentUse );
						if ( currentUse <= 0 )
							original.NameInUse = original.Name;
						else {
                            while(true) {
                                original.NameInUse = original.Name + "_var" + currentUse;
                                int inUse;
                                mFontNameUseCount.TryGetValue( original.NameInUse, out inUse );
                                if ( inUse <= 0 )
                                    break;
                                currentUse++;
                            }
							mFontNameUseCount[original.NameInUse] = 1;							
						}
						mFontNameUseCount[original.Name] = currentUse + 1;
					}
				}
				if ( inFont != original )
					inFont.NameInUse = original.NameInUse;
			}
			return inFont.NameInUse;
		}

		/// <summary>
		/// One counter value names both the relationship and the part: 12 gives rId12 and
		/// /word/fonts/font12.ttf. Non-TrueType fonts get .odttf, and the relationship hangs off
		/// the font table part, not the main document.
		/// </summary>
		private string EmbedFont( Font inFont, out string fontKey ) {
			int fontId = mExporter.NextRelIdCounter();
			string relId = "rId" + fontId.ToString();
			Uri fontUri = new Uri( string.Format( "/word/fonts/font{0}{1}", fontId, inFont.FontType == Font.TFontType.TrueType ? ".ttf" : ".odttf" ), UriKind.Relative );
			string fontType = inFont.FontType == Font.TFontType.TrueType ? "application/x-font-ttf" : "application/vnd.openxmlformats-officedocument.obfuscatedFont";
			PackagePart fontStream = mExporter.XmlPackage.CreatePart( fontUri, fontType, mExporter.Compression );
			mFontTablePart.CreateRelationship( fontUri, TargetMode.Internal, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/font", relId );
			fontKey = WriteObfuscatedFont( inFont.Stream, fontStream.GetStream( FileMode.Create, FileAccess.Write ) );
			return relId;
		}

		/// <summary>
		/// The 32 hex digits of a new GUID are read in pairs from the end to form a 16-byte key.
		/// The key is XORed over the first 32 bytes twice around, so byte i uses key byte i mod 16.
		/// The rest of the stream is copied unchanged, and the GUID's uppercase text is returned as
		/// the font key.
		/// </summary>
		private string WriteObfuscatedFont( Stream inStream, Stream outStream ) {
			Guid fontGuid = Guid.NewGuid();
			string guidString = fontGuid.ToString( "N" ).ToUpperInvariant();
			byte[] guidBytes = new byte[32 / 2];
			for ( int i = 0; i < guidBytes.Length; i++ )
				guidBytes[i] = Convert.ToByte( guidString.Substring( guidString.Length - ( i + 1 ) * 2, 2 ), 16 );
			byte[] bytes = new byte[32];
			inStream.Read( bytes, 0, 32 );
			for ( int i = 0; i < 32; i++ ) {
				int index = i % guidBytes.Length;
				bytes[i] ^= guidBytes[index];
			}
			outStream.Write( bytes, 0, 32 );
			FileUtils.StreamToStream( inStream, outStream );
			return fontGuid.ToString().ToUpperInvariant();
		}
	}
}
