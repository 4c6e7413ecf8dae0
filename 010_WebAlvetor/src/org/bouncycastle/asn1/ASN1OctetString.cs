using System;
using System.IO;
using System.Collections;

namespace org.bouncycastle.asn1
{
    abstract class ASN1OctetString : ASN1Object
    {
        internal byte[] str;

        /**
        * return an ASN1OctetString from the passed in tagged object.
        *
        * @param obj the tagged object holding the object we want.
        * @param explicitly true if the object is meant to be explicitly
        *              tagged false otherwise.
        * @exception IllegalArgumentException if the tagged object cannot
        *               be converted.
        */
        public static ASN1OctetString getInstance(
            ASN1TaggedObject    obj,
            bool                explicitly)
        {
            // Unwraps the tagged object and converts its inner object. The explicitly flag does
            // not change the result.
            return getInstance(obj.getObject());
        }

        /**
        * return an OCTET STRING from the passed in object.
        *
        * @exception ArgumentException if the object cannot be
        * converted.
        */
        public static ASN1OctetString getInstance(
            object  obj)
        {
            // A null input returns null rather than throwing.
            if (obj == null || obj is ASN1OctetString)
            {
                return (ASN1OctetString)obj;
            }

            if (obj is ASN1TaggedObject)
            {
                return getInstance(((ASN1TaggedObject)obj).getObject());
            }
            else if (obj is ASN1Sequence)
            {
                // A sequence is read as the segments of a constructed string and gathered into a
                // BEROctetString.
                ArrayList    v = new ArrayList();

                IEnumerator e = ((ASN1Sequence)obj).getObjects();
                while (e.MoveNext())
                {
                    v.Add(e.Current);
                }

                return new BEROctetString(v);
            }

            throw new ArgumentException("illegal object in getInstance: "
                + obj.GetType().Name);
        }


        /**
        * basic constructor - with bytes.
        * @param string the octets making up the octet string.
        */
        protected ASN1OctetString(
            byte[]  str)
        {
            this.str = str;
        }


        /**
        * Constructor from ASN1Encodable
        */
        protected ASN1OctetString(
            ASN1Encodable obj)
        {
            try
            {
                // Stores the DER encoding of the object, not the object itself. A write failure
                // surfaces as ArgumentException.
                MemoryStream    bOut = new MemoryStream();
                DEROutputStream         dOut = new DEROutputStream(bOut);
                dOut.writeObject(obj);
                dOut.Close();

                this.str = bOut.ToArray();
            }
            catch (IOException e)
            {
                throw new ArgumentException("Error processing object : " + e.ToString());
            }
        }

        /**
        * return the octets making up the octet string.
        */
        public virtual byte[] getOctets()
        {
            return str;
        }

        public override int GetHashCode()
        {
            byte[] b = this.getOctets();
            // XORs each byte shifted left by 0 to 3 bits according to its position. For bytes {1,
            // 1} this gives 1 ^ 2 = 3. Equal octets always give equal hashes.
            int value = 0;

            for (int i = 0; i != b.Length; i++)
            {
                value ^= (b[i] & 0xff) << (i % 4);
            }

            return value;
        }

        public override bool Equals(
            object o)
        {
            // Only a DEROctetString can compare equal, and then only when every byte matches.
            if (o == null || !(o is DEROctetString))
            {
                return false;
            }

            DEROctetString other = (DEROctetString)o;

            byte[] b1 = other.getOctets();
            byte[] b2 = this.getOctets();

            if (b1.Length != b2.Length)
            {
                return false;
            }

            for (int i = 0; i != b1.Length; i++)
            {
                if (b1[i] != b2[i])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
