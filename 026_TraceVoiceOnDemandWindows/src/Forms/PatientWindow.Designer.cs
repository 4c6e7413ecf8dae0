using System.Drawing;
using System.Windows.Forms;
using Trace.VoiceOnDemand.Windows.Properties;

namespace Trace.VoiceOnDemand.Windows.Forms
{
    partial class PatientWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Button closeWindow;
        private DataGridView patientResultsGrid;
        private Button selectPatient;
        private Label messages;
        private DataGridViewTextBoxColumn IsHl7;
        private DataGridViewTextBoxColumn PatientName;
        private DataGridViewTextBoxColumn DateOfBirth;
        private DataGridViewTextBoxColumn MedicalRecordNumber;
        private DataGridViewTextBoxColumn AccountNumber;
        private DataGridViewTextBoxColumn AdmitDate;
        private DataGridViewTextBoxColumn SiteID;
        private DataGridViewTextBoxColumn PatientType;
        private DataGridViewTextBoxColumn InsuranceProvider;
        private DataGridViewTextBoxColumn InsurancePolicyNumber;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if (disposing && ( components != null ))
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PatientWindow));
            this.closeWindow = new Button();
            this.patientResultsGrid = new DataGridView();
            this.selectPatient = new Button();
            this.messages = new Label();
            this.IsHl7 = new DataGridViewTextBoxColumn();
            this.PatientName = new DataGridViewTextBoxColumn();
            this.DateOfBirth = new DataGridViewTextBoxColumn();
            this.MedicalRecordNumber = new DataGridViewTextBoxColumn();
            this.AccountNumber = new DataGridViewTextBoxColumn();
            this.AdmitDate = new DataGridViewTextBoxColumn();
            this.SiteID = new DataGridViewTextBoxColumn();
            this.PatientType = new DataGridViewTextBoxColumn();
            this.InsuranceProvider = new DataGridViewTextBoxColumn();
            this.InsurancePolicyNumber = new DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.patientResultsGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // closeWindow
            // 
            this.closeWindow.DialogResult = DialogResult.Cancel;
            this.closeWindow.FlatStyle = FlatStyle.Flat;
            this.closeWindow.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.closeWindow.Location = new Point(834, 360);
            this.closeWindow.Margin = new Padding(4, 5, 4, 5);
            this.closeWindow.Name = "closeWindow";
            this.closeWindow.Size = new Size(158, 52);
            this.closeWindow.TabIndex = 6;
            this.closeWindow.Text = "Close";
            this.closeWindow.UseVisualStyleBackColor = true;
            this.closeWindow.Click += new System.EventHandler(this.CloseWindow_Click);
            // 
            // patientResultsGrid
            // 
            this.patientResultsGrid.AllowUserToAddRows = false;
            this.patientResultsGrid.AllowUserToDeleteRows = false;
            this.patientResultsGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.patientResultsGrid.Columns.AddRange(new DataGridViewColumn[] {
            this.IsHl7,
            this.PatientName,
            this.DateOfBirth,
            this.MedicalRecordNumber,
            this.AccountNumber,
            this.AdmitDate,
            this.SiteID,
            this.PatientType,
            this.InsuranceProvider,
            this.InsurancePolicyNumber});
            this.patientResultsGrid.EditMode = DataGridViewEditMode.EditProgrammatically;
            this.patientResultsGrid.Location = new Point(0, 0);
            this.patientResultsGrid.Margin = new Padding(4, 5, 4, 5);
            this.patientResultsGrid.MultiSelect = false;
            this.patientResultsGrid.Name = "patientResultsGrid";
            this.patientResultsGrid.ReadOnly = true;
            this.patientResultsGrid.RowHeadersVisible = false;
            this.patientResultsGrid.RowHeadersWidth = 62;
            this.patientResultsGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.patientResultsGrid.Size = new Size(1176, 351);
            this.patientResultsGrid.TabIndex = 7;
            this.patientResultsGrid.CellMouseDoubleClick += new DataGridViewCellMouseEventHandler(this.PatientResultsGrid_CellMouseDoubleClick);
            this.patientResultsGrid.KeyDown += new KeyEventHandler(this.PatientResultsGrid_KeyDown);
            this.patientResultsGrid.MouseEnter += new System.EventHandler(this.PatientResultsGrid_MouseEnter);
            // 
            // selectPatient
            // 
            this.selectPatient.DialogResult = DialogResult.OK;
            this.selectPatient.FlatStyle = FlatStyle.Flat;
            this.selectPatient.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.selectPatient.Location = new Point(1000, 360);
            this.selectPatient.Margin = new Padding(4, 5, 4, 5);
            this.selectPatient.Name = "selectPatient";
            this.selectPatient.Size = new Size(158, 52);
            this.selectPatient.TabIndex = 8;
            this.selectPatient.Text = "Select";
            this.selectPatient.UseVisualStyleBackColor = true;
            this.selectPatient.Click += new System.EventHandler(this.SelectPatient_Click);
            // 
            // messages
            // 
            this.messages.AutoSize = true;
            this.messages.ForeColor = Color.Red;
            this.messages.Location = new Point(20, 362);
            this.messages.Margin = new Padding(4, 0, 4, 0);
            this.messages.Name = "messages";
            this.messages.Size = new Size(0, 20);
            this.messages.TabIndex = 9;
            // 
            // IsHl7
            // 
            this.IsHl7.DataPropertyName = "IsHl7";
            this.IsHl7.HeaderText = "";
            this.IsHl7.MinimumWidth = 8;
            this.IsHl7.Name = "IsHl7";
            this.IsHl7.ReadOnly = true;
            this.IsHl7.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.IsHl7.Width = 32;
            // 
            // PatientName
            // 
            this.PatientName.DataPropertyName = "PatientName";
            this.PatientName.HeaderText = "Patient Name";
            this.PatientName.MinimumWidth = 8;
            this.PatientName.Name = "PatientName";
            this.PatientName.ReadOnly = true;
            this.PatientName.Width = 150;
            // 
            // DateOfBirth
            // 
            this.DateOfBirth.DataPropertyName = "DateOfBirth";
            this.DateOfBirth.HeaderText = "DOB";
            this.DateOfBirth.MinimumWidth = 8;
            this.DateOfBirth.Name = "DateOfBirth";
            this.DateOfBirth.ReadOnly = true;
            this.DateOfBirth.Width = 150;
            // 
            // MedicalRecordNumber
            // 
            this.MedicalRecordNumber.DataPropertyName = "MedicalRecordNumber";
            this.MedicalRecordNumber.HeaderText = "MRN #";
            this.MedicalRecordNumber.MinimumWidth = 8;
            this.MedicalRecordNumber.Name = "MedicalRecordNumber";
            this.MedicalRecordNumber.ReadOnly = true;
            this.MedicalRecordNumber.Width = 150;
            // 
            // AccountNumber
            // 
            this.AccountNumber.DataPropertyName = "AccountNumber";
            this.AccountNumber.HeaderText = "Account #";
            this.AccountNumber.MinimumWidth = 8;
            this.AccountNumber.Name = "AccountNumber";
            this.AccountNumber.ReadOnly = true;
            this.AccountNumber.Width = 150;
            // 
            // AdmitDate
            // 
            this.AdmitDate.DataPropertyName = "AdmitDate";
            this.AdmitDate.HeaderText = "Admit";
            this.AdmitDate.MinimumWidth = 8;
            this.AdmitDate.Name = "AdmitDate";
            this.AdmitDate.ReadOnly = true;
            this.AdmitDate.Width = 150;
            // 
            // SiteID
            // 
            this.SiteID.DataPropertyName = "SiteID";
            this.SiteID.HeaderText = "Site";
            this.SiteID.MinimumWidth = 8;
            this.SiteID.Name = "SiteID";
            this.SiteID.ReadOnly = true;
            this.SiteID.Width = 150;
            // 
            // PatientType
            // 
            this.PatientType.DataPropertyName = "PatientType";
            this.PatientType.HeaderText = "Patient Type";
            this.PatientType.MinimumWidth = 8;
            this.PatientType.Name = "PatientType";
            this.PatientType.ReadOnly = true;
            this.PatientType.Width = 150;
            // 
            // InsuranceProvider
            // 
            this.InsuranceProvider.DataPropertyName = "InsuranceProvider";
            this.InsuranceProvider.HeaderText = "Payer";
            this.InsuranceProvider.MinimumWidth = 8;
            this.InsuranceProvider.Name = "InsuranceProvider";
            this.InsuranceProvider.ReadOnly = true;
            this.InsuranceProvider.Width = 150;
            // 
            // InsurancePolicyNumber
            // 
            this.InsurancePolicyNumber.DataPropertyName = "InsurancePolicyNumber";
            this.InsurancePolicyNumber.HeaderText = "Insurance ID";
            this.InsurancePolicyNumber.MinimumWidth = 8;
            this.InsurancePolicyNumber.Name = "InsurancePolicyNumber";
            this.InsurancePolicyNumber.ReadOnly = true;
            this.InsurancePolicyNumber.Width = 150;
            // 
            // PatientWindow
            // 
            this.AutoScaleDimensions = new SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = SystemColors.Window;
            this.CancelButton = this.closeWindow;
            this.ClientSize = new Size(1190, 473);
            this.ControlBox = false;
            this.Controls.Add(this.messages);
            this.Controls.Add(this.selectPatient);
            this.Controls.Add(this.patientResultsGrid);
            this.Controls.Add(this.closeWindow);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Margin = new Padding(4, 5, 4, 5);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PatientWindow";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Search For Patients";
            ((System.ComponentModel.ISupportInitialize)(this.patientResultsGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
