/*
 * Exposes color spaces, colors, fonts and page geometry held on the native side, plus plain
 * holders for page layout and stroke data. Each wrapper sends a numbered request through
 * ManagedCallback.ExecuteNativeFunc and reads the reply from the callback's shared memory pool, or
 * writes arguments there first, all while holding the callback's SyncRoot. Holding the lock keeps
 * one request and its reply from interleaving with other code that takes the same lock on that
 * pool. Exporter1Bridge lets an IExporter1 be used where an IExporter is expected by forwarding
 * each call. The layout classes only keep the values given to their constructors.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;

using WebAlvetor.ABCpdf11;
using WebAlvetor.ABCpdf11.Internal;
using WebAlvetor.ABCpdf11.Objects;


namespace WebAlvetor.ABCpdf11.Exporters {
	/// <summary>
	/// Reads and changes the color space of one native object through its callback, and caches that
	/// space's ICC profile until the space is changed.
	/// </summary>
	internal sealed class ColorSpace {
		#region Private Data Members

		/// <summary>
		/// Request codes passed to ExecuteNativeFunc; each value selects the native operation, so
		/// the numbers must match what the native side expects.
		/// </summary>
		private enum RequestId
		{
			Get = 1,
			Set = 3,
			ICCProfile = 2
		}

		/// <summary>
		/// Byte codes the native side writes into the memory pool; the numeric values must stay in
		/// step with it, because ToColorSpaceType casts the raw byte straight to this enum.
		/// </summary>
		private enum PdfColorSpaceType : byte
		{
			Gray			= 0,
			RGB				= 1,
			CMYK			= 2,
			Lab				= 3,
			CMY				= 4,
			HSL				= 5,
			CIEA			= 6,
			CalGray			= 7,
			CalRGB			= 8,
			CIEABC			= 9,
			CIEDEF			= 10,
			CIEDEFG			= 11,
			CIEXYZ			= 12,
			Indexed			= 13,
			Separation		= 14,
			DeviceN			= 15, 
			Pattern			= 16,
			ICCBased		= 17,
			Max				= 18
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ManagedCallback mCallback;
		/// <summary>
		/// Set once GetIccProfile has been tried, so a missing profile (null) is cached too and the
		/// native call is not repeated on every read.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool mIccProfileGotten;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		IccProfile mIccProfile;

		#endregion

		#region Implementation

		internal ColorSpace( ManagedCallback callback )
		{
			mCallback = callback;
		}

		public WebAlvetor.ABCpdf11.Objects.ColorSpaceType ColorSpaceType
		{
			// The native reply is read from the pool inside the same lock as the request, so
			// another request on that pool cannot replace the byte in between.
			get 
			{
				WebAlvetor.ABCpdf11.Objects.ColorSpaceType result;

				lock( mCallback.SyncRoot ) 
				{
                    mCallback.ExecuteNativeFunc((int)RequestId.Get);
					byte csType = SafeUtils.Marshal_ReadByte( mCallback.MemoryPoolPtr );
					result = ToColorSpaceType( (PdfColorSpaceType) csType );
				}

				return result;
			}

			set 
			{
				// Reading the current type costs one native round trip, but it lets an unchanged
				// value skip the Set request and keep the cached ICC profile.
				if ( value == this.ColorSpaceType )
					return;

				PdfColorSpaceType csType = ToPdfColorSpace( value );

				lock( mCallback.SyncRoot ) 
				{
					// The new code must be in the pool before Set runs, and both steps stay in one
					// lock so another thread cannot overwrite the pool between them.
					SafeUtils.Marshal_WriteByte( mCallback.MemoryPoolPtr, (byte) csType );
                    mCallback.ExecuteNativeFunc((int)RequestId.Set);
				}

				// Clearing the cache makes the next IccProfile or IccProfileName read fetch the
				// profile again for the new space.
				mIccProfileGotten = false;
				mIccProfile = null;
			}
		}

		/// <summary>
		/// Maps native codes to the public enum, and several native codes share one result: CMY
		/// gives DeviceCMYK, HSL gives DeviceRGB, and every CIE variant gives ICCBased. Max, or any
		/// byte of 18 or above after the cast, throws ArgumentException.
		/// </summary>
		private static WebAlvetor.ABCpdf11.Objects.ColorSpaceType ToColorSpaceType( PdfColorSpaceType cs )
		{
			switch (cs)
			{
				case PdfColorSpaceType.Gray:
					return WebAlvetor.ABCpdf11.Objects.ColorSpaceType.DeviceGray;
				case PdfColorSpaceType.RGB:
					return WebAlvetor.ABCpdf11.Objects.ColorSpaceType.DeviceRGB;
				case PdfColorSpaceType.CMYK:
					return WebAlvetor.ABCpdf11.Objects.ColorSpaceType.DeviceCMYK;
				case PdfColorSpaceType.Lab:
					return WebAlvetor.ABCpdf11.Objects.ColorSpaceType.Lab;
				case PdfColorSpaceType.CalGray:
					return WebAlvetor.ABCpdf11.Objects.ColorSpaceType.CalGray;
				case PdfColorSpaceType.CalRGB:
					return WebAlvetor.ABCpdf11.Objects.ColorSpaceType.CalRGB;
				case PdfColorSpaceType.Indexed:
					return WebAlvetor.ABCpdf11.Objects.ColorSpaceType.Indexed;
				case PdfColorSpaceType.Separation:
					return WebAlvetor.ABCpdf11.Objects.ColorSpaceType.Separation;
				case PdfColorSpaceType.DeviceN:
					return WebAlvetor.ABCpdf11.Objects.ColorSpaceType.DeviceN;	
				case PdfColorSpaceType.Pattern:
					return WebAlvetor.ABCpdf11.Objects.ColorSpaceType.Pattern;
				case PdfColorSpaceType.ICCBased:
					return WebAlvetor.ABCpdf11.Objects.ColorSpaceType.ICCBased;
				case PdfColorSpaceType.CMY:
					return WebAlvetor.ABCpdf11.Objects.ColorSpaceType.DeviceCMYK;
				case PdfColorSpaceType.HSL:
					return WebAlvetor.ABCpdf11.Objects.ColorSpaceType.DeviceRGB;
				case PdfColorSpaceType.CIEA:
				case PdfColorSpaceType.CIEABC:
				case PdfColorSpaceType.CIEDEF:
				case PdfColorSpaceType.CIEDEFG:
				case PdfColorSpaceType.CIEXYZ:
					return WebAlvetor.ABCpdf11.Objects.ColorSpaceType.ICCBased;
				case PdfColorSpaceType.Max:
				default:
					throw new ArgumentException( "Invalid native color space" );
			}
		}

		/// <summary>
		/// Maps only the public types that have a direct native code, so it is not a full inverse
		/// of ToColorSpaceType: a native CMY read back and written again becomes CMYK. None, or any
		/// value not listed, throws ArgumentException.
		/// </summary>
		private static PdfColorSpaceType ToPdfColorSpace( WebAlvetor.ABCpdf11.Objects.ColorSpaceType cs )
		{
			switch (cs)
			{
				case WebAlvetor.ABCpdf11.Objects.ColorSpaceType.DeviceGray:
					return PdfColorSpaceType.Gray;
				case WebAlvetor.ABCpdf11.Objects.ColorSpaceType.DeviceRGB:
					return PdfColorSpaceType.RGB;
				case WebAlvetor.ABCpdf11.Objects.ColorSpaceType.DeviceCMYK:
					return PdfColorSpaceType.CMYK;
				case WebAlvetor.ABCpdf11.Objects.ColorSpaceType.CalGray:
					return PdfColorSpaceType.CalGray;
				case WebAlvetor.ABCpdf11.Objects.ColorSpaceType.CalRGB:
					return PdfColorSpaceType.CalRGB;
				case WebAlvetor.ABCpdf11.Objects.ColorSpaceType.ICCBased:
					return PdfColorSpaceType.ICCBased;
				case WebAlvetor.ABCpdf11.Objects.ColorSpaceType.Lab:
					return PdfColorSpaceType.Lab;
				case WebAlvetor.ABCpdf11.Objects.ColorSpaceType.Indexed:
					return PdfColorSpaceType.Indexed;
				case WebAlvetor.ABCpdf11.Objects.ColorSpaceType.Pattern:
					return PdfColorSpaceType.Pattern;
				case WebAlvetor.ABCpdf11.Objects.ColorSpaceType.Separation:
					return PdfColorSpaceType.Separation;
				case WebAlvetor.ABCpdf11.Objects.ColorSpaceType.DeviceN:
					return PdfColorSpaceType.DeviceN;
				case WebAlvetor.ABCpdf11.Objects.ColorSpaceType.None:
				default:
					throw new ArgumentException( "Invlid managed cs" );
			}
		}

		/// <summary>
		/// Converts a raw native byte that was received some other way, with the same mapping and
		/// the same exceptions as ToColorSpaceType. For example, 4 (CMY) gives DeviceCMYK.
		/// </summary>
		internal static WebAlvetor.ABCpdf11.Objects.ColorSpaceType FromByte(byte colorspaceInfo)
		{
			return ColorSpace.ToColorSpaceType( (ColorSpace.PdfColorSpaceType) colorspaceInfo );
		}

		/// <summary>
		/// Loaded lazily and shared with IccProfileName, so whichever of the two is read first
		/// triggers the single GetIccProfile call.
		/// </summary>
		public Stream IccProfile
		{
			get {
				if ( !mIccProfileGotten ) {
					mIccProfileGotten = true;
					mIccProfile = GetIccProfile();
				}

				return mIccProfile == null ? null : mIccProfile.Stream;
			}
		}

		public string IccProfileName
		{
			get {
				if ( !mIccProfileGotten ) {
					mIccProfileGotten = true;
					mIccProfile = GetIccProfile();
				}

				return mIccProfile == null ? null : mIccProfile.Name;
			}
		}

		/// <summary>
		/// Copies the reply structure out of the pool while holding the lock. The stream is then
		/// built outside the lock and reads ProfileLen bytes from the native pointer in the reply.
		/// </summary>
		internal IccProfile GetIccProfile()
		{
			IccProfileMarshal iccMarshal;
			lock( mCallback.SyncRoot ) 
			{
                mCallback.ExecuteNativeFunc((int)RequestId.ICCProfile);
				iccMarshal = (IccProfileMarshal)SafeUtils.Marshal_PtrToStructure( mCallback.MemoryPoolPtr, typeof( IccProfileMarshal ) );
			}

			IccProfile result = null;

			// A length of zero or less means there is no profile, and the method returns null.
			if ( iccMarshal.ProfileLen > 0 ) 
			{
				result = new IccProfile();
				result.Name = iccMarshal.ProfilePtr.ToString();
				result.Stream = SafeUtils.NewReadPtrStream( iccMarshal.ProfilePtr, iccMarshal.ProfileLen );
			}

			return result;
		}


		/// <summary>
		/// Pack = 1 lays the int length and the pointer out with no padding between them, and the
		/// native reply is read with this same layout.
		/// </summary>
		[StructLayout( LayoutKind.Sequential, Pack = 1 )]
		private struct IccProfileMarshal
		{
			public int ProfileLen;
			public IntPtr ProfilePtr;
		}

		#endregion
	}

	/// <summary>
	/// A color on a native object. Its components and transparency are fetched from native code on
	/// every read, while its color space and purpose are fixed when it is constructed.
	/// </summary>
	internal sealed class Color
	{
		#region PDF Data Members

		private enum RequestId
		{
			Channels = 1,
			Transparency = 2
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ManagedCallback mCallback;

		#endregion

		#region Implementation

		internal Color( ManagedCallback callback, ColorSpace colorSpace, ColorPurpose purpose )
		{
			mCallback = callback;
			this.ColorSpace = colorSpace;
			this.Purpose = purpose;
		}

		/// <summary>
		/// Makes a native call on each read, so repeated reads cost repeated round trips and may
		/// return new arrays.
		/// </summary>
		public double[] Components 
		{
			get 
			{
				double [] ret;

				lock( mCallback.SyncRoot ) 
				{
                    mCallback.ExecuteNativeFunc((int)RequestId.Channels);
					ret = MessageReader.ReadDoubleArray( mCallback.MemoryPoolPtr );
				}

				// This reads the color space with a second native request that takes its own lock,
				// after the lock for the channel read has been released.
				WebAlvetor.ABCpdf11.Objects.ColorSpaceType csType = ColorSpace.ColorSpaceType;

				// Only the device spaces are checked: RGB needs 3 channels, CMYK 4 and Gray 1. For
				// example, DeviceRGB with 4 values throws, while other spaces accept any count.
				if ( (csType == WebAlvetor.ABCpdf11.Objects.ColorSpaceType.DeviceRGB && ret.Length != 3 ) ||
					(csType == WebAlvetor.ABCpdf11.Objects.ColorSpaceType.DeviceCMYK && ret.Length != 4)    ||
					(csType == WebAlvetor.ABCpdf11.Objects.ColorSpaceType.DeviceGray && ret.Length != 1 ) )
					throw new InvalidOperationException("Invalid number of channels for dev cs " + csType.ToString() + ", " + ret.Length.ToString() );

				return ret;
			}
		}

		public ColorPurpose Purpose			{ get; private set; }
		public ColorSpace ColorSpace		{ get; private set; }

		public TransparencyInfo Transparency
		{
			get
			{
				TransparencyInfo transInfo;

				lock( mCallback.SyncRoot ) 
				{
                    mCallback.ExecuteNativeFunc((int)RequestId.Transparency);

					// Copies the structure out of the pool inside the lock, so the returned value
					// is detached from later use of the pool.
					transInfo = (TransparencyInfo) SafeUtils.Marshal_PtrToStructure( mCallback.MemoryPoolPtr, typeof( TransparencyInfo ) );
				}

				return transInfo;
			}
		}

		/// <summary>
		/// Pack = 1 means the fields follow one another with no padding, and the native side writes
		/// them in that same layout.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		public struct TransparencyInfo
		{
			public BlendMode BlendingMode;
			public double Alpha;
			public double Shape;
			public double Opacity;
		}

		#endregion
	}

	/// <summary>
	/// Adapts an IExporter1 to the IExporter interface. Most calls pass straight through, and a few
	/// change name on the way, such as Save/RestoreGraphicsState to PushState/PopState, PaintShade
	/// to AddPattern and the transparency group calls to PushGroup/PopGroup.
	/// </summary>
	internal class Exporter1Bridge : IExporter
	{
		IExporter1 _exp;
		ExporterFlags _flags;

		Exporter1Bridge()
		{
		}

		public Exporter1Bridge(IExporter1 exp)
		{
			_exp = exp;
			// The flags are fixed here and never change, so RenderingFlags always returns this
			// combination for a bridged exporter.
			_flags = ExporterFlags.TransferPageData | ExporterFlags.AllowVerticalTextRuns | ExporterFlags.UseTextAscentDescent;
		}

		/// <summary>
		/// Disposing the bridge disposes the wrapped exporter, so the bridge owns it.
		/// </summary>
		public void Dispose()
		{
			_exp.Dispose();
		}

		public ExporterFlags RenderingFlags
		{
			get {
				return _flags;
			}
		}


		public void StartDoc(Doc inDoc, System.IO.Stream outputStream)
		{
			_exp.StartDoc(inDoc, outputStream);
		}

		public void StartPage(PageInfo inPage)
		{
			_exp.StartPage(inPage);
		}

		public void EndPage(PageLayout inPageLayout)
		{
			_exp.EndPage();
		}

		public void EndDoc()
		{
			_exp.EndDoc();
		}

		public bool AddText(TextObject inText)
		{
			return _exp.AddText(inText);
		}

		public void AddPath(PathObject inPath)
		{
			_exp.AddPath(inPath);
		}

		public void AddImage(ImageBitmap inBitmap)
		{
			_exp.AddImage(inBitmap);
		}

		public void AddClip(ClipRegion inRegion)
		{
			_exp.AddClip(inRegion);
		}

		public void SaveGraphicsState()
		{
			_exp.PushState();
		}

		public void RestoreGraphicsState()
		{
			_exp.PopState();
		}

		public bool SetCurrentFont(Font inFont)
		{
			return _exp.SetFont(inFont);
		}

		public void PaintShade(PatternBitmap pattern)
		{
			_exp.AddPattern(pattern);
		}

		public void SetCurrentColor(Color color)
		{
			_exp.SetColor(color);
		}

		public void PushTransparencyGroup(TransparencyGroup group)
		{
			_exp.PushGroup(group);
		}

		public void PopTransparencyGroup(BlendInfo blendInfo)
		{
            _exp.PopGroup(blendInfo);
		}

	}

	/// <summary>
	/// A font on a native object, with its identity, names, style, type and data stream. Convert,
	/// Substitute, Subset and LoadMetrics each ask native code for new data and update the
	/// properties from the reply.
	/// </summary>
	internal sealed class Font : IDisposable
	{
		#region Private Data Members

		private enum RequestId
		{
			Convert			= 1,
			Substitute		= 2,
			Subset			= 3,
			GetMetrics		= 4
		}

		public enum TFontType : byte
		{
			Undefined		= 0,
			Type0			= 1,
			Type1			= 2,
			MMType1			= 3,
			TrueType		= 4,
			Type3			= 5,
			OpenType		= 6
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ManagedCallback mCallback;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int[] mSubstitutionWidths;

		#endregion

		#region Implementation

		/// <summary>
		/// The font takes ownership of the stream and disposes it on Dispose or when Convert or
		/// Subset replaces it.
		/// </summary>
		internal Font( ManagedCallback callback, IntPtr identity, string fullName, string name, string familyName, 
			bool bold, bool italic, TFontType fontType, bool isEmbeddable , Stream stream)
		{		
			mCallback = callback;

			this.Identity = identity;
			this.FullName = fullName;
			this.Name = name;
			this.FamilyName = familyName;
			this.Bold = bold;
			this.Italic = italic;
			this.FontType = fontType;
			this.IsEmbeddable = isEmbeddable;
			this.Stream = stream;
		}

		public void Dispose()
		{
			Dispose( true );
            GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only the managed stream is released. KeepAlive keeps the object reachable until this
		/// point.
		/// </summary>
		private void Dispose( bool disposing )
		{
			if( disposing && this.Stream != null ) 
				this.Stream.Dispose();

			GC.KeepAlive( this );
		}

		public bool Convert()
		{
			Stream s;

			lock( mCallback.SyncRoot ) 
			{
                mCallback.ExecuteNativeFunc((int)RequestId.Convert);

				// A null stream means the native side produced no converted data. In that case the
				// current stream and flags are left as they were and the method returns false.
				s = MessageReader.ReadIndirectStream( mCallback.MemoryPoolPtr ); 
			}
            
			if ( s != null ) 
			{
				// The old stream is disposed before it is replaced, because the font owns it.
				if ( this.Stream != null )
					this.Stream.Dispose();

				this.Stream = s;
				this.IsConverted = true;
				return true;
			}

			return false;
		}

		public bool Substitute()
		{
			lock( mCallback.SyncRoot ) 
			{
                mCallback.ExecuteNativeFunc((int)RequestId.Substitute);

				// The four values must be read in the same order the native side wrote them. A
				// null reader means there was no reply, and it leaves every property unchanged.
				MessageReader reader = MessageReader.ReadMessageReader( mCallback.MemoryPoolPtr );

				if ( reader == null )
					return false;

				this.IsSubstituted = reader.ReadBoolean();
				this.SubstituteFont = reader.ReadStringUTF8();
				this.Name = reader.ReadStringUTF8();
				this.FamilyName = reader.ReadStringUTF8();
			}

			// Returns true only when a non-empty substitute name came back, even if the
			// IsSubstituted flag was read as true.
			return this.SubstituteFont != null ? this.SubstituteFont.Length > 0: false;
		}

		public bool Subset()
		{
			Stream s;

			lock( mCallback.SyncRoot ) 
			{
                mCallback.ExecuteNativeFunc((int)RequestId.Subset);

				// Same contract as Convert: a non-null stream replaces the old one and sets
				// IsSubset, and null changes nothing and returns false.
				s = MessageReader.ReadIndirectStream( mCallback.MemoryPoolPtr );
			}

			if ( s != null ) 
			{
				if ( this.Stream != null )
					this.Stream.Dispose();

				this.Stream = s;
				this.IsSubset = true;

				return true;
			}
			
			return false;
		}

		public bool LoadMetrics()
		{
			lock( mCallback.SyncRoot ) 
			{
                mCallback.ExecuteNativeFunc((int)RequestId.GetMetrics);

				MessageReader reader = MessageReader.ReadMessageReader( mCallback.MemoryPoolPtr );

				// Nine doubles are read in a fixed order that must match the native writer.
				// Without a reply the metrics keep their earlier values, which are zero if they
				// were never loaded.
				if ( reader != null ) 
				{
					DefaultGlyphWidth = reader.ReadDouble();
					MissingGlyphWidth = reader.ReadDouble();
					SpaceWidth = reader.ReadDouble();
					LineGap = reader.ReadDouble();
					BaselineDistance = reader.ReadDouble();
					Ascender = reader.ReadDouble();
					Descender = reader.ReadDouble();
					Ascent = reader.ReadDouble();
					Descent = reader.ReadDouble();
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// The widths are looked up lazily and only for a substituted font, using Name, which
		/// Substitute may have overwritten. The first matching XFont is used, and if none matches
		/// the field stays null, so the lookup runs again on the next call.
		/// </summary>
		private int[] GetSubstitutionWidths()
		{
			if( mSubstitutionWidths == null && this.IsSubstituted == true ) 
			{		
				XFont[] fonts = XFont.FindByName( this.Name );

				if( fonts != null && fonts.Length > 0 ) 
				{
					XFont font = fonts[0];
					mSubstitutionWidths = font.Widths;
				}				
			}

			return mSubstitutionWidths;
		}

		#endregion

		#region Public Properties

		public TFontType FontType						{ get; private set; }

		/// <summary>
		/// Set from outside this class and not used by the code here.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string NameInUse						{ get; set; }

		public IntPtr Identity							{ get; private set; }
		public string FullName							{ get; private set; }
		public string Name								{ get; private set;	}
		public string FamilyName						{ get; private set; }
		public string SubstituteFont					{ get; private set; }

		public Stream Stream							{ get; private set; }

		public bool Bold								{ get; private set; }
		public bool Italic								{ get; private set;	}
		public bool IsEmbeddable						{ get; private set; }
		public bool IsSubset							{ get; private set; }
		public bool IsSubstituted						{ get; private set; }
		public bool IsConverted							{ get; private set; }

		public double DefaultGlyphWidth					{ get; private set; }
		public double MissingGlyphWidth					{ get; private set; }
		public double SpaceWidth						{ get; private set; }
		public double Ascender							{ get; private set; }
		public double Descender							{ get; private set; }
		public double Ascent							{ get; private set; }
		public double Descent							{ get; private set; }
		public double LineGap							{ get; private set; }
		public double BaselineDistance					{ get; private set; }
		/// <summary>
		/// Computed on every read: for example, a Descender of -0.2 and a LineGap of 0.1 give -0.1.
		/// </summary>
		public double BaselineDescent					{ get { return Descender + LineGap; } }

		public int[] SubstituteWidths					{ get { return GetSubstitutionWidths(); } }

		#endregion
	}

	// ----------------------------------------------------------------------------

	internal sealed class PageLayout
	{
		/// <summary>
		/// A page without layout: HasLayout is false, the margins are zero and Paragraphs and
		/// Columns are null.
		/// </summary>
		internal PageLayout()
		{
			HasLayout	= false;
		}

		internal PageLayout( double marginTop, double marginBottom, 
			double marginLeft, double marginRight, LayoutParagraph[] paragraphs, XRect[] columns )
		{
			HasLayout	= true;
			MarginTop	= marginTop;
			MarginBottom = marginBottom;
			MarginLeft	= marginLeft;
			MarginRight	= marginRight;
			Paragraphs	= paragraphs;
			Columns		= columns;
		}

		public bool HasLayout						{ get; private set; }
		public double MarginTop						{ get; private set; }
		public double MarginBottom					{ get; private set; }
		public double MarginLeft					{ get; private set; }
		public double MarginRight					{ get; private set; }
		public LayoutParagraph[] Paragraphs			{ get; private set; }

		public XRect [] Columns						{ get; private set; }
		/// <summary>
		/// Hands the columns array to the caller and clears the property, so a second call returns
		/// null.
		/// </summary>
		public XRect [] ReleaseColumns()			{ XRect[] temp = Columns; Columns = null; return temp; }

	}

	// ----------------------------------------------------------------------------

	internal sealed class LayoutParagraph
	{
		/// <summary>
		/// Column holds the paragraph's column number and is kept exactly as given.
		/// </summary>
		internal LayoutParagraph( AlignmentType alignment, DirectionType direction, int column,
			bool isFixed, LayoutLine[] textLines )
		{
			this.Alignment = alignment;
			this.Direction = direction;

			this.Column = column;
			this.Fixed = isFixed;

			this.TextLines = textLines;
		}

		public LayoutLine[] TextLines			{ get; private set; }
		public AlignmentType Alignment			{ get; private set; }
		public DirectionType Direction			{ get; private set; }

		public bool Fixed						{ get; private set; }
		public int Column						{ get; private set; }


		public enum AlignmentType : byte {
			AlignmentNone		= 0,
			AlignmentLeft		= 1,
			AlignmentRight		= 2,
			AlignmentJustified	= 3,
			AlignmentCentered	= 4
		}

		public enum DirectionType : byte {
			DirectionHorizontal	= 0,
			DirectionVertical	= 1
		}
	}

	// ----------------------------------------------------------------------------

	internal sealed class LayoutLine
	{
		internal LayoutLine( TextLayoutInfo[] textRuns, GraphicalLayoutInfo[] drawings )
		{
			this.TextRuns = textRuns;
			this.Drawings = drawings;
		}

		public TextLayoutInfo[] TextRuns		{ get; private set; }
		public GraphicalLayoutInfo[] Drawings	{ get; private set; }

	}

	// ----------------------------------------------------------------------------

	internal sealed class TextLayoutInfo
	{
		internal TextLayoutInfo( SerializableString serializedString, WriteModeType writeMode, double[] charSizes )
		{			
			this.SerializedString = serializedString;
			this.WriteMode = writeMode;
			this.CharSizes = charSizes;
		}

		public WriteModeType WriteMode				{ get; private set; }
		public double [] CharSizes					{ get; private set; }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private SerializableString SerializedString	{ get; set; }

		/// <summary>
		/// Reads the Info text of the serialized string given to the constructor.
		/// </summary>
		public string LayoutID						{ get { return this.SerializedString.Info; } } 

		public enum WriteModeType : byte {
			WriteModeHorizontal	= 0,
			WriteModeVertical	= 1
		}
	}

	// ----------------------------------------------------------------------------

	internal sealed class GraphicalLayoutInfo
	{
		internal GraphicalLayoutInfo( SerializableString serializedString, XTransform transform, XRect rect )
		{			
			this.SerializedString = serializedString;
			this.Rect = rect;
			this.Transform = transform;
		}

		public XTransform Transform					{ get; private set; }
		public XRect Rect							{ get; private set; }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private SerializableString SerializedString	{ get; set; }
		/// <summary>
		/// Reads the Info text of the serialized string given to the constructor, the same way as
		/// in TextLayoutInfo.
		/// </summary>
		public string LayoutID						{ get { return this.SerializedString.Info; } } 
	}

	// ----------------------------------------------------------------------------

	internal sealed class PageInfo : IDisposable
	{
		private enum RequestId
		{ 
			Update = 1 
		}

		#region Private Data Members

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ManagedCallback mCallback;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		WebAlvetor.ABCpdf11.Objects.Page mDocPage;

		#endregion

		#region Implementation
		/// <summary>
		/// Box and Margins start as empty rectangles, so Update and SerializeToMemoryPool can run
		/// before any geometry is set.
		/// </summary>
		internal PageInfo(ManagedCallback cb, XTransform mtx, WebAlvetor.ABCpdf11.Objects.Page page)
		{
			mCallback = cb;
			this.Matrix = mtx;
			this.Box = new XRect();
			this.Margins = new XRect();
			mDocPage = page;

			// Stops the page's finalizer from running, so the page is only cleaned up by this
			// object's Dispose or by whoever receives it from DetachPage.
			GC.SuppressFinalize(mDocPage);
		}

		public void Dispose()
		{
			Dispose( true );
            GC.SuppressFinalize(this);
		}

		private void Dispose( bool disposing )
		{
			// Each geometry object is disposed and then set to null, so calling Dispose twice
			// skips them. After Dispose, Update cannot be used, because it dereferences these
			// objects.
			if ( disposing ) 
			{
				if (this.Box != null) 
				{
					((IDisposable)this.Box).Dispose();
					this.Box = null;
				}

				if (this.Margins != null) 
				{
					((IDisposable)this.Margins).Dispose();
					this.Margins = null;
				}

				if (this.Matrix != null) 
				{
					((IDisposable)this.Matrix).Dispose();
					this.Matrix = null;
				}

				// A page taken earlier with DetachPage has mDocPage set to null, so it is not
				// disposed here. An attached page is given a new NIndirectObject before it is
				// disposed.
				if ( mDocPage != null ) {
					mDocPage.mIndirectObject = new NIndirectObject();
					mDocPage.Dispose();
				}
			}

			GC.KeepAlive( this );
		}

		/// <summary>
		/// Stores clones and disposes the current values, so the caller keeps ownership of the
		/// objects it passed in. The new geometry is then pushed to native code.
		/// </summary>
		internal void Update(XTransform inMatrix, XRect inBox, XRect inMargins)
		{
			((IDisposable)this.Matrix).Dispose();
			this.Matrix = (XTransform) inMatrix.Clone();

			((IDisposable)this.Box).Dispose();
			this.Box = (XRect) inBox.Clone();

			((IDisposable)this.Margins).Dispose();
			this.Margins = (XRect) inMargins.Clone();

			Update();
		}


		public void Update()
		{
			lock( mCallback.SyncRoot ) 
			{
				// The pool must already be allocated, because serializing writes straight into it.
				if( mCallback.MemoryPoolPtr == IntPtr.Zero )
					throw new InvalidOperationException("Cannot update page because memory pool has not been allocated.");

				// Writing the geometry and running the request happen in one lock, so the native
				// side reads exactly these values.
				SerializeToMemoryPool(); 
                mCallback.ExecuteNativeFunc((int)RequestId.Update);
			}
		}

		/// <summary>
		/// Lays out 14 doubles one after another: the six matrix elements fill bytes 0 to 47, Box
		/// fills 48 to 79 and Margins fill 80 to 111. Each call starts at the offset returned by
		/// the one before.
		/// </summary>
		private void SerializeToMemoryPool() 
		{
			int returnMessageLen = 0;

			returnMessageLen	= SerializeTransform(this.Matrix, returnMessageLen);
			returnMessageLen	= SerializeXRect(this.Box, returnMessageLen);
			returnMessageLen	= SerializeXRect(this.Margins, returnMessageLen);
		}


		private int SerializeTransform(XTransform mtx, int memOffset)
		{
			// The size of a long is 8 bytes, the same as a double, and each double is written as
			// its 64-bit bit pattern so its exact value reaches native code unchanged.
			int doubleHWindows64sMemSize = Marshal.SizeOf(typeof(long));
			// Only the first six elements are written, in index order, starting at memOffset. The
			// method returns memOffset + 48.
			double[] matrix				 = mtx.Elements;
			int idx						 = memOffset;

			SafeUtils.Marshal_WriteInt64(mCallback.MemoryPoolPtr, idx, BitConverter.DoubleToInt64Bits(matrix[0]));			
			idx += doubleHWindows64sMemSize;
			SafeUtils.Marshal_WriteInt64(mCallback.MemoryPoolPtr, idx, BitConverter.DoubleToInt64Bits(matrix[1]));			
			idx += doubleHWindows64sMemSize;
			SafeUtils.Marshal_WriteInt64(mCallback.MemoryPoolPtr, idx, BitConverter.DoubleToInt64Bits(matrix[2]));			
			idx += doubleHWindows64sMemSize;
			SafeUtils.Marshal_WriteInt64(mCallback.MemoryPoolPtr, idx, BitConverter.DoubleToInt64Bits(matrix[3]));			
			idx += doubleHWindows64sMemSize;
			SafeUtils.Marshal_WriteInt64(mCallback.MemoryPoolPtr, idx, BitConverter.DoubleToInt64Bits(matrix[4]));			
			idx += doubleHWindows64sMemSize;
			SafeUtils.Marshal_WriteInt64(mCallback.MemoryPoolPtr, idx, BitConverter.DoubleToInt64Bits(matrix[5]));			
			idx += doubleHWindows64sMemSize;

			return idx;
		}

		private int SerializeXRect(XRect box, int memOffset)
		{
			int doubleHWindows64sMemSize = Marshal.SizeOf(typeof(long));
			int idx						 = memOffset;

			
			// The order Left, Bottom, Right, Top must match what the native side reads. The method
			// returns memOffset + 32.
			SafeUtils.Marshal_WriteInt64(mCallback.MemoryPoolPtr, idx, BitConverter.DoubleToInt64Bits(box.Left));			
			idx += doubleHWindows64sMemSize;
			SafeUtils.Marshal_WriteInt64(mCallback.MemoryPoolPtr, idx, BitConverter.DoubleToInt64Bits(box.Bottom));			
			idx += doubleHWindows64sMemSize;
			SafeUtils.Marshal_WriteInt64(mCallback.MemoryPoolPtr, idx, BitConverter.DoubleToInt64Bits(box.Right));			
			idx += doubleHWindows64sMemSize;
			SafeUtils.Marshal_WriteInt64(mCallback.MemoryPoolPtr, idx, BitConverter.DoubleToInt64Bits(box.Top));			
			idx += doubleHWindows64sMemSize;

			return idx;
		}

		#endregion

		#region Public Properties

		public XTransform Matrix					{ get; private set; }
		public XRect Box							{ get; private set; }
		public XRect Margins						{ get; private set; }

		public WebAlvetor.ABCpdf11.Objects.Page Page	{ get { return mDocPage; } }
        /// <summary>
        /// Prepares the page with NSoup.ReadyObjectSoup and then gives it up: afterwards Page
        /// returns null and Dispose no longer disposes it, so the caller owns it.
        /// </summary>
        public WebAlvetor.ABCpdf11.Objects.Page DetachPage()
		{
			WebAlvetor.ABCpdf11.Objects.Page temp = mDocPage;
			NSoup.ReadyObjectSoup( temp );
			mDocPage = null;
			return temp;
		}

		#endregion
	}

	// ----------------------------------------------------------------------------

	internal sealed class StrokeInfo
	{
		/// <summary>
		/// Holds a stroke's line matrix, width, miter limit, cap, join, dash pattern, flatness and
		/// smoothness exactly as passed in, with no checks and no conversion.
		/// </summary>
		internal StrokeInfo(XTransform lineMatrix, double lineWidth, double miterLimit, PathObject.LineCapType lineCap, 
			PathObject.LineJoinType lineJoin, double[] dashArray, double dashPhase, double flatness, double smoothness)
		{
			this.LineMatrix = lineMatrix;
			this.LineWidth = lineWidth;
			this.MiterLimit = miterLimit;
			this.LineCap = lineCap;
			this.LineJoin = lineJoin;
			this.DashArray = dashArray;
			this.DashPhase = dashPhase;
			this.Flatness = flatness;
			this.Smoothness = smoothness;
		}

		public XTransform LineMatrix					{ get; private set; }
		public double LineWidth							{ get; private set; }
		public double MiterLimit						{ get; private set; }
		public PathObject.LineCapType LineCap			{ get; private set; }
		public PathObject.LineJoinType LineJoin			{ get; private set; }
		public double[] DashArray						{ get; private set; }
		public double DashPhase							{ get; private set; }
		public double Flatness							{ get; private set; }
		public double Smoothness						{ get; private set; }
	}
}
