/*
 * Declares PDF/A validation rules as static tables instead of procedural checks. Each ItemDef
 * pairs a PDF dictionary key with a dotted rule id and a Conditional that decides when the rule
 * applies. A DefSignal compares a Member against a value using a ComparisonType, and Conditional
 * wraps such signals. StreamDef, the item arrays and the signal arrays are built once in static
 * initializers, and the static constructor then sizes the ObjectTypes table. Fixed indices name
 * the signals shared across objects, with a count kept beside them.
 */
using System;
using System.Collections.Generic;
using WebAlvetor.ABCpdf14.Internal.PdfValidation;
using static WebAlvetor.ABCpdf14.Internal.PdfValidation.SignalConditionHelpers;

namespace WebAlvetor.ABCpdf14.Internal.PdfA {
	internal static partial class PdfAObjectDefinitions {
		// ----- Indirect signal indices -----
		public const int DeviceGrayGlobalIndex	 = 0;
		/// <summary>
		/// The global signal indices are contiguous from DeviceGrayGlobalIndex at 0, so each can
		/// index an array sized by GlobalSignalCount.
		/// </summary>
		public const int DeviceRGBGlobalIndex	 = 1;
		/// <summary>
		/// DeviceCMYK takes slot 2, between the RGB device slot and the two output-intent slots.
		/// </summary>
		public const int DeviceCMYKGlobalIndex	 = 2;
		/// <summary>
		/// Output-intent signals follow the three device colour-space slots at 3 and 4.
		/// </summary>
		public const int RGBOutputIntentGlobalIndex = 3;
		/// <summary>
		/// This is the highest index in use, so GlobalSignalCount must stay one above it.
		/// </summary>
		public const int CMYKOutputIntentGlobalIndex = 4;
		/// <summary>
		/// This is the length of any per-signal array, not an index. A new signal would take index
		/// 5 and raise this to 6; otherwise indexing with the new constant goes out of range.
		/// </summary>
		public const int GlobalSignalCount		 = 5;

		// ----- Stream def -----
		public static readonly ObjectDef StreamDef = new(
			"Stream",
			new KeyValuePair<string, ItemDef>[] {
					new KeyValuePair<string, ItemDef>("Length",
						new("PDFA4.Stream.Length",
							Conditional.FromDefSignal(
								new DefSignal(Member.Type, PdfObjectType.Catalogue, ComparisonType.NEq)))),
			});

		// ----- Image-thumbnail items (Height / Width / Filter / Decode) -----
		private static readonly ArrayDef ThumbnailDecodeArray = new ArrayDef(
				new ItemDef("PDFA4.Acroform.Widget.AP.I.Thumbnail.Decode",
					Conditional.False));

