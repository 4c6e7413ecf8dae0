using System;
using System.Collections.Generic;
using System.Diagnostics;
using WebAlvetor.ABCpdf13;
using WebAlvetor.ABCpdf13.Objects;
using WebAlvetor.ABCpdf13.Atoms;

namespace WebAlvetor.ABCpdf13.Elements
{
	/// <summary>
	/// An element representing an OPI Dictionary specified in PDF v1.3.
	///
	/// (<b>Subclassing Information</b> Obviously derive from OpiElement.)
	/// </summary>
	/// See Also: <seealso cref="OpiElement">OpiElement class</seealso>
	public class Version13OpiElement : OpiElement
	{
		#region Cache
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
		#endregion
		#region Constructors
		/// <summary>
		/// Create a new OpiElement element.
		/// </summary>
		public Version13OpiElement() : base() {}

		/// <summary>
		/// Create a OpiElement from the given PDF object.
		/// </summary>
		public Version13OpiElement(Atom atom, IndirectObject host) : this()
		{
			// Assign returning false means the atom could not be taken as this dictionary, and
			// construction fails rather than leaving an empty element.
			if (!Assign(atom, host)) throw new ArgumentException("OpiElement Assign failed.");
		}

		/// <summary>
		/// Create a OpiElement from the given indirect object.
		/// </summary>
		public Version13OpiElement(IndirectObject obj) : this()
		{
			// Same rule as the atom constructor: a failed Assign throws instead of returning an
			// unbound element.
			if (!Assign(obj)) throw new ArgumentException("OpiElement Assign failed.");
		}

		/// <summary>
		/// Create a new, empty OpiElement element.
		/// </summary>
		public Version13OpiElement(Element relation, CreationOptions options = CreationOptions.Default) : this()
		{
			// Default leaves the Indirect setting as the base constructor set it. Only an explicit
			// Indirect or Direct option changes it.
			if (options == CreationOptions.Indirect) Indirect = true;
			if (options == CreationOptions.Direct) Indirect = false;
			// The new dictionary is created in the same host document as the relation element. A
			// null relation throws here.
			Create(relation.Host);
		}

		/// <summary>
		/// Clone a OpiElement.
		/// </summary>
		public override Object Clone()
		{
            // The current Indirect flag is passed through, so a clone keeps this element's direct
            // or indirect form.
            return Version13OpiElement.Clone<Version13OpiElement>(this, Indirect);
		}
		#endregion
		#region Properties
		#region Required
		public FileSpecificationElement EntryF
		{
			// The value is read lazily and cached. If the entry is absent, the field stays null
			// and the next access reads again.
			get { return mEntryF ?? (mEntryF = GetElement<FileSpecificationElement>(EntryCoder.kF,false,ElementFactories.FileSpecificationFactory)); }
			// The field takes whatever SetElement returns, so the cache always matches what was
			// stored in the dictionary.
			set { mEntryF = SetElement(EntryCoder.kF,false,ElementFactories.FileSpecificationFactory,value); }
		}
		#endregion
		#region Optional
        /// <summary>
        /// (Optional; PDF 1.3) A string that shall identify 
        /// the document created to produce the OPI information. 
        /// Typical practice is to reproduce 
        /// the original ID of the target document.
        /// </summary>
        /// <remarks>String</remarks>
		public String EntryID
		{
			get { return GetString(EntryCoder.kID); }
			set { SetString(EntryCoder.kID, value); }
		}

        /// <summary>
        /// (Optional; PDF 1.3) Comments about the source image or 
        /// its replacement.
        /// </summary>
        /// <remarks>String</remarks>
        public String EntryComments
		{
			get { return GetString(EntryCoder.kComments); }
			set { SetString(EntryCoder.kComments, value); }
		}

