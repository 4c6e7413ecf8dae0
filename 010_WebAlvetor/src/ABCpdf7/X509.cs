using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using WebAlvetor.ABCpdf7.Internal;

namespace WebAlvetor.ABCpdf7
{
	internal static class X509
	{
		internal static byte[] GetBinaryDataFromPdfString(string pdfString)
		{
			// Returns an empty array when the string holds no valid bytes. The first and last
			// characters are treated as delimiters and are never decoded.
			var data = new MemoryStream();

			// Binary strings are a sequence of hexadecimal digits, enclosed in angle brackets,
			// for example, <4E6F762073686D6F7A206B6120706F702E>. If this string has a single
			// trailing digit, as in <901FA3>, it's considered as if the last digit were 0.
			if (pdfString.Length >= 2 && pdfString[0] == '<' && pdfString[pdfString.Length - 1] == '>')
			{
				for (int i = 1; i < pdfString.Length - 1; i++)
				{
					if (Char.IsWhiteSpace(pdfString, i)) { continue; }

					// Convert the leading digit from hex, lower case letters are allowed.
					var hi = pdfString[i];
					// Each digit is mapped to its value 0..15 in place. For example 'c' becomes 12
					// and '7' becomes 7.
					if (hi >= 'a' && hi <= 'f') { hi = (char)(hi - ('a' - 10)); }
					else if (hi >= '0' && hi <= '9') { hi = (char)(hi - '0'); }
					else if (hi >= 'A' && hi <= 'F') { hi = (char)(hi - ('A' - 10)); }
					else { continue; /* wrong char, skipped */ }

					// If the last digit of the trailing group is absent, it's because the real number of digits is odd.
					var j = i + 1;
					while (j < pdfString.Length - 1 && Char.IsWhiteSpace(pdfString, j)) { j++; }
					var lo = j == pdfString.Length - 1 ? '0' : pdfString[j];
					if (lo >= 'a' && lo <= 'f') { lo = (char)(lo - ('a' - 10)); }
					else if (lo >= '0' && lo <= '9') { lo = (char)(lo - '0'); }
					else if (lo >= 'A' && lo <= 'F') { lo = (char)(lo - ('A' - 10)); }
					else { continue; /* wrong char, skipped */ }

					i = j; // To skip the low digit in the pair.
					// With hi 9 and lo 0 this writes 0x90. A single trailing digit in <901FA3 1>
					// also gives 0x10.
					data.WriteByte(Convert.ToByte(lo + 16 * hi));
				}
			}
			// Binary strings may also be written as literal text enclosed in parentheses,
			// such as (This is a string). A backslash followed by CR LF continues the line.
			// Backslash and parentheses characters may be escaped with a backslash, as in
			// (This is a string with \( unbalanced parentheses \))
			// The escapes \n, \r, \t, \b and \f are recognized as well. A backslash followed
			// by three digits is an octal character code, as in \101.
			else
			{
				for (int i = 1; i < pdfString.Length - 1; i++)
				{
					// Characters are narrowed to a byte, so only codes below 256 survive
					// unchanged.
					if (pdfString[i] != '\\') { data.WriteByte((byte)pdfString[i]); continue; }
					// The i + 2 bound keeps the CR LF check inside the closing delimiter.
					if (i < pdfString.Length - 2 && pdfString[i + 1] == '\r' && pdfString[i + 2] == '\n') { i += 2; continue; }

					var ch = pdfString[i + 1];
					switch (ch)
					{
						case 'n': data.WriteByte(10); i++; break;
						case 'r': data.WriteByte(13); i++; break;
						case 't': data.WriteByte(9); i++; break;
						case 'b': data.WriteByte(8); i++; break;
						case 'f': data.WriteByte(12); i++; break;
						case '(': data.WriteByte(40); i++; break;
						case ')': data.WriteByte(41); i++; break;
						case '\\': data.WriteByte(92); i++; break;
						default:
							// Up to the closing delimiter, exactly three digits are needed. With
							// fewer, the backslash is dropped and the following characters are
							// copied as literal text.
							if (i < pdfString.Length - 3 && Char.IsDigit(pdfString, i + 1) && Char.IsDigit(pdfString, i + 2) && Char.IsDigit(pdfString, i + 3))
							{
								// Example: \101 gives 1*64 + 0*8 + 1 = 65. Values above 255, such
								// as \777, are truncated by the byte cast.
								var code = byte.Parse(pdfString.Substring(i + 1, 1)) * 8 * 8
									+ byte.Parse(pdfString.Substring(i + 2, 1)) * 8
									+ byte.Parse(pdfString.Substring(i + 3, 1));
								data.WriteByte((byte)code);
								i += 3;
							}
							break;
					}
				}
			}

			return data.ToArray();
		}

