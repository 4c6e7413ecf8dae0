/*
 * Holds the PDF/A validation definition tables as static state: five constant global signal
 * indices, then static arrays of item, signal, object and entry definitions that the partial class
 * shares.
 */
using WebAlvetor.ABCpdf14.Internal.PdfValidation;

namespace WebAlvetor.ABCpdf14.Internal.PdfA
{
	internal static partial class PdfAObjectDefinitions
	{
		/// <summary>
		/// The five global indices run 0 through 4 with no gaps or repeats, so each one stays below
		/// GlobalSignalCount and can index an array of that length.
		/// </summary>
		public const int DeviceGrayGlobalIndex = 0;

		public const int DeviceRGBGlobalIndex = 1;

		public const int DeviceCMYKGlobalIndex = 2;

		public const int RGBOutputIntentGlobalIndex = 3;

		public const int CMYKOutputIntentGlobalIndex = 4;

		/// <summary>
		/// Matches the number of global indices above (highest index 4, plus 1, gives 5); keep the
		/// two in step when adding an index.
		/// </summary>
		public const int GlobalSignalCount = 5;

		public static readonly ObjectDef StreamDef;

		private static readonly ArrayDef arrayDef;

		private static readonly System.Collections.Generic.KeyValuePair<string, ItemDef>[] items0;

		private static readonly System.Collections.Generic.KeyValuePair<string, ItemDef>[] items1;

		private static readonly System.Collections.Generic.KeyValuePair<string, ItemDef>[] items2;

		private static readonly DefSignal[] signals0;

		private static readonly DefSignal[] signals1;

		private static readonly System.Collections.Generic.KeyValuePair<string, ItemDef>[] items3;

		private static readonly System.Collections.Generic.KeyValuePair<string, ItemDef>[] items4;

		private static readonly System.Collections.Generic.KeyValuePair<string, ItemDef>[] items5;

		private static readonly System.Collections.Generic.KeyValuePair<string, ItemDef>[] items6;

		private static readonly ObjectDef[] objectDefs;

		private static readonly PdfAObjectDefinitions.DefinitionEntry[] entries;

		/// <summary>
		/// Unlike the other tables this field is not readonly, so it can be reassigned after type
		/// initialization.
		/// </summary>
		private static PdfObjectType[] objectTypes;
	}
}
