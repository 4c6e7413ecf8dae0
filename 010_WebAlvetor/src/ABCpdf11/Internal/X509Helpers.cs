/*
 * Creates and verifies PDF digital signatures through the ISignatureDoc interface. To sign, a
 * Signer entry point runs SignedDigest.GetData. MakeSignatureDict prepares the signature
 * dictionary, and the document is serialized with placeholders for /ByteRange and /Contents. The
 * placeholders are then found in the native buffer and the real offsets written in. The
 * PrivateKey, set up by one of its Sign overloads, produces a CMS blob or a SHA-256 digest over
 * the bytes outside /Contents, optionally timestamped, and it is written over the filler as hex.
 * To verify, a Verifier checks the subfilter on construction; CheckDocument builds and caches the
 * CMS that the other checks need, and GetDigestAlgorithm must run before the PAdES compliance
 * checks in SignatureInfo.
 */
using System;
using System.Collections.Generic;
using WebAlvetor.FlashEngine;
using WebAlvetor.Org.BouncyCastle.Pkcs;
using System.IO;
using WebAlvetor.Org.BouncyCastle.Crypto;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Pkcs;
using WebAlvetor.ABCpdf11;
using WebAlvetor.ABCpdf11.Internal;
using WebAlvetor.Org.BouncyCastle.X509;
using WebAlvetor.ABCpdf11.Objects;
using WebAlvetor.Org.BouncyCastle.Asn1;
using WebAlvetor.Org.BouncyCastle.Asn1.X509;
using System.Runtime.InteropServices;
using System.Linq;
using System.Globalization;
using System.Security.Cryptography;

namespace WebAlvetor.ABCpdf11.Internal
{
    static partial class X509
    {
        /// <summary>
        /// Returns the DER certificate blobs of a signature field and their count. With the
        /// "adbe.x509.rsa_sha1" subfilter the certificates come from the /Cert array of the
        /// signature value; with any other subfilter they come from the CMS in /Contents. outCount
        /// is set before any enumeration, while the rsa_sha1 sequence is lazy and reads each /Cert
        /// entry only as the caller enumerates it.
        /// </summary>
        public static IEnumerable<byte[]> GetCertificates(X509.ISignatureDoc inDoc, int theSigID, string inSubFilter, out int outCount)
        {
           
            if (inSubFilter == "adbe.x509.rsa_sha1")
            {
                int count = inDoc.GetInfoInt(theSigID, "/V*/Cert:Count");
                outCount = count;
                return GetCertificates_rsa_sha1(inDoc, theSigID, count);
            }
            else
            {
                // An empty /Contents means the field holds no signature value yet, which is
                // reported as zero certificates rather than as an error.
                string content = inDoc.GetInfo(theSigID, "/V*/Contents");
                if (content.Length > 0)
                {
                    System.Security.Cryptography.Pkcs.SignedCms cms = new SignedCms();
                    // SignedCms.Decode throws a CryptographicException when the bytes are not a
                    // valid CMS message; it is not caught here, so the caller sees it.
                    cms.Decode(GetBinaryDataFromPdfString(content));
                    outCount = cms.Certificates.Count;
                    return GetCertificatesFromContents(cms.Certificates);
                }
                else
                {
                    outCount = 0;
                    return new byte[0][];
                }
            }
        }

        /// <summary>
        /// Iterator: none of the reads run until enumeration, and each new enumeration repeats
        /// them.
        /// </summary>
        static IEnumerable<byte[]> GetCertificates_rsa_sha1(X509.ISignatureDoc inDoc, int theSigID, int inCount)
        {
            for (int n = 0; n < inCount; n++)
            {
                string s = inDoc.GetInfo(theSigID, "/V*/Cert[" + n.ToString(System.Globalization.NumberFormatInfo.InvariantInfo) + "]");
                byte[] data = GetBinaryDataFromPdfString(s);
                yield return data;
            }
        }

        static IEnumerable<byte[]> GetCertificatesFromContents(X509Certificate2Collection list)
        {
            foreach (X509Certificate2 cert in list)
            {
                // GetRawCertData gives the DER encoding of each certificate, in the order the
                // collection holds them.
                yield return cert.GetRawCertData();
            }
        }

        /// <summary>
        /// Converts a PDF string token, delimiters included, into raw bytes. A token wrapped in
        /// angle brackets is read as hex. Anything else is read as a literal string: its first and
        /// last characters are skipped as delimiters and backslash escapes are decoded. A token of
        /// fewer than three characters yields an empty array.
        /// </summary>
        static byte[] GetBinaryDataFromPdfString(string pdfString)
        {
            MemoryStream outStream = new MemoryStream();
            if (pdfString.Length >= 2 && pdfString[0] == '<' && pdfString[pdfString.Length - 1] == '>')
            {
                // The loop skips both brackets; whitespace is passed over.
                for (int n = 1; n < pdfString.Length - 1; n++)
                {
                    if (char.IsWhiteSpace(pdfString, n)) continue;
                    int hex0 = pdfString[n];
                    // Maps one hex digit to its value in place, e.g. 'f' becomes 15, 'C' becomes
                    // 12 and '7' becomes 7. Characters between '9' and 'A', and any that map
                    // outside 0..15, fail the test and produce no output.
                    if ((hex0 <= '9' || hex0 >= 'A') && (hex0 = hex0 - (hex0 >= 'a' ? 'a' - 0xa : hex0 >= 'A' ? 'A' - 0xA : '0')) >= 0 && hex0 <= 0xf)
                    {
                        // A final unpaired digit is paired with '0', so "<7>" decodes to the
                        // single byte 0x70 rather than 0x07.
                        int hex1 = n + 1 == pdfString.Length - 1 ? '0' : pdfString[n + 1];
                        if ((hex1 <= '9' || hex1 >= 'A') && (hex1 = hex1 - (hex1 >= 'a' ? 'a' - 0xa : hex1 >= 'A' ? 'A' - 0xA : '0')) >= 0 && hex1 <= 0xf)
                        {
                            // Consumes the second digit so the next pass starts on a fresh pair;
                            // e.g. "<4A>" writes 0x4A once.
                            n++;
                            outStream.WriteByte((byte)(hex1 + hex0 * 0x10));
                        }
                    }
                }
            }
            else
            {
                // Literal branch: each ordinary character is written as its low byte.
                for (int n = 1; n < pdfString.Length - 1; n++)
                {
                    if (pdfString[n] != '\\')
                    {
                        outStream.WriteByte((byte)pdfString[n]);
                    }
                    else
                    {
                        // A backslash followed by CR LF is a line continuation and adds no bytes;
                        // the bound check keeps n+2 inside the string.
                        if (n < pdfString.Length - 2 && pdfString[n + 1] == '\r' && pdfString[n + 2] == '\n')
                        {
                            n += 2;
                            continue;
                        }
                        // Each recognised escape writes one byte and steps past the escaped
                        // character; the loop's own increment then moves beyond it.
                        switch (pdfString[n + 1])
                        {
                            case 'n':
                                outStream.WriteByte(10);
                                n++;
                                break;
                            case 'r':
                                outStream.WriteByte(13);
                                n++;
                                break;
                            case 't':
                                outStream.WriteByte(9);
                                n++;
                                break;
                            case 'b':
                                outStream.WriteByte(8);
                                n++;
                                break;
                            case 'f':
                                outStream.WriteByte(12);
                                n++;
                                break;
                            case '(':
                                outStream.WriteByte((byte)'(');
                                n++;
                                break;
                            case ')':
                                outStream.WriteByte((byte)')');
                                n++;
                                break;
                            case '\\':
                                outStream.WriteByte((byte)'\\');
                                n++;
                                break;
                            default:
                                // Only a run of three digits after the backslash, ending before
                                // the closing delimiter, is read as an octal code; e.g. "\101"
                                // gives 64*1 + 8*0 + 1 = 65. For any other character after the
                                // backslash nothing is written here, so the backslash is dropped
                                // and the next pass writes that character as it is.
                                if (n < pdfString.Length - 3 && char.IsDigit(pdfString, n + 1) && char.IsDigit(pdfString, n + 2) && char.IsDigit(pdfString, n + 3))
                                {
                                    outStream.WriteByte((byte)(
                                        64 * byte.Parse(pdfString.Substring(n + 1, 1), System.Globalization.NumberFormatInfo.InvariantInfo) +
                                         8 * byte.Parse(pdfString.Substring(n + 2, 1), System.Globalization.NumberFormatInfo.InvariantInfo) +
                                             byte.Parse(pdfString.Substring(n + 3, 1), System.Globalization.NumberFormatInfo.InvariantInfo)
                                        ));
                                    // Skips the first two digits; the loop increment passes the
                                    // third.
                                    n += 3;
                                }
                                break;
                        }
                    }
                }
            }
            // ToArray returns just the bytes written, so a hex token with no valid digits yields
            // an empty array rather than an exception.
            return outStream.ToArray();
        }


        /// <summary>
        /// Represents a private key, and provides methods to sign PDF documents.
        /// </summary>
        public sealed class PrivateKey
        {
            #region Fields

            /// <summary>
            /// Set by the X509Certificate2 overload of Sign; when present and ABCCMSSigner is null,
            /// the signature is built with the platform's SignedCms.
            /// </summary>
            CmsSigner Signer;
            /// <summary>
            /// Set by the PAdES overload of Sign or by AddLongTermValidation. Its presence alone
            /// makes IsPAdES true, and it takes priority over the other two signers in
            /// EncodedCmsLength and GetEncodedCms.
            /// </summary>
            public ABCCMSSigner ABCCMSSigner;
            /// <summary>
            /// Passed to SignedCms.ComputeSignature as its silent flag, which controls whether the
            /// platform may prompt the user, for example for a key PIN.
            /// </summary>
            bool Silent;
            /// <summary>
            /// Set by the PKCS#12 stream overload of Sign; used when neither Signer nor
            /// ABCCMSSigner is set, and fed the document bytes in chunks.
            /// </summary>
            PdfPKCS7 Pkcs;