        /// <summary>
        /// (Optional; PDF 1.3; strongly recommended) 
        /// An array of two numbers identifying the width and height 
        /// of the replacement image, in pixels.
        /// </summary>
        /// <remarks>Array - 2 elements of Integer</remarks>
		public IList<int> EntrySize
		{
			get
			{
				// The cached array is the same instance returned to callers. Changes made through
				// the IList edit this cached view until ClearCache drops it.
				if (mEntrySize == null) mEntrySize = GetAtomicArrayElement<int>(EntryCoder.kSize,false,AtomicTypes.Numbers);
				return mEntrySize;
			}
			set
			{
				// The current cached array is passed in so that SetAtomicArrayElement can use it
				// when storing the new value; its return value replaces the cache.
				mEntrySize = SetAtomicArrayElement<int>(EntryCoder.kSize,AtomicTypes.Numbers,mEntrySize,value);
			}
		}

        /// <summary>
        /// (Optional; PDF 1.3) An array of four numbers identifying the crop rectangle, which defines 
        /// the portion of the source image to be replaced by the target image.
        /// </summary>
        /// <remarks>Rectangle</remarks>
		public RectangleElement EntryCropRect
		{
			// No factory is passed, unlike EntryF, so the element type alone decides how the entry
			// is read.
			get { return mEntryCropRect ?? (mEntryCropRect = GetElement<RectangleElement>(EntryCoder.kCropRect,false,null)); }
			set { mEntryCropRect = SetElement<RectangleElement>(EntryCoder.kCropRect,false,null,value); }
		}

        /// <summary>
        /// (Optional; PDF 1.3) An array of four numbers identifying the crop rectangle, 
        /// which defines the portion of the image to be replaced, 
        /// expressed in the source image’s coor- dinate system.
        /// </summary>
        /// <remarks>Array - 4 elements of Number</remarks>
		public IList<double> EntryCropFixed
		{
			get
			{
				if (mEntryCropFixed == null) mEntryCropFixed = GetAtomicArrayElement<double>(EntryCoder.kCropFixed,false,AtomicTypes.Numbers);
				return mEntryCropFixed;
			}
			set
			{
				mEntryCropFixed = SetAtomicArrayElement<double>(EntryCoder.kCropFixed,AtomicTypes.Numbers,mEntryCropFixed,value);
			}
		}

        /// <summary>
        /// (Optional; PDF 1.3) An array of eight numbers giving the position
        /// of the replacement image on the page.
        /// </summary>
        /// <remarks>Array - 8 elements of Number</remarks>
		public IList<double> EntryPosition
		{
			get
			{
				if (mEntryPosition == null) mEntryPosition = GetAtomicArrayElement<double>(EntryCoder.kPosition,false,AtomicTypes.Numbers);
				return mEntryPosition;
			}
			set
			{
				mEntryPosition = SetAtomicArrayElement<double>(EntryCoder.kPosition,AtomicTypes.Numbers,mEntryPosition,value);
			}
		}

        /// <summary>
        /// (Optional; PDF 1.3) An array of two real numbers giving 
        /// the horizontal and vertical resolution, in samples per inch, of the 
        /// scanned of digitised original source image.
        /// </summary>
        /// <remarks>Array - 2 elements of Number</remarks>
		public IList<double> EntryResolution
		{
			get
			{
				if (mEntryResolution == null) mEntryResolution = GetAtomicArrayElement<double>(EntryCoder.kResolution,false,AtomicTypes.Numbers);
				return mEntryResolution;
			}
			set
			{
				mEntryResolution = SetAtomicArrayElement<double>(EntryCoder.kResolution,AtomicTypes.Numbers,mEntryResolution,value);
			}
		}

        /// <summary>
        /// (Optional; PDF 1.3) The type of colour to use when colouring the target image.
        /// Decode, Mask, or Interpolate.
        /// </summary>
        /// <remarks>ColorType</remarks>
        public String EntryColorType
        {
            get { return GetName(EntryCoder.kColorType); }
            set { SetName(EntryCoder.kColorType, value); }
        }
        /// <summary>
        /// (Optional; PDF 1.3) An array of four numbers giving the process or separation 
        /// colourants (Decode), or an index into the colour table (Mask, Interpolate).
        /// </summary>
        /// <remarks>Array - n elements of Element</remarks>
		public ArrayElement<Element> EntryColor
		{
			get
			{
				// AutodetectFactory lets the items be elements of mixed kinds, which is why Color
				// and Tags are typed as Element.
				if (mEntryColor == null) mEntryColor = GetArrayElement<Element>(EntryCoder.kColor,false,false,false,ElementFactories.AutodetectFactory);
				return mEntryColor;
			}
			set
			{
				mEntryColor = SetArrayElement<Element>(EntryCoder.kColor,false,false,false,ElementFactories.AutodetectFactory,value);
			}
		}

