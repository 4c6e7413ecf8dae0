/*
 * Holds large text either as a plain string or as compressed UTF-8 bytes made by an
 * NStreamConvert. CompressibleString compresses on demand and then keeps only a weak reference to
 * the original, so reads can skip decompression while that string is still alive. Writer builds
 * such a value from UTF-16 data passed in through native pointers. It buffers in a StringBuilder
 * until a length threshold is reached, then streams through an encoder and the compressor.
 * ReadStream decompresses lazily behind NewTextReader, so the text can be read without rebuilding
 * the whole string.
 */
namespace WebAlvetor.ABCpdf11.Internal {
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Text;
	using WebAlvetor.FlashEngine;

	[ DebuggerDisplay( "{DebugDisplay}" ) ]
	internal sealed class CompressibleString {
		/// <summary>
		/// Texts shorter than this many chars are never compressed, and Writer raises any lower
		/// threshold to this value.
		/// </summary>
		private const int _minCompressLen = 32768;
		private const int _windowBits = -15;

		private string _str;
		/// <summary>
		/// Character count of the text, kept while _str is null so Length and the weak-cache check
		/// need not decompress.
		/// </summary>
		private long _len;
		private WeakReference _weakStr;
		private byte[] _compressed;
		private int _compressedLen;
		/// <summary>
		/// Set on any converter failure; after that Compress, Decompress and GetDecompressed give
		/// up at once.
		/// </summary>
		private bool _failed;

		public CompressibleString( string s ) {
			_str = s;
			if ( s != null )
				_len = s.Length;
		}

		private CompressibleString( long strLen, byte[] data, int len ) {
			// 'data' will be referenced directly (not copied).
			// It may be a bigger array than strictly required, and 'len' may
			// be left to indicate only its first part is in use.

			_len = strLen;
			_compressed = data;
			_compressedLen = len;
		}

		#region · Public Properties ·

		public bool IsCompressed {
			get {return _compressed != null;}
		}

		// Character length. System.String counts surrogate pairs twice. 
		public long Length {
			get {return _len;}
		}

		#endregion

		#region · Debug Display Property ·

		// For internal debugging only. Avoid using.
		public string DebugDisplay {
			// Decompresses only until at least 32768 chars exist, so a debugger view of a huge
			// value stays cheap. The partial text is cached weakly, but GetString's length check
			// keeps it from being taken for the whole.
			get {return GetString( _minCompressLen );}
		}

		public override string ToString() {
			return GetString( int.MaxValue );
		}

		#endregion

		#region · Compressing & Decompressing Methods

		/// <summary>
		/// Encodes the string to UTF-8 in 8192-char slices and feeds each slice to the compressor,
		/// collecting its output in a MemoryStream. On success the string is dropped and held only
		/// weakly. Returns false when the value is already compressed, null, shorter than the
		/// threshold or has failed before.
		/// </summary>
		public bool Compress() {
			if ( _compressed != null || _str == null || _str.Length < _minCompressLen || _failed )
				return false;

			NStreamConvert stream = new NStreamConvert();
			MemoryStream mem = null;

			try {
				stream = NewCompressConvert();
				if ( stream.IsNull ) {
					_failed = true;
					return false;
				}

				Encoder encoder = System.Text.Encoding.UTF8.GetEncoder();
				// The stream starts at a fifth of the char count, and at least 8192 bytes; for
				// 100000 chars that is 20000.
				mem = new MemoryStream( Math.Max( _str.Length / 5, 1024*8 ) );
				char[] chars = new char[ 1024 * 8 ];
				byte[] bytes = null;

				for ( int i = 0; i < _str.Length; ) {
					// Only the last slice, the one that fits entirely, flushes the encoder, so a
					// surrogate half at a slice boundary is carried into the next slice.
					bool flush = (chars.Length >= _str.Length - i);
					int charLen = flush ? _str.Length - i : chars.Length;
					_str.CopyTo( i, chars, 0, charLen );
					int len = encoder.GetByteCount( chars, 0, charLen, flush );

					// The extra 8192 bytes after the encoded input are where WriteCompressed puts
					// the compressor output, so the array must be that much longer than len.
					if ( bytes == null )
						bytes = new byte[ Math.Max( 1024*8, len ) + 1024*8 ];
					else if ( bytes.Length < len + 1024*8 )
						bytes = new byte[ len + 1024*8 ];

					len = encoder.GetBytes( chars, 0, charLen, bytes, 0, flush );

					if ( ( len > 0 || flush ) && !WriteCompressed( stream, mem, encoder, bytes, 0, len, flush ) ) {
						_failed = true;
						return false;
					}

					i += charLen;
				}

				// GetBuffer exposes the stream's whole internal array, which may be longer than
				// the data; hence the separate length and the trim that follows.
				_compressed = mem.GetBuffer();
				_compressedLen = (int) mem.Length;

				TrimCloseToSize();
			} catch {
				_failed = true;
				throw;
			} finally {
				if ( mem != null )
					mem.Dispose();

				if ( !stream.IsNull )
					stream.Delete();
			}

			// Reuses any WeakReference left by an earlier GetString instead of allocating another.
			if ( _weakStr == null )
				_weakStr = new WeakReference( _str );
			else
				_weakStr.Target = _str;

			_str = null;
			return true;
		}

