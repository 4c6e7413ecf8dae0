/*
 * Lets the user attach a patient to the current recording by MRN or account number. OnLoad binds
 * the two identifier types to the combo box. The Index button, or Enter in the key box, runs
 * QuickIndexSearch, which passes the key to IndexingController's LookupPatient in the slot for the
 * chosen type and reports whether a match was found. Reset clears the key and the message.
 */
using System;
using System.Threading.Tasks;
namespace Trace.VoiceOnDemand.Windows.Controls
{
    using LandaRen.TraceVoice.Lib;
    using Trace.VoiceOnDemand.Windows.AppCode;
    using Trace.VoiceOnDemand.Windows.Controllers;
    using Trace.VoiceOnDemand.Windows.Models;
    using System.Windows.Forms;

    /// <summary>
    /// The quick index control.
    /// </summary>
    public partial class QuickIndexing : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QuickIndexing"/> class.
        /// </summary>
        public QuickIndexing()
        {
            this.InitializeComponent();
            this.SetupFontStyles();
        }

        /// <summary>
        /// The setup font styles.
        /// </summary>
        private void SetupFontStyles()
        {
            FormHelper.SetFont(this.identifierTypeComboBox, "opensans", 9f);
            FormHelper.SetFont(this.quickIndex, "opensans", 9f);
            FormHelper.SetFont(this.indexKey, "opensans", 10f);

            // The index button gets the same dark blue background and white text as the other
            // buttons in the app.
            FormHelper.SetColors(this.quickIndex, TraceColors.MedicalBlueDarkest, System.Drawing.Color.White);
        }

        /// <summary>
        /// The on load.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // ValueMember and DisplayMember are set before DataSource, so the binding uses Id and
            // Text as soon as the items are attached.
            this.identifierTypeComboBox.ValueMember = "Id";
            this.identifierTypeComboBox.DisplayMember = "Text";

            this.identifierTypeComboBox.DataSource = new[]
                                                         {
                                                             new QuickIndexComboItem
                                                                 {
                                                                     // The Ids are read back as QuickIndexTypes in
                                                                     // QuickIndexSearch.
                                                                     Id = (int)QuickIndexTypes.Mrn, 
                                                                     Text = "MRN"
                                                                 }, 
                                                             new QuickIndexComboItem
                                                                 {
                                                                     Id = (int)QuickIndexTypes.AccountNumber, 
                                                                     Text = "Account Number"
                                                                 }
                                                         };
        }

        /// <summary>
        /// The quick index click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private async void QuickIndex_Click(object sender, EventArgs e)
        {
            await this.QuickIndexSearch();
        }

        /// <summary>
        /// The index key key up.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private async void IndexKey_KeyUp(object sender, KeyEventArgs e)
        {
            // KeyUp is used, so the search starts when Enter is released.
            if (e.KeyCode == Keys.Return)
            {
                await this.QuickIndexSearch();
            }
        }

        /// <summary>
        /// The quick index search.
        /// </summary>
        private async Task QuickIndexSearch()
        {
            // The old message is cleared first, so it does not stay on screen while the lookup is
            // awaited.
            this.messageLabel.Text = string.Empty;

            // SelectedValue holds the Id of the chosen item, which OnLoad set from a
            // QuickIndexTypes value.
            var identifierType = (QuickIndexTypes)this.identifierTypeComboBox.SelectedValue;
            var value = this.indexKey.Text;

            // By default the text is treated as an MRN and the account number is sent as
            // "UNASSIGNED".
            var mrn = value;
            var accountNumber = "UNASSIGNED";
            var typeName = "MRN";

            if (identifierType == QuickIndexTypes.AccountNumber)
            {
                // For an account number the MRN is null instead: "A123" with Account Number
                // selected calls LookupPatient("A123", null).
                mrn = null;
                accountNumber = value;
                typeName = "Account Number";
            }

            // LookupPatient takes the account number first and the MRN second.
            var success = await IndexingController.Instance.LookupPatient(accountNumber, mrn);

            this.messageLabel.Text = success
                ? "Match found for " + typeName + " and set for this recording."
                : "An HL7 record could not be found for that " + typeName + ".";

            // The key box is emptied whether or not a match was found, so every lookup needs fresh
            // input.
            this.indexKey.Text = string.Empty;

        }

        /// <summary>
        /// The reset.
        /// </summary>
        public void Reset()
        {
            this.indexKey.Text = string.Empty;
            this.messageLabel.Text = string.Empty;
        }
    }
}
