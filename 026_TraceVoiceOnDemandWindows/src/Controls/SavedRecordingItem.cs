/*
 * Displays one saved recording as a card in a list: a tracking-number link, the patient name, the
 * date of birth, the account number, a row of icon buttons and a right-click menu. SetData fills
 * the labels from a SavedRecording and chooses between read-only and editable; SetEditState then
 * shows or hides the edit controls. Each command handler first refuses to run while
 * AudioController reports append mode. Otherwise it raises one of three events carrying the
 * tracking number, which is read from the TrackingNumber property that SetData sets. Dispose
 * detaches event subscribers and releases the fonts the control loaded.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using KPreisser.UI;
using Trace.VoiceOnDemand.Windows.AppCode;
using Trace.VoiceOnDemand.Windows.Controllers;
using Trace.VoiceOnDemand.Windows.Models;
using LandaRen.TraceVoice.Lib;

namespace Trace.VoiceOnDemand.Windows.Controls
{

    /// <summary>
    /// Control for each saved transaction on <see cref="SavedRecordingForm"/>.
    /// </summary>
    public class SavedRecordingItem : UserControl
    {
        /// <summary>
        /// Owns contextMenuStrip1 and toolTip1, which InitializeComponent creates with it, so
        /// disposing it in Dispose disposes them too.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Raised with the tracking number string when the link label or the Edit menu item asks to
        /// start editing.
        /// </summary>
        public event EventHandler<string> EditTransaction;
        /// <summary>
        /// Raised with the tracking number string by the close button and by the Stop Editing menu
        /// item.
        /// </summary>
        public event EventHandler<string> ClearEditTransaction;
        /// <summary>
        /// Carries one of the commands "update", "save_final" or "delete", together with
        /// TrackingNumber converted to an int.
        /// </summary>
        public event EventHandler<EditEventArgs> EditCommand;

        // Specific fonts for text elements.
        private Font _trackingNumberFont;
        /// <summary>
        /// The fonts are kept in fields rather than only assigned to controls, so that Dispose can
        /// release each one.
        /// </summary>
        private Font _patientNameFont;
        private Font _dobFont;
        private Font _accountNumberFont;
        private Font _buttonFont;
        private Font _smallButtonFont;

        private Label patientName;
        private Label dob;
        private Label accountNumber;
        private LinkLabel trackingNumber;
        private Button updateTransaction;
        private Button saveTransaction;
        private Button closeTransaction;
        private Button deleteTransaction;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem updateTransactionToolStripMenuItem;
        private ToolStripMenuItem saveTransactionToolStripMenuItem;
        private ToolStripMenuItem closeTransactionToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem deleteTransactionToolStripMenuItem;
        private ToolTip toolTip1;
        private ToolStripMenuItem editTransactionToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private Button copyTransactionNumber;

        /// <summary>
        /// Gets the tracking number.
        /// </summary>
        public string TrackingNumber { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SavedRecordingItem"/> class.
        /// </summary>
        public SavedRecordingItem()
        {
            // InitializeComponent must run first, because SetupFontStyles assigns fonts, colors
            // and text to the controls created there.
            InitializeComponent();
            SetupFontStyles();
        }

        /// <summary>
        /// Redraws a dotted gray border around the whole client area on every paint, on top of any
        /// BorderStyle that SetEditState sets.
        /// </summary>
        private void SavedRecordingItem_Paint(object sender, PaintEventArgs e)
        {
            // Draw dotted border.
            ControlPaint.DrawBorder(
                e.Graphics,
                ClientRectangle,
                TraceColors.Gray1, ButtonBorderStyle.Dotted);
        }

        /// <summary>
        /// Replaces the designer's placeholder button letters with characters drawn by the icon
        /// fonts loaded below, and styles the link label and the text labels.
        /// </summary>
        private void SetupFontStyles()
        {
            // Load fonts - currently using isolated private font factory.
            _trackingNumberFont = GlobalVar.Instance.GetFont("opensans_bold", 9);
            _patientNameFont = GlobalVar.Instance.GetFont("opensans", 8);
            _dobFont = GlobalVar.Instance.GetFont("opensans", 8);
            _accountNumberFont = GlobalVar.Instance.GetFont("opensans", 8);
            _buttonFont = GlobalVar.Instance.GetFont("fontawesome", 12);
            _smallButtonFont = GlobalVar.Instance.GetFont("fontawesome", 10);

            // Load fonts.
            trackingNumber.Font = _trackingNumberFont;
            trackingNumber.LinkColor = TraceColors.MedicalBlueDarkest;
            trackingNumber.ActiveLinkColor = TraceColors.MedicalBlackLighter;
            trackingNumber.DisabledLinkColor = TraceColors.Gray1;

            patientName.Font = _patientNameFont;
            dob.Font = _dobFont;
            accountNumber.Font = _accountNumberFont;

            updateTransaction.Font = _buttonFont;
            // This character only renders as intended in the icon font assigned on the line above.
            updateTransaction.Text = "\xF0c7";
            updateTransaction.ForeColor = TraceColors.MedicalBlueDarkest;
            updateTransaction.BackColor = Color.White;

            saveTransaction.Font = _buttonFont;
            saveTransaction.Text = "\xF046";
            saveTransaction.ForeColor = TraceColors.MedicalBlueDarkest;
            saveTransaction.BackColor = Color.White;

            deleteTransaction.Font = _buttonFont;
            deleteTransaction.Text = "\xF014";
            deleteTransaction.ForeColor = TraceColors.MedicalBlueDarkest;
            deleteTransaction.BackColor = Color.White;

            // The close and copy buttons use the 10-point icon font, while update, save and delete
            // use the 12-point one.
            closeTransaction.Font = _smallButtonFont;
            closeTransaction.Text = "\xF130";
            closeTransaction.ForeColor = TraceColors.MedicalBlueDarkest;
            closeTransaction.BackColor = Color.White;

            copyTransactionNumber.Font = _smallButtonFont;
            copyTransactionNumber.Text = "\xF0C5";
            copyTransactionNumber.ForeColor = TraceColors.MedicalBlueDarkest;
            copyTransactionNumber.BackColor = Color.White;
        }

        /// <summary>
        /// Fills the card from a recording and sets its mode; a Succeeded recording becomes
        /// read-only, and any other recording starts outside edit mode.
        /// </summary>
        public void SetData(SavedRecording transaction)
        {
            // The command handlers later pass TrackingNumber to Convert.ToInt32, so it must hold
            // digits only, or those handlers throw FormatException.
            TrackingNumber = transaction.RecordingData.TrackNo;

            trackingNumber.Text = transaction.RecordingData.TrackNo;

            // Read all standard field values.
            var fields = transaction.RecordingData.StandardFieldsList.Fields;
            // A missing field gives null through the null-conditional operator.
            var firstName = fields.Find(e => e.FieldID == (int)StandardFieldEnum.FirstName)?.SavedValue;
            // Find returns the first field whose FieldID matches, so a duplicate ID is ignored,
            // and a missing field yields null.
            var lastName = fields.Find(e => e.FieldID == (int)StandardFieldEnum.LastName)?.SavedValue;
            // GetFormattedName is a local function declared further down; C# allows calling it
            // before its declaration.
            patientName.Text = GetFormattedName(firstName, lastName);

            accountNumber.Text = fields.Find(e => e.FieldID == (int)StandardFieldEnum.Account)?.SavedValue;

            // Held as a raw string and formatted below, once the name has been set.
            var dobValue = fields.Find(e => e.FieldID == (int)StandardFieldEnum.DateOfBirth)?.SavedValue;

            // Examples: ("Ann", "Lee") gives "Lee, Ann"; (null, "Lee") gives "Lee"; ("Ann", " ")
            // gives "Ann"; two blanks give an empty string.
            string GetFormattedName(string patientFirstName, string patientLastName)
            {
                // A whitespace-only part counts as missing, just like null or empty.
                if (string.IsNullOrWhiteSpace(patientFirstName) && string.IsNullOrWhiteSpace(patientLastName))
                    return string.Empty;

                if (string.IsNullOrWhiteSpace(patientFirstName) && !string.IsNullOrWhiteSpace(patientLastName))
                    return patientLastName;

                if (!string.IsNullOrWhiteSpace(patientFirstName) && string.IsNullOrWhiteSpace(patientLastName))
                    return patientFirstName;

                // Reached only when both parts have content; they are inserted without trimming.
                return $"{patientLastName}, {patientFirstName}";
            }

            // Need to format DOB.
            if (string.IsNullOrEmpty(dobValue))
            {
                // A missing or empty date of birth leaves the label blank instead of passing it to
                // DateTime.Parse.
                dob.Text = string.Empty;
            }
            else
            {
                // Parsed with the current culture and then formatted as month/day/year; for
                // example "1980-01-31" shows as "01/31/1980", where the "/" is the culture's date
                // separator.
                dob.Text = DateTime.Parse(dobValue).ToString("MM/dd/yyyy");
            }

            // Same effect as SetReadOnly, applied inline.
            if (transaction.RecordingData.Succeeded)
            {
                // Recording has been uploaded to Trace/PowerScribe. Read-only mode.
                BackColor = TraceColors.Gray2;
                trackingNumber.Enabled = false;

                // The guard stops the suffix from being appended a second time if the item is set
                // read-only again.
                if (!trackingNumber.Text.Contains("Saved"))
                    trackingNumber.Text += " [Saved]";

                // Disable context menu.
                contextMenuStrip1.Enabled = false;
            }
            else
            {
                // Enable edit mode controls.
                contextMenuStrip1.Enabled = true;
                // The menu stays usable so that Edit can be chosen, but the edit-mode commands
                // remain disabled until SetEditState(true).
                updateTransactionToolStripMenuItem.Enabled = false;
                saveTransactionToolStripMenuItem.Enabled = false;
                closeTransactionToolStripMenuItem.Enabled = false;
                deleteTransactionToolStripMenuItem.Enabled = false;
            }
        }

        /// <summary>
        /// Configures the recording to be read-only.
        /// </summary>
        public void SetReadOnly()
        {
            // Grays the card and disables both the link and the context menu. Because the menu is
            // disabled, no menu command can fire, and the link click cannot start editing.
            BackColor = TraceColors.Gray2;
            trackingNumber.Enabled = false;

            if (!trackingNumber.Text.Contains("Saved"))
                trackingNumber.Text += " [Saved]";

            // Disable context menu.
            contextMenuStrip1.Enabled = false;
        }

        /// <summary>
        /// Switching on shows the four action buttons, a single border and a light blue background,
        /// and enables Update, Send To Trace, Stop Editing and Delete while disabling Edit.
        /// Switching off reverses this and sets the background to white, which also replaces the
        /// gray that SetReadOnly applies.
        /// </summary>
        public void SetEditState(bool active)
        {
            FormHelper.SetVisibility(new Control[]
            {
                updateTransaction,
                saveTransaction,
                deleteTransaction,
                closeTransaction
            }, active);

            // This is in addition to the dotted border drawn in the Paint handler.
            BorderStyle = active ? BorderStyle.FixedSingle : BorderStyle.None;

            // Just a basic highlight for now.
            BackColor = active ? Color.FromArgb(226, 246, 255) : Color.White;

            updateTransactionToolStripMenuItem.Enabled = active;
            saveTransactionToolStripMenuItem.Enabled = active;
            closeTransactionToolStripMenuItem.Enabled = active;
            deleteTransactionToolStripMenuItem.Enabled = active;
            editTransactionToolStripMenuItem.Enabled = !active;

            // Only allow deletion of recordings if permitted.
            if (active)
            {
                // This runs after SetVisibility, so the permission flag overrides the visibility
                // just set for the delete button.
                deleteTransaction.Visible = GlobalVar.Instance.CanDeleteRecordings;
            }
        }

        /// <summary>
        /// Shown whenever a command is attempted while AudioController is recording an addition.
        /// </summary>
        private void DisplayAppendModeError()
        {
            var page = new TaskDialogPage
            {
                Instruction = "Unable To Execute",
                Text = "This action cannot be performed as you are currently recording an addition to this transaction.",
                Icon = TaskDialogStandardIcon.Error
            };
            new TaskDialog(page).Show();
        }

        #region Commands
        /// <summary>
        /// Shared by the tracking-number link and the Edit menu item.
        /// </summary>
        private void EditTransactionItem_Click(object sender, EventArgs e)
        {
            if (AudioController.Instance.IsAppendMode)
            {
                DisplayAppendModeError();
                return;
            }

            OnEditTransaction(TrackingNumber);
        }

        /// <summary>
        /// Unlike UpdateTransactionItem_Click, this does not check append mode, so it can raise the
        /// update command while append mode is active.
        /// </summary>
        public void UpdateTransactionFromAppendMode()
        {
            // Directly transmit the Update() event.
            OnEditCommand(new EditEventArgs {Command = "update", TrackingNumber = Convert.ToInt32(TrackingNumber)});

        }

        private void UpdateTransactionItem_Click(object sender, EventArgs e)
        {
            if (AudioController.Instance.IsAppendMode)
            {
                DisplayAppendModeError();
                return;
            }

            OnEditCommand(new EditEventArgs { Command = "update", TrackingNumber = Convert.ToInt32(TrackingNumber) });
        }

        private void SaveTransactionItem_Click(object sender, EventArgs e)
        {
            if (AudioController.Instance.IsAppendMode)
            {
                DisplayAppendModeError();
                return;
            }

            // "save_final" is the command for the Send To Trace button and menu item.
            OnEditCommand(new EditEventArgs { Command = "save_final", TrackingNumber = Convert.ToInt32(TrackingNumber) });
        }

        private void CloseTransactionItem_Click(object sender, EventArgs e)
        {
            if (AudioController.Instance.IsAppendMode)
            {
                DisplayAppendModeError();
                return;
            }

            // Stop Editing raises ClearEditTransaction instead of an EditCommand.
            OnClearEditTransaction(TrackingNumber);
        }

        private void DeleteTransactionItem_Click(object sender, EventArgs e)
        {
            if (AudioController.Instance.IsAppendMode)
            {
                DisplayAppendModeError();
                return;
            }

            // Deletion goes through a confirmation dialog; only the Delete Transaction button
            // raises the delete command.
            var page = new TaskDialogPage
            {
                CustomButtonStyle = TaskDialogCustomButtonStyle.CommandLinks,
                Instruction = $"Delete [#{TrackingNumber}]",
                Text = "Delete this transaction and recording?"
            };

            // The click handlers are attached before Show and detached after it returns, inside
            // the using block that disposes the dialog.
            using (var dialog = new TaskDialog(page))
            {
                var deleteButton = page.CustomButtons.Add("Delete Transaction", null);
                var cancelButton = page.CustomButtons.Add("Cancel", null);

                deleteButton.Click += DeleteCommand_Click;
                cancelButton.Click += CancelCommand_Click;

                dialog.Show();

                deleteButton.Click -= DeleteCommand_Click;
                cancelButton.Click -= CancelCommand_Click;
            }
        }

        #endregion

        #region Dialog Box
        private void DeleteCommand_Click(object sender, TaskDialogButtonClickedEventArgs e)
        {
            OnEditCommand(new EditEventArgs {Command = "delete", TrackingNumber = Convert.ToInt32(TrackingNumber)});
        }

        private void CancelCommand_Click(object sender, TaskDialogButtonClickedEventArgs e)
        {
            // Leaving CancelClose false lets the dialog close normally when Cancel is clicked.
            e.CancelClose = false;
        }
        #endregion


        #region Event Notifiers

        private void OnEditTransaction(string trackNo)
        {
            // With no subscribers, the null-conditional Invoke does nothing.
            EditTransaction?.Invoke(this, trackNo);
        }

        private void OnClearEditTransaction(string trackNo)
        {
            ClearEditTransaction?.Invoke(this, trackNo);
        }

        private void OnEditCommand(EditEventArgs e)
        {
            EditCommand?.Invoke(this, e);
        }

        #endregion

        private void copyTransactionNumber_Click(object sender, EventArgs e)
        {
            // Clipboard.SetText throws on a null or empty string, so SetData must have set
            // TrackingNumber before this button is used.
            Clipboard.SetText(TrackingNumber);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Setting the events to null drops the references to subscriber objects when the
                // control is disposed.
                EditTransaction = null;
                ClearEditTransaction = null;
                EditCommand = null;
                // Each font obtained in SetupFontStyles is disposed with the control.
                _trackingNumberFont?.Dispose();
                _patientNameFont?.Dispose();
                _dobFont?.Dispose();
                _accountNumberFont?.Dispose();
                _buttonFont?.Dispose();
                _smallButtonFont?.Dispose();
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a 270×160 card. The four action buttons start hidden until SetEditState(true)
        /// shows them, and the link label and the Edit menu item share one click handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.patientName = new System.Windows.Forms.Label();
            this.dob = new System.Windows.Forms.Label();
            this.accountNumber = new System.Windows.Forms.Label();
            this.trackingNumber = new System.Windows.Forms.LinkLabel();
            this.updateTransaction = new System.Windows.Forms.Button();
            this.saveTransaction = new System.Windows.Forms.Button();
            this.closeTransaction = new System.Windows.Forms.Button();
            this.deleteTransaction = new System.Windows.Forms.Button();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.editTransactionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.updateTransactionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveTransactionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeTransactionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.deleteTransactionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.copyTransactionNumber = new System.Windows.Forms.Button();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // patientName
            // 
            this.patientName.AutoSize = true;
            this.patientName.Location = new System.Drawing.Point(12, 37);
            this.patientName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.patientName.Name = "patientName";
            this.patientName.Size = new System.Drawing.Size(207, 20);
            this.patientName.TabIndex = 1;
            this.patientName.Text = "LOREM IPSUM DICTATUM";
            // 
            // dob
            // 
            this.dob.AutoSize = true;
            this.dob.Location = new System.Drawing.Point(12, 65);
            this.dob.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.dob.Name = "dob";
            this.dob.Size = new System.Drawing.Size(89, 20);
            this.dob.TabIndex = 2;
            this.dob.Text = "01/01/1980";
            // 
            // accountNumber
            // 
            this.accountNumber.AutoSize = true;
            this.accountNumber.Location = new System.Drawing.Point(12, 92);
            this.accountNumber.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.accountNumber.Name = "accountNumber";
            this.accountNumber.Size = new System.Drawing.Size(207, 20);
            this.accountNumber.TabIndex = 3;
            this.accountNumber.Text = "LOREM IPSUM DICTATUM";
            // 
            // trackingNumber
            // 
            this.trackingNumber.AutoSize = true;
            this.trackingNumber.Location = new System.Drawing.Point(12, 6);
            this.trackingNumber.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.trackingNumber.Name = "trackingNumber";
            this.trackingNumber.Size = new System.Drawing.Size(108, 20);
            this.trackingNumber.TabIndex = 4;
            this.trackingNumber.TabStop = true;
            this.trackingNumber.Text = "01234567890";
            this.toolTip1.SetToolTip(this.trackingNumber, "The Tracking Number. Click to edit the transaction data and indexing fields.");
            this.trackingNumber.Click += new System.EventHandler(this.EditTransactionItem_Click);
            // 
            // updateTransaction
            // 
            this.updateTransaction.FlatAppearance.BorderSize = 0;
            this.updateTransaction.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.updateTransaction.Location = new System.Drawing.Point(12, 115);
            this.updateTransaction.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.updateTransaction.Name = "updateTransaction";
            this.updateTransaction.Size = new System.Drawing.Size(42, 43);
            this.updateTransaction.TabIndex = 5;
            this.updateTransaction.Text = "U";
            this.toolTip1.SetToolTip(this.updateTransaction, "Update the transaction data but do not send to Trace");
            this.updateTransaction.UseVisualStyleBackColor = true;
            this.updateTransaction.Visible = false;
            this.updateTransaction.Click += new System.EventHandler(this.UpdateTransactionItem_Click);
            // 
            // saveTransaction
            // 
            this.saveTransaction.FlatAppearance.BorderSize = 0;
            this.saveTransaction.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.saveTransaction.Location = new System.Drawing.Point(63, 115);
            this.saveTransaction.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.saveTransaction.Name = "saveTransaction";
            this.saveTransaction.Size = new System.Drawing.Size(42, 43);
            this.saveTransaction.TabIndex = 6;
            this.saveTransaction.Text = "S";
            this.toolTip1.SetToolTip(this.saveTransaction, "Save and send the transaction to Trace");
            this.saveTransaction.UseVisualStyleBackColor = true;
            this.saveTransaction.Visible = false;
            this.saveTransaction.Click += new System.EventHandler(this.SaveTransactionItem_Click);
            // 
            // closeTransaction
            // 
            this.closeTransaction.FlatAppearance.BorderSize = 0;
            this.closeTransaction.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.closeTransaction.Location = new System.Drawing.Point(224, 115);
            this.closeTransaction.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.closeTransaction.Name = "closeTransaction";
            this.closeTransaction.Size = new System.Drawing.Size(42, 43);
            this.closeTransaction.TabIndex = 7;
            this.closeTransaction.Text = "C";
            this.toolTip1.SetToolTip(this.closeTransaction, "Closes the transaction (discarding any unsaved changes) and exits edit mode");
            this.closeTransaction.UseVisualStyleBackColor = true;
            this.closeTransaction.Visible = false;
            this.closeTransaction.Click += new System.EventHandler(this.CloseTransactionItem_Click);
            // 
            // deleteTransaction
            // 
            this.deleteTransaction.FlatAppearance.BorderSize = 0;
            this.deleteTransaction.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.deleteTransaction.Location = new System.Drawing.Point(116, 115);
            this.deleteTransaction.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.deleteTransaction.Name = "deleteTransaction";
            this.deleteTransaction.Size = new System.Drawing.Size(42, 43);
            this.deleteTransaction.TabIndex = 8;
            this.deleteTransaction.Text = "X";
            this.toolTip1.SetToolTip(this.deleteTransaction, "Delete this transaction from the computer");
            this.deleteTransaction.UseVisualStyleBackColor = true;
            this.deleteTransaction.Visible = false;
            this.deleteTransaction.Click += new System.EventHandler(this.DeleteTransactionItem_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editTransactionToolStripMenuItem,
            this.toolStripMenuItem2,
            this.updateTransactionToolStripMenuItem,
            this.saveTransactionToolStripMenuItem,
            this.closeTransactionToolStripMenuItem,
            this.toolStripMenuItem1,
            this.deleteTransactionToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(192, 176);
            // 
            // editTransactionToolStripMenuItem
            // 
            this.editTransactionToolStripMenuItem.Name = "editTransactionToolStripMenuItem";
            this.editTransactionToolStripMenuItem.Size = new System.Drawing.Size(191, 32);
            this.editTransactionToolStripMenuItem.Text = "Edit";
            this.editTransactionToolStripMenuItem.Click += new System.EventHandler(this.EditTransactionItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(188, 6);
            // 
            // updateTransactionToolStripMenuItem
            // 
            this.updateTransactionToolStripMenuItem.Name = "updateTransactionToolStripMenuItem";
            this.updateTransactionToolStripMenuItem.Size = new System.Drawing.Size(191, 32);
            this.updateTransactionToolStripMenuItem.Text = "Update";
            this.updateTransactionToolStripMenuItem.Click += new System.EventHandler(this.UpdateTransactionItem_Click);
            // 
            // saveTransactionToolStripMenuItem
            // 
            this.saveTransactionToolStripMenuItem.Name = "saveTransactionToolStripMenuItem";
            this.saveTransactionToolStripMenuItem.Size = new System.Drawing.Size(191, 32);
            this.saveTransactionToolStripMenuItem.Text = "Send To Trace";
            this.saveTransactionToolStripMenuItem.Click += new System.EventHandler(this.SaveTransactionItem_Click);
            // 
            // closeTransactionToolStripMenuItem
            // 
            this.closeTransactionToolStripMenuItem.Name = "closeTransactionToolStripMenuItem";
            this.closeTransactionToolStripMenuItem.Size = new System.Drawing.Size(191, 32);
            this.closeTransactionToolStripMenuItem.Text = "Stop Editing";
            this.closeTransactionToolStripMenuItem.Click += new System.EventHandler(this.CloseTransactionItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(188, 6);
            // 
            // deleteTransactionToolStripMenuItem
            // 
            this.deleteTransactionToolStripMenuItem.Name = "deleteTransactionToolStripMenuItem";
            this.deleteTransactionToolStripMenuItem.Size = new System.Drawing.Size(191, 32);
            this.deleteTransactionToolStripMenuItem.Text = "Delete...";
            this.deleteTransactionToolStripMenuItem.Click += new System.EventHandler(this.DeleteTransactionItem_Click);
            // 
            // copyTransactionNumber
            // 
            this.copyTransactionNumber.FlatAppearance.BorderSize = 0;
            this.copyTransactionNumber.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.copyTransactionNumber.Location = new System.Drawing.Point(214, 1);
            this.copyTransactionNumber.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.copyTransactionNumber.Name = "copyTransactionNumber";
            this.copyTransactionNumber.Size = new System.Drawing.Size(42, 43);
            this.copyTransactionNumber.TabIndex = 9;
            this.copyTransactionNumber.Text = "T";
            this.toolTip1.SetToolTip(this.copyTransactionNumber, "Copy the transaction number to the clipboard");
            this.copyTransactionNumber.UseVisualStyleBackColor = true;
            this.copyTransactionNumber.Click += new System.EventHandler(this.copyTransactionNumber_Click);
            // 
            // SavedRecordingItem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ContextMenuStrip = this.contextMenuStrip1;
            this.Controls.Add(this.copyTransactionNumber);
            this.Controls.Add(this.deleteTransaction);
            this.Controls.Add(this.closeTransaction);
            this.Controls.Add(this.saveTransaction);
            this.Controls.Add(this.updateTransaction);
            this.Controls.Add(this.trackingNumber);
            this.Controls.Add(this.accountNumber);
            this.Controls.Add(this.dob);
            this.Controls.Add(this.patientName);
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "SavedRecordingItem";
            this.Size = new System.Drawing.Size(270, 160);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.SavedRecordingItem_Paint);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
