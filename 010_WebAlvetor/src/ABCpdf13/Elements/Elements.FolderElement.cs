using System;
using System.Collections.Generic;
using WebAlvetor.ABCpdf13.Atoms;
using WebAlvetor.ABCpdf13.Objects;

namespace WebAlvetor.ABCpdf13.Elements
{
	///<summary>Collect items in media and folder trees.</summary>
	///<remarks>
	/// <list type="bullet">
	///		<item>Publicly derived from <see cref="Element" />.</item>
	///		<item>See PDF 32000-1:2008 - 12.3.5 (Navigators).</item>
	///	</list>
	///	<para>It is possible to get unfragmented ElementParser data back by setting static
	/// <see cref="ElementParser.ReconstitutableElements" /> to false before parsing
	/// the PDF.</para>
	///</remarks>
	/// <seealso cref="Element" />
	public class FolderElement : Element
	{
		[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
		protected FolderElement mEntryParent = null;
		[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
		protected FolderElement mEntryChild = null;
		[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
		protected FolderElement mEntryNext = null;
		[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
		protected CollectionItemElement mEntryCI = null;
		[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
		protected ImageXObjectElement mEntryThumb = null;
		[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
		protected AtomicArrayElement<double> mEntryFree = null;

		///<summary>Initializes a new instance of the <see cref="FolderElement" /> class.</summary>
		public FolderElement()
		{
			// Folders default to indirect objects. The relation constructor can still override
			// this with CreationOptions.Direct.
			Indirect = true;
		}

		///<summary>Initializes a new instance of the <see cref="FolderElement" /> class.</summary>
		/// <param name="atom">The parsed <see cref="Atom" /> to be wrapped.</param>
		/// <param name="host">The containing <see cref="IndirectObject" />.</param>
		/// <exception cref="System.ArgumentException">The <see cref="Atom" /> cannot be wrapped (typically, incorrect
		/// <see cref="DictAtom.Dictionary" />).</exception>
		public FolderElement( Atom atom, IndirectObject host ) : this()
		{
			if ( !Assign( atom, host ) ) throw new ArgumentException( "Atom is not suitable for this element class." );
		}

		///<summary>Initializes a new instance of the <see cref="FolderElement" /> class.</summary>
		/// <param name="obj">An existing indirect <see cref="IndirectObject">object</see> that
		/// contains a suitable <see cref="DictAtom.Dictionary" />.</param>
		/// <exception cref="System.ArgumentException">The <see cref="IndirectObject" /> cannot be wrapped (typically,
		/// incorrect <see cref="DictAtom.Dictionary" />).</exception>
		public FolderElement( IndirectObject obj ) : this()
		{
			if ( !Assign( obj ) ) throw new ArgumentException( "Object is not suitable for this element class." );
		}

		///<summary>Initializes a new instance of the <see cref="FolderElement" /> class.</summary>
		/// <param name="relation">An existing relation element, which will be used to
		/// identify the file that will receive the new object.</param>
		/// <param name="options">A <see cref="CreationOptions" /> that controls whether
		/// the new object will be indirect.</param>
		public FolderElement( Element relation, CreationOptions options = CreationOptions.Default ) : this()
		{
			if ( options == CreationOptions.Indirect ) Indirect = true;
			// Default leaves the indirect setting from the parameterless constructor in place, so
			// folders are created indirect unless Direct is requested.
			if ( options == CreationOptions.Direct ) Indirect = false;
			Create( relation.Host );
		}

		///<summary><para>Associates a previously parsed <see cref="Atom" />, which must
		/// be a <see cref="DictAtom" />, to a new empty <see cref="FolderElement" />.</para>
		///<para>If successful, the <see cref="FolderElement"/> encapsulates and owns the
		/// <see cref="Atom" /> and discards all previous state; otherwise the object is unchanged.</para>
		///<para>To be successful, the <see cref="Atom" /> must be a <see cref="DictAtom" />.</para></summary>
		/// <param name="atom">An existing <see cref="Atom" />.</param>
		/// <param name="host">The containing <see cref="IndirectObject" />.</param>
		/// <returns><see langword="true" /> if successful; otherwise <see langword="false" />.</returns>
		public override bool Assign( Atom atom, IndirectObject host )
		{
			// The DictAtom check runs on the Atom the base call stored. A non-dictionary atom
			// therefore makes the constructor that wraps an atom throw.
			return ( base.Assign( atom, host ) && ( Atom is DictAtom ) );
		}

		///<summary>Creates a shallow copy of this object.</summary>
		/// <returns>A copy of this object of the correct concrete class.</returns>
		public override object Clone()
		{
			return Clone<FolderElement>( this, Indirect );
		}

		internal override void GetRequiredEntries( List<string> entries )
		{
			base.GetRequiredEntries (entries);
	
			// Adds the folder's mandatory keys after those the base type requires. The order of
			// this list matches nothing in Validate.
			entries.AddRange(new string[] { "ID", "Name", "Parent", "Child", "Next" });
		}

		///<summary>Returns the PDF version at which an entry is to be used.</summary>
		/// <param name="entry">An entry's name string.</param>
		/// <returns>A value of <see cref="PDFVersion" /> that represents the correct version of the PDF specification
		/// at which the identified entry is used; otherwise <see cref="PDFVersion.NotFound" />.</returns>
		public override PDFVersion GetEntryVersion( string entry )
		{
			PDFVersion version = base.GetEntryVersion (entry);
			// A version known to the base type takes precedence. Every folder entry in the table
			// below maps to the same extension level.
			if ( version != PDFVersion.NotFound ) return version;
			switch ( entry )
			{
				case "Next": return PDFVersion.PDF17Extension3; // specification does not give an explicit version for this entry
				case "ID": return PDFVersion.PDF17Extension3; // specification does not give an explicit version for this entry
				case "Free": return PDFVersion.PDF17Extension3; // specification does not give an explicit version for this entry
				case "Child": return PDFVersion.PDF17Extension3; // specification does not give an explicit version for this entry
				case "Type": return PDFVersion.PDF17Extension3; // specification does not give an explicit version for this entry
				case "Desc": return PDFVersion.PDF17Extension3; // specification does not give an explicit version for this entry
				case "CI": return PDFVersion.PDF17Extension3; // specification does not give an explicit version for this entry
				case "Thumb": return PDFVersion.PDF17Extension3; // specification does not give an explicit version for this entry
				case "CreationDate": return PDFVersion.PDF17Extension3; // specification does not give an explicit version for this entry
				case "ModDate": return PDFVersion.PDF17Extension3; // specification does not give an explicit version for this entry
				case "Name": return PDFVersion.PDF17Extension3; // specification does not give an explicit version for this entry
				case "Parent": return PDFVersion.PDF17Extension3; // specification does not give an explicit version for this entry
			}
			return version;
		}

		///<summary>Verifies that a <see cref="FolderElement" />.</summary>
		/// <param name="validation">A <see cref="Validation" /> reference to manage the validation.</param>
		public override void Validate( Validation validation )
		{
			try
			{
				// Returning here still runs the finally block, so Finish is always paired with the
				// Start call.
				if ( !validation.Start( this ) ) return;
				//--- Begin Generated Code - 2025/10/20 09:37:21 ----

				int i;

				base.Validate(validation);
				ValidationContext = validation;

				//entry: Type
				validation.Start( "Type" );
				string tmpEntryType = EntryType;
				// A missing Type is accepted. Only a present value other than Folder is reported.
				if ( tmpEntryType != "Folder" && tmpEntryType != null ) validation.ReportIncorrectEntryValue( tmpEntryType );
				
				//entry: ID
				validation.Start( "ID" );
				Nullable<int> tmpEntryID = EntryID;
				// ReportMissingRequiredEntry applies to ID, Name, Parent, Child and Next in
				// GetRequiredEntries, but this method reports absence only for ID and Name.
				if ( !tmpEntryID.HasValue ) validation.ReportMissingRequiredEntry();
				// A missing ID counts as zero here, so an absent entry gives only the
				// missing-entry report and not an extra bad-value report.
				int temp = tmpEntryID ?? 0;
				// The report uses the original nullable value, which is always present at this
				// point because temp can only be negative if ID was set.
				if ( temp < 0 ) validation.ReportIncorrectEntryValue( tmpEntryID.ToString() );
				
				//entry: Name
				validation.Start( "Name" );
				string tmpEntryName = EntryName;
				// Only absence is reported. An empty name passes.
				if ( tmpEntryName == null ) validation.ReportMissingRequiredEntry();

				//entry: Parent
				validation.Start( "Parent" );
				FolderElement tmpEntryParent = EntryParent;
				if ( tmpEntryParent != null )
				{
					// Parent, Child and Next must be indirect references. An embedded dictionary
					// is reported, but it is still validated below.
					if ( tmpEntryParent.Ref == null && ValidationContext != null ) ValidationContext.ReportNotIndirectObject();
					// Validation recurses into Parent, Child and Next. Start( this ) in each
					// nested call is what can cut off repeated visits in a tree that links back on
					// itself.
					tmpEntryParent.Validate( validation );
				}
				
				//entry: Child
				validation.Start( "Child" );
				FolderElement tmpEntryChild = EntryChild;
				if ( tmpEntryChild != null )
				{
					// A null ValidationContext would skip this report. It is set above, before any
					// entry check runs.
					if ( tmpEntryChild.Ref == null && ValidationContext != null ) ValidationContext.ReportNotIndirectObject();
					tmpEntryChild.Validate( validation );
				}
				
				//entry: Next
				validation.Start( "Next" );
				FolderElement tmpEntryNext = EntryNext;
				if ( tmpEntryNext != null )
				{
					if ( tmpEntryNext.Ref == null && ValidationContext != null ) ValidationContext.ReportNotIndirectObject();
					tmpEntryNext.Validate( validation );
				}
				
				//entry: CI
				validation.Start( "CI" );
				CollectionItemElement tmpEntryCI = EntryCI;
				if ( tmpEntryCI != null )
				{
					// CI is validated without an indirect check, because its getter and setter
					// pass false where the folder links pass true.
					tmpEntryCI.Validate( validation );
				}
				
				//entry: Desc
				validation.Start( "Desc" );
				_ = EntryDesc; // not supported
				
				//entry: CreationDate
				validation.Start( "CreationDate" );
				_ = EntryCreationDate; // not supported
				
				//entry: ModDate
				validation.Start( "ModDate" );
				_ = EntryModDate; // not supported
				
				//entry: Thumb
				validation.Start( "Thumb" );
				ImageXObjectElement tmpEntryThumb = EntryThumb;
				if ( tmpEntryThumb != null )
				{
					// Thumb must be an indirect reference, the same rule as for the folder links.
					if ( tmpEntryThumb.Ref == null && ValidationContext != null ) ValidationContext.ReportNotIndirectObject();
					tmpEntryThumb.Validate( validation );
				}
				
				//entry: Free
				validation.Start( "Free" );
				IList<double> tmpEntryFree = EntryFree;
				if ( tmpEntryFree != null )
				{
					int count = tmpEntryFree.Count;
					try
					{
						// The cached mEntryFree is used because EntryFree filled it when it
						// returned non-null. The finally block clears its context even if an
						// element read throws.
						mEntryFree.ValidationContext = ValidationContext;
						for ( i = 0 ; i < count ; i++ )
						{
							_ = tmpEntryFree[ i ]; // not supported
						}
					}
					finally
					{
						mEntryFree.ValidationContext = null;
					}
				}
				//--- End Generated Code ------------------------
			}
			catch ( Exception e )
			{
				// Any exception is turned into a report on this folder, so one bad linked folder
				// does not abort validation of the rest.
				validation.ReportException( this, e );
			}
			finally
			{
				// The context is cleared before Finish so that it does not outlive this call.
				ValidationContext = null;
				validation.Finish( this );
			}
		}

		//--- Begin Generated Code - 2025/10/20 09:35:27 ----
		
		///<summary>Get or set the <see cref="FolderElement" />'s value for PDF entry <c>Type</c> with a <see cref="ElementType" /> of <c>Name</c>.</summary>
		///<value><para>For <see cref="StringAtom">value</see> values, a <see cref="string" /> containing the value.</para>
		///<para>For <see cref="ElementAtom">reference</see> values:</para>
		///<para>On get, a <see cref="string" /> containing the value. </para>
		///<para>On set, an element of <see cref="string" />, or <see langword="null" /> to remove the entry.</para>
		///<para>For embedded <see cref="ArrayAtom">array</see> values, an array containing the values.</para>
		///<para>For embedded <see cref="DictAtom">dictionary</see> values, <see langword="null" /> to remove the entry.</para></value>
		public string EntryType
		{
			get
			{
				return GetName( "Type" );
			}
			set
			{
				SetName( "Type", value );
			}
		}
		
		///<summary>Get or set the <see cref="FolderElement" />'s value for PDF entry <c>ID</c> with a <see cref="ElementType" /> of <c>Integer</c>.</summary>
		///<value><para>For <see cref="StringAtom">value</see> values, a <see cref="Nullable"/> of <see cref="int"/> containing the value.</para>
		///<para>For <see cref="ElementAtom">reference</see> values:</para>
		///<para>On get, a <see cref="Nullable"/> of <see cref="int"/> containing the value.</para>
		///<para>On set, an element of <see cref="Nullable"/> of <see cref="int"/>, or <see langword="null" /> to remove the entry.</para>
		///<para>For embedded <see cref="ArrayAtom">array</see> and <see cref="DictAtom">dictionary</see> values, <see langword="null" /> to remove the entry.</para>
		///<para><c>Required Entry</c> - Indicates that the entry is normally required and will throw an exception on validation failure.</para></value>
		public Nullable<int> EntryID
		{
			get
			{
				return GetNum( "ID" );
			}
			set
			{
				SetNum( "ID", value );
			}
		}
		
		///<summary>Get or set the <see cref="FolderElement" />'s value for PDF entry <c>Name</c> with a <see cref="ElementType" /> of <c>Text</c>.</summary>
		///<value><para>For <see cref="StringAtom">value</see> values, a <see cref="string" /> containing the value.</para>
		///<para>For <see cref="ElementAtom">reference</see> values:</para>
		///<para>On get, a <see cref="string" /> containing the value. </para>
		///<para>On set, an element of <see cref="string" />, or <see langword="null" /> to remove the entry.</para>
		///<para>For embedded <see cref="ArrayAtom">array</see> and <see cref="DictAtom">dictionary</see> values, <see langword="null" /> to remove the entry.</para>
		///<para><c>Required Entry</c> - Indicates that the entry is normally required and will throw an exception on validation failure.</para></value>
		public string EntryName
		{
			get
			{
				return GetString( "Name" );
			}
			set
			{
				SetString( "Name", value );
			}
		}
		
		///<summary>Get or set the <see cref="FolderElement" />'s value for PDF entry <c>Parent</c> with a <see cref="ElementType" /> of <c><see cref="FolderElement" /></c>.</summary>
		///<value><para>For embedded <see cref="ArrayAtom">array</see> values, an array containing the values.</para>
		///<para>On set, an element of <see cref="FolderElement" />, or <see langword="null" /> to remove the entry.</para>
		///<para><c>Required Entry</c> - Indicates that the entry is normally required and will throw an exception on validation failure.</para></value>
		public FolderElement EntryParent
		{
			get
			{
				// The second argument is true for Parent, Child, Next and Thumb, and false for CI,
				// matching which entries Validate expects to be indirect.
				if ( mEntryParent == null ) mEntryParent = GetElement<FolderElement>( "Parent", true );
				return mEntryParent;
			}
			set
			{
				// The stored wrapper is whatever SetElement returns, so a null value clears both
				// the entry and the cache.
				mEntryParent = SetElement<FolderElement>( "Parent", true, null, value );
			}
		}
		
		///<summary>Get or set the <see cref="FolderElement" />'s value for PDF entry <c>Child</c> with a <see cref="ElementType" /> of <c><see cref="FolderElement" /></c>.</summary>
		///<value><para>For embedded <see cref="ArrayAtom">array</see> values, an array containing the values.</para>
		///<para>On set, an element of <see cref="FolderElement" />, or <see langword="null" /> to remove the entry.</para>
		///<para><c>Required Entry</c> - Indicates that the entry is normally required and will throw an exception on validation failure.</para></value>
		public FolderElement EntryChild
		{
			get
			{
				if ( mEntryChild == null ) mEntryChild = GetElement<FolderElement>( "Child", true );
				return mEntryChild;
			}
			set
			{
				mEntryChild = SetElement<FolderElement>( "Child", true, null, value );
			}
		}
		
		///<summary>Get or set the <see cref="FolderElement" />'s value for PDF entry <c>Next</c> with a <see cref="ElementType" /> of <c><see cref="FolderElement" /></c>.</summary>
		///<value><para>For embedded <see cref="ArrayAtom">array</see> values, an array containing the values.</para>
		///<para>On set, an element of <see cref="FolderElement" />, or <see langword="null" /> to remove the entry.</para>
		///<para><c>Required Entry</c> - Indicates that the entry is normally required and will throw an exception on validation failure.</para></value>
		public FolderElement EntryNext
		{
			get
			{
				if ( mEntryNext == null ) mEntryNext = GetElement<FolderElement>( "Next", true );
				return mEntryNext;
			}
			set
			{
				mEntryNext = SetElement<FolderElement>( "Next", true, null, value );
			}
		}
		
		///<summary>Get or set the <see cref="FolderElement" />'s value for PDF entry <c>CI</c> with a <see cref="ElementType" /> of <c><see cref="CollectionItemElement" /></c>.</summary>
		///<value><para>For embedded <see cref="ArrayAtom">array</see> values, an array containing the values.</para>
		///<para>On set, an element of <see cref="CollectionItemElement" />, or <see langword="null" /> to remove the entry.</para></value>
		public CollectionItemElement EntryCI
		{
			get
			{
				if ( mEntryCI == null ) mEntryCI = GetElement<CollectionItemElement>( "CI", false );
				return mEntryCI;
			}
			set
			{
				mEntryCI = SetElement<CollectionItemElement>( "CI", false, null, value );
			}
		}
		
		///<summary>Get or set the <see cref="FolderElement" />'s value for PDF entry <c>Desc</c> with a <see cref="ElementType" /> of <c>Text</c>.</summary>
		///<value><para>For <see cref="StringAtom">value</see> values, a <see cref="string" /> containing the value.</para>
		///<para>For <see cref="ElementAtom">reference</see> values:</para>
		///<para>On get, a <see cref="string" /> containing the value. </para>
		///<para>On set, an element of <see cref="string" />, or <see langword="null" /> to remove the entry.</para>
		///<para>For embedded <see cref="ArrayAtom">array</see> and <see cref="DictAtom">dictionary</see> values, <see langword="null" /> to remove the entry.</para></value>
		public string EntryDesc
		{
			get
			{
				return GetString( "Desc" );
			}
			set
			{
				SetString( "Desc", value );
			}
		}
		
		///<summary>Get or set the <see cref="FolderElement" />'s value for PDF entry <c>CreationDate</c> with a <see cref="ElementType" /> of <c>Date</c>.</summary>
		///<value><para>For <see cref="StringAtom">value</see> values, a <see cref="string"/> containing the value.</para>
		///<para>For <see cref="ElementAtom">reference</see> values:</para>
		///<para>On get, a <see cref="string"/> containing the value.</para>
		///<para>On set, an element of <see cref="string"/>, or <see langword="null" /> to remove the entry.</para>
		///<para>For embedded <see cref="ArrayAtom">array</see> and <see cref="DictAtom">dictionary</see> values, <see langword="null" /> to remove the entry.</para></value>
		public string EntryCreationDate
		{
			get
			{
				return GetString( "CreationDate" );
			}
			set
			{
				SetString( "CreationDate", value );
			}
		}
		
		///<summary>Get or set the <see cref="FolderElement" />'s value for PDF entry <c>ModDate</c> with a <see cref="ElementType" /> of <c>Date</c>.</summary>
		///<value><para>For <see cref="StringAtom">value</see> values, a <see cref="string"/> containing the value.</para>
		///<para>For <see cref="ElementAtom">reference</see> values:</para>
		///<para>On get, a <see cref="string"/> containing the value.</para>
		///<para>On set, an element of <see cref="string"/>, or <see langword="null" /> to remove the entry.</para>
		///<para>For embedded <see cref="ArrayAtom">array</see> and <see cref="DictAtom">dictionary</see> values, <see langword="null" /> to remove the entry.</para></value>
		public string EntryModDate
		{
			get
			{
				return GetString( "ModDate" );
			}
			set
			{
				SetString( "ModDate", value );
			}
		}
		
		///<summary>Get or set the <see cref="FolderElement" />'s value for PDF entry <c>Thumb</c> with a <see cref="ElementType" /> of <c><see cref="ImageXObjectElement" /></c>.</summary>
		///<value><para>For embedded <see cref="ArrayAtom">array</see> values, an array containing the values.</para>
		///<para>On set, an element of <see cref="ImageXObjectElement" />, or <see langword="null" /> to remove the entry.</para></value>
		public ImageXObjectElement EntryThumb
		{
			get
			{
				if ( mEntryThumb == null ) mEntryThumb = GetElement<ImageXObjectElement>( "Thumb", true );
				return mEntryThumb;
			}
			set
			{
				mEntryThumb = SetElement<ImageXObjectElement>( "Thumb", true, null, value );
			}
		}
		
		///<summary>Get or set the <see cref="FolderElement" />'s value for PDF entry <c>Free</c> with a <see cref="ElementType" /> of <c>NumberArray</c>.</summary>
		///<value><para>For <see cref="StringAtom">value</see> and embedded <see cref="ArrayAtom">array</see> values:</para>
		///<para>On get, an array containing the values.</para>
		///<para>On set, an array of element types <see cref="double" />, or <see langword="null" /> to remove the entry.</para>
		///<para>For <see cref="ElementAtom">reference</see> values:</para>
		///<para>On get, an array containing the values.</para>
		///<para>On set, a fixed array of <see cref="double" />, or <see langword="null" /> to remove the entry.</para>
		///<para>For embedded <see cref="DictAtom">dictionary</see> values, <see langword="null" /> to remove the entry.</para></value>
		public IList<double> EntryFree
		{ 
			get
			{
				if ( mEntryFree == null ) mEntryFree = GetAtomicArrayElement<double>( "Free", false, AtomicTypes.Numbers );
				return mEntryFree;
			}
			set
			{
				mEntryFree = SetAtomicArrayElement<double>( "Free", AtomicTypes.Numbers, mEntryFree, value );
			}
		}
		//--- End Generated Code ------------------------
		///<summary>Clears all cached data.</summary>
		public override void ClearCache()
		{
			base.ClearCache();
			//--- Begin Generated Code - 2025/10/20 09:35:27 ----
			mEntryParent = null;
			mEntryChild = null;
			mEntryNext = null;
			mEntryCI = null;
			mEntryThumb = null;
			mEntryFree = null;
			//----------------------------------------------
		}
	}
}
