using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Aspose.Email;
using System.IO;
using Chilkat;
using NReco.PdfGenerator;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace QuadeRio
{
    public partial class frmMainControl : Form
    {
        /// <summary>
        /// Exports the whole folder tree with ReadFolderStructure mode 2, then shows the summary
        /// and opens the output folder.
        /// </summary>
        private void btnEmlFolderCompletly_Click(object sender, EventArgs e)
        {
            try
            {
                // Runs first so that the summary and Explorer only follow a finished export. An
                // exception here goes to the outer catch, so no summary is shown and nothing is
                // opened.
                ReadFolderStructure(2, null, null, txtOutLoc.Text, "", "");
                string strSummary = "";
                // The summary starts with the prefix plus SuffixMessageTexts[2] when blXml is set,
                // otherwise SuffixMessageTexts[0]. SuffixMessageTexts[8] and the trimmed path are
                // appended after it.
                if (blXml) strSummary = PrefixMessageText + SuffixMessageTexts[2]; else strSummary = PrefixMessageText + SuffixMessageTexts[0];
                strSummary += SuffixMessageTexts[8] + txtOutLoc.Text.Trim();
                string strFolder = txtOutLoc.Text;

                //close folder and file to avoid error(Being used by another process)
                CloseOpenFiles();
                TopMostMessageBox.Show(strSummary, strMessageBoxCaption);
                // The demo notice always comes after the summary and is a separate modal box.
                if (blDemo)
                {
                    TopMostMessageBox.Show(DemoMessageText, strMessageBoxCaption);
                }
                if (Directory.Exists(strFolder))
                {
                    // Explorer is started only for a folder that exists, so a missing output
                    // folder opens no window.
                    Process.Start("explorer.exe", strFolder);
                }
                // This has its own empty catch, so a failure to open the base folder never reaches
                // the outer error box.
                try
                {
                    Process.Start(GetBaseFolder(txtOutLoc.Text.Trim()));
                }
                catch { }
            }

            catch (Exception ex)
            {
                // The outer catch shows only the message text. Nothing after the failing step
                // runs.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Same flow as the whole-tree export, but with ReadFolderStructure mode 1.
        /// </summary>
        private void btnMsgFolderCompletly_Click(object sender, EventArgs e)
        {
            try
            {
                ReadFolderStructure(1, null, null, txtOutLoc.Text, "", "");
                string strSummary = "";
                if (blXml) strSummary = PrefixMessageText + SuffixMessageTexts[2]; else strSummary = PrefixMessageText + SuffixMessageTexts[0];
                strSummary += SuffixMessageTexts[8] + txtOutLoc.Text.Trim();
                string strFolder = txtOutLoc.Text;

                //close folder and file to avoid error(Being used by another process)
                CloseOpenFiles();
                TopMostMessageBox.Show(strSummary, strMessageBoxCaption);
                if (blDemo)
                {
                    TopMostMessageBox.Show(DemoMessageText, strMessageBoxCaption);
                }
                if (Directory.Exists(strFolder))
                {
                    Process.Start("explorer.exe", strFolder);
                }
                try
                {
                    Process.Start(GetBaseFolder(txtOutLoc.Text.Trim()));
                }
                catch { }
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// PDF export with embedded attachments uses mode 5 and follows the same summary, demo notice
        /// and open-folder steps.
        /// </summary>
        private void btnPdfEmbeddedFolderCompletly_Click(object sender, EventArgs e)
        {
            try
            {
                ReadFolderStructure(5, null, null, txtOutLoc.Text, "", "");
                string strSummary = "";
                if (blXml) strSummary = PrefixMessageText + SuffixMessageTexts[2]; else strSummary = PrefixMessageText + SuffixMessageTexts[0];
                strSummary += SuffixMessageTexts[8] + txtOutLoc.Text.Trim();
                string strFolder = txtOutLoc.Text;

                //close folder and file to avoid error(Being used by another process)
                CloseOpenFiles();
                TopMostMessageBox.Show(strSummary, strMessageBoxCaption);
                if (blDemo)
                {
                    TopMostMessageBox.Show(DemoMessageText, strMessageBoxCaption);
                }
                if (Directory.Exists(strFolder))
                {
                    Process.Start("explorer.exe", strFolder);
                }
                try
                {
                    Process.Start(GetBaseFolder(txtOutLoc.Text.Trim()));
                }
                catch { }
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// PDF export, attachments beside it, uses mode 6. Opening Explorer and the base folder are
        /// packed into one line, with the same guards as the other handlers.
        /// </summary>
        private void btnPdfFolderCompletly_Click(object sender, EventArgs e)
        {
            try
            {
                ReadFolderStructure(6, null, null, txtOutLoc.Text, "", "");
                string strSummary = "";
                if (blXml) strSummary = PrefixMessageText + SuffixMessageTexts[2]; else strSummary = PrefixMessageText + SuffixMessageTexts[0];
                strSummary += SuffixMessageTexts[8] + txtOutLoc.Text.Trim();
                string strFolder = txtOutLoc.Text;

                //close folder and file to avoid error(Being used by another process)
                CloseOpenFiles();
                TopMostMessageBox.Show(strSummary, strMessageBoxCaption);
                if (blDemo)
                {
                    TopMostMessageBox.Show(DemoMessageText, strMessageBoxCaption);
                }
                // Explorer only runs if the folder exists. A failure to open the base folder is
                // swallowed.
                if (Directory.Exists(strFolder)) Process.Start("explorer.exe", strFolder); try { Process.Start(GetBaseFolder(txtOutLoc.Text.Trim())); }
                catch { }
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// DOC export needs Word through UseOffice. It exits before writing anything when Word is
        /// reported unavailable.
        /// </summary>
        private void btnDocFolderCompletly_Click(object sender, EventArgs e)
        {
            try
            {
                // If creating or licensing the UseOffice object fails, the error is swallowed. The
                // calls that follow then depend on whatever objUseOffice already holds.
                try
                {
                    objUseOffice = new SautinSoft.UseOffice();
                    objUseOffice.Serial = SerialText;
                }
                catch { }

                int IsAvailable;
                // A return value of 4 or an exception from InitWord stops the export.
                try
                {
                    IsAvailable = objUseOffice.InitWord();
                    //Check out availability of Microsoft Word.
                    if (IsAvailable == 4)
                    {
                        TopMostMessageBox.Show(WordNotAvailableMessage, strMessageBoxCaption);
                        // Returns before ReadFolderStructure, so no files, summary or Explorer
                        // window follow.
                        return;
                    }
                }
                catch
                {
                    TopMostMessageBox.Show(WordNotAvailableMessage, strMessageBoxCaption);
                    return;
                };

                // Mode 7 writes DOC files while Word stays open for the whole tree walk.
                ReadFolderStructure(7, null, null, txtOutLoc.Text, "", "");
                // Word is closed only after the export returns normally. A failure while closing
                // is ignored so that the summary still appears.
                try
                {
                    objUseOffice.CloseWord();
                }
                catch { }

                string strSummary = "";
                if (blXml) strSummary = PrefixMessageText + SuffixMessageTexts[2]; else strSummary = PrefixMessageText + SuffixMessageTexts[0];
                strSummary += SuffixMessageTexts[8] + txtOutLoc.Text.Trim();
                string strFolder = txtOutLoc.Text;

                //close folder and file to avoid error(Being used by another process)
                CloseOpenFiles();
                TopMostMessageBox.Show(strSummary, strMessageBoxCaption);
                if (blDemo)
                {
                    TopMostMessageBox.Show(DemoMessageText, strMessageBoxCaption);
                }
                if (Directory.Exists(strFolder))
                {
                    Process.Start("explorer.exe", strFolder);
                }
                try
                {
                    Process.Start(GetBaseFolder(txtOutLoc.Text.Trim()));
                }
                catch { }
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// TXT export uses mode 8 and has the same Word check and cleanup as the DOC handler.
        /// </summary>
        private void btnTxtFolderCompletly_Click(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    objUseOffice = new SautinSoft.UseOffice();
                    objUseOffice.Serial = SerialText;
                }
                catch { }

                int IsAvailable;
                try
                {
                    IsAvailable = objUseOffice.InitWord();
                    //Check out availability of Microsoft Word.
                    if (IsAvailable == 4)
                    {
                        TopMostMessageBox.Show(WordNotAvailableMessage, strMessageBoxCaption);
                        return;
                    }
                }
                catch
                {
                    TopMostMessageBox.Show(WordNotAvailableMessage, strMessageBoxCaption);
                    return;
                };

                ReadFolderStructure(8, null, null, txtOutLoc.Text, "", "");
                try
                {
                    objUseOffice.CloseWord();
                }
                catch { }

                string strSummary = "";
                if (blXml) strSummary = PrefixMessageText + SuffixMessageTexts[2]; else strSummary = PrefixMessageText + SuffixMessageTexts[0];
                strSummary += SuffixMessageTexts[8] + txtOutLoc.Text.Trim();
                string strFolder = txtOutLoc.Text;

                //close folder and file to avoid error(Being used by another process)
                CloseOpenFiles();
                TopMostMessageBox.Show(strSummary, strMessageBoxCaption);
                if (blDemo)
                {
                    TopMostMessageBox.Show(DemoMessageText, strMessageBoxCaption);
                }
                if (Directory.Exists(strFolder))
                {
                    Process.Start("explorer.exe", strFolder);
                }
                try
                {
                    Process.Start(GetBaseFolder(txtOutLoc.Text.Trim()));
                }
                catch { }
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// MBOX export uses mode 4 and follows the same steps as the other plain exports.
        /// </summary>
        private void btnMboxFolderCompletly_Click(object sender, EventArgs e)
        {
            try
            {
                ReadFolderStructure(4, null, null, txtOutLoc.Text, "", "");
                string strSummary = "";
                if (blXml) strSummary = PrefixMessageText + SuffixMessageTexts[2]; else strSummary = PrefixMessageText + SuffixMessageTexts[0];
                strSummary += SuffixMessageTexts[8] + txtOutLoc.Text.Trim();
                string strFolder = txtOutLoc.Text;

                //close folder and file to avoid error(Being used by another process)
                CloseOpenFiles();
                TopMostMessageBox.Show(strSummary, strMessageBoxCaption);
                if (blDemo)
                {
                    TopMostMessageBox.Show(DemoMessageText, strMessageBoxCaption);
                }
                if (Directory.Exists(strFolder))
                {
                    Process.Start("explorer.exe", strFolder);
                }
                try
                {
                    Process.Start(GetBaseFolder(txtOutLoc.Text.Trim()));
                }
                catch { }
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Mode 9 writes into a staging folder named after the path plus "_FILES". That folder is
        /// then packed into a .tar.gz next to it and removed.
        /// </summary>
        private void btnTarFolderCompletly_Click(object sender, EventArgs e)
        {
            try
            {
                ReadFolderStructure(9, null, null, txtOutLoc.Text + "_FILES", "", "");
                // Any failure in the archive step is swallowed, so the summary and Explorer still
                // follow. In that case the staging folder may remain.
                try
                {
                    // Both strings start out equal, so the same backslash index splits either one.
                    // For example, "C:\Out\Mail" gives staging "C:\Out\Mail_FILES", parent
                    // "C:\Out" and name "Mail_FILES".
                    string tarFolder = txtOutLoc.Text + "_FILES";
                    string tarFolder_parent = txtOutLoc.Text + "_FILES";
                    string tarFolder_name = string.Empty;
                    // With no backslash, tarFolder_parent keeps the full string and tarFolder_name
                    // stays empty.
                    int index = tarFolder.LastIndexOf('\\');
                    if (index != -1)
                    {
                        tarFolder_parent = tarFolder_parent.Substring(0, index);
                        tarFolder_name = tarFolder.Substring(index + 1);
                    }
                    // SetFilesCount(-1) before packing and SetFilesCount(-2) after a successful
                    // write bracket the archive step.
                    SetFilesCount(-1);

                    Tar myTar = new Tar();

                    // If unlocking fails, nothing is packed and the staging folder is left in
                    // place.
                    bool success = myTar.UnlockComponent("CHILKAT_UNLOCK_CODE_PLACEHOLDER");
                    if (success)
                    {
                        //  Set the tar format; WriteTarGz compresses the archive with gzip.
                        myTar.WriteFormat = "gnu";
                        //  Add an entire directory tree.
                        success = myTar.AddDirRoot(tarFolder);
                        if (success)
                        {
                            // Everything from the last dot onward is cut off, including "_FILES".
                            // For example, "Mail.v2_FILES" becomes "Mail", while "Mail_FILES"
                            // stays unchanged.
                            int index_dot = tarFolder_name.LastIndexOf('.');
                            if (index_dot != -1) tarFolder_name = tarFolder_name.Remove(index_dot, tarFolder_name.Length - index_dot);
                            INIT_FilesCount = 0;
                            // For example, parent "C:\Out" and name "Mail_FILES" give
                            // "C:\Out\Mail_FILES.tar.gz".
                            string tarFolderPath = tarFolder_parent + "\\" + tarFolder_name + ".tar.gz";
                            success = myTar.WriteTarGz(tarFolderPath);
                            // The staging folder is deleted recursively only after the archive was
                            // written, so a failed write keeps the exported files.
                            if (success)
                            {
                                SetFilesCount(-2);
                                Directory.Delete(tarFolder, true);
                            }
                        }
                    }
                }
                catch
                { }
                string strSummary = "";
                if (blXml) strSummary = PrefixMessageText + SuffixMessageTexts[2]; else strSummary = PrefixMessageText + SuffixMessageTexts[0];
                strSummary += SuffixMessageTexts[8] + txtOutLoc.Text.Trim();
                string strFolder = txtOutLoc.Text;

                //close folder and file to avoid error(Being used by another process)
                CloseOpenFiles();
                TopMostMessageBox.Show(strSummary, strMessageBoxCaption);
                if (blDemo)
                {
                    TopMostMessageBox.Show(DemoMessageText, strMessageBoxCaption);
                }
                if (Directory.Exists(strFolder)) Process.Start("explorer.exe", strFolder); try { Process.Start(GetBaseFolder(txtOutLoc.Text.Trim())); }
                catch { }
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// HTML or MHTML export uses mode 3, followed by the same summary, demo notice and open-folder
        /// steps.
        /// </summary>
        private void btnHtmlFolderCompletly_Click(object sender, EventArgs e)
        {
            try
            {
                ReadFolderStructure(3, null, null, txtOutLoc.Text, "", "");
                string strSummary = "";
                if (blXml) strSummary = PrefixMessageText + SuffixMessageTexts[2]; else strSummary = PrefixMessageText + SuffixMessageTexts[0];
                strSummary += SuffixMessageTexts[8] + txtOutLoc.Text.Trim();
                string strFolder = txtOutLoc.Text;

                //close folder and file to avoid error(Being used by another process)
                CloseOpenFiles();
                TopMostMessageBox.Show(strSummary, strMessageBoxCaption);
                if (blDemo)
                {
                    TopMostMessageBox.Show(DemoMessageText, strMessageBoxCaption);
                }
                // Explorer only runs if the folder exists. A failure to open the base folder is
                // swallowed.
                if (Directory.Exists(strFolder)) Process.Start("explorer.exe", strFolder); try { Process.Start(GetBaseFolder(txtOutLoc.Text.Trim())); }
                catch { }
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

    }
}
