/*
 * Wraps a dictionary with four optional entries (CropBox, BleedBox, TrimBox and ArtBox), each read
 * or written as a BoxStyleElement. The constructors either bind an existing atom or indirect
 * object, throwing ArgumentException if binding fails, or create a new dictionary in a related
 * element's host. Each property getter fetches its entry on first use and caches it in a field.
 * ClearCache drops those cached references so the next get reads the dictionary again. Validate
 * walks the four entries in a fixed order inside the validation's Start/Finish bracket.
 */
namespace WebAlvetor.ABCpdf12.Elements
{
    using System;
    using System.Diagnostics;
    using WebAlvetor.ABCpdf12;
    using WebAlvetor.ABCpdf12.Objects;
    using WebAlvetor.ABCpdf12.Atoms;
    using WebAlvetor.ABCpdf12.Delegates;

    public class BoxColorInformationElement : Element
    {
        // entries
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected BoxStyleElement mEntryCropBox;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected BoxStyleElement mEntryBleedBox;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected BoxStyleElement mEntryTrimBox;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected BoxStyleElement mEntryArtBox;

        public BoxColorInformationElement()
        {
            // create a blank
        }

        public BoxColorInformationElement(Atom atom, IndirectObject host)
            : this()               // blank
        {
            // Throwing here means a caller never receives an instance whose binding failed.
            if (!Assign(atom, host))
            {
                throw new ArgumentException("Assign of Atom failed");
            }
        }

        public BoxColorInformationElement(IndirectObject obj)
            : this()               // parent create blank
        {
            if (!Assign(obj))
            {
                throw new ArgumentException("Assign of IndirectObject failed");
            }
        }

        public BoxColorInformationElement(Element relation, CreationOptions options = CreationOptions.Default)
            : this()               // parent create blank
        {
            // With CreationOptions.Default neither branch runs, so Indirect keeps whatever value
            // the blank construction left. A null relation throws when relation.Host is read.
            if (options == CreationOptions.Indirect) Indirect = true;
            if (options == CreationOptions.Direct) Indirect = false;
            Create(relation.Host);
        }

        public override bool Assign(Atom atom, IndirectObject host)
        {
            // simple's don't check their type, to support self defining elements (like SDict).
            // so first assign then check.
            return base.Assign(atom, host) && (this.Atom is DictAtom);
        }

        public override object Clone()
        {
            // The current Indirect flag is handed to Element.Clone.
            return Element.Clone(this, Indirect);
        }

        public override PDFVersion GetEntryVersion(string entry)
        {
            // The base answer takes precedence. The four box keys are consulted only when the base
            // reports Unknown. For example, "TrimBox" yields PDF10, and an unlisted key falls
            // through as Unknown.
            PDFVersion v = base.GetEntryVersion(entry);
            if (v != PDFVersion.Unknown) return v;
            if (entry == "CropBox") return PDFVersion.PDF10;
            if (entry == "BleedBox") return PDFVersion.PDF10;
            if (entry == "TrimBox") return PDFVersion.PDF10;
            if (entry == "ArtBox") return PDFVersion.PDF10;
            return v;
        }

        public override void Validate(Validation validation)
        {
            try
            {
                // The early return still passes through the finally block, so Finish and the
                // context reset always run.
                if (!validation.Start(this))
                    return;

                base.Validate(validation);
                // Set only after base validation and cleared in finally, so the context is
                // non-null just while the entries are being checked.
                ValidationContext = validation;

                // Each key is started even when its entry is absent; a missing entry leads to
                // nothing beyond the Start call.
                validation.Start("CropBox");
                BoxStyleElement entryCropBox = this.EntryCropBox;
                if (entryCropBox != null) entryCropBox.Validate(validation);
                validation.Start("BleedBox");
                BoxStyleElement entryBleedBox = this.EntryBleedBox;
                if (entryBleedBox != null) entryBleedBox.Validate(validation);
                validation.Start("TrimBox");
                BoxStyleElement entryTrimBox = this.EntryTrimBox;
                if (entryTrimBox != null) entryTrimBox.Validate(validation);
                validation.Start("ArtBox");
                BoxStyleElement entryArtBox = this.EntryArtBox;
                if (entryArtBox != null) entryArtBox.Validate(validation);
            }
            catch (Exception ex)
            {
                // An exception from any entry skips the remaining entries and is reported rather
                // than rethrown.
                validation.ReportException(this, ex);
            }
            finally
            {
                ValidationContext = null;
                validation.Finish(this);
            }
        }

        public BoxStyleElement EntryCropBox
        {
            get
            {
                if (mEntryCropBox == null) mEntryCropBox = GetElement<BoxStyleElement>("CropBox", false, null); // optional element
                return mEntryCropBox;
            }
            set
            {
                // The field caches the element returned by SetElement, not necessarily the value
                // passed in.
                mEntryCropBox = SetElement<BoxStyleElement>("CropBox", false, null, value); 
            }
        }
        public BoxStyleElement EntryBleedBox
        {
            get
            {
                if (mEntryBleedBox == null) mEntryBleedBox = GetElement<BoxStyleElement>("BleedBox", false, null); // optional element
                return mEntryBleedBox;
            }
            set
            {
                mEntryBleedBox = SetElement<BoxStyleElement>("BleedBox", false, null, value); 
            }
        }
        public BoxStyleElement EntryTrimBox
        {
            get
            {
                if (mEntryTrimBox == null) mEntryTrimBox = GetElement<BoxStyleElement>("TrimBox", false, null); // optional element
                return mEntryTrimBox;
            }
            set
            {
                mEntryTrimBox = SetElement<BoxStyleElement>("TrimBox", false, null, value); 
            }
        }
        public BoxStyleElement EntryArtBox
        {
            get
            {
                if (mEntryArtBox == null) mEntryArtBox = GetElement<BoxStyleElement>("ArtBox", false, null); // optional element
                return mEntryArtBox;
            }
            set
            {
                mEntryArtBox = SetElement<BoxStyleElement>("ArtBox", false, null, value); 
            }
        }

        ///  Clear any cached values prior to a read.
        public override void ClearCache()
        {
            // Base caches are cleared first, then the four entry fields, so each property re-reads
            // its entry on the next get.
            base.ClearCache();

            mEntryCropBox = null;
            mEntryBleedBox = null;
            mEntryTrimBox = null;
            mEntryArtBox = null;
        }

    }

}
