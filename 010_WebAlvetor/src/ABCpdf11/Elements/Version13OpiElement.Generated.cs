using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using WebAlvetor.ABCpdf11;
using WebAlvetor.ABCpdf11.Atoms;
using WebAlvetor.ABCpdf11.Objects;
using WebAlvetor.ABCpdf11.Operations;

namespace WebAlvetor.ABCpdf11.Elements
{
	/// <summary>
	/// Typed view over an OPI 1.3 dictionary. Complex entries are cached in the m-fields on first
	/// read; scalar entries such as ID, Tint and Overprint are read from the dictionary on every
	/// access and never cached.
	/// </summary>
	public class Version13OpiElement : OpiElement
	{
		/// <summary>
		/// These cache fields start as null and are filled lazily by the getters. They are hidden
		/// from the debugger so that inspecting the object does not trigger those lazy reads.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected FileSpecificationElement mEntryF;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected AtomicArrayElement<int> mEntrySize;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected RectangleElement mEntryCropRect;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected AtomicArrayElement<double> mEntryCropFixed;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected AtomicArrayElement<double> mEntryPosition;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected AtomicArrayElement<double> mEntryResolution;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected ArrayElement<Element> mEntryColor;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected AtomicArrayElement<int> mEntryImageType;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected AtomicArrayElement<int> mEntryGrayMap;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected ArrayElement<Element> mEntryTags;
		/// <summary>
		/// Creates an OPI version 1.3 element. It should not generally be necessary to use this constructor as version elements are created by the framework.
		/// </summary>
		public Version13OpiElement()
		{
		}
		/// <summary>
		/// Creates a OPI version 1.3, and assigns it to the specified atom. This is an internal constructor and should not be called directly.
		/// </summary>
		/// <param name="atom">the atom containing the OPI version 1.3</param>
		/// <param name="host">the document containing the OPI version 1.3</param>
		public Version13OpiElement( Atom atom, IndirectObject host ) : this()
		{
			// A failed Assign throws instead of leaving a half-initialised element, so callers
			// never receive an unbound instance.
			if ( !Assign(atom, host) )
			{
				throw new ArgumentException(Resources.Errors.ElementAssignError);
			}
		}
		/// <summary>
		/// Creates a OPI version 1.3, and attach it to an existing object.
		/// </summary>
		/// <param name="obj">the object to which the OPI version 1.3 will be attached</param>
		public Version13OpiElement( IndirectObject obj ) : this()
		{
			if ( !Assign(obj) )
			{
				throw new ArgumentException(Resources.Errors.ElementAssignError);
			}
		}
		/// <summary>
		/// Creates a OPI version 1.3, and attach it to host of the relation.
		/// </summary>
		/// <param name="relation">an existing element</param>
		/// <param name="options">creation options</param>
		public Version13OpiElement( Element relation, CreationOptions options = CreationOptions.Default ) : this()
		{
			// Default leaves Indirect at whatever the base class chose; only the explicit Indirect
			// and Direct options override it. This must run before Create so the new object is
			// made in the requested form.
			if ( options == CreationOptions.Indirect )
			{
				Indirect = true;
			}
			if ( options == CreationOptions.Direct )
			{
				Indirect = false;
			}
			Create( relation.Host );
		}
		/// <summary>
		/// Creates a deep copy of this object.
		/// </summary>
		/// <returns>a deep copy of this object</returns>
		override public object Clone()
		{
			// Passing the current Indirect flag makes the copy keep the same direct or indirect
			// form as the source.
			return Clone< Version13OpiElement >( this, Indirect );
		}
		/// <summary>
		/// Returns list of required entries - used by code generation.
		/// </summary>
		/// <param name="entries">list of required entries</param>
		internal override void GetRequiredEntries( List< string > entries )
		{
			// The base list comes first, then this class appends its own entries. Duplicates are
			// not filtered, so a caller needing a set must remove them itself.
			base.GetRequiredEntries( entries );
			// Required here means Version, F, Size, CropRect and Position. Validate reports a
			// missing-entry error for exactly these plus nothing else, so keep both in step.
			entries.AddRange( new string[]{ Resources.Entry.Version, Resources.Entry.F, Resources.Entry.Size, Resources.Entry.CropRect, Resources.Entry.Position } );
		}
		/// <summary>
		/// Gets the entry's version. This is a value indicating which version of the PDF specification added the entry.
		/// </summary>
		/// <param name="entry">the entry name</param>
		/// <returns>the version</returns>
		override public PDFVersion GetEntryVersion( string entry )
		{
			// A nonzero base answer wins, so an entry the base class already knows keeps the base
			// version. The switch below only covers names the base left at zero.
			PDFVersion version = base.GetEntryVersion( entry );
			if ( version != 0 ) return version;
			switch ( entry )
			{
				case Resources.Entry.Type: return PDFVersion.PDF10;
				case Resources.Entry.Version: return PDFVersion.PDF10;
				case Resources.Entry.F: return PDFVersion.PDF10;
				case Resources.Entry.ID: return PDFVersion.PDF10;
				case Resources.Entry.Comments: return PDFVersion.PDF10;
				case Resources.Entry.Size: return PDFVersion.PDF10;
				case Resources.Entry.CropRect: return PDFVersion.PDF10;
				case Resources.Entry.CropFixed: return PDFVersion.PDF10;
				case Resources.Entry.Position: return PDFVersion.PDF10;
				case Resources.Entry.Resolution: return PDFVersion.PDF10;
				case Resources.Entry.ColorType: return PDFVersion.PDF10;
				case Resources.Entry.Color: return PDFVersion.PDF10;
				case Resources.Entry.Tint: return PDFVersion.PDF10;
				case Resources.Entry.Overprint: return PDFVersion.PDF10;
				case Resources.Entry.ImageType: return PDFVersion.PDF10;
				case Resources.Entry.GrayMap: return PDFVersion.PDF10;
				case Resources.Entry.Transparency: return PDFVersion.PDF10;
				case Resources.Entry.Tags: return PDFVersion.PDF10;
			}
			// An unknown name falls through and returns zero, which the caller must treat as "not
			// an entry of this dictionary".
			return version;
		}
		/// <summary>
		/// Validates an element.
		/// </summary>
		/// <param name="validation">an object that tracks validation stats</param>
		override public void Validate( Validation validation )
		{
			try
			{
				// Start returning false makes Validate return at once. The finally block still
				// calls Finish, so Start and Finish always stay paired.
				if ( !validation.Start( this ) ) return;
				base.Validate( validation );
				// Sub-arrays borrow this context while they are read, so it must be set before any
				// entry is checked and is cleared in the finally block.
				ValidationContext = validation;
				validation.Start( Resources.Entry.Type );
				{
					string obj = EntryType;
					// Type is optional; null passes, and only a present value other than the OPI
					// type name is reported.
					if ( obj != Resources.Entry.XOPI && obj != null ) validation.ReportIncorrectEntryValue( obj );
				}
				validation.Start( Resources.Entry.Version );
				if ( EntryVersion == null )
					validation.ReportMissingRequiredEntry();
				validation.Start( Resources.Entry.F );
				{
					FileSpecificationElement el = EntryF;
					// A missing F is reported and then skipped. Only a present file specification
					// is validated recursively.
					if ( el == null )
						validation.ReportMissingRequiredEntry(); if ( el != null ) el.Validate( validation );
				}
				// ID and Comments have no rules. They are read only so a malformed value can throw
				// inside the try and be reported as an exception.
				validation.Start( Resources.Entry.ID );
				{
					string obj = EntryID;
				}
				validation.Start( Resources.Entry.Comments );
				{
					string obj = EntryComments;
				}
				validation.Start( Resources.Entry.Size );
				IList< int > size = EntrySize;
				if ( size == null )
					validation.ReportMissingRequiredEntry();
				if ( size != null )
				{
					int c = size.Count;
					// Size must hold exactly two items, width and height. A wrong count is
					// reported but the items are still read, so a three-item Size gives one count
					// error and no abort.
					if ( c != 2 )
					{
						validation.ReportIncorrectNumberOfEntries( 2, c );
					}
					try
					{
						// The array gets this element's context only while it is read; the finally
						// block clears it even if an item conversion throws.
						mEntrySize.ValidationContext = ValidationContext;
						for ( int n = 0; n < c; n++ )
						{
							int obj = size[ n ];
						}
					}
					finally
					{
						mEntrySize.ValidationContext = null;
					}
				}
				validation.Start( Resources.Entry.CropRect );
				RectangleElement cropRect = EntryCropRect;
				if ( cropRect == null )
					validation.ReportMissingRequiredEntry(); if ( cropRect != null ) cropRect.Validate( validation );
				validation.Start( Resources.Entry.CropFixed );
				IList< double > cropFixed = EntryCropFixed;
				if ( cropFixed != null )
				{
					int c = cropFixed.Count;
					// CropFixed is optional, but when present it must have four numbers.
					if ( c != 4 )
					{
						validation.ReportIncorrectNumberOfEntries( 4, c );
					}
					try
					{
						mEntryCropFixed.ValidationContext = ValidationContext;
						for ( int n = 0; n < c; n++ )
						{
							double obj = cropFixed[ n ];
						}
					}
					finally
					{
						mEntryCropFixed.ValidationContext = null;
					}
				}
				validation.Start( Resources.Entry.Position );
				IList< double > position = EntryPosition;
				if ( position == null )
					validation.ReportMissingRequiredEntry();
				if ( position != null )
				{
					int c = position.Count;
					// Position needs eight numbers, an x,y pair for each of the four corners. For
					// example, four corners give 4 × 2 = 8 values.
					if ( c != 8 )
					{
						validation.ReportIncorrectNumberOfEntries( 8, c );
					}
					try
					{
						mEntryPosition.ValidationContext = ValidationContext;
						for ( int n = 0; n < c; n++ )
						{
							double obj = position[ n ];
						}
					}
					finally
					{
						mEntryPosition.ValidationContext = null;
					}
				}
				validation.Start( Resources.Entry.Resolution );
				IList< double > resolution = EntryResolution;
				if ( resolution != null )
				{
					int c = resolution.Count;
					if ( c != 2 )
					{
						validation.ReportIncorrectNumberOfEntries( 2, c );
					}
					try
					{
						mEntryResolution.ValidationContext = ValidationContext;
						for ( int n = 0; n < c; n++ )
						{
							double obj = resolution[ n ];
						}
					}
					finally
					{
						mEntryResolution.ValidationContext = null;
					}
				}
				validation.Start( Resources.Entry.ColorType );
				{
					string obj = EntryColorType;
					// ColorType accepts only the three listed names or absence; any other name is
					// reported with its text.
					if ( obj != Resources.Entry.ProcessColor && obj != Resources.Entry.SpotColor && obj != Resources.Entry.StandardColor && obj != null ) validation.ReportIncorrectEntryValue( obj );
				}
				validation.Start( Resources.Entry.Color );
				ArrayElement< Element > color = EntryColor;
				// Color has no length rule; each non-null item is validated with its own element
				// rules.
				if ( color != null )
				{
					int c = color.Count;
					try
					{
						mEntryColor.ValidationContext = ValidationContext;
						for ( int n = 0; n < c; n++ )
						{
							Element obj = color[ n ];
							if ( obj != null ) obj.Validate( validation );
						}
					}
					finally
					{
						mEntryColor.ValidationContext = null;
					}
				}
				validation.Start( Resources.Entry.Tint );
				double? tint = EntryTint;
				// Comparisons on a null double? are false, so an absent Tint passes. Only values
				// outside the range 0 to 1 are reported; 0 and 1 themselves are accepted.
				if ( tint < 0 )
					validation.ReportIncorrectEntryValue( tint.ToString() );
				if ( tint > 1 )
					validation.ReportIncorrectEntryValue( tint.ToString() );
				validation.Start( Resources.Entry.Overprint );
				// Overprint and Transparency are only read, so a non-boolean value can throw and
				// be reported.
				bool? overprint = EntryOverprint;
				validation.Start( Resources.Entry.ImageType );
				IList< int > imageType = EntryImageType;
				if ( imageType != null )
				{
					int c = imageType.Count;
					if ( c != 2 )
					{
						validation.ReportIncorrectNumberOfEntries( 2, c );
					}
					try
					{
						mEntryImageType.ValidationContext = ValidationContext;
						for ( int n = 0; n < c; n++ )
						{
							int obj = imageType[ n ];
						}
					}
					finally
					{
						mEntryImageType.ValidationContext = null;
					}
				}
				validation.Start( Resources.Entry.GrayMap );
				IList< int > grayMap = EntryGrayMap;
				if ( grayMap != null )
				{
					// GrayMap has no length rule, unlike ImageType, which requires two items.
					int c = grayMap.Count;
					try
					{
						mEntryGrayMap.ValidationContext = ValidationContext;
						for ( int n = 0; n < c; n++ )
						{
							int obj = grayMap[ n ];
						}
					}
					finally
					{
						mEntryGrayMap.ValidationContext = null;
					}
				}
				validation.Start( Resources.Entry.Transparency );
				bool? transparency = EntryTransparency;
				validation.Start( Resources.Entry.Tags );
				ArrayElement< Element > tags = EntryTags;
				if ( tags != null )
				{
					int c = tags.Count;
					try
					{
						mEntryTags.ValidationContext = ValidationContext;
						for ( int n = 0; n < c; n++ )
						{
							Element obj = tags[ n ];
							if ( obj != null ) obj.Validate( validation );
						}
					}
					finally
					{
						mEntryTags.ValidationContext = null;
					}
				}
			}
			catch ( System.Exception ex )
			{
				// Any exception while checking is recorded against this element instead of
				// escaping, so one bad entry does not stop validation of the rest of the document.
				// The entries after the failing one in this dictionary are not checked.
				validation.ReportException( this, ex );
			}
			finally
			{
				// This clears the context even on early return or exception, so a later read
				// outside validation never reports into a finished Validation.
				ValidationContext = null;
				validation.Finish( this );
			}
		}
		/// <summary>
		/// FileSpecification (required, version 1.3 and later)<para />
		/// The external file containing the image.
		/// </summary>
		public FileSpecificationElement EntryF
		{
			get
			{
				if ( mEntryF == null )
				{
					// The false argument is passed through to the shared lookup. A missing entry
					// leaves the field null, so the lookup repeats on each read until the entry
					// exists.
					mEntryF = GetElement< FileSpecificationElement >( Resources.Entry.F, false, ElementFactories.FileSpecificationFactory );
				}
				return mEntryF;
			}
			set
			{
				// The setter stores what SetElement returns rather than the value passed in, so
				// the cache holds the element actually bound to the dictionary.
				mEntryF = SetElement< FileSpecificationElement >( Resources.Entry.F, false, ElementFactories.FileSpecificationFactory, value );
			}
		}
		/// <summary>
		/// byte string (not required, version 1.3 and later)<para />
		/// An identifier of the image.
		/// </summary>
		public string EntryID
		{
			get
			{
				return GetString( Resources.Entry.ID );
			}
			set
			{
				SetString( Resources.Entry.ID, value );
			}
		}
		/// <summary>
		/// string (not required, version 1.3 and later)<para />
		/// A comment about the image.
		/// </summary>
		public string EntryComments
		{
			get
			{
				return GetString( Resources.Entry.Comments );
			}
			set
			{
				SetString( Resources.Entry.Comments, value );
			}
		}
		/// <summary>
		/// array of 2 integers Consisting of width and height (required, version 1.3 and later)<para />
		/// Size of the image in samples.
		/// </summary>
		public IList< int > EntrySize
		{
			get
			{
				if ( mEntrySize == null )
				{
					mEntrySize = GetAtomicArrayElement< int >( Resources.Entry.Size, false, AtomicTypes.Numbers );
				}
				return mEntrySize;
			}
			set
			{
				// The old cached array is handed in so the helper can reuse or detach it, and the
				// field takes the helper's result.
				mEntrySize = SetAtomicArrayElement< int >( Resources.Entry.Size, AtomicTypes.Numbers, mEntrySize, value );
			}
		}
		/// <summary>
		/// rectangle (required, version 1.3 and later)<para />
		/// The rectangular portion of the image to be used.
		/// </summary>
		public RectangleElement EntryCropRect
		{
			get
			{
				if ( mEntryCropRect == null )
				{
					mEntryCropRect = GetElement< RectangleElement >( Resources.Entry.CropRect, false, null );
				}
				return mEntryCropRect;
			}
			set
			{
				mEntryCropRect = SetElement< RectangleElement >( Resources.Entry.CropRect, false, null, value );
			}
		}
		/// <summary>
		/// array of 4 numbers (not required, version 1.3 and later)<para />
		/// A set of four numbers specifying the cropped area of the image.
		/// </summary>
		public IList< double > EntryCropFixed
		{
			get
			{
				if ( mEntryCropFixed == null )
				{
					mEntryCropFixed = GetAtomicArrayElement< double >( Resources.Entry.CropFixed, false, AtomicTypes.Numbers );
				}
				return mEntryCropFixed;
			}
			set
			{
				mEntryCropFixed = SetAtomicArrayElement< double >( Resources.Entry.CropFixed, AtomicTypes.Numbers, mEntryCropFixed, value );
			}
		}
		/// <summary>
		/// array of 8 numbers (required, version 1.3 and later)<para />
		/// Four pairs of numbers corresponding to the upper-left, upper-right, lower-right, and lower-left corners of the image.
		/// </summary>
		public IList< double > EntryPosition
		{
			get
			{
				if ( mEntryPosition == null )
				{
					mEntryPosition = GetAtomicArrayElement< double >( Resources.Entry.Position, false, AtomicTypes.Numbers );
				}
				return mEntryPosition;
			}
			set
			{
				mEntryPosition = SetAtomicArrayElement< double >( Resources.Entry.Position, AtomicTypes.Numbers, mEntryPosition, value );
			}
		}
		/// <summary>
		/// array of 2 numbers (not required, version 1.3 and later)<para />
		/// The horizontal and vertical resolution of the image.
		/// </summary>
		public IList< double > EntryResolution
		{
			get
			{
				if ( mEntryResolution == null )
				{
					mEntryResolution = GetAtomicArrayElement< double >( Resources.Entry.Resolution, false, AtomicTypes.Numbers );
				}
				return mEntryResolution;
			}
			set
			{
				mEntryResolution = SetAtomicArrayElement< double >( Resources.Entry.Resolution, AtomicTypes.Numbers, mEntryResolution, value );
			}
		}
		/// <summary>
		/// name (not required, version 1.3 and later)<para />
		/// Specifies the type of color used for this image<para />
		/// Possible values: ProcessColor, SpotColor, StandardColor
		/// </summary>
		public string EntryColorType
		{
			get
			{
				return GetName( Resources.Entry.ColorType );
			}
			set
			{
				SetName( Resources.Entry.ColorType, value );
			}
		}
		/// <summary>
		/// array (not required, version 1.3 and later)<para />
		/// An array specifying the colorant and its color values.
		/// </summary>
		public ArrayElement< Element > EntryColor
		{
			get
			{
				if ( mEntryColor == null )
				{
					// AutodetectFactory picks each item's element type from its content, because
					// Color items are not of one fixed type.
					mEntryColor = GetArrayElement< Element >( Resources.Entry.Color, false, false, false, ElementFactories.AutodetectFactory );
				}
				return mEntryColor;
			}
			set
			{
				mEntryColor = SetArrayElement< Element >( Resources.Entry.Color, false, false, false, ElementFactories.AutodetectFactory, value );
			}
		}
		/// <summary>
		/// number (not required, version 1.3 and later)<para />
		/// The tint of the color.<para />
		/// Minimum value: 0.0<para />
		/// Maximum value: 1.0
		/// </summary>
		public double? EntryTint
		{
			get
			{
				return GetReal( Resources.Entry.Tint );
			}
			set
			{
				SetReal( Resources.Entry.Tint, value );
			}
		}
		/// <summary>
		/// boolean (not required, version 1.3 and later)<para />
		/// Specifies whether the image is to be overprinted.
		/// </summary>
		public bool? EntryOverprint
		{
			get
			{
				return GetBool( Resources.Entry.Overprint );
			}
			set
			{
				SetBool( Resources.Entry.Overprint, value );
			}
		}
		/// <summary>
		/// array of 2 integers (not required, version 1.3 and later)<para />
		/// An array of integers describing the image type.
		/// </summary>
		public IList< int > EntryImageType
		{
			get
			{
				if ( mEntryImageType == null )
				{
					mEntryImageType = GetAtomicArrayElement< int >( Resources.Entry.ImageType, false, AtomicTypes.Numbers );
				}
				return mEntryImageType;
			}
			set
			{
				mEntryImageType = SetAtomicArrayElement< int >( Resources.Entry.ImageType, AtomicTypes.Numbers, mEntryImageType, value );
			}
		}
		/// <summary>
		/// array of integers (not required, version 1.3 and later)<para />
		/// An array of integers defining a gray map.
		/// </summary>
		public IList< int > EntryGrayMap
		{
			get
			{
				if ( mEntryGrayMap == null )
				{
					mEntryGrayMap = GetAtomicArrayElement< int >( Resources.Entry.GrayMap, false, AtomicTypes.Numbers );
				}
				return mEntryGrayMap;
			}
			set
			{
				mEntryGrayMap = SetAtomicArrayElement< int >( Resources.Entry.GrayMap, AtomicTypes.Numbers, mEntryGrayMap, value );
			}
		}
		/// <summary>
		/// boolean (not required, version 1.3 and later)<para />
		/// Specifies whether or not this image has some transparency in it.
		/// </summary>
		public bool? EntryTransparency
		{
			get
			{
				return GetBool( Resources.Entry.Transparency );
			}
			set
			{
				SetBool( Resources.Entry.Transparency, value );
			}
		}
		/// <summary>
		/// array (not required, version 1.3 and later)<para />
		/// An array made up of tag-value pairs.
		/// </summary>
		public ArrayElement< Element > EntryTags
		{
			get
			{
				if ( mEntryTags == null )
				{
					mEntryTags = GetArrayElement< Element >( Resources.Entry.Tags, false, false, false, ElementFactories.AutodetectFactory );
				}
				return mEntryTags;
			}
			set
			{
				mEntryTags = SetArrayElement< Element >( Resources.Entry.Tags, false, false, false, ElementFactories.AutodetectFactory, value );
			}
		}
		/// <summary>
		/// Clears internal document cache. This undoes the effects of all Get methods.
		/// </summary>
		override public void ClearCache()
		{
			// The base cache is cleared first, then every lazily filled field is reset so the next
			// get rereads the dictionary. Any new cached entry field must be added here as well.
			base.ClearCache();
			mEntryF = null;
			mEntrySize = null;
			mEntryCropRect = null;
			mEntryCropFixed = null;
			mEntryPosition = null;
			mEntryResolution = null;
			mEntryColor = null;
			mEntryImageType = null;
			mEntryGrayMap = null;
			mEntryTags = null;
		}
	}
}
