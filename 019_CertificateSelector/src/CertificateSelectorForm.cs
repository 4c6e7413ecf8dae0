/*
 * A modal dialog that lets the user pick a certificate or key from one of several sources: the
 * user or machine certificate stores, a PFX file, PEM or PPK key files, a public key or
 * certificate, or an SSH public key. The form is passed to a CertificateManager as its
 * ICertificateEvents sink. Manager calls such as ListUserStores and ListStoreCertificates report
 * back through FireStoreList and FireCertList, which append to the storeNames and certificates
 * buffers. The caller reads each buffer right after the call and then clears it. Every path ends
 * by setting selectedCertificate and enabling OK, and GetSelectedCertificate hands that item to
 * the caller.
 */
using System;
using System.Resources;
using System.Drawing;
using System.Collections;
using SysIO = System.IO;
using System.Windows.Forms;
using System.Globalization;

namespace CertificateSelector {
	public class CertificateSelectorForm : System.Windows.Forms.Form, ICertificateEvents {
		protected CheckBox showPasswordCheckBox;
		protected Button cancelButton;
		protected Button okButton;
		protected Button clearButton;
		protected TabControl certificateTabs;
		protected TabPage systemStoreTab;
		protected TabPage userStoreTab;
		protected TabPage pfxTab;
		protected TabPage pemTab;
		protected TabPage ppkTab;
		protected TabPage publicKeyTab;
		protected TabPage sshKeyTab;
		protected GroupBox systemStoreGroup;
		protected GroupBox systemCertificatesGroup;
		protected ComboBox systemStoreComboBox;
		protected ListView systemCertList;
		protected ColumnHeader systemIssuedToHeader;
		protected ColumnHeader systemIssuedByHeader;
		protected ColumnHeader systemExpirationHeader;
		protected GroupBox userCertificatesGroup;
		protected ListView userCertList;
		protected ColumnHeader userIssuedToHeader;
		protected ColumnHeader userIssuedByHeader;
		protected ColumnHeader userExpirationHeader;
		protected GroupBox userStoreGroup;
		protected ComboBox userStoreComboBox;
		protected GroupBox userAccountGroup;
		protected GroupBox pfxCertificatesGroup;
		protected ListView pfxCertList;
		protected ColumnHeader pfxIssuedToHeader;
		protected ColumnHeader pfxIssuedByHeader;
		protected ColumnHeader pfxExpirationHeader;
		protected GroupBox pfxFileGroup;
		protected Button pfxOpenButton;
		protected GroupBox pemKeyGroup;
		protected TextBox pemKeyText;
		protected GroupBox ppkKeyGroup;
		protected TextBox ppkKeyText;
		protected TextBox pfxPathText;
		protected GroupBox publicKeyDataGroup;
		protected TextBox publicKeyDataText;
		protected GroupBox publicKeyGroup;
		protected Button publicKeyOpenButton;
		protected Button publicKeyBrowseButton;
		protected TextBox publicKeyPathText;
		protected OpenFileDialog openFileDialog;
		protected Label currentUserLabel;
		protected Button changeUserButton;
		protected Label pfxPasswordLabel;
		protected TextBox pfxPasswordText;
		protected Label pfxLocationLabel;
		protected GroupBox pemFileGroup;
		protected Label pemPasswordLabel;
		protected TextBox pemPasswordText;
		protected Label pemLocationLabel;
		protected Button pemOpenButton;
		protected TextBox pemPathText;
		protected Button pemBrowseButton;
		protected GroupBox ppkFileGroup;
		protected Label ppkPasswordLabel;
		protected TextBox ppkPasswordText;
		protected Label ppkLocationLabel;
		protected Button ppkOpenButton;
		protected TextBox ppkPathText;
		protected Button ppkBrowseButton;
		protected GroupBox sshKeyDataGroup;
		protected TextBox sshKeyDataText;
		protected GroupBox sshKeyGroup;
		protected Button sshOpenButton;
		protected Button sshBrowseButton;
		protected TextBox sshPathText;
		private System.Resources.ResourceManager resourceManager;
		/// <summary>
		/// Parsing runs under the invariant culture so the month abbreviation in expiry strings is
		/// read the same way on every machine.
		/// </summary>
		private static IFormatProvider
			dateFormatProvider = CultureInfo.InvariantCulture;
		/// <summary>
		/// The input must match "dd-MMM-yyyy HH:mm:ss" exactly, or ParseExact throws
		/// FormatException. The result is rendered as a short date in the current culture.
		/// </summary>
		private static string FormatDate(string date) { return (DateTime.ParseExact(date, "dd-MMM-yyyy HH:mm:ss", dateFormatProvider).ToShortDateString()); }
		public CertificateSelectorForm() : this(false) {
		}
		/// <summary>
		/// This is the single result of the dialog. Every show, select or click path overwrites it,
		/// and null means nothing is chosen.
		/// </summary>
		CertificateItem selectedCertificate = null;
		CertificateManager certificateManager = null;
		UserStore userStore;
		/// <summary>
		/// A scratch buffer that FireCertList fills while ListCertificates runs; it is empty
		/// between calls.
		/// </summary>
		ArrayList certificates = new ArrayList();
		/// <summary>
		/// A scratch buffer that FireStoreList fills while LoadStores runs; it is cleared before
		/// and after each use.
		/// </summary>
		ArrayList storeNames = new ArrayList();
		/// <summary>
		/// When true, FireCertList drops certificates without a private key, and the public key and
		/// SSH tabs are removed.
		/// </summary>
		bool privateKeyMode = false;
		public CertificateSelectorForm(bool privateKeyOnly) {
			privateKeyMode = privateKeyOnly;
			InitializeComponent();
			// The form is both arguments, so all manager callbacks land in the ICertificateEvents
			// methods below.
			certificateManager = new CertificateManager(this, this);
			userStore = new UserStore();
			if (privateKeyMode) {
				this.Name = "PrivateKeySelectorForm";
				this.Text = "Select a Private Key";
				certificateTabs.TabPages.Remove(publicKeyTab);
				certificateTabs.TabPages.Remove(sshKeyTab);
			}
			certificateTabs.SelectedTab = userStoreTab;
			// The handler is called directly so the user stores load now, without relying on the
			// SelectedTab assignment to raise the event.
			CertificateTabs_SelectedIndexChanged(null, null);
		}
		/// <summary>
		/// Builds the seven tabs and their controls. OK starts disabled and is enabled only once
		/// something is selected. Because OK and Cancel carry DialogResult values, clicking either
		/// one closes the dialog. The PFX "Open" button is wired to BrowseButton_Click, so on that
		/// tab choosing a file also opens it.
		/// </summary>
		private void InitializeComponent() {
			cancelButton = new System.Windows.Forms.Button();
			okButton = new System.Windows.Forms.Button();
			clearButton = new System.Windows.Forms.Button();
			openFileDialog = new System.Windows.Forms.OpenFileDialog();
			certificateTabs = new System.Windows.Forms.TabControl();
			userStoreTab = new System.Windows.Forms.TabPage();
			userAccountGroup = new System.Windows.Forms.GroupBox();
			currentUserLabel = new System.Windows.Forms.Label();
			changeUserButton = new System.Windows.Forms.Button();
			userCertificatesGroup = new System.Windows.Forms.GroupBox();
			userCertList = new System.Windows.Forms.ListView();
			userIssuedToHeader = new System.Windows.Forms.ColumnHeader();
			userIssuedByHeader = new System.Windows.Forms.ColumnHeader();
			userExpirationHeader = new System.Windows.Forms.ColumnHeader();
			userStoreGroup = new System.Windows.Forms.GroupBox();
			userStoreComboBox = new System.Windows.Forms.ComboBox();
			systemStoreTab = new System.Windows.Forms.TabPage();
			systemCertificatesGroup = new System.Windows.Forms.GroupBox();
			systemCertList = new System.Windows.Forms.ListView();
			systemIssuedToHeader = new System.Windows.Forms.ColumnHeader();
			systemIssuedByHeader = new System.Windows.Forms.ColumnHeader();
			systemExpirationHeader = new System.Windows.Forms.ColumnHeader();
			systemStoreGroup = new System.Windows.Forms.GroupBox();
			systemStoreComboBox = new System.Windows.Forms.ComboBox();
			pfxTab = new System.Windows.Forms.TabPage();
			pfxCertificatesGroup = new System.Windows.Forms.GroupBox();
			pfxCertList = new System.Windows.Forms.ListView();
			pfxIssuedToHeader = new System.Windows.Forms.ColumnHeader();
			pfxIssuedByHeader = new System.Windows.Forms.ColumnHeader();
			pfxExpirationHeader = new System.Windows.Forms.ColumnHeader();
			pfxFileGroup = new System.Windows.Forms.GroupBox();
			showPasswordCheckBox = new System.Windows.Forms.CheckBox();
			pfxPasswordLabel = new System.Windows.Forms.Label();
			pfxPathText = new System.Windows.Forms.TextBox();
			pfxPasswordText = new System.Windows.Forms.TextBox();
			pfxOpenButton = new System.Windows.Forms.Button();
			pfxLocationLabel = new System.Windows.Forms.Label();
			pemTab = new System.Windows.Forms.TabPage();
			pemFileGroup = new System.Windows.Forms.GroupBox();
			pemPasswordLabel = new System.Windows.Forms.Label();
			pemPasswordText = new System.Windows.Forms.TextBox();
			pemLocationLabel = new System.Windows.Forms.Label();
			pemOpenButton = new System.Windows.Forms.Button();
			pemPathText = new System.Windows.Forms.TextBox();
			pemBrowseButton = new System.Windows.Forms.Button();
			pemKeyGroup = new System.Windows.Forms.GroupBox();
			pemKeyText = new System.Windows.Forms.TextBox();
			ppkTab = new System.Windows.Forms.TabPage();
			ppkFileGroup = new System.Windows.Forms.GroupBox();
			ppkPasswordLabel = new System.Windows.Forms.Label();
			ppkPasswordText = new System.Windows.Forms.TextBox();
			ppkLocationLabel = new System.Windows.Forms.Label();
			ppkOpenButton = new System.Windows.Forms.Button();
			ppkPathText = new System.Windows.Forms.TextBox();
			ppkBrowseButton = new System.Windows.Forms.Button();
			ppkKeyGroup = new System.Windows.Forms.GroupBox();
			ppkKeyText = new System.Windows.Forms.TextBox();
			publicKeyTab = new System.Windows.Forms.TabPage();
			publicKeyDataGroup = new System.Windows.Forms.GroupBox();
			publicKeyDataText = new System.Windows.Forms.TextBox();
			publicKeyGroup = new System.Windows.Forms.GroupBox();
			publicKeyOpenButton = new System.Windows.Forms.Button();
			publicKeyPathText = new System.Windows.Forms.TextBox();
			publicKeyBrowseButton = new System.Windows.Forms.Button();
			sshKeyTab = new System.Windows.Forms.TabPage();
			sshKeyDataGroup = new System.Windows.Forms.GroupBox();
			sshKeyDataText = new System.Windows.Forms.TextBox();
			sshKeyGroup = new System.Windows.Forms.GroupBox();
			sshOpenButton = new System.Windows.Forms.Button();
			sshPathText = new System.Windows.Forms.TextBox();
			sshBrowseButton = new System.Windows.Forms.Button();
			certificateTabs.SuspendLayout();
			userStoreTab.SuspendLayout();
			userAccountGroup.SuspendLayout();
			userCertificatesGroup.SuspendLayout();
			userStoreGroup.SuspendLayout();
			systemStoreTab.SuspendLayout();
			systemCertificatesGroup.SuspendLayout();
			systemStoreGroup.SuspendLayout();
			pfxTab.SuspendLayout();
			pfxCertificatesGroup.SuspendLayout();
			pfxFileGroup.SuspendLayout();
			pemTab.SuspendLayout();
			pemFileGroup.SuspendLayout();
			pemKeyGroup.SuspendLayout();
			ppkTab.SuspendLayout();
			ppkFileGroup.SuspendLayout();
			ppkKeyGroup.SuspendLayout();
			publicKeyTab.SuspendLayout();
			publicKeyDataGroup.SuspendLayout();
			publicKeyGroup.SuspendLayout();
			sshKeyTab.SuspendLayout();
			sshKeyDataGroup.SuspendLayout();
			SuspendLayout();
			// 
			// cancelButton
			// 
			cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Location = new System.Drawing.Point(525, 334);
			cancelButton.Name = "cancelButton";
			cancelButton.Size = new System.Drawing.Size(75, 23);
			cancelButton.TabIndex = 6;
			cancelButton.Text = "Cancel";
			// 
			// okButton
			// 
			okButton.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			okButton.DialogResult = DialogResult.OK;
			okButton.Location = new System.Drawing.Point(444, 334);
			okButton.Name = "okButton";
			okButton.Size = new System.Drawing.Size(75, 23);
			okButton.TabIndex = 5;
			okButton.Text = "OK";
			okButton.Enabled = false;
			// 
			// clearButton
			// 
			clearButton.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			clearButton.Location = new System.Drawing.Point(12, 334);
			clearButton.Name = "clearButton";
			clearButton.Size = new System.Drawing.Size(75, 23);
			clearButton.TabIndex = 6;
			clearButton.Text = "Clear";
			clearButton.Click += new System.EventHandler(ClearButton_Click);
			clearButton.Enabled = false;
			// 
			// certificateTabs
			// 
			certificateTabs.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			certificateTabs.Controls.Add(systemStoreTab);
			certificateTabs.Controls.Add(userStoreTab);
			certificateTabs.Controls.Add(pfxTab);
			certificateTabs.Controls.Add(pemTab);
			certificateTabs.Controls.Add(ppkTab);
			certificateTabs.Controls.Add(publicKeyTab);
			certificateTabs.Controls.Add(sshKeyTab);
			certificateTabs.Location = new System.Drawing.Point(12, 12);
			certificateTabs.Name = "certificateTabs";
			certificateTabs.SelectedIndex = 0;
			certificateTabs.Size = new System.Drawing.Size(588, 316);
			certificateTabs.TabIndex = 7;
			certificateTabs.SelectedIndexChanged += new System.EventHandler(CertificateTabs_SelectedIndexChanged);
			// 
			// systemStoreTab
			// 
			systemStoreTab.Controls.Add(systemCertificatesGroup);
			systemStoreTab.Controls.Add(systemStoreGroup);
			systemStoreTab.Location = new System.Drawing.Point(4, 22);
			systemStoreTab.Name = "systemStoreTab";
			systemStoreTab.Size = new System.Drawing.Size(580, 290);
			systemStoreTab.TabIndex = 0;
			systemStoreTab.Text = "System Store";
			// 
			// systemCertificatesGroup
			// 
			systemCertificatesGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			systemCertificatesGroup.Controls.Add(systemCertList);
			systemCertificatesGroup.Location = new System.Drawing.Point(3, 55);
			systemCertificatesGroup.Name = "systemCertificatesGroup";
			systemCertificatesGroup.Size = new System.Drawing.Size(574, 232);
			systemCertificatesGroup.TabIndex = 1;
			systemCertificatesGroup.TabStop = false;
			systemCertificatesGroup.Text = "Certificates";
			// 
			// systemCertList
			// 
			systemCertList.AllowColumnReorder = true;
			systemCertList.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			systemCertList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				systemIssuedToHeader,
				systemIssuedByHeader,
				systemExpirationHeader
			});
			systemCertList.Location = new System.Drawing.Point(6, 19);
			systemCertList.Name = "systemCertList";
			systemCertList.MultiSelect = false;
			systemCertList.HideSelection = false;
			systemCertList.FullRowSelect = true;
			systemCertList.Size = new System.Drawing.Size(562, 207);
			systemCertList.TabIndex = 0;
			systemCertList.View = System.Windows.Forms.View.Details;
			systemCertList.Click += new System.EventHandler(CertList_Click);
			// 
			// systemIssuedToHeader
			// 
			systemIssuedToHeader.Text = "Issued To";
			systemIssuedToHeader.Width = 204;
			// 
			// systemIssuedByHeader
			// 
			systemIssuedByHeader.Text = "Issued By";
			systemIssuedByHeader.Width = 204;
			// 
			// systemExpirationHeader
			// 
			systemExpirationHeader.Text = "Expiration Date";
			systemExpirationHeader.Width = 150;
			// 
			// systemStoreGroup
			// 
			systemStoreGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			systemStoreGroup.Controls.Add(systemStoreComboBox);
			systemStoreGroup.Location = new System.Drawing.Point(3, 3);
			systemStoreGroup.Name = "systemStoreGroup";
			systemStoreGroup.Size = new System.Drawing.Size(574, 46);
			systemStoreGroup.TabIndex = 0;
			systemStoreGroup.TabStop = false;
			systemStoreGroup.Text = "Store";
			// 
			// systemStoreComboBox
			// 
			systemStoreComboBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			systemStoreComboBox.Location = new System.Drawing.Point(6, 19);
			systemStoreComboBox.Name = "systemStoreComboBox";
			systemStoreComboBox.Size = new System.Drawing.Size(562, 21);
			systemStoreComboBox.TabIndex = 0;
			systemStoreComboBox.SelectedIndexChanged += new System.EventHandler(SystemStoreComboBox_SelectedIndexChanged);
			// 
			// userStoreTab
			// 
			userStoreTab.Controls.Add(userAccountGroup);
			userStoreTab.Controls.Add(userCertificatesGroup);
			userStoreTab.Controls.Add(userStoreGroup);
			userStoreTab.Location = new System.Drawing.Point(4, 22);
			userStoreTab.Name = "userStoreTab";
			userStoreTab.Size = new System.Drawing.Size(580, 290);
			userStoreTab.TabIndex = 1;
			userStoreTab.Text = "User Store";
			// 
			// userAccountGroup
			// 
			userAccountGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			userAccountGroup.Controls.Add(currentUserLabel);
			userAccountGroup.Controls.Add(changeUserButton);
			userAccountGroup.Location = new System.Drawing.Point(329, 3);
			userAccountGroup.Name = "userAccountGroup";
			userAccountGroup.Size = new System.Drawing.Size(248, 46);
			userAccountGroup.TabIndex = 1;
			userAccountGroup.TabStop = false;
			userAccountGroup.Text = "User Account";
			// 
			// currentUserLabel
			// 
			currentUserLabel.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			currentUserLabel.Location = new System.Drawing.Point(6, 22);
			currentUserLabel.Name = "currentUserLabel";
			currentUserLabel.Size = new System.Drawing.Size(155, 18);
			currentUserLabel.TabIndex = 0;
			currentUserLabel.Text = "Current User";
			// 
			// changeUserButton
			// 
			changeUserButton.Location = new System.Drawing.Point(167, 17);
			changeUserButton.Name = "changeUserButton";
			changeUserButton.Size = new System.Drawing.Size(75, 23);
			changeUserButton.TabIndex = 1;
			changeUserButton.Text = "Change...";
			changeUserButton.Click += new System.EventHandler(ChangeUserButton_Click);
			// 
			// userCertificatesGroup
			// 
			userCertificatesGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			userCertificatesGroup.Controls.Add(userCertList);
			userCertificatesGroup.Location = new System.Drawing.Point(3, 55);
			userCertificatesGroup.Name = "userCertificatesGroup";
			userCertificatesGroup.Size = new System.Drawing.Size(574, 232);
			userCertificatesGroup.TabIndex = 2;
			userCertificatesGroup.TabStop = false;
			userCertificatesGroup.Text = "Certificates";
			// 
			// userCertList
			// 
			userCertList.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			userCertList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				userIssuedToHeader,
				userIssuedByHeader,
				userExpirationHeader
			});
			userCertList.Location = new System.Drawing.Point(6, 19);
			userCertList.Name = "userCertList";
			userCertList.MultiSelect = false;
			userCertList.HideSelection = false;
			userCertList.FullRowSelect = true;
			userCertList.Size = new System.Drawing.Size(562, 207);
			userCertList.TabIndex = 0;
			userCertList.View = System.Windows.Forms.View.Details;
			userCertList.Click += new System.EventHandler(CertList_Click);
			// 
			// userIssuedToHeader
			// 
			userIssuedToHeader.Text = "Issued To";
			userIssuedToHeader.Width = 204;
			// 
			// userIssuedByHeader
			// 
			userIssuedByHeader.Text = "Issued By";
			userIssuedByHeader.Width = 204;
			// 
			// userExpirationHeader
			// 
			userExpirationHeader.Text = "Expiration Date";
			userExpirationHeader.Width = 150;
			// 
			// userStoreGroup
			// 
			userStoreGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			userStoreGroup.Controls.Add(userStoreComboBox);
			userStoreGroup.Location = new System.Drawing.Point(3, 3);
			userStoreGroup.Name = "userStoreGroup";
			userStoreGroup.Size = new System.Drawing.Size(320, 46);
			userStoreGroup.TabIndex = 0;
			userStoreGroup.TabStop = false;
			userStoreGroup.Text = "Store";
			// 
			// userStoreComboBox
			// 
			userStoreComboBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			userStoreComboBox.Location = new System.Drawing.Point(6, 19);
			userStoreComboBox.Name = "userStoreComboBox";
			userStoreComboBox.Size = new System.Drawing.Size(308, 21);
			userStoreComboBox.TabIndex = 0;
			userStoreComboBox.SelectedIndexChanged += new System.EventHandler(UserStoreComboBox_SelectedIndexChanged);
			// 
			// pfxTab
			// 
			pfxTab.Controls.Add(pfxCertificatesGroup);
			pfxTab.Controls.Add(pfxFileGroup);
			pfxTab.Location = new System.Drawing.Point(4, 22);
			pfxTab.Name = "pfxTab";
			pfxTab.Size = new System.Drawing.Size(580, 290);
			pfxTab.TabIndex = 2;
			pfxTab.Text = "PFX File";
			// 
			// pfxCertificatesGroup
			// 
			pfxCertificatesGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			pfxCertificatesGroup.Controls.Add(pfxCertList);
			pfxCertificatesGroup.Location = new System.Drawing.Point(3, 83);
			pfxCertificatesGroup.Name = "pfxCertificatesGroup";
			pfxCertificatesGroup.Size = new System.Drawing.Size(574, 204);
			pfxCertificatesGroup.TabIndex = 1;
			pfxCertificatesGroup.TabStop = false;
			pfxCertificatesGroup.Text = "Certificates";
			// 
			// pfxCertList
			// 
			pfxCertList.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			pfxCertList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				pfxIssuedToHeader,
				pfxIssuedByHeader,
				pfxExpirationHeader
			});
			pfxCertList.Location = new System.Drawing.Point(6, 19);
			pfxCertList.Name = "pfxCertList";
			pfxCertList.MultiSelect = false;
			pfxCertList.HideSelection = false;
			pfxCertList.FullRowSelect = true;
			pfxCertList.Size = new System.Drawing.Size(562, 179);
			pfxCertList.TabIndex = 0;
			pfxCertList.View = System.Windows.Forms.View.Details;
			pfxCertList.Click += new System.EventHandler(CertList_Click);
			// 
			// pfxIssuedToHeader
			// 
			pfxIssuedToHeader.Text = "Issued To";
			pfxIssuedToHeader.Width = 204;
			// 
			// pfxIssuedByHeader
			// 
			pfxIssuedByHeader.Text = "Issued By";
			pfxIssuedByHeader.Width = 204;
			// 
			// pfxExpirationHeader
			// 
			pfxExpirationHeader.Text = "Expiration Date";
			pfxExpirationHeader.Width = 150;
			// 
			// pfxFileGroup
			// 
			pfxFileGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			pfxFileGroup.Controls.Add(showPasswordCheckBox);
			pfxFileGroup.Controls.Add(pfxPasswordLabel);
			pfxFileGroup.Controls.Add(pfxPathText);
			pfxFileGroup.Controls.Add(pfxPasswordText);
			pfxFileGroup.Controls.Add(pfxOpenButton);
			pfxFileGroup.Controls.Add(pfxLocationLabel);
			pfxFileGroup.Location = new System.Drawing.Point(3, 3);
			pfxFileGroup.Name = "pfxFileGroup";
			pfxFileGroup.Size = new System.Drawing.Size(574, 74);
			pfxFileGroup.TabIndex = 0;
			pfxFileGroup.TabStop = false;
			pfxFileGroup.Text = "PFX File";
			// 
			// showPasswordCheckBox
			// 
			showPasswordCheckBox.AutoSize = true;
			showPasswordCheckBox.Location = new System.Drawing.Point(466, 49);
			showPasswordCheckBox.Name = "showPasswordCheckBox";
			showPasswordCheckBox.Size = new System.Drawing.Size(102, 17);
			showPasswordCheckBox.TabIndex = 5;
			showPasswordCheckBox.Text = "Show Password";
			showPasswordCheckBox.UseVisualStyleBackColor = true;
			showPasswordCheckBox.CheckedChanged += new System.EventHandler(ShowPasswordCheckBox_CheckedChanged);
			// 
			// pfxPasswordLabel
			// 
			pfxPasswordLabel.Location = new System.Drawing.Point(6, 50);
			pfxPasswordLabel.Name = "pfxPasswordLabel";
			pfxPasswordLabel.Size = new System.Drawing.Size(120, 13);
			pfxPasswordLabel.TabIndex = 3;
			pfxPasswordLabel.Text = "Password (Optional):";
			// 
			// pfxPathText
			// 
			pfxPathText.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			pfxPathText.Location = new System.Drawing.Point(132, 18);
			pfxPathText.Name = "pfxPathText";
			pfxPathText.Size = new System.Drawing.Size(328, 20);
			pfxPathText.TabIndex = 1;
			// 
			// pfxPasswordText
			// 
			pfxPasswordText.Location = new System.Drawing.Point(132, 47);
			pfxPasswordText.Name = "pfxPasswordText";
			pfxPasswordText.Size = new System.Drawing.Size(328, 20);
			pfxPasswordText.TabIndex = 4;
			pfxPasswordText.UseSystemPasswordChar = true;
			// 
			// pfxOpenButton
			// 
			pfxOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			pfxOpenButton.Location = new System.Drawing.Point(466, 16);
			pfxOpenButton.Name = "pfxOpenButton";
			pfxOpenButton.Size = new System.Drawing.Size(75, 23);
			pfxOpenButton.TabIndex = 2;
			pfxOpenButton.Text = "Open";
			pfxOpenButton.Click += new System.EventHandler(BrowseButton_Click);
			// 
			// pfxLocationLabel
			// 
			pfxLocationLabel.Location = new System.Drawing.Point(6, 21);
			pfxLocationLabel.Name = "pfxLocationLabel";
			pfxLocationLabel.Size = new System.Drawing.Size(120, 13);
			pfxLocationLabel.TabIndex = 0;
			pfxLocationLabel.Text = "PFX File Location:";
			// 
			// pemTab
			// 
			pemTab.Controls.Add(pemFileGroup);
			pemTab.Controls.Add(pemKeyGroup);
			pemTab.Location = new System.Drawing.Point(4, 22);
			pemTab.Name = "pemTab";
			pemTab.Size = new System.Drawing.Size(580, 290);
			pemTab.TabIndex = 3;
			pemTab.Text = "PEM";
			// 
			// pemFileGroup
			// 
			pemFileGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			pemFileGroup.Controls.Add(pemPasswordLabel);
			pemFileGroup.Controls.Add(pemPasswordText);
			pemFileGroup.Controls.Add(pemLocationLabel);
			pemFileGroup.Controls.Add(pemOpenButton);
			pemFileGroup.Controls.Add(pemPathText);
			pemFileGroup.Controls.Add(pemBrowseButton);
			pemFileGroup.Location = new System.Drawing.Point(3, 3);
			pemFileGroup.Name = "pemFileGroup";
			pemFileGroup.Size = new System.Drawing.Size(574, 74);
			pemFileGroup.TabIndex = 0;
			pemFileGroup.TabStop = false;
			pemFileGroup.Text = "PEM File";
			// 
			// pemPasswordLabel
			// 
			pemPasswordLabel.Location = new System.Drawing.Point(6, 50);
			pemPasswordLabel.Name = "pemPasswordLabel";
			pemPasswordLabel.Size = new System.Drawing.Size(120, 13);
			pemPasswordLabel.TabIndex = 3;
			pemPasswordLabel.Text = "Password (Optional):";
			// 
			// pemPasswordText
			// 
			pemPasswordText.Location = new System.Drawing.Point(132, 47);
			pemPasswordText.Name = "pemPasswordText";
			pemPasswordText.Size = new System.Drawing.Size(200, 20);
			pemPasswordText.TabIndex = 4;
			pemPasswordText.UseSystemPasswordChar = true;
			// 
			// pemLocationLabel
			// 
			pemLocationLabel.Location = new System.Drawing.Point(6, 21);
			pemLocationLabel.Name = "pemLocationLabel";
			pemLocationLabel.Size = new System.Drawing.Size(120, 13);
			pemLocationLabel.TabIndex = 0;
			pemLocationLabel.Text = "PEM File Location:";
			// 
			// pemOpenButton
			// 
			pemOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			pemOpenButton.Location = new System.Drawing.Point(493, 45);
			pemOpenButton.Name = "bPEMOpen";
			pemOpenButton.Size = new System.Drawing.Size(75, 23);
			pemOpenButton.TabIndex = 5;
			pemOpenButton.Text = "Open";
			pemOpenButton.Click += new System.EventHandler(OpenButton_Click);
			// 
			// pemPathText
			// 
			pemPathText.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			pemPathText.Location = new System.Drawing.Point(132, 18);
			pemPathText.Name = "pemPathText";
			pemPathText.Size = new System.Drawing.Size(355, 20);
			pemPathText.TabIndex = 1;
			// 
			// pemBrowseButton
			// 
			pemBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			pemBrowseButton.Location = new System.Drawing.Point(493, 16);
			pemBrowseButton.Name = "bPEMBrowse";
			pemBrowseButton.Size = new System.Drawing.Size(75, 23);
			pemBrowseButton.TabIndex = 2;
			pemBrowseButton.Text = "Browse...";
			pemBrowseButton.Click += new System.EventHandler(BrowseButton_Click);
			// 
			// pemKeyGroup
			// 
			pemKeyGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			pemKeyGroup.Controls.Add(pemKeyText);
			pemKeyGroup.Location = new System.Drawing.Point(3, 83);
			pemKeyGroup.Name = "pemKeyGroup";
			pemKeyGroup.Size = new System.Drawing.Size(574, 204);
			pemKeyGroup.TabIndex = 1;
			pemKeyGroup.TabStop = false;
			pemKeyGroup.Text = "PEM-Encoded Key";
			// 
			// pemKeyText
			// 
			pemKeyText.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			pemKeyText.Font = new System.Drawing.Font("Courier New", 8.25f);

			pemKeyText.Location = new System.Drawing.Point(6, 19);
			pemKeyText.Multiline = true;
			pemKeyText.Name = "pemKeyText";
			pemKeyText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			pemKeyText.Size = new System.Drawing.Size(562, 179);
			pemKeyText.TabIndex = 0;

			ppkTab.Controls.Add(ppkFileGroup);
			ppkTab.Controls.Add(ppkKeyGroup);
			ppkTab.Location = new System.Drawing.Point(4, 22);
			ppkTab.Name = "ppkTab";
			ppkTab.Size = new System.Drawing.Size(580, 290);
			ppkTab.TabIndex = 3;
			ppkTab.Text = "PPK";



			ppkFileGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			ppkFileGroup.Controls.Add(ppkPasswordLabel);
			ppkFileGroup.Controls.Add(ppkPasswordText);
			ppkFileGroup.Controls.Add(ppkLocationLabel);
			ppkFileGroup.Controls.Add(ppkOpenButton);
			ppkFileGroup.Controls.Add(ppkPathText);
			ppkFileGroup.Controls.Add(ppkBrowseButton);
			ppkFileGroup.Location = new System.Drawing.Point(3, 3);
			ppkFileGroup.Name = "ppkFileGroup";
			ppkFileGroup.Size = new System.Drawing.Size(574, 74);
			ppkFileGroup.TabIndex = 0;
			ppkFileGroup.TabStop = false;
			ppkFileGroup.Text = "PPK File";

			ppkPasswordLabel.Location = new System.Drawing.Point(6, 50);
			ppkPasswordLabel.Name = "ppkPasswordLabel";
			ppkPasswordLabel.Size = new System.Drawing.Size(120, 13);
			ppkPasswordLabel.TabIndex = 3;
			ppkPasswordLabel.Text = "Password (Optional):";

			ppkPasswordText.Location = new System.Drawing.Point(132, 47);
			ppkPasswordText.Name = "ppkPasswordText";
			ppkPasswordText.Size = new System.Drawing.Size(200, 20);
			ppkPasswordText.TabIndex = 4;
			ppkPasswordText.UseSystemPasswordChar = true;

			ppkLocationLabel.Location = new System.Drawing.Point(6, 21);
			ppkLocationLabel.Name = "ppkLocationLabel";
			ppkLocationLabel.Size = new System.Drawing.Size(120, 13);
			ppkLocationLabel.TabIndex = 0;
			ppkLocationLabel.Text = "PPK File Location:";

			ppkOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			ppkOpenButton.Location = new System.Drawing.Point(493, 45);
			ppkOpenButton.Name = "bPPKOpen";
			ppkOpenButton.Size = new System.Drawing.Size(75, 23);
			ppkOpenButton.TabIndex = 5;
			ppkOpenButton.Text = "Open";
			ppkOpenButton.Click += new System.EventHandler(OpenButton_Click);

			ppkPathText.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			ppkPathText.Location = new System.Drawing.Point(132, 18);
			ppkPathText.Name = "ppkPathText";
			ppkPathText.Size = new System.Drawing.Size(355, 20);
			ppkPathText.TabIndex = 1;

			ppkBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			ppkBrowseButton.Location = new System.Drawing.Point(493, 16);
			ppkBrowseButton.Name = "bPPKBrowse";
			ppkBrowseButton.Size = new System.Drawing.Size(75, 23);
			ppkBrowseButton.TabIndex = 2;
			ppkBrowseButton.Text = "Browse...";
			ppkBrowseButton.Click += new System.EventHandler(BrowseButton_Click);

			ppkKeyGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			ppkKeyGroup.Controls.Add(ppkKeyText);
			ppkKeyGroup.Location = new System.Drawing.Point(3, 83);
			ppkKeyGroup.Name = "ppkKeyGroup";
			ppkKeyGroup.Size = new System.Drawing.Size(574, 204);
			ppkKeyGroup.TabIndex = 1;
			ppkKeyGroup.TabStop = false;
			ppkKeyGroup.Text = "PEM-Encoded Key";
			// 
			// ppkKeyText
			// 
			ppkKeyText.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			ppkKeyText.Font = new System.Drawing.Font("Courier New", 8.25f);
			
			ppkKeyText.Location = new System.Drawing.Point(6, 19);
			ppkKeyText.Multiline = true;
			ppkKeyText.Name = "ppkKeyText";
			ppkKeyText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			ppkKeyText.Size = new System.Drawing.Size(562, 179);
			ppkKeyText.TabIndex = 0;


			publicKeyTab.Controls.Add(publicKeyDataGroup);
			publicKeyTab.Controls.Add(publicKeyGroup);
			publicKeyTab.Location = new System.Drawing.Point(4, 22);
			publicKeyTab.Name = "publicKeyTab";
			publicKeyTab.Size = new System.Drawing.Size(580, 290);
			publicKeyTab.TabIndex = 4;
			publicKeyTab.Text = "Public Key / Certificate";
			// 
			// publicKeyDataGroup
			// 
			publicKeyDataGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			publicKeyDataGroup.Controls.Add(publicKeyDataText);
			publicKeyDataGroup.Location = new System.Drawing.Point(3, 55);
			publicKeyDataGroup.Name = "publicKeyDataGroup";
			publicKeyDataGroup.Size = new System.Drawing.Size(574, 232);
			publicKeyDataGroup.TabIndex = 1;
			publicKeyDataGroup.TabStop = false;
			publicKeyDataGroup.Text = "Public Key Data";
			// 
			// publicKeyDataText
			// 
			publicKeyDataText.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			publicKeyDataText.Font = new System.Drawing.Font("Courier New", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)(0));
			publicKeyDataText.Location = new System.Drawing.Point(6, 19);
			publicKeyDataText.Multiline = true;
			publicKeyDataText.Name = "publicKeyDataText";
			publicKeyDataText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			publicKeyDataText.Size = new System.Drawing.Size(562, 207);
			publicKeyDataText.TabIndex = 0;
			publicKeyDataText.ModifiedChanged += new System.EventHandler(PublicKeyDataText_ModifiedChanged);
			// 
			// publicKeyGroup
			// 
			publicKeyGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			publicKeyGroup.Controls.Add(publicKeyOpenButton);
			publicKeyGroup.Controls.Add(publicKeyPathText);
			publicKeyGroup.Controls.Add(publicKeyBrowseButton);
			publicKeyGroup.Location = new System.Drawing.Point(3, 3);
			publicKeyGroup.Name = "publicKeyGroup";
			publicKeyGroup.Size = new System.Drawing.Size(574, 46);
			publicKeyGroup.TabIndex = 0;
			publicKeyGroup.TabStop = false;
			publicKeyGroup.Text = "Public Key";
			// 
			// publicKeyOpenButton
			// 
			publicKeyOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			publicKeyOpenButton.Location = new System.Drawing.Point(493, 17);
			publicKeyOpenButton.Name = "publicKeyOpenButton";
			publicKeyOpenButton.Size = new System.Drawing.Size(75, 23);
			publicKeyOpenButton.TabIndex = 2;
			publicKeyOpenButton.Text = "Open";
			publicKeyOpenButton.Click += new System.EventHandler(OpenButton_Click);
			// 
			// publicKeyPathText
			// 
			publicKeyPathText.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			publicKeyPathText.Location = new System.Drawing.Point(6, 19);
			publicKeyPathText.Name = "publicKeyPathText";
			publicKeyPathText.Size = new System.Drawing.Size(400, 20);
			publicKeyPathText.TabIndex = 0;
			// 
			// publicKeyBrowseButton
			// 
			publicKeyBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			publicKeyBrowseButton.Location = new System.Drawing.Point(412, 17);
			publicKeyBrowseButton.Name = "publicKeyBrowseButton";
			publicKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
			publicKeyBrowseButton.TabIndex = 1;
			publicKeyBrowseButton.Text = "Browse...";
			publicKeyBrowseButton.Click += new System.EventHandler(BrowseButton_Click);
			// 
			// sshKeyTab
			// 
			sshKeyTab.Controls.Add(sshKeyGroup);
			sshKeyTab.Controls.Add(sshKeyDataGroup);
			sshKeyTab.Location = new System.Drawing.Point(4, 22);
			sshKeyTab.Name = "sshKeyTab";
			sshKeyTab.Size = new System.Drawing.Size(580, 290);
			sshKeyTab.TabIndex = 5;
			sshKeyTab.Text = "SSH Public Key";
			// 
			// sshKeyDataGroup
			// 
			sshKeyDataGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			sshKeyDataGroup.Controls.Add(sshKeyDataText);
			sshKeyDataGroup.Location = new System.Drawing.Point(3, 55);
			sshKeyDataGroup.Name = "sshKeyDataGroup";
			sshKeyDataGroup.Size = new System.Drawing.Size(574, 232);
			sshKeyDataGroup.TabIndex = 1;
			sshKeyDataGroup.TabStop = false;
			sshKeyDataGroup.Text = "SSH Public Key Data";
			// 
			// sshKeyDataText
			// 
			sshKeyDataText.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			sshKeyDataText.Font = new System.Drawing.Font("Courier New", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)(0));
			sshKeyDataText.Location = new System.Drawing.Point(6, 19);
			sshKeyDataText.Multiline = true;
			sshKeyDataText.Name = "sshKeyDataText";
			sshKeyDataText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			sshKeyDataText.Size = new System.Drawing.Size(562, 207);
			sshKeyDataText.TabIndex = 0;
			sshKeyDataText.ModifiedChanged += new System.EventHandler(SshKeyDataText_ModifiedChanged);
			
			// sshKeyGroup
			// 
			sshKeyGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			sshKeyGroup.Controls.Add(sshOpenButton);
			sshKeyGroup.Controls.Add(sshPathText);
			sshKeyGroup.Controls.Add(sshBrowseButton);
			sshKeyGroup.Location = new System.Drawing.Point(3, 3);
			sshKeyGroup.Name = "sshKeyGroup";
			sshKeyGroup.Size = new System.Drawing.Size(574, 46);
			sshKeyGroup.TabIndex = 0;
			sshKeyGroup.TabStop = false;
			sshKeyGroup.Text = "SSH Public Key";
			// 
			// sshOpenButton
			// 
			sshOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			sshOpenButton.Location = new System.Drawing.Point(493, 17);
			sshOpenButton.Name = "sshOpenButton";
			sshOpenButton.Size = new System.Drawing.Size(75, 23);
			sshOpenButton.TabIndex = 2;
			sshOpenButton.Text = "Open";
			sshOpenButton.Click += new System.EventHandler(OpenButton_Click);
			// 
			// sshPathText
			// 
			sshPathText.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			sshPathText.Location = new System.Drawing.Point(6, 19);
			sshPathText.Name = "sshPathText";
			sshPathText.Size = new System.Drawing.Size(400, 20);
			sshPathText.TabIndex = 0;
			// 
			// sshBrowseButton
			// 
			sshBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			sshBrowseButton.Location = new System.Drawing.Point(412, 17);
			sshBrowseButton.Name = "sshBrowseButton";
			sshBrowseButton.Size = new System.Drawing.Size(75, 23);
			sshBrowseButton.TabIndex = 1;
			sshBrowseButton.Text = "Browse...";
			sshBrowseButton.Click += new System.EventHandler(BrowseButton_Click);
			AcceptButton = okButton;
			CancelButton = cancelButton;
			ClientSize = new System.Drawing.Size(612, 369);
			this.Controls.Add(certificateTabs);
			this.Controls.Add(okButton);
			this.Controls.Add(clearButton);
			this.Controls.Add(cancelButton);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "CertificateSelectorForm";
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = "Select a Public Key or Certificate";
			certificateTabs.ResumeLayout(false);
			userStoreTab.ResumeLayout(false);
			userAccountGroup.ResumeLayout(false);
			userCertificatesGroup.ResumeLayout(false);
			userStoreGroup.ResumeLayout(false);
			systemStoreTab.ResumeLayout(false);
			systemCertificatesGroup.ResumeLayout(false);
			systemStoreGroup.ResumeLayout(false);
			pfxTab.ResumeLayout(false);
			pfxCertificatesGroup.ResumeLayout(false);
			pfxFileGroup.ResumeLayout(false);
			pfxFileGroup.PerformLayout();
			pemTab.ResumeLayout(false);
			pemFileGroup.ResumeLayout(false);
			pemFileGroup.PerformLayout();
			pemKeyGroup.ResumeLayout(false);
			pemKeyGroup.PerformLayout();
			ppkTab.ResumeLayout(false);
			ppkFileGroup.ResumeLayout(false);
			ppkFileGroup.PerformLayout();
			ppkKeyGroup.ResumeLayout(false);
			ppkKeyGroup.PerformLayout();
			publicKeyTab.ResumeLayout(false);
			publicKeyDataGroup.ResumeLayout(false);
			publicKeyDataGroup.PerformLayout();
			publicKeyGroup.ResumeLayout(false);
			publicKeyGroup.PerformLayout();
			sshKeyTab.ResumeLayout(false);
			sshKeyDataGroup.ResumeLayout(false);
			sshKeyDataGroup.PerformLayout();
			sshKeyGroup.ResumeLayout(false);
			sshKeyGroup.PerformLayout();
			ResumeLayout(false);
		}
		/// <summary>
		/// Only the three certificate lists lose their selection; text in the key tabs is left as
		/// it is.
		/// </summary>
		void ClearButton_Click(object sender, System.EventArgs args) {
			systemCertList.SelectedItems.Clear();
			userCertList.SelectedItems.Clear();
			pfxCertList.SelectedItems.Clear();
			selectedCertificate = null;
			clearButton.Enabled = false;

		}
		void CertificateTabs_SelectedIndexChanged(object sender, System.EventArgs args) {
			// In the designer there is no manager to query, so loading is skipped.
			bool check = !this.DesignMode;
			if (!check) {
				return;
			}

			// Each tab switch disables OK. On the two store tabs, the reload auto-selects the
			// first row and enables OK again. The other tabs stay disabled until a key is opened.
			okButton.Enabled = false;
			check = (certificateTabs.SelectedTab == systemStoreTab);
			if (check) {
				// Store type 1 lists machine stores into the System Store combo box.
				LoadStores(1, systemStoreComboBox);
			}
			else {
				check = (certificateTabs.SelectedTab == userStoreTab);
				if (check) {
					LoadUserStores();
				}
			}
		}
		void ICertificateEvents.FireCertChain(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, int trustStatus, int trustInfo) {
		}
		/// <summary>
		/// The item is built from the manager's current store type, store and password, so it
		/// records whichever store OpenStore last opened. The subject is kept as the item's
		/// identity for later matching.
		/// </summary>
		void ICertificateEvents.FireCertList(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, bool hasPrivateKey) {
			if (!privateKeyMode || hasPrivateKey) {
				certificates.Add(new CertificateItem(certificateManager.GetStoreType(), certificateManager.GetStore(), certificateManager.GetPassword(), certSubject));
			}
		}
		void ICertificateEvents.FireKeyList(string keyContainer, int keyType, string algId, int keyLen) {

		}
		void ICertificateEvents.FireError(int errorCode, string description) {

		}
		void ICertificateEvents.FireStoreList(string certStore) {
			storeNames.Add(certStore);

		}
		/// <summary>
		/// Returns null if the user never made a selection or cleared it.
		/// </summary>
		public CertificateItem GetSelectedCertificate() { return selectedCertificate; }
		/// <summary>
		/// This works in two passes. It first switches to the tab for the item's kind and runs the
		/// tab handler, which reloads store lists. It then re-opens or re-shows the item inside
		/// that tab. A null item falls back to the System Store tab. An unknown kind keeps the
		/// current tab and selects nothing.
		/// </summary>
		protected void SetSelectedCertificate(CertificateItem cert) {
			try {
				bool isNull = (cert == null);
				if (!isNull) {
					switch (cert.GetKind()) {
						case 0:
							certificateTabs.SelectedTab = userStoreTab;
							break;
						case 1:
							certificateTabs.SelectedTab = systemStoreTab;
							break;
						case 2:
							certificateTabs.SelectedTab = pfxTab;
							break;
						case 6:
							certificateTabs.SelectedTab = pemTab;
							break;
						case 14:
							certificateTabs.SelectedTab = ppkTab;
							break;
						case 8:
						case 9:
							certificateTabs.SelectedTab = publicKeyTab;
							break;
						case 10:
						case 13:
							certificateTabs.SelectedTab = sshKeyTab;
							break;
						default:
							break;
					}
				}
				else {
					certificateTabs.SelectedTab = systemStoreTab;
				}
				CertificateTabs_SelectedIndexChanged(null, null);
				isNull = (cert == null);
				if (!isNull) {
					switch (cert.GetKind()) {
						case 0:
							SelectCertificateInList(userCertList, cert);
							break;
						case 1:
							SelectCertificateInList(systemCertList, cert);
							break;
						case 2:
							// The stored bytes are turned back into the PFX path, and the store is
							// reopened with the saved password before the list is searched by
							// subject.
							pfxPathText.Text = Base64Helper.GetString(cert.GetStore());
							pfxPasswordText.Text = cert.GetPassword();
							OpenStore(2, pfxPathText.Text, pfxPasswordText.Text);
							ListCertificates(pfxCertList);
							SelectCertificateInList(pfxCertList, cert);
							break;
						case 6:
							ShowPemKey(cert);
							break;
						case 14:
							ShowPpkKey(cert);
							break;
						case 8:
						case 9:
							ShowPublicKey(cert);
							break;
						case 10:
						case 13:
							ShowSshKey(cert);
							break;
					}
				}
			} catch (System.Exception ex) {
				// Any failure during reload is shown to the user instead of propagating, which
				// leaves the tab switched and possibly nothing selected.
				System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Reloading Certificate", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
			}
		}
		void LoadUserStores() { string domain = System.Environment.UserDomainName, user = System.Environment.UserName; if (domain.Length > 0) { currentUserLabel.Text = domain + "\\" + user; } else { currentUserLabel.Text = user; } LoadStores(0, userStoreComboBox); }
		/// <summary>
		/// The store type must be set before listing so the manager enumerates the right scope.
		/// Setting SelectedIndex to 0 raises the combo box's SelectedIndexChanged, which opens the
		/// first store and lists its certificates. If no stores are reported, nothing is opened and
		/// the certificate list keeps its old rows.
		/// </summary>
		void LoadStores(int storeType, ComboBox storeComboBox) { storeNames.Clear(); storeComboBox.Items.Clear(); certificateManager.SetStoreType(storeType); switch (storeType) { case 0: certificateManager.ListUserStores(); break; case 1: certificateManager.ListMachineStores(); break; } foreach (string storeName in storeNames) { storeComboBox.Items.Add(storeName); } if (storeComboBox.Items.Count > 0) { storeComboBox.SelectedIndex = 0; } storeNames.Clear(); }
		/// <summary>
		/// The type and password are set first because the manager uses them when OpenStore runs,
		/// and FireCertList later reads them back into each item.
		/// </summary>
		void OpenStore(int storeType, string store, string password) { certificateManager.SetStoreType(storeType); certificateManager.SetPassword(password); certificateManager.OpenStore(Base64Helper.GetBytes(store)); }
		/// <summary>
		/// User store names need no password, so an empty one is passed.
		/// </summary>
		void UserStoreComboBox_SelectedIndexChanged(object sender, System.EventArgs args) { OpenStore(0, (string)((ComboBox)sender).SelectedItem, ""); ListCertificates(userCertList); }
		void SystemStoreComboBox_SelectedIndexChanged(object sender, System.EventArgs args) { OpenStore(1, (string)((ComboBox)sender).SelectedItem, ""); ListCertificates(systemCertList); }
		/// <summary>
		/// certificates is filled by FireCertList during ListStoreCertificates and cleared afterwards.
		/// The first row is auto-selected, which enables OK.
		/// </summary>
		void ListCertificates(ListView certList) { certList.Items.Clear(); certList.Focus(); certificates.Clear(); certificateManager.ListStoreCertificates(); foreach (CertificateItem cert in certificates) { ListViewItem item = new ListViewItem(); item.Text = cert.GetSubject(); item.SubItems.Add(cert.GetIssuer()); item.SubItems.Add(FormatDate(cert.GetExpiry())); item.Tag = cert; certList.Items.Add(item); } certificates.Clear(); if (certList.Items.Count > 0) { SelectCertificateInList(certList, ((CertificateItem)certList.Items[0].Tag)); } }
		/// <summary>
		/// The chosen item is also passed to the manager through SelectCertificate, which makes it
		/// the manager's current certificate.
		/// </summary>
		void CertList_Click(object sender, System.EventArgs args) { ListView certList = sender as ListView; if (certList != null && certList.SelectedItems.Count > 0) { selectedCertificate = (CertificateItem)certList.SelectedItems[0].Tag; certificateManager.SelectCertificate(selectedCertificate); clearButton.Enabled = okButton.Enabled = true; } }
		/// <summary>
		/// Matches on the GetSubject value, which is also the Issued To column. Because MultiSelect is off,
		/// the last match stays selected and becomes selectedCertificate. With no match the
		/// previous selection is kept.
		/// </summary>
		void SelectCertificateInList(ListView certList, CertificateItem cert) { certList.SelectedItems.Clear(); certList.Focus(); foreach (ListViewItem item in certList.Items) { CertificateItem itemCert = (CertificateItem)item.Tag; if (Base64Helper.OrdinalEquals(cert.GetSubject(), itemCert.GetSubject())) { item.Selected = true; item.Focused = true; selectedCertificate = itemCert; clearButton.Enabled = okButton.Enabled = true; } } }
		/// <summary>
		/// Dispatch is by sender identity. Any sender not matched earlier, which in practice is the
		/// PEM Browse button, falls through to the PEM filters. In private key mode those filters
		/// list only .pem and .priv files. For a PFX file, a failed open with the typed password
		/// leads to the password prompt.
		/// </summary>
		void BrowseButton_Click(object sender, System.EventArgs args) { bool match = (sender == pfxOpenButton); if (match) { match = BrowseForFile(pfxPathText, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12"); if (match) { try { OpenStore(2, pfxPathText.Text, pfxPasswordText.Text); ListCertificates(pfxCertList); } catch (System.Exception) { PromptForPfxPassword(); } } } else { match = (sender == publicKeyBrowseButton); if (match) { BrowseForFile(publicKeyPathText, "Certificate Files (*.cer;*.der)|*.cer;*.der"); } else { match = (sender == sshBrowseButton); if (match) { BrowseForFile(sshPathText, "SSH Public Key Files (*)|*"); } else { match = (sender == ppkBrowseButton); if (match) { BrowseForFile(ppkPathText, "PuTTY Private Key Files (*.ppk)|*.ppk"); } else { match = privateKeyMode; if (match) { BrowseForFile(pemPathText, "Private Key Files (*.pem;*.priv)|*.pem;*.priv"); } else { BrowseForFile(pemPathText, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv"); } } } } } }
		/// <summary>
		/// The prompt repeats until the store opens or the user cancels. An exception from
		/// OpenStore or ListCertificates sends the user back to the prompt. The password is copied
		/// into the PFX field only after a successful open.
		/// </summary>
		void PromptForPfxPassword() { PassphraseDialog dialog = new PassphraseDialog(); bool opened = false; while (!opened) { try { if (System.Windows.Forms.DialogResult.OK == dialog.ShowDialog(this)) { OpenStore(2, pfxPathText.Text, dialog.GetPassword()); ListCertificates(pfxCertList); opened = true; } else break; } catch { opened = false; } } if (opened) pfxPasswordText.Text = dialog.GetPassword(); dialog.Dispose(); }
		/// <summary>
		/// An "All Files" entry is always appended to the filter. The path box changes only when
		/// the user confirms with OK.
		/// </summary>
		bool BrowseForFile(TextBox pathText, string filter) { openFileDialog.Filter = filter + "|All Files (*.*)|*.*"; if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) { pathText.Text = openFileDialog.FileName; return (true); } else { return (false); } }
		/// <summary>
		/// The private key text comes first; the public key, when non-empty, is added after a CRLF
		/// line break.
		/// </summary>
		void ShowPemKey(CertificateItem cert) { pemPathText.Text = Base64Helper.GetString(cert.GetStore()); pemPasswordText.Text = cert.GetPassword(); pemKeyText.Text = cert.GetPrivateKey(); string publicKey = Base64Helper.GetString(cert.GetPublicKey()); if (publicKey.Length > 0) { pemKeyText.Text = pemKeyText.Text + "\r\n" + publicKey; } selectedCertificate = cert; clearButton.Enabled = okButton.Enabled = true; }
		/// <summary>
		/// Mirrors ShowPemKey for the PPK tab: the private key text is shown, followed by the
		/// public key on a new line when there is one.
		/// </summary>
		void ShowPpkKey(CertificateItem cert) { ppkPathText.Text = Base64Helper.GetString(cert.GetStore()); ppkPasswordText.Text = cert.GetPassword(); ppkKeyText.Text = cert.GetPrivateKey(); string publicKey = Base64Helper.GetString(cert.GetPublicKey()); if (publicKey.Length > 0) { ppkKeyText.Text = ppkKeyText.Text + "\r\n" + publicKey; } selectedCertificate = cert; clearButton.Enabled = okButton.Enabled = true; }
		void PublicKeyDataText_ModifiedChanged(object sender, System.EventArgs args) {
			// ShowPublicKey resets Modified to false, which raises this event again. That re-entry
			// sees false and does nothing, so there is no loop.
			bool modified = publicKeyDataText.Modified;
			if (modified) {
				try {
					string data = publicKeyDataText.Text;
					// Clearing the box clears the selection and disables OK and Clear. Any other
					// text is parsed as key data, and a parse error is shown in a message box.
					modified = (data.Length == 0);
					if (modified) {
						ShowPublicKey(null);
					}
					else {
						ShowPublicKey(new CertificateItem(Base64Helper.GetBytes(data)));
					}
				}
				catch (System.Exception ex) {
					System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
				}
			}
		}
		void ShowPublicKey(CertificateItem cert) {
			bool check = (cert != null), enabled;
			if (check) {
				// Kind 8 keeps its file path and shows the derived public key. Other kinds show
				// their GetStore value as the data and clear the path.
				check = (cert.GetKind() == 8);
				if (check) {
					publicKeyPathText.Text = Base64Helper.GetString(cert.GetStore());
					publicKeyDataText.Text = Base64Helper.GetString(cert.GetPublicKey());
				}
				else {
					publicKeyPathText.Text = "";
					publicKeyDataText.Text = Base64Helper.GetString(cert.GetStore());
				}
				clearButton.Enabled = okButton.Enabled = enabled = true;
			}
			else {
				clearButton.Enabled = okButton.Enabled = enabled = false;
			}
			// Resetting the flag means the next user edit raises ModifiedChanged again.
			publicKeyDataText.Modified = false;
			selectedCertificate = cert;
		}
		void SshKeyDataText_ModifiedChanged(object sender, System.EventArgs args) {
			// Uses the same Modified guard as the public key box: the reset in ShowSshKey
			// re-enters here with false and stops.
			bool modified = sshKeyDataText.Modified;
			if (modified) {
				try {
					string data = sshKeyDataText.Text;
					modified = (data.Length == 0);
					if (modified) {
						ShowSshKey(null);
					}
					else {
						// Pasted text becomes a kind 10 item, while a file opened through
						// OpenButton_Click becomes kind 13. Both kinds map to the SSH tab.
						ShowSshKey(new CertificateItem(10, Base64Helper.GetBytes(data), "", "*"));
					}
				}
				catch (System.Exception ex) {
					System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
				}
			}
		}
		void ShowSshKey(CertificateItem cert) {
			bool enabled;
			if (cert != null) {
				// The text box is rewritten with the item's public key, so pasted data is replaced
				// by its parsed form.
				sshKeyDataText.Text = Base64Helper.GetString(cert.GetPublicKey());
				clearButton.Enabled = okButton.Enabled = enabled = true;
			}
			else {
				clearButton.Enabled = okButton.Enabled = enabled = false;
			}
			sshKeyDataText.Modified = false;
			selectedCertificate = cert;
		}
		/// <summary>
		/// Each Open button builds a new item from its tab's path and password. A file that is
		/// missing or cannot be parsed ends in an error box, and the previous selection is kept.
		/// </summary>
		void OpenButton_Click(object sender, System.EventArgs args) {
			try {
				bool match = (sender == pemOpenButton);
				if (match) {
					ShowPemKey(new CertificateItem(6, pemPathText.Text, pemPasswordText.Text, "*"));
				}
				else {
					match = (sender == ppkOpenButton);
					if (match) {
						ShowPpkKey(new CertificateItem(14, ppkPathText.Text, ppkPasswordText.Text, "*"));
					}
					else {
						match = (sender == publicKeyOpenButton);
						if (match) {
							ShowPublicKey(new CertificateItem(publicKeyPathText.Text));
						}
						else {
							match = (sender == sshOpenButton);
							if (match) {
								ShowSshKey(new CertificateItem(13, sshPathText.Text, "", "*"));
							}
						}
					}
				}
			}
			catch (System.Exception ex) {
				System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Opening File", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
			}
		}
		void ChangeUserButton_Click(object sender, System.EventArgs args) {
			try {
				UserChangeDialog dialog = new UserChangeDialog();
				dialog.ApplyResources(GetResourceManager());
				if (dialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
					// The user stores are listed again after impersonation so the combo box shows
					// the new account's stores.
					userStore.Impersonate(dialog.GetUserName(), dialog.GetPassword());
					LoadUserStores();
				}
			}
			catch (System.Exception ex) {
				// userStore.RevertToSelf() runs on any failure, including one raised by LoadUserStores
				// after Impersonate has succeeded.
				userStore.RevertToSelf();
				System.Windows.Forms.MessageBox.Show(this, ex.Message, "Failed User Change", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
			}
		}
		/// <summary>
		/// Only the PFX password box is toggled; the PEM and PPK password boxes stay masked.
		/// </summary>
		void ShowPasswordCheckBox_CheckedChanged(object sender, System.EventArgs args) { if (sender == showPasswordCheckBox) { pfxPasswordText.UseSystemPasswordChar = !showPasswordCheckBox.Checked; } }
		public System.Resources.ResourceManager GetResourceManager() { return (resourceManager); }
	}

}
