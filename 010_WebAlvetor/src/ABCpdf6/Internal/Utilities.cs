using System;
using System.Drawing.Imaging;
using System.IO;
using WebAlvetor.ABCpdf6.Atoms;
using WebAlvetor.ABCpdf6.Objects;
using Microsoft.Win32;
using System.Text;
using System.Diagnostics.CodeAnalysis;

namespace WebAlvetor.ABCpdf6.Internal
{
	/// <summary>
	/// Useful utilities.
	/// </summary>
	sealed internal class Utilities
	{
		internal static readonly IntPtr NegOnePtr = new IntPtr(-1L);

		#region GetCode
		/// <summary>
		/// Create an integer id, based on the first four characters of the string.
		/// </summary>
		internal static int GetCode(string inVal)
		{
			// Packs one character per byte: "abcd" gives 0x61626364. Characters above 0xFF spill
			// into the neighbouring bytes, and fewer than four characters throws.
			return (inVal[0]<<24)|(inVal[1]<<16)|(inVal[2]<<8)|(inVal[3]);
		}
		#endregion

		#region FindFileExtension
		/// <summary>
		/// Get the extension from a path.  Without the "."
		/// </summary>
		public static string FindFileExtension(string inPath)
		{
			// "a.tar.gz" gives "gz", and no dot gives "". A dot in a folder name also counts:
			// "d.x\f" gives "x\f".
			int i = inPath.LastIndexOf('.');
			if (i >= 0)
			{
				return inPath.Substring(i+1, inPath.Length-i-1);
			}
			return "";
		}
		#endregion

		#region FindFileName
		/// <summary>
		/// Assume the last part of a path is the file name.
		/// </summary>
		public static string FindFileName(string inPath)
		{
			// Only the backslash is treated as a separator.
			int i = inPath.LastIndexOf('\\');
			if (i >= 0)
			{
				return inPath.Substring(i+1, inPath.Length-i-1);
			}
			return inPath;
		}
		#endregion

		#region FindURLFileName
		/// <summary>
		/// Assume the last part of a url path is the file name.
		/// </summary>
		public static string FindURLFileName(string inPath)
		{
			int i = inPath.LastIndexOf('/');
			if (i >= 0)
			{
				return inPath.Substring(i+1, inPath.Length-i-1);
			}
			return inPath;
		}
		#endregion

		#region ArraySummary
		/// <summary>
		/// Get a debugging display string for a byte array.
		/// </summary>
		public static string ArraySummary(byte[] inArray)
		{
			return StreamSummary(new MemoryStream(inArray));
		}
		#endregion

		#region StreamSummary
		/// <summary>
		/// Get a debugging display string for a stream.
		/// </summary>
		public static string StreamSummary(Stream inStream)
		{
			return StreamSummary(inStream, 16);
		}

		/// <summary>
		/// NB this function will change the stream position.
		/// </summary>
		public static string StreamSummary(Stream inStream, int theNum)
		{
			int theOldPos = (int) inStream.Position;
			int theVal = 0;
			string theLoc = "";
			string theVals = "";

			theLoc = "At "+theOldPos.ToString()+" of "+inStream.Length+".";

			inStream.Position = 0;
			// Shows at most theNum bytes from the start, e.g. "At 3 of 20. [1, 2, ..., 16,...]".
			// The stream must support seeking.
			if (inStream.Length < theNum)
			{
				theNum = (int) inStream.Length;
			}
			for (int i=1; i<=theNum; i++)
			{
				theVal = inStream.ReadByte();
				theVals += theVal.ToString();
				if (i != theNum)
				{
					theVals += ", ";
				}
			}
			inStream.Position = theOldPos;

			// ",..." is added only when the stream holds more bytes than were shown.
			if (theNum == inStream.Length)
			{
				return theLoc+" ["+theVals+"]";
			}
			return theLoc+" ["+theVals+",...]";
		}
		#endregion
			
		#region EqualStream
		/// <summary>
		/// NB this function will change the stream positions.
		/// </summary>
		public static string EqualStream(Stream inS1, Stream inS2)
		{
			if (inS1.Length != inS2.Length)
			{
				return "Length mismatch - "+inS1.Length.ToString()+" vs "+inS2.Length.ToString()+".";
			}
			// An empty return means the streams are equal. Positions are restored only then; after
			// a length mismatch or a difference they are not.
			long pos1 = inS1.Position;
			long pos2 = inS2.Position;
			long siz = inS1.Length;
			inS1.Position = inS2.Position = 0;

			for (long pos=0; pos<siz; pos++)
			{
				if (inS1.ReadByte() != inS2.ReadByte())
				{
					return "Difference detected at position "+pos.ToString()+".";
				}
			}

			inS1.Position = pos1;
			inS2.Position = pos2;

			return "";
		}
		#endregion

		#region StreamToString
		/// <summary>
		/// NB this function will change the stream position.
		/// </summary>
		public static string StreamToString(Stream inStream, int inCodePage)
		{
			long pos = inStream.Position;
			byte[] theData = new byte[inStream.Length];
			inStream.Read(theData, 0, (int) inStream.Length);
			inStream.Position = pos;
			// The code page picks the encoding, e.g. 1252 or 65001. An unknown code page throws.
			return System.Text.Encoding.GetEncoding(inCodePage).GetString(theData);
		}
		#endregion
	}
}
