/*
 * Keeps the array passed to Copy, ignoring closure and len, for later reading through Data.
 */
using System;

namespace WebAlvetor.ABCpdf10.Internal
{
	internal sealed class ByteDataCopy
	{
		public byte[] Data
		{
			get
			{
				return this._data;
			}
		}

		public void Copy(IntPtr closure, byte[] data, int len)
		{
			this._data = data;
		}

		private byte[] _data;
	}
}
