using System.Drawing;
using System.Windows.Forms;
using Trace.VoiceOnDemand.Windows.Properties;

namespace Trace.VoiceOnDemand.Windows.Forms
{
    partial class SplashScreen
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private PictureBox pictureBox1;
        private Label title;
        private Label loading;
        private PictureBox spinner;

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
            this.title = new Label();
            this.loading = new Label();
            this.pictureBox1 = new PictureBox();
            this.spinner = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinner)).BeginInit();
            this.SuspendLayout();
            // 
            // title
            // 
            this.title.AutoSize = true;
            this.title.Location = new Point(12, 78);
            this.title.Name = "title";
            this.title.Size = new Size(125, 13);
            this.title.TabIndex = 7;
            this.title.Text = "Trace Voice On Demand";
            // 
            // loading
            // 
            this.loading.AutoSize = true;
            this.loading.Location = new Point(12, 110);
            this.loading.Name = "loading";
            this.loading.Size = new Size(54, 13);
            this.loading.TabIndex = 8;
            this.loading.Text = "Loading...";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Resources._500x50_fentelix;
            this.pictureBox1.Location = new Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(443, 50);
            this.pictureBox1.TabIndex = 6;
            this.pictureBox1.TabStop = false;
            // 
            // spinner
            // 
            this.spinner.Image = Resources.spinner;
            this.spinner.Location = new Point(299, 78);
            this.spinner.Name = "spinner";
            this.spinner.Size = new Size(74, 71);
            this.spinner.TabIndex = 9;
            this.spinner.TabStop = false;
            // 
            // SplashScreen
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new Size(398, 198);
            this.ControlBox = false;
            this.Controls.Add(this.spinner);
            this.Controls.Add(this.loading);
            this.Controls.Add(this.title);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Name = "SplashScreen";
            this.StartPosition = FormStartPosition.CenterScreen;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinner)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
