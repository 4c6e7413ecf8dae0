using System;
using System.Collections.Generic;
using System.Diagnostics;
using WebAlvetor.ABCpdf14;
using WebAlvetor.ABCpdf14.Atoms;
using WebAlvetor.ABCpdf14.Objects;

namespace WebAlvetor.ABCpdf14.Elements {
#if !MINIBUILD
	#pragma warning disable 1591 // ignore missing XML comments
#endif


	// **************************
    // === Version13OpiElement ===
    // **************************

	public class Version13OpiElement : OpiElement {

		#region Lifetime

		// **************
		// === Lifetime ===
		// **************

		public Version13OpiElement() {

		}


		public Version13OpiElement(Atom atom, IndirectObject host) : this() {

			if (!Assign(atom, host)) {
				throw new ArgumentException(WebAlvetor.ABCpdf14.Globalization.GlobalizationLocal.GetResourceString("OpiInvalidArguments"));
			}
		}


		public Version13OpiElement(IndirectObject obj) : this() {

			if (!Assign(obj)) {
				throw new ArgumentException(WebAlvetor.ABCpdf14.Globalization.GlobalizationLocal.GetResourceString("OpiInvalidArguments"));
			}
		}


		public Version13OpiElement(Element relation, CreationOptions options = CreationOptions.Default) : this() {

			if (options == CreationOptions.Indirect) { Indirect = true; }
			if (options == CreationOptions.Direct) { Indirect = false; }

			Create(relation.Host);
		}


		/// <summary>
		/// Creates a copy of the element.
		/// </summary>
		public override object Clone() {

			return Element.Clone<Version13OpiElement>(this, Indirect);
		}

		#endregion
		#region Required Entries

		internal override void GetRequiredEntries(List<string> entries) {
	
			base.GetRequiredEntries(entries);
			// === Required Element Entries ===
			entries.AddRange(new string[]{"Version","F","Size","CropRect","Position"});
		}
		#endregion
		#region Entry Versions
	
		// ************************
		// === Entry Versions ===
		// ************************

		public override PDFVersion GetEntryVersion(string entry) {

			PDFVersion version = base.GetEntryVersion(entry);
			if (version != PDFVersion.None) { return version;}

			switch (entry) {
 				case "Type": return PDFVersion.PDF10;
				case "Version": return PDFVersion.PDF10;
				case "F": return PDFVersion.PDF10;
				case "ID": return PDFVersion.PDF10;
				case "Comments": return PDFVersion.PDF10;
				case "Size": return PDFVersion.PDF10;
				case "CropRect": return PDFVersion.PDF10;
				case "CropFixed": return PDFVersion.PDF10;
				case "Position": return PDFVersion.PDF10;
				case "Resolution": return PDFVersion.PDF10;
				case "ColorType": return PDFVersion.PDF10;
				case "Color": return PDFVersion.PDF10;
				case "Tint": return PDFVersion.PDF10;
				case "Overprint": return PDFVersion.PDF10;
				case "ImageType": return PDFVersion.PDF10;
				case "GrayMap": return PDFVersion.PDF10;
				case "Transparency": return PDFVersion.PDF10;
				case "Tags": return PDFVersion.PDF10;
			}

			return PDFVersion.None;
		}
		#endregion
		#region Validation

		// ***********************
		// === Validation Code ===
		// ***********************
		
