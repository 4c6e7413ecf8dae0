/*
 * Holds a table of integer codes, each computed once by passing a four-character text tag to
 * Utilities.GetCode when the class is first initialized. Being internal, the table can be read
 * only from inside its own assembly. Each name is tied to one tag and the class holds no other
 * state.
 */
using System;

namespace WebAlvetor.ABCpdf11.Internal {
	/// <summary>
	/// A static class cannot be instantiated, so the fields below are its only content. The runtime
	/// runs all of their initializers in textual order, once per application domain, before any
	/// field is first read.
	/// </summary>
	internal static class XMethod {
		/// <summary>
		/// These are static readonly rather than const because their values come from a method call
		/// at run time. That means they cannot be used as switch case labels or attribute
		/// arguments. Compare them with if or equality tests instead.
		/// </summary>
		public static readonly int PrintToXps = Utilities.GetCode("PXps");
		public static readonly int CloseXpsApp = Utilities.GetCode("CXps");
		public static readonly int ManageResourceKeyPtr = Utilities.GetCode("MRKy");
		public static readonly int LinkDests = Utilities.GetCode("LkDt");
		public static readonly int RecolorPage = Utilities.GetCode("rclr");
		public static readonly int ImportXps = Utilities.GetCode("IXps");
		public static readonly int FlattenTransparency = Utilities.GetCode("FltT");
		/// <summary>
		/// Every tag is exactly four characters. When adding a field, keep to that length and pick
		/// a tag not already used in this list. Two fields sharing a tag would get the same code
		/// from GetCode, since the same argument is passed.
		/// </summary>
		public static readonly int Italic = Utilities.GetCode("ital");
		public static readonly int Names = Utilities.GetCode("nams");
		public static readonly int Weight = Utilities.GetCode("wght");
		public static readonly int FixedPitch = Utilities.GetCode("fixd");
		public static readonly int Script = Utilities.GetCode("scrp");
		public static readonly int Serif = Utilities.GetCode("serf");
		public static readonly int Symbolic = Utilities.GetCode("symb");
		public static readonly int NamePS = Utilities.GetCode("naps");
		public static readonly int NameFace = Utilities.GetCode("nafc");
		public static readonly int NameFamily = Utilities.GetCode("nafm");
		public static readonly int Baseline = Utilities.GetCode("base");
		public static readonly int Widths = Utilities.GetCode("widt");
		public static readonly int DoubleByteLangs = Utilities.GetCode("dblg");
		public static readonly int UnloadFont = Utilities.GetCode("unld");
		public static readonly int Subfamily = Utilities.GetCode("subf");
		public static readonly int Embeddable = Utilities.GetCode("embd");
		public static readonly int Paths = Utilities.GetCode("path");
		public static readonly int EmbeddedCMapCount = Utilities.GetCode("cmct");
		/// <summary>
		/// The tag here ends in a space, which makes it four characters long. Keep that space when
		/// copying or editing the tag. Inside this class the simple name String refers to this int
		/// field, so write the string keyword when the text type is meant.
		/// </summary>
		public static readonly int String = Utilities.GetCode("str ");
		public static readonly int Size = Utilities.GetCode("size");
		public static readonly int Indent = Utilities.GetCode("indn");
		public static readonly int CharSpacing = Utilities.GetCode("chsp");
		public static readonly int WordSpacing = Utilities.GetCode("wdsp");
		public static readonly int LineSpacing = Utilities.GetCode("lnsp");
		public static readonly int ParaSpacing = Utilities.GetCode("pasp");
		public static readonly int Ascender = Utilities.GetCode("ascn");
		public static readonly int Justification = Utilities.GetCode("just");
		public static readonly int Underline = Utilities.GetCode("undl");
		public static readonly int Strike = Utilities.GetCode("strk");
		/// <summary>
		/// Strike and Strike2 have separate tags, so each is computed from its own argument.
		/// </summary>
		public static readonly int Strike2 = Utilities.GetCode("stk2");
		public static readonly int Outline = Utilities.GetCode("outl");
		public static readonly int Bold = Utilities.GetCode("bold");
		public static readonly int PreserveSpace = Utilities.GetCode("pssp");
		public static readonly int Kerning = Utilities.GetCode("kern");
		public static readonly int CharUsage = Utilities.GetCode("chus");
		public static readonly int LeftMargin = Utilities.GetCode("lmar");
		public static readonly int Direction = Utilities.GetCode("dire");
		public static readonly int Font = Utilities.GetCode("font");
		public static readonly int HPos = Utilities.GetCode("hpos");
		public static readonly int VPos = Utilities.GetCode("vpos");
		public static readonly int MinStrokedLineWidth = Utilities.GetCode("mnlw");
		/// <summary>
		/// DotsPerInch, DotsPerInchX and DotsPerInchY each get their own tag, so each has its own
		/// field and code.
		/// </summary>
		public static readonly int DotsPerInch = Utilities.GetCode("dpin");
		public static readonly int DotsPerInchX = Utilities.GetCode("dpix");
		public static readonly int DotsPerInchY = Utilities.GetCode("dpiy");
		public static readonly int BitsPerChannel = Utilities.GetCode("bpch");
		public static readonly int ExtraThreads = Utilities.GetCode("exth");
		public static readonly int PaletteSize = Utilities.GetCode("plsz");
		public static readonly int ColorSpace = Utilities.GetCode("clsp");
		public static readonly int SaveQuality = Utilities.GetCode("qual");
		public static readonly int NamedSeparation = Utilities.GetCode("nasp");
		public static readonly int AntiAliasText = Utilities.GetCode("aate");
		public static readonly int AntiAliasPolygons = Utilities.GetCode("aapo");
		public static readonly int AntiAliasImages = Utilities.GetCode("aaim");
		public static readonly int AntiAliasScene = Utilities.GetCode("aasc");
		public static readonly int AlphaChannel = Utilities.GetCode("alph");
		public static readonly int ResizeImages = Utilities.GetCode("rsiz");
		public static readonly int Overprint = Utilities.GetCode("over");
		public static readonly int DrawAnnotations = Utilities.GetCode("anno");
		/// <summary>
		/// The Icc fields differ only in their last tag character, g, r, c and o. A one-letter slip
		/// here would silently swap which field carries which code.
		/// </summary>
		public static readonly int IccGray = Utilities.GetCode("iccg");
		public static readonly int IccRgb = Utilities.GetCode("iccr");
		public static readonly int IccCmyk = Utilities.GetCode("iccc");
		public static readonly int IccOutput = Utilities.GetCode("icco");
		/// <summary>
		/// Like String, this tag is padded with a trailing space to reach four characters.
		/// </summary>
		public static readonly int Log = Utilities.GetCode("log ");
		public static readonly int UseEmbeddedHalftone = Utilities.GetCode("usht");
		public static readonly int DefaultHalftone = Utilities.GetCode("htop");
		public static readonly int AutoRotate = Utilities.GetCode("arot");
		public static readonly int AdvanceOpts = Utilities.GetCode("adop");
		public static readonly int NumTiffStrips = Utilities.GetCode("nstr");
		public static readonly int Metadata = Utilities.GetCode("meta");
		public static readonly int TextLayout = Utilities.GetCode("tlay");
		public static readonly int Depth = Utilities.GetCode("dept");
		public static readonly int Palette = Utilities.GetCode("palt");
		public static readonly int Title = Utilities.GetCode("titl");
		public static readonly int Author = Utilities.GetCode("auth");
		public static readonly int Comment = Utilities.GetCode("comm");
		public static readonly int Interlace = Utilities.GetCode("intl");
		public static readonly int Dither = Utilities.GetCode("dith");
		public static readonly int TransparentColor = Utilities.GetCode("trns");
		public static readonly int TiffCompression = Utilities.GetCode("tifc");
		public static readonly int Progressive = Utilities.GetCode("prog");
		/// <summary>
		/// If GetCode throws for any tag, type initialization fails. Every later access to any
		/// field in this class then raises TypeInitializationException, so one bad tag disables the
		/// whole table.
		/// </summary>
		public static readonly int EmbedDotsPerInchX = Utilities.GetCode("edpx");
		public static readonly int EmbedDotsPerInchY = Utilities.GetCode("edpy");
	}
}
