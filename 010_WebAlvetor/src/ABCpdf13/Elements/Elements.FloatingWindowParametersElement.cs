using System;
using System.Collections.Generic;
using WebAlvetor.ABCpdf13.Atoms;
using WebAlvetor.ABCpdf13.Objects;

namespace WebAlvetor.ABCpdf13.Elements
{
	///<summary>Floating window parameters.</summary>
	///<remarks>
	/// <list type="bullet">
	///		<item>Publicly derived from <see cref="Element" />.</item>
	///		<item>See PDF 32000-1:2008 - 12.3.3 (Floating Windows).</item>
	///	</list>
	///	<para>It is possible to get unfragmented ElementParser data back by setting static
	/// <see cref="ElementParser.ReconstitutableElements" /> to false before parsing
	/// the PDF.</para>
	///</remarks>
	/// <seealso cref="Element" />
	public class FloatingWindowParametersElement : Element
	{
		[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
		protected AtomicArrayElement<int> mEntryD = null;
		[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
		protected AtomicArrayElement<string> mEntryTT = null;

		///<summary>Initializes a new instance of the <see cref="FloatingWindowParametersElement" /> class.</summary>
		public FloatingWindowParametersElement()
		{}

		///<summary>Initializes a new instance of the <see cref="FloatingWindowParametersElement" /> class.</summary>
		/// <param name="atom">The parsed <see cref="Atom" /> to be wrapped.</param>
		/// <param name="host">The containing <see cref="IndirectObject" />.</param>
		/// <exception cref="System.ArgumentException">The <see cref="Atom" /> cannot be wrapped (typically, incorrect
		/// <see cref="DictAtom.Dictionary" />).</exception>
		public FloatingWindowParametersElement( Atom atom, IndirectObject host ) : this()
		{
			if ( !Assign( atom, host ) ) throw new ArgumentException( "Atom is not suitable for this element class." );
		}

		///<summary>Initializes a new instance of the <see cref="FloatingWindowParametersElement" /> class.</summary>
		/// <param name="obj">An existing indirect <see cref="IndirectObject">object</see> that
		/// contains a suitable <see cref="DictAtom.Dictionary" />.</param>
		/// <exception cref="System.ArgumentException">The <see cref="IndirectObject" /> cannot be wrapped (typically,
		/// incorrect <see cref="DictAtom.Dictionary" />).</exception>
		public FloatingWindowParametersElement( IndirectObject obj ) : this()
		{
			if ( !Assign( obj ) ) throw new ArgumentException( "Object is not suitable for this element class." );
		}

		///<summary>Initializes a new instance of the <see cref="FloatingWindowParametersElement" /> class.</summary>
		/// <param name="relation">An existing relation element, which will be used to
		/// identify the file that will receive the new object.</param>
		/// <param name="options">A <see cref="CreationOptions" /> that controls whether
		/// the new object will be indirect.</param>
		public FloatingWindowParametersElement( Element relation, CreationOptions options = CreationOptions.Default ) : this()
		{
			// Default leaves Indirect at the value set by the parameterless constructor. Only an
			// explicit option overrides it.
			if ( options == CreationOptions.Indirect ) Indirect = true;
			if ( options == CreationOptions.Direct ) Indirect = false;
			Create( relation.Host );
		}

		///<summary><para>Associates a previously parsed <see cref="Atom" />, which must
		/// be a <see cref="DictAtom" />, to a new empty <see cref="FloatingWindowParametersElement" />.</para>
		///<para>If successful, the <see cref="FloatingWindowParametersElement"/> encapsulates and owns the
		/// <see cref="Atom" /> and discards all previous state; otherwise the object is unchanged.</para>
		///<para>To be successful, the <see cref="Atom" /> must be a <see cref="DictAtom" />.</para></summary>
		/// <param name="atom">An existing <see cref="Atom" />.</param>
		/// <param name="host">The containing <see cref="IndirectObject" />.</param>
		/// <returns><see langword="true" /> if successful; otherwise <see langword="false" />.</returns>
		public override bool Assign( Atom atom, IndirectObject host )
		{
			// The base assignment runs first, and the DictAtom check is made on the Atom it
			// stored. A non-dictionary atom therefore makes this return false after the base call.
			return ( base.Assign( atom, host ) && ( Atom is DictAtom ) );
		}

		///<summary>Creates a shallow copy of this object.</summary>
		/// <returns>A copy of this object of the correct concrete class.</returns>
		public override object Clone()
		{
			return Clone<FloatingWindowParametersElement>( this, Indirect );
		}

		/// <summary>
		/// Adds this dictionary's mandatory keys after those the base type requires. D is the only
		/// required entry here.
		/// </summary>
		internal override void GetRequiredEntries( List<string> entries )
		{
			base.GetRequiredEntries (entries);
	
			entries.AddRange(new string[] { "D" });
		}

		///<summary>Returns the PDF version at which an entry is to be used.</summary>
		/// <param name="entry">An entry's name string.</param>
		/// <returns>A value of <see cref="PDFVersion" /> that represents the correct version of the PDF specification
		/// at which the identified entry is used; otherwise <see cref="PDFVersion.NotFound" />.</returns>
		public override PDFVersion GetEntryVersion( string entry )
		{
			// A version known to the base type takes precedence over the table below.
			PDFVersion version = base.GetEntryVersion (entry);
			if ( version != PDFVersion.NotFound ) return version;
			switch ( entry )
			{
				case "D": return PDFVersion.PDF10; // specification does not give an explicit version for this entry
				case "T": return PDFVersion.PDF10; // specification does not give an explicit version for this entry
				case "O": return PDFVersion.PDF10; // specification does not give an explicit version for this entry
				case "P": return PDFVersion.PDF10; // specification does not give an explicit version for this entry
				case "R": return PDFVersion.PDF10; // specification does not give an explicit version for this entry
				case "TT": return PDFVersion.PDF10; // specification does not give an explicit version for this entry
				case "Type": return PDFVersion.PDF10; // specification does not give an explicit version for this entry
				case "UC": return PDFVersion.PDF10; // specification does not give an explicit version for this entry
				case "RT": return PDFVersion.PDF10; // specification does not give an explicit version for this entry
			}
			return version;
		}

		///<summary>Verifies that a <see cref="FloatingWindowParametersElement" />.</summary>
		/// <param name="validation">A <see cref="Validation" /> reference to manage the validation.</param>
		public override void Validate( Validation validation )
		{
			try
			{
				// Returning here still runs the finally block, so Finish is called even when Start
				// declines this element.
				if ( !validation.Start( this ) ) return;
				//--- Begin Generated Code - 2025/10/20 09:37:21 ----
				base.Validate(validation);
				// This is set after the base validation, so only the entry checks below see this
				// validation as the context.
				ValidationContext = validation;

				//entry: Type
				validation.Start( "Type" );
				string tmpEntryType = EntryType;
				// A missing Type is accepted, because the entry is optional. Only a present value
				// other than FWParams is reported.
				if ( tmpEntryType != "FWParams" && tmpEntryType != null ) validation.ReportIncorrectEntryValue( tmpEntryType );
				
				//entry: D
				validation.Start( "D" );
				IList<int> tmpEntryD = EntryD;
				// A missing D is reported, and the size and sign checks are then skipped because
				// there are no elements to inspect.
				if ( tmpEntryD == null ) validation.ReportMissingRequiredEntry();
				if ( tmpEntryD != null )
				{
					int count = tmpEntryD.Count;
					if ( count != 2 ) validation.ReportIncorrectNumberOfEntries( 2, count );
					try
					{
						// The array wrapper gets the element's validation context only for the
						// duration of the loop. The finally block clears it again, even if an
						// element read throws.
						mEntryD.ValidationContext = ValidationContext;
						for ( int i = 0 ; i < count ; i++ )
						{
							int temp = tmpEntryD[ i ];
							// Each negative element is reported on its own, so an array holding
							// two negative numbers produces two reports.
							if ( temp < 0 ) validation.ReportIncorrectEntryValue( temp.ToString() );
						}
					}
					finally
					{
						mEntryD.ValidationContext = null;
					}
				}
				
				//entry: RT
				validation.Start( "RT" );
				// The getter is still called so that reading RT runs under the entry's Start
				// scope, but its value is not checked.
				_ = EntryRT; // not supported
				
				//entry: P
				validation.Start( "P" );
				_ = EntryP; // not supported
				
				//entry: O
				validation.Start( "O" );
				_ = EntryO; // not supported
				
				//entry: T
				validation.Start( "T" );
				_ = EntryT; // not supported
				
				//entry: UC
				validation.Start( "UC" );
				_ = EntryUC; // not supported
				
				//entry: R
				validation.Start( "R" );
				_ = EntryR; // not supported
				
				//entry: TT
				validation.Start( "TT" );
				IList<string> tmpEntryTT = EntryTT;
				// TT is optional, so a missing array produces no report.
				if ( tmpEntryTT != null )
				{
					int count = tmpEntryTT.Count;
					try
					{
						// This uses the cached mEntryTT field rather than the local copy. It
						// relies on the EntryTT getter above having filled that field when it
						// returned non-null.
						mEntryTT.ValidationContext = ValidationContext;
						for ( int i = 0 ; i < count ; i++ )
						{
							_ = tmpEntryTT[ i ]; // not supported
						}
					}
					finally
					{
						mEntryTT.ValidationContext = null;
					}
				}
				//--- End Generated Code ------------------------
			}
			catch ( Exception e )
			{
				// Any exception raised while validating is turned into a report instead of being
				// propagated, so the caller's validation run continues.
				validation.ReportException( this, e );
			}
			finally
			{
				// The context is cleared before Finish so that nothing outside Validate keeps a
				// reference to this run.
				ValidationContext = null;
				validation.Finish( this );
			}
		}

		//--- Begin Generated Code - 2025/10/20 09:35:27 ----
		
		///<summary>Get or set the <see cref="FloatingWindowParametersElement" />'s value for PDF entry <c>Type</c> with a <see cref="ElementType" /> of <c>Name</c>.</summary>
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
		
		///<summary>Get or set the <see cref="FloatingWindowParametersElement" />'s value for PDF entry <c>D</c> with a <see cref="ElementType" /> of <c>NumberArray</c>.</summary>
		///<value><para>For <see cref="StringAtom">value</see> and embedded <see cref="ArrayAtom">array</see> values:</para>
		///<para>On get, an array containing the values.</para>
		///<para>On set, an array of element types <see cref="int" />, or <see langword="null" /> to remove the entry.</para>
		///<para>For <see cref="ElementAtom">reference</see> values:</para>
		///<para>On get, an array containing the values.</para>
		///<para>On set, a fixed array of <see cref="int" />, or <see langword="null" /> to remove the entry.</para>
		///<para>For embedded <see cref="DictAtom">dictionary</see> values, <see langword="null" /> to remove the entry.</para>
		///<para><c>Required Entry</c> - Indicates that the entry is normally required and will throw an exception on validation failure.</para></value>
		public IList<int> EntryD
		{ 
			get
			{
				// The array wrapper is created on the first read and cached. ClearCache drops it
				// so that the next read rebuilds it from the dictionary.
				if ( mEntryD == null ) mEntryD = GetAtomicArrayElement<int>( "D", false, AtomicTypes.Numbers );
				return mEntryD;
			}
			set
			{
				// The setter returns the wrapper that now represents the entry, and it is stored
				// so later reads reuse it instead of re-reading.
				mEntryD = SetAtomicArrayElement<int>( "D", AtomicTypes.Numbers, mEntryD, value );
			}
		}
		
		///<summary>Get or set the <see cref="FloatingWindowParametersElement" />'s value for PDF entry <c>RT</c> with a <see cref="ElementType" /> of <c>Integer</c>.</summary>
		///<value><para>For <see cref="StringAtom">value</see> values, a <see cref="Nullable"/> of <see cref="int"/> containing the value.</para>
		///<para>For <see cref="ElementAtom">reference</see> values:</para>
		///<para>On get, a <see cref="Nullable"/> of <see cref="int"/> containing the value.</para>
		///<para>On set, an element of <see cref="Nullable"/> of <see cref="int"/>, or <see langword="null" /> to remove the entry.</para>
		///<para>For embedded <see cref="ArrayAtom">array</see> and <see cref="DictAtom">dictionary</see> values, <see langword="null" /> to remove the entry.</para></value>
		public Nullable<int> EntryRT
		{
			get
			{
				return GetNum( "RT" );
			}
			set
			{
				SetNum( "RT", value );
			}
		}
		
		///<summary>Get or set the <see cref="FloatingWindowParametersElement" />'s value for PDF entry <c>P</c> with a <see cref="ElementType" /> of <c>Integer</c>.</summary>
		///<value><para>For <see cref="StringAtom">value</see> values, a <see cref="Nullable"/> of <see cref="int"/> containing the value.</para>
		///<para>For <see cref="ElementAtom">reference</see> values:</para>
		///<para>On get, a <see cref="Nullable"/> of <see cref="int"/> containing the value.</para>
		///<para>On set, an element of <see cref="Nullable"/> of <see cref="int"/>, or <see langword="null" /> to remove the entry.</para>
		///<para>For embedded <see cref="ArrayAtom">array</see> and <see cref="DictAtom">dictionary</see> values, <see langword="null" /> to remove the entry.</para></value>
		public Nullable<int> EntryP
		{
			get
			{
				return GetNum( "P" );
			}
			set
			{
				SetNum( "P", value );
			}
		}
		
		///<summary>Get or set the <see cref="FloatingWindowParametersElement" />'s value for PDF entry <c>O</c> with a <see cref="ElementType" /> of <c>Integer</c>.</summary>
		///<value><para>For <see cref="StringAtom">value</see> values, a <see cref="Nullable"/> of <see cref="int"/> containing the value.</para>
		///<para>For <see cref="ElementAtom">reference</see> values:</para>
		///<para>On get, a <see cref="Nullable"/> of <see cref="int"/> containing the value.</para>
		///<para>On set, an element of <see cref="Nullable"/> of <see cref="int"/>, or <see langword="null" /> to remove the entry.</para>
		///<para>For embedded <see cref="ArrayAtom">array</see> and <see cref="DictAtom">dictionary</see> values, <see langword="null" /> to remove the entry.</para></value>
		public Nullable<int> EntryO
		{
			get
			{
				return GetNum( "O" );
			}
			set
			{
				SetNum( "O", value );
			}
		}
		
		///<summary>Get or set the <see cref="FloatingWindowParametersElement" />'s value for PDF entry <c>T</c> with a <see cref="ElementType" /> of <c>Boolean</c>.</summary>
		///<value><para>For <see cref="StringAtom">value</see> values, a <see cref="Nullable"/> of <see cref="bool"/> containing the value.</para>
		///<para>For <see cref="ElementAtom">reference</see> values:</para>
		///<para>On get, a <see cref="Nullable"/> of <see cref="bool"/> containing the value.</para>
		///<para>On set, an element of <see cref="Nullable"/> of <see cref="bool"/>, or <see langword="null" /> to remove the entry.</para>
		///<para>For embedded <see cref="ArrayAtom">array</see> and <see cref="DictAtom">dictionary</see> values, <see langword="null" /> to remove the entry.</para></value>
		public Nullable<bool> EntryT
		{
			get
			{
				return GetBool( "T" );
			}
			set
			{
				SetBool( "T", value );
			}
		}
		
		///<summary>Get or set the <see cref="FloatingWindowParametersElement" />'s value for PDF entry <c>UC</c> with a <see cref="ElementType" /> of <c>Boolean</c>.</summary>
		///<value><para>For <see cref="StringAtom">value</see> values, a <see cref="Nullable"/> of <see cref="bool"/> containing the value.</para>
		///<para>For <see cref="ElementAtom">reference</see> values:</para>
		///<para>On get, a <see cref="Nullable"/> of <see cref="bool"/> containing the value.</para>
		///<para>On set, an element of <see cref="Nullable"/> of <see cref="bool"/>, or <see langword="null" /> to remove the entry.</para>
		///<para>For embedded <see cref="ArrayAtom">array</see> and <see cref="DictAtom">dictionary</see> values, <see langword="null" /> to remove the entry.</para></value>
		public Nullable<bool> EntryUC
		{
			get
			{
				return GetBool( "UC" );
			}
			set
			{
				SetBool( "UC", value );
			}
		}
		
		///<summary>Get or set the <see cref="FloatingWindowParametersElement" />'s value for PDF entry <c>R</c> with a <see cref="ElementType" /> of <c>Integer</c>.</summary>
		///<value><para>For <see cref="StringAtom">value</see> values, a <see cref="Nullable"/> of <see cref="int"/> containing the value.</para>
		///<para>For <see cref="ElementAtom">reference</see> values:</para>
		///<para>On get, a <see cref="Nullable"/> of <see cref="int"/> containing the value.</para>
		///<para>On set, an element of <see cref="Nullable"/> of <see cref="int"/>, or <see langword="null" /> to remove the entry.</para>
		///<para>For embedded <see cref="ArrayAtom">array</see> and <see cref="DictAtom">dictionary</see> values, <see langword="null" /> to remove the entry.</para></value>
		public Nullable<int> EntryR
		{
			get
			{
				return GetNum( "R" );
			}
			set
			{
				SetNum( "R", value );
			}
		}
		
		///<summary>Get or set the <see cref="FloatingWindowParametersElement" />'s value for PDF entry <c>TT</c> with a <see cref="ElementType" /> of <c>StringArray</c>.</summary>
		///<value><para>For <see cref="StringAtom">value</see> and embedded <see cref="ArrayAtom">array</see> values:</para>
		///<para>On get, an array containing the values.</para>
		///<para>On set, an array of element types <see cref="string" />, or <see langword="null" /> to remove the entry.</para>
		///<para>For <see cref="ElementAtom">reference</see> values:</para>
		///<para>On get, an array containing the values.</para>
		///<para>On set, a fixed array of <see cref="string" />, or <see langword="null" /> to remove the entry.</para>
		///<para>For embedded <see cref="DictAtom">dictionary</see> values, <see langword="null" /> to remove the entry.</para></value>
		public IList<string> EntryTT
		{ 
			get
			{
				if ( mEntryTT == null ) mEntryTT = GetAtomicArrayElement<string>( "TT", false, AtomicTypes.Strings );
				return mEntryTT;
			}
			set
			{
				mEntryTT = SetAtomicArrayElement<string>( "TT", AtomicTypes.Strings, mEntryTT, value );
			}
		}
		//--- End Generated Code ------------------------
		///<summary>Clears all cached data.</summary>
		public override void ClearCache()
		{
			base.ClearCache();
			//--- Begin Generated Code - 2025/10/20 09:35:27 ----
			mEntryD = null;
			mEntryTT = null;
			//----------------------------------------------
		}
	}
}
