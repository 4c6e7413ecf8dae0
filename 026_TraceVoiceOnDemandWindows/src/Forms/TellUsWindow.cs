/*
 * Feedback window that opens a web form in an embedded browser, passing the current server and
 * user IDs as one encrypted query value.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Trace.VoiceOnDemand.Windows.AppCode;
using LandaRen.Core.Utilities;

namespace Trace.VoiceOnDemand.Windows.Forms
{
    public partial class TellUsWindow : Form
    {
        public TellUsWindow()
        {
            InitializeComponent();
            FormHelper.SetFont(closeWindow, "opensans", 10);
            FormHelper.SetColors(closeWindow, LandaRen.TraceVoice.Lib.TraceColors.MedicalBlueDarkest, Color.White);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            StringBuilder sb = new StringBuilder();
            sb.Append("ServerId=");
            sb.Append(GlobalVar.Instance.CurrentTraceServer.ServerID);
            sb.Append("&UserID=");
            sb.Append(GlobalVar.Instance.CurrentTraceUser.UserID);
            // Phone is left empty and IsEmailFound is fixed to false in the plain text before
            // encryption.
            sb.Append("&IsEmailFound=false&Phone=");

            // The encrypted text is URL-encoded so it travels as a single data parameter.
            var encryptedData = System.Web.HttpUtility.UrlEncode(AesEncryption.Encrypt256(sb.ToString()));
            // The base address comes from the TellUsUrl app setting, with a built-in default used
            // when that key is missing.
            var url = (ConfigurationManager.AppSettings["TellUsUrl"] ?? "https://feedback.example/tellus/default.aspx") + "?data=" + encryptedData;
            webBrowser1.Navigate(url);
        }

        private void CloseWindow_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
