/*
 * Collects a Zoho address and password and checks them on a background thread by opening an IMAP
 * session and reading the Inbox folder info. DoValidate locks the inputs, copies the trimmed text
 * into strMailUserName and strMailPassword, and starts CheckingAuthentication. That method reports
 * back through ConductingLabelVisibilityChange and DelegateForLblVisibilityChange, which marshal
 * their control changes to the UI thread. A successful check sets blSuccessAuth and blMsg and
 * closes the form, and blMsg makes Check_FormClosing skip its Yes/No prompt. Any other close asks
 * the user first.
 */
namespace QuadeRio
{
    using Aspose.Email.Imap;
    using System;
    using System.ComponentModel;
    using System.Configuration;
    using System.Diagnostics;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;

    public class PasswordCaption : Form
    {
        /// <summary>
        /// Set only after a successful check, so that the closing handler lets the form close
        /// without asking.
        /// </summary>
        private bool blMsg;
        public string strMessageBoxCaption;
        public string strMailUserName = string.Empty;
        public string strMailPassword = string.Empty;
        /// <summary>
        /// Reset at the start of each attempt and set true only by state 1 of
        /// ConductingLabelVisibilityChange.
        /// </summary>
        public bool blSuccessAuth;
        /// <summary>
        /// Created anew by each connection attempt on the worker thread and disposed after use; the
        /// next Start click disposes whatever the last attempt left behind.
        /// </summary>
        private ImapClient client;
        private delegate void dlgIntForLblVisibility(int iState);
        private delegate void dlgForLblVisibility();
        private Thread PasswordThread;
        private Button btn_Done;
        private TextBox txt_Password;
        private Button btn_More;
        public string strFileName;
        private Label label1;
        private Label label3;
        public string strEmailId;
        public string strCurrentPassword;
        private TextBox txt_UserName;
        private Label label2;
        private Label lbl_Conducting;
        private PictureBox pictureBox3;
        private Label label7;
        private LinkLabel linkLabel1;
        public string strFilePath;

        public PasswordCaption()
        {
            this.InitializeComponent();
            // Mono's InvokeRequired is false for a control that has no handle yet, so the hidden label's
            // handle is made here on the UI thread, before the sign-in thread tests it.
            IntPtr conductingHandle = this.lbl_Conducting.Handle;
        }

