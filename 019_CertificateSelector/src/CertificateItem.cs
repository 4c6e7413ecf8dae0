using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Utilities;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.X509;
using BcCertificate = Org.BouncyCastle.X509.X509Certificate;

namespace CertificateSelector {
	/// <summary>
	/// One certificate or key picked in CertificateSelectorForm, read when it is made. Kinds
	/// (GetKind()): 0 user store, 1 machine store, 2 PFX file, 6 PEM key file, 8 certificate or public
	/// key file, 9 certificate or public key data, 10 SSH public key data, 13 SSH public key file, 14
	/// PuTTY (PPK) key file. GetStore() is the store name, file path or data as bytes, GetPassword()
	/// its password. The subject "*" takes the first certificate of a store, or stands for a key
	/// without certificate.
	/// </summary>
	public class CertificateItem {
		private int kind;
		private byte[] store;
		private string password;
		private string subject;
		private string issuer = "";
		private string expiry = "";
		private string privateKey = "";
		private byte[] publicKey = new byte[0];

		public CertificateItem(int kind, byte[] store, string password, string subject) {
			this.kind = kind;
			this.store = store;
			this.password = password;
			this.subject = subject;
			switch (kind) {
				case 0:
				case 1:
				case 2:
					foreach ((X509Certificate2 Certificate, bool HasKey, AsymmetricKeyParameter Key) entry in CertificateManager.Certificates(kind, store, password)) {
						if (subject == "*" || Base64Helper.OrdinalEquals(entry.Certificate.Subject, subject)) {
							SetCertificate(new X509CertificateParser().ReadCertificate(entry.Certificate.RawData));
							if (entry.Key != null) {
								privateKey = PemText(entry.Key);
							}
							return;
						}
					}
					throw new CryptographicException("Certificate not found: " + subject);
				case 6:
					ReadPem(File.ReadAllText(Base64Helper.GetString(store)));
					break;
				case 8:
					ReadPublic(File.ReadAllBytes(Base64Helper.GetString(store)));
					break;
				case 9:
					ReadPublic(store);
					break;
				case 10:
					ReadSsh(Base64Helper.GetString(store));
					break;
				case 13:
					ReadSsh(File.ReadAllText(Base64Helper.GetString(store)));
					break;
				case 14:
					ReadPpk(File.ReadAllLines(Base64Helper.GetString(store)));
					break;
			}
		}

		public CertificateItem(int kind, string store, string password, string subject) : this(kind, Base64Helper.GetBytes(store), password, subject) {
		}

		public CertificateItem(byte[] encoded) : this(9, encoded, "", "*") {
		}

		public CertificateItem(string file) : this(8, file, "", "*") {
		}

		public int GetKind() { return kind; }

		public byte[] GetStore() { return store; }

		public string GetPassword() { return password; }

		/// <summary>
		/// The private key as PEM text, empty when the source holds none.
		/// </summary>
		public string GetPrivateKey() { return privateKey; }

		/// <summary>
		/// The public key as text bytes: PEM for certificates and PEM keys, an OpenSSH line for SSH and
		/// PPK keys.
		/// </summary>
		public byte[] GetPublicKey() { return publicKey; }

		public string GetSubject() { return subject; }

		public string GetIssuer() { return issuer; }

		/// <summary>
		/// The expiry date as "dd-MMM-yyyy HH:mm:ss" (invariant culture), empty for a key.
		/// </summary>
		public string GetExpiry() { return expiry; }

		private void SetCertificate(BcCertificate cert) {
			X509Certificate2 certificate = new X509Certificate2(cert.GetEncoded());
			subject = certificate.Subject;
			issuer = certificate.Issuer;
			expiry = certificate.NotAfter.ToString("dd-MMM-yyyy HH:mm:ss", CultureInfo.InvariantCulture);
			publicKey = Base64Helper.GetBytes(PemText(cert.GetPublicKey()));
		}

		/// <summary>
		/// A certificate (PEM, DER or Base64 text) or a PEM public key.
		/// </summary>
		private void ReadPublic(byte[] data) {
			string text = Base64Helper.GetString(data);
			object found = text.Contains("-----BEGIN") ? new PemReader(new StringReader(text)).ReadObject()
				: new X509CertificateParser().ReadCertificate(data.Length > 0 && data[0] == 0x30 ? data : Convert.FromBase64String(text));
			if (found is BcCertificate) {
				SetCertificate((BcCertificate)found);
			}
			else if (found is AsymmetricKeyParameter && !((AsymmetricKeyParameter)found).IsPrivate) {
				publicKey = Base64Helper.GetBytes(PemText(found));
			}
			else {
				throw new CryptographicException("No certificate or public key found.");
			}
		}