		/// <summary>
		/// For example, a 1000-byte array holding 800 bytes is copied down (800 + 100 &lt; 1000),
		/// while one holding 900 is kept (900 + 112 &gt;= 1000). Arrays under 64 bytes are never
		/// copied.
		/// </summary>
		private void TrimCloseToSize() {
			// Trim the array if it has at most 1/8 extra space.

			if ( _compressed.Length >= 64 && _compressed.Length > _compressedLen + (_compressedLen >> 3) ) {
				byte[] tempCompressed = new byte[ _compressedLen ];
				Array.Copy( _compressed, tempCompressed, _compressedLen );
				_compressed = tempCompressed;
			}
		}

		private static NStreamConvert NewCompressConvert() {
			return NStreamConvert.New( 0x7A6C6962, ( _windowBits << 16 ) | 1, 2, null );
		}

		private static NStreamConvert NewDecompressConvert() {
			return NStreamConvert.New( 0x7A6C6962, _windowBits << 16, 3, null );
		}

		/// <summary>
		/// Runs the converter over buffer[i, i+count) and writes its output into the same array
		/// from i+count to the end, appending each output chunk to stream. Convert returns the
		/// number of bytes consumed, or its bitwise complement as an end signal. A return above
		/// count, or a negative one other than ~count, is failure. Without flush the loop stops
		/// once all input is consumed; with flush it keeps calling until a negative return.
		/// </summary>
		private static bool WriteCompressed( NStreamConvert convert, Stream stream, Encoder encoder, byte[] buffer, int i, int count, bool flush ) {
			for (; ; ) {
				int total;
				int len = i + count;
				int n = convert.Convert( flush ? 1 : 0, buffer, i, count, buffer, len, buffer.Length - len, out total );

				if ( n > count || ( n < 0 && n != ~count ) )
					return false;

				if ( total > 0 )
					stream.Write( buffer, len, total );

				int written = n >= 0 ? n : ~n;
				i += written;
				count -= written;

				if ( count <= 0 && ( !flush || n < 0 ) )
					break;
			}

			return true;
		}

		/// <summary>
		/// Rebuilds _str and drops the compressed bytes. If the weakly held original is still alive
		/// at full length, that string is reused and false is returned, since nothing was
		/// decompressed.
		/// </summary>
		public bool Decompress() {
			if ( _compressed == null || _failed )
				return false;
				
			if ( _str == null && _weakStr != null ) {
				string cached = _weakStr.Target as string;
				if ( cached != null && cached.Length >= _len )
					_str = cached;
				_weakStr = null;
			}

			if ( _str != null ) {
				_compressed = null;
				_compressedLen = 0;
				return false;
			}

			_str = GetDecompressed( int.MaxValue );

			if ( _str == null )
				return false;

			_compressed = null;
			_compressedLen = 0;
			return true;
		}

		/// <summary>
		/// A StreamReader over ReadStream reads the compressed bytes without building the string,
		/// and its default UTF-8 decoding matches what Compress and Writer encode. Returns null
		/// only when neither form exists.
		/// </summary>
		public TextReader NewTextReader() {
			if ( _str != null )
				return new StringReader( _str );

			if ( _compressed != null )
				return new StreamReader( new ReadStream( _compressed, _compressedLen ) );

			return null;
		}

		#endregion

		#region · GetString & GetDecompressed Methods ·

		/// <summary>
		/// Prefers _str, then the weak copy if it is long enough to be the whole text. Only then
		/// does it decompress up to len chars, caching the result weakly.
		/// </summary>
		private string GetString( int len ) {
			if ( _str != null )
				return _str;

			string result = _weakStr != null ? _weakStr.Target as string : null;

			if ( result != null && result.Length >= _len )
				return result;

			if ( _compressed != null ) {
				result = GetDecompressed( len );

				if ( result != null ) {
					if ( _weakStr == null )
						_weakStr = new WeakReference( result );
					else
						_weakStr.Target = result;
				}
			}

			return result;
		}

