/*
 * Splash window showing the product title and a spinner, with a "Loading" label that animates
 * while it is open.
 */
using System;
using System.Windows.Forms;
using Trace.VoiceOnDemand.Windows.AppCode;
using Trace.VoiceOnDemand.Windows.Properties;

namespace Trace.VoiceOnDemand.Windows.Forms
{
    public partial class SplashScreen : Form
    {
        public SplashScreen()
        {
            InitializeComponent();
            SetupFontStyles();
        }

        private void SetupFontStyles()
        {
            FormHelper.SetFont(title, "opensans", 14);
            FormHelper.SetFont(loading, "opensans_bold", 14);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Every 500 ms the label gains a dot until it has four and then restarts: "Loading..."
            // from the designer becomes "Loading....", then "Loading", "Loading.", and so on.
            Timer timer = new Timer { Interval = 500, Enabled = true };
            timer.Tick += (sender, args) =>
            {
                if (loading.Text == "Loading....")
                {
                    loading.Text = "Loading";
                }
                else
                {
                    loading.Text += ".";
                }
            };
        }
    }
}