            /// <summary>
            /// Common name of the signing certificate, set by each Sign overload; the
            /// X509Certificate2 path leaves it empty when the subject has no CN.
            /// </summary>
            public string SignerName;
            /// <summary>
            /// Set to local time by each Sign overload. The PKCS#12 path passes it to GetEncoded,
            /// and the certificate path adds it as a signed signing-time attribute.
            /// </summary>
            public DateTime SigningTime;
            /// <summary>
            /// When non-null, SignedDigest.GetData reserves worst-case space and sends the CMS or
            /// digest to this service for a timestamp. The PAdES overload fills it from the
            /// certificate when a timestamp is required and none was set.
            /// </summary>
            public Uri TimestampServiceUrl;
            /// <summary>
            /// Makes SignedDigest.GetData hash the covered bytes with SHA-256 instead of signing
            /// them, and makes MakeSignatureDict write a /DocTimeStamp dictionary when IsPAdES.
            /// </summary>
            public bool IsDocumentTimestamp;

            #endregion


            public bool IsPAdES
            {
                get { return ABCCMSSigner != null; }
            }

            /// <summary>
            /// The multiplier is in tenths in GuessMaximumCmsLength below: 10 reserves the
            /// certificate total once and 25 reserves 2.5 times it.
            /// </summary>
            public PrivateKey(int signatureSizeMultiplier)
            {
                _sigSizeMultiplier = signatureSizeMultiplier;
            }

            /// <summary>
            /// Space reserved for /Contents when a timestamp will be added: twice the untimestamped
            /// CMS length plus 2048. E.g. with EncodedCmsLength 3000 this is 8048.
            /// </summary>
            public int WorstCaseTimeStampLength
            {
                get { return 2048 + EncodedCmsLength * 2; }
            }

            #region Methods

            /// <summary>
            /// Cached result of EncodedCmsLength; zero or below means not yet computed. The PKCS#12
            /// and certificate Sign overloads reset it, and GetEncodedCms sets it to the exact
            /// length on the PKCS#12 path.
            /// </summary>
            int _encodedCmsLength = 0;
            int _sigSizeMultiplier;

            /// <summary>
            /// Estimates the CMS size from the certificates it may carry. It sums the raw DER size
            /// of each element of the built chain, adds the signing certificate once more, scales
            /// by _sigSizeMultiplier/10 and applies a floor of 2000 bytes. E.g. a 1200-byte leaf
            /// with a 1100-byte root gives 1200+1100+1200 = 3500, and multiplier 20 turns that into
            /// 7000.
            /// </summary>
            int GuessMaximumCmsLength(X509Certificate2 cert)
            {
                X509Chain chain = new X509Chain();
                // The chain is built only to be measured: AllFlags relaxes verification, and the
                // Build result is not checked.
                chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllFlags;
                chain.Build(cert);

                int size = 0;
                X509ChainElementEnumerator chainEnum = chain.ChainElements.GetEnumerator();
                while (chainEnum.MoveNext())
                {
                    X509ChainElement element = chainEnum.Current;
                    size += element.Certificate.RawData.Length;
                }
                size += cert.RawData.Length; // include the signing cert itself

                // Multiplies before dividing by 10 in integer arithmetic, so fractions are
                // truncated.
                return Math.Max(2000, size * _sigSizeMultiplier / 10); // at least 2000 bytes
            }

            /// <summary>
            /// Lazily sizes the CMS blob. The result sets the length of the /Contents filler in
            /// SignedDigest.GetData, and through WorstCaseTimeStampLength the timestamp reservation
            /// as well. A Sign overload must have run first, since each branch uses the signer that
            /// overload set.
            /// </summary>
            public int EncodedCmsLength
            {
                get
                {
                    if (_encodedCmsLength <= 0)
                    {
                        if (IsPAdES)
                        {
                            _encodedCmsLength = ABCCMSSigner.GuessMaximumCmsLength(_sigSizeMultiplier);
                        }
                        else if (Signer == null)
                        {
                            // On the PKCS#12 path the size is measured by encoding a signature
                            // now, before any document bytes reach Pkcs; GetEncodedCms later
                            // replaces the cache with the final length.
                            byte[] signature = Pkcs.GetEncoded(SigningTime);
                            _encodedCmsLength = signature.Length;
                        }
                        else
                        {
                            _encodedCmsLength = GuessMaximumCmsLength(Signer.Certificate);
                        }
                    }
                    return _encodedCmsLength;
                }
            }

            /// <summary>
            /// Produces the signature blob over two regions of native memory, [index0,
            /// index0+count0) and [index1, index1+count1), which are the document around the
            /// /Contents gap. PKCS#12 keys stream the regions into Pkcs. The other signers first
            /// copy both regions into one managed array, so they are bound by the size check in
            /// GetDocumentData.
            /// </summary>
            public byte[] GetEncodedCms(IntPtr data, long index0, long count0, long index1, long count1)
            {
                byte[] docData;

                if (Signer == null && !IsPAdES)
                {
                    // The buffer is normally 32 KB. When both regions are smaller it shrinks to
                    // the larger of them, e.g. counts 1000 and 5000 give a 5000-byte buffer. A
                    // negative count keeps 32 KB, and the loops then do nothing for that region.
                    int kBufferSize = 32 * 1024;
                    if (count0 < kBufferSize && count1 < kBufferSize && count0 >= 0 && count1 >= 0)
                    {
                        kBufferSize = (int)Math.Max(count0, count1);
                    }
                    docData = new byte[kBufferSize];

                    IntPtr readData = StaticMath.Offset(data, index0);
                    // Whole buffers are fed while more than one buffer remains, then the
                    // remainder. Update is called in document byte order, which the digest depends
                    // on.
                    while (count0 > kBufferSize)
                    {
                        SafeUtils.Marshal_Copy(readData, docData, 0, kBufferSize);
                        Pkcs.Update(docData, 0, kBufferSize);
                        readData = StaticMath.Offset(readData, kBufferSize);
                        count0 -= kBufferSize;
                    }
                    if (count0 > 0)
                    {
                        int remaining = (int)count0;
                        SafeUtils.Marshal_Copy(readData, docData, 0, remaining);
                        Pkcs.Update(docData, 0, remaining);
                    }

                    // The second region starts from its own offset, since the /Contents gap lies
                    // between the two.
                    readData = StaticMath.Offset(data, index1);
                    while (count1 > kBufferSize)
                    {
                        SafeUtils.Marshal_Copy(readData, docData, 0, kBufferSize);
                        Pkcs.Update(docData, 0, kBufferSize);
                        readData = StaticMath.Offset(readData, kBufferSize);
                        count1 -= kBufferSize;
                    }
                    if (count1 > 0)
                    {
                        int remaining = (int)count1;
                        SafeUtils.Marshal_Copy(readData, docData, 0, remaining);
                        Pkcs.Update(docData, 0, remaining);
                    }

                    byte[] signature = Pkcs.GetEncoded(SigningTime);
                    // Replaces the earlier estimate with the exact length just produced.
                    _encodedCmsLength = signature.Length;
                    return signature;
                }

                docData = GetDocumentData(data, index0, count0, index1, count1);
                if(IsPAdES)
                    return ABCCMSSigner.GetEncodedCms(docData);
                else
                {
                    // Detached content: the CMS signs docData without containing it, since the
                    // signed bytes stay in the PDF around /Contents.
                    SignedCms cms = new SignedCms(new ContentInfo(docData), true);
                    cms.ComputeSignature(Signer, Silent);
                    return cms.Encode();
                }
            }

            /// <summary>
            /// Concatenates the two regions into one managed array, first region first; e.g. counts
            /// 1200 and 18800 give a 20000-byte array. Throws a PDFException before allocating when
            /// the combined size fails Utilities.ExceedsClrLimit.
            /// </summary>
            public byte[] GetDocumentData(IntPtr data, long index0, long count0, long index1, long count1)
            {
                if (Utilities.ExceedsClrLimit(count0, count1))
                {
                    throw PDFException.Create("Data is too large.");
                }
                int iCount0 = (int)count0;
                int iCount1 = (int)count1;
                byte[] docData = new byte[count0 + count1];
                SafeUtils.Marshal_Copy(StaticMath.Offset(data, index0), docData, 0, iCount0);
                SafeUtils.Marshal_Copy(StaticMath.Offset(data, index1), docData, iCount0, iCount1);
                return docData;
            }

            /// <summary>
            /// PKCS#12 signing with a null digest OID, leaving the choice to PdfPKCS7.
            /// </summary>
            public void Sign(Stream inStream, string inPassword)
            {
                Sign(inStream, inPassword, null);
            }

