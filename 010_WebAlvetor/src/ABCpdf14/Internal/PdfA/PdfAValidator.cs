/*
 * Sets up a PDF/A validation pass for one requested conformance level, and holds the state that
 * pass works on. The constructor turns the level into a row index (0, 1 or 2) and a code, and asks
 * NValidation to fill up to three flag words for that code. The word at the row index becomes both
 * the active and the enabled flag set. The constructor then checks that the base validator's Flags
 * fit inside that set, initialises the shared object definitions and builds the cache. Last, it
 * creates empty collections for errors, warnings, objects, pending objects, streams and metadata.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using WebAlvetor.ABCpdf14.Atoms;
using WebAlvetor.ABCpdf14.Internal.PdfValidation;
using WebAlvetor.ABCpdf14.Objects;

namespace WebAlvetor.ABCpdf14.Internal.PdfA
{
	internal partial class PdfAValidator : PdfValidator
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private PdfALevel _pdfALevel;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private long _validationFlags;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private long _enabledValidationFlags;
		/// <summary>
		/// Built in the constructor with a reference back to this validator, once the flag sets are
		/// fixed.
		/// </summary>
		protected PdfAValidator.Cache _cache;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _isAborted;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _abortReason;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<PdfAObjectDefinitions.MessageInfo> _errors;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<PdfAObjectDefinitions.MessageInfo> _warnings;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private PdfVer _pdfVersion;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int _objectCount;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int _pageCount;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _hasOutputIntent;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Atom _outputIntent;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _hasDestOutputProfile;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ulong _destOutputProfileHash;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Atom _destOutputProfile;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _hasMetadata;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _hasStructTree;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Atom _secondaryOutputIntent;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _hasSecondaryProfile;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ulong _secondaryProfileHash;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Atom _secondaryProfile;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _isTagged;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _hasEmbeddedFiles;
		/// <summary>
		/// Keyed by an int, so enumeration follows ascending key order.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private SortedDictionary<int, ValidationObject> _objects;
		/// <summary>
		/// First-in, first-out: objects come off in the order they were added.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Queue<ValidationObject> _pendingObjects;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int[] _objectOffsets;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Signal[] _signals;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<Type3FontInfo> _type3Fonts;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<ContentsData> _contents;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<ContentStreamData> _contentStreams;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<EmbeddedPdfAData> _embeddedPdfAs;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<StreamData> _streams;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<MetadataData> _metadata;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int _errorCount;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int _warningCount;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private PdfAContentStreamValidator _contentStreamValidator;

		/// <summary>
		/// True only on an exact, case-sensitive match with one of three fixed strings; a null key
		/// matches none and returns false.
		/// </summary>
		private static bool IsReservedKey(string key)
		{
			return key == ad.bjx(1460762545) || key == ad.bjx(1460762265) || key == ad.bjx(1460762242);
		}

		/// <summary>
		/// Tests the string against 38 fixed strings in turn, stopping at the first exact match;
		/// null or anything unlisted returns false.
		/// </summary>
		private static bool IsKnownName(string str)
		{
			return str == ad.bjx(1460736826)
				|| str == ad.bjx(1460736789)
				|| str == ad.bjx(1460736808)
				|| str == ad.bjx(1460736772)
				|| str == ad.bjx(1460739219)
				|| str == ad.bjx(1460736875)
				|| str == ad.bjx(1460739203)
				|| str == ad.bjx(1460736854)
				|| str == ad.bjx(1460739300)
				|| str == ad.bjx(1460739264)
				|| str == ad.bjx(1460739286)
				|| str == ad.bjx(1460739245)
				|| str == ad.bjx(1460915081)
				|| str == ad.bjx(1460921134)
				|| str == ad.bjx(1460921123)
				|| str == ad.bjx(1460921112)
				|| str == ad.bjx(1460921101)
				|| str == ad.bjx(1460777170)
				|| str == ad.bjx(1460777159)
				|| str == ad.bjx(1460921090)
				|| str == ad.bjx(1460921335)
				|| str == ad.bjx(1460921324)
				|| str == ad.bjx(1460921313)
				|| str == ad.bjx(1460921302)
				|| str == ad.bjx(1460921291)
				|| str == ad.bjx(1460921280)
				|| str == ad.bjx(1460739467)
				|| str == ad.bjx(1460739137)
				|| str == ad.bjx(1460739191)
				|| str == ad.bjx(1460739112)
				|| str == ad.bjx(1460739544)
				|| str == ad.bjx(1460739379)
				|| str == ad.bjx(1460739532)
				|| str == ad.bjx(1460739513)
				|| str == ad.bjx(1460739396)
				|| str == ad.bjx(1460739338)
				|| str == ad.bjx(1460739362)
				|| str == ad.bjx(1460739572);
		}

		/// <summary>
		/// Passes false for the CMap flag, so a validator built here always has error and warning
		/// lists.
		/// </summary>
		public PdfAValidator(Doc doc, PdfALevel pdfALevel)
			: this(doc, pdfALevel, false)
		{
		}

		/// <summary>
		/// When skipInitialisationForCMap is true, _errors and _warnings stay null, while every
		/// other field is set up as usual.
		/// </summary>
		private PdfAValidator(Doc doc, PdfALevel pdfALevel, bool skipInitialisationForCMap)
			: base(doc)
		{
			this._pdfALevel = pdfALevel;
			int num;
			int validationFlags;
			// Each level yields a row index and a code. The three Part 1 levels share one code, as
			// do Part 2 and Part 3, and the row index tells them apart. For example, Part2u gives
			// row 1 with the Part 2 code, and Pdf gives row 0 with the Part 1 code.
			switch (this._pdfALevel)
			{
			case PdfALevel.Pdf:
				num = 0;
				validationFlags = Utilities.GetCode(ad.bjx(1460972573));
				break;
			case PdfALevel.Part1b:
				num = 1;
				validationFlags = Utilities.GetCode(ad.bjx(1460972573));
				break;
			case PdfALevel.Part1a:
				num = 2;
				validationFlags = Utilities.GetCode(ad.bjx(1460972573));
				break;
			case PdfALevel.Part2b:
				num = 0;
				validationFlags = Utilities.GetCode(ad.bjx(1460972562));
				break;
			case PdfALevel.Part2u:
				num = 1;
				validationFlags = Utilities.GetCode(ad.bjx(1460972562));
				break;
			case PdfALevel.Part2a:
				num = 2;
				validationFlags = Utilities.GetCode(ad.bjx(1460972562));
				break;
			case PdfALevel.Part3b:
				num = 0;
				validationFlags = Utilities.GetCode(ad.bjx(1460972551));
				break;
			case PdfALevel.Part3u:
				num = 1;
				validationFlags = Utilities.GetCode(ad.bjx(1460972551));
				break;
			case PdfALevel.Part3a:
				num = 2;
				validationFlags = Utilities.GetCode(ad.bjx(1460972551));
				break;
			default:
				// Any other enum value is rejected, with the message chosen by IsPdfA.
				throw new ArgumentException(this.IsPdfA ? ad.bjx(1460972796) : ad.bjx(1460986783), ad.bjx(1460972765));
			}
			long[] array = new long[3];
			// The return value is treated as the number of rows filled. For example, if it returns
			// 2, a row index of 2 (Part1a, Part2a or Part3a) is out of range and throws.
			if (num >= NValidation.GetValidationFlags(validationFlags, array, 3))
			{
				throw PDFException.Create(ad.bjx(1460972754));
			}
			// The enabled set starts out equal to the active set.
			this._validationFlags = (this._enabledValidationFlags = array[num]);
			// Flags goes through int before being widened to long, so a negative int keeps its
			// sign bits in the upper half.
			long num2 = (int)this.Flags;
			// Every bit set in Flags must also be set in the active flags. For example, Flags
			// 0b0110 against flags 0b0100 gives 0b0100, which differs from 0b0110, so it throws.
			if ((this._validationFlags & num2) != num2)
			{
				throw PDFException.Create(ad.bjx(1460972710));
			}
			// Runs before the cache is built and before any object is examined.
			PdfAObjectDefinitions.Init();
			this._cache = new PdfAValidator.Cache(this);
			if (!skipInitialisationForCMap)
			{
				this._errors = new List<PdfAObjectDefinitions.MessageInfo>();
				this._warnings = new List<PdfAObjectDefinitions.MessageInfo>();
			}
			// Starts with -1 in all three parts.
			this._pdfVersion = new PdfVer(-1, -1, -1);
			this._objects = new SortedDictionary<int, ValidationObject>();
			this._pendingObjects = new Queue<ValidationObject>();
			this._streams = new List<StreamData>();
			this._metadata = new List<MetadataData>();
		}
	}
}