		/// <summary>
		/// The four thumbnail keys all use Conditional.False. Decode reuses ThumbnailDecodeArray,
		/// so its rule id applies to the array elements, not to a plain dictionary value.
		/// </summary>
		private static readonly KeyValuePair<string, ItemDef>[] ThumbnailItems = new KeyValuePair<string, ItemDef>[] {
				new KeyValuePair<string, ItemDef>("Height",
					new("PDFA4.Acroform.Widget.AP.I.Thumbnail.Height",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("Width",
					new("PDFA4.Acroform.Widget.AP.I.Thumbnail.Width",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("Filter",
					new("PDFA4.Acroform.Widget.AP.I.Thumbnail.Filter",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("Decode", ThumbnailDecodeArray),
		};

		// ----- Nested-action (A) lookups -----
		private static readonly KeyValuePair<string, ItemDef>[] NestedActionItems = new KeyValuePair<string, ItemDef>[] {
				new KeyValuePair<string, ItemDef>("S",
					new("PDFA4.ActionNested.A.S",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("Type",
					new("PDFA4.ActionNested.A.Type",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("D",
					new("PDFA4.ActionNested.A.D",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("DOS",
					new("PDFA4.ActionNested.A.DOS",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("F",
					new("PDFA4.ActionNested.A.F",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("JavaScript",
					new("PDFA4.ActionNested.A.JavaScript",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("Launch",
					new("PDFA4.ActionNested.A.Launch",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("Mac",
					new("PDFA4.ActionNested.A.Mac",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("Named",
					new("PDFA4.ActionNested.A.Named",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("NewWindow",
					new("PDFA4.ActionNested.A.NewWindow",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("Next",
					new("PDFA4.ActionNested.A.Next",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("Next -> +Array",
					new("PDFA4.ActionNested.A.Next -> +Array",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("Next -> +Dict",
					new("PDFA4.ActionNested.A.Next -> +Dict",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("Next -> +Dict (Sub)",
					new("PDFA4.ActionNested.A.Next -> +Dict (Sub)",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("OpenURI",
					new("PDFA4.ActionNested.A.OpenURI",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("ResetForm",
					new("PDFA4.ActionNested.A.ResetForm",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("SourceModel",
					new("PDFA4.ActionNested.A.SourceModel",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("Trans",
					new("PDFA4.ActionNested.A.Trans",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("URI",
					new("PDFA4.ActionNested.A.URI",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("URL",
					new("PDFA4.ActionNested.A.URL",
						Conditional.False)),
		};

		// ----- Form-event helpers -----
		private static readonly KeyValuePair<string, ItemDef>[] FormEventItems = new KeyValuePair<string, ItemDef>[] {
				new KeyValuePair<string, ItemDef>("E",
					new("PDFA4.Res.XForm.AA.Event.Form.E",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("X",
					new("PDFA4.Res.XForm.AA.Event.Form.X",
						Conditional.False)),
		};

		/// <summary>
		/// This single signal compares XForm_AA_Event_Form_Prohibited for equality against
		/// Conditional.False.
		/// </summary>
		private static readonly DefSignal[] FormProhibitedSignals = new DefSignal[] {
				new DefSignal(Member.XForm_AA_Event_Form_Prohibited, Conditional.False, ComparisonType.Eq),
		};

		/// <summary>
		/// Both signals are evaluated together. The Acroform field count is compared for equality
		/// against Conditional.False, and the form-event member must be at most MaxRepeatCount
		/// (LtEq), so a count equal to MaxRepeatCount still passes.
		/// </summary>
		private static readonly DefSignal[] FormEventSignals = new DefSignal[] {
				new DefSignal(Member.Acroform_fieldCount, Conditional.False, ComparisonType.Eq),
				new DefSignal(Member.XForm_AA_Event_Form, MaxRepeatCount, ComparisonType.LtEq),
		};

		// ----- Shared 4-key prohibition helpers (Catalogue/Page AA) -----
		private static readonly KeyValuePair<string, ItemDef>[] PageFormProhibitionItems = new KeyValuePair<string, ItemDef>[] {
				new KeyValuePair<string, ItemDef>("Act",
					new("PDFA4.Page.AA.F.Prohibition.Act",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("A",
					new("PDFA4.CatA.F.Prohibition.A",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("PV",
					new("PDFA4.Page.AA.F.Prohibition.PV",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("PI",
					new("PDFA4.Page.AA.F.Prohibition.PI",
						Conditional.False)),
		};

		/// <summary>
		/// This group uses the same four keys, Act, A, PV and PI, as the page-form group, but under
		/// page-close (PC) rule ids. Keep the key order and spelling consistent across these
		/// groups.
		/// </summary>
		private static readonly KeyValuePair<string, ItemDef>[] PageCloseProhibitionItems = new KeyValuePair<string, ItemDef>[] {
				new KeyValuePair<string, ItemDef>("Act",
					new("PDFA4.Page.AA.PC.Prohibition.Act",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("A",
					new("PDFA4.Page.AA.PC.Prohibition.A",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("PV",
					new("PDFA4.Page.AA.PC.Prohibition.PV",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("PI",
					new("PDFA4.Page.AA.PC.Prohibition.PI",
						Conditional.False)),
		};

		/// <summary>
		/// This is the page-open (PO) version of the four-key prohibition group. Only the rule-id
		/// prefix differs from the PC group.
		/// </summary>
		private static readonly KeyValuePair<string, ItemDef>[] PageOpenProhibitionItems = new KeyValuePair<string, ItemDef>[] {
				new KeyValuePair<string, ItemDef>("Act",
					new("PDFA4.Page.AA.PO.Prohibition.Act",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("A",
					new("PDFA4.Page.AA.PO.Prohibition.A",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("PV",
					new("PDFA4.Page.AA.PO.Prohibition.PV",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("PI",
					new("PDFA4.Page.AA.PO.Prohibition.PI",
						Conditional.False)),
		};

		/// <summary>
		/// This is the catalogue will-close (WC) version of the four-key group, so its ids start
		/// with Cat.AA instead of Page.AA.
		/// </summary>
		private static readonly KeyValuePair<string, ItemDef>[] WillCloseProhibitionItems = new KeyValuePair<string, ItemDef>[] {
				new KeyValuePair<string, ItemDef>("Act",
					new("PDFA4.Cat.AA.WC.Prohibition.Act",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("A",
					new("PDFA4.Cat.AA.WC.Prohibition.A",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("PV",
					new("PDFA4.Cat.AA.WC.Prohibition.PV",
						Conditional.False)),
				new KeyValuePair<string, ItemDef>("PI",
					new("PDFA4.Cat.AA.WC.Prohibition.PI",
						Conditional.False)),
		};

		private static readonly ObjectDef[] AnnotationDefs;

		/// <summary>
		/// This carries the same rule id and signal as StreamDef's Length item: Length is checked
		/// only when the object's Type is not Catalogue. The condition here is built with
		/// UnaryConditional rather than Conditional.FromDefSignal, and the fully qualified names
		/// refer to the same types that the using directives import.
		/// </summary>
		private static readonly PdfAObjectDefinitions.aqm[] StreamLengthRules = new PdfAObjectDefinitions.aqm[] {
				new PdfAObjectDefinitions.aqm("PDFA4.Stream.Length",
					WebAlvetor.ABCpdf14.Internal.PdfValidation.SignalConditionHelpers.UnaryConditional(
						new WebAlvetor.ABCpdf14.Internal.PdfValidation.DefSignal(
							WebAlvetor.ABCpdf14.Internal.PdfValidation.SignalConditionHelpers.Member.Type,
							WebAlvetor.ABCpdf14.Internal.PdfValidation.PdfObjectType.Catalogue,
							WebAlvetor.ABCpdf14.Internal.PdfValidation.SignalConditionHelpers.ComparisonType.NEq))),
		};

		/// <summary>
		/// Stays null until the static constructor runs. After that it holds one slot per
		/// PdfObjectType value, up to PdfValidator.LastPdfObjType.
		/// </summary>
		private static PdfObjectType[] ObjectTypes;

		/// <summary>
		/// Static initializers run in textual order before this body, so every table above exists
		/// once ObjectTypes is allocated.
		/// </summary>
		static PdfAObjectDefinitions() {
			// The length is LastPdfObjType + 1 so that LastPdfObjType itself is a valid index. If
			// it were 12, the array would have 13 slots, indexed 0 to 12. Every element starts as
			// default(PdfObjectType).
			ObjectTypes = new PdfObjectType[WebAlvetor.ABCpdf14.Internal.PdfValidation.PdfValidator.LastPdfObjType + 1];
		}
	}
}