            /// <summary>
            /// Loads a PKCS#12 store from the stream with BouncyCastle and prepares Pkcs for
            /// signing; inPassword must not be null, since ToCharArray is called on it. The first
            /// alias holding a key entry supplies the private key. Its certificate chain supplies
            /// the certificates, or failing that the first chain found under a non-key alias, and
            /// certs[0] is taken as the signer for SignerName.
            /// </summary>
            public void Sign(Stream inStream, string inPassword, string digestAlgorithmOid)
            {
                WebAlvetor.Org.BouncyCastle.Pkcs.Pkcs12Store p12store = new WebAlvetor.Org.BouncyCastle.Pkcs.Pkcs12Store(inStream, inPassword.ToCharArray());
                string alias = null;
                // Leaves alias as the first key entry, or null when the store has none.
                foreach (string entryAlias in p12store.Aliases)
                {
                    alias = entryAlias;
                    if (p12store.IsKeyEntry(alias))
                        break;
                    else
                        alias = null;
                }
                if (alias == null)
                    throw PDFException.Create("The key entry was not found in pfx file.");

                WebAlvetor.Org.BouncyCastle.Crypto.AsymmetricKeyParameter key = p12store.GetKey(alias).Key;
                WebAlvetor.Org.BouncyCastle.Pkcs.X509CertificateEntry[] chain = p12store.GetCertificateChain(alias);
                if (chain == null)
                {
                    // not a regular PKCS12 file so attempt to find it the BC alternate way...
                    foreach (string aliasOther in p12store.Aliases)
                    {
                        alias = aliasOther;
                        if (!p12store.IsKeyEntry(alias))
                        {
                            chain = p12store.GetCertificateChain(alias);
                            if (chain != null)
                                break;
                        }
                    }
                }

                if (chain == null)
                    throw PDFException.Create("Certificate was not found in pfx file.");

                // Converts the store entries to BouncyCastle certificates, keeping their chain
                // order for PdfPKCS7.
                WebAlvetor.Org.BouncyCastle.X509.X509Certificate[] certs = new WebAlvetor.Org.BouncyCastle.X509.X509Certificate[chain.Length];
                for (int k = 0; k < chain.Length; ++k)
                    certs[k] = chain[k].Certificate;

                Pkcs = new PdfPKCS7(key, certs, digestAlgorithmOid);
                SignerName = PdfPKCS7.GetSignerName(certs[0]);
                SigningTime = DateTime.Now;
                // Forces EncodedCmsLength to be recomputed for the new key.
                _encodedCmsLength = 0;
            }

            public void Sign(X509Certificate2 cert, bool silent)
            {
                Sign(cert, silent, null, null);
            }

            /// <summary>
            /// Prepares a CmsSigner over a certificate whose private key the platform can reach.
            /// IncludeOption defaults to WholeChain, so the CMS embeds the chain that
            /// GuessMaximumCmsLength sizes for. A null oid keeps CmsSigner's default digest.
            /// </summary>
            public void Sign(X509Certificate2 cert, bool silent, Oid oid, X509IncludeOption? option)
            {
                if (!cert.HasPrivateKey)
                    throw PDFException.Create("Certificate does not have a private key.");
                Silent = silent;
                Signer = new CmsSigner(cert);
                Signer.IncludeOption = option.HasValue ? option.Value : X509IncludeOption.WholeChain;
                if (oid != null)
                    Signer.DigestAlgorithm = oid;

                // SubjectName.RawData is the DER subject; BouncyCastle parses it so the CN can be
                // looked up by OID. Only the first CN is used, and a subject without one gives an
                // empty SignerName.
                using (System.IO.MemoryStream memStream = new System.IO.MemoryStream(cert.SubjectName.RawData))
                {
                    Asn1InputStream istream = new WebAlvetor.Org.BouncyCastle.Asn1.Asn1InputStream(memStream);
                    X509Name subject = new WebAlvetor.Org.BouncyCastle.Asn1.X509.X509Name((Asn1Sequence)istream.ReadObject());

                    int i = subject.GetOids().IndexOf(WebAlvetor.Org.BouncyCastle.Asn1.X509.X509Name.CN);
                    SignerName = (i >= 0 ? subject.GetValues()[i] as string : null) ?? "";
                }

                SigningTime = DateTime.Now;
                // The signing time becomes a signed attribute, so the signature itself covers it.
                Signer.SignedAttributes.Add(new Pkcs9SigningTime(SigningTime));
                _encodedCmsLength = 0;
            }

            /// <summary>
            /// Sets up PAdES signing through ABCCMSSigner, passing the password along with a flag
            /// saying whether one was given. After this, IsPAdES is true and both the CMS and its
            /// size come from ABCCMSSigner. A timestamp URL set before this call is kept. Otherwise
            /// one is read from the certificate only when the compliance level requires a
            /// timestamp, and if none is found the call throws.
            /// </summary>
            public void Sign(X509Certificate2 cert, System.Security.SecureString passwd, Oid oid, Signature.Compliance sigCompliance) 
            {
                if (!cert.HasPrivateKey)
                    throw PDFException.Create("Certificate does not have a private key.");

                ABCCMSSigner = new ABCCMSSigner(cert, passwd, passwd != null, oid, sigCompliance);
                
                SignerName = ABCCMSSigner.GetSignerName();
                SigningTime = System.DateTime.Now;

                // if we need to get TSAUrl out of cert itself
                if (this.TimestampServiceUrl == null)
                {
                    // PAdES require a timestamp (by means of its sigTime Quote: "where the sigTime field is either that defined or omitted for use with timestamps" (B-LTA 4.4.3 (k) and (l)
                    // and scope of sigTime (-> timestampTimestamp) B-T 6.1.1.1 (e)

                    if (ABCCMSSigner.TimestampIsRequired()) 
                    {
                        this.TimestampServiceUrl = ABCCMSSigner.GetSigningCertTSAUri();
                        if (TimestampServiceUrl == null)
                            throw new PDFException("TimestampServiceUrl was not supplied and could not be retrived from certificate.");
                    }
                }
            }

            /// <summary>
            /// Prepares a PAdES B-LTA pass over an existing signature: contents is that signature's
            /// value and tsaUri the timestamp authority. It replaces any ABCCMSSigner set earlier,
            /// so IsPAdES becomes true. An empty contents or a null URL throws.
            /// </summary>
            public void AddLongTermValidation(string contents, System.Uri tsaUri)
            {
                if (string.IsNullOrEmpty(contents))
                    throw PDFException.Create("Attempt to timestamp an unsigned signature.");
                if(tsaUri == null)
                    throw PDFException.Create("Cannot add long term validation without a URL for a timestamping authority ");

                // B-LT and B-LTA level signatures are based on a previously signed (B-T or B-B)
                // signature
                ABCCMSSigner = new ABCCMSSigner(tsaUri, Signature.Compliance.PAdES_B_LTA, contents);
            }
        
        #endregion
        }

        /// <summary>
        /// Entry points that produce a signed document: each runs SignedDigest.GetData and hands
        /// out its native buffer as a file, stream or byte array.
        /// </summary>
        public static class Signer
        {
            /// <summary>
            /// True when FindPrivateKey returns a positive value; MakeSignatureDict uses that value
            /// as the ID of the field to sign.
            /// </summary>
            public static bool NeedsSigning(ISignatureDoc doc)
            {
                X509.PrivateKey key;
                int sigCount = doc.FindPrivateKey(out key);
                return (sigCount > 0);
            }

            public static void Save(ISignatureDoc doc, string path)
            {
                // FileMode.Create truncates an existing file; the using block closes the stream
                // even if signing throws.
                using (FileStream stream = FileUtils.CreateFileStream(path, FileMode.Create, FileAccess.Write))
                {
                    Save(doc, stream);
                }
            }

            public static void Save(ISignatureDoc doc, Stream stream)
            {
                var signedDigest = new SignedDigest();
                try
                {
                    // Passes false for the size limit, because this path writes straight from
                    // native memory and never builds one managed array of the whole document.
                    signedDigest.GetData(doc, false);
                    FileUtils.WriteDataToStream(stream, signedDigest.DocData.P, signedDigest.DocLength);
                }
                finally
                {
                    // Frees the native buffer whether or not writing succeeded.
                    signedDigest.DocData.Delete();
                }
            }

            public static byte[] GetData(ISignatureDoc doc)
            {
                var signedDigest = new SignedDigest();
                try
                {
                    // The bytes are copied into one managed array, so the size limit is applied.
                    signedDigest.GetData(doc, true);
                    byte[] bytes = new byte[signedDigest.DocLength];
                    SafeUtils.Marshal_Copy(signedDigest.DocData.P, bytes, 0, bytes.Length);
                    return bytes;
                }
                finally
                {
                    signedDigest.DocData.Delete();
                }
            }

            /// <summary>
            /// On success, ownership of the native buffer passes to the returned MemStream and it
            /// is not freed here; it is freed only when creating the stream failed.
            /// </summary>
            public static Stream GetStream(ISignatureDoc doc)
            {
                MemStream stream = null;
                var signedDigest = new SignedDigest();
                try
                {
                    signedDigest.GetData(doc, true);
                    stream = new MemStream(signedDigest.DocData, signedDigest.DocLength);
                }
                finally
                {
                    if (stream == null)
                        signedDigest.DocData.Delete();
                }
                return stream;
            }

            /// <summary>
            /// Holds the serialized signed document as native memory (DocData) and its length, both
            /// filled by GetData; the caller releases DocData with Delete.
            /// </summary>
            [StructLayout(LayoutKind.Auto)]
            struct SignedDigest
            {
                public NMem DocData;
                public long DocLength;

