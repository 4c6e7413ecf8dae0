using System;
using org.bouncycastle.asn1;

namespace org.bouncycastle.asn1.cms
{
    /**
    * a ContentInfo object.
    */
    class ContentInfo : ASN1Encodable
    {
        /// <summary>
        /// Accepts an existing ContentInfo as is, or a sequence to parse. Anything else, null
        /// included, throws ArgumentException.
        /// </summary>
        public static ContentInfo getInstance(
            object  obj)
        {
            if (obj is ContentInfo)
            {
                return (ContentInfo)obj;
            }

            if (obj is ASN1Sequence)
            {
                return new ContentInfo((ASN1Sequence)obj);
            }

            throw new ArgumentException("unknown object in factory");
        }

        DERObjectIdentifier contentType;
        ASN1Encodable       content;

        /**
        * Create a ContentInfo according based for the passed in sequence.
        * @param seq input sequence.
        */
        public ContentInfo(
            ASN1Sequence seq)
        {
            // The first element must be the content type identifier. A second element, if present,
            // must be a tagged object, or the casts throw.
            System.Collections.IEnumerator e = seq.getObjects();

            e.MoveNext();
            contentType = (DERObjectIdentifier)e.Current;

            if (e.MoveNext())
            {
                //
                // explicit tag spotted - a design mistake which made its way into the PKCS#7 Draft5 DTD
                // and survived in Draft 7, so we need to put up with it...
                //
                content = ((DERTaggedObject)e.Current).getObject();
            }
        }

        public ContentInfo(
            DERObjectIdentifier contentType,
            ASN1Encodable content)
        {
            this.contentType = contentType;
            this.content = content;
        }

        public DERObjectIdentifier getContentType()
        {
            return contentType;
        }

        public ASN1Encodable getContent()
        {
            return content;
        }

        /**
        * Produce an object suitable for an org.bouncycastle.asn1.ASN1OutputStream.
        * <pre>
        * ContentInfo ::= SEQUENCE {
        *          contentType ContentType,
        *          content
        *          [0] EXPLICIT ANY DEFINED BY contentType OPTIONAL }
        * </pre>
        */
        public override ASN1Object toASN1Object()
        {
            ASN1EncodableVector v = new ASN1EncodableVector();

            v.add(contentType);

            if (content != null)
            {
                // Tag 0 wraps the content as an explicit context tag. The content field is left
                // out entirely when it is null.
                v.add(new BERTaggedObject(0, content));
            }

            return new BERSequence(v);
        }
}
}
