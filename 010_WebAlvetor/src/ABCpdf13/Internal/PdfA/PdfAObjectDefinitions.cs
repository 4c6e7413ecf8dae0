using System;
using System.Collections.Generic;
using System.IO;
using WebAlvetor.ABCpdf13;
using WebAlvetor.ABCpdf13.Internal;
using WebAlvetor.ABCpdf13.Internal.PdfValidation;

namespace WebAlvetor.ABCpdf13.Internal.PdfA
{
	/// <summary>
	/// PDF/A specific object definitions. Object, array, item, and signal
	/// definitions should be pretty close to the specification.
	/// </summary>
	static partial class PdfAObjectDefinitions
	{
		#region global signals
		// PDF/A specific signals are separated out from the main validator. Handling them
		// separately means we can keep the same file list and keep the base clean. It makes
		// it easier to find PDF/A specific handling and definitions.

		/// <summary>
		/// DeviceGray for output intent processing.
		/// </summary>
		public const int DeviceGrayGlobalIndex = 0;

		/// <summary>
		/// DeviceRGB for output intent processing.
		/// </summary>
		public const int DeviceRGBGlobalIndex = 1;

		/// <summary>
		/// DeviceCMYK for output intent processing.
		/// </summary>
		public const int DeviceCMYKGlobalIndex = 2;

		/// <summary>
		/// RGB output intent for output intent processing.
		/// </summary>
		public const int RGBOutputIntentGlobalIndex = 3;

		/// <summary>
		/// CMYK output intent for output intent processing.
		/// </summary>
		public const int CMYKOutputIntentGlobalIndex = 4;

		/// <summary>
		/// Number of different global states to track. These are separate from the
		/// generic signals as they contain specific knowledge abot PDF/A.
		/// </summary>
		public const int GlobalSignalCount = 5;
		#endregion

		#region stream definitions
		/// <summary>
		/// Stream validation object.
		/// </summary>
		public static readonly ObjectDef StreamDef;

		/// <summary>
		/// Stream validation array.
		/// </summary>
		static readonly ArrayDef StreamArrayDef;

		/// <summary>
		/// Stream validation items.
		/// </summary>
		static readonly KeyValuePair<string, ItemDef>[] StreamItemDefs;

		/// <summary>
		/// DCTDecode validation items.
		/// </summary>
		static readonly KeyValuePair<string, ItemDef>[] DCTItemDefs;

		/// <summary>
		/// JPXDecode validation items.
		/// </summary>
		static readonly KeyValuePair<string, ItemDef>[] JPXItemDefs;

		/// <summary>
		/// Set for DCT streams.
		/// </summary>
		static readonly DefSignal[] DCTSignals;

		/// <summary>
		/// Set for JPX streams.
		/// </summary>
		static readonly DefSignal[] JPXSignals;
		#endregion

		#region font validation definitions
		/// <summary>
		/// Font dictionary validation items.
		/// </summary>
		static readonly KeyValuePair<string, ItemDef>[] FontItemDefs;

		/// <summary>
		/// Font descriptor validation items.
		/// </summary>
		static readonly KeyValuePair<string, ItemDef>[] FontDescItemDefs;

		/// <summary>
		/// Font data validation items.
		/// </summary>
		static readonly KeyValuePair<string, ItemDef>[] FontDataItemDefs;

		/// <summary>
		/// Font object validation items.
		/// </summary>
		static readonly KeyValuePair<string, ItemDef>[] Type1ItemDefs;
		#endregion

		#region object definitions
		/// <summary>
		/// Basic object definitions.
		/// </summary>
		static readonly ObjectDef[] WellKnownObjectDefs;
		#endregion

		#region operand counts
		/// <summary>
		/// Describes min and max operand counts for an operator.
		/// </summary>
		class OperandRange
		{
			/// <summary>
			/// Creates an operator definition.
			/// </summary>
			/// <param name="min">
			/// Lowest number of allowed operands.
			/// </param>
			/// <param name="max">
			/// Highest number of allowed operands.
			/// </param>
			public OperandRange(int min, int max)
			{
				// No check that min does not exceed max; callers pass the range as given, and a
				// count n is in range when Min <= n <= Max.
				Min = min;
				// Min and Max are public mutable fields, and one instance may sit in several
				// opcode slots of OperandCounts, so changing a field here changes the range for
				// every opcode that shares it.
				Max = max;
			}

			/// <summary>
			/// Lowest number of operands for this operator.
			/// </summary>
			public int Min;

			/// <summary>
			/// Highest number of operands for this operator.
			/// </summary>
			public int Max;
		}

		/// <summary>
		/// Operand counts indexed by opcode.
		/// </summary>
		static readonly OperandRange[] OperandCounts;
		#endregion

		/// <summary>
		/// Specifics on name uses.
		/// </summary>
		static PdfObjectType[] NameTypes;
	}
}
