using System;
using System.Threading;
using System.Windows.Forms;
using Trace.VoiceOnDemand.Windows.AppCode;
using Trace.VoiceOnDemand.Windows.Forms;
using Xunit;

namespace TraceVoice.Tests
{
    [Collection("voice server")]
    public class LoginWindowTests
    {
        /// <summary>
        /// Types a wrong password, then the right one, into the open window and presses Log In
        /// each time.
        /// </summary>
        [Fact]
        public void Login_window_refuses_a_wrong_password_and_returns_OK_after_the_right_one()
        {
            var result = DialogResult.None;
            string refusal = null;
            var done = new ManualResetEventSlim();
            UiThread.Post(() =>
            {
                using (var window = new LoginWindow())
                {
                    var step = 0;
                    var timer = new System.Windows.Forms.Timer { Interval = 200 };
                    var message = window.Controls["message"];
                    var login = (Button)window.Controls["login"];
                    timer.Tick += (sender, args) =>
                    {
                        if (step == 0)
                        {
                            window.Controls["userName"].Text = "jdoe";
                            window.Controls["password"].Text = "not-the-password";
                            login.PerformClick();
                            step = 1;
                        }
                        else if (step == 1 && login.Enabled && message.Text.Length > 0)
                        {
                            refusal = message.Text;
                            Assert.NotEqual(DialogResult.OK, window.DialogResult);
                            window.Controls["password"].Text = "Dictation-Pass-01";
                            login.PerformClick();
                            step = 2;
                        }
                    };
                    var giveUp = new System.Windows.Forms.Timer { Interval = 30000 };
                    giveUp.Tick += (sender, args) => window.Close();
                    window.Shown += (sender, args) =>
                    {
                        timer.Start();
                        giveUp.Start();
                    };
                    result = window.ShowDialog();
                    timer.Dispose();
                    giveUp.Dispose();
                }

                done.Set();
            });
            done.Wait();

            Assert.Equal("The user ID or password is incorrect.", refusal);
            Assert.Equal(DialogResult.OK, result);
            Assert.Equal("jdoe", GlobalVar.Instance.CurrentTraceUser.UserID);
        }
    }
}
