/*
 * Signs a PDF signature field and verifies existing signatures, with helpers that convert between
 * PDF string syntax and raw bytes. PrivateKey loads a key and its certificate chain from a PKCS#12
 * stream and builds a PdfPKCS7 signer. Signer.Save writes the document with random placeholders in
 * the signature dictionary and patches the real ByteRange into the written bytes. It then hashes
 * everything outside the Contents placeholder and puts the signature in its place. Verifier
 * decodes the stored Contents and ByteRange, feeds the covered bytes to PdfPKCS7 and checks the
 * signer chain against the document's certificate store. PrivateKey.Sign must run before
 * Signer.Save, because Save sizes its Contents placeholder from the signature that Sign encoded.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using org.bouncycastle.cms;
using org.bouncycastle.x509;
using org.bouncycastle.asn1;

using org.bouncycastle.crypto;
using org.bouncycastle.pkcs;
using WebAlvetor.ABCpdf6.Internal;

namespace WebAlvetor.ABCpdf6
{
	/// <summary>
	/// PDF certificates
	/// </summary>
    /// <exclude/>
    internal class X509
	{
        #region Internals

        /// <summary>
        /// Decodes a PDF string token into bytes. A token wrapped in &lt; &gt; is read as hex;
        /// anything else is read as a literal whose first and last characters, normally the
        /// parentheses, are dropped.
        /// </summary>
        static internal byte[] GetBinaryDataFromPdfString(string pdfString)
        {
            MemoryStream data = new MemoryStream();
            // SPEC p60 matching parentheses ( ) can appear and allow line feeds
            // text is delimited by < and >. It's a hex representation of binary data
            if (pdfString.Length >= 2 && pdfString[0] == '<' && pdfString[pdfString.Length - 1] == '>')
            {
                for (int index = 1; index < pdfString.Length - 1; index++) // note we skip first and last characters
                {
                    if (char.IsWhiteSpace(pdfString, index)) continue;
                    char c = pdfString[index];
                    // Maps 0-9, A-F and a-f to 0–15. Any other character gives 16 or more, since a
                    // negative difference wraps when cast to uint, and is skipped.
                    uint high = (c >= '0' && c <= '9') ? (uint)(c - '0') : (uint)((c >= 'A' && c <= 'F') ? c - 'A' + 10 : c - 'a' + 10);
                    if (high >= 16) continue;
                    int next = index + 1;
                    while (next < pdfString.Length - 1 && char.IsWhiteSpace(pdfString, next)) next++;
                    // An odd final digit is paired with an implied 0, so <4A5> decodes to 0x4A,
                    // 0x50. Whitespace between the two digits of a pair is skipped.
                    char d1 = next == pdfString.Length - 1 ? '0' : pdfString[next];
                    uint low = (d1 >= '0' && d1 <= '9') ? (uint)(d1 - '0') : (uint)((d1 >= 'A' && d1 <= 'F') ? d1 - 'A' + 10 : d1 - 'a' + 10);
                    if (low >= 16) continue;
                    // Moving index onto the low digit just used makes the loop increment land on
                    // the next pair.
                    index = next;
                    data.WriteByte((byte)((low) + 16 * (high)));
                }
            }
            else
            {
                // this will be a literal string delimited by ()
                // string is: (blahblah)
                // SPEC p56 \r alone is an end-of-line character, but PDFReference.pdf implies
                // there should be a check of \r\n as well. Per the PDFReference manual
                // the end-of-line character at the end of the string shouldn't be included.
                for (int index = 1; index < pdfString.Length - 1; index++) // note we skip first and last characters
                {
                    if (pdfString[index] == '\\')
                    {
                        // A backslash followed by CR LF is a line continuation and adds no bytes.
                        if (index < pdfString.Length - 2 && pdfString[index + 1] == (char)'\r' && pdfString[index + 2] == (char)'\n')
                        {
                            index += 2;
                            continue;
                        }
                        char c = pdfString[index + 1];
                        switch (c)
                        {
                            case ')':
                                data.WriteByte((byte)')');
                                index++;
                                break;
                            case '(':
                                data.WriteByte((byte)'(');
                                index++;
                                break;
                            case '\\':
                                data.WriteByte((byte)'\\');
                                index++;
                                break;
                            case 'n':
                                data.WriteByte((byte)'\n');
                                index++;
                                break;
                            case 'r':
                                data.WriteByte((byte)'\r');
                                index++;
                                break;
                            case 't':
                                data.WriteByte((byte)'\t');
                                index++;
                                break;
                            case 'b':
                                data.WriteByte((byte)'\x0008');
                                index++;
                                break;
                            case 'f':
                                data.WriteByte((byte)'\f');
                                index++;
                                break;
                            // An unrecognized escape drops only the backslash. Because index is
                            // not advanced, the next character is then written as an ordinary
                            // byte, so \q yields q.
                            default:
                                // Only the three-digit octal form is decoded; \101 gives 64*1 +
                                // 8*0 + 1 = 65.
                                if (index < pdfString.Length - 3 && char.IsDigit(pdfString, index + 1) && char.IsDigit(pdfString, index + 2) && char.IsDigit(pdfString, index + 3))
                                {
                                    // 3 digit octal character code here.
                                    data.WriteByte((byte)(64 * byte.Parse(pdfString.Substring(index + 1, 1))
                                        + 8 * byte.Parse(pdfString.Substring(index + 2, 1))
                                        + byte.Parse(pdfString.Substring(index + 3, 1))));
                                    index += 3;
                                    break;
                                }
                                else
                                {
                                    // not a recognized backslash encoding - ignore
                                    break;
                                }

                        }
                    }
                    else
                    {
                        data.WriteByte((byte)pdfString[index]);
                    }
                }
            }
            return data.ToArray();
        }
        /// <summary>
        /// Returns the first index at which the first bytesToCompare characters of substring match
        /// array, comparing each byte with the character code. bytesToCompare is capped at the
        /// substring length, and a value of 0 or less returns -1. Only start positions below
        /// array.Length - substring.Length are tried.
        /// </summary>
        static internal int FindSubArray(byte[] array, string substring, int bytesToCompare) // in byte array, return index of substring
        {
            if (bytesToCompare > substring.Length) bytesToCompare = substring.Length;
            if (bytesToCompare <= 0) return -1;
            for (int index = 0; index < array.Length - substring.Length; index++)
            {
                for (int subindex = 0; array[index + subindex] == substring[subindex]; subindex++)
                {
                    if (subindex == bytesToCompare - 1) return index;
                }
            }
            return -1;
        }
        static internal int FindSubArray(byte[] array, byte[] subarray, int bytesToCompare) // in byte array, return index of substring
        {
            if (bytesToCompare > subarray.Length) bytesToCompare = subarray.Length;
            if (bytesToCompare <= 0) return -1;
            for (int index = 0; index < array.Length - subarray.Length; index++)
            {
                for (int subindex = 0; array[index + subindex] == subarray[subindex]; subindex++)
                {
                    if (subindex == bytesToCompare - 1) return index;
                }
            }
            return -1;
        }
        /// <summary>
        /// Writes the low byte of each character into data from index onward, overwriting in place;
        /// data must have room for s.Length bytes there.
        /// </summary>
        static internal void CopyString2Array(string s, byte[] data, int index)
        {
            for (int n = 0; n < s.Length; n++) data[index + n] = (byte)s[n];
        }
        /// <summary>
        /// Writes '&lt;', then two uppercase hex digits for each byte, then '&gt;'. For example,
        /// {0x0A, 0xFF} becomes &lt;0AFF&gt;, and n bytes always produce 2n+2 output bytes.
        /// </summary>
        static internal void WriteHexString(Stream stream, byte[] contents)
        {
            stream.WriteByte((byte)'<');
            for (int n = 0; n < contents.Length; n++)
            {
                string res = contents[n].ToString("X2");
                stream.WriteByte((byte)res[0]);
                stream.WriteByte((byte)res[1]);
            }
            stream.WriteByte((byte)'>');
        }
        /// <summary>
        /// Returns length decimal digits, each the remainder of a random nonzero byte divided by
        /// 10. Save uses these strings as placeholders and then searches for them in the written
        /// document.
        /// </summary>
        static internal string RandomString(int length)
        {
            StringBuilder sb = new StringBuilder(length);
            byte[] b = new byte[length];
            RNGCryptoServiceProvider rngServiceProvider = new RNGCryptoServiceProvider();
            rngServiceProvider.GetNonZeroBytes(b);
            for (int i = 0; i < length; i++) sb.Append((b[i] % 10).ToString());
            return sb.ToString();
        }

        #endregion

        #region Classes

        /// <summary>
        /// Holds what Signer.Save needs: a PdfPKCS7 signer built from the key and chain, the
        /// signing time, and an encoded signature whose length sizes the Contents placeholder.
        /// </summary>
        public class PrivateKey 
		{
			public string												PfxFileKey;
			public System.DateTime										SigningTime;	
			public string												SignerName;	
			internal PdfPKCS7											PKCS;
            public byte[]                                               PKCSSigningTime;
            public bool               OK;
            public bool Sign(System.IO.Stream inStream, string inFileKey)
			{
                PfxFileKey = inFileKey;
                PKCS12Store pkcs12 = new PKCS12Store(inStream, PfxFileKey.ToCharArray());
                string alias = null;
                System.Collections.IEnumerator e = pkcs12.aliases();
                while (e.MoveNext())
                {
                    alias = (string)e.Current;
                    // Stops at the first alias that holds a private key. If none does, alias is
                    // left at the last alias enumerated, or null when the store has no aliases.
                    if (pkcs12.isKeyEntry(alias)) break; // break when we find the key entry
                }
                org.bouncycastle.crypto.AsymmetricKeyParameter pk = pkcs12.getKey(alias).getKey();
                org.bouncycastle.pkcs.X509CertificateEntry[] chain = pkcs12.getCertificateChain(alias);
                org.bouncycastle.x509.X509Certificate[] certificates = new org.bouncycastle.x509.X509Certificate[chain.Length];
                for (int i = 0; i < chain.Length; ++i)
                {
                    certificates[i] = chain[i].getCertificate();
                }
                PKCS = new PdfPKCS7(pk, certificates);
                SigningTime = DateTime.Now;
                // This first encoding is made before any document bytes are hashed. Save uses only
                // its length, then replaces it with an encoding made after hashing.
                PKCSSigningTime = PKCS.GetEncoded(SigningTime);
                // certificates[0], the first entry of the stored chain, supplies the signer name.
                SignerName = PdfPKCS7.GetSignerName(certificates[0]);
                return true;
			}
		}
        public class Signer
        {
            /// <summary>
            /// True when any form field is a Signature with a PrivateKey, which is the field Save
            /// looks for to sign.
            /// </summary>
            static public bool NeedsSigning(Doc theDoc)
            {
                foreach (WebAlvetor.ABCpdf6.Objects.Field field in theDoc.Form.Fields)
                {
                    if (field is WebAlvetor.ABCpdf6.Objects.Signature && ((WebAlvetor.ABCpdf6.Objects.Signature)field).PrivateKey != null) return true;
                }
                return false;
            }
            /// <summary>
            /// FileMode.Create replaces any existing file at thePath.
            /// </summary>
            static public void Save(Doc theDoc, string thePath)
            {
                // SPEC p615 NeedAppearances should be false if SigFlags uses SignaturesExist

                using (FileStream stm = new FileStream(thePath, System.IO.FileMode.Create))
                {
                    Save(theDoc, stm);
                }

            }
            /// <summary>
            /// The returned stream stays open for the caller; if saving fails, the stream is closed
            /// before the exception is rethrown.
            /// </summary>
            static public MemoryStream GetMemoryStream(Doc theDoc)
            {
                MemoryStream stm = new MemoryStream();
                try
                {
                    X509.Signer.Save(theDoc, stm);
                }
                catch
                {
                    stm.Close();
                    throw;
                }
                return stm;
            }
            static public byte[] GetData(Doc theDoc)
            {
                using (MemoryStream stm = GetMemoryStream(theDoc))
                {
                    return stm.ToArray();
                }
            }
            /// <summary>
            /// Requires a Signature field with a PrivateKey whose Sign has already run; the first
            /// such field in Form.Fields is the one signed.
            /// </summary>
            static public void Save(Doc theDoc, Stream theStm)
            {
                theDoc.SetInfo(theDoc.Root, "/AcroForm*/NeedAppearances", "false");
                WebAlvetor.ABCpdf6.Objects.Signature signature = null;
                foreach (WebAlvetor.ABCpdf6.Objects.Field field in theDoc.Form.Fields)
                {
                    if (field is WebAlvetor.ABCpdf6.Objects.Signature && ((WebAlvetor.ABCpdf6.Objects.Signature)field).PrivateKey != null)
                    {
                        signature = (WebAlvetor.ABCpdf6.Objects.Signature)field;
                        break;
                    }
                }

                // A 64-character name made of a fixed prefix plus random digits. FindSubArray
                // later matches it on all 64 characters.
                string byteRangePlaceHolder = "ABCstub" + X509.RandomString(64 - "ABCstub".Length);
                // Same length as the earlier encoded signature, so the space reserved for Contents
                // is sized from that signature.
                string contentsPlaceHolder = X509.RandomString(signature.PrivateKey.PKCSSigningTime.Length);
                int index = int.Parse(theDoc.GetInfo(signature.ID, "/V:Ref"));
                theDoc.SetInfo(index, "/ByteRange:Name", byteRangePlaceHolder);
                theDoc.SetInfo(index, "/Contents:Text[Hex*NoBreak]", contentsPlaceHolder);
                // Writing the document after the placeholders are set puts them at fixed offsets.
                // The rest of the method patches those offsets without changing the file length.
                byte[] data = theDoc.GetDataInternal(); // must get data after applying placeholders

                int totalLength = data.Length;
                // The name is written with a leading slash, so the replacement text may take 65
                // bytes starting one byte earlier; that is why byteRangeIndex subtracts 1.
                int byteRangePlaceHolderLength = byteRangePlaceHolder.Length + 1; // the extra byte is the leading slash of the name

                // The placeholder goes through the document's own text-to-data conversion for this
                // object. The resulting bytes, not the raw digits, are what is searched for and
                // replaced.
                byte[] contentsPlaceHolderArray = theDoc.ConvertTextToDataInternal(index, contentsPlaceHolder, true, true);
                int contentsPlaceHolderLength = contentsPlaceHolderArray.Length;
                
                int byteRangeIndex = FindSubArray(data, byteRangePlaceHolder, 64) - 1;
                int contentsIndex = FindSubArray(data, contentsPlaceHolderArray, 64); 
                int afterContentsIndex = contentsIndex + contentsPlaceHolderLength;

                // we now have the content's beginning and end, and the save-file's total length
                // generate the binary array (initially using placeholders)
                string byteRangeString = String.Format("[ 0 {0} {1} {2} ]", contentsIndex, afterContentsIndex, totalLength - afterContentsIndex);
                // Example: a Contents placeholder at offset 1000 spanning 2000 bytes in a
                // 5000-byte file gives "[ 0 1000 3000 2000 ]". Padding with spaces to the
                // placeholder length keeps every later offset valid.
                byteRangeString = byteRangeString.PadRight(byteRangePlaceHolderLength, ' ');
                // The ByteRange is patched before hashing because it lies inside the hashed bytes.
                CopyString2Array(byteRangeString, data, byteRangeIndex);

                // now get the hash of the binary file minus the contents of the file
                signature.PrivateKey.PKCS.Update(data, 0, contentsIndex);
                signature.PrivateKey.PKCS.Update(data, afterContentsIndex, totalLength - afterContentsIndex);
                signature.PrivateKey.PKCSSigningTime = signature.PrivateKey.PKCS.GetEncoded(signature.SigningTime);
                // Writes the prefix, then the hex-encoded signature where the placeholder was,
                // then the suffix.
                theStm.Write(data, 0, contentsIndex);
                WriteHexString(theStm, signature.PrivateKey.PKCSSigningTime);
                theStm.Write(data, afterContentsIndex, totalLength - afterContentsIndex);
            }
        }
		public class Verifier
		{
            /// <summary>
            /// outModified is true when the PKCS#7 signature does not match the covered bytes.
            /// outCertified is true when the embedded chain leads to a certificate in the
            /// document's store at the signing UTC time.
            /// </summary>
            static internal void Verify(WebAlvetor.ABCpdf6.Objects.Signature inSig, out bool outModified, out bool outCertified)
            {
                // get the certificate
                Doc theDoc = inSig.Doc;
                if (theDoc == null)
                    throw PDFException.Create("Signature is not inside a document.");
                string str = theDoc.GetInfo(inSig.ID, "/V/Contents");
                if (str.Length == 0) throw PDFException.Create("Contents key of the signature dictionary is empty.");
                // ByteRange must hold at least four numbers: the offset and length of the part
                // before Contents, then the offset and length of the part after it.
                if (theDoc.GetInfoInt(inSig.ID, "/V/ByteRange:Count") < 4) throw PDFException.Create("Invalid Byterange key.");
                int sid = inSig.ID;
                int int1 = theDoc.GetInfoInt(sid, "/V/ByteRange[0]");
                int int2 = theDoc.GetInfoInt(sid, "/V/ByteRange[1]");
                int int3 = theDoc.GetInfoInt(sid, "/V/ByteRange[2]");
                int int4 = theDoc.GetInfoInt(sid, "/V/ByteRange[3]");
                byte[] contents = X509.GetBinaryDataFromPdfString(str);
                PdfPKCS7 pkcs;
                // For this subfilter the certificates are stored separately in the Cert array.
                // Each entry is a PDF string that is decoded to bytes and passed to PdfPKCS7
                // together with the signature.
                if (inSig.SubFilter == "adbe.x509.rsa_sha1")
                {
                    ArrayList arrayList = new ArrayList();
                    for (int i = 0; i < theDoc.GetInfoInt(sid, "/V/Cert:Count"); ++i)
                    {
                        string info = theDoc.GetInfo(sid, "/V/Cert[" + i.ToString() + "]");
                        byte[] certTmp = X509.GetBinaryDataFromPdfString(info);
                        arrayList.Add(certTmp);
                    }
                    pkcs = new PdfPKCS7(contents, arrayList);
                }
                else
                {
                    pkcs = new PdfPKCS7(contents);
                }
               
                byte[] data = null;
                
                    // Each range is read from the underlying file data; a null result leaves that
                    // range out of the hash.
                    data = theDoc.GetUnderlyingStreamData(int1, int2);
                    if (data != null) pkcs.Update(data, 0, int2);
                    data = theDoc.GetUnderlyingStreamData(int3, int4);
                    if (data != null) pkcs.Update(data, 0, int4);

                outModified = !pkcs.Verify();
                org.bouncycastle.x509.X509Certificate[] certs = pkcs.Certificates;
                outCertified = inSig.Doc.mCertificateStore.VerifyCertificates(certs, inSig.SigningUtcTime);
            }
		}

        #endregion
	}
}
