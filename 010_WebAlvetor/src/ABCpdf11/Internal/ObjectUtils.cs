/*
 * Converts between managed data and a native PDF engine: it builds character-code tables for
 * fonts, escapes text into PDF literal or hex strings, and moves byte buffers in and out of native
 * object properties. It also turns a PixMap into a GDI+ Bitmap, and wraps native render and read
 * calls that return an "OK:"-prefixed text reply. The three encoding tables live in static caches
 * guarded by locks and filled on first request. GetUcs4Encoding may fill the ToUcs4 cache while
 * holding its own lock, which fixes the lock order. Native calls that take a pinned managed buffer
 * or a delegate pointer release it right after the call, so the native side may use those pointers
 * only during that call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Globalization;
using WebAlvetor.ABCpdf11.Atoms;
using WebAlvetor.ABCpdf11.Objects;
using System.Drawing;
using WebAlvetor.FlashEngine;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf11.Exporters;
using System.Drawing.Imaging;

namespace WebAlvetor.ABCpdf11.Internal
{
	/// <summary>
	/// Stateless helpers apart from the three lock-guarded encoding caches; every member is static.
	/// </summary>
	internal static class ObjectUtils
	{
		/// <summary>
		/// PDF color space source strings for NIndirectObject.NewFromString; GetBitmap builds its
		/// DeviceGray and DeviceRGB targets from the first two.
		/// </summary>
		public const string DeviceGrayCS = "/DeviceGray";
		public const string DeviceRGBCS = "/DeviceRGB";
		public const string DeviceCMYKCS = "/DeviceCMYK";
		public const string CalGrayCS =
			"[/CalGray <</WhitePoint [0.9505 1.0000 1.0890] /Gamma " +
			"2.222" +
			">>]";
		public const string CalRGBCS =
			"[/CalRGB <</WhitePoint [0.9505 1.0000 1.0890] /Gamma " +
			"[1.8000 1.8000 1.8000] /Matrix [0.4497 0.2446 0.0252 0.3163 0.6720 0.1412 0.1845 0.0833 0.9227]" +
			">>]";
		public const string ICCBasedCS = "[/ICCBased null]";
		public const string LabCS =
			"[/Lab <</WhitePoint [0.9505 1.0000 1.0890] /Range [-128 127 -128 127]" +
			">>]";
		public const string IndexedCS =
			"[/Indexed /DeviceRGB 15 <" +
			"000000 800000 008000 808000 000080 800080 008080 C0C0C0" +
			" 808080 FF0000 00FF00 FFFF00 0000FF FF00FF 00FFFF FFFFFF" +
			">]";
		public const string PatternCS =
			"[/Pattern /DeviceRGB]";
		public const string SeparationCS =
			"[/Separation /None /DeviceCMYK null]";
		public const string DeviceNCS =
			"[/DeviceN [/None] /DeviceCMYK null]";

		/// <summary>
		/// Requires exactly six uppercase ASCII letters and then '+', e.g. "ABCDEF+Arial" is true,
		/// "abcdef+Arial" is false, and "ABCDEF+" (length 7) is true.
		/// </summary>
		public static bool FontNameIsSubset(string name)
		{
			// Subset names have the form "XXXXXX+Name"
			if (name == null || name.Length < 7 || name[6] != '+')
				return false;
			
			for (int index = 0; index < 6; index++)
			{
				if (name[index] < 'A' || name[index] > 'Z')
					return false;
			}

			return true;
		}

		/// <summary>
		/// Cache keyed by direction, target and language. Entries are never removed and are shared
		/// with callers, so callers must not modify a returned dictionary.
		/// </summary>
		private static Dictionary<string, IDictionary<char, char>> Encodings = new Dictionary<string, IDictionary<char, char>>();

		/// <summary>
		/// Returns a code-to-code map read from the native table, or inverted from the Unicode
		/// table when no native CID table exists. The whole build runs under the cache lock, so
		/// each key is built once.
		/// </summary>
		public static IDictionary<char, char> GetEncoding(string language, bool vertical, bool toUnicode)
		{
			// For example, toUnicode=false, vertical=true, language "Japan" gives "VJapan", and
			// the Unicode variant gives "ToUniVJapan".
			string key = (toUnicode ? "ToUni" : "") + (vertical ? "V" : "H") + language;
			IDictionary<char, char> dictionary;
			lock (Encodings)
			{
				if (!Encodings.TryGetValue(key, out dictionary))
				{
					IntPtr	ptr		= IntPtr.Zero;
					// The native call returns a count of 16-bit entries at ptr; the entry's
					// position is the source code and its value the mapped code.
					int		count	= toUnicode ? NFont.GetToUnicodeEncoding(language, vertical, ref ptr) : NFont.GetToCIDEncoding(language, vertical, ref ptr);
					string altKey	= null;
					IDictionary<char, char> altDictionary = null;

					// With no CID table, fall back to the Unicode table and invert it. The
					// alternate key is exactly the key GetEncoding would use for toUnicode=true,
					// so the two calls share one cache entry.
					if (count <= 0 && !toUnicode)
					{
						altKey	= "ToUni" + key;
						// If the Unicode table is already cached, no native call is made and count
						// stays at or below zero, so the loop below adds nothing and only the
						// inversion fills the result.
						if (!Encodings.TryGetValue(altKey, out altDictionary))
							count = NFont.GetToUnicodeEncoding(language, vertical, ref ptr);
					}

					dictionary = new SortedDictionary<char, char>();

					int	size = Marshal.SizeOf(typeof(Int16));
					int	index = 0;
					// Zero entries mean "unmapped" and are skipped. Keys are loop indices, so Add
					// never sees a duplicate.
					for (int i = 0; i < count; i++)
					{
						char ch = (char) SafeUtils.Marshal_ReadInt16(ptr, index);
						if (ch != '\0')
							dictionary.Add((char) i, ch);
						index += size;
					}

					if (altKey != null)
					{
						// The table just read is really the Unicode table. Cache it under the
						// alternate key, then start a fresh dictionary for the inverted result.
						if (altDictionary == null)
						{
							altDictionary = dictionary;
							Encodings[altKey] = dictionary;
							dictionary = new SortedDictionary<char, char>();
						}

						// The SortedDictionary yields keys in ascending order, and the first key
						// wins. If codes 5 and 9 both map to U+3042, the inverse maps U+3042 to 5.
						foreach (KeyValuePair<char, char> pair in altDictionary)
						{
							if (!dictionary.ContainsKey(pair.Value))
								dictionary[pair.Value] = pair.Key;
						}
					}

					Encodings[key] = dictionary;
				}
			}
			return dictionary;
		}

		private static Dictionary<string, IDictionary<int, char>> Ucs4Encodings = new Dictionary<string, IDictionary<int, char>>();

		/// <summary>
		/// Maps Unicode code points, possibly above U+FFFF, to codes. It uses the native CID table
		/// when there is one and otherwise inverts GetToUcs4Encoding.
		/// </summary>
		public static IDictionary<int, char> GetUcs4Encoding(string language, bool vertical)
		{
			string key = (vertical ? "V" : "H") + language;
			IDictionary<int, char> dictionary;
			lock (Ucs4Encodings)
			{
				if (!Ucs4Encodings.TryGetValue(key, out dictionary))
				{
					IntPtr ptr = IntPtr.Zero;
					int count = NFont.GetToCIDEncoding(language, vertical, ref ptr);

					dictionary = new SortedDictionary<int, char>();				

					if (count <= 0)
					{
						// Takes the ToUcs4Encodings lock while holding the Ucs4Encodings lock.
						// GetToUcs4Encoding never takes the outer lock, so the nesting cannot
						// deadlock.
						IDictionary<char, int> toDic = GetToUcs4Encoding(language, vertical);
						foreach (KeyValuePair<char, int> pair in toDic)
						{
							// Several codes can share a code point; the lowest code is kept
							// because the source is sorted ascending.
							if (!dictionary.ContainsKey(pair.Value))
								dictionary[pair.Value] = pair.Key;
						}
					}
					else
					{
						int	size = Marshal.SizeOf(typeof(Int16));
						int	index = 0;
						for (int i = 0; i < count; i++)
						{
							char ch = (char) SafeUtils.Marshal_ReadInt16(ptr, index);
							if (ch != '\0')
								dictionary.Add(i, ch);
							index += size;
						}
					}
					Ucs4Encodings[key] = dictionary;
				}
			}

			return dictionary;
		}

		private static Dictionary<string, IDictionary<char, int>> ToUcs4Encodings = new Dictionary<string, IDictionary<char, int>>();

		/// <summary>
		/// Maps codes to Unicode values as int, taken only from the native Unicode table.
		/// </summary>
		public static IDictionary<char, int> GetToUcs4Encoding(string language, bool vertical)
		{
			string key = (vertical ? "V" : "H") + language;
			IDictionary<char, int> dictionary;
			lock (ToUcs4Encodings)
			{
				if (!ToUcs4Encodings.TryGetValue(key, out dictionary))
				{
					IntPtr ptr = IntPtr.Zero;
					int count = NFont.GetToUnicodeEncoding(language, vertical, ref ptr);

					dictionary = new SortedDictionary<char, int>();				

					int	size = Marshal.SizeOf(typeof(Int16));
					int	index = 0;
					for (int i = 0; i < count; i++)
					{
						// Casting through UInt16 keeps values of 0x8000 and above positive. For
						// example, a stored 0xFFFD reads as short -3 and becomes 65533 rather than
						// -3.
						int ch = ((UInt16) SafeUtils.Marshal_ReadInt16(ptr, index));
						if (ch != 0)
							dictionary.Add((char) i, ch);
						index += size;
					}
					ToUcs4Encodings[key] = dictionary;
				}
			}

			return dictionary;
		}

		/// <summary>
		/// Appends one character as it must appear inside a PDF literal string, using named
		/// escapes, a backslash escape for delimiters, and three-digit octal for other non-printing
		/// codes.
		/// </summary>
		private static void EncodeToPdfString(char ch, char chFail, StringBuilder builder)
		{
			switch (ch)
			{
				case '\n':
					builder.Append("\\n");
					break;
				case '\r':
					builder.Append("\\r");
					break;
				case '\t':
					builder.Append("\\t");
					break;
				case '\b':
					builder.Append("\\b");
					break;
				case '\f':
					builder.Append("\\f");
					break;
				// Parentheses and backslash are delimiters inside "(...)" and must be
				// backslash-escaped.
				case '(':
				case ')':
				case '\\':
					builder.Append('\\');
					builder.Append(ch);
					break;
				default:
					// Printable ASCII and everything from U+00A1 upward except the soft hyphen
					// U+00AD pass through unchanged. Control codes, U+007F to U+00A0 and U+00AD
					// fall to the octal branch.
					if ((ch >= 32 && ch <= 126) || (ch >= '\u00A1' && ch != '\u00AD'))
						builder.Append(ch);
					else
					{
						// Octal is left-padded to three digits. U+0007 gives "7" and is written as
						// "\007", U+007F gives "\177", and U+00AD gives "\255". A code needing
						// more than three octal digits, 512 or above, is replaced by chFail.
						string octal = Convert.ToString(((int) ch), 8);
						if (octal.Length > 3)
							builder.Append(chFail);
						else
						{
							builder.Append('\\');
							if (octal.Length < 3)
								builder.Append('0', 3 - octal.Length);
							builder.Append(octal);
						}
					}
					break;
			}
		}

		/// <summary>
		/// Wraps the text in "(...)". Each char is mapped through encoding when it is given; a
		/// missing mapping becomes '?', because TryGetValue resets ch to '\0' on a miss.
		/// </summary>
		public static StringBuilder EncodeIntoPdfString(string text, IDictionary<char, char> encoding, StringBuilder builder)
		{
			builder.Append('(');
			for (int index = 0; index < text.Length; index++)
			{
				char ch = text[index];
				if (encoding != null && !encoding.TryGetValue(ch, out ch))
					ch = '?';

				EncodeToPdfString(ch, '?', builder);
			}
			builder.Append(')');
			return builder;
		}

		/// <summary>
		/// Works per Unicode code point rather than per char, so a surrogate pair is looked up as
		/// one value.
		/// </summary>
		public static StringBuilder EncodeIntoPdfString(string text, IDictionary<int, char> encoding, StringBuilder builder)
		{
			builder.Append('(');
			bool isSurrogatePair;
			for (int index = 0; index < text.Length; index += (isSurrogatePair ? 2 : 1))
			{
				// A valid pair is combined and the loop steps by two. For example, U+D83D U+DE00
				// becomes 0x1F600. A lone surrogate is looked up by its own value.
				isSurrogatePair = (index + 1 < text.Length && Char.IsSurrogatePair(text, index));
				int code = isSurrogatePair ? Char.ConvertToUtf32(text, index) : text[index];
				char ch;
				// Without a table the code point is used directly; anything outside 0 to 65535,
				// such as 0x1F600, becomes '?'.
				if (encoding == null)
					ch = (char) (code < 0 || code > (int) UInt16.MaxValue ? '?' : ((UInt16) code));
				else if (!encoding.TryGetValue(code, out ch))
					ch = '?';

				EncodeToPdfString(ch, '?', builder);
			}
			builder.Append(')');
			return builder;
		}

		/// <summary>
		/// Each mapped char becomes four uppercase hex digits inside "&lt;...&gt;". For example,
		/// 'A' becomes "0041", so no escaping is needed; unmapped chars become "003F".
		/// </summary>
		public static StringBuilder EncodeIntoPdfHexString(string text, IDictionary<char, char> encoding, StringBuilder builder)
		{
			builder.Append('<');
			for (int index = 0; index < text.Length; index++)
			{
				char ch = text[index];
				if (encoding != null && !encoding.TryGetValue(ch, out ch))
					ch = '?';

				builder.Append(((int) ch).ToString("X4"));
			}
			builder.Append('>');
			return builder;
		}

		/// <summary>
		/// Treats the string as one byte per char and copies count bytes from streamIndex into data
		/// at index. Bounds are left to the array and string indexers, which throw on overrun.
		/// </summary>
		public static void CopyContentStreamToBytes(string s, int streamIndex, byte[] data, int index, int count)
		{
			int last = streamIndex + count;
			for (; streamIndex < last; streamIndex++)
			{
				data[index] = (byte) s[streamIndex];
				index++;
			}
		}

		/// <summary>
		/// The cast keeps only the low eight bits of each char. For example, U+00E9 becomes 0xE9
		/// but U+0141 becomes 0x41.
		/// </summary>
		public static byte[] ContentStreamToBytes(string s)
		{
			byte[] result = new byte[s.Length];
			for (int index = 0; index < result.Length; index++)
				result[index] = (byte) s[index];
			return result;
		}

		public static byte[] ContentStreamToBytes(StringBuilder builder)
		{
			byte[] result = new byte[builder.Length];
			for (int index = 0; index < result.Length; index++)
				result[index] = (byte) builder[index];
			return result;
		}

		/// <summary>
		/// Hands data[index..index+count) to a native property. Null, empty or zero-length input
		/// clears the property with a zero pointer and length.
		/// </summary>
		public static void SetPropData(NIndirectObject obj, int type, int typeIndex, byte[] data, int index, int count)
		{
			if (index < 0)
				throw new ArgumentOutOfRangeException("index", index, "Index was out of range.");
			// A null array counts as length 0, so null with count 0 and index 0 is accepted and
			// clears the property, while null with any positive count throws.
			if (count < 0 || index + count > (data == null ? 0 : data.Length))
				throw new ArgumentException("Index and count were out of bounds.", "index and count");

			if (data == null || count <= 0 || index >= data.Length)
			{
				obj.set_PropData(type, typeIndex, IntPtr.Zero, 0);
				return;
			}

			GCHandle handle = new GCHandle();
			try
			{
				// The array is pinned only for the duration of set_PropData and is unpinned in
				// finally, even if the native call throws.
				handle = SafeUtils.GCHandle_Alloc(data, GCHandleType.Pinned);
				IntPtr ptrData = SafeUtils.GCHandle_AddrOfPinnedObject(ref handle);
				// The bounds check above already ensures count <= data.Length - index, so Math.Min
				// returns count here.
				obj.set_PropData(type, typeIndex, StaticMath.Offset(ptrData, index), Math.Min(count, data.Length - index));
			}
			finally
			{
				if (handle.IsAllocated)
					SafeUtils.GCHandle_Free(ref handle);
			}
		}

		/// <summary>
		/// Passes a caller-owned native buffer through; a zero pointer or a non-positive count is
		/// normalised to an empty (zero, 0) pair.
		/// </summary>
		public static void SetPropData(NIndirectObject obj, int type, int typeIndex, IntPtr data, int count)
		{
			if (data == IntPtr.Zero || count <= 0)
			{
				count = 0;
				data = IntPtr.Zero;
			}

			obj.set_PropData(type, typeIndex, data, count);

			return;
		}

		/// <summary>
		/// Reads a native property into outData starting at index. A null count means "as many
		/// bytes as the property holds". A null outData allocates a new array of index + length
		/// bytes, leaving the first index bytes zero; for example, index 4 with 10 native bytes
		/// gives a 14-byte array.
		/// </summary>
		public static byte[] GetPropData(NIndirectObject obj, int type, int typeIndex, byte[] outData, int index, int? count)
		{
			if (outData != null)
			{
				// A non-positive count with a supplied buffer returns at once, without calling the
				// native side.
				if (count != null && count.Value <= 0)
					return outData;
				if (index < 0)
					throw new ArgumentOutOfRangeException("index", index, "Index was out of range.");
				if (count != null && index + count.Value > outData.Length)
					throw new ArgumentException("Index and count were out of bounds.", "index and count");
			}
				
			IntPtr ptr = IntPtr.Zero;
			int count2 = 0;
			obj.get_PropData(type, typeIndex, out ptr, out count2);
			try
			{
				if (count2 < 0)
					count2 = 0;
				// An empty property clears the requested range of a supplied buffer, or returns an
				// empty new array when none was supplied.
				if (count2 <= 0 || ptr == IntPtr.Zero)
				{
					if (outData == null)
						outData = new byte[count2];
					else if (count != null)
						Array.Clear(outData, index, count.Value);
					return outData;
				}
				// Copies at most count bytes; when the property is shorter, the tail of the range
				// is zeroed. For example, count 8 with 5 native bytes copies 5 and clears 3. With
				// a null count and a supplied buffer that is too small, Marshal.Copy throws and
				// the error is transcoded below.
				if (count != null && count2 > count.Value)
					count2 = count.Value;
				if (outData == null)
					outData = new byte[index + count2];
				else if (count != null && count.Value > count2)
					Array.Clear(outData, index + count2, count.Value - count2);
				SafeUtils.Marshal_Copy(ptr, outData, index, count2);
				return outData;
			}
			catch (PDFException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw PDFException.Transcode(ex);
			}
			finally
			{
				// The native buffer is released on every path, including the early returns.
				NIndirectObject.FreeData(ptr);
			}
		}

		/// <summary>
		/// Copies a native property while dropping bytes from both ends. For example, 10 bytes with
		/// trims 2 and 3 returns the 5 bytes at offsets 2 to 6.
		/// </summary>
		public static byte[] GetPropData(NAtom obj, int type, int index, int trimStartBytes, int trimEndBytes)
		{
			if (trimStartBytes < 0 || trimEndBytes < 0)
				throw PDFException.Create("Trim values may not be negative");
			
			int trimBytes = trimStartBytes + trimEndBytes;

			IntPtr ptr = IntPtr.Zero;
			int count = 0;
			obj.get_PropData(type, index, out ptr, out count);
			try
			{
				// When the trims consume all the data, or there is none, an empty array is
				// returned rather than an error.
				if (count <= trimBytes || ptr == IntPtr.Zero)
					return new byte[0];
				byte[] outData = new byte[count - trimBytes];
				SafeUtils.Marshal_Copy(StaticMath.Offset(ptr, trimStartBytes), outData, 0, count - trimBytes);
				return outData;
			}
			catch (PDFException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw PDFException.Transcode(ex);
			}
			finally
			{
				NAtom.FreeData(ptr);
			}
		}

		/// <summary>
		/// Converts pixmap to newSpace through a native selector. It does nothing when the current
		/// space is already the same native object, and refuses image masks.
		/// </summary>
		public static void Recolor(NPixMap pixmap, NSoup soup, NDoc doc, NIndirectObject newSpace, int intent)
		{
			NIndirectObject oldSpace = new NIndirectObject();
			try
			{
				oldSpace = XUtils.GetObject(soup, pixmap.ColorSpaceID, false, null);
				if (NIndirectObject.NativeSame(newSpace, oldSpace))
					return;
				if (pixmap.ImageMask)
					throw PDFException.Create("Image is a mask and cannot be converted to another color space.");
				// The target space must be in the soup before the selector runs, because the
				// selector refers to it by ID.
				if (!soup.Contains(newSpace))
					soup.Add(newSpace);
			}
			finally
			{
				// Only the local wrapper for the old space is deleted; the early return above
				// still runs this block.
				if (!oldSpace.IsNull)
					oldSpace.Delete();
			}

			// Invariant formatting keeps the ID and intent plain integers, for example "recolor
			// 12,-1".
			string data = "recolor " + newSpace.ID.ToString(NumberFormatInfo.InvariantInfo) + "," + intent.ToString(NumberFormatInfo.InvariantInfo);
			pixmap.InvokeSelector(doc, data);
		}

		/// <summary>
		/// Builds a GDI+ Bitmap from a temporary clone, so the original pixmap and its soup are
		/// left as they were. Gray images keep 1, 4 or 8 bits per pixel with a gray palette; every
		/// other space is converted to 8-bit RGB.
		/// </summary>
		public static Bitmap GetBitmap(NPixMap pixmap, NSoup soup, NDoc doc)
		{
			// Make a copy
			byte[] outData;
			PixelFormat outFormat;
			int outWidth, outHeight, outComponents, outBitsPerComponent;
			NPixMap outPixmap = new NPixMap();
			NIndirectObject newSpace = new NIndirectObject();
			try
			{
				if (!pixmap.ImageMask)
				{
					outPixmap = pixmap.Clone();
					soup.Add(outPixmap.Obj);
				}
				else
				{
					// A mask is turned into a one-component gray image, so it must have exactly
					// one component.
					if (pixmap.Components != 1)
						throw PDFException.Create("ColorSpace and PixMap have incompatible numbers of components.");
					
					outPixmap = pixmap.Clone();
					soup.Add(outPixmap.Obj);

					// Strip /ImageMask and make the ColorSpace DeviceGray
					doc.SetInfo(outPixmap.ID, "/ImageMask:Del", "");
					NIndirectObject colorSpace = new NIndirectObject();
					try
					{
						colorSpace = XUtils.GetObject(soup, outPixmap.ColorSpaceID, false, null);
						newSpace = NIndirectObject.NewFromString(DeviceGrayCS);
						if (!NIndirectObject.NativeSame(newSpace, colorSpace))
						{
							soup.Add(newSpace);
							outPixmap.SetColorSpaceID(newSpace.ID);
						}
					}
					finally
					{
						if (!colorSpace.IsNull)
							colorSpace.Delete();
						// newSpace is reset after deletion so the outer finally does not delete
						// the same native object a second time.
						if (!newSpace.IsNull)
						{
							newSpace.Delete();
							newSpace = new NIndirectObject();
						}
					}
				}

				outPixmap.Realize(doc);

				NStreamObject streamObj = outPixmap.StreamObj;
				// GetData below needs decompressed samples; a stream that cannot be decompressed
				// aborts before any Bitmap is created.
				if (!streamObj.Decompress())
					throw new ArgumentException("Unable to decompress PixMap.");
				ColorSpaceType outputType = (ColorSpaceType) outPixmap.ColorSpaceType;

				if (outputType == ColorSpaceType.DeviceGray || outputType == ColorSpaceType.CalGray)
				{
					outBitsPerComponent = outPixmap.BitsPerComponent;
					switch (outBitsPerComponent)
					{
						case 1:
							outFormat = PixelFormat.Format1bppIndexed;
							break;
						// GDI+ has no 2-bit indexed format, so 2-bit gray is resampled up to 4
						// bits. Any depth other than 1, 2, 4 or 8, such as 16, is resampled to 8.
						case 2:
							outPixmap.Resample(doc, 4);
							outFormat = PixelFormat.Format4bppIndexed;
							break;
						case 4:
							outFormat = PixelFormat.Format4bppIndexed;
							break;
						case 8:
							outFormat = PixelFormat.Format8bppIndexed;
							break;
						default:
							outPixmap.Resample(doc, 8);
							outFormat = PixelFormat.Format8bppIndexed;
							break;
					}
					outData = streamObj.GetData();
				}
				else
				{
					outPixmap.Resample(doc, 8);
					newSpace = NIndirectObject.NewFromString(DeviceRGBCS);

					// Intent -1 is passed straight through to the recolor selector.
					Recolor(outPixmap, soup, doc, newSpace, -1);

					outData = streamObj.GetData();

					// Bitmap expects BGR order, so swap the red and blue bytes of each pixel
					for (int i = 0, bound = outData.Length - 3; i <= bound; i+=3)
					{
						byte t = outData[i];
						outData[i] = outData[i + 2];
						outData[i + 2] = t;
					}

					outFormat = PixelFormat.Format24bppRgb;
				}
				outWidth = outPixmap.Width;
				outHeight = outPixmap.Height;
				outComponents = outPixmap.Components;
				// Read again because Resample may have changed the depth from the value read
				// earlier.
				outBitsPerComponent = outPixmap.BitsPerComponent;
			}
			finally
			{
				if (!newSpace.IsNull)
					newSpace.Delete();
				if (!outPixmap.IsNull)
				{
					if (soup.Contains(outPixmap.Obj))
						soup.Remove(outPixmap.ID);
					outPixmap.Delete();
				}
			}

			Bitmap bitmap = null;
			BitmapData data = null;
			try
			{
				bitmap = new Bitmap(outWidth, outHeight, outFormat);

				if ((outFormat & PixelFormat.Indexed) != 0)
				{
					ColorPalette p = bitmap.Palette;
					switch (outFormat)
					{
						case PixelFormat.Format1bppIndexed:
							p.Entries[0] = Color.Black;
							p.Entries[1] = Color.White;
							break;
						case PixelFormat.Format4bppIndexed:
							for (int i = 0; i < 16; i++)
								p.Entries[i] = Color.FromArgb(i * 16, i * 16, i * 16);
							break;
						case PixelFormat.Format8bppIndexed:
							for (int i = 0; i < 256; i++)
								p.Entries[i] = Color.FromArgb(i, i, i);
							break;
					}
					bitmap.Palette = p;
				}

				Rectangle rc = new Rectangle(0, 0, outWidth, outHeight);
				data = bitmap.LockBits(rc, ImageLockMode.WriteOnly, outFormat);
				int outIndex = 0;
				long destination = data.Scan0.ToInt64();
				// Source rows are packed to whole bytes, while Bitmap rows advance by Stride,
				// which can be larger, so rows are copied one by one. For example, width 10 at 1
				// bit gives (10+7)/8 = 2 bytes per row, and 24-bit RGB at width 10 gives 30.
				int bytesPerRow = ((outWidth * outComponents * outBitsPerComponent) + 7) / 8;
				int stride = data.Stride;
				for (int i = 0; i < outHeight; i++)
				{
					SafeUtils.Marshal_Copy(outData, outIndex, new IntPtr(destination), bytesPerRow);
					outIndex += bytesPerRow;
					destination += stride;
				}
			}
			finally
			{
				// UnlockBits runs only if LockBits succeeded; the returned Bitmap belongs to the
				// caller.
				if (data != null)
					bitmap.UnlockBits(data);
			}

			return bitmap;
		}

		public static string EnumerateContent(NIndirectObject page, IExporter exporter, NRender render, int flags)
		{
			return page.EnumeratePageContent(exporter, render, flags);
		}

		/// <summary>
		/// Renders a pattern on the native side. The color components are pinned and passed as an
		/// address and a length inside a space-separated parameter string. Returns null on success
		/// or an error message, with results in the out parameters.
		/// </summary>
		public static string RenderPatternRGB8(NIndirectObject page, int flags, NAtom resourceDict, int intent, NAtom colorSpace, double[] color, NIndirectObject patternObj, NAtom patternAtom, double dpiX, double dpiY, NRect rect, out int outWidth, out int outHeight, out bool outHasAlpha, out IntPtr outData, out IntPtr outTable, out int outTableMax, out bool outDeleteTable)
		{
			string result;

			// Build parameter string
			GCHandle handle = new GCHandle();
			try
			{
				// A null or empty color array is sent as a zero address with length 0.
				if (color != null && color.Length > 0)
					handle = SafeUtils.GCHandle_Alloc(color, GCHandleType.Pinned);

				// Invariant culture keeps the doubles written with '.' so the native parser can
				// split on spaces.
				string param = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} {6} {7} {8} {9}", resourceDict.AddressString, intent, colorSpace.AddressString, Utilities.GetAddressString(!handle.IsAllocated ? IntPtr.Zero : SafeUtils.GCHandle_AddrOfPinnedObject(ref handle)), (color == null ? 0 : color.Length), patternObj.AddressString, patternAtom.AddressString, dpiX, dpiY, rect.AddressString);
				result = page.InvokeMethod(ObjectMethod.RenderPatternRGB8, 0, flags, param);
			}
			finally
			{
				// The color array is unpinned right after the call, so the native side may not
				// keep that address.
				if (handle.IsAllocated)
					SafeUtils.GCHandle_Free(ref handle);
			}

			return ParseRenderResult(result, "Page.RenderPatternRGB8 returned incorrect values.", out outWidth, out outHeight, out outHasAlpha, out outData, out outTable, out outTableMax, out outDeleteTable);
		}

		public static string RenderShadingRGB8(NIndirectObject page, int flags, NAtom resourceDict, int intent, NIndirectObject shadingObj, NAtom shadingAtom, double dpiX, double dpiY, NRect rect, out int outWidth, out int outHeight, out bool outHasAlpha, out IntPtr outData, out IntPtr outTable, out int outTableMax, out bool outDeleteTable)
		{
			// Build parameter string
			string param = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} {6}", resourceDict.AddressString, intent, shadingObj.AddressString, shadingAtom.AddressString, dpiX, dpiY, rect.AddressString);

			string result = page.InvokeMethod(ObjectMethod.RenderShadingRGB8, 0, flags, param);
			return ParseRenderResult(result, "Page.RenderShadingRGB8 returned incorrect values.", out outWidth, out outHeight, out outHasAlpha, out outData, out outTable, out outTableMax, out outDeleteTable);
		}

		/// <summary>
		/// Parses the native reply into out values, returning null on success and an error text
		/// otherwise. All outs are zeroed first, so a failed parse never leaves stale values.
		/// </summary>
		private static string ParseRenderResult(string result, string incorrectValue, out int outWidth, out int outHeight, out bool outHasAlpha, out IntPtr outData, out IntPtr outTable, out int outTableMax, out bool outDeleteTable)
		{
			outWidth = 0;
			outHeight = 0;
			outHasAlpha = false;
			outData = IntPtr.Zero;
			outTable = IntPtr.Zero;
			outTableMax = 0;
			outDeleteTable = false;

			if (result == null)
				return incorrectValue;
			else if (!result.StartsWith("OK:", System.StringComparison.Ordinal))
				return result;

			if (result.Length < 7) // "OK:a0 0"
				return incorrectValue;

			// Characters 3 and 4 are the alpha and delete-table flags; each must be '0' or '1'.
			int index = 3;

			if (result[index] == '1')
				outHasAlpha = true;
			else if (result[index] != '0')
				return incorrectValue;

			index++;
			if (result[index] == '1')
				outDeleteTable = true;
			else if (result[index] != '0')
				return incorrectValue;

			// Skips everything up to the next space after the flags. For example, in "OK:10 640
			// 480 <data> <table> 255" the skipped text is empty, giving alpha true, delete false,
			// width 640 and height 480.
			int end = result.IndexOf(' ', ++index);
			if (end < index || end + 1 >= result.Length)
				return incorrectValue;

			index = end + 1;
			end = result.IndexOf(' ', index);
			// Every middle field must be non-empty and followed by more text, so a reply cut short
			// after any field is rejected.
			if (end <= index || end + 1 >= result.Length || !Utilities.TryParseInt32(result.Substring(index, end - index), out outWidth))
				return incorrectValue;

			index = end + 1;
			end = result.IndexOf(' ', index);
			if (end <= index || end + 1 >= result.Length || !Utilities.TryParseInt32(result.Substring(index, end - index), out outHeight))
				return incorrectValue;

			index = end + 1;
			end = result.IndexOf(' ', index);
			if (end <= index || end + 1 >= result.Length || !Utilities.ParseAddress(result, index, end - index, out outData))
				return incorrectValue;

			index = end + 1;
			end = result.IndexOf(' ', index);
			if (end <= index || end + 1 >= result.Length || !Utilities.ParseAddress(result, index, end - index, out outTable))
				return incorrectValue;

			// The last field, the table maximum, runs to the next space or to the end of the
			// string.
			index = end + 1;
			end = result.IndexOf(' ', index);
			if (end <= index)
				end = result.Length;
			if (!Utilities.TryParseInt32(result.Substring(index, end - index), out outTableMax))
				return incorrectValue;

			return null;
		}

		/// <summary>
		/// Calls a native read method on a raw buffer. pos is the current offset going in and the
		/// updated offset coming out, and a validator, if any, is passed as a native function
		/// pointer.
		/// </summary>
		public static string ReadFromStream(PdfValidator validator, string incorrectValue, NIndirectObject page, int method, int flags, IntPtr data, uint length, ref uint pos, out IntPtr outV)
		{
			ManagedResource.ManagedResourceManager.InvokeDelegate cb = validator == null ? null : (ManagedResource.ManagedResourceManager.InvokeDelegate) validator.InvokeDelegate;
			string param = string.Format("{0} {1} {2} {3}", cb == null ? "0" : Utilities.GetAddressString(SafeUtils.Marshal_GetFunctionPointerForDelegate(cb)), Utilities.GetAddressString(data), length, pos);
			string str = page.InvokeMethod(method, 0, flags, param);
			// Keeps the delegate from being collected until the native call that received its
			// function pointer has returned.
			GC.KeepAlive(cb);

			int outObjIndex;
			string result = ParseReadResult(str, incorrectValue, ref pos, out outV, out outObjIndex);
			// This overload reads no object list, so a nonzero object index counts as a bad reply.
			// Parse errors leave the index at 0 and are returned as they are.
			if (outObjIndex == 0)
				return result;
			return incorrectValue;
		}

		/// <summary>
		/// Like the overload above, but passes the pinned objList array and its length; the array
		/// is unpinned as soon as the call returns.
		/// </summary>
		public static string ReadFromStream(PdfValidator validator, string incorrectValue, NIndirectObject page, int method, int flags, IntPtr[] objList, ref uint pos, out IntPtr outV, out int outObjIndex)
		{
			ManagedResource.ManagedResourceManager.InvokeDelegate cb = validator == null ? null : (ManagedResource.ManagedResourceManager.InvokeDelegate) validator.InvokeDelegate;
			string str = null;
			GCHandle h = new GCHandle();
			try
			{
				h = SafeUtils.GCHandle_Alloc(objList, GCHandleType.Pinned);
				string param = string.Format("{0} {1} {2} {3}", cb == null ? "0" : Utilities.GetAddressString(SafeUtils.Marshal_GetFunctionPointerForDelegate(cb)), Utilities.GetAddressString(SafeUtils.GCHandle_AddrOfPinnedObject(ref h)), objList.Length, pos);
				str = page.InvokeMethod(method, 0, flags, param);
				GC.KeepAlive(cb);
			}
			finally
			{
				if (h.IsAllocated)
					SafeUtils.GCHandle_Free(ref h);
			}

			return ParseReadResult(str, incorrectValue, ref pos, out outV, out outObjIndex);
		}

		/// <summary>
		/// Expects "OK:" followed by an address, an object index and a position. pos is touched
		/// only by the final parse, so an earlier failure leaves it at its input value.
		/// </summary>
		private static string ParseReadResult(string result, string incorrectValue, ref uint outPos, out IntPtr outV, out int outObjIndex)
		{
			outV = IntPtr.Zero;
			outObjIndex = 0;
			if (result == null)
				return incorrectValue;
			else if (!result.StartsWith("OK:", System.StringComparison.Ordinal))
				return result;

			// Parse out result values. First, expect something like "OK:0ADDR 0"
			int index = 3;
			int end = result.IndexOf(' ', index);
			if (end <= index || end + 1 >= result.Length || !Utilities.ParseAddress(result, index, end - index, out outV))
				return incorrectValue;

			// Expect something like "OK:0ADDR 0 2048"
			index = end + 1;
			end = result.IndexOf(' ', index);
			if (end <= index || end + 1 >= result.Length || !Utilities.TryParseInt32(result.Substring(index, end - index), out outObjIndex))
				return incorrectValue;

			// Expect something like "OK:0ADDR 0 2048 42"
			index = end + 1;
			end = result.IndexOf(' ', index);
			if (end <= index)
				end = result.Length;
			if (!Utilities.TryParseUInt32(result.Substring(index, end - index), out outPos))
				return incorrectValue;

			return null;
		}

		/// <summary>
		/// Asks the native side for an 8-bit RGB copy of pixmap. The optional fill color goes as
		/// "[R G B]" in 0 to 255 channels, for example "[255 0 0]", or as "[]". The reply is parsed
		/// like ParseRenderResult but with four flags: mask, alpha, delete-data and delete-table.
		/// </summary>
		public static string GetRGB8(NIndirectObject page, NColorPipeMap pipeMap, NIndirectObject pixmap, int flags, int intent, Color? fillColor, out int outWidth, out int outHeight, out bool outIsMask, out bool outHasAlpha, out IntPtr outData, out IntPtr outTable, out int outTableMax, out bool outDeleteData, out bool outDeleteTable)
		{
			string param = fillColor.HasValue ? string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} [{3} {4} {5}]", page.AddressString, pipeMap.AddressString, intent, fillColor.Value.R, fillColor.Value.G, fillColor.Value.B) : string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} []", page.AddressString, pipeMap.AddressString, intent);
			string result = pixmap.InvokeMethod(ObjectMethod.GetRgb8, 0, flags, param);

			outWidth = 0;
			outHeight = 0;
			outIsMask = false;
			outHasAlpha = false;
			outData = IntPtr.Zero;
			outTable = IntPtr.Zero;
			outTableMax = 0;
			outDeleteData = false;
			outDeleteTable = false;

			if (result == null)
				return "PixMap.GetRGB8 returned incorrect values.";
			else if (!result.StartsWith("OK:", System.StringComparison.Ordinal))
				return result;

			// Four flag characters plus at least one following character must exist before the
			// flags at indexes 3 to 6 are read.
			if (result.Length < 9) // "OK:a0a0a0 0 0 0 0"
				return "PixMap.GetRGB8 returned incorrect values.";

			int index = 3;

			if (result[index] == '1')
				outIsMask = true;
			else if (result[index] != '0')
				return "PixMap.GetRGB8 returned incorrect values.";

			index++;
			if (result[index] == '1')
				outHasAlpha = true;
			else if (result[index] != '0')
				return "PixMap.GetRGB8 returned incorrect values.";

			index++;
			if (result[index] == '1')
				outDeleteData = true;
			else if (result[index] != '0')
				return "PixMap.GetRGB8 returned incorrect values.";

			index++;
			if (result[index] == '1')
				outDeleteTable = true;
			else if (result[index] != '0')
				return "PixMap.GetRGB8 returned incorrect values.";

			// As in ParseRenderResult, the text after the flags up to the first space is skipped.
			int end = result.IndexOf(' ', ++index);
			if (end < index || end + 1 >= result.Length)
				return "PixMap.GetRGB8 returned incorrect values.";

			index = end + 1;
			end = result.IndexOf(' ', index);
			if (end < index || end + 1 >= result.Length || !Utilities.TryParseInt32(result.Substring(index, end - index), out outWidth))
				return "PixMap.GetRGB8 returned incorrect values.";

			index = end + 1;
			end = result.IndexOf(' ', index);
			if (end < index || end + 1 >= result.Length || !Utilities.TryParseInt32(result.Substring(index, end - index), out outHeight))
				return "PixMap.GetRGB8 returned incorrect values.";

			index = end + 1;
			end = result.IndexOf(' ', index);
			if (end <= index || end + 1 >= result.Length || !Utilities.ParseAddress(result, index, end - index, out outData))
				return "PixMap.GetRGB8 returned incorrect values.";

			index = end + 1;
			end = result.IndexOf(' ', index);
			if (end <= index || end + 1 >= result.Length || !Utilities.ParseAddress(result, index, end - index, out outTable))
				return "PixMap.GetRGB8 returned incorrect values.";

			// The table maximum is the last field and may end the string.
			index = end + 1;
			end = result.IndexOf(' ', index);
			if (end <= index)
				end = result.Length;
			if (!Utilities.TryParseInt32(result.Substring(index, end - index), out outTableMax))
				return "PixMap.GetRGB8 returned incorrect values.";

			return null;
		}

		/// <summary>
		/// Turns origin plus size into corner form. For example, x=10, y=20, w=100, h=50 is written
		/// invariantly as "10 20 110 70".
		/// </summary>
		public static void SetRect(NIndirectObject layer, double x, double y, double w, double h)
		{
			layer.set_PropString(ObjectMethod.Rect, 0, string.Format(NumberFormatInfo.InvariantInfo, "{0} {1} {2} {3}", x, y, x + w, y + h));
		}
	}
}