		/// <summary>
		/// Decompresses through an 8192-byte buffer into a StringBuilder, stopping early once len
		/// chars exist unless len is int.MaxValue. Returns null and sets _failed when the converter
		/// cannot be created or reports impossible progress.
		/// </summary>
		private string GetDecompressed( int len ) {
			if ( _failed )
				return null;

			NStreamConvert stream = new NStreamConvert();

			try {
				stream = NewDecompressConvert();
				if ( stream.IsNull ) {
					_failed = true;
					return null;
				}

				Decoder decoder = System.Text.Encoding.UTF8.GetDecoder();
				StringBuilder text = new StringBuilder();
				byte[] buffer = new byte[ 1024*8 ];
				char[] chars = null;
				int i = 0, count = _compressedLen;

				for (; ; ) {
					// On failure convert() returns ~total which is also <0.

					int total;
					int n = stream.Convert( 0, _compressed, i, count, buffer, 0, buffer.Length, out total );

					if ( n > count || ( n < 0 && n != ~count ) ) {
						_failed = true;
						return null;
					}

					int read = n >= 0 ? n : ~n;
					i += read;
					count -= read;

					if ( total > 0 ) {
						int charLen = decoder.GetCharCount( buffer, 0, total );

						// A UTF-8 byte never yields more than one char, so total bytes is enough
						// room for the first chunk.
						if ( chars == null )
							chars = new char[ Math.Max( 1024*8, total ) ];
						else if ( chars.Length < charLen )
							chars = new char[ charLen ];

						// The decoder is flushed only on the final chunk, so a multibyte sequence
						// split across chunks is carried over.
						charLen = decoder.GetChars( buffer, 0, total, chars, 0, count <= 0 && n < 0 );
						text.Append( chars, 0, charLen );

						if ( len != int.MaxValue && text.Length >= len )
							break;
					}

					if ( count <= 0 && n < 0 )
						break;
				}

				return text.ToString();
			} catch {
				_failed = true;
				throw;
			} finally {
				if ( !stream.IsNull )
					stream.Delete();
			}
		}

		#endregion

		#region · Writer Class

		/// <summary>
		/// Accumulates UTF-16 text handed over as native byte ranges. _len counts chars already
		/// committed, and _charBufferLen counts chars waiting in _charBuffer. _byteBufferLen counts
		/// stray bytes of an incomplete char, and _bufferByteLen counts all bytes still pending in
		/// both buffers. Once committed plus pending chars reach _compressLen, the buffered text is
		/// replayed into a UTF-8 encoder and the compressor, and all later text streams there.
		/// </summary>
		public sealed class Writer : IDisposable {
			private StringBuilder _builder;
			private NStreamConvert _convert;
			private MemoryStream _stream;
			private long _len;
			private Encoder _encoder;
			private char[] _charBuffer;
			private byte[] _byteBuffer;
			private int _charBufferLen;
			private int _byteBufferLen;
			private int _bufferByteLen;
			private int _compressLen;
			private bool _failed;

			/// <summary>
			/// A value of int.MaxValue keeps all text in the StringBuilder, because the switch to
			/// compression is skipped for it.
			/// </summary>
			public Writer( int compressLen ) {
				_compressLen = Math.Max( _minCompressLen, compressLen );
			}

			~Writer() {
				Dispose( false );
			}

			public void Dispose() {
				Dispose( true );
				GC.SuppressFinalize( this );
			}

			private void Dispose( bool disposing ) {
				if ( disposing && _stream != null )
					_stream.Dispose();

				if ( !_convert.IsNull ) {
					_convert.Delete();
					_convert = new NStreamConvert();
				}
			}

			/// <summary>
			/// The compressed form shares the stream's array directly. It is complete only after
			/// Flush has sent the final chars through with flush set. If nothing was written, the
			/// result is an empty string.
			/// </summary>
			public CompressibleString NewCompressibleString() {
				if ( _builder != null )
					return new CompressibleString( _builder.ToString() );

				if ( _stream != null ) {
					CompressibleString result = new CompressibleString( _len, _stream.GetBuffer(), (int) _stream.Length );
					result.TrimCloseToSize();
					return result;
				}

				return new CompressibleString( string.Empty );
			}

