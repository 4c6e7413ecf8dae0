using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace CertificateSelector {
	/// <summary>
	/// Asks for the user account whose stores the form should open: GetUserName() gives the user name
	/// (DOMAIN\user or user), GetPassword() the password.
	/// </summary>
	internal class UserChangeDialog : Form {
		private TextBox userText = new TextBox();
		private TextBox passwordText = new TextBox();

		public UserChangeDialog() {
			Label userLabel = new Label(), passwordLabel = new Label();
			Button okButton = new Button(), cancelButton = new Button();
			userLabel.Name = "userLabel";
			userLabel.Location = new Point(12, 15);
			userLabel.Size = new Size(70, 18);
			userLabel.Text = "User name:";
			userText.Location = new Point(88, 12);
			userText.Size = new Size(200, 20);
			passwordLabel.Name = "passwordLabel";
			passwordLabel.Location = new Point(12, 41);
			passwordLabel.Size = new Size(70, 18);
			passwordLabel.Text = "Password:";
			passwordText.Location = new Point(88, 38);
			passwordText.Size = new Size(200, 20);
			passwordText.UseSystemPasswordChar = true;
			okButton.Name = "okButton";
			okButton.DialogResult = DialogResult.OK;
			okButton.Location = new Point(132, 70);
			okButton.Size = new Size(75, 23);
			okButton.Text = "OK";
			cancelButton.Name = "cancelButton";
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Location = new Point(213, 70);
			cancelButton.Size = new Size(75, 23);
			cancelButton.Text = "Cancel";
			Controls.AddRange(new Control[] { userLabel, userText, passwordLabel, passwordText, okButton, cancelButton });
			AcceptButton = okButton;
			CancelButton = cancelButton;
			ClientSize = new Size(300, 105);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			Name = "UserChangeDialog";
			StartPosition = FormStartPosition.CenterParent;
			Text = "Change User";
		}

		/// <summary>
		/// Takes the captions from the caller's resources, by control name, where they hold one.
		/// </summary>
		public void ApplyResources(ResourceManager resources) {
			if (resources == null) {
				return;
			}
			foreach (Control control in Controls) {
				control.Text = resources.GetString(control.Name) ?? control.Text;
			}
			Text = resources.GetString(Name) ?? Text;
		}

		public string GetUserName() { return userText.Text; }

		public string GetPassword() { return passwordText.Text; }
	}
}
