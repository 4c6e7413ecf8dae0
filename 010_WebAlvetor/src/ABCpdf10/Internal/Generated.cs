/*
 * Defines two static tables of integer codes, each field set once from Utilities.GetCode applied
 * to a four-character tag. AtomMethod holds codes named for operations on atoms, such as type
 * checks, hashing, value access and array or dictionary editing. ObjectMethod holds codes named
 * for operations on pages, form fields, outlines, streams, images and text. Nothing here calls
 * native code; the tables only give each operation name a fixed Int32 so other code can refer to
 * it by name. The two tables are independent, so the same tag may appear in each.
 */
using System;
using System.Runtime;
using System.Security;

using WebAlvetor.ABCpdf10.Atoms;
using WebAlvetor.ABCpdf10.Internal;

namespace WebAlvetor.ABCpdf10.Internal
{
	#region Atom Methods

	/// <summary>
	/// Codes named for atom-level operations. These are static readonly fields, not constants, so
	/// they are computed when the class is first touched. They cannot serve as case labels in a
	/// switch statement; compare them with == or an if chain instead.
	/// </summary>
	internal static class AtomMethod
	{
		/// <summary>
		/// Each initializer runs once, in declaration order, during static initialization of the
		/// class. If GetCode throws for any tag, the class fails to initialize and every later
		/// access raises TypeInitializationException.
		/// </summary>
		public static readonly Int32 Type = Utilities.GetCode("type");
		public static readonly Int32 Hash = Utilities.GetCode("hash");
		public static readonly Int32 ValueHash = Utilities.GetCode("vhsh");
		public static readonly Int32 Detached = Utilities.GetCode("deta");
		/// <summary>
		/// The leading underscore keeps this field from hiding the ToString method every type
		/// inherits from object.
		/// </summary>
		public static readonly Int32 _ToString = Utilities.GetCode("tost");
		public static readonly Int32 Copy = Utilities.GetCode("copy");
		public static readonly Int32 Dict = Utilities.GetCode("dict");
		public static readonly Int32 Data = Utilities.GetCode("data");
		public static readonly Int32 BoolValue = Utilities.GetCode("bool");
		public static readonly Int32 IntValue = Utilities.GetCode("intv");
		public static readonly Int32 DblValue = Utilities.GetCode("dblv");
		public static readonly Int32 Text = Utilities.GetCode("text");
		public static readonly Int32 Name = Utilities.GetCode("name");
		public static readonly Int32 Item = Utilities.GetCode("item");
		public static readonly Int32 Integers = Utilities.GetCode("ints");
		public static readonly Int32 Doubles = Utilities.GetCode("dbls");
		public static readonly Int32 Strings = Utilities.GetCode("strs");
		/// <summary>
		/// Array length and dictionary length use separate tags, lena here and lend below, so a
		/// count request has to pick the code that matches the container kind.
		/// </summary>
		public static readonly Int32 ArrayCount = Utilities.GetCode("lena");
		/// <summary>
		/// The clear codes are split the same way: clra here for arrays, clrd below for
		/// dictionaries.
		/// </summary>
		public static readonly Int32 ArrayClear = Utilities.GetCode("clra");
		public static readonly Int32 Append = Utilities.GetCode("apnd");
		public static readonly Int32 Insert = Utilities.GetCode("inst");
		public static readonly Int32 RemoveAt = Utilities.GetCode("rmat");
		public static readonly Int32 OpAtoms = Utilities.GetCode("opat");
		public static readonly Int32 RemoveRange = Utilities.GetCode("rmra");
		public static readonly Int32 DictCount = Utilities.GetCode("lend");
		public static readonly Int32 DictClear = Utilities.GetCode("clrd");
		public static readonly Int32 Delete = Utilities.GetCode("dele");
		/// <summary>
		/// Value uses the same tag as ObjectMethod.Value, so both fields hold whatever GetCode
		/// returns for valu. Code that mixes the two tables cannot tell them apart by value.
		/// </summary>
		public static readonly Int32 Value = Utilities.GetCode("valu");
		public static readonly Int32 Key = Utilities.GetCode("keyv");
		public static readonly Int32 RefID = Utilities.GetCode("reid");
		public static readonly Int32 RefGen = Utilities.GetCode("regn");
	}

	#endregion

	#region Object Methods