			public void Flush() {
				// Does nothing when no char has been committed or buffered yet.
				Write( IntPtr.Zero, 0, true );
			}

			public void Write( IntPtr data, long len, IntPtr context ) {
				Write( data, len, false );
			}

			/// <summary>
			/// len counts bytes, not chars. The first call must start with a byte order mark, which
			/// is checked and then skipped.
			/// </summary>
			private void Write( IntPtr data, long len, bool flush ) {
				if ( ( len <= 0 && ( !flush || _len + _charBufferLen == 0 ) ) || _failed )
					return;

				try {
					int charLen2, byteLen;

					if ( _stream == null ) {
						if ( _builder == null ) {
							// Expect a UTF-16 byte order marker at the start.

							if ( len >= 2 ) {
								_charBuffer = new char[ 1024*8 ];
								SafeUtils.Marshal_Copy( data, _charBuffer, 0, 1 );
							}

							if ( _charBuffer == null || _charBuffer[0] != 0xFEFF )
								throw PDFException.Create( "UTF-16 BOM is missing." );

							data = StaticMath.Offset( data, 2 );
							len -= 2;
						}

						// For example, with a threshold of 32768, 30000 committed chars, 4000
						// pending bytes and 2000 new bytes give 30000 + 3000 = 33000, so
						// compression starts now.
						if ( _compressLen != int.MaxValue && _len + ( _bufferByteLen + len ) / 2 >= _compressLen ) {
							_convert = CompressibleString.NewCompressConvert();

							if ( _convert.IsNull )
								throw PDFException.Create( "Failed to create zlib compressor." );

							_encoder = Encoding.UTF8.GetEncoder();
							_stream = new MemoryStream();

							if ( _builder != null && _builder.Length > 0 ) {
								char[] tempBuffer = null;
								int tempLen = 0;

								// Pending chars arrived after the builder text, so they are set
								// aside and restored afterwards to keep the text in order.
								if ( _charBufferLen > 0 ) {
									// 'flush' is needed if builder is small but _charBuffer is full.

									tempBuffer = _charBuffer;
									tempLen = _charBufferLen;
									_charBuffer = new char[ 1024*8 ];
									_charBufferLen = 0;
								}

								// The encoder is flushed along with the builder text only on a
								// final Flush when no further char is pending or arriving.
								bool flushEncoder = flush && ( ( _byteBufferLen + len < 2 ) && !( tempLen > 0 ) ) ;
								bool filled = !flushEncoder || ( tempLen > 0 );

								// WriteChars adds each committed chunk back to _len, so the
								// builder's share is removed first to avoid counting it twice.
								_len -= _builder.Length;

								for ( int i = 0; i < _builder.Length; ) {
									charLen2 = Math.Min( _builder.Length - i, _charBuffer.Length - _charBufferLen );
									_builder.CopyTo( i, _charBuffer, _charBufferLen, charLen2 );
									_charBufferLen += charLen2;
									_bufferByteLen += charLen2 * 2;

									// When the encoder is to be flushed, the last partial chunk
									// stays in _charBuffer and is written by the flush step
									// further down.
									if ( filled == false && _charBufferLen < _charBuffer.Length )
										break;

									WriteChars( flushEncoder && !( i + charLen2 < _builder.Length ) );
									i += charLen2;
								}

								if ( tempLen > 0 ) {
									// Put _charBuffer back how it was.

									_charBuffer = tempBuffer;
									_charBufferLen = tempLen;
								}
							}

							_builder = null;
						} else if ( _builder == null ) {
							_builder = new StringBuilder();
						}
					}

					if ( _byteBufferLen > 0 && len > 0 ) {
						// Finish filling _byteBuffer (might get re-written).

						charLen2 = 2 - _byteBufferLen;
						if ( charLen2 > len )
							charLen2 = (int) len;

						SafeUtils.Marshal_Copy( data, _byteBuffer, _byteBufferLen, charLen2 );
						data = StaticMath.Offset( data, charLen2 );
						len -= charLen2;
						_bufferByteLen += charLen2;
						_byteBufferLen += charLen2;

						if ( _byteBufferLen >= 2 ) {
							_charBuffer[ _charBufferLen ] = BitConverter.ToChar( _byteBuffer, 0 );
							_byteBufferLen -= 2;
							++_charBufferLen;
						}
					}

					// Small writes only accumulate until 16384 bytes are pending.
					if ( !flush && _bufferByteLen + len < 2 * 8192 ) {
						// Supress premature flushes until we're sure they're needed.
						// Without this, for stroked strings it becomes O(n^2) because the buffer gets
						// flushed too early for all but the last few kb.

						charLen2 = (int) len / 2;
						SafeUtils.Marshal_Copy( data, _charBuffer, _charBufferLen, charLen2 );
						_charBufferLen += charLen2;
						byteLen = charLen2 * 2;
						_bufferByteLen += byteLen;
						data = StaticMath.Offset( data, byteLen );
						len -= byteLen;
					} else {
						// Pending chars are written first. On a final flush with no whole char
						// left to come, this call also ends the encoder.
						if ( _charBufferLen > 0 || ( flush && len < 2 ) )
							WriteChars( flush && len < 2 );

						if ( len >= 2 ) {
							long remainingChars = len / 2;

							do {
								// Pass maximum possible amount to WriteChars(). This way an entire string
								// can often be passed all at once.

								charLen2 = _charBuffer.Length - _charBufferLen;
								if ( charLen2 > remainingChars )
									charLen2 = (int) remainingChars;

								SafeUtils.Marshal_Copy( data, _charBuffer, _charBufferLen, charLen2 );
								_charBufferLen += charLen2;
								byteLen = charLen2 * 2;
								_bufferByteLen += byteLen;
								data = StaticMath.Offset( data, byteLen );
								len -= byteLen;

								if ( !flush && _charBufferLen < _charBuffer.Length )
									break;

								remainingChars -= charLen2;
								WriteChars( flush && !( remainingChars > 0 ) );
							} while ( remainingChars > 0 );
						}
					}

					// At most one byte remains here, from an odd length. It waits in _byteBuffer
					// to pair with the next call's first byte.
					if ( len > 0 ) {
						// An incomplete surrogate pair or similar.

						charLen2 = (int) len;
						// The leading 1 leaves room for that stray byte ahead of the encoded
						// output that WriteChars places after it.
						if ( _byteBuffer == null )
							_byteBuffer = new byte[ 1 + 1024*8 + 1024*8 ];
						SafeUtils.Marshal_Copy( data, _byteBuffer, _byteBufferLen, charLen2 );
						_bufferByteLen += charLen2;
						_byteBufferLen += charLen2;
					}
				} catch {
					_failed = true;
					throw;
				}
			}

