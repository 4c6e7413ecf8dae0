/*
 * Decodes a packed native parameter list into operations on a ManagedStream's underlying Stream.
 * It returns 0 on success and 0x80070057 when the input or output type lists don't match the
 * command. It returns 0x80004005 when the stream can't be resolved or throws. Both Invoke
 * overloads check the common parameters and then hand off to InvokeInternal. InvokeInternal reads
 * the command, validates the type shapes and writes any result into the output list.
 */
namespace WebAlvetor.ABCpdf10.Internal.ManagedResource {
	using System;
	using System.IO;
	using System.Runtime.InteropServices;

	internal static class StreamResource {
		/// <summary>
		/// Finds the stream through the manager, using the handle in the first pointer-sized slot
		/// of paramList. Anything not registered as a ManagedStream yields 0x80004005.
		/// </summary>
		public static int Invoke(ManagedResourceManager manager, System.IntPtr paramList, MarshalType[] typeList,
			System.IntPtr outParamList, MarshalType[] outTypeList) {
			// validate params
			if (!PdfUniversalResource.CommonParametersAreValid(paramList, typeList)) { return unchecked((int)0x80070057); }

			// get stream object
			ManagedStream managedStream = manager.GetResource(ResourceType.Stream, SafeUtils.Marshal_ReadIntPtr(paramList)) as ManagedStream;
			if (managedStream == null) { return unchecked((int)0x80004005); }

			return InvokeInternal(managedStream, paramList, typeList, outParamList, outTypeList);
		}

		/// <summary>
		/// Serves callers that already hold the ManagedStream, so no handle lookup happens.
		/// </summary>
		public static int Invoke(ManagedStream stream, System.IntPtr paramList, MarshalType[] typeList,
			System.IntPtr outParamList, MarshalType[] outTypeList) {
			// validate params
			if (!PdfUniversalResource.CommonParametersAreValid(paramList, typeList)) { return unchecked((int)0x80070057); }

			return InvokeInternal(stream, paramList, typeList, outParamList, outTypeList);
		}


