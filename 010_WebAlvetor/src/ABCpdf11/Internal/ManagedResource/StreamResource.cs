/*
 * Exposes a .NET Stream to unmanaged callers. StreamResource decodes a parameter block laid out as
 * the handle, an Int32 method number from PdfStream.StreamMethod, and then the arguments; it
 * performs the matching Stream operation and writes any result into outParamList. ManagedStream
 * owns the wrapped stream and a reusable 8192-byte buffer, and its Read and Write move bytes in
 * chunks between that buffer and raw unmanaged memory. ManagedStream.Invoke routes back into
 * StreamResource with itself as the target, so manager lookups and direct calls reach the same
 * InvokeInternal switch.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using WebAlvetor.FlashEngine;

namespace WebAlvetor.ABCpdf11.Internal.ManagedResource
{
  internal static class StreamResource
  {
    /// <summary>
    /// Resolves the stream from the handle at offset 0 through the manager. If nothing of type
    /// ManagedStream is found, the call fails with 0x80004005 before any per-method argument is
    /// examined.
    /// </summary>
    public static int Invoke(ManagedResourceManager manager, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
    {
      if (!PdfUniversalResource.CommonParametersAreValid(paramList, typeList))
        return unchecked((int)0x80070057);
      ManagedStream stream = manager.GetResource(ResourceType.Stream, SafeUtils.Marshal_ReadIntPtr(paramList)) as ManagedStream;
      if (stream == null)
        return unchecked((int)0x80004005);
      return InvokeInternal(stream, paramList, typeList, outParamList, outTypeList);
    }
    /// <summary>
    /// This is the direct route used by ManagedStream.Invoke, which already knows its target, so no
    /// handle lookup happens.
    /// </summary>
    public static int Invoke(ManagedStream stream, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
    {
      if (!PdfUniversalResource.CommonParametersAreValid(paramList, typeList))
        return unchecked((int)0x80070057);
      return InvokeInternal(stream, paramList, typeList, outParamList, outTypeList);
    }
    private static int InvokeInternal(ManagedStream stream, IntPtr paramList, MarshalType[] typeList, IntPtr outParamList, MarshalType[] outTypeList)
    {
      // Every method needs at least the handle slot (IntPtr) and the method number (Int32) in the
      // type list; the per-method checks below then pin the exact count.
      if (paramList == IntPtr.Zero || typeList == null || typeList.Length < 2 || typeList[0] != MarshalType.IntPtr || typeList[1] != MarshalType.Int32)
        return unchecked((int)0x80070057);

      // Any exception thrown by the stream or by the marshalling helpers becomes 0x80004005;
      // setting Position on a stream that cannot seek is one example. Argument-shape failures
      // return 0x80070057 before the stream is touched.
      try
      {
        // The method number sits right after the pointer-sized handle, for example at offset 8 in
        // a 64-bit process.
        int scratch, intPtrSize = Marshal.SizeOf(typeof(IntPtr)), method = SafeUtils.Marshal_ReadInt32(paramList, intPtrSize);
        switch ((PdfStream.StreamMethod)method)
        {
          #region Properties
          case PdfStream.StreamMethod.Length:
          case PdfStream.StreamMethod.Position:
          case PdfStream.StreamMethod.ReadTimeout:
          case PdfStream.StreamMethod.WriteTimeout:
            // These four properties each share one method number for get and set. A bare two-entry
            // type list means get, and a third entry carrying the new value means set.
            if (typeList.Length == 2)
            {
              // get
              if (outParamList == IntPtr.Zero || outTypeList == null || outTypeList.Length != 1)
                return unchecked((int)0x80070057);
              switch ((PdfStream.StreamMethod)method)
              {
                case PdfStream.StreamMethod.Length:
                  if (outTypeList[0] != MarshalType.Int64)
                    return unchecked((int)0x80070057);
                  SafeUtils.Marshal_WriteInt64(outParamList, stream.Stream.Length);
                  break;
                case PdfStream.StreamMethod.Position:
                  if (outTypeList[0] != MarshalType.Int64)
                    return unchecked((int)0x80070057);
                  SafeUtils.Marshal_WriteInt64(outParamList, stream.Stream.Position);
                  break;
                case PdfStream.StreamMethod.ReadTimeout:
                  if (outTypeList[0] != MarshalType.Int32)
                    return unchecked((int)0x80070057);
                  SafeUtils.Marshal_WriteInt32(outParamList, stream.Stream.ReadTimeout);
                  break;
                case PdfStream.StreamMethod.WriteTimeout:
                  if (outTypeList[0] != MarshalType.Int32)
                    return unchecked((int)0x80070057);
                  SafeUtils.Marshal_WriteInt32(outParamList, stream.Stream.WriteTimeout);
                  break;
              }
            }
            else
            {
              // set
              if ((outTypeList != null && outTypeList.Length != 0) || typeList.Length != 3)
                return unchecked((int)0x80070057);
              // The new value follows the handle and the Int32 method number, at offset 12 in a
              // 64-bit process. Its width must match typeList[2]: Int64 for Length and Position,
              // Int32 for the timeouts.
              scratch = intPtrSize + Marshal.SizeOf(typeof(Int32));
              switch ((PdfStream.StreamMethod)method)
              {
                case PdfStream.StreamMethod.Length:
                  if (typeList[2] != MarshalType.Int64)
                    return unchecked((int)0x80070057);
                  stream.Stream.SetLength(SafeUtils.Marshal_ReadInt64(paramList, scratch));
                  break;
                case PdfStream.StreamMethod.Position:
                  if (typeList[2] != MarshalType.Int64)
                    return unchecked((int)0x80070057);
                  stream.Stream.Position = SafeUtils.Marshal_ReadInt64(paramList, scratch);
                  break;
                case PdfStream.StreamMethod.ReadTimeout:
                  if (typeList[2] != MarshalType.Int32)
                    return unchecked((int)0x80070057);
                  stream.Stream.ReadTimeout = SafeUtils.Marshal_ReadInt32(paramList, scratch);
                  break;
                case PdfStream.StreamMethod.WriteTimeout:
                  if (typeList[2] != MarshalType.Int32)
                    return unchecked((int)0x80070057);
                  stream.Stream.WriteTimeout = SafeUtils.Marshal_ReadInt32(paramList, scratch);
                  break;
              }
            }
            break;
          #endregion
          #region Boolean properties
          case PdfStream.StreamMethod.CanSeek:
          case PdfStream.StreamMethod.CanRead:
          case PdfStream.StreamMethod.CanWrite:
          case PdfStream.StreamMethod.CanTimeOut:
          {
            // Each CanX query takes no arguments and fills exactly one Boolean output slot.
            if (outParamList == IntPtr.Zero || outTypeList == null || outTypeList.Length != 1
            || outTypeList[0] != MarshalType.Boolean || typeList.Length != 2)
              return unchecked((int)0x80070057);
            bool value;
            switch ((PdfStream.StreamMethod)method)
            {
              case PdfStream.StreamMethod.CanSeek: value = stream.Stream.CanSeek; break;
              case PdfStream.StreamMethod.CanRead: value = stream.Stream.CanRead; break;
              case PdfStream.StreamMethod.CanWrite: value = stream.Stream.CanWrite; break;
              case PdfStream.StreamMethod.CanTimeOut: value = stream.Stream.CanTimeout; break;
              default: return unchecked((int)0x80070057);
            }
            // The flag is written as a single byte, 1 for true and 0 for false, rather than as a
            // four-byte value.
            SafeUtils.Marshal_WriteByte(outParamList, value ? (Byte)1 : (Byte)0);
            break;
          }
          #endregion
          #region Void methods
          case PdfStream.StreamMethod.Close:
          case PdfStream.StreamMethod.Flush:
            // Close and Flush take no arguments and produce no output; a null or empty outTypeList
            // is accepted.
            if ((outTypeList != null && outTypeList.Length != 0) || typeList.Length != 2)
              return unchecked((int)0x80070057);
            switch ((PdfStream.StreamMethod)method)
            {
              case PdfStream.StreamMethod.Close: stream.Stream.Close(); break;
              case PdfStream.StreamMethod.Flush: stream.Stream.Flush(); break;
            }
            break;
          #endregion
          #region Seek
          case PdfStream.StreamMethod.Seek:
            if (outParamList == IntPtr.Zero || outTypeList == null || outTypeList.Length != 1 || outTypeList[0] != MarshalType.Int64
            || typeList.Length != 4 || typeList[2] != MarshalType.Int64 || typeList[3] != MarshalType.Int32)
              return unchecked((int)0x80070057);
            // Seek reads its Int64 offset right after the method number and the Int32 origin right
            // after that, with no padding; in a 64-bit process the offset is at 12 and the origin
            // at 20. The origin number is cast straight to SeekOrigin, and the new position is
            // returned as an Int64.
            scratch = intPtrSize + Marshal.SizeOf(typeof(Int32));
            Int64 result = stream.Stream.Seek
            (
              SafeUtils.Marshal_ReadInt64(paramList, scratch),
              (SeekOrigin)SafeUtils.Marshal_ReadInt32(paramList, scratch + Marshal.SizeOf(typeof(Int64)))
            );
            SafeUtils.Marshal_WriteInt64(outParamList, result);
            break;
          #endregion
          #region Read
          case PdfStream.StreamMethod.Read:
            // The buffer slot must be typed as Byte combined with IntPtr, a pointer to bytes, and
            // be followed by an Int64 count. The number of bytes actually delivered goes back in
            // the single Int64 output.
            if (outParamList == IntPtr.Zero || outTypeList == null || outTypeList.Length != 1 || outTypeList[0] != MarshalType.Int64
            || typeList.Length != 4 || typeList[2] != (MarshalType.Byte | MarshalType.IntPtr) || typeList[3] != MarshalType.Int64)
              return unchecked((int)0x80070057);
            scratch = intPtrSize + Marshal.SizeOf(typeof(Int32));
            // The copy goes through ManagedStream.Read and its staging buffer rather than straight
            // to the stream, because the destination is raw unmanaged memory.
            Int64 readResult = stream.Read
            (
              SafeUtils.Marshal_ReadIntPtr(paramList, scratch),
              SafeUtils.Marshal_ReadInt64(paramList, scratch + Marshal.SizeOf(typeof(IntPtr)))
            );
            SafeUtils.Marshal_WriteInt64(outParamList, readResult);
            break;
          #endregion
          #region ReadByte
          case PdfStream.StreamMethod.ReadByte:
            if (outParamList == IntPtr.Zero || outTypeList == null || outTypeList.Length != 1 || outTypeList[0] != MarshalType.Int32 || typeList.Length != 2)
              return unchecked((int)0x80070057);
            // The int from Stream.ReadByte is passed through unchanged, including the -1 it
            // returns at end of stream.
            SafeUtils.Marshal_WriteInt32(outParamList, stream.Stream.ReadByte());
            break;
          #endregion
          #region Write
          case PdfStream.StreamMethod.Write:
            if ((outTypeList != null && outTypeList.Length != 0) || (typeList.Length != 4 || typeList[2] != (MarshalType.Byte | MarshalType.IntPtr) || typeList[3] != MarshalType.Int64))
              return unchecked((int)0x80070057);
            scratch = intPtrSize + Marshal.SizeOf(typeof(Int32));
            // Uses the same pointer-and-count layout as Read, but no byte count is reported back.
            stream.Write(SafeUtils.Marshal_ReadIntPtr(paramList, scratch), SafeUtils.Marshal_ReadInt64(paramList, scratch + Marshal.SizeOf(typeof(IntPtr))));
            break;
          #endregion
          #region WriteByte
          case PdfStream.StreamMethod.WriteByte:
            if ((outTypeList != null && outTypeList.Length != 0) || (typeList.Length != 3 || typeList[2] != MarshalType.Byte))
              return unchecked((int)0x80070057);
            // The single byte argument is read at the first argument offset, just after the method
            // number.
            stream.Stream.WriteByte(SafeUtils.Marshal_ReadByte(paramList, intPtrSize + Marshal.SizeOf(typeof(Int32))));
            break;
          #endregion
          default:
            return unchecked((int)0x80070057);
        }
      }
      catch
      {
        return unchecked((int)0x80004005);
      }
      return 0;
    }
  }

  /// <summary>
  /// Wraps the stream given at construction and lends it to StreamResource. The byte buffer is
  /// created on the first Read or Write and is then reused by both across calls.
  /// </summary>
  internal sealed class ManagedStream
  {
    private Stream _stream;
    private byte[] _buffer;

    public ManagedStream(Stream stream)
    {
      _stream = stream;
    }
    public Stream Stream { get { return _stream; } }
    #region ManagedStream
    /// <summary>
    /// Fits the resource callback shape by ignoring type, command and the two counts, and forwards
    /// the rest to StreamResource with this instance as the target.
    /// </summary>
    public int Invoke(ResourceType type, ResourceCommand command, IntPtr paramList, MarshalType[] typeList, int typeCount, IntPtr outParamList, MarshalType[] outTypeList, int outTypeCount)
    {
      return StreamResource.Invoke(this, paramList, typeList, outParamList, outTypeList);
    }
    /// <summary>
    /// Reads up to count bytes into unmanaged memory in buffer-sized chunks and returns the total
    /// copied. A zero or negative count returns 0 without touching the stream.
    /// </summary>
    public Int64 Read(IntPtr buffer, Int64 count)
    {
      if (count <= 0L)
        return 0;
      if (_buffer == null)
        _buffer = new byte[8192];
      long ret = 0L;
      int next;
      // The loop continues only while the last chunk filled the whole 8192-byte buffer and bytes
      // are still owed. For count 20000 on a stream with enough data, the chunks are 8192, 8192
      // and 3616, for a total of 20000. A chunk shorter than the buffer, such as one at end of
      // stream, ends the loop with whatever has been gathered.
      do
      {
        // The chunk size is the smaller of the buffer length and the bytes still needed, so the
        // int cast happens only once the remainder fits.
        int len = (count - ret) >= _buffer.Length ? _buffer.Length : (int)(count - ret);
        next = _stream.Read(_buffer, 0, len);
        if (next > 0)
          SafeUtils.Marshal_Copy(_buffer, 0, ret <= 0L ? buffer : StaticMath.Offset(buffer, ret), next);
        ret += next;
      } while (next >= _buffer.Length && ret < count);
      return ret;
    }
    /// <summary>
    /// Sends count bytes from unmanaged memory to the stream, copying each chunk into the staging
    /// buffer first because Stream.Write takes a managed array. A zero or negative count writes
    /// nothing.
    /// </summary>
    public void Write(IntPtr buffer, Int64 count)
    {
      if (count <= 0L)
        return;
      if (_buffer == null)
        _buffer = new byte[8192];
      long ret = 0L;
      // Unlike Read, every pass moves a full len bytes, so the loop ends exactly when ret reaches
      // count; for example, count 10000 gives chunks of 8192 and 1808.
      do
      {
        int len = (count - ret) >= (long)_buffer.Length ? _buffer.Length : (int)(count - ret);
        SafeUtils.Marshal_Copy(ret <= 0L ? buffer : StaticMath.Offset(buffer, ret), _buffer, 0, len);
        _stream.Write(_buffer, 0, len);
        ret += len;
      } while (ret < count);
    }
    #endregion
  }
}
