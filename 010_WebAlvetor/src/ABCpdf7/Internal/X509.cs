/*
 * Reads, creates and checks X.509 signatures in PDF documents. Signing stores random placeholder
 * ByteRange and Contents values through ISignatureDoc and serializes the document. It then finds
 * those placeholders in the bytes, writes the real byte range over one, and fills the other with a
 * detached PKCS#7 signature from PrivateKey. Verification rebuilds the signed bytes from ByteRange
 * and decodes Contents, trying PdfPKCS7 first and SignedCms second. GetBinaryDataFromPdfString
 * turns every PDF string value read here (Contents, Cert entries) into bytes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Globalization;

using org.bouncycastle.pkcs;
using org.bouncycastle.asn1;
using org.bouncycastle.asn1.x509;


namespace WebAlvetor.ABCpdf7.Internal
{
	internal static class X509
	{

		/// <summary>
		/// Document operations that Signer and Verifier rely on; FindPrivateKey returns the
		/// signature field object number (greater than zero when one is found) and hands out the
		/// key that will sign it.
		/// </summary>
		public interface ISignatureDoc
		{
			CertificateStore CertificateStore { get; }
			int Root { get; }
			int AddObject(string obj);
			string GetInfo(int id, string type);
			int GetInfoInt(int id, string type);
			void SetInfo(int id, string type, string info);
			void SetInfo(int id, string type, int info);
			byte[] GetDataInternal();
			byte[] ConvertTextToDataInternal(int id, string s, bool hex, bool noBreak);
			byte[] ConvertTextToDataInternal(int id, byte[] s, bool hex, bool noBreak);
			byte[] GetUnderlyingStreamData(int inOffset, int inLength);
			int FindPrivateKey(out PrivateKey outKey);
		}

		/// <summary>
		/// For "adbe.x509.rsa_sha1" the certificates come from the /Cert array, and the sequence
		/// reads them one by one as it is enumerated. For any other subfilter, Contents is decoded
		/// as CMS and the embedded certificates are returned. outCount is set before enumeration;
		/// an empty Contents gives zero and an empty array.
		/// </summary>
		public static IEnumerable<byte[]> GetCertificates(Doc inDoc, int theSigID, string inSubFilter, out int outCount)
		{
			int certCount;
			if (inSubFilter == "adbe.x509.rsa_sha1")
			{
				//get cert array
				certCount = inDoc.GetInfoInt(theSigID, "/V*/Cert:Count");
				outCount = certCount;
				return GetCertificates_rsa_sha1(inDoc, theSigID, certCount);
			}
			else
			{
				//get contents
				string contents = inDoc.GetInfo(theSigID, "/V*/Contents");
				if (contents.Length > 0)
				{
					SignedCms pkcs = new SignedCms();
					// SignedCms.Decode throws on malformed data, so a damaged Contents value makes
					// this method throw, not return an empty result.
					pkcs.Decode(GetBinaryDataFromPdfString(contents));
					outCount = pkcs.Certificates.Count;
					X509Certificate2Collection list = pkcs.Certificates;
					return GetCertificatesFromContents(list);
				}
				outCount = 0;
				return new byte[0][];
			}
		}

		static IEnumerable<byte[]> GetCertificates_rsa_sha1(Doc inDoc, int theSigID, int inCount)
		{
			for (int i = 0; i < inCount; i++)
			{
				string cert = inDoc.GetInfo(theSigID, "/V*/Cert[" + i.ToString() + "]");
				byte[] certBytes = GetBinaryDataFromPdfString(cert);
				yield return certBytes;
			}
		}

		static IEnumerable<byte[]> GetCertificatesFromContents(X509Certificate2Collection list)
		{
			foreach (X509Certificate2 cert in list)
			{
				yield return cert.GetRawCertData();
			}
		}

		///<summary>Creates a byte array from a hex or literal pdf string</summary>
		internal static byte[] GetBinaryDataFromPdfString(string pdfString)
		{
			MemoryStream stm = new MemoryStream();
			// Only a value wrapped in angle brackets is treated as hex; anything else is read as a
			// literal, and its first and last characters are dropped as delimiters without being
			// checked.
			if (pdfString.Length >= 2 && pdfString[0] == '<' && pdfString[pdfString.Length - 1] == '>')
			//hex encoded
			{
				for (int i = 1; i < pdfString.Length - 1; i++)
				{
					if (!Char.IsWhiteSpace(pdfString[i]))
					{
						char c1 = pdfString[i];
						// Characters between '9' and 'A' are rejected here. The subtraction maps
						// 0-9, A-F and a-f to 0..15; for example 'c' (0x63) minus ('a' - 10) is
						// 12. Any other character gives 16 or more, or wraps to a large uint below
						// '0', and is skipped.
						if (c1 <= '9' || c1 >= 'A')
						{
							uint n1 = (uint)(c1 - (c1 >= 0x61 ? 'a' - 10 : c1 >= 0x41 ? 'A' - 10 : '0'));
							if (n1 < 16U)
							{
								// The second digit of a pair may come after whitespace. If the
								// closing bracket is reached first, '0' is used instead, so "<A>"
								// decodes to the single byte 0xA0.
								int j = i + 1;
								while (j < pdfString.Length - 1 && Char.IsWhiteSpace(pdfString[j])) j++;
								char c2 = (j == pdfString.Length - 1 ? '0' : pdfString[j]);
								if (c2 <= '9' || c2 >= 'A')
								{
									uint n2 = (uint)(c2 - (c2 >= 0x61 ? 'a' - 10 : c2 >= 0x41 ? 'A' - 10 : '0'));
									if (n2 < 16U)
									{
										// Moving i to j makes the loop's increment step past both
										// digits. If the second digit is invalid, no byte is
										// written and the first digit is lost.
										i = j;
										stm.WriteByte((byte)(((byte)n2) + ((byte)(16 * n1))));
									}
								}
							}
						}
					}
				}
			}
			else //literal
			{
				for (int i = 1; i < pdfString.Length - 1; i++)
				{
					if (pdfString[i] == '\\') //escape sequence
					{
						// A backslash followed by CR LF is a line continuation and adds no bytes.
						if (i < pdfString.Length - 2 && pdfString[i + 1] == '\r' && pdfString[i + 2] == '\n')
						//escaped (crlf) should be ignored
							i += 2;
						else
						{
							char c2 = pdfString[i + 1];
							switch (c2)
							{
								case 'n': //escaped (LF)
									stm.WriteByte((byte)'\n');
									i += 1;
									break;
								case 'r': //escaped (CR)
									stm.WriteByte((byte)'\r');
									i += 1;
									break;
								case 't': //escaped (TAB)
									stm.WriteByte((byte)'\t');
									i += 1;
									break;
								case 'b': //escaped (Backspace)
									stm.WriteByte((byte)'\b');
									i += 1;
									break;
								case 'f': //escaped (FF)
									stm.WriteByte((byte)'\f');
									i += 1;
									break;
								case '(': //escaped (
									stm.WriteByte((byte)'(');
									i += 1;
									break;
								case ')': //escaped )
									stm.WriteByte((byte)')');
									i += 1;
									break;
								case '\\': //escaped \
									stm.WriteByte((byte)'\\');
									i += 1;
									break;
								default:
									//ddd  escaped (Character code)
									if (i < pdfString.Length - 3 && Char.IsDigit(pdfString, i + 1) && Char.IsDigit(pdfString, i + 2) && Char.IsDigit(pdfString, i + 3))
									{
										stm.WriteByte((byte)(64 * byte.Parse(pdfString.Substring(i + 1, 1)) + 8 * byte.Parse(pdfString.Substring(i + 2, 1)) + byte.Parse(pdfString.Substring(i + 3, 1))));
										i += 3;
									}
									break;

							}
						}
					}
					else
						stm.WriteByte((byte)pdfString[i]);

				}
			}
			return stm.ToArray();
		}

		#region Internal Methods for Verifier

		/// <summary>
		/// A plain forward search that returns the first index where the first bytesToCompare
		/// characters of the pattern match, comparing each byte with a char code. The count is
		/// capped at the pattern length. It returns -1 when nothing matches or the count is zero or
		/// less. Signer passes 64 so that at most the first 64 characters of a long random stub are
		/// compared.
		/// </summary>
		internal static int FindSubArray(byte[] array, string substring, int bytesToCompare)
		{
			if (bytesToCompare > substring.Length)
				bytesToCompare = substring.Length;

			if (bytesToCompare > 0)
			{
				for (int i = 0; i < array.Length - substring.Length; i++)
					for (int j = 0; array[i + j] == substring[j]; j++)
						if (j == bytesToCompare - 1)
							return i;
			}
			return -1;
		}

		/// <summary>
		/// Same search as the string overload, matching against a byte pattern.
		/// </summary>
		internal static int FindSubArray(byte[] array, byte[] subarray, int bytesToCompare)
		{
			if (bytesToCompare > subarray.Length)
				bytesToCompare = subarray.Length;

			if (bytesToCompare > 0)
			{
				for (int i = 0; i < array.Length - subarray.Length; i++)
					for (int j = 0; array[i + j] == subarray[j]; j++)
						if (j == bytesToCompare - 1)
							return i;
			}
			return -1;
		}

		/// <summary>
		/// Writes the low byte of each character over existing bytes; the caller must make sure
		/// index plus s.Length fits inside data.
		/// </summary>
		internal static void CopyString2Array(string s, byte[] data, int index)
		{
			for (int i = 0; i < s.Length; i++)
				data[index + i] = (byte)(s[i]);
		}

		/// <summary>
		/// Writes two uppercase hex digits per byte between '&lt;' and '&gt;', so the output is 2n
		/// + 2 bytes long; for example, bytes {0x0A, 0xFF} become "&lt;0AFF&gt;".
		/// </summary>
		internal static void WriteHexString(Stream stream, byte[] contents)
		{
			stream.WriteByte((byte)'<');

			for (int i = 0; i < contents.Length; i++)
			{
				string s = contents[i].ToString("X2");
				stream.WriteByte((byte)(s[0]));
				stream.WriteByte((byte)(s[1]));
			}

			stream.WriteByte((byte)'>');
		}

		/// <summary>
		/// Builds a string of decimal digits. GetNonZeroBytes gives values from 1 to 255, and
		/// taking each modulo 10 gives one digit. Signer uses these strings as placeholders that
		/// are unlikely to occur elsewhere in the serialized file.
		/// </summary>
		internal static string RandomString(int length)
		{
			StringBuilder sb = new StringBuilder(length);
			byte[] rnd = new byte[length];
			RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
			rng.GetNonZeroBytes(rnd);
			for (int i = 0; i < length; i++)
				sb.Append((rnd[i] % 10).ToString());
			return sb.ToString();
		}

		#endregion Internal Methods for Verifier

		#region PrivateKey, Signer, Verifier Classes for X509 Signatures

		/// <summary>
		/// Works in one of two modes. After Sign(Stream, string), Signer is null and PdfPKCS7 built
		/// from a PKCS#12 store does the signing. After Sign(X509Certificate2, bool), a CmsSigner
		/// signs through SignedCms. One of the Sign overloads must be called before the length or
		/// signature members are used.
		/// </summary>
		public class PrivateKey
		{
			private CmsSigner Signer;
			private bool Silent;
			private PdfPKCS7 PKCS;

			public string SignerName;
			public DateTime SigningTime;

			private int _pkcsSigningTimeLength;
			/// <summary>
			/// This is the byte size of an encoded signature, found by signing a single dummy byte
			/// and cached. Signer.Save uses it as the number of placeholder characters reserved in
			/// Contents. Both Sign overloads reset the cache to zero, so it is worked out again for
			/// the new key.
			/// </summary>
			public int PKCSSigningTimeLength
			{
				get
				{
					if (_pkcsSigningTimeLength <= 0)
					{
						if (Signer == null)
						{
							byte[] sh = PKCS.GetEncoded(SigningTime);
							_pkcsSigningTimeLength = sh.Length;
						}
						else
						{
							byte[] dummyData = new byte[1];
							ContentInfo contents = new ContentInfo(dummyData);
							SignedCms pkcs = new SignedCms(contents, true);
							pkcs.ComputeSignature(Signer, Silent);
							_pkcsSigningTimeLength = pkcs.Encode().Length;
						}
					}

					return _pkcsSigningTimeLength;
				}
			}

			/// <summary>
			/// The two ranges are the file bytes before and after the Contents placeholder.
			/// PdfPKCS7 takes them as two updates, while the CMS path copies them into one buffer
			/// and makes a detached signature over it.
			/// </summary>
			public byte[] GetPKCSSigningTime(byte[] data0, int index0, int count0, byte[] data1, int index1, int count1)
			{
				if (Signer == null)
				{
					PKCS.Update(data0, index0, count0);
					PKCS.Update(data1, index1, count1);

					byte[] sh = PKCS.GetEncoded(SigningTime);
					_pkcsSigningTimeLength = sh.Length;
					return sh;
				}
				else
				{
					int count = count0 + count1;
					byte[] data = new byte[count];
					Array.Copy(data0, index0, data, 0, count0);
					Array.Copy(data1, index1, data, count0, count1);
					ContentInfo contents = new ContentInfo(data);
					SignedCms pkcs = new SignedCms(contents, true);
					pkcs.ComputeSignature(Signer, Silent);
					return pkcs.Encode();
				}
			}

			public void Sign(Stream inStream, string inPassword)
			{
				// The first alias that holds a key is used, and a missing key entry throws. If
				// that alias has no certificate chain, the other non-key aliases are searched for
				// one, and throws when none has a chain.
				PKCS12Store pk12 = new PKCS12Store(inStream, inPassword.ToCharArray());

				string alias = null;
				IEnumerator aliases = pk12.aliases();
				while (true)
				{
					if (!aliases.MoveNext())
						throw PDFException.Create("The key entry was not found in pfx file.");
					alias = (string)aliases.Current;
					if (pk12.isKeyEntry(alias))
						break;
				}
				org.bouncycastle.crypto.AsymmetricKeyParameter pk = pk12.getKey(alias).getKey();
				org.bouncycastle.pkcs.X509CertificateEntry[] chain = pk12.getCertificateChain(alias);
				if (chain == null)
				{
					aliases = pk12.aliases();
					while (true)
					{
						if (!aliases.MoveNext())
							throw PDFException.Create("Certificate was not found in pfx file.");
						alias = (string)aliases.Current;
						if (!pk12.isKeyEntry(alias))
							chain = pk12.getCertificateChain(alias);
						if (chain != null)
							break;
					}
				}
				org.bouncycastle.x509.X509Certificate[] certChain = new org.bouncycastle.x509.X509Certificate[chain.Length];
				for (int k = 0; k < chain.Length; ++k)
					certChain[k] = chain[k].getCertificate();
				PKCS = new PdfPKCS7(pk, certChain);
				// The signer name is read from the first certificate of the chain.
				SignerName = PdfPKCS7.GetSignerName(certChain[0]);
				SigningTime = DateTime.Now;
				_pkcsSigningTimeLength = 0;
			}

			public void Sign(X509Certificate2 cert, bool silent)
			{
				// A certificate without a private key is rejected at once, before any signer state
				// changes.
				if (!cert.HasPrivateKey)
					throw PDFException.Create("Certificate does not have a private key.");
				Silent = silent;
				Signer = new CmsSigner(cert);
				// WholeChain embeds the certificate chain in the signature so that a verifier can
				// rebuild it.
				Signer.IncludeOption = X509IncludeOption.WholeChain;
				using (MemoryStream ms = new MemoryStream(cert.SubjectName.RawData))
				{
					ASN1InputStream sd = new ASN1InputStream(ms);
					X509Name cn = new X509Name((ASN1Sequence)sd.readObject());
					// The signer name is the subject's CN value, or empty when the subject has no
					// CN.
					int i = cn.getOrdering().IndexOf(X509Name.CN);
					SignerName = cn.getOrdering().IndexOf(X509Name.CN) >= 0 ? cn.getValues()[i] as string ?? "" : "";
				}
				SigningTime = DateTime.Now;
				// The signing time is added as a signed attribute, so it is part of what the
				// signature covers.
				Signer.SignedAttributes.Add(new Pkcs9SigningTime(SigningTime));
				_pkcsSigningTimeLength = 0;
			}
		}

		public sealed class Signer
		{
			/// <summary>
			/// True when the document has a signature field with a key attached, which is the
			/// precondition for Save(ISignatureDoc, Stream).
			/// </summary>
			public static bool NeedsSigning(ISignatureDoc theDoc)
			{
				PrivateKey pk;
				int sgRef = theDoc.FindPrivateKey(out pk);
				return (sgRef > 0);
			}

			public static void Save(ISignatureDoc theDoc, string thePath)
			{
				using (FileStream fs = new FileStream(thePath, FileMode.Create))
					Save(theDoc, fs);
			}

			/// <summary>
			/// The returned stream is positioned at its end and belongs to the caller; if saving
			/// throws, the stream is closed before the exception is rethrown.
			/// </summary>
			public static MemoryStream GetMemoryStream(ISignatureDoc theDoc)
			{
				var ms = new MemoryStream();
				try { Save(theDoc, ms); }
				catch { ms.Close(); throw; }
				return ms;
			}

			public static byte[] GetData(ISignatureDoc theDoc)
			{
				using (var ms = GetMemoryStream(theDoc))
					return ms.ToArray();
			}

			public static void Save(ISignatureDoc theDoc, Stream theStm)
			{
				// turn off NeedAppearances
				theDoc.SetInfo(theDoc.Root, "/AcroForm*/NeedAppearances", "false");

				// find a signature and a private key
				PrivateKey pk;
				int sgRef = theDoc.FindPrivateKey(out pk);

				// ensure the signature is in V format
				bool needsCreating = false;
				// A /V value stored inline is moved into its own object so its entries can be set
				// by reference. A missing /V or one that is not a dictionary is replaced by an
				// empty dictionary, which then forces the default filter below.
				int sgRefV = theDoc.GetInfoInt(sgRef, "/V:Ref");
				if (sgRefV == 0)
				{
					string sgV = theDoc.GetInfo(sgRef, "/V");
					if (sgV.Length < 4 || !sgV.StartsWith("<<", StringComparison.Ordinal))
					{
						needsCreating = true;
						sgV = "<<>>";
					}
					sgRefV = theDoc.AddObject(sgV);
					theDoc.SetInfo(sgRef, "/V:Ref", sgRefV);
				}
				// set type and filter if required
				string s;
				// With no Filter, Adobe.PPKLite with adbe.pkcs7.detached is set. An existing
				// PPKLite filter has its SubFilter forced to detached. Any other filter is left
				// unchanged.
				if (needsCreating || (s = theDoc.GetInfo(sgRefV, "/Filter*:Name")) == "")
				{
					theDoc.SetInfo(sgRefV, "/Filter:Name", "Adobe.PPKLite");
					theDoc.SetInfo(sgRefV, "/SubFilter:Name", "adbe.pkcs7.detached");
				}
				else if (s == "Adobe.PPKLite" && theDoc.GetInfo(sgRefV, "/SubFilter*:Name") != "adbe.pkcs7.detached")
				{
					theDoc.SetInfo(sgRefV, "/SubFilter:Name", "adbe.pkcs7.detached");
				}

				// set stub ByteRange
				string byteRangeStubValue = "ABCstub" + RandomString(64 - "ABCstub".Length);
				// The ByteRange is stored as a 64-character name placeholder so that its exact
				// width is known and the real array can be written over it in place.
				theDoc.SetInfo(sgRefV, "/ByteRange:Name", byteRangeStubValue);

				// insert stub Contents
				string contentsStubValue = RandomString(pk.PKCSSigningTimeLength);
				theDoc.SetInfo(sgRefV, "/Contents:Text[Hex*NoBreak]", contentsStubValue);

				// Get data
				byte[] data = theDoc.GetDataInternal();
				int length = data.Length;

				// calculate length of the ByteRange stub text (also the space we can write into)
				int stubTextLength = byteRangeStubValue.Length + 1;

				// calculate length of the Contents stub text and encode
				byte[] contentsStubData = theDoc.ConvertTextToDataInternal(sgRefV, contentsStubValue, true, true);
				// This is the encoded length of the Contents placeholder in the serialized bytes,
				// which is the span left out of the signed ranges.
				int stubContentsLength = contentsStubData.Length;

				// calculate start offset of byte range stub text
				int stubTextImageOffset = FindSubArray(data, byteRangeStubValue, 64) - 1;

				// calculate start offset of contents stub text
				int stubContentsOffset = FindSubArray(data, contentsStubData, 64);

				// calculate end offset of contents stub text
				int endContentsImageOffset = stubContentsOffset + stubContentsLength;

				// create byte range text
				string byteRangeString = string.Format(NumberFormatInfo.InvariantInfo, "[ 0 {0} {1} {2} ]", stubContentsOffset, endContentsImageOffset, length - endContentsImageOffset);
				// The placeholder text plus one byte for the name's leading slash gives the space
				// available. Starting one byte earlier and padding with spaces to that width keeps
				// every other offset unchanged. Example: a 10000-byte file with Contents at
				// 800..5000 gives "[ 0 800 5000 5000 ]".
				byteRangeString = byteRangeString.PadRight(stubTextLength, ' ');

				// insert the real ByteRange fixup into the data
				CopyString2Array(byteRangeString, data, stubTextImageOffset);

				// Compute sig
				byte[] signature = pk.GetPKCSSigningTime(data, 0, stubContentsOffset, data, endContentsImageOffset, length - endContentsImageOffset);

				// Write data up to start of signing time in the Contents
				theStm.Write(data, 0, stubContentsOffset);

				// Write signingTime hex text
				WriteHexString(theStm, signature);

				// if data.Length < reserved then fill it wiht spaces
				if (signature.Length < contentsStubValue.Length)
				{
					// When the signature is shorter than the reservation, the spare space (two hex
					// digits per missing byte) just before the end of the placeholder is turned
					// into spaces. The tail is then written from there, so the output keeps the
					// serialized length and the ByteRange stays correct. For example, 100 bytes
					// reserved and 98 used means the last 4 placeholder bytes become spaces.
					int end = endContentsImageOffset - 2 * (contentsStubValue.Length - signature.Length);
					for (int n = end; n < endContentsImageOffset; n++)
						data[n] = 32;
					endContentsImageOffset = end;
				}


				// Write rest of file
				theStm.Write(data, endContentsImageOffset, length - endContentsImageOffset);
			}
		}

		/// <summary>
		/// Builds its PdfPKCS7 or SignedCms view on first use and caches it. A failed build is
		/// recorded, so each one is tried only once for each Verifier.
		/// </summary>
		public sealed class Verifier
		{
			private ISignatureDoc mDoc;
			private int mSignatureID;
			private string mSubFilter;
			private DateTime mSigningTime;

			private byte[] mDocumentData;
			private string mContents;
			private SignedCms mSigner;
			private PdfPKCS7 mPkcs;

			private bool mFailedToCreateSigner;
			private bool mFailedToCreatePkcs;

			#region Constructor
			public Verifier(ISignatureDoc inDoc, int inSignatureID, string inSubFilter, DateTime inSigningTime)
			{
				mDoc = inDoc;
				mSignatureID = inSignatureID;
				mSubFilter = inSubFilter;
				mSigningTime = inSigningTime;
			}
			#endregion

			/// <summary>
			/// Returns false on any exception. If PdfPKCS7 can be built, its Verify result is
			/// final; only when it cannot be built is SignedCms.CheckHash used, which throws on a
			/// digest mismatch.
			/// </summary>
			public bool CheckDocument()
			{
				try
				{
					CreatePkcs();
					if (mPkcs != null)
					{
						return mPkcs.Verify();
					}

					CreateSigner();
					if (mSigner != null)
					{
						mSigner.CheckHash();
						return true;
					}
				}
				catch { }

				return false;
			}

			public bool CheckSignature()
			{
				return CheckSignature(false);
			}

			/// <summary>
			/// With entireChainTrust, SignedCms checks the signature and builds the chain against
			/// system trust, adding the document's certificate store as extra certificates, and it
			/// throws on failure. Without it, the signature's own certificates are checked against
			/// the document's CertificateStore at the signing time.
			/// </summary>
			public bool CheckSignature(bool entireChainTrust)
			{
				try
				{
					if (entireChainTrust)
					{
						// uses the entire chain to find trust
						CreateSigner();

						if (mSigner != null)
						{
							if (mDoc.CertificateStore.Certificates.Length > 0)
							{
								// add the certificates embedded in the doc to the collection
								X509Certificate2Collection certCollection = new X509Certificate2Collection();
								foreach (org.bouncycastle.x509.X509Certificate cert in mDoc.CertificateStore.Certificates)
								{
									certCollection.Add(new X509Certificate2(cert.getEncoded()));
								}

								mSigner.CheckSignature(certCollection, false);
							}
							else
							{
								mSigner.CheckSignature(false);
							}

							return true;
						}
					}
					else
					{
						// uses only the single untrusted certificate the signature contains + our store
						CreatePkcs();
						if (mPkcs != null)
						{
							return mDoc.CertificateStore.VerifyCertificates(mPkcs.Certificates, mSigningTime);
						}
						else
						{
							CreateSigner();

							if (mSigner != null)
							{
								var certificates = new org.bouncycastle.x509.X509Certificate[mSigner.Certificates.Count];
								for (int i = 0; i < certificates.Length; ++i)
								{
									certificates[i] = new org.bouncycastle.x509.X509Certificate(mSigner.Certificates[i].GetRawCertData());
								}
								return mDoc.CertificateStore.VerifyCertificates(certificates, mSigningTime);
							}
						}
					}
				}
				catch { }

				return false;
			}

			#region Private Impl
			private string ContentsString
			{
				get
				{
					// Cached after the first read; an empty Contents throws, and the public checks
					// report that as false.
					if (mContents == null)
					{
						mContents = mDoc.GetInfo(mSignatureID, "/V*/Contents");

						if (mContents.Length == 0)
							throw PDFException.Create("Contents key of the signature dictionary is empty.");
					}
					return mContents;
				}
			}

			private byte[] DocumentData
			{
				get
				{
					if (mDocumentData == null)
					{
						// Only the first four ByteRange entries are used, as two offset/length
						// pairs. For example, [0 1000 3000 500] gives 1500 signed bytes.
						if (mDoc.GetInfoInt(mSignatureID, "/V*/ByteRange:Count") < 4)
							throw PDFException.Create("Invalid Byterange key.");

						int offset1 = mDoc.GetInfoInt(mSignatureID, "/V*/ByteRange[0]");
						int length1 = mDoc.GetInfoInt(mSignatureID, "/V*/ByteRange[1]");
						int offset2 = mDoc.GetInfoInt(mSignatureID, "/V*/ByteRange[2]");
						int length2 = mDoc.GetInfoInt(mSignatureID, "/V*/ByteRange[3]");

						byte[] docData1 = mDoc.GetUnderlyingStreamData(offset1, length1);
						byte[] docData2 = mDoc.GetUnderlyingStreamData(offset2, length2);
						mDocumentData = new byte[docData1.Length + docData2.Length];
						Array.ConstrainedCopy(docData1, 0, mDocumentData, 0, docData1.Length);
						Array.ConstrainedCopy(docData2, 0, mDocumentData, docData1.Length, docData2.Length);
					}
					return mDocumentData;
				}
			}

			private void CreateSigner()
			{
				try
				{
					// The SignedCms is detached, with the rebuilt byte ranges as its content. For
					// "adbe.x509.rsa_sha1", the certificates from the /Cert array are added
					// because the signature does not carry them itself.
					if (mSigner == null && !mFailedToCreateSigner)
					{
						ContentInfo ci = new ContentInfo(DocumentData);
						mSigner = new SignedCms(ci, true);
						mSigner.Decode(GetBinaryDataFromPdfString(ContentsString));
						if (mSubFilter == "adbe.x509.rsa_sha1")
						{
							int numOfCerts = mDoc.GetInfoInt(mSignatureID, "/V*/Cert:Count");
							for (int i = 0; i < numOfCerts; i++)
							{
								string cert = mDoc.GetInfo(mSignatureID, "/V*/Cert[" + i.ToString() + "]");
								byte[] certBytes = GetBinaryDataFromPdfString(cert);
								mSigner.Certificates.Add(new X509Certificate2(certBytes));
							}
						}
					}
				}
				catch
				{
					// Any failure leaves mSigner null and sets the flag, so later calls neither
					// retry nor use a half-built object.
					mFailedToCreateSigner = true;

					if (mSigner != null)
					{
						mSigner = null;
					}
				}
			}

			private void CreatePkcs()
			{
				if (mPkcs == null && !mFailedToCreatePkcs)
				{
					try
					{
						byte[] contentsData = GetBinaryDataFromPdfString(ContentsString);

						if (mSubFilter == "adbe.x509.rsa_sha1")
						{
							List<byte[]> rsaCerts = new List<byte[]>();
							int numOfCerts = mDoc.GetInfoInt(mSignatureID, "/V*/Cert:Count");
							for (int i = 0; i < numOfCerts; i++)
							{
								string cert = mDoc.GetInfo(mSignatureID, "/V*/Cert[" + i.ToString() + "]");
								byte[] certBytes = GetBinaryDataFromPdfString(cert);
								rsaCerts.Add(certBytes);
							}

							// For "adbe.x509.rsa_sha1", PdfPKCS7 is given the /Cert array
							// certificates together with the decoded Contents.
							mPkcs = new PdfPKCS7(contentsData, rsaCerts);
						}
						else
						{
							mPkcs = new PdfPKCS7(contentsData);
						}
						// The signed bytes are fed in here, so Verify can compare the digest later
						// without reading the document again.
						mPkcs.Update(DocumentData, 0, DocumentData.Length);
					}
					catch
					{
						mFailedToCreatePkcs = true;

						if (mPkcs != null)
						{
							mPkcs = null;
						}
					}
				}
			}
			#endregion
		}

		#endregion PrivateKey, Signer, Verifier Classes for X509 Signatures
	}
}
