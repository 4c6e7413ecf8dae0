/*
 * Extends the IES parameters with a cipher key size, stored at construction and returned unchanged
 * by getCipherKeySize.
 */
namespace org.bouncycastle.crypto.parameters
{
    internal class IESWithCipherParameters : IESParameters
    {
        private int cipherKeySize;

        public IESWithCipherParameters(byte[] derivation, byte[] encoding, int macKeySize, int cipherKeySize) :
            base(derivation, encoding, macKeySize)
        {
            this.cipherKeySize = cipherKeySize;
        }

        public int getCipherKeySize()
        {
            return cipherKeySize;
        }
    }
}
