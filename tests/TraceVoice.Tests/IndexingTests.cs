using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using System.Xml.Linq;
using LandaRen.TraceVoice.Lib;
using LandaRen.TraceVoice.Lib.ServiceObjects;
using LandaRen.TraceVoice.Lib.Utilities;
using Trace.Clients.Helpers;
using Trace.VoiceOnDemand.Windows.AppCode;
using Trace.VoiceOnDemand.Windows.Controllers;
using Trace.VoiceOnDemand.Windows.Controls;
using Trace.VoiceOnDemand.Windows.Forms;
using Trace.VoiceOnDemand.Windows.Models;
using Xunit;

namespace TraceVoice.Tests
{
    /// <summary>
    /// Patient lookup, assignments and the list of saved recordings in the main window.
    /// </summary>
    [Collection("voice server")]
    public class IndexingTests : IClassFixture<MainWindowFixture>
    {
        private readonly VoiceServerFixture server;
        private readonly MainWindowFixture main;

        public IndexingTests(VoiceServerFixture server, MainWindowFixture main)
        {
            this.server = server;
            this.main = main;
        }

        private string DataFile => Path.Combine(server.Server.Data.DataFolder, "voicedata.xml");

        private void ChangeData(Action<XElement> change)
        {
            var document = XDocument.Load(DataFile);
            change(document.Root);
            document.Save(DataFile);
        }

        private RecordingItem Record()
        {
            main.WaitUntil(() => main.IsEnabled("record"));
            main.Click("record");
            main.WaitUntil(() => AudioController.Instance.Mode == AudioMode.Recording);
            Thread.Sleep(500);
            main.Click("record");
            main.WaitUntil(() => main.IsEnabled("save"));
            return AudioController.Instance.CurrentTransaction;
        }

        /// <summary>
        /// Waits for a dialog of the type and runs the action on it, on the UI thread.
        /// </summary>
        private void OnDialog<T>(Func<T, bool> isTheOne, Action<T> action) where T : Form
        {
            T dialog = null;
            main.WaitUntil(() => (dialog = Application.OpenForms.OfType<T>().FirstOrDefault(isTheOne)) != null && dialog.Visible);
            main.Window.Invoke(new Action(() => action(dialog)));
        }

        private static Button DialogButton(Form dialog, string text) =>
            AllControls(dialog).OfType<Button>().First(b => b.Text.Contains(text));

        private static System.Collections.Generic.IEnumerable<Control> AllControls(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));

        [Fact]
        public void A_link_left_by_a_second_start_opens_the_patient_with_its_MRN_from_the_server_data()
        {
            var mrn = "7" + DateTime.Now.Ticks % 100000;
            ChangeData(root => root.Element("patients").Add(new XElement("patient", new XAttribute("hl7VisitId", "79123"),
                new XAttribute("lastName", "Okafor"), new XAttribute("firstName", "Ada"), new XAttribute("mrn", mrn),
                new XAttribute("account", "A9123"), new XAttribute("dateOfBirth", "1970-05-06"))));
            var loadFile = Path.Combine(TraceDirectories.AppDirectory.FullName, GlobalVar.URL_INTEGRATION_FILENAME);
            try
            {
                File.WriteAllText(loadFile, mrn);
                DataGridView Grid(Form window) => (DataGridView)window.Controls.Find("patientResultsGrid", true)[0];
                OnDialog<PatientWindow>(w => Grid(w).Rows.Count > 0, window =>
                {
                    var grid = Grid(window);
                    Assert.Equal(new[] { "Okafor, Ada" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[1].Value));
                    ((Button)window.Controls.Find("selectPatient", true)[0]).PerformClick();
                });
                main.WaitUntil(() => main.Text("LastName") == "Okafor");
                Assert.Equal(mrn, main.Text("MRN"));
                Assert.False(File.Exists(loadFile));
                Assert.False(main.IsEnabled("MRN"));
            }
            finally
            {
                File.Delete(loadFile);
                main.Click("clearPatient");
            }
        }

        [Fact]
        public void A_submitted_recording_carries_its_indexing_comments_and_assignments_and_the_table_is_cleared()
        {
            var recording = Record();
            main.Index("Nguyen", "Linh", "100202");
            main.Window.Invoke(new Action(() =>
            {
                main.Find<TextBox>("transactionComments").Text = "Second opinion";
                foreach (TreeNode node in main.Find<TreeView>("assignmentList").Nodes)
                {
                    node.Checked = node.Text != "Jane Doe";
                }
            }));
            main.Click("submit");
            main.WaitUntil(() => main.Text("message").Contains("was sent"));

            var sent = (RecordingData)Encryption.DeserializeObject(Encryption.DecryptFile(
                Path.Combine(server.Server.Data.RecordingsFolder, recording.TrackingNumber + "_data.enc")));
            var standard = sent.StandardFieldsList.Fields.ToDictionary(f => (StandardFieldEnum)f.FieldID, f => f.SavedValue);
            Assert.Equal(new[] { "Nguyen", "Linh", "100202" }, new[] { standard[StandardFieldEnum.LastName], standard[StandardFieldEnum.FirstName], standard[StandardFieldEnum.MRN] });
            Assert.Equal("Follow-up", sent.CustomFieldsList.Fields.Single(f => f.FieldID == 11).SavedValue);
            Assert.Equal("Second opinion", sent.Comment);
            Assert.Equal(new[] { "msmith|R", "7|S" }, sent.NotificationItems.Cast<string>());
            Assert.Equal(string.Empty, main.Text("LastName"));
            Assert.Equal(string.Empty, main.Text("transactionComments"));
        }