                // Gets the document containing exactly one signature field that
                //  covers the whole document. The resulting document will not
                //  contain a signature.
                public void GetData(X509.ISignatureDoc doc, bool applyClrLimit)
                {
                    PrivateKey key;
                    // sigID here is the object ID of the signature value dictionary returned by
                    // MakeSignatureDict, not the field ID.
                    int sigID = MakeSignatureDict(doc, out key);

                    const string kByteRangePlaceHolder = "ABCstub";

                    // /ByteRange is first written as a 64-character name, "ABCstub" followed by
                    // random digits, so its space can be found in the serialized bytes and
                    // overwritten once the offsets are known.
                    string byteRangePlaceHolder = kByteRangePlaceHolder + FillerString(64 - kByteRangePlaceHolder.Length);
                    doc.SetInfo(sigID, "/ByteRange:Name", byteRangePlaceHolder);
                    bool hasTimestampTime = key.TimestampServiceUrl != null;

                    // The /Contents filler is a run of random digits whose length reserves the
                    // signature space: the worst-case timestamp size when a timestamp will be
                    // requested, otherwise the CMS estimate.
                    string sigFiller = FillerString(hasTimestampTime ? key.WorstCaseTimeStampLength : key.EncodedCmsLength);
                    int[] theIDList = new int[] { sigID };
                    try
                    {
                        // Written as hex text without line breaks, so the serialized /Contents is
                        // one unbroken token whose bytes ConvertTextToDataInternal below can
                        // reproduce exactly. GetDataInternal then serializes the whole document
                        // with the filler in place.
                        doc.SetInfo(sigID, "/Contents:Text[Hex*NoBreak*NoRandom]", sigFiller);
                        DocData = doc.GetDataInternal(theIDList, out DocLength);
                    }
                    finally
                    {
                        // Resets the NoRandom attribute on /Contents after serialization, whether
                        // or not serialization succeeded.
                        doc.SetInfo(sigID, "/Contents:Attr[NoRandom]", "0");
                    }

                    // Checked only now, because the document length is known only after
                    // serialization.
                    if (applyClrLimit && Utilities.ExceedsClrLimit(DocLength))
                    {
                        throw PDFException.Create("Data is too large.");
                    }

                    // The placeholder plus one byte, because the region rewritten below starts one
                    // byte before the placeholder text.
                    int byteRangePlaceHolderLength = byteRangePlaceHolder.Length + 1;
                    // Reproduces the serialized form of the filler with the same hex, no-break and
                    // no-random options, so it can be found in the buffer.
                    byte[] sigFillerBytes = doc.ConvertTextToDataInternal(sigID, theIDList[0], sigFiller, true, true, true);

                    // Both searches return the first position whose first 64 bytes match, which is
                    // why the placeholder and filler are random digits: an earlier accidental
                    // match would shift every offset. The -1 steps back to the byte before the
                    // placeholder text.
                    long byteRangePlaceHolderPos = IndexOf(DocData.P, DocLength, byteRangePlaceHolder, 64) - 1;
                    long index0 = IndexOf(DocData.P, DocLength, sigFillerBytes, 64);
                    int index0Length = sigFillerBytes.Length;
                    long index1 = index0 + index0Length;
                    // ByteRange covers everything except the /Contents token: bytes 0 to index0,
                    // then from the token's end to the end of the document. E.g. DocLength 20000,
                    // index0 1200 and an 8002-byte token give index1 9202 and "[ 0 1200 9202 10798
                    // ]".
                    string byteRangeContent = string.Format(NumberFormatInfo.InvariantInfo, "[ 0 {0} {1} {2} ]", index0, index1, DocLength - index1);
                    // Space padding keeps every later byte at its offset, so the ranges just
                    // computed stay correct after the patch.
                    CopyToData(byteRangeContent.PadRight(byteRangePlaceHolderLength, ' '), DocData.P, byteRangePlaceHolderPos);

                    byte[] encodedCmsBytes;
                    // The signed data is read from the buffer after the /ByteRange patch, so the
                    // offsets themselves are covered.
                    if (key.IsDocumentTimestamp)
                    {
                        byte[] docData = key.GetDocumentData(DocData.P, 0, index0, index1, DocLength - index1);
                        // A document timestamp has no signature of its own here: the covered bytes
                        // are hashed with SHA-256 and the digest goes to the timestamp service
                        // below.
                        var hashFun = System.Security.Cryptography.SHA256.Create();
                        encodedCmsBytes = hashFun.ComputeHash(docData); // documentTimeStamp encodes a hash
                    }
                    else
                    {
                        encodedCmsBytes = key.GetEncodedCms(DocData.P, 0, index0, index1, DocLength - index1);
                    }

                    // The timestamp service is called only if the untimestamped blob already fits
                    // as hex with its two brackets; otherwise the check below throws without any
                    // network call.
                    if (2 * encodedCmsBytes.Length + 2 <= index0Length)
                    {
                        Uri tsaUrl = key.TimestampServiceUrl;
                        if (tsaUrl != null)
                        {
                            try
                            {
                                if (key.IsDocumentTimestamp)
                                {
                                    TimeStampCryptography tsc = new TimeStampCryptography(tsaUrl);
                                    // "2.16.840.1.101.3.4.2.1" is the standard object identifier
                                    // of SHA-256, matching the hash computed above.
                                    encodedCmsBytes = tsc.TimeStampDocumentDigest(encodedCmsBytes, "2.16.840.1.101.3.4.2.1");
                                }
                                else
                                {
                                    TimeStampCryptography tsc = new TimeStampCryptography(tsaUrl);
                                    // For an ordinary signature the service gets the CMS, and its
                                    // returned bytes replace encodedCmsBytes, so the size check
                                    // below applies to them.
                                    encodedCmsBytes = tsc.TimeStampCmsSignature(encodedCmsBytes);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any failure, including a network error, is rethrown as a
                                // PDFException that names the service URL and keeps the original
                                // as the inner exception.
                                throw PDFException.Create("Error occurred while timestamping PDF using service located at '" + tsaUrl.ToString() + "'.\r\n" + ex.Message, ex);
                            }
                        }
                    }
                    
                    // Each byte takes two hex digits, plus '<' and '>'; e.g. a 4000-byte blob
                    // needs 8002 bytes, so a token of 8001 bytes throws.
                    if (2 * encodedCmsBytes.Length + 2 > index0Length)
                    {
                        throw PDFException.Create("Allocated /Contents buffer is not big enough to hold signed message. Try increasing SignatureSizeMultiplier.");
                    }

                    // Receives the blob's bytes as characters, one per byte, for the object update
                    // below; positions past the blob stay '\0'.
                    char[] cmsCopy = new char[index0Length];
                    // Writes the blob as hex over the filler in the native buffer, padded with '0'
                    // digits to the token's exact length so no later byte moves.
                    long end = CopyHexString(DocData.P, index0, encodedCmsBytes, index0Length, cmsCopy);

                    // Copies the patched values into the document objects so the in-memory
                    // dictionary matches the bytes just written.
                    doc.SetInfo(sigID, "/ByteRange", byteRangeContent);
                    doc.SetInfo(sigID, "/Contents:Text[Hex*NoBreak*Byte]", new string(cmsCopy));
                }

                /// <summary>
                /// Adds PAdES long-term validation data to the catalog: a /DSS dictionary listing
                /// certificates, plus OCSP responses or else CRLs, each stored as a stream object
                /// and also listed under a /VRI entry keyed by SigDigestForVRIKey. Nothing is added
                /// when that key is empty. key.ABCCMSSigner must be set; MakeSignatureDict calls
                /// this only when IsPAdES.
                /// </summary>
                static void MakeDSSandVRIDicts(ISignatureDoc doc, X509.PrivateKey key)
                {
                    string vriPreHashedKey = key.ABCCMSSigner.SigDigestForVRIKey;
                    if (string.IsNullOrEmpty(vriPreHashedKey)) return;

                    //Create Dss with root
                    doc.SetInfo(doc.Root, "Version", "/2.0");
                    doc.SetInfo(doc.Root, "/DSS*/Type", "/DSS");

                    //Create Certs array and each stream object
                    if (key.ABCCMSSigner.Certificates.Length > 0)
                    {
                        foreach (WebAlvetor.Org.BouncyCastle.X509.X509Certificate cert in key.ABCCMSSigner.Certificates)
                        {
                            // Each certificate becomes its own stream object, referenced twice:
                            // appended to /DSS/Certs and to this signature's VRI Cert array.
                            int certIndex = doc.AddStreamObject(cert.GetEncoded());
                            doc.SetInfo(doc.Root, "/DSS*/Certs[]:Ref", certIndex); // puts a ref in the append array
                            doc.SetInfo(doc.Root, "/DSS*/VRI/" + vriPreHashedKey + "/Cert*[]:Ref", certIndex);
                        }
                    }

                    //Create OCSPs array and each stream object
                    List<byte[]> respEncodeds = key.ABCCMSSigner.GetOcspResp();
                    // OCSP responses are stored and referenced in the same way as the certificates
                    // above.
                    if (respEncodeds.Count > 0)
                    {
                        foreach (byte[] respEncoded in respEncodeds)
                        {
                            int ocspindex = doc.AddStreamObject(respEncoded);
                            doc.SetInfo(doc.Root, "/DSS*/OCSPs[]:Ref", ocspindex);
                            doc.SetInfo(doc.Root, "/DSS*/VRI/" + vriPreHashedKey + "/OCSP*[]:Ref", ocspindex);
                        }
                    }
                    else
                    {
                        //Create CRLs array and each stream object
                        //If ocsp response returned successfully, the crl will be skipped.
                        List<byte[]> crlEncodeds = key.ABCCMSSigner.GetOnlineCRL();
                        if (crlEncodeds.Count > 0 )
                        {
                            foreach(byte[] crlEncoded in crlEncodeds)
                            {
                                int crlindex = doc.AddStreamObject(crlEncoded);
                                doc.SetInfo(doc.Root, "/DSS*/CRLs[]:Ref", crlindex);
                                doc.SetInfo(doc.Root, "/DSS*/VRI/" + vriPreHashedKey + "/CRL*[]:Ref", crlindex);
                            }
                        }
                    }
                }


                /// <summary>
                /// Prepares the signature value dictionary of the field returned by FindPrivateKey
                /// and returns its object ID. PAdES keys get /Type, an ETSI subfilter and /SigFlags
                /// 3; for B-LT, B-LTA and document timestamps they also get the DSS data. Missing
                /// /Filter and /SubFilter values are then filled with defaults.
                /// </summary>
                static int MakeSignatureDict(ISignatureDoc doc, out PrivateKey key)
                {
                    string need = doc.GetInfo(doc.Root, "/AcroForm*/NeedAppearances*");
                    // Only the exact value "true" is removed; any other value is left as it is.
                    if (need == "true") doc.SetInfo(doc.Root, "/AcroForm*/NeedAppearances:Del", "");

                    int sigID = doc.FindPrivateKey(out key);
                    bool force = false;
                    int valueID = doc.GetInfoInt(sigID, "/V:Ref");
                    // Zero means /V is not an indirect reference. Any inline value is then moved
                    // into a new object and referenced, giving GetData an object ID to set keys
                    // on.
                    if (valueID == 0)
                    {
                        string value = doc.GetInfo(sigID, "/V");
                        // Anything shorter than "<<>>" or not starting with "<<" is treated as not
                        // a dictionary and replaced by an empty one; force then makes sure /Filter
                        // is written below.
                        if (value.Length < 4 || !value.StartsWith("<<", StringComparison.Ordinal))
                        {
                            force = true;
                            value = "<<>>";
                        }
                        valueID = doc.AddObject(value);
                        doc.SetInfo(sigID, "/V:Ref", valueID);
                    }

                    if(key.IsPAdES)
                    {
                        // Note: 'Type' in the signature dict determines the type of signature .
                        //       A 'DocTimeStap' is in effect a document timestamp while a 'Sig' is signature 
                        //       which OPTIONALLY can be timestamped.
                        if (key.IsDocumentTimestamp)
                        {
                            doc.SetInfo(valueID, "/Type", "/DocTimeStamp");
                            doc.SetInfo(valueID, "/SubFilter:Name", "ETSI.RFC3161");
                        }
                        else
                        {
                            doc.SetInfo(valueID, "/Type", "/Sig");
                            doc.SetInfo(valueID, "/Prop_Build", string.Format("<</App <</Name ({0} {1} {2} {3})>> >>", NSettings.Licensee, "ABCpdf", Enum.GetName(typeof(LicenseType), NSettings.LicenseType), NSettings.Version)); // this is not normative however it fits well for 90% of PDF clients to show the identity of the signing app
                            doc.SetInfo(valueID, "/SubFilter:Name", "ETSI.CAdES.detached");
                        }
                        // Value 3 sets both flag bits the PDF standard defines for SigFlags:
                        // signatures exist, and the file should be changed only by appending.
                        doc.SetInfo(doc.Root, "/AcroForm*/SigFlags", "3");// ok to do once per save 

                        if (key.ABCCMSSigner.Compliance == Signature.Compliance.PAdES_B_LT || key.ABCCMSSigner.Compliance == Signature.Compliance.PAdES_B_LTA || key.IsDocumentTimestamp)
                        {
                            MakeDSSandVRIDicts(doc, key); // ETSI.EN-319_142    ETSI.102-778
                        }
                    }

                    // force is true only when /V was replaced above; otherwise an existing /Filter
                    // is kept.
                    if (force || doc.GetInfo(valueID, "/Filter*:Name").Length == 0)
                    {
                        doc.SetInfo(valueID, "/Filter:Name", "Adobe.PPKLite");
                    }

                    // Any filter starting with "Adobe.PPK", including the default just written,
                    // gets adbe.pkcs7.detached when it has no /SubFilter; an ETSI subfilter set
                    // above is kept.
                    if (doc.GetInfo(valueID, "/Filter*:Name").StartsWith("Adobe.PPK"))
                    {
                        string sub = doc.GetInfo(valueID, "/SubFilter*:Name");
                        if (sub.Length == 0)
                        {
                            // NB. use of "detached" implies that messageDigest attrinute is encded in CMS itself
                            //     "adbe.pkcs7.sha" implies there is no digest in the CMS and it must be provided
                            //     via SignerInfo (see pdf-12_ref-1.7.pdf pg 340 tbl 8.20.1
                            doc.SetInfo(valueID, "/SubFilter:Name", "adbe.pkcs7.detached");
                        }                            
                    }

                    return valueID;
                }

                /// <summary>
                /// Finds the first position n at which the first compareLen bytes of the native
                /// buffer match seq, comparing each byte with a character code; returns -1 if there
                /// is none. compareLen is capped at seq's length, and a non-positive value returns
                /// -1. The scan stops at len - seq.Length, so all of seq must fit even though only
                /// compareLen characters are compared.
                /// </summary>
                static long IndexOf(IntPtr data, long len, string seq, int compareLen)
                {
                    if (compareLen > seq.Length)
                    {
                        compareLen = seq.Length;
                    }
                    if (compareLen <= 0)
                    {
                        return -1;
                    }
                    // offset is measured from the current base pointer and kept as an int because
                    // Marshal_ReadByte takes an int offset; n is the absolute position.
                    int offset = 0;
                    for (long n = 0; n <= len - seq.Length; n++)
                    {
                        int match = 0;
                        while (SafeUtils.Marshal_ReadByte(data, offset + match) == seq[match])
                        {
                            if (++match >= compareLen) return n;
                        }
                        // Before offset + match could pass int.MaxValue, the base pointer moves
                        // forward by offset and offset restarts at 0, so buffers over 2 GB can be
                        // scanned while n keeps counting from the start.
                        if (++offset > int.MaxValue - compareLen)
                        {
                            data = StaticMath.Offset(data, offset);
                            offset = 0;
                        }
                    }
                    return -1;
                }

                /// <summary>
                /// The same search for a byte sequence, used to find the serialized /Contents
                /// filler.
                /// </summary>
                static long IndexOf(IntPtr data, long len, byte[] seq, int compareLen)
                {
                    if (compareLen > seq.Length)
                    {
                        compareLen = seq.Length;
                    }
                    if (compareLen <= 0)
                    {
                        return -1;
                    }
                    int offset = 0;
                    for (long n = 0; n <= len - seq.Length; n++)
                    {
                        int match = 0;
                        while (SafeUtils.Marshal_ReadByte(data, offset + match) == seq[match])
                        {
                            if (++match >= compareLen) return n;
                        }
                        if (++offset > int.MaxValue - compareLen)
                        {
                            data = StaticMath.Offset(data, offset);
                            offset = 0;
                        }
                    }
                    return -1;
                }
                /// <summary>
                /// Writes each character's low byte at index; the only caller passes digits,
                /// brackets and spaces, so one byte per character is exact.
                /// </summary>
                static void CopyToData(string s, IntPtr data, long index)
                {
                    data = StaticMath.Offset(data, index);
                    for (int n = 0; n < s.Length; n++)
                    {
                        SafeUtils.Marshal_WriteByte(data, n, (byte)s[n]);
                    }
                }

                /// <summary>
                /// Returns length random decimal digits, each taken from a nonzero random byte
                /// modulo 10; a length of zero gives an empty string.
                /// </summary>
                static string FillerString(int length)
                {
                    // This function attempts to produce "true" random numbers.
                    // It immensely reduces the chance of the signature containing
                    // a format string that will conflict with the CMS.
                    // eg. "%1$s%1$s%1$s"

                    byte[] values = new byte[length];
                    using (var rng = new RNGCryptoServiceProvider())
                    {
                        rng.GetNonZeroBytes(values);
                    }
                    char[] chars = new char[length];
                    for (int n = 0; n < length; n++)
                    {
                        chars[n] = (char)(values[n] % 10 + '0');
                    }
                    return new string(chars);
                }

                // returns index after ending >
                static long CopyHexString(IntPtr dest, long index, byte[] src, int padSrcToLength, char[] outString)
                {
                    // Writes "<", two uppercase hex digits per src byte, '0' padding and ">" from
                    // index, filling exactly padSrcToLength bytes when the blob fits. E.g. src
                    // {0x3F} with padSrcToLength 6 writes "<3F00>": paddings = 6 - 2 - 2 = 2, and
                    // with index 100 the result is 106. outString, if given, receives each src
                    // byte as a character.
                    dest = StaticMath.Offset(dest, index);
                    SafeUtils.Marshal_WriteByte(dest, (byte)'<');
                    int n, s = 1;
                    for (n = 0; n < src.Length; n++)
                    {
                        uint byteToWrite = (uint)src[n] >> 4;
                        SafeUtils.Marshal_WriteByte(dest, s, (byte)(byteToWrite < 10 ? byteToWrite + '0' : byteToWrite - 10 + 'A'));
                        byteToWrite = (uint)src[n] & 0x0f;
                        SafeUtils.Marshal_WriteByte(dest, s + 1, (byte)(byteToWrite < 10 ? byteToWrite + '0' : byteToWrite - 10 + 'A'));
                        if (outString != null) outString[n] = (char)src[n];
                        s += 2;
                    }
                    int paddings = padSrcToLength - src.Length * 2 - 2;
                    for (int p = 0; p < paddings; p++)
                    {
                        SafeUtils.Marshal_WriteByte(dest, s, (byte)'0');
                        s++;
                    }
                    SafeUtils.Marshal_WriteByte(dest, s, (byte)'>');
                    return index + s + 1;
                }
            }
        }


