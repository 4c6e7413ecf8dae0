using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Trace.VoiceOnDemand.Windows.AppCode;
using LandaRen.TraceVoice.Lib;
using LandaRen.TraceVoice.Lib.ServiceObjects;
using static LandaRen.TraceVoice.Lib.Utilities.Logging;
using Encryption = LandaRen.TraceVoice.Lib.Utilities.Encryption;

namespace Trace.VoiceOnDemand.Windows.Forms
{
    /// <summary>
    /// Signs the user in to the Trace Voice service. ShowDialog returns OK only once the service
    /// has accepted the user ID and password of an active user and the user has been set in
    /// GlobalVar; a user who must change the password does so here first.
    /// </summary>
    public partial class LoginWindow : Form
    {
        public LoginWindow()
        {
            InitializeComponent();
            SetupFontStyles();
            automaticLogin.Checked = new SettingsManager5().GetUserSetting(UserSettingsEnum.AutomaticLogin, false);
        }

        private void SetupFontStyles()
        {
            FormHelper.SetFont(title, "opensans", 14);
            FormHelper.SetFont(userNameLabel, "opensans", 10);
            FormHelper.SetFont(passwordLabel, "opensans", 10);
            FormHelper.SetFont(automaticLogin, "opensans", 9);
            FormHelper.SetFont(message, "opensans", 9);
            FormHelper.SetFont(login, "opensans_bold", 10);
            FormHelper.SetFont(cancel, "opensans", 10);
            forgotPassword.SetLinkStyle(9, TraceColors.MedicalBlueDarkest, TraceColors.MedicalBlackLighter, TraceColors.MedicalBlueDarker);
            FormHelper.SetColors(login, TraceColors.MedicalBlueDarkest, Color.White);
            FormHelper.SetColors(cancel, TraceColors.MedicalBlueDarkest, Color.White);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            userName.Select();
        }

        private async void Login_Click(object sender, EventArgs e)
        {
            var userId = userName.Text.Trim();
            if (userId.Length == 0 || password.Text.Length == 0)
            {
                ShowMessage("Enter your user ID and password.");
                return;
            }

            SetBusy(true);
            try
            {
                if (!await FindServerAsync(userId))
                {
                    return;
                }

                var loginResult = await VoiceApi.Instance.LoginAsync(userId, password.Text);
                if (loginResult.Length == 0)
                {
                    ShowMessage("The Trace Voice server did not answer. Try again later.");
                    return;
                }

                var loginResponse = (LoginResponse)Encryption.DeserializeObject(Encryption.Decrypt(loginResult));
                if (!loginResponse.IsValidUser || !loginResponse.IsAuthenticated)
                {
                    password.Clear();
                    password.Select();
                    ShowMessage("The user ID or password is incorrect.");
                    return;
                }

                if (!loginResponse.IsActiveUser)
                {
                    ShowMessage("This user account is not active. Contact your administrator.");
                    return;
                }

                GlobalVar.Instance.SetTraceUser(loginResponse, await VoiceApi.Instance.GetServerAsync(loginResponse.UserID));
                if (loginResponse.UserMustChangePassword)
                {
                    ShowPasswordChange(true);
                    return;
                }

                // SetTraceUser stored the server's TV-RememberPassphrase flag: without it the
                // credentials are not cached, whatever the check box says.
                var settingsManager = new SettingsManager5();
                settingsManager.SaveUserSetting(UserSettingsEnum.AutomaticLogin, automaticLogin.Checked);
                AutoLogin.SetCachedLoginInfo(loginResponse.UserID, userId, password.Text,
                    automaticLogin.Checked && settingsManager.GetUserSetting(UserSettingsEnum.RememberPassphrase, false));

                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                DiagnosticLog.AddToDiagnosticLog(Application.ProductName + "; Unable to log in", ex);
                ShowMessage("Unable to reach the Trace Voice server: " + ex.Message);
            }
            finally
            {
                SetBusy(false);
            }
        }

        /// <summary>
        /// The service address is the WebServiceUrl setting; when it is empty, the service lookup
        /// finds the user's server and stores its address there.
        /// </summary>
        private async Task<bool> FindServerAsync(string userId)
        {
            if (!string.IsNullOrEmpty(GlobalVar.Instance.AppSettings.LocalWebServiceUrl)
                || await VoiceApi.Instance.SetLocalServerUriAsync(userId))
            {
                return true;
            }

            ShowMessage("No Trace Voice server was found for this user ID.");
            return false;
        }

        private async void ForgotPassword_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var userId = userName.Text.Trim();
            if (userId.Length == 0)
            {
                ShowMessage("Enter your user ID, then choose Forgot password.");
                userName.Select();
                return;
            }

            SetBusy(true);
            try
            {
                if (!await FindServerAsync(userId))
                {
                    return;
                }

                if (await VoiceApi.Instance.ResetPasswordAsync(userId))
                {
                    ShowMessage("A temporary password has been sent to your e-mail address.", false);
                }
                else
                {
                    ShowMessage("The password could not be reset. Contact your administrator.");
                }
            }
            catch (Exception ex)
            {
                DiagnosticLog.AddToDiagnosticLog(Application.ProductName + "; Unable to reset password", ex);
                ShowMessage("Unable to reach the Trace Voice server: " + ex.Message);
            }
            finally
            {
                SetBusy(false);
            }
        }

        private void PasswordChange_PasswordChanged(object sender, EventArgs e)
        {
            ShowPasswordChange(false);
            password.Clear();
            password.Select();
            ShowMessage("Your password has been changed. Log in with the new password.", false);
        }

        private void PasswordChange_CancelPasswordChange(object sender, EventArgs e)
        {
            ShowPasswordChange(false);
            password.Clear();
            ShowMessage("Your password must be changed before you can log in.");
        }

        private void ShowPasswordChange(bool visible)
        {
            FormHelper.SetVisibility(new Control[] { title, userNameLabel, userName, passwordLabel, password, automaticLogin, message, forgotPassword, login, cancel }, !visible);
            passwordChange.Visible = visible;
            if (visible)
            {
                // Scaled while hidden, the panel may keep its designed size: it takes the space
                // of the login fields.
                passwordChange.Size = new Size(ClientSize.Width - 2 * passwordChange.Left, ClientSize.Height - passwordChange.Top);
                passwordChange.SetInitialFocus();
            }
        }

        private void ShowMessage(string text, bool isError = true)
        {
            message.ForeColor = isError ? Color.Red : TraceColors.MedicalBlueDarkest;
            message.Text = text;
        }

        private void SetBusy(bool busy)
        {
            spinner.Visible = busy;
            login.Enabled = userName.Enabled = password.Enabled = forgotPassword.Enabled = !busy;
            Cursor = busy ? Cursors.WaitCursor : Cursors.Default;
        }

        private void UserName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                password.Select();
            }
        }

        private void Password_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                login.PerformClick();
            }
        }
    }
}
