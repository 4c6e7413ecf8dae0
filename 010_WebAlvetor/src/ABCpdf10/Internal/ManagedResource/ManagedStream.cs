/*
 * Bridges a .NET Stream to callers that work in unmanaged memory. Bytes are copied through one
 * 8192-byte buffer, which is created on first use and shared by Read and Write. Command calls are
 * routed to StreamResource.
 */
namespace WebAlvetor.ABCpdf10.Internal.ManagedResource {
	using System;
	using System.IO;

	using WebAlvetor.FlashEngine;

	internal sealed class ManagedStream {
		private Stream _stream;
		private byte[] _buffer;

		public ManagedStream(Stream stream) {
			_stream = stream;
		}
		
		public Stream Stream {
			get {
				return _stream;
			}
		}

		/// <summary>
		/// Drops the type, command and count arguments and passes this wrapper with both lists to
		/// StreamResource, which reads the command from the list itself.
		/// </summary>
		public int Invoke(ResourceType type, ResourceCommand command, System.IntPtr paramList, MarshalType[] typeList, int typeCount, System.IntPtr outParamList, MarshalType[] outTypeList, int outTypeCount) {
			return StreamResource.Invoke(this, paramList, typeList, outParamList, outTypeList);
		}
		
		public long Read(System.IntPtr buffer, long count) {
			if (count <= 0) {
				return 0;
			}

			if (_buffer == null) { _buffer = new byte[8192]; }
			long totalRead = 0;
			int read;

			// Loops only while each read fills the whole buffer. For a count of 20000 it asks for
			// 8192, 8192, then 3616 bytes, and any short read ends the loop.
			do {
				int toRead = count - totalRead >= _buffer.Length ? _buffer.Length : (int)(count - totalRead);
                read = _stream.Read(_buffer, 0, toRead);

				if (read > 0) {
					SafeUtils.Marshal_Copy(_buffer, 0, totalRead > 0 ? StaticMath.Offset(buffer, totalRead) : buffer, read);
				}

				totalRead += (uint)read;
			} while (read >= _buffer.Length && totalRead < count);
			
			return totalRead;
		}

		public void Write(System.IntPtr buffer, long count) {
			if (count <= 0) {
				return;
			}
			
			if (_buffer == null) { _buffer = new byte[8192]; }
			long totalWritten = 0;
			
			// Copies the source in chunks. For example, a count of 10000 writes 8192 bytes and
			// then 1808.
			do {
                int writeCount = count - totalWritten >= _buffer.Length ? _buffer.Length : (int)(count - totalWritten);
                SafeUtils.Marshal_Copy(totalWritten > 0 ? StaticMath.Offset(buffer, totalWritten) : buffer, _buffer, 0, writeCount);
                _stream.Write(_buffer, 0, writeCount);
				
				totalWritten += writeCount;
			} while (totalWritten < count);
		}
	}
}
