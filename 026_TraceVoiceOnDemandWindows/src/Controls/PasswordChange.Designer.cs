namespace Trace.VoiceOnDemand.Windows.Controls
{
    partial class PasswordChange
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.Label instructions;
        private System.Windows.Forms.TextBox changedPassword;
        private System.Windows.Forms.TextBox oldPassword;
        private System.Windows.Forms.Label changedPasswordLabel;
        private System.Windows.Forms.Label oldPasswordLabel;
        private System.Windows.Forms.TextBox confirmPassword;
        private System.Windows.Forms.Label confirmPasswordLabel;
        private System.Windows.Forms.Button updatePassword;
        private System.Windows.Forms.Button cancel;
        private System.Windows.Forms.Label message;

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
            this.titleLabel = new System.Windows.Forms.Label();
            this.instructions = new System.Windows.Forms.Label();
            this.changedPassword = new System.Windows.Forms.TextBox();
            this.oldPassword = new System.Windows.Forms.TextBox();
            this.changedPasswordLabel = new System.Windows.Forms.Label();
            this.oldPasswordLabel = new System.Windows.Forms.Label();
            this.confirmPassword = new System.Windows.Forms.TextBox();
            this.confirmPasswordLabel = new System.Windows.Forms.Label();
            this.updatePassword = new System.Windows.Forms.Button();
            this.cancel = new System.Windows.Forms.Button();
            this.message = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.Location = new System.Drawing.Point(4, 3);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(91, 13);
            this.titleLabel.TabIndex = 0;
            this.titleLabel.Text = "Update Password";
            // 
            // instructions
            // 
            this.instructions.Location = new System.Drawing.Point(4, 26);
            this.instructions.Name = "instructions";
            this.instructions.Size = new System.Drawing.Size(415, 38);
            this.instructions.TabIndex = 1;
            this.instructions.Text = "Trace requires you to change your password. Passwords must be between 15 and 50 characters in length and not the same as your current password.";
            // 
            // changedPassword
            // 
            this.changedPassword.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.changedPassword.Location = new System.Drawing.Point(175, 98);
            this.changedPassword.Name = "changedPassword";
            this.changedPassword.PasswordChar = '•';
            this.changedPassword.Size = new System.Drawing.Size(239, 26);
            this.changedPassword.TabIndex = 6;
            // 
            // oldPassword
            // 
            this.oldPassword.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.oldPassword.Location = new System.Drawing.Point(175, 65);
            this.oldPassword.Name = "oldPassword";
            this.oldPassword.PasswordChar = '•';
            this.oldPassword.Size = new System.Drawing.Size(239, 26);
            this.oldPassword.TabIndex = 3;
            // 
            // changedPasswordLabel
            // 
            this.changedPasswordLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.changedPasswordLabel.Location = new System.Drawing.Point(10, 98);
            this.changedPasswordLabel.Name = "changedPasswordLabel";
            this.changedPasswordLabel.Size = new System.Drawing.Size(153, 20);
            this.changedPasswordLabel.TabIndex = 4;
            this.changedPasswordLabel.Text = "New Password:";
            this.changedPasswordLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // oldPasswordLabel
            // 
            this.oldPasswordLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.oldPasswordLabel.Location = new System.Drawing.Point(13, 65);
            this.oldPasswordLabel.Name = "oldPasswordLabel";
            this.oldPasswordLabel.Size = new System.Drawing.Size(150, 23);
            this.oldPasswordLabel.TabIndex = 5;
            this.oldPasswordLabel.Text = "Current Password:";
            this.oldPasswordLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // confirmPassword
            // 
            this.confirmPassword.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.confirmPassword.Location = new System.Drawing.Point(175, 130);
            this.confirmPassword.Name = "confirmPassword";
            this.confirmPassword.PasswordChar = '•';
            this.confirmPassword.Size = new System.Drawing.Size(239, 26);
            this.confirmPassword.TabIndex = 8;
            this.confirmPassword.KeyDown += new System.Windows.Forms.KeyEventHandler(this.confirmPassword_KeyDown);
            // 
            // confirmPasswordLabel
            // 
            this.confirmPasswordLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.confirmPasswordLabel.Location = new System.Drawing.Point(7, 130);
            this.confirmPasswordLabel.Name = "confirmPasswordLabel";
            this.confirmPasswordLabel.Size = new System.Drawing.Size(156, 20);
            this.confirmPasswordLabel.TabIndex = 7;
            this.confirmPasswordLabel.Text = "Confirm Password:";
            this.confirmPasswordLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // updatePassword
            // 
            this.updatePassword.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.updatePassword.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.updatePassword.Location = new System.Drawing.Point(309, 165);
            this.updatePassword.Name = "updatePassword";
            this.updatePassword.Size = new System.Drawing.Size(105, 34);
            this.updatePassword.TabIndex = 9;
            this.updatePassword.Text = "Update";
            this.updatePassword.UseVisualStyleBackColor = true;
            this.updatePassword.Click += new System.EventHandler(this.UpdatePassword_Click);
            // 
            // cancel
            // 
            this.cancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cancel.Location = new System.Drawing.Point(198, 165);
            this.cancel.Name = "cancel";
            this.cancel.Size = new System.Drawing.Size(105, 34);
            this.cancel.TabIndex = 10;
            this.cancel.Text = "Cancel";
            this.cancel.UseVisualStyleBackColor = true;
            this.cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // message
            // 
            this.message.ForeColor = System.Drawing.Color.Red;
            this.message.Location = new System.Drawing.Point(4, 165);
            this.message.Name = "message";
            this.message.Size = new System.Drawing.Size(188, 46);
            this.message.TabIndex = 11;
            // 
            // PasswordChange
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.message);
            this.Controls.Add(this.cancel);
            this.Controls.Add(this.updatePassword);
            this.Controls.Add(this.confirmPassword);
            this.Controls.Add(this.confirmPasswordLabel);
            this.Controls.Add(this.changedPassword);
            this.Controls.Add(this.oldPassword);
            this.Controls.Add(this.changedPasswordLabel);
            this.Controls.Add(this.oldPasswordLabel);
            this.Controls.Add(this.instructions);
            this.Controls.Add(this.titleLabel);
            this.Name = "PasswordChange";
            this.Size = new System.Drawing.Size(422, 221);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