			/// <summary>
			/// Commits the pending chars either to the builder or through the encoder and
			/// compressor. Encoded bytes go after any stray byte at the front of _byteBuffer, and
			/// the compressor output goes after those, so the buffer is grown to fit both.
			/// </summary>
			private void WriteChars( bool flush ) {
				if ( _stream == null ) {
					_builder.Append( _charBuffer, 0, _charBufferLen );
				} else {
					int byteLen = _encoder.GetByteCount( _charBuffer, 0, _charBufferLen, flush );

					if ( byteLen > 0 ) {
						if ( _byteBuffer == null ) {
							_byteBuffer = new byte[ 1 + Math.Max( 1024*8, byteLen ) + 1024*8 ];
						} else if ( _byteBuffer.Length < 1 + byteLen + 1024*8 ) {
							byte[] newBuffer = new byte[ 1 + byteLen + 1024*8 ];
							if ( _byteBufferLen > 0 ) Array.Copy( _byteBuffer, newBuffer, _byteBufferLen );
							_byteBuffer = newBuffer;
						}

						byteLen = _encoder.GetBytes( _charBuffer, 0, _charBufferLen, _byteBuffer, _byteBufferLen, flush );
					}

					if ( ( byteLen > 0 || flush ) && !CompressibleString.WriteCompressed( _convert, _stream, _encoder, _byteBuffer, _byteBufferLen, byteLen, flush ) )
						throw PDFException.Create( "Failed to zlib-compress." );
				}

				_len += _charBufferLen;
				_bufferByteLen -= _charBufferLen * 2;
				_charBufferLen = 0;
			}
		}

		#endregion

		#region · ReadStream Class

		/// <summary>
		/// A forward-only stream that decompresses a byte range as Read is called; Length,
		/// Position, Seek and Write throw NotSupportedException.
		/// </summary>
		private sealed class ReadStream : Stream {
			private byte[] _data;
			private int _iData;
			private int _len;
			private NStreamConvert _convert;
			private byte[] _buffer;
			private int _iBuffer;
			private int _bufferLen;
			private bool _eof;
			private bool _failed;

