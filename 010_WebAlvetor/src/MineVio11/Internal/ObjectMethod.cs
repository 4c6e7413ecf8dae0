/*
 * Holds integer codes that the rest of the library reads through these named fields, such as
 * Pages, Data or LastError. Each code is computed once by passing a four-character tag string to
 * Utilities.GetCode. Only the tag string reaches GetCode, so the field name never affects the
 * value. The fields are static readonly rather than const, so callers cannot use them as switch
 * case labels and must compare them with == or if chains instead.
 */
namespace WebAlvetor.MineVio11.Internal
{
	/// <summary>
	/// A non-nested type with no access modifier is internal, so only code inside this assembly can
	/// read these codes, and a static class cannot be instantiated or inherited.
	/// </summary>
	static class ObjectMethod
	{
		/// <summary>
		/// Static field initializers run in textual order the first time the type is initialized,
		/// so GetCode is called once per field, not on each read. If any of these calls throws,
		/// every later access to any member of ObjectMethod fails with TypeInitializationException
		/// for the rest of the process.
		/// </summary>
		public static readonly int Pages = Utilities.GetCode("pags");
		public static readonly int Page = Utilities.GetCode("page");
		public static readonly int Rect = Utilities.GetCode("rect");
		public static readonly int Parent = Utilities.GetCode("prnt");
		public static readonly int Detach = Utilities.GetCode("deta");
		public static readonly int Components = Utilities.GetCode("comp");
		/// <summary>
		/// ColorSpaceType and ColorSpace use different tags, "csty" and "cols", even though their
		/// names are close. When adding a field, choose a tag that no other field already uses,
		/// unless two names are meant to share one code.
		/// </summary>
		public static readonly int ColorSpaceType = Utilities.GetCode("csty");
		public static readonly int ColorSpace = Utilities.GetCode("cols");
		public static readonly int Truncated = Utilities.GetCode("trun");
		public static readonly int Value = Utilities.GetCode("valu");
		public static readonly int Revision = Utilities.GetCode("revi");
		public static readonly int Outline = Utilities.GetCode("outl");
		public static readonly int FieldNames = Utilities.GetCode("flna");
		public static readonly int FieldIDs = Utilities.GetCode("flid");
		public static readonly int Fields = Utilities.GetCode("flds");
		public static readonly int Analyze = Utilities.GetCode("anal");
		public static readonly int Subset = Utilities.GetCode("subs");
		public static readonly int FieldType = Utilities.GetCode("flty");
		public static readonly int FieldValue = Utilities.GetCode("flva");
		/// <summary>
		/// FullName is built from the same tag, "flna", as FieldNames. Both fields therefore get
		/// their value from an identical GetCode argument.
		/// </summary>
		public static readonly int FullName = Utilities.GetCode("flna");
		public static readonly int FieldOptions = Utilities.GetCode("flop");
		public static readonly int Stamp = Utilities.GetCode("stam");
		public static readonly int PartialName = Utilities.GetCode("pana");
		public static readonly int Focus = Utilities.GetCode("focu");
		public static readonly int Format = Utilities.GetCode("frmt");
		public static readonly int MultiSelect = Utilities.GetCode("muls");
		public static readonly int SubType = Utilities.GetCode("sbty");
		public static readonly int Contents = Utilities.GetCode("cont");
		public static readonly int UpdateAppearance = Utilities.GetCode("upap");
		public static readonly int TextDirection = Utilities.GetCode("txdi");
		public static readonly int Open = Utilities.GetCode("open");
		public static readonly int Title = Utilities.GetCode("titl");
		public static readonly int Kids = Utilities.GetCode("kids");
		public static readonly int Insert = Utilities.GetCode("inse");
		public static readonly int Attach = Utilities.GetCode("atta");
		public static readonly int Count = Utilities.GetCode("coun");
		public static readonly int Layers = Utilities.GetCode("lyrs");
		public static readonly int Annotations = Utilities.GetCode("anno");
		public static readonly int Rotate = Utilities.GetCode("rota");
		public static readonly int Separations = Utilities.GetCode("seps");
		public static readonly int Recolor = Utilities.GetCode("rclr");
		/// <summary>
		/// Tags here are abbreviations rather than prefixes of the field names. For example,
		/// ExternalizeInlineImages uses "xiim" and ReadAtom uses "rato", so search by the tag
		/// string, not by the name, to find a code's origin.
		/// </summary>
		public static readonly int ExternalizeInlineImages = Utilities.GetCode("xiim");
		public static readonly int VectorizeText = Utilities.GetCode("vctx");
		public static readonly int ReadAtom = Utilities.GetCode("rato");
		public static readonly int ReadImageOnProcessBI = Utilities.GetCode("riim");
		public static readonly int RenderPatternRGB8 = Utilities.GetCode("rpr8");
		public static readonly int RenderShadingRGB8 = Utilities.GetCode("rsr8");
		/// <summary>
		/// The three SVG variants differ only in the last character of the tag, "svg1", "svg2" and
		/// "svg3". ContentAsText uses the whole word "text", which still fits the four-character
		/// pattern every tag here follows.
		/// </summary>
		public static readonly int ContentAsText = Utilities.GetCode("text");
		public static readonly int ContentAsSvg = Utilities.GetCode("svg1");
		public static readonly int ContentAsSvgPlus = Utilities.GetCode("svg2");
		public static readonly int ContentAsSvgPlus2 = Utilities.GetCode("svg3");
		public static readonly int Name = Utilities.GetCode("name");
		public static readonly int Space = Utilities.GetCode("spac");
		public static readonly int ICCProfile = Utilities.GetCode("iccp");
		public static readonly int EncodeText = Utilities.GetCode("ectx");
		public static readonly int TextContent = Utilities.GetCode("txct");
		public static readonly int RegenerateToUnicode = Utilities.GetCode("reun");
		public static readonly int RegenerateNames = Utilities.GetCode("rena");
		/// <summary>
		/// Length passes "size", so renaming the field keeps its value, while editing the tag
		/// string changes it. Width ("wide") and Height ("high") below follow the same pattern.
		/// </summary>
		public static readonly int Length = Utilities.GetCode("size");
		public static readonly int Encoded = Utilities.GetCode("enco");
		public static readonly int Data = Utilities.GetCode("data");
		public static readonly int AppendData = Utilities.GetCode("apda");
		public static readonly int ResetData = Utilities.GetCode("reda");
		public static readonly int CopyData = Utilities.GetCode("coda");
		/// <summary>
		/// The compression codes in this run share the "cm" tag prefix, for example "cmfl" for
		/// CompressFlate and "cma8" for CompressAscii85. Decompress uses "deco" instead.
		/// </summary>
		public static readonly int Compress = Utilities.GetCode("cmpr");
		public static readonly int CompressFlate = Utilities.GetCode("cmfl");
		public static readonly int CompressLzw = Utilities.GetCode("cmlz");
		public static readonly int CompressAsciiHex = Utilities.GetCode("cmah");
		public static readonly int CompressAscii85 = Utilities.GetCode("cma8");
		public static readonly int CompressRunLength = Utilities.GetCode("cmrl");
		public static readonly int Decompress = Utilities.GetCode("deco");
		public static readonly int ClearData = Utilities.GetCode("clda");
		public static readonly int EncodingFormat = Utilities.GetCode("enfm");
		public static readonly int AllEncodingFormats = Utilities.GetCode("aenf");
		public static readonly int CMapInt32 = Utilities.GetCode("cmai");
		public static readonly int ValidateXMP = Utilities.GetCode("vxmp");
		public static readonly int GetXMPIdentification = Utilities.GetCode("gxid");
		public static readonly int DataHash = Utilities.GetCode("daha");
		public static readonly int Width = Utilities.GetCode("wide");
		public static readonly int Height = Utilities.GetCode("high");
		public static readonly int BitsPerComponent = Utilities.GetCode("bpco");
		public static readonly int AutoFix = Utilities.GetCode("afix");
		public static readonly int ImageMask = Utilities.GetCode("imma");
		public static readonly int Alpha = Utilities.GetCode("alph");
		public static readonly int Chromakey = Utilities.GetCode("chro");
		public static readonly int Grayscale = Utilities.GetCode("gray");
		/// <summary>
		/// These four compression fields break the "cm" prefix used above. Their tags are "jpeg",
		/// "ccit", "jp2k" and "jbg2", so a search for "cm" will not find them.
		/// </summary>
		public static readonly int CompressJPEG = Utilities.GetCode("jpeg");
		public static readonly int CompressCCITT = Utilities.GetCode("ccit");
		public static readonly int CompressJPEG2000 = Utilities.GetCode("jp2k");
		public static readonly int CompressJBIG2 = Utilities.GetCode("jbg2");
		public static readonly int GetRgb8 = Utilities.GetCode("rgb8");
		public static readonly int RgbIsReallyGrayscale = Utilities.GetCode("isgr");
		public static readonly int GrayscaleIsReallyBlackAndWhite = Utilities.GetCode("isbw");
		public static readonly int SetProfile = Utilities.GetCode("sepr");
		public static readonly int Transform = Utilities.GetCode("tran");
		public static readonly int ClippingPath = Utilities.GetCode("clip");
		public static readonly int XObject = Utilities.GetCode("xobj");
		public static readonly int ImageName = Utilities.GetCode("imna");
		public static readonly int Characters = Utilities.GetCode("char");
		public static readonly int Lines = Utilities.GetCode("line");
		/// <summary>
		/// Previous, EndPos and the three text fields use tags with no shared prefix. FullText is
		/// "txfu", while TextStart and TextNext are "txst" and "txnx".
		/// </summary>
		public static readonly int Previous = Utilities.GetCode("prev");
		public static readonly int EndPos = Utilities.GetCode("enps");
		public static readonly int FullText = Utilities.GetCode("txfu");
		public static readonly int TextStart = Utilities.GetCode("txst");
		public static readonly int TextNext = Utilities.GetCode("txnx");
		public static readonly int ContentWidth = Utilities.GetCode("cntw");
		public static readonly int ContentHeight = Utilities.GetCode("cnth");
		public static readonly int ScrollWidth = Utilities.GetCode("scrw");
		public static readonly int ScrollHeight = Utilities.GetCode("scrh");
		public static readonly int PageOffset = Utilities.GetCode("pago");
		public static readonly int PageWidth = Utilities.GetCode("pagw");
		public static readonly int PageHeight = Utilities.GetCode("pagh");
		/// <summary>
		/// "3dpa" is the only tag in the class that starts with a digit. Every other tag starts
		/// with a lowercase letter.
		/// </summary>
		public static readonly int D3DPath = Utilities.GetCode("3dpa");
		/// <summary>
		/// As the last field, LastError is initialized last. A field added below it gets its
		/// GetCode call after this one during type initialization.
		/// </summary>
		public static readonly int LastError = Utilities.GetCode("lerr");
	}
} //namespace