        /// <summary>
        /// (Optional; PDF 1.3) A real number between 0.0 and 1.0 indicating the level (tint 
        /// value) at which to print a separation instead of its nominal 
        /// colour when the form of colour is not supported by the target device.
        /// </summary>
        /// <remarks>Number</remarks>
        public double? EntryTint
        {
            get { return GetReal(EntryCoder.kTint); }
            set { SetReal(EntryCoder.kTint, value); }
        }

        /// <summary>
        /// (Optional; PDF 1.3) A boolean indicating whether to set the overprint parameter; 
        /// if true then the operator sets the overprint parameter to its default 
        /// value of false.
        /// </summary>
        /// <remarks>Bool</remarks>
        public bool? EntryOverprint
        {
            get { return GetBool(EntryCoder.kOverprint); }
            set { SetBool(EntryCoder.kOverprint, value); }
        }

        /// <summary>
        /// (Optional; PDF 1.3) An array of two integers specifying the image type and mask bit depth, 
        /// in bits per component in the Image XObject containing the source image; 
        /// the first element is set to 1, and the second is set to the number of bits 
        /// per colour component in the source image. The first element of the array 
        /// specifies the image type and serves to flag this dictionary as describing 
        /// an image (other values are reserved for future PDF or OPI revisions).
        /// </summary>
        /// <remarks>Array - 2 elements of Integer</remarks>
		public IList<int> EntryImageType
		{
			get
			{
				if (mEntryImageType == null) mEntryImageType = GetAtomicArrayElement<int>(EntryCoder.kImageType,false,AtomicTypes.Numbers);
				return mEntryImageType;
			}
			set
			{
				mEntryImageType = SetAtomicArrayElement<int>(EntryCoder.kImageType,AtomicTypes.Numbers,mEntryImageType,value);
			}
		}

        /// <summary>
        /// (Optional; PDF 1.3) A mapping table with one element for each colour component, 
        /// anddefining an arbitrary function for converting colour values in the 
        /// target image to gray levels in the form of a lookup table. The 
        /// function is depicted in Figure 10.7. The arbitrary function returns four 
        /// values in the range 0.0 to 1.0. These represent the gray levels used to 
        /// convert the target image colours to shades of gray, as follows:
        /// 1. The black value, Cn, normally 1.0, represents the gray value that is 
        /// darkest on a black-on-white display, or brightest on a white-on-black 
        /// display.
        /// 2. The transparent value, Tn, normally 0.0, represents the gray value 
        /// that matches a background that is not otherwise specified. The back- 
        /// ground may be the paper colour or the background of an image, and 
        /// is specified as the Background entry in the OPI dictionary.
        /// 3. Each intermediate quantity between Tn and Cn is called a curve 
        /// point, and two are normally specified: Mn and Sn. Mn is the mid- 
        /// point (the gray value midway between the Black and Transparent 
        /// values), and Sn specifies the shoulder point (the gray value midway 
        /// between the mid point and the Black value).
        /// </summary>
        /// <remarks>Array - n elements of Integer</remarks>
		public IList<int> EntryGrayMap
		{
			get
			{
				if (mEntryGrayMap == null) mEntryGrayMap = GetAtomicArrayElement<int>(EntryCoder.kGrayMap,false,AtomicTypes.Numbers);
				return mEntryGrayMap;
			}
			set
			{
				mEntryGrayMap = SetAtomicArrayElement<int>(EntryCoder.kGrayMap,AtomicTypes.Numbers,mEntryGrayMap,value);
			}
		}