		public override void Validate(Validation validation) {
		
			try {
				if (!validation.Start(this)) { return; }
				base.Validate(validation);

				ValidationContext = validation;

				// === Validate Dictionary Entries ===
				// === Validate Entry 'Type' ===
                validation.Start("Type");
                string entryType = EntryType;
                if (entryType != "OPI" && entryType != null) { validation.ReportIncorrectEntryValue(entryType); }

                // === 'Version' Entry ===
				validation.Start("Version");
				if (EntryVersion == null) { validation.ReportMissingRequiredEntry(); }

				// === 'F' Entry ===
				validation.Start("F");
				FileSpecificationElement entryF = EntryF;
				if (entryF == null) { validation.ReportMissingRequiredEntry(); }
				if (entryF != null) { entryF.Validate(validation); }

				// === 'ID' Entry ===
				validation.Start("ID");
				string entryID = EntryID;

				// === 'Comments' Entry ===
				validation.Start("Comments");
				string entryComments = EntryComments;

				// === 'Size' Entry ===
				validation.Start("Size");
				IList<int> entrySize = EntrySize; 
				if (entrySize == null) { validation.ReportMissingRequiredEntry(); } else {
					int n = entrySize.Count;
					if (n != 2) { validation.ReportIncorrectNumberOfEntries(2, n); }
					try {
						mEntrySize.ValidationContext = ValidationContext;
						for (int i=0; i<n; i++) {
							int value = entrySize[i];
						}
					} finally{ mEntrySize.ValidationContext = null; }
				}

				// === 'CropRect' Entry ===
				validation.Start("CropRect");
				RectangleElement entryCropRect = EntryCropRect;
				if (entryCropRect == null) { validation.ReportMissingRequiredEntry(); }
				if (entryCropRect != null) { entryCropRect.Validate(validation); }

				// === 'CropFixed' Entry ===
				validation.Start("CropFixed");
				IList<double> entryCropFixed = EntryCropFixed; 
				if (entryCropFixed != null) {
					int n = entryCropFixed.Count;
					if (n != 4) { validation.ReportIncorrectNumberOfEntries(4, n); }
					try {
						mEntryCropFixed.ValidationContext = ValidationContext;
						for (int i=0; i<n; i++) {
							double value = entryCropFixed[i];
						}
					} finally{ mEntryCropFixed.ValidationContext = null; }
				}

				// === 'Position' Entry ===
				validation.Start("Position");
				IList<double> entryPosition = EntryPosition; 
				if (entryPosition == null) { validation.ReportMissingRequiredEntry(); } else {
					int n = entryPosition.Count;
					if (n != 8) { validation.ReportIncorrectNumberOfEntries(8, n); }
					try {
						mEntryPosition.ValidationContext = ValidationContext;
						for (int i=0; i<n; i++) {
							double value = entryPosition[i];
						}
					} finally{ mEntryPosition.ValidationContext = null; }
				}

				// === 'Resolution' Entry ===
				validation.Start("Resolution");
				IList<double> entryResolution = EntryResolution; 
				if (entryResolution != null) {
					int n = entryResolution.Count;
					if (n != 2) { validation.ReportIncorrectNumberOfEntries(2, n); }
					try {
						mEntryResolution.ValidationContext = ValidationContext;
						for (int i=0; i<n; i++) {
							double value = entryResolution[i];
						}
					} finally{ mEntryResolution.ValidationContext = null; }
				}

				// === 'ColorType' Entry ===
				validation.Start("ColorType");
				string entryColorType = EntryColorType;
                if (entryColorType != "Process" && entryColorType != "Spot" && entryColorType != "Separation" && entryColorType != null) { validation.ReportIncorrectEntryValue(entryColorType); }

                // === 'Color' Entry ===
				validation.Start("Color");
				ArrayElement<Element> entryColor = EntryColor;
				if (entryColor != null) {
					int n = entryColor.Count;
					try {
						mEntryColor.ValidationContext = ValidationContext;
						for (int i=0; i<n; i++) {
							Element value = entryColor[i];
							if (value != null) { value.Validate(validation); }
						}
					} finally{ mEntryColor.ValidationContext = null; }
				}

				// === 'Tint' Entry ===
				validation.Start("Tint");
				double? entryTint = EntryTint;
                {
                    double? value = entryTint;
                    double minValue;

                    minValue = 0;
                    if (value < minValue) { validation.ReportIncorrectEntryValue(entryTint.ToString()); }
                    minValue = 1;
                    if (value > minValue) { validation.ReportIncorrectEntryValue(entryTint.ToString()); }
                }

                // === 'Overprint' Entry ===
				validation.Start("Overprint");
				bool? entryOverprint = EntryOverprint;

				// === 'ImageType' Entry ===
				validation.Start("ImageType");
				IList<int> entryImageType = EntryImageType; 
				if (entryImageType != null) {
					int n = entryImageType.Count;
					if (n != 2) { validation.ReportIncorrectNumberOfEntries(2, n); }
					try {
						mEntryImageType.ValidationContext = ValidationContext;
						for (int i=0; i<n; i++) {
							int value = entryImageType[i];
						}
					} finally{ mEntryImageType.ValidationContext = null; }
				}

				// === 'GrayMap' Entry ===
				validation.Start("GrayMap");
				IList<int> entryGrayMap = EntryGrayMap; 
				if (entryGrayMap != null) {
					int n = entryGrayMap.Count;
					try {
						mEntryGrayMap.ValidationContext = ValidationContext;
						for (int i=0; i<n; i++) {
							int value = entryGrayMap[i];
						}
					} finally{ mEntryGrayMap.ValidationContext = null; }
				}

				// === 'Transparency' Entry ===
				validation.Start("Transparency");
				bool? entryTransparency = EntryTransparency;

				// === 'Tags' Entry ===
				validation.Start("Tags");
				ArrayElement<Element> entryTags = EntryTags;
				if (entryTags != null) {
					int n = entryTags.Count;
					try {
						mEntryTags.ValidationContext = ValidationContext;
						for (int i=0; i<n; i++) {
							Element value = entryTags[i];
							if (value != null) { value.Validate(validation); }
						}
					} finally{ mEntryTags.ValidationContext = null; }
				}
			}
			catch (Exception exception) {
				validation.ReportException(this, exception);
			} finally {
				ValidationContext = null;
				validation.Finish(this);
			}
		}
		#endregion
		#region Property Entries
	