	/// <summary>
	/// Codes named for operations on document objects. Several names reuse tags from AtomMethod:
	/// data, name, valu, and text for ContentAsText. Insert uses inse where AtomMethod.Insert uses
	/// inst, so the two Insert fields hold different codes.
	/// </summary>
	internal static class ObjectMethod
	{
		public static readonly Int32 Pages = Utilities.GetCode("pags");
		public static readonly Int32 Page = Utilities.GetCode("page");
		public static readonly Int32 Rect = Utilities.GetCode("rect");
		public static readonly Int32 Parent = Utilities.GetCode("prnt");
		/// <summary>
		/// Detach uses the same tag as AtomMethod.Detached, so both fields hold the same code
		/// despite their different names.
		/// </summary>
		public static readonly Int32 Detach = Utilities.GetCode("deta");
		public static readonly Int32 Components = Utilities.GetCode("comp");
		public static readonly Int32 ColorSpaceType = Utilities.GetCode("csty");
		public static readonly Int32 ColorSpace = Utilities.GetCode("cols");
		public static readonly Int32 Truncated = Utilities.GetCode("trun");
		public static readonly Int32 Value = Utilities.GetCode("valu");
		public static readonly Int32 Revision = Utilities.GetCode("revi");
		public static readonly Int32 Outline = Utilities.GetCode("outl");
		public static readonly Int32 FieldNames = Utilities.GetCode("flna");
		public static readonly Int32 FieldIDs = Utilities.GetCode("flid");
		public static readonly Int32 Fields = Utilities.GetCode("flds");
		public static readonly Int32 Analyze = Utilities.GetCode("anal");
		public static readonly Int32 Subset = Utilities.GetCode("subs");
		public static readonly Int32 FieldType = Utilities.GetCode("flty");
		public static readonly Int32 FieldValue = Utilities.GetCode("flva");
		public static readonly Int32 FullName = Utilities.GetCode("flna");
		public static readonly Int32 FieldOptions = Utilities.GetCode("flop");
		public static readonly Int32 Stamp = Utilities.GetCode("stam");
		public static readonly Int32 PartialName = Utilities.GetCode("pana");
		public static readonly Int32 Focus = Utilities.GetCode("focu");
		public static readonly Int32 Format = Utilities.GetCode("frmt");
		public static readonly Int32 MultiSelect = Utilities.GetCode("muls");
		public static readonly Int32 SubType = Utilities.GetCode("sbty");
		public static readonly Int32 Contents = Utilities.GetCode("cont");
		public static readonly Int32 UpdateAppearance = Utilities.GetCode("upap");
		public static readonly Int32 TextDirection = Utilities.GetCode("txdi");
		public static readonly Int32 Open = Utilities.GetCode("open");
		public static readonly Int32 Title = Utilities.GetCode("titl");
		public static readonly Int32 Kids = Utilities.GetCode("kids");
		public static readonly Int32 Insert = Utilities.GetCode("inse");
		public static readonly Int32 Attach = Utilities.GetCode("atta");
		public static readonly Int32 Count = Utilities.GetCode("coun");
		public static readonly Int32 Layers = Utilities.GetCode("lyrs");
		public static readonly Int32 Annotations = Utilities.GetCode("anno");
		public static readonly Int32 Rotate = Utilities.GetCode("rota");
		public static readonly Int32 Separations = Utilities.GetCode("seps");
		public static readonly Int32 Recolor = Utilities.GetCode("rclr");
		public static readonly Int32 ExternalizeInlineImages = Utilities.GetCode("xiim");
		public static readonly Int32 VectorizeText = Utilities.GetCode("vctx");
		public static readonly Int32 ReadAtom = Utilities.GetCode("rato");
		public static readonly Int32 ReadImageOnProcessBI = Utilities.GetCode("riim");
		public static readonly Int32 RenderPatternRGB8 = Utilities.GetCode("rpr8");
		public static readonly Int32 RenderShadingRGB8 = Utilities.GetCode("rsr8");
		public static readonly Int32 ContentAsText = Utilities.GetCode("text");
		/// <summary>
		/// The three SVG variants differ only in the trailing digit of their tags, svg1 to svg3, so
		/// each maps to its own code.
		/// </summary>
		public static readonly Int32 ContentAsSvg = Utilities.GetCode("svg1");
		public static readonly Int32 ContentAsSvgPlus = Utilities.GetCode("svg2");
		public static readonly Int32 ContentAsSvgPlus2 = Utilities.GetCode("svg3");
		public static readonly Int32 Name = Utilities.GetCode("name");
		public static readonly Int32 Space = Utilities.GetCode("spac");
		public static readonly Int32 ICCProfile = Utilities.GetCode("iccp");
		public static readonly Int32 EncodeText = Utilities.GetCode("ectx");
		public static readonly Int32 TextContent = Utilities.GetCode("txct");
		public static readonly Int32 RegenerateToUnicode = Utilities.GetCode("reun");
		/// <summary>
		/// The tag here is size rather than one built from the field name, so a search by tag for
		/// Length has to look for size.
		/// </summary>
		public static readonly Int32 Length = Utilities.GetCode("size");
		public static readonly Int32 Encoded = Utilities.GetCode("enco");
		public static readonly Int32 Data = Utilities.GetCode("data");
		public static readonly Int32 AppendData = Utilities.GetCode("apda");
		public static readonly Int32 ResetData = Utilities.GetCode("reda");
		public static readonly Int32 CopyData = Utilities.GetCode("coda");
		/// <summary>
		/// Compress is followed by one code per named encoding: Flate, LZW, ASCIIHex, ASCII85 and
		/// RunLength. The image encodings JPEG, CCITT, JPEG 2000 and JBIG2 get their own codes
		/// further down.
		/// </summary>
		public static readonly Int32 Compress = Utilities.GetCode("cmpr");
		public static readonly Int32 CompressFlate = Utilities.GetCode("cmfl");
		public static readonly Int32 CompressLzw = Utilities.GetCode("cmlz");
		public static readonly Int32 CompressAsciiHex = Utilities.GetCode("cmah");
		public static readonly Int32 CompressAscii85 = Utilities.GetCode("cma8");
		public static readonly Int32 CompressRunLength = Utilities.GetCode("cmrl");
		public static readonly Int32 Decompress = Utilities.GetCode("deco");
		public static readonly Int32 ClearData = Utilities.GetCode("clda");
		public static readonly Int32 EncodingFormat = Utilities.GetCode("enfm");
		public static readonly Int32 AllEncodingFormats = Utilities.GetCode("aenf");
		public static readonly Int32 CMapInt32 = Utilities.GetCode("cmai");
		public static readonly Int32 ValidateXMP = Utilities.GetCode("vxmp");
		public static readonly Int32 GetXMPIdentification = Utilities.GetCode("gxid");
		public static readonly Int32 DataHash = Utilities.GetCode("daha");
		public static readonly Int32 Width = Utilities.GetCode("wide");
		public static readonly Int32 Height = Utilities.GetCode("high");
		public static readonly Int32 BitsPerComponent = Utilities.GetCode("bpco");
		public static readonly Int32 AutoFix = Utilities.GetCode("afix");
		public static readonly Int32 ImageMask = Utilities.GetCode("imma");
		public static readonly Int32 Alpha = Utilities.GetCode("alph");
		public static readonly Int32 Chromakey = Utilities.GetCode("chro");
		public static readonly Int32 Grayscale = Utilities.GetCode("gray");
		public static readonly Int32 CompressJPEG = Utilities.GetCode("jpeg");
		public static readonly Int32 CompressCCITT = Utilities.GetCode("ccit");
		public static readonly Int32 CompressJPEG2000 = Utilities.GetCode("jp2k");
		public static readonly Int32 CompressJBIG2 = Utilities.GetCode("jbg2");
		public static readonly Int32 GetRgb8 = Utilities.GetCode("rgb8");
		public static readonly Int32 RgbIsReallyGrayscale = Utilities.GetCode("isgr");
		public static readonly Int32 GrayscaleIsReallyBlackAndWhite = Utilities.GetCode("isbw");
		public static readonly Int32 SetProfile = Utilities.GetCode("sepr");
		public static readonly Int32 Transform = Utilities.GetCode("tran");
		public static readonly Int32 ClippingPath = Utilities.GetCode("clip");
		public static readonly Int32 XObject = Utilities.GetCode("xobj");
		public static readonly Int32 ImageName = Utilities.GetCode("imna");
		public static readonly Int32 Characters = Utilities.GetCode("char");
		public static readonly Int32 Lines = Utilities.GetCode("line");
		public static readonly Int32 Previous = Utilities.GetCode("prev");
		/// <summary>
		/// These four text-position codes use the tags enps, txfu, txst and txnx. FullText is txfu,
		/// kept apart from the text tag that ContentAsText already takes.
		/// </summary>
		public static readonly Int32 EndPos = Utilities.GetCode("enps");
		public static readonly Int32 FullText = Utilities.GetCode("txfu");
		public static readonly Int32 TextStart = Utilities.GetCode("txst");
		public static readonly Int32 TextNext = Utilities.GetCode("txnx");
		/// <summary>
		/// The closing group gives width and height codes for content, scroll and page extents,
		/// plus a page offset. Each tag is its group's three-letter prefix followed by w, h or o:
		/// cntw and cnth, scrw and scrh, pago, pagw and pagh.
		/// </summary>
		public static readonly Int32 ContentWidth = Utilities.GetCode("cntw");
		public static readonly Int32 ContentHeight = Utilities.GetCode("cnth");
		public static readonly Int32 ScrollWidth = Utilities.GetCode("scrw");
		public static readonly Int32 ScrollHeight = Utilities.GetCode("scrh");
		public static readonly Int32 PageOffset = Utilities.GetCode("pago");
		public static readonly Int32 PageWidth = Utilities.GetCode("pagw");
		public static readonly Int32 PageHeight = Utilities.GetCode("pagh");
	}

	#endregion
}