		/// <summary>
		/// The parameter list is packed without padding. Slot 0 is a pointer, the Int32 command
		/// follows at offset IntPtr size, and the next argument starts right after it. In a 64-bit
		/// process, for example, the command sits at 8 and the next argument at 12.
		/// </summary>
		private static int InvokeInternal(ManagedStream stream, System.IntPtr paramList, MarshalType[] typeList,
			System.IntPtr outParamList, MarshalType[] outTypeList) {
			// validate params
			if (paramList == IntPtr.Zero || typeList == null || typeList.Length < 2
				|| typeList[0] != MarshalType.IntPtr || typeList[1] != MarshalType.Int32) {
				return unchecked((int)0x80070057);
			}			
			
			try {
				int baseParamOffset = Marshal.SizeOf(typeof(System.IntPtr));
				int command = SafeUtils.Marshal_ReadInt32(paramList, baseParamOffset);
			
				switch ((ResourceCommand)command) {
				case ResourceCommand.StreamLength:
				case ResourceCommand.StreamPosition:
				case ResourceCommand.StreamReadTimeout:
				case ResourceCommand.StreamWriteTimeout:
					// Exactly two inputs means a query with one typed output. Otherwise it is a
					// setter, which must pass exactly one value of the matching type and no
					// outputs.
					if (typeList.Length == 2) {
						// get info
						if (outParamList == IntPtr.Zero || outTypeList == null || outTypeList.Length != 1) {
							return unchecked((int)0x80070057);
						}
						// Length and position travel as Int64 and the timeouts as Int32, and the
						// declared output type must agree.
						switch ((ResourceCommand)command) {
						case ResourceCommand.StreamLength:
							if (outTypeList[0] != MarshalType.Int64) { return unchecked((int)0x80070057); }
							SafeUtils.Marshal_WriteInt64(outParamList, stream.Stream.Length);
							break;
						case ResourceCommand.StreamPosition:
							if (outTypeList[0] != MarshalType.Int64) { return unchecked((int)0x80070057); }
							SafeUtils.Marshal_WriteInt64(outParamList, stream.Stream.Position);
							break;
						case ResourceCommand.StreamReadTimeout:
							if (outTypeList[0] != MarshalType.Int32) { return unchecked((int)0x80070057); }
							SafeUtils.Marshal_WriteInt32(outParamList, stream.Stream.ReadTimeout);
							break;
						case ResourceCommand.StreamWriteTimeout:
							if (outTypeList[0] != MarshalType.Int32) { return unchecked((int)0x80070057); }
							SafeUtils.Marshal_WriteInt32(outParamList, stream.Stream.WriteTimeout);
							break;
						}
					} else {
						// set info
						if ((outTypeList != null && outTypeList.Length > 0) || typeList.Length != 3) {
							return unchecked((int)0x80070057);
						}
						int offset = baseParamOffset + Marshal.SizeOf(typeof(int));
						switch ((ResourceCommand)command) {
						case ResourceCommand.StreamLength:
							if (typeList[2] != MarshalType.Int64) { return unchecked((int)0x80070057); }
							stream.Stream.SetLength(SafeUtils.Marshal_ReadInt64(paramList, offset));
							break;
						case ResourceCommand.StreamPosition:
							if (typeList[2] != MarshalType.Int64) { return unchecked((int)0x80070057); }
							stream.Stream.Position = SafeUtils.Marshal_ReadInt64(paramList, offset);
							break;
						case ResourceCommand.StreamReadTimeout:
							if (typeList[2] != MarshalType.Int32) { return unchecked((int)0x80070057); }
							stream.Stream.ReadTimeout = SafeUtils.Marshal_ReadInt32(paramList, offset);
							break;
						case ResourceCommand.StreamWriteTimeout:
							if (typeList[2] != MarshalType.Int32) { return unchecked((int)0x80070057); }
							stream.Stream.WriteTimeout = SafeUtils.Marshal_ReadInt32(paramList, offset);
							break;
						}
					}
					break;
				case ResourceCommand.StreamGetCanSeek:
				case ResourceCommand.StreamGetCanRead:
				case ResourceCommand.StreamGetCanWrite:
				case ResourceCommand.StreamGetCanTimeout:
					// Each of the four capability queries needs exactly one Boolean output and no
					// inputs beyond the handle and the command.
					if (outParamList != IntPtr.Zero && outTypeList != null && outTypeList.Length == 1
						&& outTypeList[0] == MarshalType.Boolean
						&& typeList.Length == 2) {
						bool value;
						switch ((ResourceCommand)command) {
						case ResourceCommand.StreamGetCanSeek:
							value = stream.Stream.CanSeek;
							break;
						case ResourceCommand.StreamGetCanRead:
							value = stream.Stream.CanRead;
							break;
						case ResourceCommand.StreamGetCanWrite:
							value = stream.Stream.CanWrite;
							break;
						case ResourceCommand.StreamGetCanTimeout:
							value = stream.Stream.CanTimeout;
							break;
						default:
							return unchecked((int)0x80070057);
						}
						// The Boolean goes out as a single byte: 1 for true, 0 for false.
						SafeUtils.Marshal_WriteByte(outParamList, (value ? (byte)1 : (byte)0));
					} else {
						return unchecked((int)0x80070057);
					}
					break;
				// commands
				case ResourceCommand.StreamClose:
				case ResourceCommand.StreamFlush: {
					// Close and Flush take no extra inputs and give no outputs.
					if ((outTypeList == null || outTypeList.Length == 0)
						&& typeList.Length == 2) {
						switch ((ResourceCommand)command) {
						case ResourceCommand.StreamClose:
							stream.Stream.Close();
							break;
						case ResourceCommand.StreamFlush:
							stream.Stream.Flush();
							break;
						}
					} else {
						return unchecked((int)0x80070057);
					}
					break;
					}
				case ResourceCommand.StreamSeek:
					if (outParamList != IntPtr.Zero && outTypeList != null && outTypeList.Length == 1
						&& outTypeList[0] == MarshalType.Int64
						&& typeList.Length == 4
						&& typeList[2] == MarshalType.Int64 && typeList[3] == MarshalType.Int32) {
						// Reads an Int64 offset, then an Int32 SeekOrigin placed 8 bytes after it,
						// and returns the position the stream reports.
						int offset = baseParamOffset + Marshal.SizeOf(typeof(int));
						long position = stream.Stream.Seek(
							SafeUtils.Marshal_ReadInt64(paramList, offset),
							(SeekOrigin)SafeUtils.Marshal_ReadInt32(paramList, offset + Marshal.SizeOf(typeof(long))));
						SafeUtils.Marshal_WriteInt64(outParamList, position);
					} else {
						return unchecked((int)0x80070057);
					}
					break;
				case ResourceCommand.StreamRead:
					// The third type must be the combined IntPtr|Byte flag, which marks a pointer
					// to a native byte buffer. Its length comes from the Int64 that follows.
					if (outParamList != IntPtr.Zero && outTypeList != null && outTypeList.Length == 1
						&& outTypeList[0] == MarshalType.Int64
						&& typeList.Length == 4
						&& typeList[2] == (MarshalType.IntPtr | MarshalType.Byte) && typeList[3] == MarshalType.Int64) {
						int offset = baseParamOffset + Marshal.SizeOf(typeof(int));
						long bytesCopied = stream.Read(
							SafeUtils.Marshal_ReadIntPtr(paramList, offset),
							SafeUtils.Marshal_ReadInt64(paramList, offset + Marshal.SizeOf(typeof(System.IntPtr))));
						// Reports how many bytes ManagedStream.Read actually copied, which can be
						// fewer than requested.
						SafeUtils.Marshal_WriteInt64(outParamList, bytesCopied);
					} else {
						return unchecked((int)0x80070057);
					}
					break;
				case ResourceCommand.StreamReadByte:
					if (outParamList != IntPtr.Zero && outTypeList != null && outTypeList.Length == 1
						&& outTypeList[0] == MarshalType.Int32
						&& typeList.Length == 2) {
						// ReadByte's result is written as Int32 so that -1 at the end of the
						// stream is kept.
						SafeUtils.Marshal_WriteInt32(outParamList, stream.Stream.ReadByte());
					} else {
						return unchecked((int)0x80070057);
					}
					break;
				case ResourceCommand.StreamWrite:
					if ((outTypeList == null || outTypeList.Length == 0)
						&& (typeList.Length == 4
						&& typeList[2] == (MarshalType.IntPtr | MarshalType.Byte) && typeList[3] == MarshalType.Int64)) {
						int offset = baseParamOffset + Marshal.SizeOf(typeof(int));
						// Pushes the whole count through ManagedStream.Write, and nothing is
						// written to the output list.
						stream.Write(
							SafeUtils.Marshal_ReadIntPtr(paramList, offset),
							SafeUtils.Marshal_ReadInt64(paramList, offset + Marshal.SizeOf(typeof(System.IntPtr))));
					} else {
						return unchecked((int)0x80070057);
					}
					break;
				case ResourceCommand.StreamWriteByte:
					if ((outTypeList == null || outTypeList.Length == 0)
						&& (typeList.Length == 3 && typeList[2] == MarshalType.Byte)) {
						// The byte value sits directly after the command.
						stream.Stream.WriteByte(SafeUtils.Marshal_ReadByte(paramList, baseParamOffset + Marshal.SizeOf(typeof(int))));
					} else {
						return unchecked((int)0x80070057);
					}
					break;
				// Unknown command numbers are rejected with 0x80070057.
				default:
					return unchecked((int)0x80070057);
				}
			} catch {
				// Any exception from the stream, such as NotSupportedException from an unseekable
				// stream, becomes 0x80004005 instead of propagating to the native caller.
				return unchecked((int)0x80004005);
			}

			return 0;
		}
	}
}
