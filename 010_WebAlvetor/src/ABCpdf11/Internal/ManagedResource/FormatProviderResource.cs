/*
 * Formats a number or date into a string, or parses a string into a number or date, using a .NET
 * IFormatProvider that a native caller names by handle. Invoke checks the caller's marshaled type
 * lists and reads the method selector. It then looks the provider up in the ManagedResourceManager
 * and hands a short-lived FormatProviderResource wrapping it to Format or Parse. Both read their
 * inputs from the packed paramList buffer at fixed offsets after the handle and selector slots,
 * and write the result into outParamList. Results come back as HRESULT codes: 0 on success,
 * E_INVALIDARG for mismatched types, and E_FAIL for lookup, parse or thrown errors.
 */
using System;
using System.Runtime.InteropServices;
using System.Globalization;

namespace WebAlvetor.ABCpdf11.Internal.ManagedResource
{
	[StructLayout(LayoutKind.Auto)]
	internal struct FormatProviderResource
	{
		/// <summary>
		/// The provider used for every ToString and TryParse call on this instance; the constructor
		/// sets it once.
		/// </summary>
		private IFormatProvider _provider;

		// ctors ---------------------------------------------------------

		private FormatProviderResource(IFormatProvider provider)
		{
			_provider = provider;
		}

		/// <summary>
		/// Expects paramList to start with a provider handle (IntPtr) and a method selector
		/// (Int32), followed by one or two more typed values, and expects exactly one output slot;
		/// anything else is rejected before memory past the first two slots is read.
		/// </summary>
		public static int Invoke(ManagedResourceManager manager, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
		{
			// check parameters
			if (paramList == IntPtr.Zero || typeList == null || typeList.Length < 3 || typeList.Length > 4 || 
				typeList[0] != MarshalType.IntPtr || typeList[1] != MarshalType.Int32 || 
				outParamList == IntPtr.Zero || outTypeList == null || outTypeList.Length != 1)
			{
				return -2147024809; // E_INVALIDARG
			}

			bool formatMethod;
			// The selector sits right after the handle slot, at offset 8 in a 64-bit process or 4
			// in a 32-bit one.
			System.Int32 pMethod = SafeUtils.Marshal_ReadInt32(paramList, Marshal.SizeOf(typeof(IntPtr)));

			switch (pMethod)
			{
				case 0: // Format
					// Format takes an optional format string as the fourth value and always
					// returns a BSTR; the type of the third value is checked later, in Format's
					// own switch.
					if ((typeList.Length >= 4 && typeList[3] != MarshalType.LPWStr) ||
						outTypeList[0] != MarshalType.BStr)
					{
						return -2147024809; // E_INVALIDARG
					}
					formatMethod = true;
					break;
				case 1: // Parse
					// Parse needs the source text as a UTF-16 string pointer in the third slot and
					// an optional Int32 style in the fourth; the output type is checked in Parse's
					// switch.
					if (typeList[2] != MarshalType.LPWStr ||
						(typeList.Length >= 4 && typeList[3] != MarshalType.Int32))
					{
						return -2147024809; // E_INVALIDARG
					}
					formatMethod = false;
					break;
				default:
					return -2147024809; // E_INVALIDARG
			}

			// get resource
			IFormatProvider provider = manager.GetResource(ResourceType.FormatProvider, SafeUtils.Marshal_ReadIntPtr(paramList)) as IFormatProvider;
			// A handle that is unknown, or that maps to something other than an IFormatProvider,
			// ends up here as null.
			if (provider == null)
			{
				return -2147467259; // E_FAIL
			}

			if (formatMethod)
			{
				try
				{
					// Any exception thrown while formatting or parsing, such as from an
					// out-of-range DateTime or an invalid format string, is swallowed by the empty
					// catch and reported as E_FAIL below.
					return (new FormatProviderResource(provider)).Format(paramList, typeList, outParamList);
				}
				catch { }
			}
			else
			{
				try
				{
					return (new FormatProviderResource(provider)).Parse(paramList, typeList, outParamList, outTypeList);
				}
				catch { }
			}
			return -2147467259; // E_FAIL;
		}

		// methods -------------------------------------------------------

		private int Format (IntPtr paramList, MarshalType[] typeList, IntPtr outParamList)
		{
			string result;
			// The third type tag decides how many bytes to read for the value and how the value is
			// converted before formatting.
			MarshalType value = typeList[2];
			// Values start right after the handle and the Int32 selector, with no alignment
			// padding: offset is 12 in a 64-bit process and 8 in a 32-bit one.
			int offset = Marshal.SizeOf(typeof(IntPtr)) + Marshal.SizeOf(typeof(System.Int32));
			switch (value)
			{
				case MarshalType.SByte:
					sbyte sbytevalue = (sbyte)SafeUtils.Marshal_ReadByte(paramList, offset);
					if (typeList.Length <= 3)
					{
						result = sbytevalue.ToString(_provider);
					}
					else
					{
						// The format string pointer follows the value directly, so its offset
						// grows with the value's width: +1 for bytes, +2 for 16-bit, +4 for
						// 32-bit, and +8 for 64-bit and double.
						string formatStr = SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(paramList, offset + 1));
						result = sbytevalue.ToString(formatStr, _provider);
					}
					break;
				case MarshalType.Byte:
					byte bytevalue = SafeUtils.Marshal_ReadByte(paramList, offset);
					if (typeList.Length <= 3)
					{
						result = bytevalue.ToString(_provider);
					}
					else
					{
						string formatStr = SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(paramList, offset + 1));
						result = bytevalue.ToString(formatStr, _provider);
					}
					break;
				case MarshalType.Int16:
					short shortvalue = SafeUtils.Marshal_ReadInt16(paramList, offset);
					if (typeList.Length <= 3)
					{
						result = shortvalue.ToString(_provider);
					}
					else
					{
						string formatStr = SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(paramList, offset + 2));
						result = shortvalue.ToString(formatStr, _provider);
					}
					break;
				case MarshalType.UInt16:
					// Unsigned values are read through the signed reader and cast, keeping the
					// bits: a stored 0xFFFF reads as -1 and formats as 65535.
					ushort ushortvalue = (ushort)SafeUtils.Marshal_ReadInt16(paramList, offset);
					if (typeList.Length <= 3)
					{
						result = ushortvalue.ToString(_provider);
					}
					else
					{
						string formatStr = SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(paramList, offset + 2));
						result = ushortvalue.ToString(formatStr, _provider);
					}
					break;
				case MarshalType.Int32:
					System.Int32 int32Value = SafeUtils.Marshal_ReadInt32(paramList, offset);
					if (typeList.Length <= 3)
					{
						result = int32Value.ToString(_provider);
					}
					else
					{
						string formatStr = SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(paramList, offset + 4));
						result = int32Value.ToString(formatStr, _provider);
					}
					break;
				case MarshalType.UInt32:
					System.UInt32 uint32Value = (System.UInt32)SafeUtils.Marshal_ReadInt32(paramList, offset);
					if (typeList.Length <= 3)
					{
						result = uint32Value.ToString(_provider);
					}
					else
					{
						string formatStr = SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(paramList, offset + 4));
						result = uint32Value.ToString(formatStr, _provider);
					}
					break;
				case MarshalType.Int64:
					System.Int64 int64Value = SafeUtils.Marshal_ReadInt64(paramList, offset);
					if (typeList.Length <= 3)
					{
						result = int64Value.ToString(_provider);
					}
					else
					{
						string formatStr = SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(paramList, offset + 8));
						result = int64Value.ToString(formatStr, _provider);
					}
					break;
				case MarshalType.UInt64:
					System.UInt64 uint64Value = (System.UInt64)SafeUtils.Marshal_ReadInt64(paramList, offset);
					if (typeList.Length <= 3)
					{
						result = uint64Value.ToString(_provider);
					}
					else
					{
						string formatStr = SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(paramList, offset + 8));
						result = uint64Value.ToString(formatStr, _provider);
					}
					break;
				case MarshalType.Double:
					// The double arrives as its raw 64-bit pattern and is reinterpreted, not
					// converted numerically.
					double doublevalue = BitConverter.Int64BitsToDouble(SafeUtils.Marshal_ReadInt64(paramList, offset));
					if (typeList.Length <= 3)
					{
						result = doublevalue.ToString(_provider);
					}
					else
					{
						string formatStr = SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(paramList, offset + 8));
						result = doublevalue.ToString(formatStr, _provider);
					}
					break;
				case MarshalType.DateTime:
					// A date takes nine Int32 slots: year, month, an unused slot at +8 (where
					// Parse writes the day of week), day, hour, minute, second, millisecond, and
					// DateTimeKind at +32; the format string pointer follows at +36. Out-of-range
					// parts make the constructor throw, which Invoke turns into E_FAIL.
					DateTime dt = new DateTime(SafeUtils.Marshal_ReadInt32(paramList, offset), 
						SafeUtils.Marshal_ReadInt32(paramList, offset + 4),
						SafeUtils.Marshal_ReadInt32(paramList, offset + 12),
						SafeUtils.Marshal_ReadInt32(paramList, offset + 16),
						SafeUtils.Marshal_ReadInt32(paramList, offset + 20),
						SafeUtils.Marshal_ReadInt32(paramList, offset + 24),
						SafeUtils.Marshal_ReadInt32(paramList, offset + 28),
						(DateTimeKind)SafeUtils.Marshal_ReadInt32(paramList, offset + 32));
					if (typeList.Length <= 3)
					{
						result = dt.ToString(_provider);
					}
					else
					{
						string formatStr = SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(paramList, offset + 36));
						result = dt.ToString(formatStr, _provider);
					}
					break;
				default:
					return -2147024809;
			}
			
			// The string is copied into a newly allocated BSTR whose pointer goes into the single
			// output slot; nothing here frees it, so it passes to the caller.
			SafeUtils.Marshal_WriteIntPtr(outParamList, SafeUtils.Marshal_StringToBSTR(result));
			return 0;
		}

		private int Parse (IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
		{
			int intPtrSize = Marshal.SizeOf(typeof(IntPtr));
			// The source string pointer occupies the third slot, right after the handle and
			// selector; the style, when given, follows that pointer.
			string sourceString = SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(paramList, intPtrSize + 4));
			// Without a fourth value the style is 0. As NumberStyles.None this accepts only plain
			// digits, so a sign, a decimal point or surrounding spaces make parsing fail; for
			// dates it acts as DateTimeStyles.None.
			int style = (typeList.Length >= 4) ? SafeUtils.Marshal_ReadInt32(paramList, intPtrSize * 2 + 4) : 0;
			// The output type, not the input, decides what to parse: the same text yields a byte,
			// an Int64, a double or a date depending on outTypeList[0].
			MarshalType outValue = outTypeList[0];
			switch (outValue)
			{
				case MarshalType.SByte:
					sbyte sbyteParseResult;
					// A failed parse, including a value out of the target type's range such as
					// "300" for sbyte, returns E_FAIL and leaves outParamList untouched.
					if (!sbyte.TryParse(sourceString, (NumberStyles)style, _provider, out sbyteParseResult)) return -2147467259;
					SafeUtils.Marshal_WriteByte(outParamList, (byte)sbyteParseResult);
					break;
				case MarshalType.Byte:
					byte byteParseResult;
					if (!byte.TryParse(sourceString, (NumberStyles)style, _provider, out byteParseResult)) return -2147467259;
					SafeUtils.Marshal_WriteByte(outParamList, byteParseResult);
					break;
				case MarshalType.Int16:
					short shortParseResult;
					if (!short.TryParse(sourceString, (NumberStyles)style, _provider, out shortParseResult)) return -2147467259;
					SafeUtils.Marshal_WriteInt16(outParamList, shortParseResult);
					break;
				case MarshalType.UInt16:
					ushort ushortParseResult;
					if (!ushort.TryParse(sourceString, (NumberStyles)style, _provider, out ushortParseResult)) return -2147467259;
					// Unsigned results are written through the signed writers with the same bit
					// pattern, matching the casts Format uses when reading.
					SafeUtils.Marshal_WriteInt16(outParamList, (short)ushortParseResult);
					break;
				case MarshalType.Int32:
					System.Int32 int32ParseResult;
					if (!System.Int32.TryParse(sourceString, (NumberStyles)style, _provider, out int32ParseResult)) return -2147467259;
					SafeUtils.Marshal_WriteInt32(outParamList, int32ParseResult);
					break;
				case MarshalType.UInt32:
					System.UInt32 uint32ParseResult;
					if (!System.UInt32.TryParse(sourceString, (NumberStyles)style, _provider, out uint32ParseResult)) return -2147467259;
					SafeUtils.Marshal_WriteInt32(outParamList, (System.Int32)uint32ParseResult);
					break;
				case MarshalType.Int64:
					System.Int64 int64ParseResult;
					if (!System.Int64.TryParse(sourceString, (NumberStyles)style, _provider, out int64ParseResult)) return -2147467259;
					SafeUtils.Marshal_WriteInt64(outParamList, int64ParseResult);
					break;
				case MarshalType.UInt64:
					System.UInt64 uint64ParseResult;
					if (!System.UInt64.TryParse(sourceString, (NumberStyles)style, _provider, out uint64ParseResult)) return -2147467259;
					SafeUtils.Marshal_WriteInt64(outParamList, (System.Int64)uint64ParseResult);
					break;
				case MarshalType.Double:
					double doubleParseResult;
					if (!double.TryParse(sourceString, (NumberStyles)style, _provider, out doubleParseResult)) return -2147467259;
					// The double goes out as its raw bit pattern, the inverse of the conversion in
					// Format.
					SafeUtils.Marshal_WriteInt64(outParamList, BitConverter.DoubleToInt64Bits(doubleParseResult));
					break;
				case MarshalType.DateTime:
					DateTime dtParseResult;
					// The date is written in the same nine-slot layout that Format reads,
					// including the day of week at +8.
					if (!DateTime.TryParse(sourceString, _provider, (DateTimeStyles)style, out dtParseResult)) return -2147467259;
					SafeUtils.Marshal_WriteInt32(outParamList, dtParseResult.Year);
					SafeUtils.Marshal_WriteInt32(outParamList, 4, dtParseResult.Month);
					SafeUtils.Marshal_WriteInt32(outParamList, 8, (int)dtParseResult.DayOfWeek);
					SafeUtils.Marshal_WriteInt32(outParamList, 12, dtParseResult.Day);
					SafeUtils.Marshal_WriteInt32(outParamList, 16, dtParseResult.Hour);
					SafeUtils.Marshal_WriteInt32(outParamList, 20, dtParseResult.Minute);
					SafeUtils.Marshal_WriteInt32(outParamList, 24, dtParseResult.Second);
					SafeUtils.Marshal_WriteInt32(outParamList, 28, dtParseResult.Millisecond);
					SafeUtils.Marshal_WriteInt32(outParamList, 32, (System.Int32)dtParseResult.Kind);
					break;
				default:
					return -2147024809;
			}
			return 0;
		}
	}
}