		/// <summary>
		/// A PEM private key, encrypted or not; a wrong passphrase throws. A PEM certificate or public
		/// key is taken as kind 8 would take it.
		/// </summary>
		private void ReadPem(string text) {
			object found = new PemReader(new StringReader(text), new Passphrase(password)).ReadObject();
			AsymmetricKeyParameter key = found is AsymmetricCipherKeyPair ? ((AsymmetricCipherKeyPair)found).Private : found as AsymmetricKeyParameter;
			if (key == null || !key.IsPrivate) {
				ReadPublic(Base64Helper.GetBytes(text));
				return;
			}
			privateKey = PemText(key);
			AsymmetricKeyParameter pub = found is AsymmetricCipherKeyPair ? ((AsymmetricCipherKeyPair)found).Public : PublicOf(key);
			if (pub != null) {
				publicKey = Base64Helper.GetBytes(PemText(pub));
			}
		}

		/// <summary>
		/// An OpenSSH public key line: "type base64-blob [comment]".
		/// </summary>
		private void ReadSsh(string text) {
			string[] fields = text.Trim().Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
			if (fields.Length < 2) {
				throw new FormatException("Not an SSH public key.");
			}
			byte[] blob = Convert.FromBase64String(fields[1]);
			int offset = 0;
			if (Base64Helper.GetString(SshString(blob, ref offset)) != fields[0]) {
				throw new FormatException("The SSH key type does not match its data.");
			}
			OpenSshPublicKeyUtilities.ParsePublicKey(blob);
			publicKey = Base64Helper.GetBytes(string.Join(" ", fields));
		}

		/// <summary>
		/// A PuTTY key file, format 2 or 3, plain or aes256-cbc encrypted. The MAC over the key is
		/// checked, so a wrong passphrase throws.
		/// </summary>
		private void ReadPpk(string[] lines) {
			Dictionary<string, string> fields = new Dictionary<string, string>();
			for (int i = 0; i < lines.Length; i++) {
				int colon = lines[i].IndexOf(": ");
				if (colon > 0) {
					string name = lines[i].Substring(0, colon), value = lines[i].Substring(colon + 2).Trim();
					if (name.EndsWith("-Lines")) {
						int count = int.Parse(value, CultureInfo.InvariantCulture);
						value = string.Join("", lines, i + 1, count);
						i += count;
					}
					fields[name] = value;
				}
			}
			string algorithm;
			bool version3 = fields.TryGetValue("PuTTY-User-Key-File-3", out algorithm);
			if (!version3 && !fields.TryGetValue("PuTTY-User-Key-File-2", out algorithm)) {
				throw new CryptographicException("Not a PuTTY key file.");
			}
			bool encrypted = fields["Encryption"] != "none";
			byte[] publicBlob = Convert.FromBase64String(fields["Public-Lines"]), privateBlob = Convert.FromBase64String(fields["Private-Lines"]);
			byte[] passphrase = encrypted ? Encoding.UTF8.GetBytes(password) : new byte[0];
			// Format 3: Argon2 gives the AES key, IV and MAC key (all zero when not encrypted).
			// Format 2: SHA-1 of the passphrase gives them, the IV is zero.
			byte[] secrets = new byte[80];
			HMAC mac;
			if (version3) {
				if (encrypted) {
					string kdf = fields["Key-Derivation"];
					Argon2BytesGenerator argon2 = new Argon2BytesGenerator();
					argon2.Init(new Argon2Parameters.Builder(kdf == "Argon2d" ? Argon2Parameters.Argon2d : kdf == "Argon2i" ? Argon2Parameters.Argon2i : Argon2Parameters.Argon2id)
						.WithVersion(Argon2Parameters.Version13)
						.WithMemoryAsKB(int.Parse(fields["Argon2-Memory"], CultureInfo.InvariantCulture))
						.WithIterations(int.Parse(fields["Argon2-Passes"], CultureInfo.InvariantCulture))
						.WithParallelism(int.Parse(fields["Argon2-Parallelism"], CultureInfo.InvariantCulture))
						.WithSalt(Hex.Decode(fields["Argon2-Salt"])).Build());
					argon2.GenerateBytes(passphrase, secrets);
				}
				mac = new HMACSHA256(secrets.Skip(48).ToArray());
			}
			else {
				using (SHA1 sha1 = SHA1.Create()) {
					sha1.ComputeHash(new byte[] { 0, 0, 0, 0 }.Concat(passphrase).ToArray()).CopyTo(secrets, 0);
					Array.Copy(sha1.ComputeHash(new byte[] { 0, 0, 0, 1 }.Concat(passphrase).ToArray()), 0, secrets, 20, 12);
					mac = new HMACSHA1(sha1.ComputeHash(Encoding.ASCII.GetBytes("putty-private-key-file-mac-key").Concat(passphrase).ToArray()));
				}
			}
			if (encrypted) {
				using (Aes aes = Aes.Create()) {
					aes.Mode = CipherMode.CBC;
					aes.Padding = PaddingMode.None;
					using (ICryptoTransform decryptor = aes.CreateDecryptor(secrets.Take(32).ToArray(), version3 ? secrets.Skip(32).Take(16).ToArray() : new byte[16])) {
						privateBlob = decryptor.TransformFinalBlock(privateBlob, 0, privateBlob.Length);
					}
				}
			}
			MemoryStream macData = new MemoryStream();
			foreach (byte[] part in new byte[][] { Base64Helper.GetBytes(algorithm), Base64Helper.GetBytes(fields["Encryption"]), Base64Helper.GetBytes(fields["Comment"]), publicBlob, privateBlob }) {
				macData.Write(new byte[] { (byte)(part.Length >> 24), (byte)(part.Length >> 16), (byte)(part.Length >> 8), (byte)part.Length }, 0, 4);
				macData.Write(part, 0, part.Length);
			}
			if (!string.Equals(Hex.ToHexString(mac.ComputeHash(macData.ToArray())), fields["Private-MAC"], StringComparison.OrdinalIgnoreCase)) {
				throw new CryptographicException(encrypted ? "Wrong passphrase for the PuTTY key file." : "The PuTTY key file is damaged.");
			}
			AsymmetricKeyParameter pub = OpenSshPublicKeyUtilities.ParsePublicKey(publicBlob), key;
			int offset = 0;
			if (pub is RsaKeyParameters) {
				RsaKeyParameters rsa = (RsaKeyParameters)pub;
				BigInteger d = Mpint(privateBlob, ref offset), p = Mpint(privateBlob, ref offset), q = Mpint(privateBlob, ref offset), iqmp = Mpint(privateBlob, ref offset);
				key = new RsaPrivateCrtKeyParameters(rsa.Modulus, rsa.Exponent, d, p, q, d.Mod(p.Subtract(BigInteger.One)), d.Mod(q.Subtract(BigInteger.One)), iqmp);
			}
			else if (pub is DsaPublicKeyParameters) {
				key = new DsaPrivateKeyParameters(Mpint(privateBlob, ref offset), ((DsaPublicKeyParameters)pub).Parameters);
			}
			else if (pub is ECPublicKeyParameters) {
				key = new ECPrivateKeyParameters(Mpint(privateBlob, ref offset), ((ECPublicKeyParameters)pub).Parameters);
			}
			else if (pub is Ed25519PublicKeyParameters) {
				key = new Ed25519PrivateKeyParameters(SshString(privateBlob, ref offset));
			}
			else {
				throw new NotSupportedException("Unsupported PuTTY key type: " + algorithm);
			}
			privateKey = PemText(key);
			publicKey = Base64Helper.GetBytes(algorithm + " " + Convert.ToBase64String(publicBlob) + " " + fields["Comment"]);
		}