        /// <summary>
        /// Runs for every close request and asks with the text of resource 1. Yes lets the close
        /// proceed and No cancels it. If an exception comes before the answer, e.Cancel keeps the
        /// value it came in with.
        /// </summary>
        private void Check_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // After a successful sign-in the close goes through with no prompt.
                if (this.blMsg)
                {
                    e.Cancel = false;
                    return;
                }
                string text = new MyReSource().getResourcesString(1);
                MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                DialogResult result = MessageBox.Show(text, strMessageBoxCaption, buttons, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    e.Cancel = false;
                }
                else
                {
                    e.Cancel = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// iState selects the state: 0 means checking, 1 means success and closes the form, -1 means
        /// failure. Other values only show the label. Calls from the worker thread are marshalled
        /// with Invoke, which blocks until the UI thread has run them.
        /// </summary>
        private void ConductingLabelVisibilityChange(int iState)
        {
            try
            {
                if (this.lbl_Conducting.InvokeRequired)
                {
                    dlgIntForLblVisibility method = new dlgIntForLblVisibility(this.ConductingLabelVisibilityChange);
                    object[] args = new object[] { iState };
                    this.Invoke(method, args);
                }
                else
                {
                    this.lbl_Conducting.Visible = true;
                }
            }
            catch
            {
            }
            try
            {
                if (this.lbl_Conducting.InvokeRequired)
                {
                    dlgIntForLblVisibility method = new dlgIntForLblVisibility(this.ConductingLabelVisibilityChange);
                    object[] args = new object[] { iState };
                    this.Invoke(method, args);
                }
                else if (iState == 0)
                {
                    this.lbl_Conducting.Visible = true;
                    this.lbl_Conducting.Text = new MyReSource().getResourcesString(0x60);
                }
                else if (iState == 1)
                {
                    this.blSuccessAuth = true;
                    this.lbl_Conducting.Text = new MyReSource().getResourcesString(0x97);
                    // blMsg must be set before Close, or Check_FormClosing would ask the user
                    // whether to quit.
                    this.blMsg = true;
                    base.Close();
                }
                else if (iState == -1)
                {
                    this.lbl_Conducting.Visible = true;
                    this.lbl_Conducting.Text = new MyReSource().getResourcesString(0xc2);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Restores the inputs after an attempt: it re-enables Start and both text boxes and hides
        /// the status label. Like ConductingLabelVisibilityChange, it re-invokes itself on the UI
        /// thread when called from the worker.
        /// </summary>
        private void DelegateForLblVisibilityChange()
        {
            try
            {
                if (this.lbl_Conducting.InvokeRequired)
                {
                    dlgForLblVisibility method = new dlgForLblVisibility(this.DelegateForLblVisibilityChange);
                    this.Invoke(method, new object[0]);
                }
                else
                {
                    this.btn_Done.Enabled = true;
                    this.txt_UserName.Enabled = true;
                    this.txt_Password.Enabled = true;
                    this.lbl_Conducting.Visible = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handles Start. A blank name or password shows a warning and focuses that box. Otherwise
        /// the inputs are locked and the check runs on a new thread, so the form stays responsive.
        /// </summary>
        private void DoValidate(object sender, EventArgs e)
        {
            try
            {
                this.blSuccessAuth = false;
                // These checks test the raw text, while the values handed to the thread are
                // trimmed.
                if (this.txt_UserName.Text == string.Empty)
                {
                    string text = new MyReSource().getResourcesString(0x11b);
                    MessageBoxButtons buttons = MessageBoxButtons.OK;
                    MessageBox.Show(text, strMessageBoxCaption, buttons, MessageBoxIcon.Exclamation);
                    this.txt_UserName.Focus();
                }
                else if (this.txt_Password.Text == string.Empty)
                {
                    string text = new MyReSource().getResourcesString(0x13a);
                    MessageBoxButtons buttons = MessageBoxButtons.OK;
                    MessageBox.Show(text, strMessageBoxCaption, buttons, MessageBoxIcon.Exclamation);
                    this.txt_Password.Focus();
                }
                else
                {
                    try
                    {
                        this.btn_Done.Enabled = false;
                        this.txt_UserName.Enabled = false;
                        this.txt_Password.Enabled = false;
                        try
                        {
                            // Releases the client from a previous attempt. The empty catch also
                            // covers the first click, when no client exists yet.
                            this.client.Dispose();
                        }
                        catch
                        {
                        }
                        this.PasswordThread = new Thread(new ThreadStart(this.CheckingAuthentication));
                        // Both fields are filled before Start so that the worker thread reads this
                        // attempt's values.
                        this.strMailUserName = this.txt_UserName.Text.Trim();
                        this.strMailPassword = this.txt_Password.Text.Trim();
                        this.PasswordThread.Start();
                    }
                    catch
                    {
                        // If the thread cannot be built or started, Start is enabled again, but
                        // the text boxes stay locked.
                        this.btn_Done.Enabled = true;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens a fixed web address through Process.Start. InitializeComponent keeps this button
        /// hidden.
        /// </summary>
        private void btn_More_Click(object sender, EventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://www.syvetra.example/zoho-standard-edition.htm"));
        }

        private void CheckingAuthentication()
        {
            try
            {
                this.ConductingLabelVisibilityChange(0);
                string strMailUserName = this.strMailUserName;
                if (this.strMailUserName.ToLower().Trim().Contains("@zoho.com"))
                {
                    // The host comes from the ImapServer app setting, and 0x3e1 is passed as the
                    // port.
                    this.client = new ImapClient(ConfigurationManager.AppSettings["ImapServer"], 0x3e1, strMailUserName, this.strMailPassword);
                }
                else
                {
                    this.client = new ImapClient(ConfigurationManager.AppSettings["ImapServer"], 0x3e1, strMailUserName + "@zoho.com", this.strMailPassword);
                    strMailUserName = strMailUserName + "@zoho.com";
                }
                // Both timeouts are 0x2710, which is 10,000.
                this.client.Timeout = 0x2710;
                this.client.ConnectionTimeout = 0x2710;
                this.client.GetFolderInfo("Inbox");
                this.client.Dispose();
                // Only a successful first attempt stores the completed address, so the retry below
                // still sees the typed name.
                this.strMailUserName = strMailUserName;
                // The inputs are unlocked before state 1 closes the form.
                this.DelegateForLblVisibilityChange();
                this.ConductingLabelVisibilityChange(1);
            }
            catch
            {
                try
                {
                    // Shows the checking text again for the retry.
                    this.ConductingLabelVisibilityChange(0);
                    this.client.Dispose();
                    this.client = new ImapClient(ConfigurationManager.AppSettings["ImapServer"], 0x3e1, this.strMailUserName, this.strMailPassword);
                    this.client.Timeout = 0x2710;
                    this.client.ConnectionTimeout = 0x2710;
                    this.client.GetFolderInfo("Inbox");
                    this.client.Dispose();
                    this.DelegateForLblVisibilityChange();
                    this.ConductingLabelVisibilityChange(1);
                }
                catch
                {
                    // The retry's connection is released, then the failure message appears and
                    // the inputs are unlocked for another attempt.
                    try
                    {
                        this.client.Dispose();
                    }
                    catch
                    {
                    }
                    // State -1 puts the failure text on the label. The worker thread then shows
                    // the warning box, and only after it is dismissed are the inputs unlocked and
                    // the label hidden.
                    this.ConductingLabelVisibilityChange(-1);
                    MessageBox.Show(new MyReSource().getResourcesString(0x19e), this.strMessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    this.DelegateForLblVisibilityChange();
                }
            }
        }

        /// <summary>
        /// Builds the layout. Start is wired to DoValidate and FormClosing to Check_FormClosing.
        /// The status label and the More button start hidden, and the password box masks its input
        /// with '*'.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PasswordCaption));
            this.btn_Done = new Button();
            this.btn_More = new Button();
            this.txt_Password = new TextBox();
            this.label1 = new Label();
            this.label3 = new Label();
            this.txt_UserName = new TextBox();
            this.label2 = new Label();
            this.lbl_Conducting = new Label();
            this.pictureBox3 = new PictureBox();
            this.label7 = new Label();
            this.linkLabel1 = new LinkLabel();
            ((ISupportInitialize)this.pictureBox3).BeginInit();
            base.SuspendLayout();
            this.btn_Done.BackColor = Color.RoyalBlue;
            this.btn_Done.FlatStyle = FlatStyle.Flat;
            this.btn_Done.Font = new Font("Segoe UI", 14.25f);
            this.btn_Done.ForeColor = Color.White;
            this.btn_Done.Location = new Point(0x227, 0xe3);
            this.btn_Done.Name = "btn_Done";
            this.btn_Done.Size = new Size(0x6c, 0x25);
            this.btn_Done.TabIndex = 2;
            this.btn_Done.Text = "Start";
            this.btn_Done.UseVisualStyleBackColor = false;
            this.btn_Done.Click += new EventHandler(this.DoValidate);
            this.btn_More.Location = new Point(0xc7, 0x129);
            this.btn_More.Name = "btn_More";
            this.btn_More.Size = new Size(0x4b, 0x17);
            this.btn_More.TabIndex = 10;
            this.btn_More.Text = "More...";
            this.btn_More.UseVisualStyleBackColor = true;
            this.btn_More.Visible = false;
            this.btn_More.Click += new EventHandler(this.btn_More_Click);
            this.txt_Password.Font = new Font("Segoe UI", 9.75f);
            this.txt_Password.Location = new Point(0x9f, 0x60);
            this.txt_Password.Name = "txt_Password";
            this.txt_Password.PasswordChar = '*';
            this.txt_Password.Size = new Size(0x1ef, 0x17);
            this.txt_Password.TabIndex = 1;
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Segoe UI", 11.25f);
            this.label1.Location = new Point(14, 0x61);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x8d, 0x12);
            this.label1.TabIndex = 12;
            this.label1.Text = "Zoho Password";
            this.label3.AutoSize = true;
            this.label3.Font = new Font("Segoe UI", 12f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label3.ForeColor = Color.Maroon;
            this.label3.Location = new Point(0xc0, 11);
            this.label3.Name = "label3";
            this.label3.Size = new Size(270, 0x12);
            this.label3.TabIndex = 13;
            this.label3.Text = "Step 1: Zoho Mails Authentication";
            this.txt_UserName.Font = new Font("Segoe UI", 9.75f);
            this.txt_UserName.Location = new Point(0x9f, 0x37);
            this.txt_UserName.Name = "txt_UserName";
            this.txt_UserName.Size = new Size(0x1ef, 0x17);
            this.txt_UserName.TabIndex = 0;
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Segoe UI", 11.25f);
            this.label2.Location = new Point(0x1f, 0x37);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0x7c, 0x12);
            this.label2.TabIndex = 0x10;
            this.label2.Text = "Zoho EmailId";
            this.lbl_Conducting.AutoSize = true;
            this.lbl_Conducting.BackColor = Color.White;
            this.lbl_Conducting.Font = new Font("Segoe UI", 9f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.lbl_Conducting.ForeColor = Color.Black;
            this.lbl_Conducting.Location = new Point(0xb5, 240);
            this.lbl_Conducting.Name = "lbl_Conducting";
            this.lbl_Conducting.Size = new Size(0x60, 14);
            this.lbl_Conducting.TabIndex = 0x44;
            this.lbl_Conducting.Text = "Checking Auth...";
            this.lbl_Conducting.Visible = false;
            this.pictureBox3.BackColor = Color.White;
            this.pictureBox3.Location = new Point(0, 0xd7);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new Size(0x29c, 0x3d);
            this.pictureBox3.TabIndex = 0x5e;
            this.pictureBox3.TabStop = false;
            this.label7.AutoSize = true;
            this.label7.Font = new Font("Segoe UI", 9f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label7.ForeColor = Color.Maroon;
            this.label7.Location = new Point(0x30, 0x9d);
            this.label7.MaximumSize = new Size(640, 0);
            this.label7.Name = "label7";
            this.label7.Size = new Size(0x23b, 0x1c);
            this.label7.TabIndex = 0x5f;
            this.label7.Text = "SyveTra Products are used only by people who have legally purchased the licensed products from SyveTra store/email";
            this.label7.Click += new EventHandler(this.label7_Click);
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Font = new Font("Segoe UI", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.linkLabel1.Location = new Point(0xab, 0xc0);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new Size(0x125, 0x10);
            this.linkLabel1.TabIndex = 0x60;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "http://www.syvetra.example/2010/pop24imap.aspx";
            this.linkLabel1.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            base.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.Khaki;
            this.BackgroundImageLayout = ImageLayout.None;
            base.ClientSize = new Size(0x29a, 0x113);
            base.Controls.Add(this.linkLabel1);
            base.Controls.Add(this.label7);
            base.Controls.Add(this.lbl_Conducting);
            base.Controls.Add(this.txt_UserName);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.txt_Password);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.btn_More);
            base.Controls.Add(this.btn_Done);
            base.Controls.Add(this.pictureBox3);
            base.FormBorderStyle = FormBorderStyle.Fixed3D;
            base.Icon = (Icon)resources.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.Name = "POP_Caption";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Password Caption";
            base.FormClosing += new FormClosingEventHandler(this.Check_FormClosing);
            ((ISupportInitialize)this.pictureBox3).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Passes a fixed web address to Process.Start. label6_Click, label5_Click and
        /// linkLabel1_LinkClicked do the same with their own addresses.
        /// </summary>
        private void label4_Click(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://www.syvetra.example/pop3-enable.htm"));
        }

        private void label6_Click(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://www.syvetra.example/v3/contact.aspx"));
        }

        private void label5_Click(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://www.syvetra.example/pop3-enable.htm"));
        }

        /// <summary>
        /// Closing here goes through Check_FormClosing, so the user is asked to confirm unless a
        /// sign-in has succeeded.
        /// </summary>
        private void Register_Click(object sender, EventArgs e)
        {
            base.Close();
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://www.syvetra.example/2010/pop24imap.aspx"));
        }

        private void label7_Click(object sender, EventArgs e)
        {
        }
    }
}