        /// <summary>
        /// (Optional; PDF 1.3 Reserved) A boolean that flags whether the source image 
        /// is to be composed with a backdrop.
        /// </summary>
        /// <remarks>Bool</remarks>
        public bool? EntryTransparency
        {
            get { return GetBool(EntryCoder.kTransparency); }
            set { SetBool(EntryCoder.kTransparency, value); }
        }

        /// <summary>
        /// (Optional; PDF 1.3) An array that can be used to specify extra information 
        /// for the OPI software.
        /// </summary>
        /// <remarks>Array - n elements of Element</remarks>
		public ArrayElement<Element> EntryTags
		{
			get
			{
				if (mEntryTags == null) mEntryTags = GetArrayElement<Element>(EntryCoder.kTags,false,false,false,ElementFactories.AutodetectFactory);
				return mEntryTags;
			}
			set
			{
				mEntryTags = SetArrayElement<Element>(EntryCoder.kTags,false,false,false,ElementFactories.AutodetectFactory,value);
			}
		}
		#endregion
		#endregion
		#region Required Methods
		internal override void GetRequiredEntries(List<String> entries)
		{
			base.GetRequiredEntries(entries);
			// The base entries are added first, then these five. Version is named by its literal
			// key because EntryCoder has no constant for it. The list may hold duplicates if the
			// base class already adds any of these keys.
			entries.AddRange(new String[]{"Version",EntryCoder.kF,EntryCoder.kSize,EntryCoder.kCropRect,EntryCoder.kPosition});
		}
		#endregion
		#region Extensions
		/// <summary>
		/// Retrieve version of PDF specification for a specific entry.
		/// </summary>
		/// <param name="entry">Entry to retrieve version for</param>
		/// <returns>PDF Version</returns>
        public override PDFVersion GetEntryVersion(String entry)
		{
            // The base class answers first. A default PDFVersion from it means it does not know
            // the entry, and only then is the local table consulted.
            PDFVersion result = base.GetEntryVersion(entry);
            if (result != default(PDFVersion)) return result;
			switch (entry) 
			{
				case EntryCoder.kType: return PDFVersion.PDF10;
				case "Version": return PDFVersion.PDF10;
				case EntryCoder.kF: return PDFVersion.PDF10;
				case EntryCoder.kID: return PDFVersion.PDF10;
				case EntryCoder.kComments: return PDFVersion.PDF10;
				case EntryCoder.kSize: return PDFVersion.PDF10;
				case EntryCoder.kCropRect: return PDFVersion.PDF10;
				case EntryCoder.kCropFixed: return PDFVersion.PDF10;
				case EntryCoder.kPosition: return PDFVersion.PDF10;
				case EntryCoder.kResolution: return PDFVersion.PDF10;
				case EntryCoder.kColorType: return PDFVersion.PDF10;
				case EntryCoder.kColor: return PDFVersion.PDF10;
				case EntryCoder.kTint: return PDFVersion.PDF10;
				case EntryCoder.kOverprint: return PDFVersion.PDF10;
				case EntryCoder.kImageType: return PDFVersion.PDF10;
				case EntryCoder.kGrayMap: return PDFVersion.PDF10;
				case EntryCoder.kTransparency: return PDFVersion.PDF10;
				case EntryCoder.kTags: return PDFVersion.PDF10;
			}
			// Keys not in the table fall through and return the default PDFVersion from the base
			// class.
			return result;
		}