		// ***************************
		// === Property Entries ===
		// ***************************

		// === 'F' Element Property ===
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected FileSpecificationElement mEntryF;

		// === F Element Interface ===
		public FileSpecificationElement EntryF { 
			get { 
				if (mEntryF == null) { 
					mEntryF = GetElement<FileSpecificationElement>("F", false, (Element.Factory) ElementFactories.FileSpecificationFactory); 
				}
				return mEntryF; 
			} 
			set { mEntryF = SetElement<FileSpecificationElement>("F", false, (Element.Factory) ElementFactories.FileSpecificationFactory, value); }
		}


		/// <summary>
		/// Gets or sets the 'ID' element entry.
		/// </summary>
		public string EntryID { 
			get { return GetString("ID"); } 
			set { SetString("ID", value); }
		}


		/// <summary>
		/// Gets or sets the 'Comments' element entry.
		/// </summary>
		public string EntryComments { 
			get { return GetString("Comments"); } 
			set { SetString("Comments", value); }
		}


		// === 'Size' Element Property ===
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected AtomicArrayElement<int> mEntrySize;

		public IList<int> EntrySize { 
			get { 
				if (mEntrySize == null) { 
					mEntrySize = GetAtomicArrayElement<int>("Size", false, AtomicTypes.Numbers); 
				}
				return mEntrySize; 
			} 
			set { mEntrySize = SetAtomicArrayElement<int>("Size", AtomicTypes.Numbers, mEntrySize, value); }
		}

		// === 'CropRect' Element Property ===
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected RectangleElement mEntryCropRect;

		// === CropRect Element Interface ===
		public RectangleElement EntryCropRect { 
			get { 
				if (mEntryCropRect == null) { 
					mEntryCropRect = GetElement<RectangleElement>("CropRect", false, null); 
				}
				return mEntryCropRect; 
			} 
			set { mEntryCropRect = SetElement<RectangleElement>("CropRect", false, null, value); }
		}


		// === 'CropFixed' Element Property ===
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected AtomicArrayElement<double> mEntryCropFixed;

		public IList<double> EntryCropFixed { 
			get { 
				if (mEntryCropFixed == null) { 
					mEntryCropFixed = GetAtomicArrayElement<double>("CropFixed", false, AtomicTypes.Numbers); 
				}
				return mEntryCropFixed; 
			} 
			set { mEntryCropFixed = SetAtomicArrayElement<double>("CropFixed", AtomicTypes.Numbers, mEntryCropFixed, value); }
		}

		// === 'Position' Element Property ===
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected AtomicArrayElement<double> mEntryPosition;

		public IList<double> EntryPosition { 
			get { 
				if (mEntryPosition == null) { 
					mEntryPosition = GetAtomicArrayElement<double>("Position", false, AtomicTypes.Numbers); 
				}
				return mEntryPosition; 
			} 
			set { mEntryPosition = SetAtomicArrayElement<double>("Position", AtomicTypes.Numbers, mEntryPosition, value); }
		}

