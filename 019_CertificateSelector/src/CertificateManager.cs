using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;

namespace CertificateSelector {
	/// <summary>
	/// Store access of CertificateSelectorForm. GetStoreType() is the store type (0 user store, 1 machine
	/// store, 2 PFX file), GetStore() the store (store name or file path as bytes) and GetPassword() its
	/// password. OpenStore() opens the store; ListStoreCertificates() then reports its certificates to
	/// the sink, ListUserStores() and ListMachineStores() report the store names.
	/// </summary>
	internal class CertificateManager {
		/// <summary>
		/// The stores have no enumeration API on this runtime, so the standard store names are listed.
		/// </summary>
		private static readonly string[] storeNames = { "My", "Root", "CA", "Trust", "Disallowed", "AddressBook", "TrustedPeople", "TrustedPublisher" };
		private ICertificateEvents events;
		private int storeType = 0;
		private byte[] store = new byte[0];
		private string password = "";
		private List<(X509Certificate2 Certificate, bool HasKey, AsymmetricKeyParameter Key)> certificates = new List<(X509Certificate2 Certificate, bool HasKey, AsymmetricKeyParameter Key)>();
		private CertificateItem selected = null;
		[System.ThreadStatic]
		private static CertificateManager listing;

		public CertificateManager(object owner, object sink) {
			events = (ICertificateEvents)sink;
		}

		public int GetStoreType() { return storeType; }

		public void SetStoreType(int storeType) { this.storeType = storeType; }

		public byte[] GetStore() { return store; }

		public void SetPassword(string password) { this.password = password; }

		public string GetPassword() { return password; }

		/// <summary>
		/// Opens the store; a PFX file with a wrong password throws.
		/// </summary>
		public void OpenStore(byte[] store) {
			certificates = ReadStore(storeType, store, password);
			this.store = store;
		}

		public void ListUserStores() { foreach (string name in storeNames) events.FireStoreList(name); }

		public void ListMachineStores() { foreach (string name in storeNames) events.FireStoreList(name); }

		public void ListStoreCertificates() {
			listing = this;
			try {
				foreach ((X509Certificate2 Certificate, bool HasKey, AsymmetricKeyParameter Key) entry in certificates) {
					X509Certificate2 cert = entry.Certificate;
					events.FireCertList(cert.RawData, cert.Subject, cert.Issuer, cert.SerialNumber, entry.HasKey);
				}
			}
			finally {
				listing = null;
			}
		}

		public void SelectCertificate(CertificateItem cert) { selected = cert; }

		/// <summary>
		/// The certificates of a store: for the store that ListStoreCertificates() is listing (the form
		/// makes an item of each certificate it reports), the ones it lists, else read from the store.
		/// </summary>
		internal static List<(X509Certificate2 Certificate, bool HasKey, AsymmetricKeyParameter Key)> Certificates(int storeType, byte[] store, string password) {
			CertificateManager open = listing;
			if (open != null && open.storeType == storeType && open.store == store && open.password == password) {
				return open.certificates;
			}
			return ReadStore(storeType, store, password);
		}

		/// <summary>
		/// The certificates of a store, each with whether its private key is at hand; a PFX entry also
		/// gives its private key. PFX files are read with BouncyCastle, which also reads the AES/PBKDF2
		/// protection of current files.
		/// </summary>
		internal static List<(X509Certificate2 Certificate, bool HasKey, AsymmetricKeyParameter Key)> ReadStore(int storeType, byte[] store, string password) {
			List<(X509Certificate2 Certificate, bool HasKey, AsymmetricKeyParameter Key)> found = new List<(X509Certificate2 Certificate, bool HasKey, AsymmetricKeyParameter Key)>();
			if (storeType == 2) {
				Pkcs12Store pfx = new Pkcs12StoreBuilder().Build();
				using (Stream file = File.OpenRead(Base64Helper.GetString(store))) {
					pfx.Load(file, password.ToCharArray());
				}
				foreach (string alias in pfx.Aliases) {
					X509CertificateEntry entry = pfx.GetCertificate(alias);
					if (entry != null) {
						AsymmetricKeyEntry key = pfx.GetKey(alias);
						found.Add((new X509Certificate2(entry.Certificate.GetEncoded()), key != null, key == null ? null : key.Key));
					}
				}
			}
			else {
				using (X509Store certStore = new X509Store(Base64Helper.GetString(store), storeType == 1 ? StoreLocation.LocalMachine : StoreLocation.CurrentUser)) {
					certStore.Open(OpenFlags.ReadOnly);
					foreach (X509Certificate2 cert in certStore.Certificates) {
						found.Add((cert, cert.HasPrivateKey, null));
					}
				}
			}
			return found;
		}
	}
}
