/*
 * Signs and verifies PDF signature fields through the ISignatureDoc abstraction. To sign, Signer
 * renders the document once with a random placeholder /ByteRange name and a random-digit /Contents
 * filler sized by PrivateKey, finds both in the rendered bytes, and overwrites the placeholder
 * with the real byte ranges. It then has PrivateKey build a CMS signature over everything outside
 * the filler, optionally timestamps it, and writes the hex signature over the filler in place.
 * PrivateKey must first be prepared by one of its Sign overloads, which choose between a .NET
 * CmsSigner and a PKCS#12-based PdfPKCS7. To verify, Verifier reads the stored byte ranges, checks
 * the gap between them, decodes /Contents into a SignedCms and checks hash, signature, chain and
 * dates; CheckDocument must run first because it builds the cached SignedCms the other checks
 * need.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using X509Certificate2 = System.Security.Cryptography.X509Certificates.X509Certificate2;
using X509Chain = System.Security.Cryptography.X509Certificates.X509Chain;
using X509ChainElement = System.Security.Cryptography.X509Certificates.X509ChainElement;
using X509ChainStatusFlags = System.Security.Cryptography.X509Certificates.X509ChainStatusFlags;
using X509IncludeOption = System.Security.Cryptography.X509Certificates.X509IncludeOption;
using X509Certificate2Collection = System.Security.Cryptography.X509Certificates.X509Certificate2Collection;
using RNGCryptoServiceProvider = System.Security.Cryptography.RNGCryptoServiceProvider;
using WebAlvetor.FlashEngine;
using System.IO;
using System.Globalization;
using X509RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode;
using Pkcs12Store = WebAlvetor.Org.BouncyCastle.Pkcs.Pkcs12Store;
using X509CertificateEntry = WebAlvetor.Org.BouncyCastle.Pkcs.X509CertificateEntry;
using X509Certificate = WebAlvetor.Org.BouncyCastle.X509.X509Certificate;
using Asn1InputStream = WebAlvetor.Org.BouncyCastle.Asn1.Asn1InputStream;
using X509Name = WebAlvetor.Org.BouncyCastle.Asn1.X509.X509Name;
using StringComparison = System.StringComparison;

namespace WebAlvetor.ABCpdf10.Internal
{
	static internal class X509
	{
		/// <summary>
		/// For the adbe.x509.rsa_sha1 subfilter the certificates are separate /Cert array entries;
		/// otherwise /Contents is decoded as CMS and its embedded certificates are returned.
		/// outCount is set before the sequence is enumerated, and an empty /Contents gives a count
		/// of 0 and an empty array.
		/// </summary>
		public static IEnumerable<Byte[]> GetCertificates(ISignatureDoc inDoc, Int32 theSigID, String inSubFilter, out Int32 outCount)
		{
			if (inSubFilter == "adbe.x509.rsa_sha1")
			{
				Int32 count = inDoc.GetInfoInt(theSigID, "/V*/Cert:Count");
				outCount = count;
				// The result is a lazy iterator, so each /Cert entry is read from inDoc only when
				// the caller enumerates, and the document must still be usable then.
				return GetCertificates_rsa_sha1(inDoc, theSigID, count);
			}
			String contents = inDoc.GetInfo(theSigID, "/V*/Contents");
			if (contents.Length <= 0)
			{
				outCount = 0;
				return new Byte[0][];
			}
			SignedCms cms = new SignedCms();
			// Decoding happens here, eagerly, so a malformed /Contents throws from this call
			// rather than during enumeration.
			cms.Decode(GetBinaryDataFromPdfString(contents));
			outCount = cms.Certificates.Count;
			return GetCertificatesFromContents(cms.Certificates);
		}

		static IEnumerable<Byte[]> GetCertificates_rsa_sha1(ISignatureDoc inDoc, Int32 theSigID, Int32 inCount)
		{
			for (Int32 i = 0; i < inCount; i++)
			{
				String certString = inDoc.GetInfo(theSigID, "/V*/Cert[" + i.ToString(NumberFormatInfo.InvariantInfo) + "]");
				Byte[] certificateBinaryData = GetBinaryDataFromPdfString(certString);
				yield return certificateBinaryData;
			}
		}

		static IEnumerable<Byte[]> GetCertificatesFromContents(X509Certificate2Collection list)
		{
			foreach (X509Certificate2 cert in list)
			{
				yield return cert.GetRawCertData();
			}
		}

		/// <summary>
		/// Maps '0'-'9', 'A'-'F' and 'a'-'f' to 0-15 by subtracting an ASCII offset: 'c' (99) - 87
		/// = 12, 'C' (67) - 55 = 12, '7' (55) - 48 = 7. Characters below '0' give a negative
		/// result, which callers turn into a huge value by casting to UInt32 and then reject with
		/// the &gt;= 16 test.
		/// </summary>
		static Int32 HexValue(Char c)
		{
			return c - (c >= 'a' ? 87 : c >= 'A' ? 55 : 48);
		}

		/// <summary>
		/// Turns a PDF string as stored in the document into raw bytes, treating it as a hex string
		/// when it is wrapped in angle brackets and otherwise as a literal string whose first and
		/// last characters are delimiters.
		/// </summary>
		static Byte[] GetBinaryDataFromPdfString(String pdfString)
		{
			MemoryStream stream = new MemoryStream();
			if (pdfString.Length >= 2 && pdfString[0] == '<' && pdfString[pdfString.Length - 1] == '>')
			{
				for (Int32 i = 1; i < pdfString.Length - 1; i++)
				{
					// Whitespace between hex digits is ignored.
					if (Char.IsWhiteSpace(pdfString, i))
						continue;
					Char c = pdfString[i];
					// Characters ':' through '@' would map to 10-15 in HexValue, so they must be
					// skipped explicitly before the range test.
					if (c > '9' && c < 'A')
						continue;
					UInt32 high = (UInt32)HexValue(c);
					if (high >= 16u)
						continue;
					// A lone final digit pairs with an implied '0': for "<ABC>", i=1 reads 'A' and
					// 'B' to give 0xAB, then i=3 reads 'C' and, being the last digit before '>',
					// gives 0xC0.
					Char next = i + 1 == pdfString.Length - 1 ? '0' : pdfString[i + 1];
					if (next > '9' && next < 'A')
						continue;
					UInt32 low = (UInt32)HexValue(next);
					if (low >= 16u)
						continue;
					// The low digit is consumed here so the loop's own increment moves on to the
					// next pair.
					i++;
					stream.WriteByte((Byte)(low + 16u * high));
				}
			}
			else
			{
				// The delimiters are stripped by position without checking which characters they
				// are.
				for (Int32 i = 1; i < pdfString.Length - 1; i++)
				{
					if (pdfString[i] != '\\')
					{
						stream.WriteByte((Byte)pdfString[i]);
						continue;
					}
					// A backslash followed by CR LF is a line continuation and contributes no
					// bytes.
					if (i < pdfString.Length - 2 && pdfString[i + 1] == '\r' && pdfString[i + 2] == '\n')
					{
						i += 2;
						continue;
					}
					switch (pdfString[i + 1])
					{
						case 'n':
							stream.WriteByte(10);
							i++;
							break;
						case 'r':
							stream.WriteByte(13);
							i++;
							break;
						case 't':
							stream.WriteByte(9);
							i++;
							break;
						case 'f':
							stream.WriteByte(12);
							i++;
							break;
						case 'b':
							stream.WriteByte(8);
							i++;
							break;
						case '(':
							stream.WriteByte(40);
							i++;
							break;
						case ')':
							stream.WriteByte(41);
							i++;
							break;
						case '\\':
							stream.WriteByte(92);
							i++;
							break;
						default:
							// Three digits after the backslash are read as an octal escape, for
							// example \101 gives 64*1 + 8*0 + 1 = 65. Any other escape leaves i
							// unchanged, so the backslash is dropped and the next character is
							// written as an ordinary byte on the following pass.
							if (i < pdfString.Length - 3 && Char.IsDigit(pdfString, i + 1) && Char.IsDigit(pdfString, i + 2) && Char.IsDigit(pdfString, i + 3))
							{
								stream.WriteByte((Byte)(64 * Byte.Parse(pdfString.Substring(i + 1, 1), NumberFormatInfo.InvariantInfo)
									+ 8 * Byte.Parse(pdfString.Substring(i + 2, 1), NumberFormatInfo.InvariantInfo)
									+ Byte.Parse(pdfString.Substring(i + 3, 1), NumberFormatInfo.InvariantInfo)));
								i += 3;
							}
							break;
					}
				}
			}
			return stream.ToArray();
		}

		/// <summary>
		/// Document operations the signer and verifier need; members take an object ID and a path
		/// string selecting the value to read or write.
		/// </summary>
		public interface ISignatureDoc
		{
			CertificateCache CertificatesFromUser { get; }
			Int32 Root { get; }
			Int32 AddObject(string obj);
			String GetInfo(Int32 id, String type);
			Int32 GetInfoInt(Int32 id, String type);
			Int64 GetInfoInt64(Int32 id, String type);
			void SetInfo(Int32 id, String type, String info);
			void SetInfo(Int32 id, String type, Int32 info);
			NMem GetDataInternal(Int32[] remapIdList, out Int64 outLen);
			Byte[] ConvertTextToDataInternal(Int32 id, Int32 remapId, String s, Boolean hex, Boolean noBreak, Boolean noRandom);
			Byte[] ConvertTextToDataInternal(Int32 id, Int32 remapId, Byte[] s, Boolean hex, Boolean noBreak, Boolean noRandom);
			IntPtr GetUnderlyingStreamData(Int64 offset, Int32 len);
			Int32 FindPrivateKey(out PrivateKey outKey);
		}
		/// <summary>
		/// Holds one signing key in either of two forms: a .NET CmsSigner set by
		/// Sign(X509Certificate2, ...), or a PdfPKCS7 set by Sign(Stream, ...). A null Signer
		/// selects the PdfPKCS7 path, so one Sign overload must run before EncodedCmsLength or
		/// GetEncodedCms is used.
		/// </summary>
		public sealed class PrivateKey
		{
			CmsSigner Signer;
			/// <summary>
			/// Passed to SignedCms.ComputeSignature, where true suppresses any prompt for the key.
			/// </summary>
			bool Silent;
			PdfPKCS7 Pkcs;

			public String SignerName;
			public DateTime SigningTime;
			/// <summary>
			/// When set, GetData sizes the filler for a timestamped signature and sends the CMS to
			/// this service before writing it.
			/// </summary>
			public System.Uri TimestampServiceUrl;

			/// <summary>
			/// Cached size estimate; 0 means not yet computed. Each Sign overload resets it, and
			/// the PdfPKCS7 path overwrites it with the real length after signing.
			/// </summary>
			int _encodedCmsLength;
			/// <summary>
			/// Scale factor in tenths applied in GuessMaximumCmsLength, so 25 means 2.5 times the
			/// certificate bytes.
			/// </summary>
			Int32 _sigSizeMultiplier;

			public PrivateKey(Int32 signatureSizeMultiplier)
			{
				_sigSizeMultiplier = signatureSizeMultiplier;
			}

			public Int32 WorstCaseTimeStampLength
			{
				get
				{
					// For example, an EncodedCmsLength of 7500 gives 2048 + 15000 = 17048.
					return 2048 + EncodedCmsLength * 2;
				}
			}

			/// <summary>
			/// Estimates the CMS size from the certificates it will carry. .NET chain elements
			/// include the end certificate, so the leaf is counted twice. For elements of 1200,
			/// 1100 and 900 bytes plus the 1200-byte leaf, certSize is 4400, and a multiplier of 20
			/// gives 4400 * 20 / 10 = 8800, with 2000 as the floor.
			/// </summary>
			Int32 GuessMaximumCmsLength(X509Certificate2 cert)
			{
				X509Chain chain = new X509Chain();

				chain.ChainPolicy.VerificationFlags = System.Security.Cryptography.X509Certificates.X509VerificationFlags.AllFlags;
				// The Build result is ignored; whatever elements the partial or complete chain
				// contains are still summed.
				chain.Build(cert);

				Int32 certSize = 0;
				foreach (X509ChainElement element in chain.ChainElements)
					certSize += element.Certificate.RawData.Length;
				certSize += cert.RawData.Length;

				return Math.Max(2000, certSize * _sigSizeMultiplier / 10);
			}

			public Int32 EncodedCmsLength
			{
				get
				{
					// On the PdfPKCS7 path a complete dummy signature is encoded just to measure
					// it, and the CmsSigner path uses the certificate-based guess instead.
					if (_encodedCmsLength <= 0)
					{
						if (Signer == null)
						{
							// it's bouncy, and so we'll just create a dummy signature that should be large enough
							Byte[] encoded = Pkcs.GetEncoded(SigningTime);
							_encodedCmsLength = encoded.Length;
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
			/// Signs two byte ranges of native memory, [index0, index0+count0) and [index1,
			/// index1+count1), in that order, and returns the encoded CMS.
			/// </summary>
			public byte[] GetEncodedCms(IntPtr data, Int64 index0, Int64 count0, Int64 index1, Int64 count1)
			{
				byte[] inData;

				if (Signer == null)
				{
					Int32 bufLen = 32768;
					// The buffer is the larger count when both are under 32768, otherwise 32768.
					// For count0 = 100000 the loop below feeds three 32768-byte chunks (100000 to
					// 67232 to 34464 to 1696) and the remainder step feeds the last 1696.
					if (count0 < bufLen && count1 < bufLen && count0 >= 0 && count1 >= 0)
					{
						// Likewise, it's much better to allocate a well-constrained buffer than allocate memory blindly when dealing with un-trusted data.
						// Most pdfs' byte ranges are quite small, so this saves memory by default but still handles edge cases properly.
						bufLen = Math.Max((Int32)count0, (Int32)count1);
					}

					inData = new Byte[bufLen];
					IntPtr p = StaticMath.Offset(data, index0);
					while (count0 > bufLen)
					{
						SafeUtils.Marshal_Copy(p, inData, 0, bufLen);
						Pkcs.Update(inData, 0, bufLen);
						
						p = StaticMath.Offset(p, bufLen);
						count0 -= bufLen;
					}
					if (count0 > 0)
					{
						Int32 len = (Int32)count0;
						SafeUtils.Marshal_Copy(p, inData, 0, len);
						Pkcs.Update(inData, 0, len);
					}
					p = StaticMath.Offset(data, index1);
					while (count1 > bufLen)
					{
						SafeUtils.Marshal_Copy(p, inData, 0, bufLen);
						Pkcs.Update(inData, 0, bufLen);
						p = StaticMath.Offset(p, bufLen);
						count1 -= bufLen;
					}
					if (count1 > 0)
					{
						Int32 len = (Int32)count1;
						SafeUtils.Marshal_Copy(p, inData, 0, len);
						Pkcs.Update(inData, 0, len);
					}

					byte[] encoded = Pkcs.GetEncoded(SigningTime);
					// The real length replaces the estimate so later size checks see the actual
					// value.
					_encodedCmsLength = encoded.Length;
					return encoded;
				}

				// The CmsSigner path copies both ranges into one managed array, so their sum must
				// fit the CLR array limit.
				if (Utilities.ExceedsClrLimit(count0, count1)) { throw PDFException.Create("Data is too large."); }
				Int32 numCount0 = (Int32)count0;
				Int32 numCount1 = (Int32)count1;

				inData = new Byte[count0 + count1];
				SafeUtils.Marshal_Copy(StaticMath.Offset(data, index0), inData, 0, numCount0);
				SafeUtils.Marshal_Copy(StaticMath.Offset(data, index1), inData, numCount0, numCount1);

				// Detached mode keeps the signed bytes out of the encoded message; only the
				// signature and certificates are returned.
				SignedCms signedCms = new SignedCms(new ContentInfo(inData), true);
				signedCms.ComputeSignature(Signer, Silent);
				return signedCms.Encode();
			}

			public void Sign(Stream inStream, String inPassword)
			{
				this.Sign(inStream, inPassword, null);
			}

			public void Sign(Stream inStream, String inPassword, String digestAlgorithmOid)
			{
				// The first alias that is a key entry supplies the private key.
				Pkcs12Store pk = new Pkcs12Store(inStream, inPassword.ToCharArray());

				String alisa = null;
				Boolean foundKey = false;
				foreach (object obj in pk.Aliases)
				{
					alisa = (String)obj;
					if (pk.IsKeyEntry(alisa))
					{
						foundKey = true;
						break;
					}
				}
				if (!foundKey)
					throw PDFException.Create("The key entry was not found in pfx file.");
				WebAlvetor.Org.BouncyCastle.Crypto.AsymmetricKeyParameter pk1 = pk.GetKey(alisa).Key;

				// First try to get the chain via the key entry
				X509CertificateEntry[] chain1 = pk.GetCertificateChain(alisa);
				if (chain1 == null)
				{
					// Then, try to get the chain via non-key entry, like normal .pfx in Windows
					foreach (object obj in pk.Aliases)
					{
						alisa = (String)obj;
						if (!pk.IsKeyEntry(alisa))
							chain1 = pk.GetCertificateChain(alisa);
						if (chain1 != null)
							break;
					}
					if (chain1 == null)
						throw PDFException.Create("Certificate was not found in pfx file.");
				}

				// The first certificate in the chain is taken as the signer's certificate for
				// PdfPKCS7 and for the display name.
				X509Certificate[] bcs = new X509Certificate[chain1.Length];
				for (Int32 i = 0; i < chain1.Length; i++)
					bcs[i] = chain1[i].Certificate;
				this.Pkcs = new PdfPKCS7(pk1, bcs, digestAlgorithmOid);
				this.SignerName = PdfPKCS7.GetSignerName(bcs[0]);
				this.SigningTime = DateTime.Now;
				// Reset so EncodedCmsLength re-measures with the new PdfPKCS7.
				_encodedCmsLength = 0;
			}

			public void Sign(X509Certificate2 cert, Boolean silent)
			{
				this.Sign(cert, silent, null, null);
			}

			public void Sign(X509Certificate2 cert, Boolean silent, Oid oid, X509IncludeOption? option)
			{
				// Requires a certificate with a private key. The whole chain is included unless
				// option says otherwise, and a null oid keeps CmsSigner's default digest.
				if (!cert.HasPrivateKey) { throw PDFException.Create("Certificate does not have a private key."); }
				this.Silent = silent;
				this.Signer = new CmsSigner(cert);
				this.Signer.IncludeOption = option ?? X509IncludeOption.WholeChain;
				if (oid != null) { this.Signer.DigestAlgorithm = oid; }

				// get the common name in a bouncy-friendly way
				byte[] nameData = cert.SubjectName.RawData;

				using (MemoryStream nameStream = new MemoryStream(nameData))
				{
					Asn1InputStream derNameStream = new Asn1InputStream(nameStream);
					X509Name name = new X509Name((WebAlvetor.Org.BouncyCastle.Asn1.Asn1Sequence)derNameStream.ReadObject());
					// Takes the first CN value of the subject; a missing CN or a non-string value
					// leaves SignerName empty.
					Int32 summaryIndex = name.GetOids().IndexOf(X509Name.CN);
					this.SignerName = (summaryIndex >= 0 ? name.GetValues()[summaryIndex] as String : null) ?? "";
				}

				this.SigningTime = DateTime.Now;
				// Adding the time as a signed attribute makes it part of the signed data, not just
				// a local field.
				Signer.SignedAttributes.Add(new Pkcs9SigningTime(this.SigningTime));
				_encodedCmsLength = 0;
			}
		}
		public static class Signer
		{
			/// <summary>
			/// True when FindPrivateKey returns a positive object ID; the key itself is discarded.
			/// </summary>
			public static Boolean NeedsSigning(ISignatureDoc doc)
			{
				PrivateKey key;
				return (doc.FindPrivateKey(out key) > 0);
			}
			public static void Save(ISignatureDoc doc, String path)
			{
				// The file is created or overwritten before the signed data is written.
				using (FileStream fs = FileUtils.CreateFileStream(path, FileMode.Create, FileAccess.Write))
				{
					Save(doc, fs);
				}
			}
			/// <summary>
			/// No CLR size limit is applied here because the rendered document is written straight
			/// from native memory. The native buffer is freed in finally whether or not signing
			/// succeeds.
			/// </summary>
			public static void Save(ISignatureDoc doc, Stream stream)
			{
				SignedDigest result = new SignedDigest();
				try
				{
					result.GetData(doc, false);
					FileUtils.WriteDataToStream(stream, result.DocData.P, result.DocLength);
				}
				finally
				{
					result.DocData.Delete();
				}
			}
			/// <summary>
			/// The CLR limit is enforced in this path because the whole document is copied into one
			/// managed array.
			/// </summary>
			public static byte[] GetData(ISignatureDoc doc)
			{
				SignedDigest result = new SignedDigest();
				try
				{
					result.GetData(doc, true);
					byte[] data = new byte[result.DocLength];
					SafeUtils.Marshal_Copy(result.DocData.P, data, 0, data.Length);
					return data;
				}
				finally
				{
					result.DocData.Delete();
				}
			}
			/// <summary>
			/// On success the native buffer passes to the returned MemStream, so it is freed here
			/// only when the stream was never created.
			/// </summary>
			public static Stream GetStream(ISignatureDoc doc)
			{
				MemStream stream = null;
				SignedDigest result = new SignedDigest();
				try
				{
					result.GetData(doc, true);
					stream = new MemStream(result.DocData, result.DocLength);
				}
				finally
				{
					if (stream == null) { result.DocData.Delete(); }
				}
				return stream;
			}
			/// <summary>
			/// Holds the native buffer and length of the signed, rendered document; the caller owns
			/// DocData and must Delete it.
			/// </summary>
			struct SignedDigest
			{
				internal NMem DocData;
				internal Int64 DocLength;

				/// <summary>
				/// Renders the document with placeholders, patches /ByteRange in the rendered
				/// bytes, signs every byte outside the /Contents hex string, and writes the
				/// signature into it. The placeholders must be present in the output as rendered,
				/// which is why they are found by searching the buffer instead of being computed.
				/// </summary>
				internal void GetData(ISignatureDoc doc, Boolean applyClrLimit)
				{
					PrivateKey key;
					Int32 sigID = MakeSignatureDict(doc, out key);
					const string STUB = "ABCstub";
					// A 64-character name of "ABCstub" plus random digits, so it can be located in
					// the output and overwritten in place with the real array of the same width.
					string stub = STUB + FillerString(64 - STUB.Length);
					doc.SetInfo(sigID, "/ByteRange:Name", stub);

					var doTimestamp = key.TimestampServiceUrl != null;

					var fillerSize = doTimestamp ? key.WorstCaseTimeStampLength : key.EncodedCmsLength;
					string filler = FillerString(fillerSize);
					Int32[] idList = new Int32[] { sigID };
					try
					{
						// The random-digit filler is stored as hex text without line breaks, so it
						// appears as one contiguous, searchable run whose width is fixed before
						// the real signature exists.
						doc.SetInfo(sigID, "/Contents:Text[Hex*NoBreak*NoRandom]", filler);
						this.DocData = doc.GetDataInternal(idList, out this.DocLength);
					}
					finally
					{
						// Clears the NoRandom attribute afterwards, even if rendering throws, so
						// it does not stay on /Contents.
						doc.SetInfo(sigID, "/Contents:Attr[NoRandom]", "0");
					}
					if (applyClrLimit && Utilities.ExceedsClrLimit(this.DocLength)) { throw PDFException.Create("Data is too large."); }
					// 65 bytes are replaced: the stub plus the one character before it, which is
					// where byteRangeValuePos points.
					Int32 length = stub.Length + 1;
					Int64 byteRangeValuePos = IndexOf(DocData.P, DocLength, stub, 64) - 1;
					// fill2 is the filler as it appears in the output, so its length is the exact
					// width the signature hex must fill.
					Byte[] fill2 = doc.ConvertTextToDataInternal(sigID, idList[0], filler, true, true, true);
					Int64 fillPos = IndexOf(DocData.P, DocLength, fill2, 64);
					Int32 fillerLen = fill2.Length;
					Int64 nextPlace = fillPos + fillerLen;
					// PDF spec says that a value that is not a number must be padded with spaces
					string bytes = String.Format(NumberFormatInfo.InvariantInfo, "[ 0 {0} {1} {2} ]", fillPos, nextPlace, DocLength - nextPlace);
					CopyToData(bytes.PadRight(length, ' '), DocData.P, byteRangeValuePos);

					// The excluded range starts at fillPos, so the whole hex string including its
					// angle brackets is left out of the signed data.
					var encodedCms = key.GetEncodedCms(DocData.P, 0, fillPos, nextPlace, DocLength - nextPlace);

					// Timestamping is attempted only when the plain CMS fits; otherwise the check
					// below reports the size error.
					if (2 * encodedCms.Length + 2 <= fillerLen)
					{
						var timestampServiceUrl = key.TimestampServiceUrl;
						if (timestampServiceUrl != null)
						{
							try
							{
								encodedCms = new TimeStampCryptography(timestampServiceUrl).TimeStampCmsSignature(encodedCms);
							}
							catch (Exception ex)
							{
								throw PDFException.Create("Error occurred while timestamping PDF using service located at '" + timestampServiceUrl.ToString() + "'.\r\n" +
									ex.Message, ex);
							}
						}
					}

					// Each CMS byte needs two hex digits plus the two brackets, so 2 * length + 2
					// must not exceed the filler width; this is re-checked because timestamping
					// enlarges the CMS.
					if (2 * encodedCms.Length + 2 > fillerLen)
					{
						throw PDFException.Create("Allocated /Contents buffer is not big enough to hold signed message. Try increasing SignatureSizeMultiplier.");
					}
					Char[] outString = new Char[fillerLen];
					CopyHexString(DocData.P, fillPos, encodedCms, fillerLen, outString);
					// The document's own dictionary is given the same /ByteRange and /Contents as
					// the patched bytes.
					doc.SetInfo(sigID, "/ByteRange", bytes);
					doc.SetInfo(sigID, "/Contents:Text[Hex*NoBreak*Byte]", new string(outString));
				}
				/// <summary>
				/// Returns the ID of the signature value dictionary, not of the field. A
				/// /NeedAppearances of "true" is removed first. A direct or missing /V becomes an
				/// indirect object, and a value that is not a dictionary (shorter than
				/// "&lt;&lt;&gt;&gt;" or not starting with "&lt;&lt;") is replaced by an empty one.
				/// An empty or replaced dictionary gets Adobe.PPKLite with adbe.pkcs7.detached,
				/// Adobe.PPKLite has its subfilter forced to adbe.pkcs7.detached, and any other
				/// handler is left as it is.
				/// </summary>
				static Int32 MakeSignatureDict(ISignatureDoc doc, out PrivateKey key)
				{
					string needsAP = doc.GetInfo(doc.Root, "/AcroForm*/NeedAppearances*");
					if (needsAP == "true") { doc.SetInfo(doc.Root, "/AcroForm*/NeedAppearances:Del", ""); }
					Int32 theSigID = doc.FindPrivateKey(out key);
					Boolean badValue = false;
					Int32 scratchID = doc.GetInfoInt(theSigID, "/V:Ref");
					if (scratchID == 0)
					{
						String objStr = doc.GetInfo(theSigID, "/V");
						if (objStr.Length < 4 || !objStr.StartsWith("<<", StringComparison.Ordinal))
						{
							badValue = true;
							objStr = "<<>>";
						}
						scratchID = doc.AddObject(objStr);
						doc.SetInfo(theSigID, "/V:Ref", scratchID);
					}
					String defSigHandler = "Adobe.PPKLite";
					String handler;
					if (badValue || (handler = doc.GetInfo(scratchID, "/Filter*:Name")).Length == 0)
					{
						doc.SetInfo(scratchID, "/Filter:Name", defSigHandler);
						doc.SetInfo(scratchID, "/SubFilter:Name", "adbe.pkcs7.detached");
					}
					else if (handler == defSigHandler)
					{
						if (doc.GetInfo(scratchID, "/SubFilter*:Name") != "adbe.pkcs7.detached")
						{
							doc.SetInfo(scratchID, "/SubFilter:Name", "adbe.pkcs7.detached");
						}
					}
					return scratchID;
				}
				/// <summary>
				/// Linear search returning the offset of the first place whose first compareLen
				/// characters match seq, or -1. compareLen is capped at seq.Length, yet the whole
				/// of seq must fit before len. Each byte is compared to a UTF-16 code, so only
				/// ASCII sequences can match.
				/// </summary>
				static Int64 IndexOf(IntPtr data, Int64 len, string seq, Int32 compareLen)
				{
					if (compareLen > seq.Length) { compareLen = seq.Length; }
					if (compareLen <= 0) { return -1; }
					Int32 ofs = 0;
					for (Int64 pos = 0; pos <= len - seq.Length; pos++)
					{
						Int32 i = 0;
						while (SafeUtils.Marshal_ReadByte(data, ofs + i) == seq[i])
						{
							if (++i >= compareLen) { return pos; }
						}
						// The offset is kept in Int32 range by moving the base pointer forward
						// once it nears Int32.MaxValue, so buffers over 2 GB can be scanned.
						if (++ofs > Int32.MaxValue - compareLen) {
							data = data.Offset(ofs);
							ofs = 0;
						}
					}
					return -1;
				}
				/// <summary>
				/// Same search as the string overload, over a byte sequence.
				/// </summary>
				static Int64 IndexOf(IntPtr data, Int64 len, Byte[] seq, Int32 compareLen)
				{
					if (compareLen > seq.Length) { compareLen = seq.Length; }
					if (compareLen <= 0) { return -1; }
					Int32 ofs = 0;
					for (Int64 pos = 0; pos <= len - seq.Length; pos++)
					{
						Int32 i = 0;
						while (SafeUtils.Marshal_ReadByte(data, ofs + i) == seq[i])
						{
							if (++i >= compareLen) { return pos; }
						}
						if (++ofs > Int32.MaxValue - compareLen) {
							data = data.Offset(ofs);
							ofs = 0;
						}
					}
					return -1;
				}
				/// <summary>
				/// Writes the low byte of each character, so s must be ASCII.
				/// </summary>
				static void CopyToData(String s, IntPtr data, Int64 index)
				{
					data = data.Offset(index);
					for (Int32 i = 0; i < s.Length; i++)
					{
						SafeUtils.Marshal_WriteByte(data, i, (Byte)s[i]);
					}
				}
				/// <summary>
				/// Random decimal digits: each non-zero random byte becomes its value mod 10, so
				/// 203 gives '3'; a length of 0 gives an empty string.
				/// </summary>
				static String FillerString(Int32 length)
				{
					Byte[] test = new Byte[length];
					using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider()) { rng.GetNonZeroBytes(test); }
					Char[] c = new Char[length];
					for (Int32 i = 0; i < length; i++)
					{
						c[i] = (Char)(test[i] % 10 + '0');
					}
					return new string(c);
				}
				/// <summary>
				/// Writes '&lt;', two upper-case hex digits per byte, '0' padding and '&gt;' into
				/// exactly padSrcToLength bytes. For 3 bytes and a width of 20 that is 1 + 6 + 12 +
				/// 1 = 20. The caller must ensure 2 * src.Length + 2 &lt;= padSrcToLength,
				/// otherwise no padding is written and the result is wider. Returns the offset just
				/// after '&gt;'.
				/// </summary>
				static Int64 CopyHexString(IntPtr dest, Int64 index, Byte[] src, Int32 padSrcToLength, Char[] outString)
				{
					dest = dest.Offset(index);
					SafeUtils.Marshal_WriteByte(dest, (Byte)'<');
					Int32 destOfs = 1;
					for (Int32 srcOfs = 0; srcOfs < src.Length; srcOfs++)
					{
						UInt32 i = (UInt32)src[srcOfs] >> 4;
						SafeUtils.Marshal_WriteByte(dest, destOfs, (Byte)(i < 10 ? i + 48 : i - 10 + 65));
						i = src[srcOfs] & 15u;
						SafeUtils.Marshal_WriteByte(dest, destOfs + 1, (Byte)(i < 10 ? i + 48 : i - 10 + 65));
						if (outString != null) { outString[srcOfs] = (Char)src[srcOfs]; }
						destOfs += 2;
					}
					Int32 endStuff = padSrcToLength - src.Length * 2 - 2;
                    for (Int32 i = 0; i < endStuff; i++)
                    {
                        SafeUtils.Marshal_WriteByte(dest, destOfs, (Byte)'0');
                        destOfs++;
                    }
                    SafeUtils.Marshal_WriteByte(dest, destOfs, (Byte)'>');
					return index + destOfs + 1;
				}
			}
		}

		public sealed class Verifier
		{
			ISignatureDoc mDoc;
			Int32 mSignatureID;
			String mSubFilter;
			DateTime mSigningTime;
			/// <summary>
			/// Cached by CreateCms; null until CheckDocument has built it.
			/// </summary>
			SignedCms mCms;
			/// <summary>
			/// Set by SanityCheckSignature while the byte ranges are read; once true it stays true.
			/// </summary>
			Boolean mUnsecure;
			/// <summary>
			/// Decided by CheckEncoding in the constructor, which therefore throws for an empty or
			/// unknown subfilter.
			/// </summary>
			Boolean mDetached;


			public Verifier(ISignatureDoc inDoc, Int32 inSignatureID, String inSubFilter, DateTime inSigningTime)
			{
				mDoc = inDoc;
				mSignatureID = inSignatureID;
				mSubFilter = inSubFilter;
				mSigningTime = inSigningTime;
				mDetached = CheckEncoding();
			}

			/// <summary>
			/// Errors from CreateCms propagate, because it is outside the try; only a hash or
			/// signature mismatch gives false. CheckSignature(true) checks the signature alone and
			/// leaves certificate validation to the other methods.
			/// </summary>
			public Boolean CheckDocument()
			{
				SignedCms cms = CreateCms();
				try
				{
					cms.CheckHash();
					cms.CheckSignature(true);
					return true;
				}
				catch
				{
				}
				return false;
			}

			/// <summary>
			/// Compares the thumbprint hex string of every chain element, leaf included, with the
			/// user's list, so any match is enough.
			/// </summary>
			static bool IsChainHasTrustAnchor(X509Chain chain, List<string> trustAnchorHashes)
			{
				foreach (X509ChainElement element in chain.ChainElements)
				{
					if (trustAnchorHashes.Contains(element.Certificate.GetCertHashString()))
						return true;
				}

				return false;
			}

			enum WindowsCertStoreResultPolicy
			{
				Ignore,
				Embrace //When it reports some policy problem which is not a real risk,
				// we could still report that it's a good chain if that does occur to be a good chain.
			}

			/// <summary>
			///  Get the certificate chain from leaf to root, check
			/// 1) the chain can be built at the signing time, using the given certs as extra store
			/// 2) apart from an untrusted root, no chain status problem is reported
			/// 3) one of the certificates in the chain is among the user's trust anchors
			/// 
			/// With WindowsCertStoreResultPolicy.Embrace a chain that the Windows Certificate Store accepts is good at once.
			/// </summary>
			bool ValidateCertificatePath(X509Certificate2 signerCert, X509Certificate2Collection store, WindowsCertStoreResultPolicy wcsrp)
			{
				X509Chain chain = new X509Chain();

				// This version use the new full chain verification algorithm : intuitively checking
				// the lower stream certificates against the upper stream trust anchor.

				chain.ChainPolicy.VerificationTime = mSigningTime;
				// The chain is judged as of the signing time, without revocation checks, with the
				// document's certificates as extra candidates.
				chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;

				chain.ChainPolicy.ExtraStore.AddRange(store);

				bool verified = chain.Build(signerCert);

				// Only Embrace accepts a successful Build outright. Otherwise, or when Build
				// fails, ChainStatus is inspected, and All over an empty status list is true.
				if (wcsrp == WindowsCertStoreResultPolicy.Embrace)
					if (verified) return true;

				// Upstream certificates are valid + leaf certificate is valid + there is a trust anchor that the leaf certificate signed.
				return chain.ChainStatus.All(s =>
					// key requirements
					(s.Status & ~X509ChainStatusFlags.UntrustedRoot) == 0
					) && IsChainHasTrustAnchor(chain, mDoc.CertificatesFromUser.CertificateHashes);
			}

			/// <summary>
			/// Every signer must pass; a CMS with no SignerInfos passes.
			/// </summary>
			bool ValidateCertificatePath(SignedCms cms, WindowsCertStoreResultPolicy wcsrp)
			{
				foreach (SignerInfo ks in cms.SignerInfos)
				{
					if (!ValidateCertificatePath(ks.Certificate, cms.Certificates, wcsrp))
						return false;
				}
				return true;
			}

			static bool IsCertificateValidWhen(X509Certificate2 cert, DateTime time)
			{
				return time.CompareTo(cert.NotBefore) >= 0 && time.CompareTo(cert.NotAfter) <= 0;
			}

			/// <summary>
			/// Tries each document certificate as the leaf, with the user's certificates as the
			/// extra store, and returns true at the first one that validates. No document
			/// certificates gives false; user certificates are required only when the document has
			/// some.
			/// </summary>
			bool ValidateCertificateSimpleMatching(X509Certificate2Collection certsFromDoc)
			{
				if (mDoc.CertificatesFromUser.Certificates.Count == 0 && certsFromDoc.Count != 0)
				{
					// throw a dedicated exception
					// and catch it in upper level after call this method.
					throw new NoTrustAnchorsException();
				}

				foreach (X509Certificate2 signercert in certsFromDoc)
				{
					if (ValidateCertificatePath(signercert, mDoc.CertificatesFromUser.Certificates, WindowsCertStoreResultPolicy.Ignore))
						return true;
				}
				return false;
			}

			/// <summary>
			/// Chooses full chain validation against the signers or simple matching of any embedded
			/// certificate.
			/// </summary>
			public Boolean CheckSignature(Boolean entireChainTrust)
			{
				if (mCms == null) { throw PDFException.Create("CheckDocument has not been called."); }
				try
				{
					return entireChainTrust ?
						ValidateCertificatePath(mCms, WindowsCertStoreResultPolicy.Embrace) :
						ValidateCertificateSimpleMatching(mCms.Certificates);
				}
				catch (NoTrustAnchorsException)
				// this has to be catch here, rather than in ValidateCertificatePath,
				// because only in this method, we knows whether this should be treated as exception or not,
				// and eventually report it to the caller if so.
				{
					throw; 
				}
				catch
				{
				}
				return false;
			}

			/// <summary>
			/// Every embedded certificate, not just the signer's, must be valid at the signing
			/// time, bounds inclusive; none embedded counts as valid.
			/// </summary>
			public Boolean CheckSignatureTimeValidity()
			{
				if (mCms == null) { throw PDFException.Create("CheckDocument has not been called."); }

				foreach (X509Certificate2 cert in mCms.Certificates)
				{
					if (!IsCertificateValidWhen(cert, mSigningTime))
						return false;
				}
				return true;
			}

			/// <summary>
			/// getting stays true while /ByteRange is read, so a failure there is reported by
			/// CreateCms as a field with no signature. Only the first four entries are used, and
			/// the ranges are checked by SanityCheckSignature before any data is read, then joined
			/// in listed order.
			/// </summary>
			Byte[] GetDocumentData(ref Boolean getting)
			{
				getting = true;
				if (mDoc.GetInfoInt(mSignatureID, "/V*/ByteRange:Count") < 4) { throw PDFException.Create("Invalid Byterange key."); }
				Int64 offset1 = mDoc.GetInfoInt64(mSignatureID, "/V*/ByteRange[0]*:Num");
				Int64 length1 = mDoc.GetInfoInt64(mSignatureID, "/V*/ByteRange[1]*:Num");
				Int64 offset2 = mDoc.GetInfoInt64(mSignatureID, "/V*/ByteRange[2]*:Num");
				Int64 length2 = mDoc.GetInfoInt64(mSignatureID, "/V*/ByteRange[3]*:Num");
				getting = false;
				if (offset1 < 0 || offset2 < 0 || length1 < 0 || length2 < 0) { throw PDFException.Create("Invalid ByteRange."); }
				if (Utilities.ExceedsClrLimit(length1, length2)) { throw PDFException.Create("ByteRange is too large."); }
				SanityCheckSignature(offset1, length1, offset2, length2);
				Int32 len1 = (Int32)length1;
				IntPtr i1 = mDoc.GetUnderlyingStreamData(offset1, len1);
				if (i1 == IntPtr.Zero) { throw PDFException.Create("Invalid ByteRange."); }
				Int32 len2 = (Int32)length2;
				IntPtr i2 = mDoc.GetUnderlyingStreamData(offset2, len2);
				if (i2 == IntPtr.Zero) { throw PDFException.Create("Invalid ByteRange."); }
				Byte[] inputData = new Byte[len1 + len2];
				SafeUtils.Marshal_Copy(i1, inputData, 0, len1);
				SafeUtils.Marshal_Copy(i2, inputData, len1, len2);
				return inputData;
			}

			/// <summary>
			/// Meaningful only after CheckDocument, since the flag is set while the byte ranges are
			/// read.
			/// </summary>
			public Boolean IsUnsecure { get { return mUnsecure; } }

			/// <summary>
			/// Returns the first non-null digest algorithm among the signers, or null if there is
			/// none.
			/// </summary>
			public Oid GetDigestAlgorithm()
			{
				if (mCms == null)
				{
					throw PDFException.Create("CheckDocument has not been called.");
				}
				foreach (SignerInfo info in mCms.SignerInfos)
				{
					Oid digestAlgorithm = info.DigestAlgorithm;
					if (digestAlgorithm != null)
					{
						return digestAlgorithm;
					}
				}
				return null;
			}

			/// <summary>
			/// Marks the signature as unsecure instead of throwing when the ranges do not start
			/// within the first six bytes, or when the gap between them is not optional whitespace,
			/// '&lt;', letters, digits or control characters, '&gt;', then only whitespace or NUL.
			/// An overlapping, touching or oversized gap throws. For [ 0 30000 38002 11998 ] the
			/// 8002 bytes from offset 30000 are examined.
			/// </summary>
			void SanityCheckSignature(Int64 offset1, Int64 length1, Int64 offset2, Int64 length2)
			{
				if (!mUnsecure)
				{
					Int64 documentStart = Math.Min(offset1, offset2);
					if (documentStart > 5)
					{
						mUnsecure = true;
					}
				}

				if (!mUnsecure)
				{
					Int64 end1;
					Int64 difference;
					if (offset1 < offset2)
					{
						end1 = offset1 + length1;
						difference = offset2 - end1;
					}
					else
					{
						end1 = offset2 + length2;
						difference = offset1 - end1;
					}
					if (Utilities.ExceedsClrLimit(difference)) { throw PDFException.Create("Signature is too large."); }
					if (difference <= 0) { throw PDFException.Create("Overlapping ByteRange."); }
					Int32 len = (Int32)difference;
					IntPtr data = mDoc.GetUnderlyingStreamData(end1, len);
					if (data == IntPtr.Zero) { throw PDFException.Create("Invalid ByteRange."); }
					Boolean seenEndingDelimiter = false;
					for (Int32 u = 0; u < len; u++)
					{
						Char c = (Char)SafeUtils.Marshal_ReadByte(data, u);
                        if (!Utilities.IsPdfWhiteSpace(c))
						{
							if (c == '<')
							{
								while (++u < len)
								{
									c = (Char)SafeUtils.Marshal_ReadByte(data, u);
									if (!Char.IsLetterOrDigit(c) && c > ' ')
									{
									    if (c != '>')
                                        {
											mUnsecure = true;
										}
										else
                                        {
                                            seenEndingDelimiter = true;
											while (++u < len)
											{
												c = (Char)SafeUtils.Marshal_ReadByte(data, u);

												if (!Utilities.IsPdfWhiteSpace(c) && c != '\0')
												{
													mUnsecure = true;
													break;
												}
											}
										}
										break;
									}
								}
							}
							else
							{
								mUnsecure = true;
							}
							break;
						}
					}

					// A gap whose '<' is never closed by '>', or that is all whitespace, counts as
					// unsecure.
					if (!seenEndingDelimiter) { mUnsecure = true; }
				}
			}

			/// <summary>
			/// Built once and cached. Errors are rewrapped: PDFExceptions thrown while reading
			/// /ByteRange or for an empty /Contents say the field has no signature, other
			/// PDFExceptions keep their message after "Signature is invalid.", and any other
			/// exception gets just that message.
			/// </summary>
			SignedCms CreateCms()
			{
				if (mCms != null) { return mCms; }
				SignedCms cms;
				Boolean notInit = false;
				try
				{
					ContentInfo contentInfo = new ContentInfo(GetDocumentData(ref notInit));
					cms = new SignedCms(contentInfo, mDetached);
					String str = mDoc.GetInfo(mSignatureID, "/V*/Contents");
					if (str.Length == 0) { notInit = true;
						throw PDFException.Create("Contents key of the signature dictionary is empty.");
					}
					cms.Decode(X509.GetBinaryDataFromPdfString(str));
					// For adbe.x509.rsa_sha1 the certificates are stored outside the CMS, so they
					// are added from the /Cert array before checking.
					if (mSubFilter == "adbe.x509.rsa_sha1")
					{
						Int32 numSigs = mDoc.GetInfoInt(mSignatureID, "/V*/Cert:Count");
						for (Int32 i = 0; i < numSigs; i++)
						{
							string str2 = mDoc.GetInfo(mSignatureID, "/V*/Cert[" + i.ToString(CultureInfo.InvariantCulture) + "]");
							Byte[] bytes = X509.GetBinaryDataFromPdfString(str2);
							cms.Certificates.Add(new X509Certificate2(bytes));
						}
					}
				}
				catch (Exception ex)
				{
					String message = "Signature is invalid.";
					if (ex is PDFException)
					{
						message = (notInit ? "Field contains no signature. " : message + " ") + ex.Message;
					}
					throw PDFException.Create(message, ex);
				}
				return mCms = cms;
			}
			/// <summary>
			/// Only adbe.pkcs7.sha1 carries the signed data inside the CMS; the other two supported
			/// subfilters are verified as detached.
			/// </summary>
			Boolean CheckEncoding()
			{
				Boolean det;
				switch (mSubFilter)
				{
					case null:
					case "":
						throw PDFException.Create("Field contains no signature because no encoding is provided.");
					case "adbe.x509.rsa_sha1":
					case "adbe.pkcs7.detached":
						det = true;
						break;
					case "adbe.pkcs7.sha1":
						det = false;
						break;
					default:
						throw PDFException.Create(String.Format(
							CultureInfo.InvariantCulture,
							"Unable to validate signature because \"{0}\" is not a recognized type of encoding.",
							mSubFilter));
				}
				return det;
			}

			/// <summary>
			/// Throws if no trust anchor is provided to account for a signature.
			/// </summary>
			[Serializable]
			public sealed class NoTrustAnchorsException : Exception
			{
				/// <summary>
				/// Constructs a new instance of this class.
				/// </summary>
				public NoTrustAnchorsException() : base("No certificates given for validation.") { }
			}
		}
	}
}
