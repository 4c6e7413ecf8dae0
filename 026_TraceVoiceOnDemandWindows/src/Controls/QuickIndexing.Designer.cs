namespace Trace.VoiceOnDemand.Windows.Controls
{
    partial class QuickIndexing
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TextBox indexKey;
        private System.Windows.Forms.ComboBox identifierTypeComboBox;
        private System.Windows.Forms.Button quickIndex;
        private System.Windows.Forms.Label messageLabel;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.indexKey = new System.Windows.Forms.TextBox();
            this.identifierTypeComboBox = new System.Windows.Forms.ComboBox();
            this.quickIndex = new System.Windows.Forms.Button();
            this.messageLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            // indexKey
            // 
            this.indexKey.Location = new System.Drawing.Point(124, 3);
            this.indexKey.Name = "indexKey";
            this.indexKey.Size = new System.Drawing.Size(108, 20);
            this.indexKey.TabIndex = 1;
            this.indexKey.KeyUp += new System.Windows.Forms.KeyEventHandler(this.IndexKey_KeyUp);
            // 
            // identifierTypeComboBox
            // 
            this.identifierTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.identifierTypeComboBox.FormattingEnabled = true;
            this.identifierTypeComboBox.Location = new System.Drawing.Point(11, 3);
            this.identifierTypeComboBox.Margin = new System.Windows.Forms.Padding(2);
            this.identifierTypeComboBox.Name = "identifierTypeComboBox";
            this.identifierTypeComboBox.Size = new System.Drawing.Size(108, 21);
            this.identifierTypeComboBox.TabIndex = 2;
            // 
            // quickIndex
            // 
            this.quickIndex.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.quickIndex.Location = new System.Drawing.Point(246, 2);
            this.quickIndex.Name = "quickIndex";
            this.quickIndex.Size = new System.Drawing.Size(75, 28);
            this.quickIndex.TabIndex = 3;
            this.quickIndex.Text = "Index";
            this.quickIndex.UseVisualStyleBackColor = true;
            this.quickIndex.Click += new System.EventHandler(this.QuickIndex_Click);
            // 
            // messageLabel
            // 
            this.messageLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.messageLabel.ForeColor = System.Drawing.Color.Red;
            this.messageLabel.Location = new System.Drawing.Point(9, 33);
            this.messageLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.messageLabel.MinimumSize = new System.Drawing.Size(237, 14);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(307, 23);
            this.messageLabel.TabIndex = 4;
            this.messageLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // QuickIndexing
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.quickIndex);
            this.Controls.Add(this.identifierTypeComboBox);
            this.Controls.Add(this.indexKey);
            this.Name = "QuickIndexing";
            this.Size = new System.Drawing.Size(335, 60);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion


    }
}
