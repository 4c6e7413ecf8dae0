using System.Drawing;
using System.Windows.Forms;

namespace CertificateSelector {
	/// <summary>
	/// Asks for the password of a PFX file; GetPassword() gives what was typed.
	/// </summary>
	internal class PassphraseDialog : Form {
		private TextBox passphraseText = new TextBox();

		public PassphraseDialog() {
			Label passphraseLabel = new Label();
			Button okButton = new Button(), cancelButton = new Button();
			passphraseLabel.Location = new Point(12, 15);
			passphraseLabel.Size = new Size(70, 18);
			passphraseLabel.Text = "Password:";
			passphraseText.Location = new Point(88, 12);
			passphraseText.Size = new Size(200, 20);
			passphraseText.UseSystemPasswordChar = true;
			okButton.DialogResult = DialogResult.OK;
			okButton.Location = new Point(132, 44);
			okButton.Size = new Size(75, 23);
			okButton.Text = "OK";
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Location = new Point(213, 44);
			cancelButton.Size = new Size(75, 23);
			cancelButton.Text = "Cancel";
			Controls.AddRange(new Control[] { passphraseLabel, passphraseText, okButton, cancelButton });
			AcceptButton = okButton;
			CancelButton = cancelButton;
			ClientSize = new Size(300, 79);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Enter Password";
		}

		public string GetPassword() { return passphraseText.Text; }
	}
}
