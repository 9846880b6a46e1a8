/*
 * Runs a mail backup wizard on a WinForms form. btnLoad_Click centres the title, resets the
 * controls in loadWizard, and fills dgvFolders with the account's IMAP folders in backupWizard.
 * btnNext_Click gathers the ticked folders into ListSelectedPath and ListSelectedTags, maps the
 * chosen saving option to an export method by its position in strSavingOptions, and runs that
 * method on the background thread New_Thread. The Exchange option needs btnAuth_Click first, which
 * fills Client and Mailbox for CreateExchangeFolder. Worker-thread code reaches the controls
 * through SetStatus and OnFinishedMessage, which marshal onto the UI thread with Invoke; Send2Stop
 * is cleared before each run and set by Cancel and by closing the form.
 */
using System.Collections; 
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System;
using System.Diagnostics;
using System.Drawing;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Resources;
using Aspose.Email.Outlook.Pst;
using Aspose.Email.Mail;
using SautinSoft;
using Aspose.Email.Exchange;
using Aspose.Email.Imap;
using Aspose.Email;
using System.Configuration;

namespace QuadeRio
{
    public partial class frmMainControl : Form
    {
        /// <summary>
        /// Signs in to IMAP in backupWizard, is shown in lblMailBoxName, and names the folder that
        /// CreateExchangeFolder makes; the caller sets it and strMailPassword before btnLoad_Click
        /// runs.
        /// </summary>
        public string strMailUserName = string.Empty;
        public string strMailPassword = string.Empty;
        /// <summary>
        /// Picks one of the ten name layouts, 0 to 9, in getOutLookMessageName; any other value
        /// yields an empty name.
        /// </summary>
        int iMessageNameLayout = 0;
        int chkAllCategory = 0;
        string txtLogPath = String.Empty;
        string selCategoryName = String.Empty;
        /// <summary>
        /// Held in a field rather than a local so the catch in CreatePSTFileForMailbox can close a
        /// store that an exception left open.
        /// </summary>
        PersonalStorage outputPst;
        public ArrayList srcMboxFiles = new ArrayList();
        public string GlobalFolderName = string.Empty;
        string _emailType = String.Empty;
        ArrayList userDBPath = new ArrayList();
        int userdbcount = 1;
        ArrayList userDBPath1 = new ArrayList();
        bool chkRefresh;
        Thread New_Thread;
        public string strSourceDirectory;
        int iVal = 0;
        string strExportPath;
        string strPSTFullPath;
        string sourcePath;
        UseOffice objUseOffice;

        public List<string> ListSelectedPath;
        public List<string> ListSelectedTags;
        public bool blProfessionalEd = false;
        public string strApplicationTitle;
        public string strMessageBoxCaption;
        string QuickbooksMessage;
        public bool blDemo = false;
        /// <summary>
        /// Set in btnNext_Click from the selected item's text, so it is the position in the full
        /// strSavingOptions list even after loadWizard has trimmed the combo box.
        /// </summary>
        int iEmailFileFormat = 0;
        /// <summary>
        /// Cleared before each export starts and set to true by Cancel and by closing the form.
        /// </summary>
        bool Send2Stop;
        int INIT_FilesCount = 0;
        bool blXml = false;
        string SerialText = string.Empty;
        string strProgressText = string.Empty;
        string PrefixMessageText = "Your Mailbox has been successfully exported";
        string[] SuffixMessageTexts = new string[] { " into your export location", string.Empty, " as XML into your export location", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, ". Location: " };
        string DemoMessageText = "Thanks for trying the demo version of the Zoho mail backup wizard. Please purchase a valid license key to export the complete mailbox. ";
        string WordNotAvailableMessage = "Microsoft Word is not available on this computer.";
        /// <summary>
        /// The saving options of ddlSavingOption in this order; iEmailFileFormat is an index into it.
        /// </summary>
        readonly string[] strSavingOptions = new string[] { "Office 365 / Exchange mailbox", "PST", "MSG", "EML", "EML variant", "MBOX", "HTML", "PDF with attachments embedded", "MHTML", "PDF, attachments beside it", "DOC (Word)", "TXT (Word)", "TAR.GZ of EML files" };

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.TextBox txtOutLoc;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.RadioButton rdbZFF;
        private System.Windows.Forms.TextBox txtFolderPath;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.ProgressBar progressBar2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.DataGridView dgvFolders;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.PictureBox btnNext;
        private System.Windows.Forms.PictureBox btnBack;
        private System.Windows.Forms.Button btnAuth;
        private System.Windows.Forms.ComboBox lstSupported;
        private System.Windows.Forms.ComboBox ddlSavingOption;
        private System.Windows.Forms.Label lblSavingOption;
        private System.Windows.Forms.Label lblDestinationPath;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblSupportedVersions;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.Label lblMailBox;
        private System.Windows.Forms.TextBox txtEmailAddress;
        private System.Windows.Forms.Label lblEmailAddress;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Label lblMailBoxName;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.Button btnBrowseOut;

