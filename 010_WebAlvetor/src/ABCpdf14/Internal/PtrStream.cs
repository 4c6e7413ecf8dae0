/*
 * Exposes a fixed-length block of unmanaged memory, given as a base pointer and a byte count, as a
 * seekable Stream. Every read or write goes through the SafeUtils marshal helpers at the address
 * of the current position, then advances that position. The length never changes: writes that
 * would run past the end throw instead of growing the block, and SetLength accepts only the
 * current length. The access flags given to the constructor decide whether reading, writing or
 * both are allowed.
 */
using System;
using System.IO;
using WebAlvetor.FlashEngine;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Security;

namespace WebAlvetor.ABCpdf14.Internal {
    internal sealed class PtrStream : Stream {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IntPtr _ptr;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private long _len;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FileAccess _access;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private long _pos;
        [SecurityCritical]
        public PtrStream(IntPtr p, long len, FileAccess access) {
            // A zero length is accepted and gives a stream whose reads report end of stream at
            // once.
            if(len < 0L) {
                throw new ArgumentOutOfRangeException(ad.bjx(1461156365), ad.bjx(1461156354));
            }
            if(p == IntPtr.Zero && len > 0L && (_access & FileAccess.ReadWrite) != 0) {
                throw new ArgumentNullException(ad.bjx(1461156586));
            }

            this._ptr = p;
            this._len = len;
            this._access = access;
        }

        public override long Length {
            get { return _len; }
        }

        public override long Position {
            get { return _pos; }
            set {
                // The position may equal _len but not exceed it; with a length of 10, a value of
                // 10 is accepted and 11 throws.
                if(value < 0 || value > _len) {
                    throw new ArgumentOutOfRangeException(ad.bjx(1461156575));
                }
                _pos = value;
            }
        }

        public override bool CanSeek {
            get { return true; }
        }

        public override bool CanRead {
            get { return (_access & FileAccess.Read) != 0; }
        }

        public override bool CanWrite {
            get { return (_access & FileAccess.Write) != 0; }
        }

        public override void SetLength(long value) {
            // Only a writable stream accepts SetLength, and only as a no-op that passes the
            // existing length.
            if((_access & FileAccess.Write) == 0) {
                throw new NotSupportedException(ad.bjx(1461156564));
            }
            if(value != _len) {
                throw new IOException(ad.bjx(1461156534));
            }
        }

        private IntPtr current {
            // Recomputed on every access so it follows Seek and Position changes; with a position
            // of 5 it is _ptr plus 5.
            get { return StaticMath.Offset(_ptr, _pos); }
        }

        /// <summary>
        /// The stream keeps no buffer of its own, so there is nothing to flush.
        /// </summary>
        public override void Flush() {
        }

        public override long Seek(long offset, SeekOrigin origin) {
            switch(origin) {
            case SeekOrigin.Begin:
                if(offset < 0 || offset > _len) {
                    throw new IOException(ad.bjx(1461156507));
                }
                _pos = offset;
                break;
            case SeekOrigin.Current:
                // The target must stay within 0.._len; with position 4 and length 10, offsets from
                // -4 to 6 are accepted.
                if(offset < -_pos || offset > _len - _pos) {
                    throw new IOException(ad.bjx(1461156507));
                }
                _pos += offset;
                break;
            case SeekOrigin.End:
                // Offsets are zero or negative from the end; offset -3 on a length of 10 gives
                // position 7.
                if(offset > 0 || offset < -_len) {
                    throw new IOException(ad.bjx(1461156507));
                }
                _pos = _len + offset;
                break;
            default:
                throw new ArgumentException(ad.bjx(1460936982));
            }
            return _pos;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public override int ReadByte() {
            if((_access & FileAccess.Read) == 0) {
                throw new NotSupportedException(ad.bjx(1461156485));
            }
            // At end of stream this returns -1, as Stream requires, without reading memory.
            if(_pos >= _len) {
                return -1;
            }
            byte b = SafeUtils.Marshal_ReadByte(current);
            ++_pos;
            return b;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public override int Read(byte[] buffer, int offset, int count) {
            if((_access & FileAccess.Read) == 0) {
                throw new NotSupportedException(ad.bjx(1461156485));
            }
            // A zero count returns before the buffer is checked, so a null buffer with count 0
            // does not throw.
            if(count == 0) {
                return 0;
            }
            if(count < 0) {
                throw new ArgumentOutOfRangeException(ad.bjx(1461156199), ad.bjx(1461156188));
            }
            if(buffer == null) {
                throw new ArgumentNullException(ad.bjx(1461156162));
            }
            if(offset < 0) {
                throw new ArgumentOutOfRangeException(ad.bjx(1461156151), ad.bjx(1461156140));
            }

            // For conformance to help file
            if(offset + count > buffer.Length) {
                // An offset past the buffer end gets a different message from a span that is
                // merely too short.
                if(offset > buffer.Length) {
                    throw new ArgumentException(ad.bjx(1461156320), ad.bjx(1461156307));
                }
                throw new ArgumentException(ad.bjx(1460686186), ad.bjx(1461156113));
            }

            // The read is clamped to the bytes left: with length 10, position 7 and count 5, only
            // 3 bytes are copied and 3 is returned.
            if(count > _len - _pos) {
                count = (int)(_len - _pos);
                if(count <= 0) {
                    return 0;
                }
            }

            SafeUtils.Marshal_Copy(current, buffer, offset, count);
            _pos += count;
            return count;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public override void WriteByte(byte value) {
            if((_access & FileAccess.Write) == 0) {
                throw new NotSupportedException(ad.bjx(1461156564));
            }
            // Writing at the end throws, because the block cannot grow.
            if(_pos >= _len) {
                throw new IOException(ad.bjx(1461156279));
            }
            SafeUtils.Marshal_WriteByte(current, value);
            ++_pos;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public override void Write(byte[] buffer, int offset, int count) {
            if((_access & FileAccess.Write) == 0) {
                throw new NotSupportedException(ad.bjx(1461156564));
            }
            if(count == 0) {
                return;
            }
            if(count < 0) {
                throw new ArgumentOutOfRangeException(ad.bjx(1461156226), ad.bjx(1461156188));
            }
            if(buffer == null) {
                throw new ArgumentNullException(ad.bjx(1461155959));
            }
            if(offset < 0) {
                throw new ArgumentOutOfRangeException(ad.bjx(1461155948), ad.bjx(1461156140));
            }

            // For conformance to help file
            if(offset + count > buffer.Length) {
                if(offset > buffer.Length) {
                    throw new ArgumentException(ad.bjx(1461156320), ad.bjx(1461156307));
                }
                throw new ArgumentException(ad.bjx(1460686186), ad.bjx(1461156113));
            }

            // A write is all or nothing: with position 8, length 10 and count 3, it throws before
            // any byte is copied.
            if(count > _len - _pos) {
                throw new IOException(ad.bjx(1461156279));
            }

            SafeUtils.Marshal_Copy(buffer, offset, current, count);
            _pos += count;
        }
    }
}
