using System.Windows.Forms;
using Trace.VoiceOnDemand.Windows.Properties;

namespace Trace.VoiceOnDemand.Windows.Forms
{
    partial class TellUsWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private WebBrowser webBrowser1;
        private Button closeWindow;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TellUsWindow));
            this.webBrowser1 = new WebBrowser();
            this.closeWindow = new Button();
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.Location = new System.Drawing.Point(-3, -4);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new System.Drawing.Size(748, 521);
            this.webBrowser1.TabIndex = 0;
            // 
            // closeWindow
            // 
            this.closeWindow.DialogResult = DialogResult.Cancel;
            this.closeWindow.FlatStyle = FlatStyle.Flat;
            this.closeWindow.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.closeWindow.Location = new System.Drawing.Point(630, 529);
            this.closeWindow.Name = "closeWindow";
            this.closeWindow.Size = new System.Drawing.Size(105, 34);
            this.closeWindow.TabIndex = 6;
            this.closeWindow.Text = "Close";
            this.closeWindow.UseVisualStyleBackColor = true;
            this.closeWindow.Click += new System.EventHandler(this.CloseWindow_Click);
            // 
            // TellUsWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.closeWindow;
            this.ClientSize = new System.Drawing.Size(747, 575);
            this.ControlBox = false;
            this.Controls.Add(this.closeWindow);
            this.Controls.Add(this.webBrowser1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "TellUsWindow";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Trace Voice Tell Us...";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
