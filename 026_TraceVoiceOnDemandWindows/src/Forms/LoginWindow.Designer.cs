using System.Drawing;
using System.Windows.Forms;
using Trace.VoiceOnDemand.Windows.Controls;
using Trace.VoiceOnDemand.Windows.Properties;

namespace Trace.VoiceOnDemand.Windows.Forms
{
    partial class LoginWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private PictureBox pictureBox1;
        private Label title;
        private Label userNameLabel;
        private TextBox userName;
        private Label passwordLabel;
        private TextBox password;
        private CheckBox automaticLogin;
        private Label message;
        private LinkLabel forgotPassword;
        private PictureBox spinner;
        private Button cancel;
        private Button login;
        private PasswordChange passwordChange;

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
            this.pictureBox1 = new PictureBox();
            this.title = new Label();
            this.userNameLabel = new Label();
            this.userName = new TextBox();
            this.passwordLabel = new Label();
            this.password = new TextBox();
            this.automaticLogin = new CheckBox();
            this.message = new Label();
            this.forgotPassword = new LinkLabel();
            this.spinner = new PictureBox();
            this.cancel = new Button();
            this.login = new Button();
            this.passwordChange = new PasswordChange();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinner)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Resources._500x50_fentelix;
            this.pictureBox1.Location = new Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(443, 50);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // title
            // 
            this.title.AutoSize = true;
            this.title.Location = new Point(12, 60);
            this.title.Name = "title";
            this.title.Size = new Size(125, 13);
            this.title.TabIndex = 1;
            this.title.Text = "Trace Voice On Demand";
            // 
            // userNameLabel
            // 
            this.userNameLabel.Location = new Point(12, 100);
            this.userNameLabel.Name = "userNameLabel";
            this.userNameLabel.Size = new Size(100, 26);
            this.userNameLabel.TabIndex = 2;
            this.userNameLabel.Text = "User ID:";
            this.userNameLabel.TextAlign = ContentAlignment.MiddleRight;
            // 
            // userName
            // 
            this.userName.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.userName.Location = new Point(120, 100);
            this.userName.Name = "userName";
            this.userName.Size = new Size(300, 26);
            this.userName.TabIndex = 3;
            this.userName.KeyDown += new KeyEventHandler(this.UserName_KeyDown);
            // 
            // passwordLabel
            // 
            this.passwordLabel.Location = new Point(12, 134);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.Size = new Size(100, 26);
            this.passwordLabel.TabIndex = 4;
            this.passwordLabel.Text = "Password:";
            this.passwordLabel.TextAlign = ContentAlignment.MiddleRight;
            // 
            // password
            // 
            this.password.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.password.Location = new Point(120, 134);
            this.password.Name = "password";
            this.password.PasswordChar = '•';
            this.password.Size = new Size(300, 26);
            this.password.TabIndex = 5;
            this.password.KeyDown += new KeyEventHandler(this.Password_KeyDown);
            // 
            // automaticLogin
            // 
            this.automaticLogin.AutoSize = true;
            this.automaticLogin.Location = new Point(120, 168);
            this.automaticLogin.Name = "automaticLogin";
            this.automaticLogin.Size = new Size(125, 17);
            this.automaticLogin.TabIndex = 6;
            this.automaticLogin.Text = "Log in automatically";
            this.automaticLogin.UseVisualStyleBackColor = true;
            // 
            // message
            // 
            this.message.ForeColor = Color.Red;
            this.message.Location = new Point(12, 194);
            this.message.Name = "message";
            this.message.Size = new Size(410, 36);
            this.message.TabIndex = 7;
            // 
            // forgotPassword
            // 
            this.forgotPassword.AutoSize = true;
            this.forgotPassword.Location = new Point(12, 246);
            this.forgotPassword.Name = "forgotPassword";
            this.forgotPassword.Size = new Size(90, 13);
            this.forgotPassword.TabIndex = 10;
            this.forgotPassword.TabStop = true;
            this.forgotPassword.Text = "Forgot password?";
            this.forgotPassword.LinkClicked += new LinkLabelLinkClickedEventHandler(this.ForgotPassword_LinkClicked);
            // 
            // spinner
            // 
            this.spinner.Image = Resources.spinner;
            this.spinner.Location = new Point(160, 234);
            this.spinner.Name = "spinner";
            this.spinner.Size = new Size(40, 40);
            this.spinner.SizeMode = PictureBoxSizeMode.Zoom;
            this.spinner.TabIndex = 11;
            this.spinner.TabStop = false;
            this.spinner.Visible = false;
            // 
            // cancel
            // 
            this.cancel.DialogResult = DialogResult.Cancel;
            this.cancel.FlatStyle = FlatStyle.Flat;
            this.cancel.Location = new Point(206, 238);
            this.cancel.Name = "cancel";
            this.cancel.Size = new Size(105, 34);
            this.cancel.TabIndex = 9;
            this.cancel.Text = "Cancel";
            this.cancel.UseVisualStyleBackColor = true;
            // 
            // login
            // 
            this.login.FlatStyle = FlatStyle.Flat;
            this.login.Location = new Point(317, 238);
            this.login.Name = "login";
            this.login.Size = new Size(105, 34);
            this.login.TabIndex = 8;
            this.login.Text = "Log In";
            this.login.UseVisualStyleBackColor = true;
            this.login.Click += new System.EventHandler(this.Login_Click);
            // 
            // passwordChange
            // 
            this.passwordChange.Location = new Point(10, 56);
            this.passwordChange.Name = "passwordChange";
            this.passwordChange.Size = new Size(422, 221);
            this.passwordChange.TabIndex = 12;
            this.passwordChange.Visible = false;
            this.passwordChange.PasswordChanged += new System.EventHandler(this.PasswordChange_PasswordChanged);
            this.passwordChange.CancelPasswordChange += new System.EventHandler(this.PasswordChange_CancelPasswordChange);
            // 
            // LoginWindow
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(443, 286);
            this.Controls.Add(this.passwordChange);
            this.Controls.Add(this.login);
            this.Controls.Add(this.cancel);
            this.Controls.Add(this.spinner);
            this.Controls.Add(this.forgotPassword);
            this.Controls.Add(this.message);
            this.Controls.Add(this.automaticLogin);
            this.Controls.Add(this.password);
            this.Controls.Add(this.passwordLabel);
            this.Controls.Add(this.userName);
            this.Controls.Add(this.userNameLabel);
            this.Controls.Add(this.title);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoginWindow";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Trace Voice On Demand - Log In";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinner)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
