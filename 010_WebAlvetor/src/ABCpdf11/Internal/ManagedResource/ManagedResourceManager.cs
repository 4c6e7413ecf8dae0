/*
 * Keeps one process-wide table of managed objects keyed by a native pointer plus a resource type,
 * and services requests that arrive as a resource type, a command, and packed parameter blocks
 * whose layout is described by arrays of MarshalType tags. Invoke routes each request by type to a
 * handler, which checks the tag array, reads the values at computed byte offsets, acts, and
 * returns an HRESULT-style code. Random generators are created, used and deleted through the
 * shared dictionary. Format providers, validators, conformers and streams hand Invoke off to their
 * own classes, passing this manager along. Config, GC and permission requests keep no state.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using WebAlvetor.FlashEngine;

namespace WebAlvetor.ABCpdf11.Internal.ManagedResource
{
	internal sealed class ManagedResourceManager
	{
		/// <summary>
		/// Identity of a stored object: the same pointer under two different types gives two
		/// separate entries.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct ResourceKey : IComparable<ResourceKey>
		{
			public ResourceType Type;
			public IntPtr Ptr;
			
			public ResourceKey(ResourceType type, IntPtr ptr)
			{
				Type = type;
				Ptr = ptr;
			}
			
			/// <summary>
			/// Orders by pointer first and then by type, which is the ordering the SortedDictionary
			/// relies on for lookup and removal.
			/// </summary>
			public int CompareTo(ResourceKey other)
			{
				int c = StaticComparer.CompareIntPtr(Ptr, other.Ptr);
				if (c != 0)
					return c;
				return Type.CompareTo(other.Type);
			}
		}
		
		/// <summary>
		/// Standard COM HRESULT codes, returned across the native boundary in place of exceptions.
		/// </summary>
		private const int S_OK = 0;
		private const int E_INVALIDARG = unchecked((int)0x80070057);
		private const int E_FAIL = unchecked((int)0x80004005);
		private const int E_NOINTERFACE = unchecked((int)0x80004002);
		
		/// <summary>
		/// Callback supplied by native code to take back a string; context is the caller's own
		/// pointer, passed back unchanged.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void WriteLPWStrMethod(IntPtr context, [MarshalAs(UnmanagedType.LPWStr)]string v, int len);
		
		public static readonly ManagedResourceManager Instance = new ManagedResourceManager();
		/// <summary>
		/// Mirrors Invoke; SizeParamIndex 4 and 7 tell the marshaller to size typeList and
		/// outTypeList from typeCount and outTypeCount.
		/// </summary>
		public delegate int InvokeDelegate(ResourceType type, ResourceCommand command, IntPtr paramList, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=4)]MarshalType[] typeList, int typeCount, IntPtr outParamList, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=7)]MarshalType[] outTypeList, int outTypeCount);
		
		/// <summary>
		/// Guarded by lock(this) at every access, so the singleton can be called from several
		/// threads.
		/// </summary>
		private SortedDictionary<ResourceKey, Object> _dict;
		private ManagedResourceManager()
		{
			_dict =  new SortedDictionary<ResourceKey, Object>();
		}
		
		/// <summary>
		/// Returns null when no object is stored under that type and pointer.
		/// </summary>
		public Object GetResource(ResourceType type, IntPtr ptr)
		{
			ResourceKey k = new ResourceKey(type, ptr);
			lock (this)
			{
				Object v;
				_dict.TryGetValue(k, out v);
				return v;
			}
		}

		/// <summary>
		/// Overwrites any existing entry and returns the object it replaced, or null if there was
		/// none.
		/// </summary>
		public Object SetResource(ResourceType type, IntPtr ptr, Object resource)
		{
			ResourceKey k = new ResourceKey(type, ptr);
			lock (this)
			{
				Object v;
				_dict.TryGetValue(k, out v);
				_dict[k] = resource;
				return v;
			}
		}

		/// <summary>
		/// Builds the same one-IntPtr parameter block native code would send and goes through the
		/// normal Delete path. The one-element array is pinned so its address stays valid during
		/// the call. The handle starts unallocated, so the finally block frees it only if pinning
		/// succeeded.
		/// </summary>
		public int InvokeDelete(ResourceType type, IntPtr ptr)
		{
			GCHandle h = new GCHandle();
			try {
				h = SafeUtils.GCHandle_Alloc(new IntPtr[] {ptr}, GCHandleType.Pinned);
				IntPtr paramList = SafeUtils.GCHandle_AddrOfPinnedObject(ref h);
				return Invoke(type, ResourceCommand.Delete, paramList, new MarshalType[] {MarshalType.IntPtr}, 1, IntPtr.Zero, null, 0);
			}
			finally {
				if (h.IsAllocated)
					SafeUtils.GCHandle_Free(ref h);
			}
		}
		
		/// <summary>
		/// Expects exactly one IntPtr parameter, the key pointer, and no outputs; returns E_FAIL if
		/// nothing was stored under that key.
		/// </summary>
		private int DeleteResource(ResourceType type, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
		{
			if (paramList == IntPtr.Zero || typeList == null || typeList.Length != 1 || typeList[0] != MarshalType.IntPtr
				|| outTypeList != null && outTypeList.Length != 0)
				return E_INVALIDARG;
			ResourceKey k = new ResourceKey(type, SafeUtils.Marshal_ReadIntPtr(paramList));
			lock (this)
			{
				if (!_dict.Remove(k))
					return E_FAIL;
			}
			return S_OK;
		}
		
		/// <summary>
		/// Same checks as the overload above, but also hands back the removed object, which is null
		/// when the call fails.
		/// </summary>
		private int DeleteResource(ResourceType type, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList, out Object outResource)
		{
			if (paramList == IntPtr.Zero || typeList == null || typeList.Length != 1 || typeList[0] != MarshalType.IntPtr
				|| outTypeList != null && outTypeList.Length != 0)
			{
				outResource = null;
				return E_INVALIDARG;
			}
			ResourceKey k = new ResourceKey(type, SafeUtils.Marshal_ReadIntPtr(paramList));
			lock (this)
			{
				if (!_dict.TryGetValue(k, out outResource))
					return E_FAIL;
				_dict.Remove(k);
			}
			return S_OK;
		}
		
		/// <summary>
		/// Routes on type alone, then lets each handler decide on the command. typeCount and
		/// outTypeCount are not read here, and the handlers rely on the array lengths instead.
		/// </summary>
		public int Invoke(ResourceType type, ResourceCommand command, IntPtr paramList, MarshalType[] typeList, int typeCount, IntPtr outParamList, MarshalType[] outTypeList, int outTypeCount)
		{
			switch (type) {
			case ResourceType.Random: return ManageRandom(command, paramList, typeList, outParamList, outTypeList);
			case ResourceType.FormatProvider: return ManageFormatProvider(command, paramList, typeList, outParamList, outTypeList);
			case ResourceType.AppConfig: return ManageAppConfig(command, paramList, typeList, outParamList, outTypeList);
			case ResourceType.GC: return ManageGC(command, paramList, typeList, outParamList, outTypeList);
			case ResourceType.Permission: return ManagePermission(command, paramList, typeList, outParamList, outTypeList);
			case ResourceType.PdfValidator: return ManagePdfValidator(command, paramList, typeList, outParamList, outTypeList);
			case ResourceType.PdfConformer: return ManagePdfConformer(command, paramList, typeList, outParamList, outTypeList);
			case ResourceType.Stream: return ManageStream(command, paramList, typeList, outParamList, outTypeList);
			// A resource type with no handler gives E_NOINTERFACE, while a known type given a
			// command it does not accept gives E_INVALIDARG.
			default: return E_NOINTERFACE;
			}
		}
		
		private int ManageRandom(ResourceCommand command, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
		{
			switch (command) {
			case ResourceCommand.Delete:
				return DeleteResource(ResourceType.Random, paramList, typeList, outParamList, outTypeList);
			// Parameter block: an IntPtr key, optionally followed by an Int32 seed, so the tag
			// array must have length 1 or 2.
			case ResourceCommand.New:
				{
					if (outTypeList != null && outTypeList.Length != 0
						|| paramList == IntPtr.Zero || typeList == null || typeList.Length == 0 || typeList[0] != MarshalType.IntPtr)
						return E_INVALIDARG;
					try {
						switch (typeList.Length) {
						case 1:
							{
								Random random = new Random();
								lock (this)
								{
									// Add throws if a generator already exists under this key; the
									// catch below turns that into E_FAIL and leaves the existing
									// one in place.
									_dict.Add(new ResourceKey(ResourceType.Random, SafeUtils.Marshal_ReadIntPtr(paramList)), random);
								}
							}
							break;
						case 2:
							if (typeList[1] != MarshalType.Int32)
							{
								return E_INVALIDARG;
							}
							{
								// The seed is read just past the key pointer, at offset 8 on a
								// 64-bit process.
								Random random = new Random(SafeUtils.Marshal_ReadInt32(paramList, Marshal.SizeOf(typeof(IntPtr))));
								lock (this)
								{
									_dict.Add(new ResourceKey(ResourceType.Random, SafeUtils.Marshal_ReadIntPtr(paramList)), random);
								}
							}
							break;
						default:
							return E_INVALIDARG;
						}
					}
					catch {
						return E_FAIL;
					}
					return S_OK;
				}
			// Fills a native buffer with random values. Parameter block, packed with no padding:
			// IntPtr key, Int32 flags, IntPtr buffer, Int32 count, then optional Int32 min and
			// Int32 max. Slot 2 must carry the IntPtr bit, and its other bits name the element
			// type.
			case ResourceCommand.Invoke:
				{
					if (outTypeList != null && outTypeList.Length != 0
						|| paramList == IntPtr.Zero || typeList == null || typeList.Length < 4 || typeList[0] != MarshalType.IntPtr || typeList[1] != MarshalType.Int32 || (typeList[2] & MarshalType.IntPtr) == 0 || typeList[3] != MarshalType.Int32)
						return E_INVALIDARG;
					Object v;
					ResourceKey key = new ResourceKey(ResourceType.Random, SafeUtils.Marshal_ReadIntPtr(paramList));
					// The lock covers only the lookup; the numbers are generated after it is
					// released.
					lock (this)
					{
						if (!_dict.TryGetValue(key, out v))
							return E_FAIL;
					}
					try {
						// With 8-byte pointers the offsets work out to flags at 8, buffer at 12,
						// count at 20, min at 24 and max at 28.
						int pOffset = Marshal.SizeOf(typeof(int)), iPtr = Marshal.SizeOf(typeof(IntPtr));
						IntPtr p = SafeUtils.Marshal_ReadIntPtr(paramList, iPtr + pOffset);
						if (p == IntPtr.Zero)
							return E_INVALIDARG;
						int count = SafeUtils.Marshal_ReadInt32(paramList, iPtr * 2 + pOffset);
						if (count <= 0)
							return E_INVALIDARG;
						Random random = (Random)v;
						int flags = SafeUtils.Marshal_ReadInt32(paramList, iPtr);
						// Flags 0 produces typed values bounded by min and max, 1 produces raw
						// bytes, and 2 produces doubles in [0, 1).
						switch (flags) {
						case 0:
							int min = 0, max = 0;
							// The optional values are read only when the tag array is long enough.
							// More than six tags is rejected.
							if (typeList.Length > 4)
							{
								if (typeList[4] != MarshalType.Int32)
								{
									return E_INVALIDARG;
								}
								min = SafeUtils.Marshal_ReadInt32(paramList, iPtr * 2 + pOffset * 2);
								if (typeList.Length > 5)
								{
									if (typeList.Length > 6)
									{
										return E_INVALIDARG;
									}
									max = SafeUtils.Marshal_ReadInt32(paramList, iPtr * 2 + pOffset * 3);
								}
							}
							// The tag-array length selects the call: 4 gives Next(), 5 gives
							// Next(min) with min as the exclusive upper bound, and 6 gives
							// Next(min, max). Each value is written at index times the element
							// size.
							switch (typeList[2] & ~MarshalType.IntPtr) {
							case MarshalType.WChar:
								switch (typeList.Length) {
								case 4:
									for (int i=0; i<count; ++i)
										SafeUtils.Marshal_WriteInt16(p, i * 2, unchecked((char)random.Next()));
									break;
								case 5:
									for (int i=0; i<count; ++i)
										SafeUtils.Marshal_WriteInt16(p, i * 2, unchecked((char)random.Next(min)));
									break;
								case 6:
									for (int i=0; i<count; ++i)
										SafeUtils.Marshal_WriteInt16(p, i * 2, unchecked((char)random.Next(min, max)));
									break;
								default:
									return E_INVALIDARG;
								}
								break;
							case MarshalType.SByte:
							case MarshalType.Byte:
								switch (typeList.Length) {
								case 4:
									for (int i=0; i<count; ++i)
										SafeUtils.Marshal_WriteByte(p, i, unchecked((byte)random.Next()));
									break;
								case 5:
									for (int i=0; i<count; ++i)
										SafeUtils.Marshal_WriteByte(p, i, unchecked((byte)random.Next(min)));
									break;
								case 6:
									for (int i=0; i<count; ++i)
										SafeUtils.Marshal_WriteByte(p, i, unchecked((byte)random.Next(min, max)));
									break;
								default:
									return E_INVALIDARG;
								}
								break;
							case MarshalType.Int16:
							case MarshalType.UInt16:
								switch (typeList.Length) {
								case 4:
									for (int i=0; i<count; ++i)
										SafeUtils.Marshal_WriteInt16(p, i * 2, unchecked((short)random.Next()));
									break;
								case 5:
									for (int i=0; i<count; ++i)
										SafeUtils.Marshal_WriteInt16(p, i * 2, unchecked((short)random.Next(min)));
									break;
								case 6:
									for (int i=0; i<count; ++i)
										SafeUtils.Marshal_WriteInt16(p, i * 2, unchecked((short)random.Next(min, max)));
									break;
								default:
									return E_INVALIDARG;
								}
								break;
							// Signed and unsigned 32-bit elements get the same bits, because Next
							// never returns a negative number.
							case MarshalType.Int32:
							case MarshalType.UInt32:
								switch (typeList.Length) {
								case 4:
									for (int i=0; i<count; ++i)
										SafeUtils.Marshal_WriteInt32(p, i * 4, random.Next());
									break;
								case 5:
									for (int i=0; i<count; ++i)
										SafeUtils.Marshal_WriteInt32(p, i * 4, random.Next(min));
									break;
								case 6:
									for (int i=0; i<count; ++i)
										SafeUtils.Marshal_WriteInt32(p, i * 4, random.Next(min, max));
									break;
								default:
									return E_INVALIDARG;
								}
								break;
							case MarshalType.Int64:
							case MarshalType.UInt64:
								switch (typeList.Length) {
								case 4:
									for (int i=0; i<count; ++i)
										SafeUtils.Marshal_WriteInt64(p, i * 8, (long)random.Next());
									break;
								case 5:
									for (int i=0; i<count; ++i)
										SafeUtils.Marshal_WriteInt64(p, i * 8, (long)random.Next(min));
									break;
								case 6:
									for (int i=0; i<count; ++i)
										SafeUtils.Marshal_WriteInt64(p, i * 8, (long)random.Next(min, max));
									break;
								default:
									return E_INVALIDARG;
								}
								break;
							// Integers from Next are converted to double, and their bit patterns
							// are stored as 8-byte values.
							case MarshalType.Double:
								switch (typeList.Length) {
								case 4:
									for (int i=0; i<count; ++i)
										SafeUtils.Marshal_WriteInt64(p, i * 8, BitConverter.DoubleToInt64Bits(random.Next()));
									break;
								case 5:
									for (int i=0; i<count; ++i)
										SafeUtils.Marshal_WriteInt64(p, i * 8, BitConverter.DoubleToInt64Bits(random.Next(min)));
									break;
								case 6:
									for (int i=0; i<count; ++i)
										SafeUtils.Marshal_WriteInt64(p, i * 8, BitConverter.DoubleToInt64Bits(random.Next(min, max)));
									break;
								default:
									return E_INVALIDARG;
								}
								break;
							default:
								return E_INVALIDARG;
							}
							break;
						// Only the four base parameters are allowed. Each byte comes from
						// Next(256), so it covers 0 to 255 evenly.
						case 1:
							if (typeList.Length != 4 || typeList[2] != (MarshalType.IntPtr|MarshalType.Boolean|MarshalType.WChar) && typeList[2] != (MarshalType.IntPtr|MarshalType.Byte))
								return E_INVALIDARG;
							for (int i=0; i<count; ++i)
								SafeUtils.Marshal_WriteByte(p, i, unchecked((byte)random.Next(256)));
							break;
						// The tag must equal this exact three-bit combination. Each element gets
						// the bit pattern of a NextDouble result.
						case 2:
							if (typeList.Length != 4 || typeList[2] != (MarshalType.IntPtr|MarshalType.Byte|MarshalType.UInt32))
								return E_INVALIDARG;
							for (int i=0; i<count; ++i)
								SafeUtils.Marshal_WriteInt64(p, i * 8, BitConverter.DoubleToInt64Bits(random.NextDouble()));
							break;
						default:
							return E_INVALIDARG;
						}
					}
					catch {
						return E_FAIL;
					}
					return S_OK;
				}
			default: return E_INVALIDARG;
			}
		}

		private int ManageFormatProvider(ResourceCommand command, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
		{
			switch (command) {
			case ResourceCommand.Delete:
				return DeleteResource(ResourceType.FormatProvider, paramList, typeList, outParamList, outTypeList);
			case ResourceCommand.Invoke:
				// The handler receives this manager so it can reach the shared table.
				return FormatProviderResource.Invoke(this, paramList, typeList, outParamList, outTypeList);
			default: return E_INVALIDARG;
			}
		}

		/// <summary>
		/// Reads or writes a named setting through ConfigSettings. The first Int32 parameter picks
		/// the operation, and the LPWStr after it is the setting name.
		/// </summary>
		private int ManageAppConfig(ResourceCommand command, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
		{
			if (command == ResourceCommand.Invoke) {
				if (paramList == IntPtr.Zero || typeList == null || typeList.Length < 2 || typeList[0] != MarshalType.Int32 || typeList[1] != MarshalType.LPWStr
					|| outParamList == IntPtr.Zero || outTypeList == null || outTypeList.Length == 0 || outTypeList[0] != MarshalType.Int32)
					return E_INVALIDARG;
				try {
					// Despite its name, iPtr holds the size of an int here. It is the offset of
					// the name pointer, and of the second output slot.
					int iPtr = Marshal.SizeOf(typeof(int));
					int ctx = SafeUtils.Marshal_ReadInt32(paramList);
					string s;
					switch (ctx) {
					// Read: the output block is an Int32 success flag at offset 0, then the value
					// at offset 4. The second output tag decides whether the value is an Int32 or
					// a BSTR.
					case 0:
						if (typeList.Length != 2 || outTypeList.Length != 2 || (s = SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(paramList, iPtr))) == null)
							return E_INVALIDARG;
						switch (outTypeList[1]) {
						case MarshalType.Int32:
							Int32 i;
							bool v = ConfigSettings.Instance.Read(s, out i);
							SafeUtils.Marshal_WriteInt32(outParamList, v ? 1 : 0);
							SafeUtils.Marshal_WriteInt32(outParamList, iPtr, i);
							break;
						case MarshalType.BStr:
							// s is reused, so the name it held is replaced by the value that was
							// read; the BSTR is made from that value.
							bool more = ConfigSettings.Instance.Read(s, out s);
							SafeUtils.Marshal_WriteInt32(outParamList, more ? 1 : 0);
							SafeUtils.Marshal_WriteIntPtr(outParamList, iPtr, SafeUtils.Marshal_StringToBSTR(s));
							break;
						default:
							return E_INVALIDARG;
						}
						break;
					// Write: the value follows the name pointer, at offset 4 plus the pointer size
					// (12 on 64-bit). The third tag says whether it is an Int32 or a string, and
					// only the success flag is written back.
					case 1:
						if (typeList.Length != 3 || outTypeList.Length != 1 || (s = SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(paramList, iPtr))) == null)
							return E_INVALIDARG;
						int offset = iPtr + Marshal.SizeOf(typeof(IntPtr));
						switch (typeList[2]) {
						case MarshalType.Int32:
							Int32 i = SafeUtils.Marshal_ReadInt32(paramList, offset);
							bool v = ConfigSettings.Instance.Write(s, i);
							SafeUtils.Marshal_WriteInt32(outParamList, v ? 1 : 0);
							break;
						case MarshalType.LPWStr:
							string param = SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(paramList, offset));
							bool more = ConfigSettings.Instance.Write(s, param);
							SafeUtils.Marshal_WriteInt32(outParamList, more ? 1 : 0);
							break;
						default:
							return E_INVALIDARG;
						}
						break;
					default:
						return E_INVALIDARG;
					}
				}
				catch {
					return E_FAIL;
				}
				return S_OK;
			}
			return E_INVALIDARG;
		}
		
		/// <summary>
		/// The first Int32 parameter selects the action: 0 collects, 1 waits for finalizers, and 2
		/// and 3 add or remove memory pressure. Nothing is written back.
		/// </summary>
		private int ManageGC(ResourceCommand command, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
		{
			if (command == ResourceCommand.Invoke) {
				if (paramList == IntPtr.Zero || typeList == null || typeList.Length == 0 || typeList[0] != MarshalType.Int32)
					return E_INVALIDARG;
				int v = SafeUtils.Marshal_ReadInt32(paramList);
				int iPtr;
				switch (v) {
				case 0:
					// The number of extra Int32 parameters picks the overload: none, a generation,
					// or a generation plus a collection mode cast from its integer value.
					switch (typeList.Length) {
					case 1:
						GC.Collect();
						break;
					case 2:
						if (typeList[1] != MarshalType.Int32)
							return E_INVALIDARG;
						GC.Collect(SafeUtils.Marshal_ReadInt32(paramList, Marshal.SizeOf(typeof(int))));
						break;
					case 3:
						if (typeList[1] != MarshalType.Int32 || typeList[2] != MarshalType.Int32)
							return E_INVALIDARG;
						iPtr = Marshal.SizeOf(typeof(int));
						GC.Collect(SafeUtils.Marshal_ReadInt32(paramList, iPtr), (GCCollectionMode)SafeUtils.Marshal_ReadInt32(paramList, iPtr * 2));
						break;
					default:
						return E_INVALIDARG;
					}
					break;
				case 1:
					GC.WaitForPendingFinalizers();
					break;
				case 2:
					if (typeList.Length != 2 || typeList[1] != MarshalType.Int64)
						return E_INVALIDARG;
					// The Int64 byte count sits right after the 4-byte selector, with no alignment
					// padding.
					SafeUtils.GC_AddMemoryPressure(SafeUtils.Marshal_ReadInt64(paramList, Marshal.SizeOf(typeof(int))));
					break;
				case 3:
					if (typeList.Length != 2 || typeList[1] != MarshalType.Int64)
						return E_INVALIDARG;
					SafeUtils.GC_RemoveMemoryPressure(SafeUtils.Marshal_ReadInt64(paramList, Marshal.SizeOf(typeof(int))));
					break;
				default:
					return E_INVALIDARG;
				}
				return S_OK;
			}
			return E_INVALIDARG;
		}
		
		/// <summary>
		/// Selector 0 checks file access for a path. Parameters: Int32 selector, LPWStr path, Int32
		/// access bits, a WriteLPWStrFunc callback and an IntPtr context. The output is a single
		/// Boolean byte.
		/// </summary>
		private int ManagePermission(ResourceCommand command, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
		{
			int iPtr = Marshal.SizeOf(typeof(int));
			// k is a running byte offset. Each field's size is added to it before the next field
			// is read.
			int k = iPtr;
			if (command == ResourceCommand.Invoke) {
				if (paramList == IntPtr.Zero || typeList == null || typeList.Length == 0 || typeList[0] != MarshalType.Int32)
					return E_INVALIDARG;
				int v = SafeUtils.Marshal_ReadInt32(paramList);
				if (v == 0) {
					if (outParamList == IntPtr.Zero || outTypeList == null || outTypeList[0] != MarshalType.Boolean
						|| typeList.Length != 5 || typeList[1] != MarshalType.LPWStr || typeList[2] != MarshalType.Int32 || typeList[3] != MarshalType.WriteLPWStrFunc || typeList[4] != MarshalType.IntPtr)
						return E_INVALIDARG;
					// p keeps the path as received, because DemandSpecial may replace s through
					// ref.
					string p, s = p = SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(paramList, k));
					int ptrSize = Marshal.SizeOf(typeof(IntPtr));
					bool succeeded;
					k += ptrSize;
					try {
						succeeded = XPath.DemandSpecial(ToFileIOPermissionAccess(SafeUtils.Marshal_ReadInt32(paramList, k)), ref s);
					}
					catch (SecurityException)
					{
						// A denied demand returns E_FAIL without writing the output byte.
						return E_FAIL;
					}
					SafeUtils.Marshal_WriteByte(outParamList, succeeded ? (byte)1 : (byte)0);
					// Strings compare by value here, so the callback runs only if the resulting
					// path text differs. It then receives the caller's context pointer, the new
					// path and its length in characters.
					if (s != p)
					{
						// On 64-bit, the callback pointer is read at offset 16 and the context at
						// offset 24.
						k += iPtr;
						WriteLPWStrMethod f = (WriteLPWStrMethod)SafeUtils.Marshal_GetDelegateForFunctionPointer(SafeUtils.Marshal_ReadIntPtr(paramList, k), typeof(WriteLPWStrMethod));
						k += ptrSize;
						f(SafeUtils.Marshal_ReadIntPtr(paramList, k), s, s.Length);
					}
				}
				return S_OK;
			}
			return E_INVALIDARG;
		}

		/// <summary>
		/// Maps the low four bits to access flags; for example, 3 gives Read and Write, and 0 gives
		/// NoAccess. Higher bits are ignored.
		/// </summary>
		private static FileIOPermissionAccess ToFileIOPermissionAccess(int v)
		{
			FileIOPermissionAccess r = FileIOPermissionAccess.NoAccess;
			if ((v & 1) != 0)
				r |= FileIOPermissionAccess.Read;
			if ((v & 2) != 0)
				r |= FileIOPermissionAccess.Write;
			if ((v & 4) != 0)
				r |= FileIOPermissionAccess.Append;
			if ((v & 8) != 0)
				r |= FileIOPermissionAccess.PathDiscovery;
			return r;
		}

		private int ManagePdfValidator(ResourceCommand command, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
		{
			switch (command) {
			case ResourceCommand.Delete:
				return DeleteResource(ResourceType.PdfValidator, paramList, typeList, outParamList, outTypeList);
			case ResourceCommand.Invoke:
				return PdfValidatorResource.Invoke(this, paramList, typeList, outParamList, outTypeList);
			default: return E_INVALIDARG;
			}
		}

		private int ManagePdfConformer(ResourceCommand command, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
		{
			switch (command) {
			case ResourceCommand.Delete:
				return DeleteResource(ResourceType.PdfConformer, paramList, typeList, outParamList, outTypeList);
			case ResourceCommand.Invoke:
				return PdfConformerResource.Invoke(this, paramList, typeList, outParamList, outTypeList);
			default: return E_INVALIDARG;
			}
		}

		/// <summary>
		/// Streams follow the same pattern as the other delegated types: Delete removes the table
		/// entry, and Invoke goes to the stream class together with this manager.
		/// </summary>
		private int ManageStream(ResourceCommand command, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
		{
			switch (command) {
			case ResourceCommand.Delete:
				return DeleteResource(ResourceType.Stream, paramList, typeList, outParamList, outTypeList);
			case ResourceCommand.Invoke:
				return StreamResource.Invoke(this, paramList, typeList, outParamList, outTypeList);
			default: return E_INVALIDARG;
			}
		}
	}
}