        public frmMainControl()
        {
            InitializeComponent();

            // Closing the form raises the same stop request as the Cancel button.
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(frmMainControl_FormClosing);
        }
        /// <summary>
        /// Filled by btnAuth_Click; CreateExchangeFolder creates its folder under this mailbox's
        /// RootUri.
        /// </summary>
        ExchangeMailboxInfo Mailbox;
        ExchangeFolderInfo ExchFolder;
        private IEWSClient _Client;
        /// <summary>
        /// Null until btnAuth_Click succeeds, which ddlSavingOption_SelectedIndexChanged reads as
        /// not yet signed in.
        /// </summary>
        public IEWSClient Client
        {
            get { return _Client; }
            set { _Client = value; }
        }

        /// <summary>
        /// Centres the title by prefixing spaces measured in the form's own font.
        /// </summary>
        private void SetFormName()
        {
            Graphics graph = this.CreateGraphics();
            float halfWidth;
            // The title is centred by padding it with leading spaces. With a width of 400 and a
            // title 100 wide, padWidth is 150; with a space 4 wide, about 37 spaces are added.
            halfWidth = (this.Width / 2);
            // Trimming both the measured and the final text drops padding left by an earlier call,
            // so calling this again recomputes the padding instead of stacking more spaces.
            SizeF size = graph.MeasureString(this.Text.Trim(), this.Font);
            double padWidth = halfWidth - (size.Width / 2);

            size = graph.MeasureString(" ", this.Font);
            double space = size.Width;
            graph.Dispose();

            string padding = " ";

            // The loop stops before the padding would reach padWidth, so the title sits at or
            // slightly left of centre; since padding starts as one space, a title wider than the
            // form still gets one leading space.
            for (double i = 0; (i + space) < padWidth; i = i + space)
            {
                padding = padding + ' ';
            }
            this.Text = padding + this.Text.Trim();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();

            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Sets the title, resets the controls and then lists the folders; backupWizard adds rows
        /// without clearing the grid, so running this twice lists each folder twice.
        /// </summary>
        private void btnLoad_Click(object sender, EventArgs e)
        {
            SetFormName();
            loadWizard();
            backupWizard();
        }
        private bool loadWizard()
        {
            // In the demo the sign-in button is hidden and Next keeps its state; otherwise Next
            // stays off until btnAuth_Click or a non-Exchange choice turns it on.
            if (blDemo)
            {
                btnAuth.Visible = false;
            }
            else
            {
                btnAuth.Visible = true;
                btnNext.Enabled = false;
            }
            iMessageNameLayout = 0;
            lstSupported.SelectedIndex = 0;
            // Index 0 is the Exchange option, so the mailbox fields are shown and the destination
            // path is hidden; the trimming below keeps item 0, so this selection stays valid.
            ddlSavingOption.SelectedIndex = 0;
            chkAllCategory = 0;
            lstSupported.Enabled = false;
            _emailType = SelectMailType.ZohoMail;
            lblDestinationPath.Visible = false;
            lstSupported.Visible = false;
            lblSupportedVersions.Visible = false;
            txtOutLoc.Visible = false;
            btnBrowseOut.Visible = false;
            lblMailBox.Visible = true;
            txtEmailAddress.Visible = true;
            lblEmailAddress.Visible = true;
            txtPassword.Visible = true;
            txtEmailAddress.Enabled = true;
            txtPassword.Enabled = true;
            // Only the full list is cut, so a second load leaves the standard list as it is.
            if (blProfessionalEd == false && ddlSavingOption.Items.Count == this.strSavingOptions.Length)
            {
                // Eight removals at the same index take out the items at positions 4 to 11 in
                // turn, because each removal shifts the rest down.
                ddlSavingOption.Items.RemoveAt(4);
                ddlSavingOption.Items.RemoveAt(4);
                ddlSavingOption.Items.RemoveAt(4);
                ddlSavingOption.Items.RemoveAt(4);
                ddlSavingOption.Items.RemoveAt(4);
                ddlSavingOption.Items.RemoveAt(4);
                ddlSavingOption.Items.RemoveAt(4);
                ddlSavingOption.Items.RemoveAt(4);
            }
            lblMailBoxName.Text = strMailUserName;
            // Always returns true; btnLoad_Click ignores the result.
            return true;
        }
        /// <summary>
        /// Builds a file-name base for a message from its subject, sender and date, arranged by
        /// iMessageNameLayout, or from _intMessageNumber alone for layout 9.
        /// </summary>
        private string getOutLookMessageName(Aspose.Email.Mail.MailMessage msg, int _intMessageNumber)
        {
            string strMailName = string.Empty;
            string strMailFrom = string.Empty;
            string strDay = String.Empty;
            string strMonth = String.Empty;
            string strYear = String.Empty;
            string strMinute = String.Empty;
            string strSecond = String.Empty;
            string strHour = String.Empty;
            string strMessageName = String.Empty;
            // Each of the three parts sits in its own try with an empty catch, so a null Subject
            // or From leaves only that part empty and the name is still built from the rest.
            try
            {
                if (msg.Subject.ToString().Length > 0)
                {
                    strMailName = msg.Subject.ToString();
                    // Characters that Windows forbids in file names, plus tab and newline, become
                    // underscores: "Re: a/b" becomes "Re_ a_b".
                    strMailName = strMailName.Replace(':', '_');
                    strMailName = strMailName.Replace('*', '_');
                    strMailName = strMailName.Replace('?', '_');
                    strMailName = strMailName.Replace('>', '_');
                    strMailName = strMailName.Replace('<', '_');
                    strMailName = strMailName.Replace('|', '_');
                    strMailName = strMailName.Replace('"', '_');
                    strMailName = strMailName.Replace('\\', '_');
                    strMailName = strMailName.Replace('/', '_');
                    strMailName = strMailName.Replace('\t', '_');
                    strMailName = strMailName.Replace('\n', '_');
                }

            }
            catch
            {
            }
            try
            {
                if (msg.From.ToString().Length > 0)
                {
                    strMailFrom = msg.From.ToString();
                    strMailFrom = strMailFrom.Replace(':', '_');
                    strMailFrom = strMailFrom.Replace('*', '_');
                    strMailFrom = strMailFrom.Replace('?', '_');
                    strMailFrom = strMailFrom.Replace('>', '_');
                    strMailFrom = strMailFrom.Replace('<', '_');
                    strMailFrom = strMailFrom.Replace('|', '_');
                    strMailFrom = strMailFrom.Replace('"', '_');
                    strMailFrom = strMailFrom.Replace('\\', '_');
                    strMailFrom = strMailFrom.Replace('/', '_');
                    strMailFrom = strMailFrom.Replace('\t', '_');
                    strMailFrom = strMailFrom.Replace('\n', '_');
                }
            }
            catch
            {
            }
            try
            {
                if (msg.Date.ToString().Length > 0)
                {
                        // Date parts are not zero-padded, so 5 March 2021 gives "5", "3" and
                        // "2021".
                        strDay = msg.Date.Day.ToString();
                        strMonth = msg.Date.Month.ToString();
                        strYear = msg.Date.Year.ToString();
                        strHour = msg.Date.Hour.ToString();
                        strMinute = msg.Date.Minute.ToString();
                        strSecond = msg.Date.Second.ToString();
                    }

                
            }
            catch
            {
            }
            if (iMessageNameLayout == 0)
            {
                // Example: subject "Re: Hi" sent 5 March 2021 gives "Re_ Hi _5 _3 _2021"; each
                // part is followed by a space and the next one begins with an underscore.
                strMessageName += strMailName + " " + "_" +  strDay + " " + "_" + strMonth + " " + "_" + strYear;
            }
            else if (iMessageNameLayout == 1)
            {
                strMessageName += strMailFrom + " " +  "_" + strMailName + " " + "_" + strYear + " " + "_" + strMonth + " " + "_" + strDay;
            }
            else if (iMessageNameLayout == 2)
            {
                strMessageName += strMailFrom + " " + "_" + strMailName + " " + "_" +  strDay + " " + "_" + strMonth + " " + "_" + strYear;
            }
            else if (iMessageNameLayout == 3)
            {
                strMessageName += strDay + " " + "_" + strMonth + " " + "_" + strYear + " " + "_" + strMailFrom + " " + "_" + strMailName;
            }
            else if (iMessageNameLayout == 4)
            {
                strMessageName += strYear + " " + "_" + strMonth + " " + "_" + strDay + " " + strHour + " " + "_" + strMinute + " " + "_" + strSecond + " " + "_" + strMailFrom + " " + "_" + strMailName;
            }
            else if (iMessageNameLayout == 5)
            {
                strMessageName += strYear + " " + "_" + strMonth + " " + "_" + strDay + " " + "_" + strHour + strMinute;
            }
            else if (iMessageNameLayout == 6)
            {
                strMessageName += strMailFrom + " " + "_" + strYear + " " + "_" + strMonth + " " + "_" + strDay + " " + "_" + strHour + strMinute;
            }
            else if (iMessageNameLayout == 7)
            {
                strMessageName += strMonth + " " + "_" + strDay + " " + "_" + strYear + " " + "_" + strMailName + " " + "_" + strMailFrom;
            }
            else if (iMessageNameLayout == 8)
            {
                strMessageName += strYear + " " + "_" + strMonth + " " + "_" + strDay + " " + "_" + strMailFrom + " " + "_" + strMailName;
            }
            else if (iMessageNameLayout == 9)
                strMessageName = _intMessageNumber.ToString();

            // Layout 9 replaces the name instead of appending, giving just the number, such as
            // "17"; no file extension is added here.
            return strMessageName;
        }
        
        /// <summary>
        /// Creates a folder named after the account under the destination Exchange mailbox's root
        /// and passes 11 to ReadFolderStructure. It needs Client and Mailbox from btnAuth_Click;
        /// without them the call throws, and the catch shows the error and re-enables Next.
        /// </summary>
        private void CreateExchangeFolder()
        {
            try
            {
                // With txtOutLoc "Backup" and user "box1", the folder path is "Backup\box1";
                // strExportPath keeps it.
                string strPath = txtOutLoc.Text.ToString() + "\\" + strMailUserName;
                strExportPath = strPath;

                ExchFolder = Client.CreateFolder(Mailbox.RootUri, strPath);

                ReadFolderStructure(11, null, null, "", "", "");

                string SuccessMessage;
                if (chkRefresh)
                    SuccessMessage = "Your Mailbox has been successfully exported";
                else
                    SuccessMessage = "Your Mailbox has been successfully exported";

                SuccessMessage = SuccessMessage + " into your export location. " + txtOutLoc.Text.Trim();

                // Next is re-enabled before the message boxes, which wait for the user.
                OnFinishedMessage();
                TopMostMessageBox.Show(SuccessMessage, strMessageBoxCaption);
                if (blDemo)
                {
                    SuccessMessage = "Thanks for trying the demo version of the Zoho mail backup wizard. Please purchase a valid license key to export the complete mailbox. ";
                    TopMostMessageBox.Show(SuccessMessage, strMessageBoxCaption);
                }
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message);
                OnFinishedMessage();
            }
        }
        
