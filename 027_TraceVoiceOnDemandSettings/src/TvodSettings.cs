using System;
using System.Drawing;
using System.Windows.Forms;
using LandaRen.TraceVoice.Lib;
using LandaRen.TraceVoice.Lib.Utilities;

namespace Trace.VoiceOnDemand.Settings
{
    /// <summary>
    /// Edits the machine-wide ApplicationSettings.xml in the ProgramData TraceVoice folder, under the
    /// names Trace Voice reads. Proxy user name and password are stored encrypted, as Trace Voice
    /// decrypts them.
    /// </summary>
    public partial class TvodSettings : Form
    {
        private readonly SettingsManager5 settingsManager = new SettingsManager5();

        public TvodSettings()
        {
            InitializeComponent();
            saveSettings.BackColor = TraceColors.MedicalBlueDarkest;
            saveSettings.ForeColor = Color.White;
            cancel.BackColor = TraceColors.MedicalBlueDarkest;
            cancel.ForeColor = Color.White;
            LoadSettings();
        }

        private void LoadSettings()
        {
            // The value read is kept in Tag, so that only the settings changed here are written.
            ShowSetting(webServiceUrl, settingsManager.GetApplicationSetting(ApplicationSettingsEnum.WebServiceUrl, string.Empty));
            ShowSetting(dataSource, settingsManager.GetApplicationSetting(ApplicationSettingsEnum.ApplicationDataSource, string.Empty));
            ShowSetting(proxyName, settingsManager.GetApplicationSetting(ApplicationSettingsEnum.ProxyName, string.Empty));
            ShowSetting(proxyUserName, Encryption.DecryptString(settingsManager.GetApplicationSetting(ApplicationSettingsEnum.ProxyUserName, string.Empty)));
            ShowSetting(proxyPassword, Encryption.DecryptString(settingsManager.GetApplicationSetting(ApplicationSettingsEnum.ProxyPassword, string.Empty)));
            ShowSetting(protocolKey, settingsManager.GetApplicationSetting(ApplicationSettingsEnum.EpicURLProtocolKey, string.Empty));

            // The items follow ProxyEnum: 1 none, 2 system default, 3 user defined.
            proxyAvailability.SelectedIndex = settingsManager.GetApplicationSetting(ApplicationSettingsEnum.ProxyAvailability, (int)ProxyEnum.None) - 1;
            proxyAvailability.Tag = proxyAvailability.SelectedIndex;
        }

        private static void ShowSetting(TextBox textBox, string value)
        {
            textBox.Text = value;
            textBox.Tag = value;
        }

        /// <summary>
        /// A setting left as it was read is not written, so one that is absent from the file stays
        /// absent and Trace Voice keeps its own default for it.
        /// </summary>
        private void SaveSetting(ApplicationSettingsEnum setting, TextBox textBox, Func<string, string> store)
        {
            if (textBox.Text != (string)textBox.Tag)
            {
                settingsManager.SaveApplicationSetting(setting, store(textBox.Text));
            }
        }

        private void ProxyAvailability_SelectedIndexChanged(object sender, EventArgs e)
        {
            var userDefined = proxyAvailability.SelectedIndex + 1 == (int)ProxyEnum.UserDefined;
            proxyName.Enabled = userDefined;
            proxyUserName.Enabled = userDefined;
            proxyPassword.Enabled = userDefined;
        }

        private void SaveSettings_Click(object sender, EventArgs e)
        {
            var proxy = (ProxyEnum)(proxyAvailability.SelectedIndex + 1);

            // Trace Voice builds a Uri from the web service URL and a WebProxy from the proxy server
            // name, so neither may be left unusable. An empty URL is kept: Trace Voice then looks it
            // up at sign-in.
            if (webServiceUrl.Text.Length > 0 && !Uri.TryCreate(webServiceUrl.Text, UriKind.Absolute, out _))
            {
                message.Text = "Web service URL must be a full address, such as http://server/TraceVoiceServices/TraceService.asmx";
                return;
            }

            if (proxy == ProxyEnum.UserDefined && string.IsNullOrWhiteSpace(proxyName.Text))
            {
                message.Text = "Proxy server is required for a user defined proxy";
                return;
            }

            SaveSetting(ApplicationSettingsEnum.WebServiceUrl, webServiceUrl, text => text);
            SaveSetting(ApplicationSettingsEnum.ApplicationDataSource, dataSource, text => text);
            SaveSetting(ApplicationSettingsEnum.ProxyName, proxyName, text => text);
            SaveSetting(ApplicationSettingsEnum.ProxyUserName, proxyUserName, Encryption.EncryptString);
            SaveSetting(ApplicationSettingsEnum.ProxyPassword, proxyPassword, Encryption.EncryptString);
            SaveSetting(ApplicationSettingsEnum.EpicURLProtocolKey, protocolKey, text => text);

            if (proxyAvailability.SelectedIndex != (int)proxyAvailability.Tag)
            {
                settingsManager.SaveApplicationSetting(ApplicationSettingsEnum.ProxyAvailability, (int)proxy);
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