        public sealed partial class Verifier
        {
            #region Classes
            public partial class SignatureInfo
            {
                /// <summary>
                /// Set by Initialise from the first signer's signed attributes: the legacy and v2
                /// ESS signing-certificate attributes and the PKCS#9 signing-time attribute.
                /// </summary>
                public bool HasESSSigningCert;
                public bool HasESSSigningCertv2;
                public bool HasPkccs9SigningTime;
                /// <summary>
                /// True when the CMS itself carries certificates; needs Cms, which Initialise sets.
                /// </summary>
                public bool HasSignedDataCertificates
                {
                    get { return this.Cms.Certificates.Count > 0; }
                }
                public bool ContentIsPKCS7Data
                {
                    get;
                    private set;
                }
                public bool HasSignedMessageDigest
                {
                    get;
                    private set;
                }
                public bool HasCommitmentTypeIndication
                {
                    get;
                    private set;
                }

                /// <summary>
                /// Set by the Verifier's CheckEncoding when the subfilter is ETSI.CAdES.detached.
                /// </summary>
                public bool IsCAdESDetached;
                /// <summary>
                /// Set by CreateCms when the signature dictionary has a non-empty /Cert array; B-B
                /// compliance requires it to be false.
                /// </summary>
                public bool HasSignDictCertsKey;
                

