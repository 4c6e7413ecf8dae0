namespace org.bouncycastle.asn1
{
    /**
  * DER encoded object.
  */
    class DEROctetString
        : ASN1OctetString
    {
        /**
         * @param string the octets making up the octet string.
         */
        public DEROctetString(byte[] str)
            : base(str)
        {
        }

        public DEROctetString(ASN1Encodable obj)
            : base(obj)
        {
        }

        internal override void encode(DEROutputStream derOut)
        {
            // 4 is the universal ASN.1 tag for OCTET STRING.
            derOut.writeEncoded(4, this.str);
        }
    }
}
