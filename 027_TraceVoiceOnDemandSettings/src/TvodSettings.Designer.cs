namespace Trace.VoiceOnDemand.Settings
{
    partial class TvodSettings
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.Label webServiceUrlLabel;
        private System.Windows.Forms.TextBox webServiceUrl;
        private System.Windows.Forms.Label dataSourceLabel;
        private System.Windows.Forms.TextBox dataSource;
        private System.Windows.Forms.Label proxyAvailabilityLabel;
        private System.Windows.Forms.ComboBox proxyAvailability;
        private System.Windows.Forms.Label proxyNameLabel;
        private System.Windows.Forms.TextBox proxyName;
        private System.Windows.Forms.Label proxyUserNameLabel;
        private System.Windows.Forms.TextBox proxyUserName;
        private System.Windows.Forms.Label proxyPasswordLabel;
        private System.Windows.Forms.TextBox proxyPassword;
        private System.Windows.Forms.Label protocolKeyLabel;
        private System.Windows.Forms.TextBox protocolKey;
        private System.Windows.Forms.Label message;
        private System.Windows.Forms.Button saveSettings;
        private System.Windows.Forms.Button cancel;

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
            this.titleLabel = new System.Windows.Forms.Label();
            this.webServiceUrlLabel = new System.Windows.Forms.Label();
            this.webServiceUrl = new System.Windows.Forms.TextBox();
            this.dataSourceLabel = new System.Windows.Forms.Label();
            this.dataSource = new System.Windows.Forms.TextBox();
            this.proxyAvailabilityLabel = new System.Windows.Forms.Label();
            this.proxyAvailability = new System.Windows.Forms.ComboBox();
            this.proxyNameLabel = new System.Windows.Forms.Label();
            this.proxyName = new System.Windows.Forms.TextBox();
            this.proxyUserNameLabel = new System.Windows.Forms.Label();
            this.proxyUserName = new System.Windows.Forms.TextBox();
            this.proxyPasswordLabel = new System.Windows.Forms.Label();
            this.proxyPassword = new System.Windows.Forms.TextBox();
            this.protocolKeyLabel = new System.Windows.Forms.Label();
            this.protocolKey = new System.Windows.Forms.TextBox();
            this.message = new System.Windows.Forms.Label();
            this.saveSettings = new System.Windows.Forms.Button();
            this.cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.titleLabel.Location = new System.Drawing.Point(12, 9);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(160, 20);
            this.titleLabel.TabIndex = 0;
            this.titleLabel.Text = "Trace Voice Settings";
            // 
            // webServiceUrlLabel
            // 
            this.webServiceUrlLabel.AutoSize = true;
            this.webServiceUrlLabel.Location = new System.Drawing.Point(13, 46);
            this.webServiceUrlLabel.Name = "webServiceUrlLabel";
            this.webServiceUrlLabel.Size = new System.Drawing.Size(89, 13);
            this.webServiceUrlLabel.TabIndex = 1;
            this.webServiceUrlLabel.Text = "Web service URL";
            // 
            // webServiceUrl
            // 
            this.webServiceUrl.Location = new System.Drawing.Point(130, 43);
            this.webServiceUrl.Name = "webServiceUrl";
            this.webServiceUrl.Size = new System.Drawing.Size(330, 20);
            this.webServiceUrl.TabIndex = 2;
            // 
            // dataSourceLabel
            // 
            this.dataSourceLabel.AutoSize = true;
            this.dataSourceLabel.Location = new System.Drawing.Point(13, 75);
            this.dataSourceLabel.Name = "dataSourceLabel";
            this.dataSourceLabel.Size = new System.Drawing.Size(66, 13);
            this.dataSourceLabel.TabIndex = 3;
            this.dataSourceLabel.Text = "Data source";
            // 
            // dataSource
            // 
            this.dataSource.Location = new System.Drawing.Point(130, 72);
            this.dataSource.Name = "dataSource";
            this.dataSource.Size = new System.Drawing.Size(330, 20);
            this.dataSource.TabIndex = 4;
            // 
            // proxyAvailabilityLabel
            // 
            this.proxyAvailabilityLabel.AutoSize = true;
            this.proxyAvailabilityLabel.Location = new System.Drawing.Point(13, 104);
            this.proxyAvailabilityLabel.Name = "proxyAvailabilityLabel";
            this.proxyAvailabilityLabel.Size = new System.Drawing.Size(33, 13);
            this.proxyAvailabilityLabel.TabIndex = 5;
            this.proxyAvailabilityLabel.Text = "Proxy";
            // 
            // proxyAvailability
            // 
            this.proxyAvailability.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.proxyAvailability.Items.AddRange(new object[] {
            "No proxy",
            "System default proxy",
            "User defined proxy"});
            this.proxyAvailability.Location = new System.Drawing.Point(130, 101);
            this.proxyAvailability.Name = "proxyAvailability";
            this.proxyAvailability.Size = new System.Drawing.Size(200, 21);
            this.proxyAvailability.TabIndex = 6;
            this.proxyAvailability.SelectedIndexChanged += new System.EventHandler(this.ProxyAvailability_SelectedIndexChanged);
            // 
            // proxyNameLabel
            // 
            this.proxyNameLabel.AutoSize = true;
            this.proxyNameLabel.Location = new System.Drawing.Point(13, 133);
            this.proxyNameLabel.Name = "proxyNameLabel";
            this.proxyNameLabel.Size = new System.Drawing.Size(69, 13);
            this.proxyNameLabel.TabIndex = 7;
            this.proxyNameLabel.Text = "Proxy server";
            // 
            // proxyName
            // 
            this.proxyName.Location = new System.Drawing.Point(130, 130);
            this.proxyName.Name = "proxyName";
            this.proxyName.Size = new System.Drawing.Size(330, 20);
            this.proxyName.TabIndex = 8;
            // 
            // proxyUserNameLabel
            // 
            this.proxyUserNameLabel.AutoSize = true;
            this.proxyUserNameLabel.Location = new System.Drawing.Point(13, 162);
            this.proxyUserNameLabel.Name = "proxyUserNameLabel";
            this.proxyUserNameLabel.Size = new System.Drawing.Size(86, 13);
            this.proxyUserNameLabel.TabIndex = 9;
            this.proxyUserNameLabel.Text = "Proxy user name";
            // 
            // proxyUserName
            // 
            this.proxyUserName.Location = new System.Drawing.Point(130, 159);
            this.proxyUserName.Name = "proxyUserName";
            this.proxyUserName.Size = new System.Drawing.Size(200, 20);
            this.proxyUserName.TabIndex = 10;
            // 
            // proxyPasswordLabel
            // 
            this.proxyPasswordLabel.AutoSize = true;
            this.proxyPasswordLabel.Location = new System.Drawing.Point(13, 191);
            this.proxyPasswordLabel.Name = "proxyPasswordLabel";
            this.proxyPasswordLabel.Size = new System.Drawing.Size(82, 13);
            this.proxyPasswordLabel.TabIndex = 11;
            this.proxyPasswordLabel.Text = "Proxy password";
            // 
            // proxyPassword
            // 
            this.proxyPassword.Location = new System.Drawing.Point(130, 188);
            this.proxyPassword.Name = "proxyPassword";
            this.proxyPassword.PasswordChar = '•';
            this.proxyPassword.Size = new System.Drawing.Size(200, 20);
            this.proxyPassword.TabIndex = 12;
            // 
            // protocolKeyLabel
            // 
            this.protocolKeyLabel.AutoSize = true;
            this.protocolKeyLabel.Location = new System.Drawing.Point(13, 220);
            this.protocolKeyLabel.Name = "protocolKeyLabel";
            this.protocolKeyLabel.Size = new System.Drawing.Size(90, 13);
            this.protocolKeyLabel.TabIndex = 13;
            this.protocolKeyLabel.Text = "URL protocol key";
            // 
            // protocolKey
            // 
            this.protocolKey.Location = new System.Drawing.Point(130, 217);
            this.protocolKey.Name = "protocolKey";
            this.protocolKey.Size = new System.Drawing.Size(330, 20);
            this.protocolKey.TabIndex = 14;
            // 
            // message
            // 
            this.message.ForeColor = System.Drawing.Color.Firebrick;
            this.message.Location = new System.Drawing.Point(13, 248);
            this.message.Name = "message";
            this.message.Size = new System.Drawing.Size(447, 30);
            this.message.TabIndex = 15;
            // 
            // saveSettings
            // 
            this.saveSettings.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.saveSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.saveSettings.Location = new System.Drawing.Point(244, 284);
            this.saveSettings.Name = "saveSettings";
            this.saveSettings.Size = new System.Drawing.Size(105, 34);
            this.saveSettings.TabIndex = 16;
            this.saveSettings.Text = "Save";
            this.saveSettings.UseVisualStyleBackColor = true;
            this.saveSettings.Click += new System.EventHandler(this.SaveSettings_Click);
            // 
            // cancel
            // 
            this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cancel.Location = new System.Drawing.Point(355, 284);
            this.cancel.Name = "cancel";
            this.cancel.Size = new System.Drawing.Size(105, 34);
            this.cancel.TabIndex = 17;
            this.cancel.Text = "Cancel";
            this.cancel.UseVisualStyleBackColor = true;
            this.cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // TvodSettings
            // 
            this.AcceptButton = this.saveSettings;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancel;
            this.ClientSize = new System.Drawing.Size(474, 330);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.webServiceUrlLabel);
            this.Controls.Add(this.webServiceUrl);
            this.Controls.Add(this.dataSourceLabel);
            this.Controls.Add(this.dataSource);
            this.Controls.Add(this.proxyAvailabilityLabel);
            this.Controls.Add(this.proxyAvailability);
            this.Controls.Add(this.proxyNameLabel);
            this.Controls.Add(this.proxyName);
            this.Controls.Add(this.proxyUserNameLabel);
            this.Controls.Add(this.proxyUserName);
            this.Controls.Add(this.proxyPasswordLabel);
            this.Controls.Add(this.proxyPassword);
            this.Controls.Add(this.protocolKeyLabel);
            this.Controls.Add(this.protocolKey);
            this.Controls.Add(this.message);
            this.Controls.Add(this.saveSettings);
            this.Controls.Add(this.cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "TvodSettings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Trace Voice Settings";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