        /// <summary>
        /// Saved, the recording is listed; opened for editing, it can be deleted only while the
        /// user's flag TV-CanDeleteRecordings is set.
        /// </summary>
        [Fact]
        public void A_saved_recording_is_listed_and_deleted_only_with_the_flag_set()
        {
            void SetFlag(string value)
            {
                ChangeData(root => root.Element("users").Elements("user").Single(u => (string)u.Attribute("id") == "jdoe")
                    .Elements("flag").Single(f => (string)f.Attribute("name") == "TV-CanDeleteRecordings").SetAttributeValue("value", value));
                var login = (LoginResponse)Encryption.DeserializeObject(Encryption.Decrypt(VoiceApi.Instance.LoginAsync("jdoe", "Dictation-Pass-01").Result));
                GlobalVar.Instance.SetTraceUser(login, VoiceApi.Instance.GetServerAsync("jdoe").Result);
            }

            SavedRecordingItem Row(string trackingNumber) => main.Find<Control>("savedRecordingsList").Controls.OfType<SavedRecordingItem>()
                .FirstOrDefault(item => item.TrackingNumber == trackingNumber);

            void Edit(SavedRecordingItem row) => main.Window.Invoke(new Action(() => row.ContextMenuStrip.Items["editTransactionToolStripMenuItem"].PerformClick()));

            void ConfirmDelete(Action delete)
            {
                UiThread.Post(delete);
                OnDialog<Form>(f => f.Text == Application.ProductName && AllControls(f).Any(c => c.Text.Contains("Delete Transaction")),
                    dialog => DialogButton(dialog, "Delete Transaction").PerformClick());
            }

            var recording = Record();
            var trackingNumber = recording.TrackingNumber.ToString();
            main.Index();
            main.Click("save");
            main.WaitUntil(() => Row(trackingNumber) != null);
            var row = Row(trackingNumber);
            var files = new[] { "_data.enc", ".enc" }.Select(end => Path.Combine(UserManager5.GetUserWorkingFolder().FullName,
                $"{trackingNumber}_{GlobalVar.Instance.CurrentTraceServer.ServerID}{end}")).ToArray();

            try
            {
                SetFlag("false");
                Edit(row);
                main.WaitUntil(() => main.Text("statusLabel") == "Editing #" + trackingNumber);
                Assert.False((bool)main.Window.Invoke(new Func<bool>(() => row.Controls["deleteTransaction"].Visible)));
                ConfirmDelete(() => row.ContextMenuStrip.Items["deleteTransactionToolStripMenuItem"].PerformClick());
                main.WaitUntil(() => main.Text("message").Contains("may not delete"));
                Assert.All(files, file => Assert.True(File.Exists(file)));

                SetFlag("true");
                main.Window.Invoke(new Action(() => row.ContextMenuStrip.Items["closeTransactionToolStripMenuItem"].PerformClick()));
                Edit(row);
                main.WaitUntil(() => row.Controls["deleteTransaction"].Visible);
                ConfirmDelete(() => ((Button)row.Controls["deleteTransaction"]).PerformClick());
                main.WaitUntil(() => Row(trackingNumber) == null);
                Assert.All(files, file => Assert.False(File.Exists(file)));
            }
            finally
            {
                SetFlag("true");
            }
        }
    }

    public class TvodLinkTests
    {
        private static string Encrypt(string text, byte[] key)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                var cipher = aes.CreateEncryptor().TransformFinalBlock(Encoding.UTF8.GetBytes(text), 0, Encoding.UTF8.GetByteCount(text));
                return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray()).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }
        }

        /// <summary>
        /// The link is read as Program.CheckForProtocolMessage reads it: the data query value,
        /// decrypted with the key of the EpicURLProtocolKey setting, gives the mrn.
        /// </summary>
        private static string MrnOf(string link)
        {
            var data = HttpUtility.ParseQueryString(new Uri(link).Query)["data"];
            try
            {
                return HttpUtility.ParseQueryString(EpicDecryptionHelper.Decrypt(data, EpicDecryptionHelper.EpicDecryptionKey, true))["mrn"];
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        [Fact]
        public void An_encrypted_link_gives_its_MRN_and_one_made_with_another_key_or_a_bad_key_setting_is_refused()
        {
            var key = new byte[32];
            var otherKey = new byte[32];
            new Random().NextBytes(key);
            new Random(1).NextBytes(otherKey);

            Assert.False(EpicDecryptionHelper.EnsureEpicDecryptionKeyIsLoaded("not a key"));
            Assert.True(EpicDecryptionHelper.EnsureEpicDecryptionKeyIsLoaded(Convert.ToBase64String(key)));

            Assert.Equal("100200", MrnOf("tvod://open/?data=" + Encrypt("mrn=100200&visit=1", key)));
            Assert.Null(MrnOf("tvod://open/?data=" + Encrypt("mrn=100200", otherKey)));
        }
    }
}
