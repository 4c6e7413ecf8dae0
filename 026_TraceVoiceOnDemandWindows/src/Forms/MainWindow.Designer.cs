using System.Drawing;
using System.Windows.Forms;

namespace Trace.VoiceOnDemand.Windows.Forms
{
    partial class MainWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private MenuStrip menuStrip;
        private ToolStripMenuItem fileMenu;
        private ToolStripMenuItem exitMenuItem;
        private ToolStripMenuItem viewMenu;
        private ToolStripMenuItem fullModeMenuItem;
        private ToolStripMenuItem indexingModeMenuItem;
        private ToolStripMenuItem miniModeMenuItem;
        private ToolStripMenuItem quickIndexingModeMenuItem;
        private ToolStripMenuItem devicesMenu;
        private ToolStripMenuItem recordingDeviceMenuItem;
        private ToolStripMenuItem usbTelephoneMenuItem;
        private ToolStripMenuItem usbMicrophoneMenuItem;
        private ToolStripMenuItem internalMicrophoneMenuItem;
        private ToolStripMenuItem playbackDeviceMenuItem;
        private ToolStripMenuItem helpMenu;
        private ToolStripMenuItem tellUsMenuItem;
        private Panel recorderPanel;
        private Button record;
        private Button pause;
        private Button play;
        private Button stopPlayback;
        private Button append;
        private Label timeLabel;
        private Label statusLabel;
        private Label deviceLabel;
        private PictureBox waveform;
        private Panel quickIndexingPanel;
        private Panel actionsPanel;
        private Label message;
        private Button save;
        private Button submit;
        private GroupBox savedRecordingsGroup;
        private FlowLayoutPanel savedRecordingsList;
        private GroupBox indexingGroup;
        private TableLayoutPanel indexingPanel;
        private FlowLayoutPanel patientButtons;
        private Button findPatient;
        private Button clearPatient;
        private GroupBox assignmentsGroup;
        private Controls.Assignments assignments;
        private Controls.QuickIndexing quickIndexing;
        private AudioSoundRecorder.AudioSoundRecorder audioSoundRecorder;
        private AudioSoundEditor.AudioSoundEditor audioSoundEditor;
        private AudioDjStudio.AudioDjStudio audioDjStudio;
        private Timer statusTimer;
        private ToolTip toolTip;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip = new MenuStrip();
            this.fileMenu = new ToolStripMenuItem();
            this.exitMenuItem = new ToolStripMenuItem();
            this.viewMenu = new ToolStripMenuItem();
            this.fullModeMenuItem = new ToolStripMenuItem();
            this.indexingModeMenuItem = new ToolStripMenuItem();
            this.miniModeMenuItem = new ToolStripMenuItem();
            this.quickIndexingModeMenuItem = new ToolStripMenuItem();
            this.devicesMenu = new ToolStripMenuItem();
            this.recordingDeviceMenuItem = new ToolStripMenuItem();
            this.usbTelephoneMenuItem = new ToolStripMenuItem();
            this.usbMicrophoneMenuItem = new ToolStripMenuItem();
            this.internalMicrophoneMenuItem = new ToolStripMenuItem();
            this.playbackDeviceMenuItem = new ToolStripMenuItem();
            this.helpMenu = new ToolStripMenuItem();
            this.tellUsMenuItem = new ToolStripMenuItem();
            this.recorderPanel = new Panel();
            this.record = new Button();
            this.pause = new Button();
            this.play = new Button();
            this.stopPlayback = new Button();
            this.append = new Button();
            this.timeLabel = new Label();
            this.statusLabel = new Label();
            this.deviceLabel = new Label();
            this.waveform = new PictureBox();
            this.quickIndexingPanel = new Panel();
            this.actionsPanel = new Panel();
            this.message = new Label();
            this.save = new Button();
            this.submit = new Button();
            this.savedRecordingsGroup = new GroupBox();
            this.savedRecordingsList = new FlowLayoutPanel();
            this.indexingGroup = new GroupBox();
            this.indexingPanel = new TableLayoutPanel();
            this.patientButtons = new FlowLayoutPanel();
            this.findPatient = new Button();
            this.clearPatient = new Button();
            this.assignmentsGroup = new GroupBox();
            this.assignments = new Controls.Assignments();
            this.quickIndexing = new Controls.QuickIndexing();
            this.audioSoundRecorder = new AudioSoundRecorder.AudioSoundRecorder();
            this.audioSoundEditor = new AudioSoundEditor.AudioSoundEditor();
            this.audioDjStudio = new AudioDjStudio.AudioDjStudio();
            this.statusTimer = new Timer(this.components);
            this.toolTip = new ToolTip(this.components);
            this.menuStrip.SuspendLayout();
            this.recorderPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.waveform)).BeginInit();
            this.actionsPanel.SuspendLayout();
            this.savedRecordingsGroup.SuspendLayout();
            this.indexingGroup.SuspendLayout();
            this.patientButtons.SuspendLayout();
            this.assignmentsGroup.SuspendLayout();
            this.quickIndexingPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new ToolStripItem[] { this.fileMenu, this.viewMenu, this.devicesMenu, this.helpMenu });
            this.menuStrip.Location = new Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new Size(920, 24);
            this.menuStrip.TabIndex = 0;
            // 
            // fileMenu
            // 
            this.fileMenu.DropDownItems.AddRange(new ToolStripItem[] { this.exitMenuItem });
            this.fileMenu.Name = "fileMenu";
            this.fileMenu.Text = "&File";
            // 
            // exitMenuItem
            // 
            this.exitMenuItem.Name = "exitMenuItem";
            this.exitMenuItem.Text = "E&xit";
            this.exitMenuItem.Click += new System.EventHandler(this.ExitMenuItem_Click);
            // 
            // viewMenu
            // 
            this.viewMenu.DropDownItems.AddRange(new ToolStripItem[] { this.fullModeMenuItem, this.indexingModeMenuItem, this.miniModeMenuItem, this.quickIndexingModeMenuItem });
            this.viewMenu.Name = "viewMenu";
            this.viewMenu.Text = "&View";
            // 
            // fullModeMenuItem
            // 
            this.fullModeMenuItem.Name = "fullModeMenuItem";
            this.fullModeMenuItem.Text = "&Full";
            this.fullModeMenuItem.Click += new System.EventHandler(this.ViewModeMenuItem_Click);
            // 
            // indexingModeMenuItem
            // 
            this.indexingModeMenuItem.Name = "indexingModeMenuItem";
            this.indexingModeMenuItem.Text = "&Indexing";
            this.indexingModeMenuItem.Click += new System.EventHandler(this.ViewModeMenuItem_Click);
            // 
            // miniModeMenuItem
            // 
            this.miniModeMenuItem.Name = "miniModeMenuItem";
            this.miniModeMenuItem.Text = "&Mini";
            this.miniModeMenuItem.Click += new System.EventHandler(this.ViewModeMenuItem_Click);
            // 
            // quickIndexingModeMenuItem
            // 
            this.quickIndexingModeMenuItem.Name = "quickIndexingModeMenuItem";
            this.quickIndexingModeMenuItem.Text = "&Quick indexing";
            this.quickIndexingModeMenuItem.Click += new System.EventHandler(this.ViewModeMenuItem_Click);
            // 
            // devicesMenu
            // 
            this.devicesMenu.DropDownItems.AddRange(new ToolStripItem[] { this.recordingDeviceMenuItem, this.playbackDeviceMenuItem });
            this.devicesMenu.Name = "devicesMenu";
            this.devicesMenu.Text = "&Devices";
            this.devicesMenu.DropDownOpening += new System.EventHandler(this.DevicesMenu_DropDownOpening);
            // 
            // recordingDeviceMenuItem
            // 
            this.recordingDeviceMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.usbTelephoneMenuItem, this.usbMicrophoneMenuItem, this.internalMicrophoneMenuItem });
            this.recordingDeviceMenuItem.Name = "recordingDeviceMenuItem";
            this.recordingDeviceMenuItem.Text = "&Recording device";
            // 
            // usbTelephoneMenuItem
            // 
            this.usbTelephoneMenuItem.Name = "usbTelephoneMenuItem";
            this.usbTelephoneMenuItem.Text = "USB &telephone";
            this.usbTelephoneMenuItem.Click += new System.EventHandler(this.RecordingDeviceMenuItem_Click);
            // 
            // usbMicrophoneMenuItem
            // 
            this.usbMicrophoneMenuItem.Name = "usbMicrophoneMenuItem";
            this.usbMicrophoneMenuItem.Text = "USB &microphone";
            this.usbMicrophoneMenuItem.Click += new System.EventHandler(this.RecordingDeviceMenuItem_Click);
            // 
            // internalMicrophoneMenuItem
            // 
            this.internalMicrophoneMenuItem.Name = "internalMicrophoneMenuItem";
            this.internalMicrophoneMenuItem.Text = "&Internal microphone";
            this.internalMicrophoneMenuItem.Click += new System.EventHandler(this.RecordingDeviceMenuItem_Click);
            // 
            // playbackDeviceMenuItem
            // 
            this.playbackDeviceMenuItem.Name = "playbackDeviceMenuItem";
            this.playbackDeviceMenuItem.Text = "&Playback device";
            // 
            // helpMenu
            // 
            this.helpMenu.DropDownItems.AddRange(new ToolStripItem[] { this.tellUsMenuItem });
            this.helpMenu.Name = "helpMenu";
            this.helpMenu.Text = "&Help";
            // 
            // tellUsMenuItem
            // 
            this.tellUsMenuItem.Name = "tellUsMenuItem";
            this.tellUsMenuItem.Text = "&Tell us...";
            this.tellUsMenuItem.Click += new System.EventHandler(this.TellUsMenuItem_Click);
            // 
            // recorderPanel
            // 
            this.recorderPanel.BackColor = Color.White;
            this.recorderPanel.Controls.Add(this.record);
            this.recorderPanel.Controls.Add(this.pause);
            this.recorderPanel.Controls.Add(this.play);
            this.recorderPanel.Controls.Add(this.stopPlayback);
            this.recorderPanel.Controls.Add(this.append);
            this.recorderPanel.Controls.Add(this.timeLabel);
            this.recorderPanel.Controls.Add(this.statusLabel);
            this.recorderPanel.Controls.Add(this.deviceLabel);
            this.recorderPanel.Controls.Add(this.waveform);
            this.recorderPanel.Dock = DockStyle.Top;
            this.recorderPanel.Location = new Point(0, 24);
            this.recorderPanel.Name = "recorderPanel";
            this.recorderPanel.Size = new Size(920, 150);
            this.recorderPanel.TabIndex = 1;
            // 
            // record
            // 
            this.record.Location = new Point(12, 8);
            this.record.Name = "record";
            this.record.Size = new Size(48, 44);
            this.record.TabIndex = 0;
            this.toolTip.SetToolTip(this.record, "Record");
            this.record.Click += new System.EventHandler(this.Record_Click);
            // 
            // pause
            // 
            this.pause.Location = new Point(66, 8);
            this.pause.Name = "pause";
            this.pause.Size = new Size(48, 44);
            this.pause.TabIndex = 1;
            this.toolTip.SetToolTip(this.pause, "Pause recording");
            this.pause.Click += new System.EventHandler(this.Pause_Click);
            // 
            // play
            // 
            this.play.Location = new Point(132, 8);
            this.play.Name = "play";
            this.play.Size = new Size(48, 44);
            this.play.TabIndex = 2;
            this.toolTip.SetToolTip(this.play, "Play");
            this.play.Click += new System.EventHandler(this.Play_Click);
            // 
            // stopPlayback
            // 
            this.stopPlayback.Location = new Point(186, 8);
            this.stopPlayback.Name = "stopPlayback";
            this.stopPlayback.Size = new Size(48, 44);
            this.stopPlayback.TabIndex = 3;
            this.toolTip.SetToolTip(this.stopPlayback, "Stop playback");
            this.stopPlayback.Click += new System.EventHandler(this.StopPlayback_Click);
            // 
            // append
            // 
            this.append.Location = new Point(252, 8);
            this.append.Name = "append";
            this.append.Size = new Size(48, 44);
            this.append.TabIndex = 4;
            this.toolTip.SetToolTip(this.append, "Record an addition to the saved recording");
            this.append.Click += new System.EventHandler(this.Append_Click);
            // 
            // timeLabel
            // 
            this.timeLabel.Location = new Point(316, 6);
            this.timeLabel.Name = "timeLabel";
            this.timeLabel.Size = new Size(150, 48);
            this.timeLabel.TabIndex = 5;
            this.timeLabel.Text = "00:00:00";
            this.timeLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // statusLabel
            // 
            this.statusLabel.Location = new Point(476, 8);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new Size(272, 22);
            this.statusLabel.TabIndex = 6;
            this.statusLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // deviceLabel
            // 
            this.deviceLabel.Location = new Point(476, 32);
            this.deviceLabel.Name = "deviceLabel";
            this.deviceLabel.Size = new Size(272, 22);
            this.deviceLabel.TabIndex = 7;
            this.deviceLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // waveform
            // 
            this.waveform.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.waveform.BackColor = Color.Black;
            this.waveform.Location = new Point(12, 62);
            this.waveform.Name = "waveform";
            this.waveform.Size = new Size(896, 78);
            this.waveform.TabIndex = 8;
            this.waveform.TabStop = false;
            // 
            // quickIndexingPanel
            // 
            this.quickIndexingPanel.Controls.Add(this.quickIndexing);
            this.quickIndexingPanel.Dock = DockStyle.Top;
            this.quickIndexingPanel.Location = new Point(0, 174);
            this.quickIndexingPanel.Name = "quickIndexingPanel";
            this.quickIndexingPanel.Size = new Size(920, 60);
            this.quickIndexingPanel.TabIndex = 2;
            this.quickIndexingPanel.Visible = false;
            // 
            // actionsPanel
            // 
            this.actionsPanel.Controls.Add(this.message);
            this.actionsPanel.Controls.Add(this.save);
            this.actionsPanel.Controls.Add(this.submit);
            this.actionsPanel.Dock = DockStyle.Bottom;
            this.actionsPanel.Location = new Point(0, 552);
            this.actionsPanel.Name = "actionsPanel";
            this.actionsPanel.Size = new Size(920, 48);
            this.actionsPanel.TabIndex = 5;
            // 
            // message
            // 
            this.message.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.message.Location = new Point(12, 8);
            this.message.Name = "message";
            this.message.Size = new Size(676, 32);
            this.message.TabIndex = 0;
            this.message.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // save
            // 
            this.save.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.save.Location = new Point(698, 8);
            this.save.Name = "save";
            this.save.Size = new Size(100, 32);
            this.save.TabIndex = 1;
            this.save.Text = "Save";
            this.toolTip.SetToolTip(this.save, "Keep the recording on this computer to add to it or send it later");
            this.save.Click += new System.EventHandler(this.Save_Click);
            // 
            // submit
            // 
            this.submit.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.submit.Location = new Point(808, 8);
            this.submit.Name = "submit";
            this.submit.Size = new Size(100, 32);
            this.submit.TabIndex = 2;
            this.submit.Text = "Submit";
            this.toolTip.SetToolTip(this.submit, "Send the recording to Trace");
            this.submit.Click += new System.EventHandler(this.Submit_Click);
            // 
            // savedRecordingsGroup
            // 
            this.savedRecordingsGroup.Controls.Add(this.savedRecordingsList);
            this.savedRecordingsGroup.Dock = DockStyle.Right;
            this.savedRecordingsGroup.Location = new Point(610, 234);
            this.savedRecordingsGroup.Name = "savedRecordingsGroup";
            this.savedRecordingsGroup.Padding = new Padding(6);
            this.savedRecordingsGroup.Size = new Size(310, 318);
            this.savedRecordingsGroup.TabIndex = 4;
            this.savedRecordingsGroup.TabStop = false;
            this.savedRecordingsGroup.Text = "Recordings";
            // 
            // savedRecordingsList
            // 
            this.savedRecordingsList.AutoScroll = true;
            this.savedRecordingsList.Dock = DockStyle.Fill;
            this.savedRecordingsList.FlowDirection = FlowDirection.TopDown;
            this.savedRecordingsList.Name = "savedRecordingsList";
            this.savedRecordingsList.TabIndex = 0;
            this.savedRecordingsList.WrapContents = false;
            // 
            // indexingGroup
            // 
            this.indexingGroup.Controls.Add(this.indexingPanel);
            this.indexingGroup.Controls.Add(this.patientButtons);
            this.indexingGroup.Dock = DockStyle.Fill;
            this.indexingGroup.Location = new Point(0, 234);
            this.indexingGroup.Name = "indexingGroup";
            this.indexingGroup.Padding = new Padding(6);
            this.indexingGroup.Size = new Size(390, 318);
            this.indexingGroup.TabIndex = 3;
            this.indexingGroup.TabStop = false;
            this.indexingGroup.Text = "Indexing";
            // 
            // indexingPanel
            // 
            this.indexingPanel.AutoScroll = true;
            this.indexingPanel.ColumnCount = 3;
            this.indexingPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 110F));
            this.indexingPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 190F));
            this.indexingPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.indexingPanel.Dock = DockStyle.Fill;
            this.indexingPanel.Name = "indexingPanel";
            this.indexingPanel.TabIndex = 1;
            // 
            // patientButtons
            // 
            this.patientButtons.Controls.Add(this.findPatient);
            this.patientButtons.Controls.Add(this.clearPatient);
            this.patientButtons.Dock = DockStyle.Top;
            this.patientButtons.Name = "patientButtons";
            this.patientButtons.Size = new Size(378, 34);
            this.patientButtons.TabIndex = 0;
            // 
            // findPatient
            // 
            this.findPatient.Name = "findPatient";
            this.findPatient.Size = new Size(110, 26);
            this.findPatient.TabIndex = 0;
            this.findPatient.Text = "Find patient";
            this.toolTip.SetToolTip(this.findPatient, "Search the patients by the names, date of birth, account or MRN typed below (or press Enter in one of them)");
            this.findPatient.Click += new System.EventHandler(this.FindPatient_Click);
            // 
            // clearPatient
            // 
            this.clearPatient.Name = "clearPatient";
            this.clearPatient.Size = new Size(110, 26);
            this.clearPatient.TabIndex = 1;
            this.clearPatient.Text = "Clear patient";
            this.toolTip.SetToolTip(this.clearPatient, "Clear the selected patient to type or search another");
            this.clearPatient.Click += new System.EventHandler(this.ClearPatient_Click);
            // 
            // assignmentsGroup
            // 
            this.assignmentsGroup.Controls.Add(this.assignments);
            this.assignmentsGroup.Dock = DockStyle.Right;
            this.assignmentsGroup.Location = new Point(390, 234);
            this.assignmentsGroup.Name = "assignmentsGroup";
            this.assignmentsGroup.Padding = new Padding(6);
            this.assignmentsGroup.Size = new Size(220, 318);
            this.assignmentsGroup.TabIndex = 6;
            this.assignmentsGroup.TabStop = false;
            this.assignmentsGroup.Text = "Notify";
            // 
            // assignments
            // 
            this.assignments.Dock = DockStyle.Fill;
            this.assignments.Name = "assignments";
            this.assignments.TabIndex = 0;
            // 
            // quickIndexing
            // 
            this.quickIndexing.Dock = DockStyle.Left;
            this.quickIndexing.Name = "quickIndexing";
            this.quickIndexing.TabIndex = 0;
            // 
            // audioSoundRecorder
            // 
            this.audioSoundRecorder.Location = new Point(0, 0);
            this.audioSoundRecorder.Name = "audioSoundRecorder";
            this.audioSoundRecorder.Size = new Size(0, 0);
            this.audioSoundRecorder.Visible = false;
            // 
            // audioSoundEditor
            // 
            this.audioSoundEditor.Location = new Point(0, 0);
            this.audioSoundEditor.Name = "audioSoundEditor";
            this.audioSoundEditor.Size = new Size(0, 0);
            this.audioSoundEditor.Visible = false;
            // 
            // audioDjStudio
            // 
            this.audioDjStudio.Location = new Point(0, 0);
            this.audioDjStudio.Name = "audioDjStudio";
            this.audioDjStudio.Size = new Size(0, 0);
            this.audioDjStudio.Visible = false;
            // 
            // statusTimer
            // 
            this.statusTimer.Interval = 250;
            this.statusTimer.Tick += new System.EventHandler(this.StatusTimer_Tick);
            // 
            // MainWindow
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(920, 600);
            this.Controls.Add(this.indexingGroup);
            this.Controls.Add(this.assignmentsGroup);
            this.Controls.Add(this.savedRecordingsGroup);
            this.Controls.Add(this.actionsPanel);
            this.Controls.Add(this.quickIndexingPanel);
            this.Controls.Add(this.recorderPanel);
            this.Controls.Add(this.menuStrip);
            this.Controls.Add(this.audioSoundRecorder);
            this.Controls.Add(this.audioSoundEditor);
            this.Controls.Add(this.audioDjStudio);
            this.MainMenuStrip = this.menuStrip;
            this.Name = "MainWindow";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormClosing += new FormClosingEventHandler(this.MainWindow_FormClosing);
            this.FormClosed += new FormClosedEventHandler(this.MainWindow_FormClosed);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.recorderPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.waveform)).EndInit();
            this.actionsPanel.ResumeLayout(false);
            this.savedRecordingsGroup.ResumeLayout(false);
            this.indexingGroup.ResumeLayout(false);
            this.patientButtons.ResumeLayout(false);
            this.assignmentsGroup.ResumeLayout(false);
            this.quickIndexingPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