                /// <summary>
                /// Set by Initialise when the first signer has the unsigned signature-timestamp
                /// attribute.
                /// </summary>
                public bool HasSignatureTimestamp;
                public bool HasDocumentTimestamp;

                public bool HasTrustedTimeForValidationData;

                /// <summary>
                /// Filled by Verifier.GetDigestAlgorithm and read by CheckESSSigningCertAttr, so
                /// GetDigestAlgorithm must run before IsCompliantTo is asked about a PAdES level.
                /// </summary>
                public Oid digestAlgorthmOid;

                public int sigID;
                public DateTime signingTime;

                /// <summary>
                /// Requires exactly one usable ESS signing-certificate attribute: v1 counts only
                /// with one of the two SHA-1 OIDs, v2 always counts, and the XOR rejects having
                /// both. E.g. SHA-256 with only v1 gives false ^ false = false; SHA-1 with v1 and
                /// v2 gives true ^ true = false.
                /// </summary>
                bool CheckESSSigningCertAttr()
                {
                    bool correctOidType = digestAlgorthmOid.Value == "1.3.14.3.2.26" || digestAlgorthmOid.Value == "1.2.840.113549.1.1.5"; // default == sha1

                    return (correctOidType && HasESSSigningCert) ^ HasESSSigningCertv2;
                }

                public bool HasValidSigDictSigningDate()
                {
                    // The date claimed in the signature dictionary must have been set and must lie
                    // before the current local time.
                    return sigDictClaimedSigningTime != DateTime.MinValue && sigDictClaimedSigningTime < DateTime.Now;
                }

                /// <summary>
                /// Ensures that a document timestamp OR a signature timestamp exists - not both
                /// </summary>
                public bool SignatureHasTrustedTime()
                {
                    return HasSignatureTimestamp ^ HasDocumentTimestamp;
                }

                /// <summary>
                /// None always passes, each PAdES level is checked by its own method, and an
                /// unknown level fails.
                /// </summary>
                public bool IsCompliantTo(Signature.Compliance complianceLevel)
                {
                    switch (complianceLevel)
                    {
                        case Objects.Signature.Compliance.None:
                            return true;
                        case Objects.Signature.Compliance.PAdES_B_B:
                            return IsPAdES_B_B();
                        case Objects.Signature.Compliance.PAdES_B_T:
                            return IsPAdES_B_T();
                        case Objects.Signature.Compliance.PAdES_B_LT:
                            return IsPAdES_B_LT();
                        case Objects.Signature.Compliance.PAdES_B_LTA:
                            return IsPAdES_B_LTA();
                        default:
                            return false;
                    }
                }

                /// <summary>
                /// Every condition must hold; the &amp;= chain evaluates them all rather than
                /// stopping at the first failure.
                /// </summary>
                bool IsPAdES_B_B()
                {
                    bool ret = true;
                    ret &= HasSignedDataCertificates; // no relation with signed attribute
                    ret &= ContentIsPKCS7Data;        // no relation with signed attribute but that doesn't stop iTextSharp using it
                    ret &= HasSignedMessageDigest;
                    ret &= CheckESSSigningCertAttr(); // doesn't stop iTextSharp using it
                    ret &= HasValidSigDictSigningDate(); // not relevant to signed atrribute. it's from sig dict
                    ret &= !HasPkccs9SigningTime; // B-B level sig's cms shall not have the signing-time attribute present, see PAdES-1 27.5
                    ret &= IsCAdESDetached;
                    ret &= !HasSignDictCertsKey; // signedData.certificates needed instead
                    return ret;
                }

                /// <summary>
                /// B-T adds to B-B the need for exactly one trusted time, from either a signature
                /// timestamp or a document timestamp.
                /// </summary>
                bool IsPAdES_B_T()
                {
                    bool pass = IsPAdES_B_B();
                    pass &= SignatureHasTrustedTime();
                    return pass;
                }

                /// <summary>
                /// /DSS dict is known to exist at this point
                /// </summary>
                bool IsPAdES_B_LT()
                {
                    // The result is the B-T check. Each /DSS certificate stream is also loaded as
                    // an X509Certificate2, so an entry that does not parse as a certificate throws
                    // here.
                    bool pass = IsPAdES_B_T();
                    int certCount = _doc.GetInfoInt(_doc.Root, "/DSS*/Certs*:Count");
                    if (certCount > 0)
                    {
                        X509Certificate2Collection certList = new X509Certificate2Collection();
                        for (int loop = 0; loop < certCount; loop++)
                        {
                            int n = _doc.GetInfoInt(_doc.Root, "/DSS*/Certs*[" + loop.ToString() + "]");
                            certList.Add(new X509Certificate2(_doc.GetStreamObjectData(n)));
                        }
                    }
                    return pass;
                }

                public Oid DigestAlgorithm
                {
                    // Reads only the first signer, so Cms must be set and must hold at least one
                    // signer.
                    get { return Cms.SignerInfos[0].DigestAlgorithm; }
                }

                public SignedCms Cms
                {
                    get;
                    private set;
                }

                /// <summary>
                /// MinValue means no claimed date was set, which HasValidSigDictSigningDate treats
                /// as missing.
                /// </summary>
                public DateTime sigDictClaimedSigningTime = DateTime.MinValue;
                public string subFilter = "";
                /// <summary>
                /// Set by SanityCheckSignature and never cleared there; exposed through
                /// Verifier.IsUnsecure.
                /// </summary>
                public bool isUnsecure;
                /// <summary>
                /// Whether the CMS is detached from the signed bytes, as decided by CheckEncoding;
                /// CreateCms passes it to SignedCms.
                /// </summary>
                public bool isDetached;
                private X509.ISignatureDoc _doc;