		/// <summary>
		/// The public half of a private key read without it (PKCS#8).
		/// </summary>
		private static AsymmetricKeyParameter PublicOf(AsymmetricKeyParameter key) {
			if (key is RsaPrivateCrtKeyParameters) {
				return new RsaKeyParameters(false, ((RsaPrivateCrtKeyParameters)key).Modulus, ((RsaPrivateCrtKeyParameters)key).PublicExponent);
			}
			if (key is ECPrivateKeyParameters) {
				ECPrivateKeyParameters ec = (ECPrivateKeyParameters)key;
				return new ECPublicKeyParameters(ec.AlgorithmName, ec.Parameters.G.Multiply(ec.D).Normalize(), ec.Parameters);
			}
			if (key is Ed25519PrivateKeyParameters) {
				return ((Ed25519PrivateKeyParameters)key).GeneratePublicKey();
			}
			return null;
		}

		private static string PemText(object value) {
			StringWriter text = new StringWriter();
			PemWriter pem = new PemWriter(text);
			pem.WriteObject(value);
			pem.Writer.Flush();
			return text.ToString();
		}

		/// <summary>
		/// One SSH wire-format string (length-prefixed bytes) at offset, which moves past it.
		/// </summary>
		private static byte[] SshString(byte[] blob, ref int offset) {
			int length = blob[offset] << 24 | blob[offset + 1] << 16 | blob[offset + 2] << 8 | blob[offset + 3];
			byte[] value = new byte[length];
			Array.Copy(blob, offset + 4, value, 0, length);
			offset += 4 + length;
			return value;
		}

		private static BigInteger Mpint(byte[] blob, ref int offset) { return new BigInteger(SshString(blob, ref offset)); }

		private class Passphrase : IPasswordFinder {
			private string password;
			public Passphrase(string password) { this.password = password; }
			public char[] GetPassword() { return password.ToCharArray(); }
		}
	}
}
