namespace org.bouncycastle.crypto.parameters 
{
	internal class RC2Parameters : CipherParameters
	{
		private byte[] key;
		private int bits;

		/// <summary>
		/// Derives 8 bits per key byte, capped at 1024. A 16-byte key gives 128 bits and a 200-byte
		/// key gives 1024.
		/// </summary>
		public RC2Parameters(byte[] key) : this(key, key.Length > 128 ? 1024 : key.Length * 8)
		{
		}

		public RC2Parameters(byte[] key, int bits)
		{
			this.key = new byte[key.Length];
			this.bits = bits;

			// The copy keeps later changes to the caller's array from reaching the stored key.
			System.Array.Copy((System.Array)key, 0, (System.Array)this.key, 0, key.Length);
		}

		public byte[] getKey()
		{
			return key;
		}

		public int getEffectiveKeyBits()
		{
			return bits;
		}
	}
}
