/*
 * Wraps a block of memory owned by the ABCpdf native library and exposes it as a seekable,
 * growable .NET Stream. NMem holds the raw pointer and calls the 32- or 64-bit export that
 * Product.Uses32Bit selects. It pairs the pointers it takes on with ManagedInvoke.AddRef and
 * DecRef. MemStream owns one NMem, which it either allocates or adopts, grows through Resize when
 * a write passes the end, and frees on Dispose. Position is tracked as a long base plus an int
 * delta from a cached pointer, so repeated byte access does not recompute the address.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using WebAlvetor.FlashEngine;

namespace WebAlvetor.ABCpdf9.Internal {
    /// <summary>
    /// Value-type handle to a native block; equality and hashing use the pointer, so two handles
    /// are equal only when they address the same block.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    [SecuritySafeCritical]
    internal struct NMem : INOwnedPtr, INPtr {

        /// <summary>
        /// Adopts an existing native block and registers one reference to it.
        /// </summary>
        internal NMem(IntPtr p) {
            _p = p;
            ManagedInvoke.AddRef(_p);
        }

        public bool IsNull
            => _p == IntPtr.Zero;

        public IntPtr P {
            get => _p;
            // Reference counts change only at null transitions: clearing to zero releases the old
            // pointer, and filling a zero handle adds a reference to the new one. Swapping one
            // non-zero pointer for another adjusts nothing.
            set {
                if (value != _p) {
                    if (value == IntPtr.Zero) ManagedInvoke.DecRef(_p);
                    else if (_p == IntPtr.Zero) ManagedInvoke.AddRef(value);
                }
                _p = value;
            }
        }

        public override bool Equals(object obj)
            => obj is NMem && this == (NMem)obj;

        public override int GetHashCode()
            => _p.GetHashCode();

        public static bool operator ==(NMem v0, NMem v1)
            => v0._p == v1._p;

        public static bool operator !=(NMem v0, NMem v1)
            => v0._p != v1._p;

        /// <summary>
        /// Allocates len bytes through the export that matches the bitness. The handle is built
        /// either way; MemStream treats a non-null outErr as failure.
        /// </summary>
        public static NMem New(long len, out string outErr)
            => new NMem(
                !Product.Uses32Bit ? N.New_64(ManagedInvoke.Data, len, out outErr) :
                    N.New_32(ManagedInvoke.Data, len, out outErr)
            );

        /// <summary>
        /// Frees the block natively, then drops the reference. _p is left as it was, so MemStream
        /// resets its copy to default afterwards.
        /// </summary>
        public void Delete() {
            if (Product.Uses32Bit) N.Delete_32(ManagedInvoke.Data, _p); else N.Delete_64(ManagedInvoke.Data, _p);
            ManagedInvoke.DecRef(_p);
        }

        /// <summary>
        /// The native side may move the block, so the returned pointer is stored straight into _p,
        /// bypassing the P setter and its reference counting.
        /// </summary>
        public void Resize(long len, out string outErr) =>
            _p = !Product.Uses32Bit ? N.Resize_64(ManagedInvoke.Data, _p, len, out outErr) :
                    N.Resize_32(ManagedInvoke.Data, _p, len, out outErr);

        IntPtr _p;

        /// <summary>
        /// Each export exists once per native DLL under the same entry name, and callers pick the
        /// _32 or _64 variant at run time. Native errors come back as BSTR strings.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        private static class N {
            [DllImport("ABCpdf9-32.dll", EntryPoint = "NMem_New", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr New_32(IntPtr invoke, long len, [MarshalAs(UnmanagedType.BStr)] out string outErr);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NMem_New", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr New_64(IntPtr invoke, long len, [MarshalAs(UnmanagedType.BStr)] out string outErr);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NMem_Delete", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Delete_32(IntPtr invoke, IntPtr mem);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NMem_Delete", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Delete_64(IntPtr invoke, IntPtr mem);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NMem_Resize", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr Resize_32(IntPtr invoke, IntPtr mem, long len, [MarshalAs(UnmanagedType.BStr)] out string outErr);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NMem_Resize", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr Resize_64(IntPtr invoke, IntPtr mem, long len, [MarshalAs(UnmanagedType.BStr)] out string outErr);
        }
    }

    internal sealed class MemStream : Stream {

        #region Init

        /// <summary>
        /// Takes ownership of data, since Dispose deletes it; len is used as the length without
        /// being checked against the block.
        /// </summary>
        public MemStream(NMem data, long len) {
            _data = data;
            _len = len;
        }

        public MemStream()
            : this(0L) { }

        /// <summary>
        /// Allocates a new block and turns native error text into a PDFException.
        /// </summary>
        public MemStream(long len) {
            string err;
            _data = NMem.New(len, out err);
            if (err != null) throw PDFException.Create(err);
            _len = len;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Replaces the pointer through NMem.P, so reference counting follows that setter; length
        /// and the cached position are not touched.
        /// </summary>
        internal IntPtr P {
            get => _data.P;
            set => _data.P = value;
        }

        public override bool CanRead
            => true;

        public override bool CanWrite
            => true;

        public override bool CanSeek
            => true;

        public override long Length
            => _len;

        public override long Position {
            get => _i + _j;
            set {
                // A null block means the stream was disposed. Positions past Length are allowed:
                // reads there return nothing, and writes extend the block.
                if (_data.IsNull) throw new ObjectDisposedException(GetType().FullName);
                if (value < 0L) throw new ArgumentOutOfRangeException("Position");
                SetPosition(value);
            }
        }

        #endregion

        #region IDisposable

        ~MemStream()
            => Dispose(false);

        /// <summary>
        /// Runs from both Dispose and the finalizer: frees the block, then resets the handle so
        /// every other member sees IsNull as disposed.
        /// </summary>
        protected override void Dispose(bool disposing) {
            _data.Delete();
            _data = default(NMem);
            base.Dispose(disposing);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Position

        /// <summary>
        /// Drops the cached pointer and folds the delta into the base, leaving Position unchanged.
        /// </summary>
        void FlushPosition() {
            _p = IntPtr.Zero;
            _i += _j;
            _j = 0;
        }

        /// <summary>
        /// With no cached pointer, only the base moves. Otherwise the pointer is kept and the move
        /// is stored as a delta if it fits in an int. From _i = 100, v = 150 gives _j = 50; v = 100
        /// + 3,000,000,000 does not fit, so the cache is dropped and _i becomes v.
        /// </summary>
        void SetPosition(long v) {
            if (_p == IntPtr.Zero) { _i = v; }
            else {
                var j = v - _i;
                if (j >= int.MinValue && j <= int.MaxValue) _j = (int)j;
                else { _p = IntPtr.Zero; _i = v; _j = 0; }
            }
        }

        #endregion

        #region Read

        /// <summary>
        /// Returns the address of byte _i, computing and caching it on first use; single-byte
        /// access then adds _j as an offset.
        /// </summary>
        IntPtr GetPtrForByte() {
            if (_p == IntPtr.Zero)
                _p = _i == 0L ? _data.P : StaticMath.Offset(_data.P, _i);
            return _p;
        }

        /// <summary>
        /// Returns the exact address of Position by folding any pending delta into both _i and _p,
        /// so the caller can copy and then set _j to the byte count.
        /// </summary>
        IntPtr GetPtrForCopy() {
            if (_j != 0) {
                _i += _j;
                _p = _i == 0L ? _data.P : StaticMath.Offset(_p, _j);
                _j = 0;
            } else if (_p == IntPtr.Zero)
                _p = _i == 0L ? _data.P : StaticMath.Offset(_data.P, _i);
            return _p;
        }

        byte ReadByteInternal() {
            var b = SafeUtils.Marshal_ReadByte(GetPtrForByte(), _j);
            // When _j reaches int.MaxValue, the delta is flushed into _i and the increment goes to
            // the base instead.
            if (_j >= int.MaxValue) { FlushPosition(); ++_i; }
            else ++_j;
            return b;
        }

        public override int ReadByte() {
            if (_data.IsNull) throw new ObjectDisposedException(GetType().FullName);
            return (Position < _len) ? ReadByteInternal() : -1;
        }

        public override int Read(byte[] buffer, int offset, int count) {
            if (buffer == null) throw new ArgumentNullException("buffer");
            if (offset < 0) throw new ArgumentOutOfRangeException("offset");
            if (count < 0) throw new ArgumentOutOfRangeException("count");
            // Compares count with buffer.Length - offset so that offset + count is never computed
            // and cannot overflow.
            if (offset > buffer.Length || count > buffer.Length - offset) throw new ArgumentException("Offset and count were out of bounds.", "offset and count");
            if (_data.IsNull) throw new ObjectDisposedException(GetType().FullName);
            var position = Position;
            // Clamps to the bytes left: Position 10, Length 15 and count 8 read 5. A position past
            // the end gives a negative count, which the next check turns into 0.
            if (count > _len - position) count = (int)(_len - position);
            if (count <= 0) return 0;
            if (count == 1) buffer[offset] = ReadByteInternal();
            else {
                SafeUtils.Marshal_Copy(GetPtrForCopy(), buffer, offset, count);
                // GetPtrForCopy left _j at zero with _p at the old position, so setting _j to
                // count advances Position past the copied bytes.
                _j = count;
            }
            return count;
        }

        #endregion

        #region Write

        public override void WriteByte(byte value) {
            if (_data.IsNull) throw new ObjectDisposedException(GetType().FullName);
            var position = Position;
            // Writing at or past the end first grows the block just enough to include this byte.
            if (position >= _len) {
                if (position >= long.MaxValue) throw new IOException("Maximum length was exceeded.");
                SetLength(position + 1);
            }
            SafeUtils.Marshal_WriteByte(GetPtrForByte(), _j, value);
            ++_j;
        }

        public override void Write(byte[] buffer, int offset, int count) {
            if (buffer == null) throw new ArgumentNullException("buffer");
            if (offset < 0) throw new ArgumentOutOfRangeException("offset");
            if (count < 0) throw new ArgumentOutOfRangeException("count");
            if (offset > buffer.Length || count > buffer.Length - offset) throw new ArgumentException("Offset and count were out of bounds.", "offset and count");
            // A single byte goes to WriteByte, which does its own disposal and growth checks.
            if (count == 1) { WriteByte(buffer[offset]); return; }
            if (_data.IsNull) throw new ObjectDisposedException(GetType().FullName);
            var position = Position;
            if (count > _len - position) {
                // Tests the new end against long.MaxValue without adding first. For example,
                // position 10, count 5 and Length 12 grow the block to 15.
                if (count > long.MaxValue - position) throw new IOException("Maximum length was exceeded.");
                SetLength(position + count);
            }
            SafeUtils.Marshal_Copy(buffer, offset, GetPtrForCopy(), count);
            _j = count;
        }

        #endregion

        #region Length

        public override void SetLength(long value) {
            if (_data.IsNull) throw new ObjectDisposedException(GetType().FullName);
            var p = _data.P;
            string err;
            // _data is a mutable struct field, so Resize updates the stored handle in place.
            _data.Resize(value, out err);
            if (err != null) throw PDFException.Create(err);
            _len = value;
            // If the block moved, the cached pointer is stale: it is dropped and the base is
            // clamped to the new length. If the block stayed put, only a position beyond the new
            // end is pulled back.
            if (_data.P != p) {
                FlushPosition();
                if (_i > _len) _i = _len;
            } else if (Position > _len)
                SetPosition(_len);
        }

        #endregion

        #region Seek

        /// <summary>
        /// Adds offset to the origin's base. The range check keeps the result between 0 and
        /// long.MaxValue: on Length 20, End with -25 throws, while -5 moves to 15.
        /// </summary>
        public override long Seek(long offset, SeekOrigin origin) {
            long i;
            switch (origin) {
                case SeekOrigin.Begin: i = 0L; break;
                case SeekOrigin.End: i = _len; break;
                case SeekOrigin.Current: i = Position; break;
                default: throw new ArgumentException("Invalid SeekOrigin.", "origin");
            }
            if (offset < -i || offset > long.MaxValue - i) throw new ArgumentOutOfRangeException("offset");
            // Assigning through Position applies the disposal check and updates the cache.
            return Position = i + offset;
        }

        #endregion

        /// <summary>
        /// Writes go straight into native memory, so there is nothing to flush.
        /// </summary>
        public override void Flush()
            { }

        NMem _data = default(NMem);
        /// <summary>
        /// Cached address of byte _i, or zero when it must be recomputed from _data.P.
        /// </summary>
        IntPtr _p = IntPtr.Zero;
        long _len = 0L;
        /// <summary>
        /// Base offset of the cached pointer; _j holds the int distance from it to Position.
        /// </summary>
        long _i = 0L;
        int _j = 0;
    }
}