                /// <summary>
                /// Takes the decoded CMS and scans only its first signer, setting the flags above
                /// from the OIDs of its signed and unsigned attributes. Unknown OIDs are ignored,
                /// and any exception during the scan is rethrown as a PDFException.
                /// </summary>
                public void Initialise(ISignatureDoc doc, SignedCms cms)
                {
                    Cms = cms;
                    _doc = doc; 
                    try
                    {
                        // i.e. pkcsv#7 => outer signature occures only once
                        if (Cms.SignerInfos.Count > 0)
                        {
                            var theSignerNames = Cms.SignerInfos[0].SignedAttributes;
                            CryptographicAttributeObjectEnumerator myEnum = theSignerNames.GetEnumerator();

                            while (myEnum.MoveNext())
                            {
                                string oidName = myEnum.Current.Oid.Value;
                                switch (oidName)
                                {
                                    case "1.2.840.113549.1.9.3":// pkcs9-contentType IsAlwaysSigned
                                        AsnEncodedDataEnumerator contentTypeData = myEnum.Current.Values.GetEnumerator();
                                        while (contentTypeData.MoveNext())
                                        {
                                            // The platform decodes content-type values as
                                            // Pkcs9ContentType; ContentIsPKCS7Data becomes true
                                            // when any value is the PKCS#7 data type
                                            // "1.2.840.113549.1.7.1".
                                            Pkcs9ContentType objDate = (Pkcs9ContentType)contentTypeData.Current;
                                            if (objDate.ContentType.Value == "1.2.840.113549.1.7.1")
                                                ContentIsPKCS7Data = true;
                                        }
                                        break;
                                    case "1.2.840.113549.1.9.16.2.12":// IsAlwaysSigned ESS - legacy type
                                        HasESSSigningCert = true;
                                        break;
                                    case "1.2.840.113549.1.9.16.2.47":// IsAlwaysSigned newer type
                                        HasESSSigningCertv2 = true;
                                        break;
                                    case "1.2.840.113549.1.9.4":// IsAlwaysSigned
                                        HasSignedMessageDigest = true;
                                        break;
                                    case "1.2.840.113549.1.9.5"://pkcs-9-signingtime
                                        HasPkccs9SigningTime = true;
                                        break;
                                }
                            }
                            // extra checks - PAdES ETSI 102-733 (pades.ps)
                            CryptographicAttributeObjectEnumerator enumUnsigned = Cms.SignerInfos[0].UnsignedAttributes.GetEnumerator();
                            while (enumUnsigned.MoveNext())
                            {
                                string oidName = enumUnsigned.Current.Oid.Value;
                                switch (oidName)
                                {
                                    case "1.2.840.113549.1.9.16.2.14": //"id-aa-signatureTimeStampToken":  timestamp
                                        HasSignatureTimestamp = true;
                                        break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw PDFException.Transcode("Failed to process CMS: ", null, ex);
                    }
                }
            }
            #endregion

            /// <summary>
            /// Holds all per-signature state; the m* properties below read and write its fields, so
            /// it must exist before any of them is set.
            /// </summary>
            SignatureInfo mSigInfo;
            public SignatureInfo GetSignatureInfo() { return mSigInfo; }

            ISignatureDoc mDoc { get; set; }
            int mSignatureID { get; set; }
            string mSubFilter { get { return mSigInfo.subFilter; } set { mSigInfo.subFilter = value; } }            
            DateTime mSigningTime { get { return mSigInfo.signingTime; } set { mSigInfo.signingTime = value; } }
            /// <summary>
            /// Setting mCms also runs Initialise, so assigning the CMS parses its attributes into
            /// mSigInfo.
            /// </summary>
            SignedCms mCms { get { return mSigInfo.Cms; } set { mSigInfo.Initialise(mDoc, value); } }

            bool mUnsecure { get { return mSigInfo.isUnsecure; } set { mSigInfo.isUnsecure = value; } }
            bool mDetached { get { return mSigInfo.isDetached; } set { mSigInfo.isDetached = value; } }

            /// <summary>
            /// The order matters: mSubFilter and mSigningTime write into mSigInfo, and
            /// CheckEncoding reads mSubFilter. An empty, null or unknown subfilter makes the
            /// constructor throw.
            /// </summary>
            public Verifier(X509.ISignatureDoc inDoc, int inSignatureID, string inSubFilter, DateTime inSigningTime)
            {
                mDoc = inDoc;
                mSigInfo = new SignatureInfo();
                mSignatureID = inSignatureID;
                mSubFilter = inSubFilter;
                mSigningTime = inSigningTime;
                mDetached = CheckEncoding();
            }

            /// <summary>
            /// Builds and caches the CMS that the other checks need, then verifies that the message
            /// digest matches the covered bytes and that the signature value is correct;
            /// CheckSignature(true) checks only the signature, not the certificates. A failure in
            /// those two checks returns false, while CreateCms errors escape as PDFExceptions.
            /// </summary>
            public bool CheckDocument()
            {
                SignedCms cms = CreateCms();
                try
                {
                    cms.CheckHash();
                    cms.CheckSignature(true);

                    return true;
                }
                catch { }
                return false;
            }

            /// <summary>
            /// True when any chain element, from leaf to root, has a hash string (from
            /// GetCertHashString) that appears in the user's list.
            /// </summary>
            static bool IsChainHasTrustAnchor(X509Chain chain, List<string> trustAnchorHashes)
            {
                X509ChainElementEnumerator enumerator = chain.ChainElements.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    X509ChainElement element = enumerator.Current;
                    // both iTextSharpOption4Tests_RTM_v10.pdf and iTextSharpOption5Tests_RTM_v10.pdf didn't contain issuing ca... within the PKCS#7
                    // so, the issueing ca had to exist within elements. this requires that the user provide the CA in prefs since Uri fetch no longer provides it in Windows
                    if (trustAnchorHashes.Contains(element.Certificate.GetCertHashString()))
                        return true;
                }
                return false;
            }

            /// <summary>
            /// With Ignore, a successful platform chain build counts for nothing and the user's
            /// trust anchors decide; with Embrace, a successful build is accepted at once.
            /// </summary>
            enum WindowsCertStoreResultPolicy { Ignore, Embrace }
            /// <summary>
            /// Builds the chain as of the signing time, without revocation checks, using the given
            /// certificates as extra intermediates. Under Embrace a successful build returns true.
            /// Otherwise any status other than UntrustedRoot fails, and the chain must then contain
            /// a certificate the user supplied. E.g. a chain ending in a root missing from the
            /// machine store reports only UntrustedRoot and passes if the user supplied that root.
            /// </summary>
            bool ValidateCertificatePath(X509Certificate2 signerCert, X509Certificate2Collection store, WindowsCertStoreResultPolicy wcsrp)
            {
                X509Chain chain = new X509Chain();
                chain.ChainPolicy.VerificationTime = mSigningTime;
                // minimise implementation time by not checking revocation
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck; // BR
                chain.ChainPolicy.ExtraStore.AddRange(store); // BR

                bool hasCert = chain.Build(signerCert);
                if (wcsrp == WindowsCertStoreResultPolicy.Embrace && hasCert)
                {
                    return true;
                }
                foreach (X509ChainStatus status in chain.ChainStatus)
                {
                    if ((status.Status & ~X509ChainStatusFlags.UntrustedRoot) != 0)
                    {
                        return false;
                    }
                }
                return IsChainHasTrustAnchor(chain, mDoc.CertificatesFromUser.CertificateHashes);
            }

            /// <summary>
            /// Every signer's certificate must validate against the CMS certificate bag; an empty
            /// signer list returns true.
            /// </summary>
            bool ValidateCertificatePath(SignedCms cms, WindowsCertStoreResultPolicy wcsrp)
            {
                SignerInfoEnumerator myEnum = cms.SignerInfos.GetEnumerator();
                while (myEnum.MoveNext())
                {
                    SignerInfo signerInfo = myEnum.Current;
                    if (!ValidateCertificatePath(signerInfo.Certificate, cms.Certificates, wcsrp))
                    {
                        return false;
                    }
                }
                return true;
            }

            static bool IsCertificateValidWhen(X509Certificate2 cert, DateTime time)
            {
                // Both bounds are inclusive, compared with the NotBefore and NotAfter values the
                // platform returns.
                return time.CompareTo(cert.NotBefore) >= 0 && time.CompareTo(cert.NotAfter) <= 0;
            }

            [Serializable]
            public sealed class NoTrustAnchorsException : Exception
            {
                public NoTrustAnchorsException() : base("No certificates given for validation.")
                {}
            }

            /// <summary>
            /// Accepts the signature if any certificate from the document chains, under Ignore, to
            /// a certificate the user supplied; the user's certificates act as both extra store and
            /// anchors. No user certificates while the document has some throws
            /// NoTrustAnchorsException, and no document certificates gives false.
            /// </summary>
            bool ValidateCertificateSimpleMatching(X509Certificate2Collection certsFromDoc)
            {
                if (mDoc.CertificatesFromUser.Certificates.Count == 0 && certsFromDoc.Count > 0)
                    throw new NoTrustAnchorsException();

                X509Certificate2Enumerator myEnum = certsFromDoc.GetEnumerator();
                while (myEnum.MoveNext()) // signature could have multiple certificates. if one is trusted then accept the signature
                {
                    X509Certificate2 docCert = myEnum.Current;
                    if (ValidateCertificatePath(docCert, mDoc.CertificatesFromUser.Certificates, WindowsCertStoreResultPolicy.Ignore))
                        return true;
                }
                return false;
            }

            /// <summary>
            /// entireChainTrust true validates every signer's chain and accepts platform trust;
            /// false only looks for a chain to user-supplied certificates. CheckDocument must run
            /// first. NoTrustAnchorsException reaches the caller, and any other exception gives
            /// false.
            /// </summary>
            public bool CheckSignature(bool entireChainTrust)
            {
                if (mCms == null)
                    throw PDFException.Create("CheckDocument has not been called.");

                try
                {
                    if (entireChainTrust)
                    {
                        return ValidateCertificatePath(mCms, WindowsCertStoreResultPolicy.Embrace);
                    }
                    else
                    {
                        return ValidateCertificateSimpleMatching(mCms.Certificates);
                    }
                }
                catch (NoTrustAnchorsException)
                {
                    throw;
                }
                catch { }
                return false;
            }

            /// <summary>
            /// Every certificate carried in the CMS, not just the signer's, must be within its
            /// validity period at the signing time given to the constructor; an empty collection
            /// passes.
            /// </summary>
            public bool CheckSignatureTimeValidity()
            {
                if (mCms == null)
                    throw PDFException.Create("CheckDocument has not been called.");

                X509Certificate2Enumerator myEnum = mCms.Certificates.GetEnumerator();
                while (myEnum.MoveNext())
                {
                    X509Certificate2 cert = myEnum.Current;
                    if (!IsCertificateValidWhen(cert, mSigningTime))
                        return false;
                }
                return true;
            }

            /// <summary>
            /// Reads the four /ByteRange numbers and copies those two file regions into one array.
            /// getting_data stays true until the numbers are read, so CreateCms reports a failure
            /// there as a missing signature; later failures count as an invalid signature.
            /// </summary>
            byte[] GetDocumentData(ref bool getting_data)
            {
                getting_data = true;
                if (mDoc.GetInfoInt(mSignatureID, "/V*/ByteRange:Count") < 4)
                {
                    throw PDFException.Create("Invalid Byterange key.");
                }

                long index0 = mDoc.GetInfoInt64(mSignatureID, "/V*/ByteRange[0]*:Num");
                long count0 = mDoc.GetInfoInt64(mSignatureID, "/V*/ByteRange[1]*:Num");
                long index1 = mDoc.GetInfoInt64(mSignatureID, "/V*/ByteRange[2]*:Num");
                long count1 = mDoc.GetInfoInt64(mSignatureID, "/V*/ByteRange[3]*:Num");

                getting_data = false;

                if (index0 < 0 || index1 < 0 || count0 < 0 || count1 < 0)
                {
                    throw PDFException.Create("Invalid ByteRange.");
                }
                if (Utilities.ExceedsClrLimit(count0, count1))
                {
                    throw PDFException.Create("ByteRange is too large.");
                }
                // Runs before the data is read and may mark the signature unsecure without
                // throwing.
                SanityCheckSignature(index0, count0, index1, count1);
                int iCount0 = (int)count0;
                int iCount1 = (int)count1;
                // A zero pointer from the document is treated as an invalid range.
                IntPtr data0 = mDoc.GetUnderlyingStreamData(index0, iCount0);
                if (data0 == IntPtr.Zero)
                {
                    throw PDFException.Create("Invalid ByteRange.");
                }
                IntPtr data1 = mDoc.GetUnderlyingStreamData(index1, iCount1);
                if (data1 == IntPtr.Zero)
                {
                    throw PDFException.Create("Invalid ByteRange.");
                }
                byte[] docData = new byte[iCount0 + iCount1];
                SafeUtils.Marshal_Copy(data0, docData, 0, iCount0);
                SafeUtils.Marshal_Copy(data1, docData, iCount0, iCount1);
                return docData;
            }

            #region Properties

            public bool IsUnsecure
            {
                get { return mUnsecure; }
            }
            #endregion

            #region Methods
            /// <summary>
            /// Returns the digest algorithm of the first signer that has one, storing it in
            /// mSigInfo for the compliance checks, or null when no signer has one. CheckDocument
            /// must run first.
            /// </summary>
            public Oid GetDigestAlgorithm()
            {
                if (mCms == null)
                    throw PDFException.Create("CheckDocument has not been called.");

                SignerInfoEnumerator myEnum = mCms.SignerInfos.GetEnumerator();
                while (myEnum.MoveNext())
                {
                    SignerInfo signerInfo = myEnum.Current;
                    if (signerInfo.DigestAlgorithm != null)
                    {
                        return mSigInfo.digestAlgorthmOid = signerInfo.DigestAlgorithm;
                    }
                }
                return null;
            }

            /// <summary>
            /// Marks the signature unsecure, without throwing, when the ranges do not enclose a
            /// single gap holding only the signature. The flag is set when the lower range start is
            /// beyond byte 5. Otherwise the gap may hold only optional PDF whitespace, then '&lt;',
            /// then letters, digits or characters at or below space, then '&gt;', then only
            /// whitespace or NUL. E.g. gap "&lt;3081AB00&gt;" passes and "&lt;30&gt;/X" fails. A
            /// zero or negative gap throws.
            /// </summary>
            void SanityCheckSignature(long offset1, long length1, long offset2, long length2)
            {
                // We make some sanity checks to make sure the signature dictionary is sequential,
                // and there is no fishy business going on.

                if (!mUnsecure && Math.Min(offset1, offset2) > 5)
                {
                    mUnsecure = true;
                }
                if (!mUnsecure)
                {
                    long checkIndex;
                    long checkCount;
                    // The gap runs from the end of whichever range comes first to the start of the
                    // other; e.g. ranges starting at 0 and 9202 with the first 1200 long give
                    // checkIndex 1200 and checkCount 8002.
                    if (offset1 < offset2)
                    {
                        checkIndex = offset1 + length1;
                        checkCount = offset2 - checkIndex;
                    }
                    else
                    {
                        checkIndex = offset2 + length2;
                        checkCount = offset1 - checkIndex;
                    }
                    if (Utilities.ExceedsClrLimit(checkCount))
                    {
                        throw PDFException.Create("Signature is too large.");
                    }
                    if (checkCount <= 0)
                    {
                        throw PDFException.Create("Overlapping ByteRange.");
                    }
                    int iCheckCount = (int)checkCount;
                    IntPtr checkData = mDoc.GetUnderlyingStreamData(checkIndex, iCheckCount);
                    if (checkData == IntPtr.Zero)
                    {
                        throw PDFException.Create("Invalid ByteRange.");
                    }
                    bool foundBracket = false;
                    for (int n = 0; n < iCheckCount; n++)
                    {
                        char check = (char)SafeUtils.Marshal_ReadByte(checkData, n);
                        if (!Utilities.IsPdfWhiteSpace(check))
                        {
                            if (check != '<')
                            {
                                mUnsecure = true;
                                break;
                            }
                            for (n++; n < iCheckCount; n++)
                            {
                                check = (char)SafeUtils.Marshal_ReadByte(checkData, n);
                                if (!char.IsLetterOrDigit(check) && check > ' ')
                                {
                                    if (check != '>')
                                    {
                                        mUnsecure = true;
                                        break;
                                    }
                                    foundBracket = true;
                                    while (++n < iCheckCount)
                                    {
                                        check = (char)SafeUtils.Marshal_ReadByte(checkData, n);
                                        if (!Utilities.IsPdfWhiteSpace(check) && check != '\0')
                                        {
                                            mUnsecure = true;
                                            break;
                                        }
                                    }
                                    break;
                                }
                            }
                            break;
                        }
                    }
                    // A gap without a closing '>' is marked unsecure as well.
                    if (!foundBracket)
                    {
                        mUnsecure = true;
                    }
                }
            }

            /// <summary>
            /// Builds and caches the CMS: the covered bytes become its content, /Contents is
            /// decoded into it, and for adbe.x509.rsa_sha1 the /Cert entries are added as
            /// certificates. Later calls return the cached CMS. Every failure becomes a
            /// PDFException: one raised while getting_data is true reads "Field contains no
            /// signature", other PDFExceptions read "Signature is invalid." followed by their
            /// message, and any other exception gives plain "Signature is invalid.".
            /// </summary>
            SignedCms CreateCms()
            {
                if (mCms != null) return mCms;

        	    SignedCms cms;
                bool getting_data = false;
                
                try
                {
                    var documentInfo = new ContentInfo(GetDocumentData(ref getting_data));
                    cms = new SignedCms(documentInfo, mDetached);

        		    string value = mDoc.GetInfo(mSignatureID, "/V*/Contents");
                    if (value.Length == 0)
                    {
                        // Set so the empty-Contents error is reported as a missing signature
                        // rather than an invalid one.
                        getting_data = true;
                        throw PDFException.Create("Contents key of the signature dictionary is empty.");
                    }
                    cms.Decode(GetBinaryDataFromPdfString(value));
                    int certCount = mDoc.GetInfoInt(mSignatureID, "/V*/Cert:Count");
                    mSigInfo.HasSignDictCertsKey = certCount > 0;

                    if (mSubFilter == "adbe.x509.rsa_sha1")
                    {
                        for (int n = 0; n < certCount; n++)
                        {
                            string value_cert = mDoc.GetInfo(mSignatureID, "/V*/Cert[" + n.ToString(CultureInfo.InvariantCulture) + "]");
                            byte[] data_cert = GetBinaryDataFromPdfString(value_cert);
                            cms.Certificates.Add(new X509Certificate2(data_cert));
                        }
                    }
                }
                catch (Exception ex)
                {
                    string problem = "Signature is invalid.";
                    PDFException pdfException = ex as PDFException;
                    if (pdfException != null)
                    {
                        problem = (getting_data ? "Field contains no signature. " : problem + " ") + ex.Message;
                    }
                    throw PDFException.Create(problem, ex);
                }
                // Assigning through mCms also runs Initialise on the decoded CMS.
                mCms = cms;
                return mCms;
            }

            /// <summary>
            /// Returns whether the CMS is detached from the signed bytes: true for the detached and
            /// rsa_sha1 subfilters, false for adbe.pkcs7.sha1. The CAdES subfilter is also recorded
            /// in mSigInfo. An empty or null subfilter, or any other value, throws.
            /// </summary>
            bool CheckEncoding()
            {
                switch (mSubFilter)
                {
                    case "adbe.pkcs7.detached":
                        return true;
                    case "adbe.pkcs7.sha1":
                        return false;
                    case "adbe.x509.rsa_sha1":
                        return true;
                    case "ETSI.CAdES.detached":
                        mSigInfo.IsCAdESDetached = true;
                        return true;
                    case "":
                    case null:
                        throw PDFException.Create("Field contains no signature because no encoding is provided.");
                    default:
                        throw PDFException.Create(string.Format("Unable to validate signature because \"{0}\" is not a recognized type of encoding.", mSubFilter));
                }
            }


            #endregion
        }

        public interface ISignatureDoc
        {
            CertificateCache CertificatesFromUser { get; }
            int Root { get; }
            int AddObject(string obj);
            string GetInfo(int id, string type);
            int GetInfoInt(int id, string type);
            long GetInfoInt64(int id, string type);
            void SetInfo(int id, string type, string info);
            void SetInfo(int id, string type, int info);
            NMem GetDataInternal(int[] remapIdList, out long outLen);
            byte[] ConvertTextToDataInternal(int id, int remapId, string s, bool hex, bool noBreak, bool noRandom);
            byte[] ConvertTextToDataInternal(int id, int remapId, byte[] s, bool hex, bool noBreak, bool noRandom);
            /// <summary>
            /// A zero pointer is treated by callers as an invalid ByteRange.
            /// </summary>
            IntPtr GetUnderlyingStreamData(long offset, int len);
            /// <summary>
            /// Returns the ID of the field to sign; Signer.NeedsSigning treats a positive value as
            /// meaning a field is waiting.
            /// </summary>
            int FindPrivateKey(out X509.PrivateKey outKey);
            int AddStreamObject(byte[] data);
            byte[] GetStreamObjectData(int id);
        }
    }
}