		/// <summary>
		/// Returns the index of the first position where the first bytesToCompare characters match,
		/// or -1. The search stops substring.Length bytes before the end, so a match in that tail
		/// is not found.
		/// </summary>
		internal static int FindSubArray(byte[] array, string substring, int bytesToCompare)
		{
			if (bytesToCompare > substring.Length) bytesToCompare = substring.Length;
			// A zero or negative count, or an empty substring, means there is nothing to compare.
			if (bytesToCompare <= 0) return -1;
			for (int i = 0; i < array.Length - substring.Length; i++)
			{
				for (int j = 0; array[i + j] == substring[j]; j++)
				{
					if (j == bytesToCompare - 1) return i;
				}
			}
			return -1;
		}

		internal static int FindSubArray(byte[] array, byte[] subarray, int bytesToCompare)
		{
			if (bytesToCompare > subarray.Length) bytesToCompare = subarray.Length;
			if (bytesToCompare <= 0) return -1;
			for (int i = 0; i < array.Length - subarray.Length; i++)
			{
				for (int j = 0; array[i + j] == subarray[j]; j++)
				{
					if (j == bytesToCompare - 1) return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// The caller must make sure index + s.Length fits inside data.
		/// </summary>
		internal static void CopyString2Array(string s, byte[] data, int index)
		{
			for (int i = 0; i < s.Length; i++) data[index + i] = (byte)s[i];
		}

		internal static void WriteHexString(Stream stream, byte[] contents)
		{
			stream.WriteByte((byte)'<');
			for (int i = 0; i < contents.Length; i++)
			{
				// Uppercase, two digits per byte. For example 10 is written as "0A".
				var t = contents[i].ToString("X2");
				stream.WriteByte((byte)t[0]);
				stream.WriteByte((byte)t[1]);
			}
			stream.WriteByte((byte)'>');
		}

		internal static string RandomString(int length)
		{
			var s = new StringBuilder(length);
			var data = new byte[length];

			var gen = new RNGCryptoServiceProvider();
			// The data returned is cryptographically random, but we only need digits.
			gen.GetNonZeroBytes(data);
			// Non-zero bytes are used, so a leading "0" is still possible (for example from byte
			// 10). The digits are never all the same because of the filler itself.
			for (int i = 0; i < length; i++) s.Append((data[i] % 10).ToString());

			return s.ToString();
		}

		public class PrivateKey
		{
			private PdfPKCS7 PKCS;
			private CmsSigner Signer;
			private bool Silent;
			public string SignerName;
			public DateTime SigningTime;

			private int _pkcsSigningTimeLength;
			/// <summary>
			/// This is the length of a trial encoding, used to size the placeholder. It is cached
			/// until a Sign call resets it to 0.
			/// </summary>
			public int PKCSSigningTimeLength
			{
				get
				{
					if (_pkcsSigningTimeLength <= 0)
					{
						if (Signer == null)
						{
							byte[] contents = PKCS.GetEncoded(SigningTime);
							_pkcsSigningTimeLength = contents.Length;
						}
						else
						{
							// A one-byte detached dummy content is signed only to measure the size
							// of the CMS encoding.
							var p = new SignedCms(new ContentInfo(new byte[1]), true);
							p.ComputeSignature(Signer, Silent);
							_pkcsSigningTimeLength = p.Encode().Length;
						}
					}
					return _pkcsSigningTimeLength;
				}
			}

			/// <summary>
			/// Signs the two byte ranges on either side of the contents placeholder, as one
			/// concatenated message.
			/// </summary>
			public byte[] GetPKCSSigningTime(byte[] data0, int index0, int count0, byte[] data1, int index1, int count1)
			{
				if (Signer == null)
				{
					PKCS.Update(data0, index0, count0);
					PKCS.Update(data1, index1, count1);
					byte[] sig = PKCS.GetEncoded(SigningTime);
					_pkcsSigningTimeLength = sig.Length;
					return sig;
				}

				var data = new byte[count0 + count1];
				Array.Copy(data0, index0, data, 0, count0);
				Array.Copy(data1, index1, data, count0, count1);
				var p = new SignedCms(new ContentInfo(data), true);
				p.ComputeSignature(Signer, Silent);
				return p.Encode();
			}

			/// <summary>
			/// Initializes x509 private key.
			/// </summary>
			/// <param name="inStream">Certificate stream in PFX format. PFX format is to store
			///		certificates and the private keys in binary form.</param>
			/// <param name="inPassword">Password for the PFX data.</param>
			public void Sign(Stream inStream, string inPassword)
			{
				// Loading the PFX key store.
				var bc = new org.bouncycastle.pkcs.PKCS12Store(inStream, inPassword.ToCharArray());

				// Finding the first key entry in the key store.
				string alias = null;
				System.Collections.IEnumerator iter = bc.aliases();
				while (true)
				{
					// Only the first key entry is used. An empty store throws.
					if (!iter.MoveNext()) throw PDFException.Create("The key entry was not found in pfx file.");
					alias = (string)iter.Current;
					if (bc.isKeyEntry(alias)) break;
				}
				var pk = bc.getKey(alias).getKey();
				var ce = bc.getCertificateChain(alias);

				// Look at certificate chain first, use certificate data when there's no chain.
				if (ce == null)
				{
					iter = bc.aliases();
					while (true)
					{
						if (!iter.MoveNext()) throw PDFException.Create("Certificate was not found in pfx file.");
						alias = (string)iter.Current;
						// When the key has no chain, the first non-key alias that has a chain
						// supplies the certificates.
						if (bc.isKeyEntry(alias)) continue;

						ce = bc.getCertificateChain(alias);
						if (ce != null) break;
					}
				}

				var chain = new org.bouncycastle.x509.X509Certificate[ce.Length];
				for (int i = 0; i < ce.Length; i++)
				{
					chain[i] = ce[i].getCertificate();
				}

				PKCS = new PdfPKCS7(pk, chain);
				// chain[0] is taken as the signer's certificate.
				SignerName = PdfPKCS7.GetSignerName(chain[0]);
				SigningTime = DateTime.Now;

				_pkcsSigningTimeLength = 0;
			}

			/// <param name="cert">X509 Certificate with private key.</param>
			/// <param name="silent">Whether the signature is computed without prompting the user.</param>
			public void Sign(X509Certificate2 cert, bool silent)
			{
				if (!cert.HasPrivateKey) throw PDFException.Create("Certificate does not have a private key.");

				Silent = silent;
				Signer = new CmsSigner(cert);
				// Only the end certificate is embedded, which keeps the signature size
				// predictable.
				Signer.IncludeOption = X509IncludeOption.EndCertOnly;

				// Trying to extract common name of the signer.
				using (var stream = new MemoryStream(cert.SubjectName.RawData))
				{
					var a = new org.bouncycastle.asn1.ASN1InputStream(stream);
					var name = new org.bouncycastle.asn1.x509.X509Name((org.bouncycastle.asn1.ASN1Sequence)a.readObject());
					int cn = name.getOrdering().IndexOf(org.bouncycastle.asn1.x509.X509Name.CN);
					// Falls back to an empty name when there is no CN or its value is not a
					// string.
					SignerName = cn >= 0 ? name.getValues()[cn] as string ?? "" : "";
				}

				SigningTime = DateTime.Now;
				Signer.SignedAttributes.Add(new Pkcs9SigningTime(SigningTime));

				_pkcsSigningTimeLength = 0;
			}
		}

		public class Signer
		{
			public static bool NeedsSigning(ISignatureDoc theDoc)
			{
				PrivateKey pk;
				// A positive id means a signature field has a key waiting to be applied.
				return theDoc.FindPrivateKey(out pk) > 0;
			}

			public static void Save(ISignatureDoc theDoc, string thePath)
			{
				using (var stm = new FileStream(thePath, FileMode.Create))
				{
					X509.Signer.Save(theDoc, stm);
				}
			}

			public static MemoryStream GetMemoryStream(ISignatureDoc theDoc)
			{
				var stm = new MemoryStream();

				try
				{
					X509.Signer.Save(theDoc, stm);
				}
				catch
				{
					// The stream is returned open on success, and the caller owns it.
					stm.Close();
					throw;
				}
				return stm;
			}

			public static byte[] GetData(ISignatureDoc theDoc)
			{
				using (MemoryStream stm = GetMemoryStream(theDoc))
				{
					return stm.ToArray();
				}
			}

			public static void Save(ISignatureDoc theDoc, Stream theStm)
			{
				// Stops viewers from regenerating appearances, which would change the signed
				// bytes.
				theDoc.SetInfo(theDoc.Root, "/AcroForm*/NeedAppearances", "false");
				int sigID = theDoc.FindPrivateKey(out PrivateKey pk);

				// A random 64-character marker, so the placeholder can be found uniquely in the
				// serialized data.
				var byteRange = "ABCstub" + RandomString(64 - "ABCstub".Length);
				// Counts of digits double, because Contents is written as hex and each byte takes
				// two digits.
				var pkcsSigningTime = RandomString(pk.PKCSSigningTimeLength);

				int sigValueID = int.Parse(theDoc.GetInfo(sigID, "/V:Ref"));
				theDoc.SetInfo(sigValueID, "/ByteRange:Name", byteRange);
				theDoc.SetInfo(sigValueID, "/Contents:Text[Hex*NoBreak]", pkcsSigningTime);

				byte[] data = theDoc.GetDataInternal();
				int dataLen = data.Length;
				// One extra character for the delimiter just before the marker. The range text is
				// padded to fill it exactly.
				int rangeLen = byteRange.Length + 1;

				byte[] byteRangeText = theDoc.ConvertTextToDataInternal(sigValueID, pkcsSigningTime, true, true);
				int byteRangeTextLen = byteRangeText.Length;

				// Locating the byte range and contents placeholders in the document data.
				int rangeOffset = X509.FindSubArray(data, byteRange, 64) - 1;
				int sigOffset = X509.FindSubArray(data, byteRangeText, 64);
				int sigOffsetEnd = sigOffset + byteRangeTextLen;
				// Example: a 1000-byte file with contents at 400..600 gives "[ 0 400 600 400 ]".
				// The file size must not change after this point.
				string rangeString = $"[ 0 {sigOffset} {sigOffsetEnd} {dataLen - sigOffsetEnd} ]";
				rangeString = rangeString.PadRight(rangeLen, ' ');

				// The range is written before hashing, so the signed bytes include it.
				X509.CopyString2Array(rangeString, data, rangeOffset);
				byte[] signedData = pk.GetPKCSSigningTime(data, 0, sigOffset, data, sigOffsetEnd, dataLen - sigOffsetEnd);

				// Saving data until contents begin.
				theStm.Write(data, 0, sigOffset);

				// Saving signed data.
				X509.WriteHexString(theStm, signedData);
				// A shorter signature leaves hex digits unused, and those are turned into spaces.
				if (signedData.Length < pkcsSigningTime.Length)
				{
					// Each byte takes two hex digits.
					int clearLen = (pkcsSigningTime.Length - signedData.Length) * 2;
					// These are the last digits before the closing '>' of the placeholder. The new
					// '>' has already been written after the signature.
					int clearOffset = sigOffsetEnd - clearLen;

					// Blanking the unused placeholder digits.
					for (int i = clearOffset; i < sigOffsetEnd; i++)
					{
						// 32 is the ASCII space.
						data[i] = 32;
					}

					// Writing the blanks too, so the offsets stay unchanged.
					sigOffsetEnd = clearOffset;
				}

				// Saving everything after contents.
				theStm.Write(data, sigOffsetEnd, dataLen - sigOffsetEnd);
			}
		}

		public class Verifier
		{
			internal static void Verify(
				ISignatureDoc theDoc, int theSigID, string inSubFilter, DateTime inSigningUtcTime,
				out bool outModified, out bool outCertified)
			{
				string cont = theDoc.GetInfo(theSigID, "/V*/Contents");
				if (cont.Length == 0) throw PDFException.Create("Contents key of the signature dictionary is empty.");

				int rc = theDoc.GetInfoInt(theSigID, "/V*/ByteRange:Count");
				if (rc < 4) throw PDFException.Create("Invalid Byterange key.");
				int range0 = theDoc.GetInfoInt(theSigID, "/V*/ByteRange[0]");
				int range1 = theDoc.GetInfoInt(theSigID, "/V*/ByteRange[1]");
				int range2 = theDoc.GetInfoInt(theSigID, "/V*/ByteRange[2]");
				int range3 = theDoc.GetInfoInt(theSigID, "/V*/ByteRange[3]");
				// The first range starts at the beginning of the file and the second one follows the contents.
				if (range0 != 0 || range1 < 0 || range2 < 0 || range3 < 0 || range2 < range1
					|| (long)range2 + range3 > int.MaxValue)
					throw PDFException.Create("Invalid Byterange key.");

				byte[] sigData = X509.GetBinaryDataFromPdfString(cont);
				PdfPKCS7 pkcs;
				if (inSubFilter == "adbe.x509.rsa_sha1")
				{
					var certBytes = new System.Collections.Generic.List<byte[]>();
					for (int i = 0; i < theDoc.GetInfoInt(theSigID, "/V*/Cert:Count"); i++)
					{
						string cert = theDoc.GetInfo(theSigID, "/V*/Cert[" + i + "]");
						byte[] certBytesItem = X509.GetBinaryDataFromPdfString(cert);
						certBytes.Add(certBytesItem);
					}
					pkcs = new PdfPKCS7(sigData, certBytes);
				}
				else
				{
					pkcs = new PdfPKCS7(sigData);
				}

				byte[] tmp = null;

				// A short or missing read is skipped silently, which leaves the hash incomplete so
				// Verify fails.
				tmp = theDoc.GetUnderlyingStreamData(range0, range1);
				if (tmp != null && tmp.Length >= range1) { pkcs.Update(tmp, 0, range1); }

				tmp = theDoc.GetUnderlyingStreamData(range2, range3);
				if (tmp != null && tmp.Length >= range3) { pkcs.Update(tmp, 0, range3); }

				// A failed digest or signature check is reported as the document being modified.
				outModified = !pkcs.Verify();
				org.bouncycastle.x509.X509Certificate[] certs = pkcs.Certificates;
				// Trust is judged at the given signing time against the document's certificate
				// store.
				outCertified = theDoc.CertificateStore.VerifyCertificates(certs, inSigningUtcTime);
			}
		}

		public interface ISignatureDoc
		{
			CertificateStore CertificateStore
			{
				get;
			}

			int Root
			{
				get;
			}

			string GetInfo(int id, string type);

			int GetInfoInt(int id, string type);

			void SetInfo(int id, string type, string info);

			byte[] GetDataInternal();

			byte[] ConvertTextToDataInternal(int id, string s, bool hex, bool noBreak);

			byte[] ConvertTextToDataInternal(int id, byte[] s, bool hex, bool noBreak);

			byte[] GetUnderlyingStreamData(int inOffset, int inLength);

			int FindPrivateKey(out PrivateKey outKey);
		}
	}
}
