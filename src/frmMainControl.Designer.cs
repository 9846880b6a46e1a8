namespace QuadeRio
{
    partial class frmMainControl
    {
        /// <summary>
        /// Creates the controls that the wizard uses and lays them out on one page.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCheckBoxColumn colBackup = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            System.Windows.Forms.DataGridViewTextBoxColumn colFolder = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lblMailBox = new System.Windows.Forms.Label();
            this.lblMailBoxName = new System.Windows.Forms.Label();
            this.dgvFolders = new System.Windows.Forms.DataGridView();
            this.lblSavingOption = new System.Windows.Forms.Label();
            this.ddlSavingOption = new System.Windows.Forms.ComboBox();
            this.lblSupportedVersions = new System.Windows.Forms.Label();
            this.lstSupported = new System.Windows.Forms.ComboBox();
            this.lblDestinationPath = new System.Windows.Forms.Label();
            this.txtOutLoc = new System.Windows.Forms.TextBox();
            this.btnBrowseOut = new System.Windows.Forms.Button();
            this.lblEmailAddress = new System.Windows.Forms.Label();
            this.txtEmailAddress = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.btnAuth = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnNext = new System.Windows.Forms.PictureBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            ((System.ComponentModel.ISupportInitialize)(this.dgvFolders)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnNext)).BeginInit();
            this.SuspendLayout();
            this.lblMailBox.AutoSize = true;
            this.lblMailBox.Location = new System.Drawing.Point(12, 15);
            this.lblMailBox.Text = "Mailbox:";
            this.lblMailBoxName.AutoSize = true;
            this.lblMailBoxName.Location = new System.Drawing.Point(140, 15);
            colBackup.HeaderText = "Back up";
            colBackup.Width = 70;
            colFolder.HeaderText = "Folder";
            colFolder.ReadOnly = true;
            colFolder.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dgvFolders.AllowUserToAddRows = false;
            this.dgvFolders.AllowUserToDeleteRows = false;
            this.dgvFolders.RowHeadersVisible = false;
            this.dgvFolders.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { colBackup, colFolder });
            this.dgvFolders.Location = new System.Drawing.Point(12, 40);
            this.dgvFolders.Size = new System.Drawing.Size(656, 220);
            this.lblSavingOption.AutoSize = true;
            this.lblSavingOption.Location = new System.Drawing.Point(12, 275);
            this.lblSavingOption.Text = "Saving option:";
            this.ddlSavingOption.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlSavingOption.Items.AddRange(this.strSavingOptions);
            this.ddlSavingOption.Location = new System.Drawing.Point(140, 272);
            this.ddlSavingOption.Size = new System.Drawing.Size(300, 21);
            this.ddlSavingOption.SelectedIndexChanged += new System.EventHandler(this.ddlSavingOption_SelectedIndexChanged);
            this.lblSupportedVersions.AutoSize = true;
            this.lblSupportedVersions.Location = new System.Drawing.Point(460, 275);
            this.lblSupportedVersions.Text = "Mail type:";
            this.lstSupported.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstSupported.Items.AddRange(new object[] { "Zoho Mail" });
            this.lstSupported.Location = new System.Drawing.Point(540, 272);
            this.lstSupported.Size = new System.Drawing.Size(128, 21);
            this.lblDestinationPath.AutoSize = true;
            this.lblDestinationPath.Location = new System.Drawing.Point(12, 310);
            this.lblDestinationPath.Text = "Destination:";
            this.txtOutLoc.Location = new System.Drawing.Point(140, 307);
            this.txtOutLoc.Size = new System.Drawing.Size(430, 20);
            this.btnBrowseOut.Location = new System.Drawing.Point(580, 305);
            this.btnBrowseOut.Size = new System.Drawing.Size(88, 24);
            this.btnBrowseOut.Text = "Browse...";
            this.btnBrowseOut.Click += new System.EventHandler(this.btnBrowseOut_Click);
            this.lblEmailAddress.AutoSize = true;
            this.lblEmailAddress.Location = new System.Drawing.Point(12, 345);
            this.lblEmailAddress.Text = "Exchange address:";
            this.txtEmailAddress.Location = new System.Drawing.Point(140, 342);
            this.txtEmailAddress.Size = new System.Drawing.Size(300, 20);
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(12, 375);
            this.lblPassword.Text = "Exchange password:";
            this.txtPassword.Location = new System.Drawing.Point(140, 372);
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(300, 20);
            this.btnAuth.Location = new System.Drawing.Point(460, 370);
            this.btnAuth.Size = new System.Drawing.Size(110, 24);
            this.btnAuth.Text = "Sign in";
            this.btnAuth.Click += new System.EventHandler(this.btnAuth_Click);
            this.lblStatus.Location = new System.Drawing.Point(12, 410);
            this.lblStatus.Size = new System.Drawing.Size(656, 20);
            this.btnNext.BackColor = System.Drawing.Color.RoyalBlue;
            this.btnNext.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnNext.Location = new System.Drawing.Point(450, 440);
            this.btnNext.Size = new System.Drawing.Size(108, 32);
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            this.btnNext.Paint += new System.Windows.Forms.PaintEventHandler(this.btnNext_Paint);
            this.btnCancel.Location = new System.Drawing.Point(568, 440);
            this.btnCancel.Size = new System.Drawing.Size(100, 32);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.saveFileDialog1.Filter = "PST files|*.pst";
            this.ClientSize = new System.Drawing.Size(680, 484);
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.lblMailBox, this.lblMailBoxName, this.dgvFolders, this.lblSavingOption, this.ddlSavingOption, this.lblSupportedVersions, this.lstSupported, this.lblDestinationPath, this.txtOutLoc, this.btnBrowseOut, this.lblEmailAddress, this.txtEmailAddress, this.lblPassword, this.txtPassword, this.btnAuth, this.lblStatus, this.btnNext, this.btnCancel });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frmMainControl";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.btnLoad_Click);
            ((System.ComponentModel.ISupportInitialize)(this.dgvFolders)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnNext)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
