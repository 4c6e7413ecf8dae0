/*
 * Wraps a PDF dictionary for one folder of a portfolio as a typed element, with properties that
 * read and write its entries, the PDF version each entry needs, and a validation pass. Folder
 * links (Parent, Child, Next) and the thumbnail and collection-item entries resolve lazily into
 * element wrappers that are cached in protected fields, so ClearCache must run whenever the
 * underlying dictionary may have changed. Validate walks the entries in a fixed order and recurses
 * into linked folders, items and thumbnails.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using WebAlvetor.ABCpdf11.Atoms;
using WebAlvetor.ABCpdf11.Objects;

namespace WebAlvetor.ABCpdf11.Elements
{
	/// <summary>
	/// Type of conforming PDF portfolio Folder dictionary.
	/// It is an indirect object describing one folder of a portfolio's embedded files.
	/// </summary>
	public class FolderElement :
		Element
	{
		/// <summary>Constructs a new instance of the class.
		/// </summary>
		public FolderElement()
		{
			// New folders default to indirect; the relation constructor below may override this.
			Indirect = true;
		}
		/// <summary>Constructs a new instance of the class.
		/// </summary>
		/// <param name="atom">Atom  value.</param>
		/// <param name="host">Host indirect object.</param>
		/// <exception cref="System.ArgumentException">Atom is not a valid <see cref="FolderElement"/>.</exception>
		public FolderElement( Atom atom, IndirectObject host ) : this()
		{
			// Assign must succeed for the wrapper to be usable, so a rejected atom throws with the
			// runtime type name in the message.
			if( !Assign( atom, host ) ) throw new ArgumentException( "Atom is not a valid " + GetType().ToString() + "." );
		}
		/// <summary>Constructs a new instance of the class.
		/// </summary>
		/// <param name="obj">Indirect object.</param>
		/// <exception cref="ArgumentException">Object is not a valid <see cref="FolderElement"/>.</exception>
		public FolderElement( IndirectObject obj ) : this()
		{
			// Same contract as the atom constructor, but the object supplies both atom and host.
			if( !Assign( obj ) ) throw new ArgumentException( "Object is not a valid " + GetType().ToString() + "." );
		}
		/// <summary>Constructs a new instance of the class.
		/// </summary>
		/// <param name="relation">Element relation indicator.</param>
		/// <param name="options">Element allocation options.</param>
		public FolderElement( Element relation, CreationOptions options = CreationOptions.Default ) : this()
		{
			// Only the explicit Indirect or Direct options change the flag; Default leaves the
			// true set by the chained constructor.
			if( options == CreationOptions.Indirect ) Indirect = true;
			if( options == CreationOptions.Direct ) Indirect = false;
			// The new dictionary is created in the relation's host, so relation must not be null.
			Create( relation.Host );
		}

		public override bool Assign( Atom atom, IndirectObject host )
		{
			// The type check runs only after the base accepts the atom, because && short-circuits;
			// a non-dictionary atom makes Assign return false.
			return base.Assign( atom, host ) && ( Atom is DictAtom );
		}

		/// <summary>
		/// Clones the element and its subobjects.
		/// </summary>
		/// <returns>A copy of the element.</returns>
		public override object Clone()
		{
			// Passes the current Indirect flag so the copy keeps the same direct or indirect form.
			return Clone( this, Indirect );
		}

		internal override void GetRequiredEntries( List<string> entries )
		{
			// Base entries come first, then the five folder entries are appended.
			base.GetRequiredEntries( entries );
			entries.AddRange( new string[] {
				"ID",
				"Name",
				"Parent",
				"Child",
				"Next"
			} );
		}

		/// <summary>
		/// Gets the PDF version in which the specified entry became valid.
		/// </summary>
		/// <param name="entry">The name of the private dictionary entry.</param>
		/// <returns>The PDF version.</returns>
		public override PDFVersion GetEntryVersion( string entry )
		{
			PDFVersion val = base.GetEntryVersion( entry );
			// A nonzero version from the base takes precedence; only when the base yields zero
			// does the switch apply, and an entry not listed still returns that zero.
			if( val != 0 ) return val;
			switch( entry )
			{
				case "Type": return PDFVersion.PDF17Extension3;
				case "ID": return PDFVersion.PDF17Extension3;
				case "Name": return PDFVersion.PDF17Extension3;
				case "Parent": return PDFVersion.PDF17Extension3;
				case "Child": return PDFVersion.PDF17Extension3;
				case "Next": return PDFVersion.PDF17Extension3;
				case "CI": return PDFVersion.PDF17Extension3;
				case "Desc": return PDFVersion.PDF17Extension3;
				case "CreationDate": return PDFVersion.PDF17Extension3;
				case "ModDate": return PDFVersion.PDF17Extension3;
				case "Thumb": return PDFVersion.PDF17Extension3;
				case "Free": return PDFVersion.PDF17Extension3;
			}
			return val;
		}

		/// <summary>
		/// Validates an element, adds issues to Validation.
		/// </summary>
		/// <param name="validation">Validation container.</param>
		public override void Validate( Validation validation )
		{
			try
			{
				// If Start refuses this element, the method returns at once, yet the finally block
				// still clears the context and calls Finish.
				if( !validation.Start( this ) ) return;
				base.Validate( validation );
				// Nested entry checks report through this context; it is reset to null in the
				// finally block.
				this.ValidationContext = validation;
				validation.Start( "Type" );
				{
					string val = EntryType;
					switch( val )
					{
						// An absent Type is accepted; only a name other than Folder is reported.
						case null: break;
						case Constants.Names.Folder: break;
						default:
							validation.ReportIncorrectEntryValue( val );
							break;
					}
				}
				validation.Start( "ID" );
				int i;
				{
					int? val = EntryID;
					// A null ID is reported as missing; the next line's comparison is then false
					// for null, so it is not reported twice. An ID of -1 is reported as an
					// incorrect value "-1".
					if( val == null ) validation.ReportMissingRequiredEntry();
					if( val < 0 ) validation.ReportIncorrectEntryValue( val.ToString() );
				}
				validation.Start( "Name" );
				{
					string val = EntryName;
					if( val == null ) validation.ReportMissingRequiredEntry();
				}
				validation.Start( "Parent" );
				{
					FolderElement val = EntryParent;
					if( val != null )
					{
						// A linked folder with no Ref is not held as an indirect object, which is
						// reported, but its content is still validated.
						if( val.Ref == null && ValidationContext != null ) ValidationContext.ReportNotIndirectObject();
						// The nested Validate begins with validation.Start on that folder and
						// returns at once if Start returns false.
						val.Validate( validation );
					}
				}
				validation.Start( "Child" );
				{
					FolderElement val = EntryChild;
					if( val != null )
					{
						if( val.Ref == null && ValidationContext != null ) ValidationContext.ReportNotIndirectObject();
						val.Validate( validation );
					}
				}
				validation.Start( "Next" );
				{
					FolderElement val = EntryNext;
					if( val != null )
					{
						if( val.Ref == null && ValidationContext != null ) ValidationContext.ReportNotIndirectObject();
						val.Validate( validation );
					}
				}
				validation.Start( "CI" );
				{
					CollectionItemElement val = EntryCI;
					// The collection item is validated without the indirect-object check applied
					// to folder links.
					if( val != null ) val.Validate( validation );
				}
				validation.Start( "Desc" );
				{
					string val = EntryDesc;
				}
				validation.Start( "CreationDate" );
				{
					string val = EntryCreationDate;
				}
				validation.Start( "ModDate" );
				{
					string val = EntryModDate;
				}
				validation.Start( "Thumb" );
				{
					ImageXObjectElement val = EntryThumb;
					if( val != null )
					{
						// The thumbnail must also be an indirect object, like the folder links.
						if( val.Ref == null && ValidationContext != null ) ValidationContext.ReportNotIndirectObject();
						val.Validate( validation );
					}
				}
				validation.Start( "Free" );
				{
					IList<double> all = EntryFree;
					if( all != null )
					{
						int count = all.Count;
						try
						{
							// The array wrapper reports through this folder's context while its
							// items are read, and the context is removed again in finally even if
							// reading throws.
							mEntryFree.ValidationContext = ValidationContext;
							for( i = 0; i < count; i++ )
							{
								double val = all[i];
							}
						}
						finally
						{
							mEntryFree.ValidationContext = null;
						}
					}
				}
			}
			catch( Exception ex )
			{
				// Any exception is recorded against this element instead of propagating to the
				// caller.
				validation.ReportException( this, ex );
			}
			finally
			{
				this.ValidationContext = null;
				validation.Finish( this );
			}
		}

		/// <summary>Element entry <c>/Type</c>.</summary>
		public string EntryType { get { return GetName( "Type" ); } set { SetName( "Type", value ); } }

		/// <summary>Element entry <c>/ID</c>.</summary>
		public int? EntryID { get { return GetNum( "ID" ); } set { SetNum( "ID", value ); } }

		/// <summary>Element entry <c>/Name</c>.</summary>
		public string EntryName { get { return GetString( "Name" ); } set { SetString( "Name", value ); } }

		/// <summary>
		/// Cached wrapper for /Parent, filled on the first get and replaced by each set; cleared by
		/// ClearCache.
		/// </summary>
		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		protected FolderElement mEntryParent = null;
		/// <summary>Element entry <c>/Parent</c>.</summary>
		public FolderElement EntryParent { get { if( mEntryParent == null ) mEntryParent = GetElement<FolderElement>( "Parent", true, null ); return mEntryParent; } set { mEntryParent = SetElement<FolderElement>( "Parent", true, null, value ); } }

		/// <summary>
		/// Cached wrapper for /Child, filled and reset the same way as the parent cache.
		/// </summary>
		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		protected FolderElement mEntryChild = null;
		/// <summary>Element entry <c>/Child</c>.</summary>
		public FolderElement EntryChild { get { if( mEntryChild == null ) mEntryChild = GetElement<FolderElement>( "Child", true, null ); return mEntryChild; } set { mEntryChild = SetElement<FolderElement>( "Child", true, null, value ); } }

		/// <summary>
		/// Cached wrapper for /Next, the following sibling folder.
		/// </summary>
		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		protected FolderElement mEntryNext = null;
		/// <summary>Element entry <c>/Next</c>.</summary>
		public FolderElement EntryNext { get { if( mEntryNext == null ) mEntryNext = GetElement<FolderElement>( "Next", true, null ); return mEntryNext; } set { mEntryNext = SetElement<FolderElement>( "Next", true, null, value ); } }

		/// <summary>
		/// Cached wrapper for /CI; it is read and written with false instead of true, matching the
		/// entry that Validate does not check for indirectness.
		/// </summary>
		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		protected CollectionItemElement mEntryCI = null;
		/// <summary>Element entry <c>/CI</c>.</summary>
		public CollectionItemElement EntryCI { get { if( mEntryCI == null ) mEntryCI = GetElement<CollectionItemElement>( "CI", false, null ); return mEntryCI; } set { mEntryCI = SetElement<CollectionItemElement>( "CI", false, null, value ); } }

		/// <summary>Element entry <c>/Desc</c>.</summary>
		public string EntryDesc { get { return GetString( "Desc" ); } set { SetString( "Desc", value ); } }

		/// <summary>Element entry <c>/CreationDate</c>.</summary>
		public string EntryCreationDate { get { return GetString( "CreationDate" ); } set { SetString( "CreationDate", value ); } }

		/// <summary>Element entry <c>/ModDate</c>.</summary>
		public string EntryModDate { get { return GetString( "ModDate" ); } set { SetString( "ModDate", value ); } }

		/// <summary>
		/// Cached wrapper for /Thumb, read and written with true like the folder links.
		/// </summary>
		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		protected ImageXObjectElement mEntryThumb = null;
		/// <summary>Element entry <c>/Thumb</c>.</summary>
		public ImageXObjectElement EntryThumb { get { if( mEntryThumb == null ) mEntryThumb = GetElement<ImageXObjectElement>( "Thumb", true, null ); return mEntryThumb; } set { mEntryThumb = SetElement<ImageXObjectElement>( "Thumb", true, null, value ); } }

		/// <summary>
		/// Cached numeric array for /Free; the setter receives the current wrapper along with the
		/// new values.
		/// </summary>
		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		protected AtomicArrayElement<double> mEntryFree = null;
		/// <summary>Element entry <c>/Free</c>.</summary>
		public IList<double> EntryFree { get { if( mEntryFree == null ) mEntryFree = GetAtomicArrayElement<double>( "Free", false, AtomicTypes.Numbers ); return mEntryFree; } set { mEntryFree = SetAtomicArrayElement<double>( "Free", AtomicTypes.Numbers, mEntryFree, value ); } }

		/// <summary>
		/// Drops every cached wrapper so the next getter re-reads the dictionary; string and number
		/// entries are never cached, so nothing is reset for them.
		/// </summary>
		public override void ClearCache()
		{
			base.ClearCache();
			mEntryParent = null;
			mEntryChild = null;
			mEntryNext = null;
			mEntryCI = null;
			mEntryThumb = null;
			mEntryFree = null;
		}
	}
}