		// === 'Resolution' Element Property ===
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected AtomicArrayElement<double> mEntryResolution;

		public IList<double> EntryResolution { 
			get { 
				if (mEntryResolution == null) { 
					mEntryResolution = GetAtomicArrayElement<double>("Resolution", false, AtomicTypes.Numbers); 
				}
				return mEntryResolution; 
			} 
			set { mEntryResolution = SetAtomicArrayElement<double>("Resolution", AtomicTypes.Numbers, mEntryResolution, value); }
		}


		/// <summary>
		/// Gets or sets the 'ColorType' element entry.
		/// </summary>
		public string EntryColorType { 
			get { return GetName("ColorType"); } 
			set { SetName("ColorType", value); }
		}


		// === 'Color' Element Property ===
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected ArrayElement<Element> mEntryColor;

		public ArrayElement<Element> EntryColor { 
			get { 
				if (mEntryColor == null) { 
					mEntryColor = GetArrayElement<Element>("Color", false, false, false, (Element.Factory) ElementFactories.AutodetectFactory);  
				}
				return mEntryColor; 
			} 
			set { mEntryColor = SetArrayElement<Element>("Color", false, false, false, (Element.Factory) ElementFactories.AutodetectFactory, value); }
		}


		/// <summary>
		/// Gets or sets the 'Tint' element entry.
		/// </summary>
		public double? EntryTint { 
			get { return GetReal("Tint"); } 
			set { SetReal("Tint", value); }
		}


		/// <summary>
		/// Gets or sets the 'Overprint' element entry.
		/// </summary>
		public bool? EntryOverprint { 
			get { return GetBool("Overprint"); } 
			set { SetBool("Overprint", value); }
		}


		// === 'ImageType' Element Property ===
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected AtomicArrayElement<int> mEntryImageType;

		public IList<int> EntryImageType { 
			get { 
				if (mEntryImageType == null) { 
					mEntryImageType = GetAtomicArrayElement<int>("ImageType", false, AtomicTypes.Numbers); 
				}
				return mEntryImageType; 
			} 
			set { mEntryImageType = SetAtomicArrayElement<int>("ImageType", AtomicTypes.Numbers, mEntryImageType, value); }
		}

		// === 'GrayMap' Element Property ===
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected AtomicArrayElement<int> mEntryGrayMap;

		public IList<int> EntryGrayMap { 
			get { 
				if (mEntryGrayMap == null) { 
					mEntryGrayMap = GetAtomicArrayElement<int>("GrayMap", false, AtomicTypes.Numbers); 
				}
				return mEntryGrayMap; 
			} 
			set { mEntryGrayMap = SetAtomicArrayElement<int>("GrayMap", AtomicTypes.Numbers, mEntryGrayMap, value); }
		}


		/// <summary>
		/// Gets or sets the 'Transparency' element entry.
		/// </summary>
		public bool? EntryTransparency { 
			get { return GetBool("Transparency"); } 
			set { SetBool("Transparency", value); }
		}


		// === 'Tags' Element Property ===
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected ArrayElement<Element> mEntryTags;

		public ArrayElement<Element> EntryTags { 
			get { 
				if (mEntryTags == null) { 
					mEntryTags = GetArrayElement<Element>("Tags", false, false, false, (Element.Factory) ElementFactories.AutodetectFactory);  
				}
				return mEntryTags; 
			} 
			set { mEntryTags = SetArrayElement<Element>("Tags", false, false, false, (Element.Factory) ElementFactories.AutodetectFactory, value); }
		}
		#endregion
		#region Properties

		// ***********************
		// === Public Methods ===
		// ***********************
		public override void ClearCache() {

			base.ClearCache();

			// ***********************
			// === Clear Elements ===
			// ***********************
			mEntryCropFixed = null;
			mEntryCropRect = null;
			mEntryF = null;
			mEntryGrayMap = null;
			mEntryPosition = null;
			mEntryResolution = null;
			mEntrySize = null;
			mEntryTags = null;
			mEntryColor = null;
			mEntryImageType = null;
		}
		#endregion
	}
}
