/*
 * Declares shared numbering and static tables for PDF/A object definitions: five index constants
 * with their count, and arrays of entry pairs, signals, object definitions and type rules.
 */
using System.Collections.Generic;
using WebAlvetor.ABCpdf12.Internal.PdfValidation;

namespace WebAlvetor.ABCpdf12.Internal.PdfA {
    internal static partial class PdfAObjectDefinitions {
        /// <summary>
        /// The five index constants run 0 through 4 without gaps, so each fits an array of
        /// GlobalSignalCount slots.
        /// </summary>
        public const int DeviceGrayGlobalIndex = 0;
        public const int DeviceRGBGlobalIndex = 1;
        public const int DeviceCMYKGlobalIndex = 2;
        public const int RGBOutputIntentGlobalIndex = 3;
        public const int CMYKOutputIntentGlobalIndex = 4;
        /// <summary>
        /// One past the highest index above; a new index needs this count raised.
        /// </summary>
        public const int GlobalSignalCount = 5;
        
        /// <summary>
        /// Static readonly fields can be assigned only during type initialization, though array
        /// contents stay changeable.
        /// </summary>
        public static readonly ObjectDef StreamDef;
        private static readonly ArrayDef sharedArrayDef;
        private static readonly KeyValuePair<string, ItemDef>[] firstEntries;
        private static readonly KeyValuePair<string, ItemDef>[] secondEntries;
        private static readonly KeyValuePair<string, ItemDef>[] thirdEntries;
        private static readonly DefSignal[] globalSignals;
        private static readonly DefSignal[] localSignals;
        private static readonly KeyValuePair<string, ItemDef>[] fourthEntries;
        private static readonly KeyValuePair<string, ItemDef>[] fifthEntries;
        private static readonly KeyValuePair<string, ItemDef>[] sixthEntries;
        private static readonly KeyValuePair<string, ItemDef>[] seventhEntries;
        private static readonly ObjectDef[] objectDefs;
        private static readonly TypeRule[] typeRules;
        /// <summary>
        /// Not readonly, so this field can be reassigned after type initialization.
        /// </summary>
        private static PdfObjectType[] objectTypes;
    }
}
