/*
 * Keeps one shared table of managed objects, each keyed by a native pointer and a resource kind,
 * and answers native requests. A request arrives as a raw parameter block plus an array of
 * MarshalType tags, one tag per slot. Invoke picks a handler by ResourceType, and each handler
 * picks a branch by ResourceCommand. The handler checks the tags against the layout it expects,
 * reads values at computed offsets and writes results into buffers the caller supplies. Random
 * objects are created, used and removed through the shared table, while the app-config, GC and
 * permission handlers act at once and store nothing. The handlers here return 0 on success,
 * 0x80070057 for a malformed request and 0x80004005 when an operation fails or throws.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using WebAlvetor.FlashEngine;
using WebAlvetor.Util;

namespace WebAlvetor.ABCpdf10.Internal.ManagedResource
{
	/// <summary>
	/// Singleton registry; every access to the dictionary shown below happens inside lock(this), so
	/// callers on different threads see consistent entries.
	/// </summary>
	internal sealed class ManagedResourceManager
	{
		/// <summary>
		/// The constructor is private, so every caller shares this one instance and its dictionary.
		/// </summary>
		public static readonly ManagedResourceManager Instance = new ManagedResourceManager();

		private ManagedResourceManager()
		{
			this._dict = new SortedDictionary<ResourceKey, object>();
		}

		/// <summary>
		/// Returns the stored object, or null when nothing is registered for this kind and pointer
		/// pair.
		/// </summary>
		public object GetResource(ResourceType type, IntPtr ptr)
		{
			object temp;
			ResourceKey key = new ResourceKey(type, ptr);
			lock (this)
			{
				this._dict.TryGetValue(key, out temp);
			}
			return temp;
		}

		/// <summary>
		/// Inserts or replaces the entry and returns the object it displaced, or null if there was
		/// none. The lookup and the store share one lock, so no other thread can change the entry
		/// between them.
		/// </summary>
		public object SetResource(ResourceType type, IntPtr ptr, object resource)
		{
			object temp;
			ResourceKey key = new ResourceKey(type, ptr);
			lock (this)
			{
				this._dict.TryGetValue(key, out temp);
				this._dict[key] = resource;
			}
			return temp;
		}

		/// <summary>
		/// Builds a one-slot parameter block holding ptr and sends a Delete through Invoke, just as
		/// a native caller would. Pinning keeps the array's address fixed while the handler reads
		/// it.
		/// </summary>
		public int InvokeDelete(ResourceType type, IntPtr ptr)
		{
			GCHandle handle = SafeUtils.GCHandle_Alloc(new IntPtr [] { ptr }, GCHandleType.Pinned);

			try
			{
				IntPtr paramList = SafeUtils.GCHandle_AddrOfPinnedObject(ref handle);
				return this.Invoke(type, ResourceCommand.Delete, paramList, new MarshalType [] { MarshalType.IntPtr }, 1, IntPtr.Zero, null, 0);
			}
			finally
			{
				if (handle.IsAllocated)
				{
					// Freed in finally, so the pin is released even when Invoke throws.
					SafeUtils.GCHandle_Free(ref handle);
				}
			}
		}

		/// <summary>
		/// Accepts exactly one IntPtr tag and no output tags, then reads the key pointer from the
		/// start of the block. Returns 0x80004005 when nothing is stored under that kind and
		/// pointer pair.
		/// </summary>
		private int DeleteResource(ResourceType type, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
		{
			if (paramList == IntPtr.Zero || typeList == null || typeList.Length != 1 || typeList [0] != MarshalType.IntPtr || (outTypeList != null && outTypeList.Length > 0))
			{
				return unchecked((int)0x80070057);
			}

			ResourceKey key = new ResourceKey(type, SafeUtils.Marshal_ReadIntPtr(paramList));
			lock (this)
			{
				if (!this._dict.Remove(key))
				{
					return unchecked((int)0x80004005);
				}
			}

			return unchecked((int)0x00000000);
		}

		/// <summary>
		/// Does the same checks as the overload above, but also hands back the removed object. The
		/// lookup and the removal share one lock, so the object returned is the one that was taken
		/// out.
		/// </summary>
		private int DeleteResource(ResourceType type, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList, out object outResource)
		{
			if (paramList == IntPtr.Zero || typeList == null || typeList.Length != 1 || typeList [0] != MarshalType.IntPtr || (outTypeList != null && outTypeList.Length > 0))
			{
				outResource = null;
				return unchecked((int)0x80070057);
			}

			ResourceKey key = new ResourceKey(type, SafeUtils.Marshal_ReadIntPtr(paramList));
			lock (this)
			{
				if (!this._dict.TryGetValue(key, out outResource))
				{
					return unchecked((int)0x80004005);
				}

				this._dict.Remove(key);
			}

			return unchecked((int)0x00000000);

		}

		/// <summary>
		/// Routes by resource kind only; each handler receives the block and the tag arrays
		/// unchanged. Kinds not listed get 0x80004002.
		/// </summary>
		public int Invoke(ResourceType type, ResourceCommand command, IntPtr paramList, MarshalType[] typeList, int typeCount, IntPtr outParamList, MarshalType[] outTypeList, int outTypeCount)
		{
			switch (type)
			{
				case ResourceType.Random:
					return ManageRandom(command, paramList, typeList, outParamList, outTypeList);
				case ResourceType.FormatProvider:
					return ManageFormatProvider(command, paramList, typeList, outParamList, outTypeList);
				case ResourceType.AppConfig:
					return ManageAppConfig(command, paramList, typeList, outParamList, outTypeList);
				case ResourceType.GC:
					return ManageGC(command, paramList, typeList, outParamList, outTypeList);
				case ResourceType.Permission:
					return ManagePermission(command, paramList, typeList, outParamList, outTypeList);
				case ResourceType.PdfValidator:
					return ManagePdfValidator(command, paramList, typeList, outParamList, outTypeList);
				case ResourceType.PdfConformer:
					return ManagePdfConformer(command, paramList, typeList, outParamList, outTypeList);
				case ResourceType.Stream:
					return ManageStream(command, paramList, typeList, outParamList, outTypeList);
				default:
					return unchecked((int)0x80004002);
			}
		}

		private int ManageRandom(ResourceCommand command, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
		{
			switch (command)
			{
				case ResourceCommand.Delete:
					return DeleteResource(ResourceType.Random, paramList, typeList, outParamList, outTypeList);
				case ResourceCommand.New:
					// New expects the handle pointer first, which becomes the dictionary key,
					// optionally followed by one Int32 seed.
					if ((outTypeList != null && outTypeList.Length > 0) || (paramList == IntPtr.Zero || (typeList == null || (typeList.Length <= 0 || typeList [0] != MarshalType.IntPtr))))
					{
						return unchecked((int)0x80070057);
					}
					Random random;
					try
					{
						switch (typeList.Length)
						{
							case 1:
								random = new Random();
								break;
							case 2:
								if (typeList [1] != MarshalType.Int32)
								{
									return unchecked((int)0x80070057);
								}
								// The seed sits directly after the handle pointer, at offset 8 on
								// a 64-bit process and 4 on a 32-bit one.
								random = new Random(SafeUtils.Marshal_ReadInt32(paramList, Marshal.SizeOf(typeof(IntPtr))));
								break;
							default:
								return unchecked((int)0x80070057);
						}
						lock (this)
						{
							// Add throws if the key already exists; the catch below turns that
							// into 0x80004005. So a handle cannot be registered twice unless it is
							// deleted first.
							this._dict.Add(new ResourceKey(ResourceType.Random, SafeUtils.Marshal_ReadIntPtr(paramList)), random);
						}
					}
					catch
					{
						return unchecked((int)0x80004005);
					}
					return unchecked((int)0x00000000);
				case ResourceCommand.Invoke:
					// Invoke layout is [IntPtr handle][Int32 op][IntPtr buffer][Int32 count], then
					// up to two optional Int32 bounds. The third tag only has to carry the IntPtr
					// bit; its other bits name the element type.
					if ((outTypeList != null && outTypeList.Length > 0) || (paramList == IntPtr.Zero || (typeList == null || (typeList.Length < 4 || (typeList [0] != MarshalType.IntPtr || (typeList [1] != MarshalType.Int32 || (typeList [2] & MarshalType.IntPtr) == 0 || typeList [3] != MarshalType.Int32))))))
					{
						return unchecked((int)0x80070057);
					}
					object tempRandom;
					ResourceKey key = new ResourceKey(ResourceType.Random, SafeUtils.Marshal_ReadIntPtr(paramList));
					lock (this)
					{
						// The lock covers only the lookup; the numbers are generated after it is
						// released.
						if (!this._dict.TryGetValue(key, out tempRandom))
						{
							return unchecked((int)0x80004005);
						}
					}
					try
					{
						int typeSize = Marshal.SizeOf(typeof(Int32));
						int addrSize = Marshal.SizeOf(typeof(IntPtr));
						// Offsets assume packed slots with no padding. On 64-bit the buffer
						// pointer is at 12, count at 20 and the bounds at 24 and 28; on 32-bit
						// they are at 8, 12, 16 and 20.
						IntPtr outBuffPtr = SafeUtils.Marshal_ReadIntPtr(paramList, addrSize + typeSize);
						if (outBuffPtr == IntPtr.Zero)
						{
							return unchecked((int)0x80070057);
						}
						int count = SafeUtils.Marshal_ReadInt32(paramList, addrSize * 2 + typeSize);
						if (count <= 0)
						{
							return unchecked((int)0x80070057);
						}
						Random rand = (Random)tempRandom;
						// The op value picks the mode: 0 fills typed integers, 1 fills raw bytes,
						// 2 fills doubles.
						switch (SafeUtils.Marshal_ReadInt32(paramList, addrSize))
						{
							case 0:
								int minValue, maxValue;
								minValue = maxValue = 0;
								// The tag count picks the Next overload used below: 4 tags call
								// Next(), 5 call Next(int), 6 call Next(int, int), and more are
								// rejected.
								if (typeList.Length > 4)
								{
									if (typeList [4] != MarshalType.Int32)
									{
										return unchecked((int)0x80070057);
									}
									minValue = SafeUtils.Marshal_ReadInt32(paramList, addrSize * 2 + typeSize * 2);
									if (typeList.Length > 5)
									{
										if (typeList.Length > 6)
										{
											return unchecked((int)0x80070057);
										}
										maxValue = SafeUtils.Marshal_ReadInt32(paramList, addrSize * 2 + typeSize * 3);
									}
								}
								// Clearing the IntPtr bit leaves only the element type of the
								// output buffer.
								switch (typeList [2] & ~MarshalType.IntPtr)
								{
									case MarshalType.WChar:
										switch (typeList.Length)
										{
											case 4:
												// Writes count 2-byte elements; the char cast keeps
												// only the low 16 bits of each result.
												for (int i = 0; i < count; i++)
												{
													SafeUtils.Marshal_WriteInt16(outBuffPtr, (2) * i, (char)rand.Next());
												}
												break;
											case 5:
												for (int i = 0; i < count; i++)
												{
													// Next(int) treats its single argument as an
													// exclusive upper bound, so a value of 10 yields
													// results from 0 to 9.
													SafeUtils.Marshal_WriteInt16(outBuffPtr, (2) * i, (char)rand.Next(minValue));
												}
												break;
											case 6:
												for (int i = 0; i < count; i++)
												{
													SafeUtils.Marshal_WriteInt16(outBuffPtr, (2) * i, (char)rand.Next(minValue, maxValue));
												}
												break;
											default:
												return unchecked((int)0x80070057);
										}
										break;
									case MarshalType.SByte:
									case MarshalType.Byte:
										switch (typeList.Length)
										{
											case 4:
												for (int i = 0; i < count; i++)
												{
													// The byte cast keeps the low 8 bits, so a result of
													// 300 is stored as 44.
													SafeUtils.Marshal_WriteByte(outBuffPtr, (1) * i, (byte)rand.Next());
												}
												break;
											case 5:
												for (int i = 0; i < count; i++)
												{
													SafeUtils.Marshal_WriteByte(outBuffPtr, (1) * i, (byte)rand.Next(minValue));
												}
												break;
											case 6:
												for (int i = 0; i < count; i++)
												{
													SafeUtils.Marshal_WriteByte(outBuffPtr, (1) * i, (byte)rand.Next(minValue, maxValue));
												}
												break;
											default:
												return unchecked((int)0x80070057);
										}
										break;
									case MarshalType.Int16:
									case MarshalType.UInt16:
										switch (typeList.Length)
										{
											case 4:
												for (int i = 0; i < count; i++)
												{
													SafeUtils.Marshal_WriteInt16(outBuffPtr, (2) * i, (short)rand.Next());
												}
												break;
											case 5:
												for (int i = 0; i < count; i++)
												{
													SafeUtils.Marshal_WriteInt16(outBuffPtr, (2) * i, (short)rand.Next(minValue));
												}
												break;
											case 6:
												for (int i = 0; i < count; i++)
												{
													SafeUtils.Marshal_WriteInt16(outBuffPtr, (2) * i, (short)rand.Next(minValue, maxValue));
												}
												break;
											default:
												return unchecked((int)0x80070057);
										}
										break;
									case MarshalType.Int32:
									case MarshalType.UInt32:
										switch (typeList.Length)
										{
											case 4:
												for (int i = 0; i < count; i++)
												{
													// The Int32 result is written unchanged, and the
													// same bits go out whether the tag says signed or
													// unsigned.
													SafeUtils.Marshal_WriteInt32(outBuffPtr, (4) * i, rand.Next());
												}
												break;
											case 5:
												for (int i = 0; i < count; i++)
												{
													SafeUtils.Marshal_WriteInt32(outBuffPtr, (4) * i, rand.Next(minValue));
												}
												break;
											case 6:
												for (int i = 0; i < count; i++)
												{
													SafeUtils.Marshal_WriteInt32(outBuffPtr, (4) * i, rand.Next(minValue, maxValue));
												}
												break;
											default:
												return unchecked((int)0x80070057);
										}
										break;
									case MarshalType.Int64:
									case MarshalType.UInt64:
										switch (typeList.Length)
										{
											case 4:
												for (int i = 0; i < count; i++)
												{
													// Each result is widened to long, sign-extended, and
													// stored in an 8-byte slot.
													SafeUtils.Marshal_WriteInt64(outBuffPtr, (8) * i, (long)rand.Next());
												}
												break;
											case 5:
												for (int i = 0; i < count; i++)
												{
													SafeUtils.Marshal_WriteInt64(outBuffPtr, (8) * i, (long)rand.Next(minValue));
												}
												break;
											case 6:
												for (int i = 0; i < count; i++)
												{
													SafeUtils.Marshal_WriteInt64(outBuffPtr, (8) * i, (long)rand.Next(minValue, maxValue));
												}
												break;
											default:
												return unchecked((int)0x80070057);
										}
										break;
									case MarshalType.Double:
										switch (typeList.Length)
										{
											case 4:
												for (int i = 0; i < count; i++)
												{
													// The double is reinterpreted with DoubleToInt64Bits
													// so its exact 64-bit pattern can be stored through
													// WriteInt64.
													SafeUtils.Marshal_WriteInt64(outBuffPtr, (8) * i, BitConverter.DoubleToInt64Bits((double)rand.Next()));
												}
												break;
											case 5:
												for (int i = 0; i < count; i++)
												{
													SafeUtils.Marshal_WriteInt64(outBuffPtr, (8) * i, BitConverter.DoubleToInt64Bits((double)rand.Next(minValue)));
												}
												break;
											case 6:
												for (int i = 0; i < count; i++)
												{
													SafeUtils.Marshal_WriteInt64(outBuffPtr, (8) * i, BitConverter.DoubleToInt64Bits((double)rand.Next(minValue, maxValue)));
												}
												break;
											default:
												return unchecked((int)0x80070057);
										}
										break;
									default:
										return unchecked((int)0x80070057);
								}
								break;
							case 1:
								// Raw-byte mode accepts exactly four tags and only the two buffer
								// tag combinations listed. Each byte comes from Next(256), so it
								// falls in 0 to 255.
								if (typeList.Length != 4 || (typeList [2] != (MarshalType.IntPtr | MarshalType.Boolean | MarshalType.WChar) && typeList [2] != (MarshalType.IntPtr | MarshalType.Byte)))
								{
									return unchecked((int)0x80070057);
								}
								for (int i = 0; i < count; i++)
								{
									SafeUtils.Marshal_WriteByte(outBuffPtr, (1) * i, (byte)rand.Next(256));
								}
								break;
							case 2:
								if (typeList.Length != 4 || typeList [2] != (MarshalType.IntPtr | MarshalType.Byte | MarshalType.UInt32))
								{
									return unchecked((int)0x80070057);
								}
								for (int i = 0; i < count; i++)
								{
									// NextDouble returns values in [0, 1); each is stored as its
									// 64-bit pattern in 8-byte slots.
									SafeUtils.Marshal_WriteInt64(outBuffPtr, (8) * i, BitConverter.DoubleToInt64Bits(rand.NextDouble()));
								}
								break;
							default:
								return unchecked((int)0x80070057);
						}
					}
					catch
					{
						return unchecked((int)0x80004005);
					}
					return unchecked((int)0x00000000);
				default:
					return unchecked((int)0x80070057);
			}
		}

		/// <summary>
		/// Delete goes through the shared removal path; Invoke is handed to FormatProviderResource
		/// together with this manager.
		/// </summary>
		private int ManageFormatProvider(ResourceCommand command, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
		{
			switch (command)
			{
				case ResourceCommand.Delete:
					return DeleteResource(ResourceType.FormatProvider, paramList, typeList, outParamList, outTypeList);
				case ResourceCommand.Invoke:
					return FormatProviderResource.Invoke(this, paramList, typeList, outParamList, outTypeList);
				default:
					return unchecked((int)0x80070057);
			}
		}

		private int ManageAppConfig(ResourceCommand command, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
		{
			switch (command)
			{
				case ResourceCommand.Invoke:
					// Input starts with [Int32 op][LPWStr name]. Output starts with an Int32
					// success flag, and the returned value follows it.
					if (paramList == IntPtr.Zero || typeList == null || typeList.Length < 2 || typeList [0] != MarshalType.Int32 || typeList [1] != MarshalType.LPWStr || outParamList == IntPtr.Zero || outTypeList == null || outTypeList.Length < 1 || outTypeList [0] != MarshalType.Int32)
					{
						return unchecked((int)0x80070057);
					}

					try
					{
						int size = Marshal.SizeOf(typeof(Int32));
						switch (SafeUtils.Marshal_ReadInt32(paramList))
						{
							// Read
							case 0:
								string szName, tempString;
								int iRet;
								bool bRet;
								// Read needs exactly two input tags and two output tags, and the
								// name must convert to a non-null string.
								if (typeList.Length != 2 || outTypeList.Length != 2 || (szName = SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(paramList, size))) == null)
								{
									return unchecked((int)0x80070057);
								}
								// The second output tag picks which Read overload runs and what
								// kind of value is written back.
								switch (outTypeList [1])
								{
									case MarshalType.Int32:
										bRet = ConfigSettings.Instance.Read(szName, out iRet);
										SafeUtils.Marshal_WriteInt32(outParamList, bRet ? 1 : 0);
										// The value goes right after the 4-byte flag, at offset 4.
										SafeUtils.Marshal_WriteInt32(outParamList, size, iRet);
										break;
									case MarshalType.BStr:
										bRet = ConfigSettings.Instance.Read(szName, out tempString);
										SafeUtils.Marshal_WriteInt32(outParamList, bRet ? 1 : 0);
										// The BSTR from StringToBSTR is not freed here, so whoever
										// reads it from the output block owns it.
										SafeUtils.Marshal_WriteIntPtr(outParamList, size, SafeUtils.Marshal_StringToBSTR(tempString));
										break;
									default:
										return unchecked((int)0x80070057);
								}
								break;
							// Write
							case 1:
								bool result;
								// Write needs three input tags, the third naming the value type,
								// and exactly one output tag for the result flag.
								if (typeList.Length != 3 || outTypeList.Length != 1 || (szName = SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(paramList, size))) == null)
								{
									return unchecked((int)0x80070057);
								}
								// The value follows the name pointer: offset 12 on 64-bit, 8 on
								// 32-bit.
								size += Marshal.SizeOf(typeof(IntPtr));
								switch (typeList [2])
								{
									case MarshalType.Int32:
										iRet = SafeUtils.Marshal_ReadInt32(paramList, size);
										result = ConfigSettings.Instance.Write(szName, iRet);
										SafeUtils.Marshal_WriteInt32(outParamList, result ? 1 : 0);
										break;
									case MarshalType.LPWStr:
										tempString = SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(paramList, size));
										result = ConfigSettings.Instance.Write(szName, tempString);
										SafeUtils.Marshal_WriteInt32(outParamList, result ? 1 : 0);
										break;
									default:
										return unchecked((int)0x80070057);
								}
								break;
							default:
								return unchecked((int)0x80070057);
						}
					}
					catch
					{
						return unchecked((int)0x80004005);
					}
					return unchecked((int)0);
				default:
					return unchecked((int)0x80070057);
			}
		}

		private int ManageGC(ResourceCommand command, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
		{
			switch (command)
			{
				case ResourceCommand.Invoke:
					// The block starts with an Int32 op; later tags depend on the op: 0 collect, 1
					// wait for finalizers, 2 add pressure, 3 remove pressure.
					if (paramList == IntPtr.Zero || typeList == null || typeList.Length < 1 || typeList [0] != MarshalType.Int32)
					{
						return unchecked((int)0x80070057);
					}
					switch (SafeUtils.Marshal_ReadInt32(paramList))
					{
						// Collect
						case 0:
							int generation, size;
							// The tag count picks the Collect overload, as the case comments show.
							switch (typeList.Length)
							{
								// Collect()
								case 1:
									System.GC.Collect();
									break;
								// Collect(int)
								case 2:
									if (typeList [1] != MarshalType.Int32)
									{
										return unchecked((int)0x80070057);
									}
									size = Marshal.SizeOf(typeof(Int32));
									generation = SafeUtils.Marshal_ReadInt32(paramList, size);
									System.GC.Collect(generation);
									break;
								// Collect(int, GCCollectionMode)
								case 3:
									if (typeList [1] != MarshalType.Int32 || typeList [2] != MarshalType.Int32)
									{
										return unchecked((int)0x80070057);
									}
									GCCollectionMode mode;
									size = Marshal.SizeOf(typeof(Int32));
									generation = SafeUtils.Marshal_ReadInt32(paramList, size);
									// The mode sits at offset 8, after the op and the generation.
									mode = (GCCollectionMode)SafeUtils.Marshal_ReadInt32(paramList, size * 2);
									System.GC.Collect(generation, mode);
									break;
								default:
									return unchecked((int)0x80070057);
							}
							break;
						// WaitForPendingFinalizers
						case 1:
							System.GC.WaitForPendingFinalizers();
							break;
						// AddMemoryPressure
						case 2:
							if (typeList.Length != 2 || typeList [1] != MarshalType.Int64)
							{
								return unchecked((int)0x80070057);
							}
							// The Int64 byte count is read at offset 4, directly after the op,
							// with no alignment padding.
							SafeUtils.GC_AddMemoryPressure(SafeUtils.Marshal_ReadInt64(paramList, Marshal.SizeOf(typeof(Int32))));
							break;
						// RemoveMemoryPressure
						case 3:
							if (typeList.Length != 2 || typeList [1] != MarshalType.Int64)
							{
								return unchecked((int)0x80070057);
							}
							SafeUtils.GC_RemoveMemoryPressure(SafeUtils.Marshal_ReadInt64(paramList, Marshal.SizeOf(typeof(Int32))));
							break;
						default:
							return unchecked((int)0x80070057);
					}
					return unchecked((int)0);
				default:
					return unchecked((int)0x80070057);
			}
		}

		private int ManagePermission(ResourceCommand command, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
		{
			int intSize = Marshal.SizeOf(typeof(Int32));
			int typeSize;
			int offset = intSize;
			switch (command)
			{
				case ResourceCommand.Invoke:
					if (paramList == IntPtr.Zero || typeList == null || typeList.Length < 1 || typeList [0] != MarshalType.Int32)
					{
						return unchecked((int)0x80070057);
					}
					switch (SafeUtils.Marshal_ReadInt32(paramList))
					{
						// DemandSpecial
						case 0:
							// Op 0 expects [Int32 op][LPWStr path][Int32 access flags][callback
							// pointer][IntPtr context] and a Boolean output slot.
							if (outParamList == IntPtr.Zero || outTypeList == null || outTypeList [0] != MarshalType.Boolean || typeList.Length != 5 || typeList [1] != MarshalType.LPWStr || typeList [2] != MarshalType.Int32 || typeList [3] != MarshalType.WriteLPWStrFunc || typeList [4] != MarshalType.IntPtr)
							{
								return unchecked((int)0x80070057);
							}
							string szPath, szOrigPath;
							bool bRet;
							// The original string is kept so the code can tell afterwards whether
							// DemandSpecial rewrote the path through its ref argument.
							szOrigPath = szPath = SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(paramList, offset));
							typeSize = Marshal.SizeOf(typeof(IntPtr));
							try
							{
								// The offset moves past the path pointer to the access flags, e.g.
								// 4 + 8 = 12 on 64-bit.
								bRet = XPath.DemandSpecial(ToFileIOPermissionAccess(SafeUtils.Marshal_ReadInt32(paramList, offset += typeSize)), ref szPath);
							}
							catch (System.Security.SecurityException)
							{
								// A denied demand returns 0x80004005 before the result byte is
								// written.
								return unchecked((int)0x80004005);
							}
							// The result is a single byte: 1 if DemandSpecial returned true,
							// otherwise 0.
							SafeUtils.Marshal_WriteByte(outParamList, bRet ? (byte)1 : (byte)0);
							// The strings are compared by value, so the callback runs only when
							// the path text actually changed.
							if (szPath != szOrigPath)
							{
								// On 64-bit the callback pointer is read at 16 and the context at
								// 24. The native callback receives the context, the new path and
								// its length in characters.
								WriteLPWStrMethod Out = (WriteLPWStrMethod)SafeUtils.Marshal_GetDelegateForFunctionPointer(SafeUtils.Marshal_ReadIntPtr(paramList, offset += intSize), typeof(WriteLPWStrMethod));
								Out(SafeUtils.Marshal_ReadIntPtr(paramList, offset += typeSize), szPath, szPath.Length);
							}
							break;
					}
					return unchecked((int)0);
				default:
					return unchecked((int)0x80070057);
			}
		}

		/// <summary>
		/// Maps bit flags onto FileIOPermissionAccess: 0x01 Read, 0x02 Write, 0x04 Append, 0x08
		/// PathDiscovery. For example, 5 gives Read | Append, 0 gives NoAccess, and bits above 0x08
		/// are ignored.
		/// </summary>
		private static System.Security.Permissions.FileIOPermissionAccess ToFileIOPermissionAccess(int v)
		{
			System.Security.Permissions.FileIOPermissionAccess ret;
			ret = System.Security.Permissions.FileIOPermissionAccess.NoAccess;
			if ((v & 0x01) > 0)
			{
				ret |= System.Security.Permissions.FileIOPermissionAccess.Read;
			}
			if ((v & 0x02) > 0)
			{
				ret |= System.Security.Permissions.FileIOPermissionAccess.Write;
			}
			if ((v & 0x04) > 0)
			{
				ret |= System.Security.Permissions.FileIOPermissionAccess.Append;
			}
			if ((v & 0x08) > 0)
			{
				ret |= System.Security.Permissions.FileIOPermissionAccess.PathDiscovery;
			}
			return ret;
		}

		private int ManagePdfValidator(ResourceCommand command, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
		{
			switch (command)
			{
				case ResourceCommand.Delete:
					return DeleteResource(ResourceType.PdfValidator, paramList, typeList, outParamList, outTypeList);
				case ResourceCommand.Invoke:
					return PdfValidatorResource.Invoke(this, paramList, typeList, outParamList, outTypeList);
				default:
					return unchecked((int)0x80070057);
			}
		}

		private int ManagePdfConformer(ResourceCommand command, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
		{
			switch (command)
			{
				case ResourceCommand.Delete:
					return DeleteResource(ResourceType.PdfConformer, paramList, typeList, outParamList, outTypeList);
				case ResourceCommand.Invoke:
					return PdfConformerResource.Invoke(this, paramList, typeList, outParamList, outTypeList);
				default:
					return unchecked((int)0x80070057);
			}
		}

		private int ManageStream(ResourceCommand command, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
		{
			switch (command)
			{
				case ResourceCommand.Delete:
					return DeleteResource(ResourceType.Stream, paramList, typeList, outParamList, outTypeList);
				case ResourceCommand.Invoke:
					return StreamResource.Invoke(this, paramList, typeList, outParamList, outTypeList);
				default:
					return unchecked((int)0x80070057);
			}
		}

		/// <summary>
		/// Same signature as Invoke. SizeParamIndex 4 and 7 tell the marshaler to take the two
		/// array lengths from typeCount and outTypeCount.
		/// </summary>
		public delegate int InvokeDelegate(ResourceType type, ResourceCommand command, IntPtr paramList, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)] MarshalType[] typeList, int typeCount, IntPtr outParamList, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 7)] MarshalType[] outTypeList, int outTypeCount);

		/// <summary>
		/// A native cdecl callback that receives a caller context, a UTF-16 string and its length.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void WriteLPWStrMethod(IntPtr context, [MarshalAs(UnmanagedType.LPWStr)] string v, int len);

		/// <summary>
		/// Dictionary key that pairs a resource kind with a native pointer, so one pointer can hold
		/// separate entries for different kinds.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct ResourceKey : IComparable<ResourceKey>
		{
			public ResourceType Type;
			public IntPtr Ptr;

			public ResourceKey(ResourceType type, IntPtr ptr)
			{
				this.Type = type;
				this.Ptr = ptr;
			}

			/// <summary>
			/// Orders by pointer first and then by kind. The same pointer registered as Random and
			/// as Stream therefore gives two distinct keys, which sit next to each other in the
			/// sorted order.
			/// </summary>
			public int CompareTo(ResourceKey other)
			{
				int ret = StaticComparer.CompareIntPtr(this.Ptr, other.Ptr);
				if (ret != 0)
				{
					return ret;
				}
				return ((int)this.Type < (int)other.Type) ? -1 : (((int)this.Type > (int)other.Type) ? 1 : 0);
			}
		}

		/// <summary>
		/// Maps each kind and pointer pair to its managed object; it is read and written only
		/// inside lock(this).
		/// </summary>
		private SortedDictionary<ResourceKey, object> _dict;
	}
}