			public ReadStream( byte[] data, int len ) {
				// 'data' will be referenced directly (not copied).
				// It may be a bigger array than strictly required, and 'len' may
				// be left to indicate only its first part is in use.
				
				_data = data;
				_len = len;
			}

			#region · Public Properties ·

			public override long Length {
				get {throw new NotSupportedException();}
			}

			public override long Position {
				get {throw new NotSupportedException();}
				set {throw new NotSupportedException();}
			}

			public override bool CanRead {
				get {return true;}
			}

			public override bool CanWrite {
				get {return false;}
			}

			public override bool CanSeek {
				get {return false;}
			}

			#endregion

			protected override void Dispose( bool disposing ) {
				if ( !_convert.IsNull ) {
					_convert.Delete();
					_convert = new NStreamConvert();
				}
			}

			public override void SetLength( long value ) {
				throw new NotSupportedException();
			}

			public override long Seek( long offset, SeekOrigin origin ) {
				throw new NotSupportedException();
			}

			public override void Write( byte[] buffer, int offset, int count ) {
				throw new NotSupportedException();
			}

			public override void Flush() {
			}

			public override int Read( byte[] buffer, int offset, int count ) {
				// Simulate stream read. Return value can be less than 'count'.
				// Return value of zero means end of stream was reached.

				if ( buffer == null )
					throw new ArgumentNullException( "buffer" );

				if ( offset < 0 )
					throw new ArgumentOutOfRangeException( "offset" );

				if ( count < 0 )
					throw new ArgumentOutOfRangeException( "count" );

				if ( offset + count > buffer.Length )
					throw new ArgumentOutOfRangeException( "offset+count" );

				if ( count <= 0 )
					return 0;

				if ( _failed )
					throw new IOException( "Failed to zlib-decompress." );
					
				// Defer NStreamConvert registration until first used.

				if ( _convert.IsNull ) {
					_convert = NewDecompressConvert();

					if ( _convert.IsNull ) {
						_failed = true;
						throw new IOException( "Failed to create zlib decompressor." );
					}
				}

				int written = offset;

				// First use unused decompression results in 'buffer'.

				int readLen;

				// Output left over from an earlier Read is served first, starting at _iBuffer.
				if ( _bufferLen > 0 ) {
					readLen = Math.Min( count, _bufferLen );
					Array.Copy( _buffer, _iBuffer, buffer, written, readLen );
					_bufferLen -= readLen;

					if ( readLen >= count ) {
						_iBuffer += readLen;
						return readLen;
					}

					written += readLen;
					count -= readLen;
				}

				// Run out of source data but may yet get some more decompressed.

				if ( _eof )
					return written - offset;

				// Keep reading and decompressing until 'count' bytes of 'buffer'
				// is filled, or end of zlib stream reached, or _data exhausted.

				int remaining = _len - _iData;

				for (; ; ) {
					int total;
					int n;

					if ( count < 1024*8 ) {
						// Small temporary buffer is needed to ensure we don't
						// go past the end of 'buffer'.

						if ( _buffer == null )
							_buffer = new byte[ 1024*8 ];

						n = _convert.Convert( 0, _data, _iData, remaining, _buffer, 0, _buffer.Length, out total );
					} else {
						// Write directly into 'buffer'.

						n = _convert.Convert( 0, _data, _iData, remaining, buffer, written, count, out total );
					}

					// On failure convert() returns ~total which is also <0.

					if ( n > remaining || ( n < 0 && n != ~remaining ) ) {
						_failed = true;
						throw new IOException( "Failed to zlib-decompress." );
					}

					// Advance read pointer through input data.

					int read = n >= 0 ? n : ~n;
					_iData += read;
					remaining -= read;

					// The end of data is reached only when all input is consumed and Convert
					// returns a negative value.
					if ( remaining <= 0 && n < 0 )
						_eof = true;

					// Update write pointer into output buffer.
					// Handle final decompression result size, and return.

					if ( total > 0 ) {
						if ( count < 1024*8 ) {
							// Copy result to 'buffer' and save what doesn't fit for later.

							readLen = Math.Min( count, total );
							Array.Copy( _buffer, 0, buffer, written, readLen );
							
							if ( readLen >= count ) {
								_iBuffer = readLen;
								_bufferLen = total - readLen;
								return written + readLen - offset;
							}
						} else {
							// It went directly into buffer.

							if ( total >= count )
								return written + total - offset;
						}

						written += total;
						count -= total;
					}

					if ( _eof )
						break;
				}

				return written - offset;
			}
		}

		#endregion
	}
}
