/*
 * Handles a password change: it checks the current, new and confirmation fields locally, then asks
 * VoiceApi to make the change for the signed-in user. On success it raises PasswordChanged, and on
 * failure it writes the reason to the red message label. Cancel raises CancelPasswordChange.
 * Pressing Enter in the confirmation box goes through the same Update click handler.
 */
namespace Trace.VoiceOnDemand.Windows.Controls
{
    using System;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;
    using LandaRen.TraceVoice.Lib;
    using Trace.VoiceOnDemand.Windows.AppCode;

    public sealed partial class PasswordChange : UserControl
    {
        public PasswordChange()
        {
            this.InitializeComponent();
            // Fonts are applied after InitializeComponent, so they replace the designer's font
            // settings.
            this.SetFontStyles();
        }

        /// <summary>
        /// Raised only after the server accepts the change; the control does nothing else on
        /// success.
        /// </summary>
        public event EventHandler PasswordChanged;

        public event EventHandler CancelPasswordChange;

        private void SetFontStyles()
        {
            FormHelper.SetFont(this.titleLabel, "opensans", 12f);
            FormHelper.SetFont(instructions, "opensans", 8f);
            FormHelper.SetFont(message, "opensans", 8f);
            FormHelper.SetFont(oldPasswordLabel, "opensans", 9f);
            FormHelper.SetFont(changedPasswordLabel, "opensans", 9f);
            FormHelper.SetFont(confirmPasswordLabel, "opensans", 9f);
            FormHelper.SetFont(oldPassword, "opensans", 9f);
            FormHelper.SetFont(changedPassword, "opensans", 9f);
            FormHelper.SetFont(confirmPassword, "opensans", 9f);
            FormHelper.SetFont(updatePassword, "opensans_bold", 10f);
            FormHelper.SetFont(cancel, "opensans", 10f);
            FormHelper.SetColors(updatePassword, TraceColors.MedicalBlueDarkest, Color.White);
            FormHelper.SetColors(cancel, TraceColors.MedicalBlueDarkest, Color.White);
        }

        public void SetInitialFocus()
        {
            this.oldPassword.Select();
        }

        private void OnPasswordChanged()
        {
            if (this.PasswordChanged != null)
            {
                this.PasswordChanged(this, EventArgs.Empty);
            }
        }

        private void OnCancelPasswordChange()
        {
            // The delegate is copied to a local first, so a handler removed between the null check
            // and the call cannot leave a null to invoke.
            var handler = this.CancelPasswordChange;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            this.OnCancelPasswordChange();
        }

        private async void UpdatePassword_Click(object sender, EventArgs e)
        {
            var success = true;
            var message = string.Empty;
            // The checks run in order and only the first failure is reported.
            if (string.IsNullOrEmpty(this.oldPassword.Text) || string.IsNullOrEmpty(this.changedPassword.Text)
                || string.IsNullOrEmpty(this.confirmPassword.Text))
            {
                message = "All fields above are required";
                success = false;
            }
            else if (string.Equals(oldPassword.Text, changedPassword.Text, StringComparison.CurrentCultureIgnoreCase))
            {
                message = "New password cannot be the same as current one";
                success = false;
            }
            else if (!string.Equals(changedPassword.Text, confirmPassword.Text, StringComparison.Ordinal))
            {
                message = "Password confirmation does not match new password";
                success = false;
            }
            else if (changedPassword.Text.Length < 15
                || changedPassword.Text.Length > 50)
            {
                message = "Updated password does not match requirements";
                success = false;
            }

            if (!success)
            {
                this.message.Text = message;
            }
            else if (await VoiceApi.Instance.ChangePasswordAsync(
                      GlobalVar.Instance.CurrentTraceUser.UserID, this.oldPassword.Text, this.changedPassword.Text))
            {
                this.OnPasswordChanged();
            }
            else
            {
                this.message.Text = "Unable to change password. Ensure the old password is correct.";
            }
        }

        private void confirmPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // PerformClick runs UpdatePassword_Click, so Enter gets the same validation as the
                // button.
                this.updatePassword.PerformClick();
            }
        }
    }
}
