/*
 * A user control that shows a message label above a progress bar, both laid out by
 * InitializeComponent. The three-argument constructor runs that designer setup first, then clamps
 * the position and assigns the bar's range and value.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Cryptography
{
    internal class ProgressDialog : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Label messageLabel;
        private System.Windows.Forms.ProgressBar progressBar;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        internal ProgressDialog()
        {
            InitializeComponent();
        }

        internal ProgressDialog(string message, int pos, int max) : this()
        {
            // Clamping keeps Value inside the bar's range, since ProgressBar.Value rejects
            // out-of-range values. For example, pos 120 with max 100 becomes 100, and pos -5
            // becomes 0.
            if (pos > max)
            {
                pos = max;
            }

            if (pos < 0)
            {
                pos = 0;
            }

            this.messageLabel.Text = message;
            this.progressBar.Minimum = 0;
            this.progressBar.Maximum = max;
            // Value is assigned after Maximum, so the clamped position is checked against the new
            // range rather than the old one.
            this.progressBar.Value = pos;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.messageLabel = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.messageLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.messageLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.messageLabel.Location = new System.Drawing.Point(9, 10);
            this.messageLabel.Name = "label1";
            this.messageLabel.Size = new System.Drawing.Size(179, 34);
            this.messageLabel.TabIndex = 0;
            this.messageLabel.Text = "label1";
            this.messageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // progressBar1
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar.Location = new System.Drawing.Point(9, 45);
            this.progressBar.Name = "progressBar1";
            this.progressBar.Size = new System.Drawing.Size(179, 20);
            this.progressBar.TabIndex = 1;
            // 
            // ProgressBarWnd
            // 
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.messageLabel);
            this.Name = "ProgressBarWnd";
            this.Size = new System.Drawing.Size(201, 78);
            this.ResumeLayout(false);
        }
    }
}