        /// <summary>
        /// Writes the mailbox into a new Unicode PST at the path in txtOutLoc, which
        /// btnBrowseOut_Click fills from saveFileDialog1. It then opens the folder that holds the
        /// file.
        /// </summary>
        private void CreatePSTFileForMailbox(bool blTagSelected)
        {
            try
            {
                outputPst = PersonalStorage.Create(txtOutLoc.Text.Trim(), FileFormatVersion.Unicode);
                outputPst.Store.ChangeDisplayName(saveFileDialog1.FileName);

                ReadFolderStructure(0, null, outputPst.RootFolder, "", "", "");

                // The store is closed before the user is told the export is done and before
                // Explorer is opened on its folder.
                outputPst.Dispose();
                string SuccessMessage;
                if (chkRefresh)
                    SuccessMessage = "Your Mailbox has been successfully exported";
                else
                    SuccessMessage = "Your Mailbox has been successfully exported";

                SuccessMessage = SuccessMessage + " into your PST file. Location of the PST file is as follows:\n\t" + txtOutLoc.Text.Trim();

                string DestinationFilesPath = string.Empty;
                // "C:\Out\box.pst" gives li 6, and Remove(7) keeps "C:\Out\". With no backslash,
                // DestinationFilesPath stays empty, Directory.Exists returns false, and Explorer
                // is not started.
                int li = txtOutLoc.Text.LastIndexOf('\\');
                if (li != -1)
                {
                    DestinationFilesPath = txtOutLoc.Text.Substring(0);
                    DestinationFilesPath = DestinationFilesPath.Remove(li + 1);
                }

                OnFinishedMessage();
                TopMostMessageBox.Show(SuccessMessage, strMessageBoxCaption);
                if (blDemo)
                {
                    SuccessMessage = "Thanks for trying the demo version of the Zoho mail backup wizard. Please purchase a valid license key to export the complete mailbox. ";
                    TopMostMessageBox.Show(SuccessMessage, strMessageBoxCaption);
                }
                if (System.IO.Directory.Exists(DestinationFilesPath))
                {

                    System.Diagnostics.Process.Start("explorer.exe", DestinationFilesPath);
                }

                try
                {
                    // GetBaseFolder gives "C:\Out" for the same path, so the folder is opened a
                    // second time through the shell; any failure here is ignored.
                    System.Diagnostics.Process.Start(GetBaseFolder(txtOutLoc.Text.Trim()));
                }
                catch
                {
                }
            }
            catch (System.Exception e)
            {
                // A failed export closes the store too, so the file is not left locked.
                if (outputPst != null)
                {
                    outputPst.Dispose();
                }
                MessageBox.Show(e.Message);
                OnFinishedMessage();
            }
        }