		/// <summary>
		/// Validate the contents of the object.  This method will
		/// record and validation failures or warnings it detects
		/// in the validation object.
		/// </summary>
		/// <param name="validation">Validation context object</param>
		public override void Validate(Validation validation)
		{
			try
			{
				// A false return from Start ends validation of this object at once; the finally
				// block still clears the context and calls Finish, so every Start is paired with a
				// Finish.
				if (!validation.Start(this)) return;
				base.Validate(validation);
				// The context is set only after the base class has validated, and the outer
				// finally always clears it, so it never outlives this pass.
				ValidationContext = validation;
				// Root
				validation.Start(EntryCoder.kType);
				// A missing Type passes. Any value other than OPI is reported.
				switch (EntryType)
				{
					case null:
					case EntryCoder.kOPI: break;
					default:validation.ReportIncorrectEntryValue(EntryType);break;
				}
				validation.Start("Version");
				{
					// Version has no typed property in this class. Only its absence is checked
					// here, not its value.
					if (EntryVersion == null) validation.ReportMissingRequiredEntry();
				}
				validation.Start(EntryCoder.kF);
				{
					var value = EntryF;
					if (value == null) validation.ReportMissingRequiredEntry();
					if (value != null) value.Validate(validation);
				}
                validation.Start(EntryCoder.kID);
				{
					var value = EntryID;
				}
				validation.Start(EntryCoder.kComments);
				{
					var value = EntryComments;
				}
				validation.Start(EntryCoder.kSize);
				{
					var value = EntrySize;
					if (value == null) validation.ReportMissingRequiredEntry();
					if (value != null) 
					{
						var cnt = value.Count;
						// Size must hold exactly two entries, width then height. A count of 3 is
						// reported as expected 2, found 3, and the items are still read.
						if (cnt != 2) validation.ReportIncorrectNumberOfEntries(2,cnt);
						try 
						{
							// The array is given the validation context only while its items are
							// read. The finally block clears it even if a read throws, so later
							// use of the cached array carries no context.
							mEntrySize.ValidationContext = ValidationContext;
							for (int i = 0;i < cnt;++i) 
							{
								var itm = value[i];
							}
						}
						finally 
						{
							mEntrySize.ValidationContext = null;
						}
					}
				}
				validation.Start(EntryCoder.kCropRect);
				{
					var value = EntryCropRect;
					if (value == null) validation.ReportMissingRequiredEntry();
					if (value != null) value.Validate(validation);
				}
				validation.Start(EntryCoder.kCropFixed);
				{
					var value = EntryCropFixed;
					if (value != null) 
					{
						var cnt = value.Count;
						// CropFixed must hold exactly four entries. Because it is optional, it is
						// checked only when present.
						if (cnt != 4) validation.ReportIncorrectNumberOfEntries(4,cnt);
						try 
						{
							mEntryCropFixed.ValidationContext = ValidationContext;
							for (int i = 0;i < cnt;++i) 
							{
								var itm = value[i];
							}
						}
						finally 
						{
							mEntryCropFixed.ValidationContext = null;
						}
					}
				}
				validation.Start(EntryCoder.kPosition);
				{
					var value = EntryPosition;
					if (value == null) validation.ReportMissingRequiredEntry();
					if (value != null) 
					{
						var cnt = value.Count;
						// Position must hold exactly eight entries. When it is absent, it is
						// reported as a missing required entry, matching GetRequiredEntries.
						if (cnt != 8) validation.ReportIncorrectNumberOfEntries(8,cnt);
						try 
						{
							mEntryPosition.ValidationContext = ValidationContext;
							for (int i = 0;i < cnt;++i) 
							{
								var itm = value[i];
							}
						}
						finally 
						{
							mEntryPosition.ValidationContext = null;
						}
					}
				}
				validation.Start(EntryCoder.kResolution);
				{
					var value = EntryResolution;
					if (value != null) 
					{
						var cnt = value.Count;
						if (cnt != 2) validation.ReportIncorrectNumberOfEntries(2,cnt);
						try 
						{
							mEntryResolution.ValidationContext = ValidationContext;
							for (int i = 0;i < cnt;++i) 
							{
								var itm = value[i];
							}
						}
						finally 
						{
							mEntryResolution.ValidationContext = null;
						}
					}
				}
                validation.Start(EntryCoder.kColorType);
				{
					var value = EntryColorType;
					// A missing ColorType passes. Otherwise only Decode, Mask and Interpolate are
					// accepted.
					switch (value)
					{
						case null:
						case EntryCoder.kDecode:
						case EntryCoder.kMask:
						case EntryCoder.kInterpolate: break;
						default:validation.ReportIncorrectEntryValue(value);break;
					}
				}
				validation.Start(EntryCoder.kColor);
				{
					var value = EntryColor;
					if (value != null) 
					{
						var cnt = value.Count;
						try 
						{
							mEntryColor.ValidationContext = ValidationContext;
							for (int i = 0;i < cnt;++i) 
							{
								var itm = value[i];
								// Null items are skipped. Each other item validates itself against
								// the same validation object.
								if (itm != null) itm.Validate(validation);
							}
						}
						finally 
						{
							mEntryColor.ValidationContext = null;
						}
					}
				}
				validation.Start(EntryCoder.kTint);
				{
					var value = EntryTint;
					// EntryTint is nullable. A missing Tint compares false against both bounds, so
					// it is never reported. A present value must lie in 0 to 1; for example, 1.5
					// is reported and 0 and 1 are accepted.
					if (value < 0) validation.ReportIncorrectEntryValue(value.ToString());
					if (value > 1) validation.ReportIncorrectEntryValue(value.ToString());
				}
				validation.Start(EntryCoder.kOverprint);
				{
					var value = EntryOverprint;
				}
				validation.Start(EntryCoder.kImageType);
				{
					var value = EntryImageType;
					if (value != null) 
					{
						var cnt = value.Count;
						// ImageType is optional, but when present it must hold two entries.
						if (cnt != 2) validation.ReportIncorrectNumberOfEntries(2,cnt);
						try 
						{
							mEntryImageType.ValidationContext = ValidationContext;
							for (int i = 0;i < cnt;++i) 
							{
								var itm = value[i];
							}
						}
						finally 
						{
							mEntryImageType.ValidationContext = null;
						}
					}
				}
				validation.Start(EntryCoder.kGrayMap);
				{
					var value = EntryGrayMap;
					if (value != null) 
					{
						var cnt = value.Count;
						// GrayMap and the element arrays below have no fixed length, so only their
						// items are read and no count is reported.
						try 
						{
							mEntryGrayMap.ValidationContext = ValidationContext;
							for (int i = 0;i < cnt;++i) 
							{
								var itm = value[i];
							}
						}
						finally 
						{
							mEntryGrayMap.ValidationContext = null;
						}
					}
				}
				validation.Start(EntryCoder.kTransparency);
				{
					var value = EntryTransparency;
				}
				validation.Start(EntryCoder.kTags);
				{
					var value = EntryTags;
					if (value != null) 
					{
						var cnt = value.Count;
						try 
						{
							mEntryTags.ValidationContext = ValidationContext;
							for (int i = 0;i < cnt;++i) 
							{
								var itm = value[i];
								if (itm != null) itm.Validate(validation);
							}
						}
						finally 
						{
							mEntryTags.ValidationContext = null;
						}
					}
				}
			}
			catch(Exception exception) 
			{
				// An exception from any entry is reported against this element rather than thrown,
				// so the entries after it are not checked in this pass.
				validation.ReportException(this,exception);
			}
			finally
			{
				// Cleared before Finish so that a thrown exception cannot leave a stale validation
				// context on this element.
				ValidationContext = null;
				validation.Finish(this);
			}
		}
		/// <summary>
		/// Clear the contents of the cache maintained for previously accessed elements.
		/// You would normally call this method only if you manually changed an array or
		/// dictionary entry through the Atom interface.
		/// </summary>
		public override void ClearCache()
		{
			// Only the array and element entries are cached. The string, name, number and boolean
			// entries are read from the atom on each access, so they need no reset here.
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
		#endregion
        /// <summary>
        /// Key names for the dictionary entries, plus the accepted ColorType values and the OPI
        /// Type value.
        /// </summary>
        static class EntryCoder
        {
            public const String kType = "Type",
                kF = "F",
                kID = "ID",
                kComments = "Comments",
                kSize = "Size",
                kCropRect = "CropRect",
                kCropFixed = "CropFixed",
                kPosition = "Position",
                kResolution = "Resolution",
                kColorType = "ColorType",
                kDecode = "Decode",
                kMask = "Mask",
                kInterpolate = "Interpolate",
                kColor = "Color",
                kTint = "Tint",
                kOverprint = "Overprint",
                kImageType = "ImageType",
                kGrayMap = "GrayMap",
                kTransparency = "Transparency",
                kTags = "Tags";
            public const String kOPI = "OPI";
        }
    }
}
