/*
 * Packs a string's first four characters into one int, first character highest.
 */
namespace WebAlvetor.ABCpdf5.Internal {
	internal sealed class Utilities{
		internal static int GetCode(string inVal) {
			// For "abcd", 0x61 shifted by 24, then 0x62 by 16, 0x63 by 8 and 0x64 give 0x61626364.
			// A string shorter than four characters throws IndexOutOfRangeException.
			return inVal[0]<<(8*3) | inVal[1]<<(8*2) | inVal[2]<<8 | inVal[3];
		}
	}
}
