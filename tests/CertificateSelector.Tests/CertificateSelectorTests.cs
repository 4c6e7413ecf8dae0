using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using CertificateSelector;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Utilities;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Xunit;

// Runs under Xvfb: the form needs a display.
public class CertificateSelectorTests : IDisposable {
	private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

	public CertificateSelectorTests() { Directory.CreateDirectory(dir); }

	public void Dispose() { Directory.Delete(dir, true); }

	private class Selector : CertificateSelectorForm {
		public Selector(bool privateKeyOnly) : base(privateKeyOnly) { Show(); }
		/// <summary>
		/// Preselects cert; gives the caption of an error box the form showed, or null. The box is
		/// closed, as it would wait for a click.
		/// </summary>
		public string Select(CertificateItem cert) {
			string shown = null;
			using (Timer closer = new Timer { Interval = 200 }) {
				closer.Tick += delegate {
					foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != this).ToArray()) {
						shown = box.Text;
						box.Close();
					}
				};
				closer.Start();
				SetSelectedCertificate(cert);
			}
			return shown;
		}
		public TabControl Tabs { get { return certificateTabs; } }
		public ComboBox UserStores { get { return userStoreComboBox; } }
		public ListView PfxList { get { return pfxCertList; } }
		public TextBox PemText { get { return pemKeyText; } }
	}

	private string OpenSsl(string arguments, string file) {
		ProcessStartInfo start = new ProcessStartInfo("openssl", arguments) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true };
		using (Process process = Process.Start(start)) {
			process.StandardError.ReadToEnd();
			process.WaitForExit();
			Assert.Equal(0, process.ExitCode);
		}
		return Path.Combine(dir, file);
	}

	[Theory]
	[InlineData(false, 7)]
	[InlineData(true, 5)]
	public void FormOpensOnTheUserStores(bool privateKeyOnly, int tabs) {
		using (Selector form = new Selector(privateKeyOnly)) {
			Assert.Equal(tabs, form.Tabs.TabPages.Count);
			Assert.Equal("User Store", form.Tabs.SelectedTab.Text);
			Assert.Equal("My", form.UserStores.SelectedItem);
		}
	}

	[Fact]
	public void PfxFileIsListedWithSubjectAndExpiry() {
		string cert = OpenSsl("req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -days 30 -subj /CN=Selector", "cert.pem");
		string pfx = OpenSsl("pkcs12 -export -in cert.pem -inkey key.pem -out cert.pfx -passout pass:secret", "cert.pfx");
		CertificateItem item = new CertificateItem(2, pfx, "secret", "*");
		// Private-key mode lists only certificates whose key the file holds.
		using (Selector form = new Selector(true)) {
			Assert.Null(form.Select(item));
			ListViewItem row = Assert.Single(form.PfxList.Items.Cast<ListViewItem>());
			Assert.Equal("CN=Selector", row.Text);
			Assert.Equal(new X509Certificate2(cert).NotAfter.ToShortDateString(), row.SubItems[2].Text);
			Assert.Equal("CN=Selector", form.GetSelectedCertificate().GetSubject());
		}
		Assert.ThrowsAny<Exception>(() => new CertificateItem(2, pfx, "wrong", "*"));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void PfxCertificateCarriesTheKeyOfItsEntry(bool privateKeyOnly) {
		OpenSsl("req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -days 30 -subj /CN=Keyed", "cert.pem");
		OpenSsl("req -x509 -newkey rsa:2048 -nodes -keyout other.pem -out plain.pem -days 30 -subj /CN=Plain", "plain.pem");
		string pfx = OpenSsl("pkcs12 -export -in cert.pem -inkey key.pem -certfile plain.pem -caname Plain -out both.pfx -passout pass:secret", "both.pfx");
		// The key as the PEM tab gives it, with the public key of the certificate.
		CertificateItem pem = new CertificateItem(6, Path.Combine(dir, "key.pem"), "", "*");
		using (Selector form = new Selector(privateKeyOnly)) {
			Assert.Null(form.Select(new CertificateItem(2, pfx, "secret", "CN=Keyed")));
			CertificateItem picked = form.GetSelectedCertificate();
			Assert.Equal("CN=Keyed", picked.GetSubject());
			Assert.Equal(pem.GetPrivateKey(), picked.GetPrivateKey());
			Assert.Equal(pem.GetPublicKey(), picked.GetPublicKey());
			// The entry without a key is listed in the normal mode only, and carries none.
			Assert.Equal(privateKeyOnly ? 1 : 2, form.PfxList.Items.Count);
			if (!privateKeyOnly) {
				Assert.Null(form.Select(new CertificateItem(2, pfx, "secret", "CN=Plain")));
				Assert.Equal("", form.GetSelectedCertificate().GetPrivateKey());
			}
		}
	}

	[Fact]
	public void PemKeyOpensWithItsPassphraseOnly() {
		string pem = OpenSsl("genpkey -algorithm RSA -pkeyopt rsa_keygen_bits:1024 -aes256 -pass pass:right -out key.pem", "key.pem");
		using (Selector form = new Selector(true)) {
			Assert.Null(form.Select(new CertificateItem(6, pem, "right", "*")));
			Assert.Contains("PRIVATE KEY-----", form.PemText.Text);
			Assert.Contains("PUBLIC KEY-----", form.PemText.Text);
		}
		Assert.ThrowsAny<Exception>(() => new CertificateItem(6, pem, "wrong", "*"));
	}

	[Theory]
	[InlineData("PuTTY-User-Key-File-3: ssh-ed25519\nEncryption: aes256-cbc\nComment: ed key\nPublic-Lines: 2\nAAAAC3NzaC1lZDI1NTE5AAAAIMstfP92411T40zwz2HOEfMaQzpYBrmdAXMSAC6Q\nryvd\nKey-Derivation: Argon2id\nArgon2-Memory: 8192\nArgon2-Passes: 13\nArgon2-Parallelism: 1\nArgon2-Salt: 8790857123c9e8740f381df1c599ec1a\nPrivate-Lines: 1\ndYsa3ixvRMoeWri2RAe+1QOQdjzylijADemEb4RlQjLM4GyS1s1HHpJX0Go9OSg0\nPrivate-MAC: 881e25e1ce718d8b5447e46c2e3a4023009ac964c8d4b4b20e1cac43e83ccb5b\n", "Ed25519")]
	[InlineData("PuTTY-User-Key-File-2: ssh-rsa\nEncryption: aes256-cbc\nComment: enc2\nPublic-Lines: 4\nAAAAB3NzaC1yc2EAAAADAQABAAAAgQC23nfOIlkF41CSQSgggVXWpmgSak8JZgM5\nLh514RaFX5gaxYNxqUwz2iAH8+By5CZoJc7bGI/TUzlJhy7PmdRhmDzoO5r2H8rh\nB8O94BAlLRnsHtEeissF0VCiXSlJOSyvPNZnI0sZGWod0NwbsJcPom5n8rnTfA2G\npr1BDtS5yQ==\nPrivate-Lines: 8\nezleT+NZkl5xeTn1MvMvKfwDSADLJbbrX5jUI9RbEcvFqiFg4C2S4csjKNEJHq+n\nUah4/RVWJ92jOnldw0sykiFmOXxyu1RRaNPoCgYutW6kRFoLcA2K9TUTmUbw3EvY\nbyC4Km0AF4x6DjgUGQRmydTxyJyCg507/tI8G0qYGsrcRZdJucONIU3BmARndoZa\nWj3ROcbH5Hnny4u3Kyreoog6k3T5SPHC1EY9dgsJnoZ4YHKAXvQ4AheXgfEoZ1cu\n00oiIuqWSzHKOJPcvTy+sCML9x27bJCoQ3IeK+9yE4zQY+7KDs80RnxZ+BDRsYzu\neuQdGfJ1M6PSvqPsZn0dr31BzuyFJyM45mkpVuDA+Iv/jh8bw1W4Q7iLu3BklzYA\n5+z2pjSMGTz8zFrW2Q2t0MdYQBaL6Fyg4RflCZT6ZswXxklRRQgyDXFkFgasEa5W\nw2lEktTE31R5foQtzB0+AQ==\nPrivate-MAC: 0f3ac7f91ddc574d0d9b8eb15eb4c4301f0e00aa\n", "SHA256withRSA")]
	public void PpkKeyIsDecryptedToAMatchingKeyPair(string ppkText, string signature) {
		string ppk = Path.Combine(dir, "key.ppk");
		File.WriteAllText(ppk, ppkText);
		CertificateItem item = new CertificateItem(14, ppk, "pw", "*");
		object read = new PemReader(new StringReader(item.GetPrivateKey())).ReadObject();
		AsymmetricKeyParameter key = read as AsymmetricKeyParameter ?? ((AsymmetricCipherKeyPair)read).Private;
		string[] line = Encoding.UTF8.GetString(item.GetPublicKey()).Split(new[] { ' ' }, 3);
		Assert.Equal(ppkText.Split('\n')[2].Substring(9), line[2]);
		// A signature made with the decrypted private key checks out with the file's public key.
		byte[] data = Encoding.ASCII.GetBytes("data");
		ISigner signer = SignerUtilities.GetSigner(signature);
		signer.Init(true, key);
		signer.BlockUpdate(data, 0, data.Length);
		byte[] signed = signer.GenerateSignature();
		signer.Init(false, OpenSshPublicKeyUtilities.ParsePublicKey(Convert.FromBase64String(line[1])));
		signer.BlockUpdate(data, 0, data.Length);
		Assert.True(signer.VerifySignature(signed));
		Assert.ThrowsAny<Exception>(() => new CertificateItem(14, ppk, "wrong", "*"));
	}

	[Fact]
	public void SshKeyLineIsCheckedAgainstItsType() {
		string line = "ssh-ed25519 AAAAC3NzaC1lZDI1NTE5AAAAIBNursJtzHlV66/VH0/LjP+Se7ddREWiAQvMle8VFrxc me@host";
		Assert.Equal(line, Encoding.UTF8.GetString(new CertificateItem(10, Encoding.UTF8.GetBytes(line + "\n"), "", "*").GetPublicKey()));
		Assert.ThrowsAny<Exception>(() => new CertificateItem(10, Encoding.UTF8.GetBytes(line.Replace("ssh-ed25519", "ssh-rsa")), "", "*"));
	}
}