        /// <summary>
        /// Lists the account's IMAP folders in dgvFolders, each with a tick box, none ticked.
        /// </summary>
        private void backupWizard()
        {
            try
            {
                // The server name comes from the ImapServer app setting, on port 993, with the
                // security mode chosen automatically.
                ImapClient client = new ImapClient(ConfigurationManager.AppSettings["ImapServer"], 993, this.strMailUserName, this.strMailPassword);
                client.SecurityOptions = SecurityOptions.Auto;
                foreach (ImapFolderInfo folderInfo in client.ListFolders())
                {
                    // Column 0 is the tick box and column 1 the name, the two cells btnNext_Click
                    // reads.
                    this.dgvFolders.Rows.Add(false, folderInfo.Name);
                }
                client.Dispose();
            }
            catch (System.Exception e)
            {
                // On failure the grid keeps whatever rows were added before the error.
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Takes the ticked folders, their levels joined by backslashes, and starts the chosen saving
        /// option's export on New_Thread.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            // New lists are made on each click, so a previous run's choice does not carry over.
            this.ListSelectedPath = new List<string>();
            this.ListSelectedTags = new List<string>();
            foreach (DataGridViewRow row in this.dgvFolders.Rows)
            {
                // Convert.ToBoolean turns a null cell into false, so an untouched tick box counts
                // as unticked.
                if (Convert.ToBoolean(row.Cells[0].Value))
                {
                    string strFolder = row.Cells[1].Value.ToString();
                    // The path form swaps '/' for '\', so "Inbox/Work" becomes "Inbox\Work"; the
                    // tag form keeps the slash, and both get the same StringTable entry appended.
                    this.ListSelectedPath.Add(strFolder.Replace('/', '\\') + StringTable.Get(2979));
                    this.ListSelectedTags.Add(strFolder + StringTable.Get(2979));
                }
            }
            // Looking up the text rather than using SelectedIndex keeps the full-list position: in
            // the standard edition "TAR.GZ of EML files" is fifth in the box but gives 12.
            this.iEmailFileFormat = Array.IndexOf(this.strSavingOptions, this.ddlSavingOption.SelectedItem);
            // One entry per strSavingOptions item, in the same order; the two EML options share a
            // handler, as do HTML and MHTML.
            ThreadStart[] exports = new ThreadStart[]
            {
                this.CreateExchangeFolder,
                () => this.CreatePSTFileForMailbox(true),
                () => this.btnMsgFolderCompletly_Click(sender, e),
                () => this.btnEmlFolderCompletly_Click(sender, e),
                () => this.btnEmlFolderCompletly_Click(sender, e),
                () => this.btnMboxFolderCompletly_Click(sender, e),
                () => this.btnHtmlFolderCompletly_Click(sender, e),
                () => this.btnPdfEmbeddedFolderCompletly_Click(sender, e),
                () => this.btnHtmlFolderCompletly_Click(sender, e),
                () => this.btnPdfFolderCompletly_Click(sender, e),
                () => this.btnDocFolderCompletly_Click(sender, e),
                () => this.btnTxtFolderCompletly_Click(sender, e),
                () => this.btnTarFolderCompletly_Click(sender, e)
            };
            ThreadStart export = exports[this.iEmailFileFormat];
            this.Send2Stop = false;
            // Next is disabled so a second export cannot start while this one runs.
            this.btnNext.Enabled = false;
            // Once export returns, the worker re-enables Next through OnFinishedMessage.
            this.New_Thread = new Thread(() =>
            {
                export();
                this.OnFinishedMessage();
            });
            // A background thread does not keep the process alive after the form closes.
            this.New_Thread.IsBackground = true;
            this.New_Thread.Start();
        }

        /// <summary>
        /// A PictureBox has no Text, so the caption is drawn on each paint, centred in white.
        /// </summary>
        private void btnNext_Paint(object sender, PaintEventArgs e)
        {
            TextRenderer.DrawText(e.Graphics, "Next", this.Font, this.btnNext.ClientRectangle, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        /// <summary>
        /// The Exchange option asks for the destination mailbox; the others for a destination path.
        /// </summary>
        private void ddlSavingOption_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Compares item text, not the index, so it also works on the trimmed list.
            bool blExchange = this.strSavingOptions[0].Equals(this.ddlSavingOption.SelectedItem);
            lblEmailAddress.Visible = blExchange;
            txtEmailAddress.Visible = blExchange;
            lblPassword.Visible = blExchange;
            txtPassword.Visible = blExchange;
            btnAuth.Visible = blExchange && !blDemo;
            lblDestinationPath.Visible = !blExchange;
            txtOutLoc.Visible = !blExchange;
            btnBrowseOut.Visible = !blExchange;
            // Example: choosing Exchange before signing in disables Next outside the demo; once
            // btnAuth_Click has set Client, Next stays on.
            btnNext.Enabled = !blExchange || blDemo || this.Client != null;
        }

        private void btnBrowseOut_Click(object sender, EventArgs e)
        {
            // PST is a single file, so it takes a save dialog; every other option writes into a
            // folder.
            if (this.strSavingOptions[1].Equals(this.ddlSavingOption.SelectedItem))
            {
                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    txtOutLoc.Text = saveFileDialog1.FileName;
                }
            }
            else if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                txtOutLoc.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        /// <summary>
        /// Signs in to the destination Exchange mailbox.
        /// </summary>
        private void btnAuth_Click(object sender, EventArgs e)
        {
            try
            {
                // On success, the client and mailbox info are kept for CreateExchangeFolder. If
                // GetMailboxInfo throws after the client is made, Client is set but Next is left
                // as it was.
                this.Client = EWSClient.GetEWSClient(txtEmailAddress.Text.Trim(), txtPassword.Text);
                this.Mailbox = this.Client.GetMailboxInfo();
                btnNext.Enabled = true;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Only sets the flag; the running thread is not aborted here.
            this.Send2Stop = true;
        }

        private void frmMainControl_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.Send2Stop = true;
        }

        /// <summary>
        /// The folder being exported, shown in the status with the count of its messages done.
        /// </summary>
        public string ProgressText
        {
            get
            {
                return this.strProgressText;
            }
            set
            {
                // Setting a new folder name resets the shown count: "Inbox" shows "Inbox : 0".
                this.strProgressText = value;
                this.Send1Count(0);
            }
        }

        public void Send1Count(int iCount)
        {
            // Example: with ProgressText "Inbox" and a count of 12, the status reads "Inbox : 12".
            this.SetStatus(this.strProgressText + " : " + iCount.ToString());
        }

        /// <summary>
        /// -1 while the archive is packed, -2 once it is written.
        /// </summary>
        public void SetFilesCount(int iCount)
        {
            // Any value other than -1, not only -2, shows the written message.
            this.SetStatus(iCount == -1 ? "Packing the archive..." : "The archive is written.");
        }

        private void SetStatus(string strText)
        {
            // Errors are swallowed, such as Invoke on a form that has already closed, so a status
            // update never ends the export thread.
            try
            {
                // From a worker thread the call re-enters itself on the UI thread through Invoke,
                // which waits until the label is set.
                if (lblStatus.InvokeRequired)
                {
                    this.Invoke(new Action<string>(this.SetStatus), strText);
                }
                else
                {
                    lblStatus.Text = strText;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Puts the wizard back for another export once one has ended.
        /// </summary>
        public void OnFinishedMessage()
        {
            try
            {
                // Uses the same pattern as SetStatus. It can run both from an export method and
                // from the thread in btnNext_Click; enabling the button twice has no further
                // effect.
                if (btnNext.InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(this.OnFinishedMessage));
                }
                else
                {
                    btnNext.Enabled = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Lets the collector close the file handles that an export leaves open, such as a PDF
        /// reader's, so that the user can open the files.
        /// </summary>
        private void CloseOpenFiles()
        {
            // WaitForPendingFinalizers blocks until the finalizers queued by the collection have
            // run, so their handles are closed when this returns.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// The folder that holds the path: "C:\Out\Mail" gives "C:\Out"; a path without a backslash
        /// stays as it is.
        /// </summary>
        private string GetBaseFolder(string strPath)
        {
            // A trailing backslash is cut as well: "C:\Out\" gives "C:\Out".
            int index = strPath.LastIndexOf('\\');
            return index == -1 ? strPath : strPath.Substring(0, index);
        }
    }    
}
