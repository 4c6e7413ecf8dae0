/*
 * Presents a native memory block held by NMem as a seekable, readable and writable Stream that
 * grows when written past its end. The position is split into a long base _i and an int delta _j,
 * and _p caches the native address of byte _i. Single-byte reads and writes index from _p by _j.
 * Block copies first fold _j into _i and _p so that they start at _p, then set _j to the count
 * copied. Any resize that moves the block drops the cached pointer.
 */
using System;
using System.IO;
using WebAlvetor.FlashEngine;

namespace WebAlvetor.ABCpdf10.Internal
{
internal sealed class MemStream : Stream
{
	private NMem _data;
	/// <summary>
	/// Cached address of byte _i in the block; zero means it must be recomputed from _data.P on
	/// next use.
	/// </summary>
	private IntPtr _p;
	private long _len;
	private long _i;
	/// <summary>
	/// Int offset added to _i to give Position; it is kept small so it can index directly from _p.
	/// </summary>
	private int _j;

	public MemStream(NMem data, long len)
	{
		_data = data;
		_len  = len;
	}

	public MemStream() : this(0) {}
	
	public MemStream(long len)
	{
		string outErr;
		// A non-null outErr from the native allocation is turned into a PDFException, so a failed
		// allocation never yields a stream.
		_data = NMem.New(len, out outErr);
		if (outErr != null) { throw PDFException.Create(outErr); }
		_len = len;
	}

	internal IntPtr P
	{
		set { _data.P = value; }
		get { return _data.P; }
	}

	// --- Stream ---

	public override bool CanRead   { get { return true; } }
	public override bool CanWrite  { get { return true; } }
	public override bool CanSeek   { get { return true; } }
	public override long Length    { get { return _len; } }
	public override long Position
	{
		get { return _i + _j; } 
		set
		{
			if (_data.IsNull) { throw new ObjectDisposedException(this.GetType().FullName); }
			if (value < 0) { throw new ArgumentOutOfRangeException("Position"); }
			SetPosition(value);
		}
	}

