using System;

namespace org.bouncycastle.crypto
{

    /// <summary>a wrapper for block ciphers with a single byte block size, so that they
    /// can be treated like stream ciphers.
    /// </summary>
    internal class StreamBlockCipher : StreamCipher
    {
        private BlockCipher cipher;

        private byte[] oneByte = new byte[1];

        /// <summary> basic constructor.
        ///
        /// </summary>
        /// <param name="cipher">the block cipher to be wrapped.
        /// </param>
        /// <exception cref="ArgumentException">if the cipher has a block size other than
        /// one.
        /// </exception>
        public StreamBlockCipher(BlockCipher cipher)
        {
            // Only one-byte blocks are accepted, because every processBlock call here handles
            // exactly one byte.
            if (cipher.getBlockSize() != 1)
            {
                throw new System.ArgumentException("block cipher block size != 1.");
            }

            this.cipher = cipher;
        }


        public void init(bool forEncryption, CipherParameters parameters)
        {
            cipher.init(forEncryption, parameters);
        }

        /// <summary> return the name of the algorithm we are wrapping.
        ///
        /// </summary>
        /// <returns> the name of the algorithm we are wrapping.
        ///
        /// </returns>
        public string getAlgorithmName()
        {
            return cipher.getAlgorithmName();
        }

        /// <summary> encrypt/decrypt a single byte returning the result.
        ///
        /// </summary>
        /// <param name="inByte"> the byte to be processed.
        /// </param>
        /// <returns> the result of processing inByte.
        ///
        /// </returns>
        public byte returnByte(byte inByte)
        {
            // A single buffer is reused for every call, so concurrent calls on one instance would
            // overwrite each other's byte.
            oneByte[0] = inByte;
            cipher.processBlock(oneByte, 0, oneByte, 0);
            return oneByte[0];
        }


        /// <summary> process a block of bytes from in putting the result into out.
        ///
        /// </summary>
        /// <param name="inBytes"> the input byte array.
        /// </param>
        /// <param name="inOff">   the offset into the in array where the data to be processed starts.
        /// </param>
        /// <param name="len">     the number of bytes to be processed.
        /// </param>
        /// <param name="outBytes"> the output buffer the processed bytes go into.
        /// </param>
        /// <param name="outOff">  the offset into the out array the output will start at.
        /// </param>
        /// <exception cref="DataLengthException">if the output buffer is too small.
        /// </exception>
        public void processBytes(byte[] inBytes, int inOff, int len, byte[] outBytes, int outOff)
        {
            // Output room is checked before any byte is processed, so a short buffer throws and
            // leaves the output untouched.
            if (outOff + len > outBytes.Length)
            {
                throw new DataLengthException("output buffer too small in processBytes()");
            }

            // Issues one processBlock per byte, in order, at matching offsets. A len of 0
            // processes nothing.
            for (int i = 0; i != len; i++)
            {
                cipher.processBlock(inBytes, inOff + i, outBytes, outOff + i);
            }
        }


        /// <summary> reset the cipher to the same state as it was after the last init (if there was one).</summary>
        public void reset()
        {
            cipher.reset();
        }
    }
}
