using System;
using System.Security;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using WebAlvetor.ABCpdf14.Internal;
using WebAlvetor.ABCpdf14.Atoms;
namespace WebAlvetor.ABCpdf14.Atoms {
	/// <summary>
	/// An atom representing a textual value.
	/// </summary>
	[Category("Component")]
	[Description("An atom representing a textual value.")]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public sealed class StringAtom : Atom, IEquatable<StringAtom>, IComparable<StringAtom> {
		
		//
		// CREATION
		//
		
		internal StringAtom(NAtom inAtom) : base(inAtom) {}
		
		/// <summary>
		/// Create a string atom.
		/// </summary>
		[Category("Settings")]
		[Description("Create a string atom.")]
		public StringAtom() {
			mAtom = NAtom.NewFromType(AtomType.String);
		}
		
		/// <summary>
		/// Create a string atom from a string.
		/// </summary>
		[Category("Settings")]
		[Description("Create a string atom from a string.")]
		public StringAtom(string value) {
			mAtom = NAtom.NewFromType(AtomType.String);
			mAtom.set_PropString(AtomMethod.Text, 0, value);
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Create a string atom from an array of bytes.
		/// </summary>
		[Category("Settings")]
		[Description("Create a string atom from an array of bytes.")]
		public StringAtom(byte[] value) {
			mAtom = NAtom.NewFromType(AtomType.String);
			// A null array leaves an empty string atom instead of throwing, unlike the Data
			// setter, which reads value.Length.
			if (value == null) return;
			mAtom.set_PropData(AtomMethod.Text, 0, value, value.Length);
			GC.KeepAlive(this);
		}
		
		//
		// PROPERTIES
		//
		
		/// <summary>
		/// The text of the string.
		/// </summary>
		[Category("Settings")]
		[Description("The text of the string.")]
		public string Text {
			get { return XUtils.KeepAlive(this, mAtom.get_PropString(AtomMethod.Text, 0)); }
			set { mAtom.set_PropString(AtomMethod.Text, 0, value); GC.KeepAlive(this); }
		}
		
		/// <summary>
		/// The raw un-encoded bytes of the string.
		/// </summary>
		[Category("Settings")]
		[Description("The raw un-encoded bytes of the string.")]
		public byte[] Data {
			get { return XUtils.KeepAlive(this, ObjectUtils.GetPropData(mAtom, AtomMethod.Text, 0, 0, 0)); }
			set { mAtom.set_PropData(AtomMethod.Text, 0, value, value.Length); GC.KeepAlive(this); }
		}
		
		internal void SetData(byte[] data, bool preserveStyles) {
			// The second argument is 1 when styles are preserved and 0 otherwise, the same slot
			// the public Data setter always passes as 0.
			mAtom.set_PropData(AtomMethod.Text, preserveStyles ? 1 : 0, data, data.Length);
			GC.KeepAlive(this);
		}
		
		//
		// COMPARISONS
		//
		
		/// <summary>
		/// Test whether the two StringAtoms are the same.
		/// </summary>
		[Category("Settings")]
		[Description("Test whether the two StringAtoms are the same.")]
		public bool Equals(StringAtom other) { return base.Equals(other); }
		public int CompareTo(StringAtom other) { return base.CompareTo(other); }
		
		//
		// ENCODING
		//
		
		/// <summary>
		/// Encode a string into a PDF string format for use in a content stream using a normal or simple font. Typically you will obtain an appropriate encoding from a FontObject.
		/// </summary>
		[Category("Settings")]
		[Description("Encode a string into a PDF string format for use in a content stream using a normal or simple font. Typically you will obtain an appropriate encoding from a FontObject.")]
		public static StringBuilder Encode(string text, IDictionary<char, char> encoding, StringBuilder builder) {
			// A null builder is replaced by a new one, so the result must be taken from the return
			// value.
			if (builder == null) builder = new StringBuilder();
			return ObjectUtils.EncodeIntoPdfString(text, encoding, builder);
		}

		/// <summary>
		/// Encode a string into a PDF string format for use in a content stream using a Composite font with a double byte CMap.
		/// </summary>
		[Category("Settings")]
		[Description("Encode a string into a PDF string format for use in a content stream using a Composite font with a double byte CMap.")]
		public static StringBuilder EncodeDoubleByte(string text, IDictionary<char, char> encoding, StringBuilder builder) {
			if (builder == null) builder = new StringBuilder();
			return ObjectUtils.EncodeIntoPdfHexString(text, encoding, builder);
		}

		/// <summary>
		/// Decode a PDF encoded string into a plain string format.
		/// </summary>
		[Category("Settings")]
		[Description("Decode a PDF encoded string into a plain string format.")]
		public static StringBuilder Decode(string text, StringBuilder builder) {
			if (builder == null) builder = new StringBuilder();
            using (Atom atom = FromString(text))
            {
                // Parsing text that is not a PDF string, such as a name or number, is rejected
                // with notString. The parsed atom is disposed either way.
                StringAtom sa = atom as StringAtom;
                if (sa == null)
                    throw PDFException.Create("notString");
                builder.Append(sa.Text);
                return builder;
            }
        }
		
		/// <summary>
		/// Decode a double byte PDF encoded string into a plain string format.
		/// </summary>
		[Category("Settings")]
		[Description("Decode a double byte PDF encoded string into a plain string format.")]
		public static StringBuilder DecodeDoubleByte(string text, StringBuilder builder) {
			if (builder == null) builder = new StringBuilder();
			using(Atom atom = FromString(text)) {
				StringAtom sa = atom as StringAtom;
				if (sa == null) throw PDFException.Create("notString");
				string s = sa.Text;
				// Integer division means a text of length 5 yields 2 characters.
				int l = s.Length / 2;
				for(int i = 0; i < l; i++) {
					int v = s[i * 2] * 256 + s[i * 2 + 1];
					builder.Append((char)v);
				}
				return builder;
			}
		}

		//
		// UTILITIES
		//
		
		/// <summary>
		/// The string representation of the Atom as it would appear in a PDF.
		/// </summary>
		[Category("Settings")]
		[Description("The string representation of the Atom as it would appear in a PDF.")]
		public override string ToString(string format) {
			// A null format leaves every option at zero, the plain output.
			int convert = 0;
			if (format != null) {
				// Matching is case-insensitive and by substring, so any word containing "hex" or
				// "aes" switches that option on.
				format = format.ToLowerInvariant();
				int encryption = 0;
				// Hex and unicode together select mode 3, so this test must come before the
				// single-word tests.
				if (format.Contains("hex") && format.Contains("unicode")) encryption = 3;
				else if (format.Contains("unicode")) encryption = 1;
				else if (format.Contains("hex")) encryption = 2;
				int forceEncrypt = 0;
				if (format.Contains("aes")) forceEncrypt = 1;
				else if (format.Contains("forcergb")) forceEncrypt = 2;
				int forceConvert = 0;
                if (format.Contains("compact")) forceConvert = 1;
                else if (format.Contains("expand")) forceConvert = 2;
				// Packs the three choices into separate bytes: encryption in bits 0 to 7, forced
				// encryption in bits 8 to 15, conversion in bits 16 to 23. For example "hex aes
				// expand" gives 2 | 1<<8 | 2<<16 = 0x20102.
				convert = encryption | (forceEncrypt << 8) | (forceConvert << 16);
            }
			return XUtils.KeepAlive(this, mAtom.get_PropString(AtomMethod._ToString, convert));
		}
				
		/// <summary>
		/// Convert a DateTime into a standard PDF date string.
		/// </summary>
		[Category("Settings")]
		[Description("Convert a DateTime into a standard PDF date string.")]
		public static string DateToString(DateTime dateTime) {
			// Formatting is handled by the shared utility. StringToDate below reads the same
			// format back.
			return Utilities.FormatPdfDate(dateTime);
		}
		
		/// <summary>
		/// Convert a standard PDF date string into a DateTime.
		/// </summary>
		[Category("Settings")]
		[Description("Convert a standard PDF date string into a DateTime.")]
		public static DateTime StringToDate(string dateTime) {
			return Utilities.ParsePdfDate(dateTime, false);
		}
    }
}