	~MemStream() { Dispose(false); }
	protected override void Dispose(bool disposing)
	{
		_data.Delete();
		_data    = default(NMem);
		base.Dispose(disposing);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Moves _j into _i and forgets the cached pointer, so the next access rebuilds _p from _data.P
	/// at the new _i.
	/// </summary>
	private void FlushPosition()
	{
		_p =  IntPtr.Zero;
		_i += _j;
		_j =  0;
	}

	/// <summary>
	/// When the distance from _i fits an int, only _j changes and _p stays valid; for example, _i
	/// 100 and v 40 give _j -60. Otherwise, or when nothing is cached, _i is rebased to v.
	/// </summary>
	private void SetPosition(long v)
	{
		if (_p == IntPtr.Zero) {
			_i = v;
			return;
		}
		long iDiff = v - _i;
		if (iDiff < Int32.MinValue || iDiff > Int32.MaxValue) {
			_p = IntPtr.Zero;
			_i = v;
			_j = 0;
		} else {
			_j = (int)iDiff;
		}
	}

	public override void SetLength(long value)
	{
		if (_data.IsNull) { throw new ObjectDisposedException(this.GetType().FullName); }
		IntPtr data = _data.P;
		string outErr;
		_data.Resize(value, out outErr);
		if (outErr != null) { throw PDFException.Create(outErr); }
		_len = value;
		// Resize can move the block and leave _p stale, so the position is rebased and clamped to
		// the new length; an unmoved block only needs clamping.
		if (_data.P != data) {
			FlushPosition();
			if (_i > _len) { _i = _len; }
		} else if (Position > _len) {
			SetPosition(_len);
		}
	}

	public override long Seek(long offset, SeekOrigin origin)
	{
		long start;
		switch (origin) {
			case SeekOrigin.Begin  : start = 0;        break;
			case SeekOrigin.End    : start = _len;     break;
			case SeekOrigin.Current: start = Position; break;
			default: throw new ArgumentException("Invalid SeekOrigin.", "origin");
		}
		// Keeps start plus offset within 0 to Int64.MaxValue; for example, Current at 10 with
		// offset -11 throws.
		if (offset < -start || offset > Int64.MaxValue - start) { throw new ArgumentOutOfRangeException("offset"); }
		return Position = start + offset;
	}

	public override void Flush()
	{
	}

	private IntPtr GetPtrForByte()
	{
		if (_p == IntPtr.Zero) {
			_p = (_i == 0 ? _data.P : StaticMath.Offset(_data.P, _i));
		}
		return _p;
	}
	/// <summary>
	/// Returns the address of Position itself rather than of _i, folding any pending _j into _i and
	/// _p, because block copies start exactly at _p.
	/// </summary>
	private IntPtr GetPtrForCopy()
	{
		if (_j != 0) {
			_i += _j;
			_p = (_i == 0 ? _data.P : StaticMath.Offset(_p, _j));
			_j = 0;
		} else if (_p == IntPtr.Zero) {
			_p = (_i == 0 ? _data.P : StaticMath.Offset(_data.P, _i));
		}
		return _p;
	}

	private byte ReadByteInternal()
	{
		byte retVal = SafeUtils.Marshal_ReadByte(GetPtrForByte(), _j);
		// _j cannot pass the int limit, so the offset is folded into _i and the byte just read is
		// counted there instead.
		if (_j >= Int32.MaxValue) { FlushPosition(); ++_i; }
		else { ++_j; }
		return retVal;
	}

	public override int ReadByte()
	{
		if (_data.IsNull) { throw new ObjectDisposedException(this.GetType().FullName); }
		if (Position >= _len) { return -1; }
		return ReadByteInternal();
	} 

	public override int Read(byte[] buffer, int offset, int count)
	{
		if (buffer == null) { throw new ArgumentNullException("buffer"); }
		if (offset < 0)     { throw new ArgumentOutOfRangeException("offset"); }
		if (count < 0)      { throw new ArgumentOutOfRangeException("count"); }
		if (offset > buffer.Length || count > buffer.Length - offset) { throw new ArgumentException("Offset and count were out of bounds.", "offset and count"); }
		if (_data.IsNull) { throw new ObjectDisposedException(this.GetType().FullName); }
		long lenDiff = Position;
		// Limits count to the bytes left; a position at or past the end reads nothing.
		if (count > _len - lenDiff) { count = unchecked((int)(_len - lenDiff)); }
		if (count <= 0) { return 0; }
		if (count == 1) {
			buffer[offset] = ReadByteInternal();
		} else {
			SafeUtils.Marshal_Copy(GetPtrForCopy(), buffer, offset, count);
			// The copy began at Position with _j at zero, so setting _j to count moves Position
			// past the copied bytes.
			_j = count;
		}
		return count;
	}

	public override void WriteByte(byte value)
	{
		if (_data.IsNull) { throw new ObjectDisposedException(this.GetType().FullName); }
		long lenDiff = Position;
		if (lenDiff >= _len) {
			if (lenDiff >= Int64.MaxValue) { throw new IOException("Maximum length was exceeded."); }
			// Writing at or past the end grows the block just enough to hold this byte, including
			// any gap left by an earlier seek.
			SetLength(lenDiff + 1);
		}
		SafeUtils.Marshal_WriteByte(GetPtrForByte(), _j, value);
		++_j;
	}

	public override void Write(byte[] buffer, int offset, int count)
	{
		if (buffer == null) { throw new ArgumentNullException("buffer"); }
		if (offset < 0)     { throw new ArgumentOutOfRangeException("offset"); }
		if (count < 0)      { throw new ArgumentOutOfRangeException("count"); }
		if (offset > buffer.Length || count > buffer.Length - offset) { throw new ArgumentException("Offset and count were out of bounds.", "offset and count"); }
		if (count == 1) {
			WriteByte(buffer[offset]);
			return;
		} 
		if (_data.IsNull) { throw new ObjectDisposedException(this.GetType().FullName); }
		long lenDiff = Position;
		if (count > _len - lenDiff) {
			if (count > Int64.MaxValue - lenDiff) { throw new IOException("Maximum length was exceeded."); }
			// Grows the block to cover the whole write before copying; the check above stops the
			// new length from overflowing.
			SetLength(lenDiff + count);
		}
		SafeUtils.Marshal_Copy(buffer, offset, GetPtrForCopy(), count);
		_j = count;
	}
}
}
