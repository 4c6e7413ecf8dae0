/*
 * Wraps another set of cipher parameters together with its own copy of a salt byte range.
 */
namespace org.bouncycastle.crypto.parameters {
	using System;

	/**
	 * Cipher parameters with a fixed salt value associated with them.
	 */
	class ParametersWithSalt: CipherParameters
	{
		private byte[]	salt;
		private CipherParameters parameters;

		/// <summary>
		/// Copies the whole array; a null salt throws when salt.Length is read, before any copy is
		/// made.
		/// </summary>
		public ParametersWithSalt(
			CipherParameters	parameters,
			byte[]				salt)
			: this(parameters, salt, 0, salt.Length)
		{
		}

		public ParametersWithSalt(
			CipherParameters	parameters,
			byte[]				salt,
			int					saltOff,
			int					saltLen)
		{
			this.salt = new byte[saltLen];
			this.parameters = parameters;

			// The salt is copied, so later writes to the caller's array do not reach it.
			// Array.Copy throws if the range runs past the source, for example offset 4 and length
			// 8 on a 10-byte array.
			Array.Copy(salt, saltOff, this.salt, 0, saltLen);
		}

		public byte[] getSalt()
		{
			return salt;
		}

		public CipherParameters getParameters()
		{
			return this.parameters;
		}
	}
}
