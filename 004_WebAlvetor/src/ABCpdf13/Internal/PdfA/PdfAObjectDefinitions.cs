/*
 * Holds shared static state used in PDF/A checks: fixed global signal indices for the device
 * colour spaces and output intents, and read-only tables of key definitions, signals and object
 * definitions. Every member is static, so all callers share one copy.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using WebAlvetor.ABCpdf13.Atoms;
using WebAlvetor.ABCpdf13.Objects;
using WebAlvetor.ABCpdf13.Objects.Xref;
using WebAlvetor.ABCpdf13.Internal;
using WebAlvetor.ABCpdf13.Internal.PdfValidation;

namespace WebAlvetor.ABCpdf13.Internal.PdfA
{
	// Provides functionality required for PDF/A validation.
	internal static partial class PdfAObjectDefinitions
	{
		/// <summary>
		/// The five global indices run from 0 to 4 without gaps, so each one can address its own
		/// slot in a collection sized by GlobalSignalCount.
		/// </summary>
		public const int DeviceGrayGlobalIndex = 0;

		public const int DeviceRGBGlobalIndex = 1;

		public const int DeviceCMYKGlobalIndex = 2;

		public const int RGBOutputIntentGlobalIndex = 3;

		public const int CMYKOutputIntentGlobalIndex = 4;

		/// <summary>
		/// Equals the highest global index plus one (4 + 1 = 5), so adding an index means raising
		/// this count too.
		/// </summary>
		public const int GlobalSignalCount = 5;

		/// <summary>
		/// Being static readonly, it can only be assigned while the type initializes, and is then
		/// shared by every caller.
		/// </summary>
		public static readonly ObjectDef StreamDef;

		private static readonly ArrayDef arrayDefinition;

		private static readonly KeyValuePair<string, ItemDef>[] firstKeyDefinitions;

		private static readonly KeyValuePair<string, ItemDef>[] secondKeyDefinitions;

		private static readonly KeyValuePair<string, ItemDef>[] thirdKeyDefinitions;

		private static readonly DefSignal[] firstSignals;

		private static readonly DefSignal[] secondSignals;

		private static readonly KeyValuePair<string, ItemDef>[] fourthKeyDefinitions;

		private static readonly KeyValuePair<string, ItemDef>[] fifthKeyDefinitions;

		private static readonly KeyValuePair<string, ItemDef>[] sixthKeyDefinitions;

		private static readonly KeyValuePair<string, ItemDef>[] seventhKeyDefinitions;

		private static readonly ObjectDef[] objectDefinitions;

		private static readonly aii[] entries;

		/// <summary>
		/// Unlike the other tables, this field is not readonly, so it can be reassigned after type
		/// initialization.
		/// </summary>
		private static PdfObjectType[] objectTypes;
	}
}
