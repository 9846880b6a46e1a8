/*
 * Copies the mail of each selected IMAP folder into one output chosen by iSavingType: folders in
 * the open output PST, one file per message in a local directory tree, a single mailbox file per
 * folder, or folders on an Exchange mailbox. ReadFolderStructure connects once. For each index of
 * ListSelectedPath (the display path) and ListSelectedTags (the IMAP folder name), it first builds
 * the folder's place in the output, then pages through the folder 30 messages at a time, fetching
 * and writing each message. The HTML-based outputs share one step: the message is saved to a
 * temporary file, reloaded, rendered to HTML and wrapped in a header table before conversion. A
 * failed message asks the user whether to go on; going on reconnects and resumes after the
 * messages already tried. AttachmentFileName turns attachment names into names usable as file
 * names under an output folder.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Text;

namespace QuadeRio
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Aspose.Email.Exchange;
    using Aspose.Email.Imap;
    using Aspose.Email.Mail;
    using Aspose.Email.Outlook;
    using Aspose.Email.Outlook.Pst;
    using Aspose.Email.Printing;
    using Aspose.Email;
    using Aspose.Email.Formats.Mbox;
    using NReco.PdfGenerator;
    using iTextSharp.text.pdf;
    using SautinSoft;
    using Microsoft.Win32;


public partial class frmMainControl : System.Windows.Forms.Form
{
    /// <summary>
    /// folderInfo_Write and folderPath are the roots for the PST and file-system outputs. Each
    /// selected folder starts again from them, because both are moved deeper while a path is
    /// walked. strCurrentFolder is overwritten for each folder before it is read. The method
    /// returns nothing and reports progress only through Send1Count and ProgressText.
    /// </summary>
    public void ReadFolderStructure(int iSavingType, MboxrdStorageReader objMStorageReader, FolderInfo folderInfo_Write, string folderPath, string strTreePath, string strCurrentFolder)
    {
        // The whole body is wrapped in a catch-all, so no exception from this method reaches the
        // caller.
        try
        {
            // Resets the counter reported through Send1Count before any folder is read. Later it
            // is set to the running message number of the current folder.
            this.Send1Count(0);
            // The IMAP connection is held in a local and replaced after a message fails. Whichever
            // connection is alive at the end is disposed after the folder loop.
            ImapClient client = null;
            try
            {
                // The host comes from the ImapServer app setting, on port 993, with the form's
                // user name and password fields. The security option is set right after
                // construction, and the reconnect further down repeats both steps.
                client = new ImapClient(ConfigurationManager.AppSettings["ImapServer"], 993, this.strMailUserName, this.strMailPassword);
                client.SecurityOptions = SecurityOptions.Auto;
            }
            catch
            {
                // If the client cannot be created or configured, the user sees the StringTable
                // 9655 message and the method returns before any folder or file is touched.
                string messageBoxText = StringTable.Get(9655);
                TopMostMessageBox.Show(messageBoxText, this.strMessageBoxCaption);
                return;
            }
            // Keeps the caller's PST folder and directory so that each selected folder can start
            // its walk from the same root. With two selected folders "A\B" and "C", C is placed
            // under the root and not under B.
            FolderInfo folderInfo = folderInfo_Write;
            string DefaultPath = folderPath;
            // ListSelectedPath and ListSelectedTags are read with the same index i, so they must
            // hold the same number of entries in the same order. An empty path entry skips that
            // folder entirely, messages included, because all the work sits inside the length
            // check.
            for (int i = 0; i < this.ListSelectedPath.Count; i++)
            {
                // A fresh ExchangeFolderInfo is made for each folder. Only the Exchange output
                // replaces it with the folder it creates, and its appends use the Uri of whatever
                // object this variable holds.
                ExchangeFolderInfo exchangeFolder = new ExchangeFolderInfo();
                if (this.ListSelectedPath[i].Length > 0)
                {
                    try
                    {
                        // The path is cut at the last occurrence of the StringTable 2979 text, and
                        // everything from that occurrence on is dropped. If the text is missing,
                        // LastIndexOf gives -1, Substring throws, and the catch at the end of this
                        // block skips the whole folder setup.
                        string path = this.ListSelectedPath[i];
                        path = path.Substring(0, path.LastIndexOf(StringTable.Get(2979)));
                        // Both write targets are reset to the roots kept above before this
                        // folder's walk moves them deeper.
                        folderInfo_Write = folderInfo;
                        folderPath = DefaultPath;
                        // strCurrentFolder keeps the trimmed path for the Exchange branch, while
                        // strProgress becomes the shortened display text.
                        strCurrentFolder = path;
                        string strProgress = strCurrentFolder;
                        try
                        {
                            // Removes each parenthesised group, brackets included, from left to
                            // right: "Inbox (12)\Work (3)" becomes "Inbox \Work ". An opening
                            // bracket without a closing one ends the loop and leaves the rest of
                            // the text as it is.
                            while (true)
                            {
                                // The search restarts at index 0 on every pass, since each removal
                                // shortens the text and shifts every later index.
                                int startIndex = strProgress.IndexOf('(', 0);
                                if (startIndex == -1)
                                {
                                    break;
                                }
                                // The closing bracket is searched for from the opening one onward,
                                // so ")a(b)" loses "(b)" and keeps its leading ")".
                                int index = strProgress.IndexOf(')', startIndex);
                                if (index != -1)
                                {
                                    // The count index - startIndex + 1 covers both brackets. For
                                    // "(12)" at index 6 with its closing bracket at 9, four
                                    // characters are removed.
                                    strProgress = strProgress.Remove(startIndex, (index - startIndex) + 1);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                        catch
                        {
                        }
                        // Keeps only the last 40 characters and puts the StringTable 9766 text in
                        // front. A 55-character path loses its first 15 characters.
                        if (strProgress.Length > 40)
                        {
                            strProgress = strProgress.Remove(0, strProgress.Length - 40);
                            strProgress = StringTable.Get(9766) + strProgress;
                        }
                        // The folder text is set once per folder here, while the per-message
                        // number goes through Send1Count.
                        this.ProgressText = strProgress;
                        // Type 0 writes into the PST. Each backslash-separated segment becomes a
                        // subfolder of the previous one, found by name or created.
                        if (iSavingType == 0)
                        {
                            // Each pass handles the segment before the first backslash and then
                            // removes it together with the backslash. "A\B\C" visits A, then B,
                            // and leaves C for the final step after the loop.
                            while (true)
                            {
                                // Only a backslash separates levels. A forward slash stays inside
                                // a segment name.
                                int indexBackSlash = path.IndexOf('\\');
                                if (indexBackSlash != -1)
                                {
                                    string subPath = path.Substring(0, indexBackSlash);
                                    try
                                    {
                                        // Each segment is cut at its own last StringTable 2979
                                        // text. A segment without that text throws here, and the
                                        // empty catch keeps the segment whole.
                                        subPath = subPath.Substring(0, subPath.LastIndexOf(StringTable.Get(2979)));
                                    }
                                    catch
                                    {
                                    }
                                    // An existing subfolder is reused, so exporting the same
                                    // folder twice adds its messages to the folder made the first
                                    // time.
                                    FolderInfo subFolder = folderInfo_Write.GetSubFolder(subPath, true);
                                    // A missing folder is created with a container class chosen by
                                    // the ending of its lowercased name. The branches are tried in
                                    // order, and the first matching ending wins.
                                    if (subFolder == null)
                                    {
                                        // The name is lowercased before each EndsWith test, so the
                                        // match ignores the case of the folder name.
                                        if (subPath.ToLower().EndsWith(StringTable.Get(2263)))
                                        {
                                            // The created folder becomes the write target at once,
                                            // so the next segment is placed inside it.
                                            folderInfo_Write = folderInfo_Write.AddSubFolder(subPath, StringTable.Get(9773));
                                        }
                                        else if (subPath.ToLower().EndsWith(StringTable.Get(2237)))
                                        {
                                            folderInfo_Write = folderInfo_Write.AddSubFolder(subPath, StringTable.Get(9802));
                                        }
                                        else if (subPath.ToLower().EndsWith(StringTable.Get(403)))
                                        {
                                            // Only directly under the output's root folder is a
                                            // predefined store folder created. Deeper down, the
                                            // same name becomes an ordinary subfolder with the
                                            // StringTable 9819 class.
                                            if (folderInfo_Write == this.outputPst.RootFolder)
                                            {
                                                try
                                                {
                                                    // If CreatePredefinedFolder throws, the catch adds a
                                                    // subfolder with the StringTable 9819 class in its
                                                    // place, so the walk always has a folder to continue
                                                    // from.
                                                    folderInfo_Write = this.outputPst.CreatePredefinedFolder(subPath, StandardIpmFolder.Appointments);
                                                }
                                                catch
                                                {
                                                    // Deeper levels and failed predefined creations
                                                    // share the same StringTable 9819 class.
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(subPath, StringTable.Get(9819));
                                                }
                                            }
                                            else
                                            {
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(subPath, StringTable.Get(9819));
                                            }
                                        }
                                        else if (subPath.ToLower().EndsWith(StringTable.Get(2146)))
                                        {
                                            if (folderInfo_Write == this.outputPst.RootFolder)
                                            {
                                                try
                                                {
                                                    folderInfo_Write = this.outputPst.CreatePredefinedFolder(subPath, StandardIpmFolder.Contacts);
                                                }
                                                catch
                                                {
                                                    // Unlike the other predefined kinds, a failed
                                                    // Contacts creation takes the store's predefined
                                                    // Contacts folder from GetPredefinedFolder instead
                                                    // of adding a new subfolder.
                                                    folderInfo_Write = this.outputPst.GetPredefinedFolder(StandardIpmFolder.Contacts);
                                                }
                                            }
                                            else
                                            {
                                                // Away from the root, a folder matched by the
                                                // Contacts branch gets the same 9819 class as those
                                                // matched by the Appointments, DeletedItems, Notes
                                                // and Tasks branches.
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(subPath, StringTable.Get(9819));
                                            }
                                        }
                                        else if (subPath.ToLower().EndsWith(StringTable.Get(2173)))
                                        {
                                            if (folderInfo_Write == this.outputPst.RootFolder)
                                            {
                                                try
                                                {
                                                    folderInfo_Write = this.outputPst.CreatePredefinedFolder(subPath, StandardIpmFolder.DeletedItems);
                                                }
                                                catch
                                                {
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(subPath, StringTable.Get(9819));
                                                }
                                            }
                                            else
                                            {
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(subPath, StringTable.Get(9819));
                                            }
                                        }
                                        else if (subPath.ToLower().EndsWith(StringTable.Get(2216)) || subPath.ToLower().EndsWith(StringTable.Get(2955)))
                                        {
                                            if (folderInfo_Write == this.outputPst.RootFolder)
                                            {
                                                try
                                                {
                                                    folderInfo_Write = this.outputPst.CreatePredefinedFolder(subPath, StandardIpmFolder.Notes);
                                                }
                                                catch
                                                {
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(subPath, StringTable.Get(9819));
                                                }
                                            }
                                            else
                                            {
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(subPath, StringTable.Get(9819));
                                            }
                                        }
                                        else if (subPath.ToLower().EndsWith(StringTable.Get(2203)))
                                        {
                                            if (folderInfo_Write == this.outputPst.RootFolder)
                                            {
                                                try
                                                {
                                                    folderInfo_Write = this.outputPst.CreatePredefinedFolder(subPath, StandardIpmFolder.Tasks);
                                                }
                                                catch
                                                {
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(subPath, StringTable.Get(9819));
                                                }
                                            }
                                            else
                                            {
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(subPath, StringTable.Get(9819));
                                            }
                                        }
                                        else if (subPath.ToLower().EndsWith(StringTable.Get(2186)))
                                        {
                                            // This ending and the next one get their own container
                                            // classes, 9838 and 9869, but no predefined folder,
                                            // even at the root.
                                            folderInfo_Write = folderInfo_Write.AddSubFolder(subPath, StringTable.Get(9838));
                                        }
                                        else if (subPath.ToLower().EndsWith(StringTable.Get(2129)))
                                        {
                                            folderInfo_Write = folderInfo_Write.AddSubFolder(subPath, StringTable.Get(9869));
                                        }
                                        else
                                        {
                                            // A name with none of the listed endings becomes a
                                            // subfolder created without a container class
                                            // argument.
                                            folderInfo_Write = folderInfo_Write.AddSubFolder(subPath);
                                        }
                                    }
                                    else
                                    {
                                        // Descends into the folder found by name. This is how
                                        // several selected folders with a shared parent end up
                                        // side by side.
                                        folderInfo_Write = subFolder;
                                    }
                                    // Drops the handled segment and its backslash, so "A\B\C"
                                    // becomes "B\C".
                                    path = path.Remove(0, indexBackSlash + 1);
                                    continue;
                                }
                                try
                                {
                                    // The last segment gets the same trimming as the earlier ones.
                                    // After this step folderInfo_Write points at the folder that
                                    // receives this folder's messages.
                                    path = path.Substring(0, path.LastIndexOf(StringTable.Get(2979)));
                                }
                                catch
                                {
                                }
                                // The lookup and the creation chain repeat the per-segment rules
                                // for the final segment, so a leaf named like a known folder gets
                                // the same class or predefined folder that an inner folder of that
                                // name would get.
                                FolderInfo lastSubFolder = folderInfo_Write.GetSubFolder(path, true);
                                if (lastSubFolder == null)
                                {
                                    // This chain mirrors the one for inner segments text for text.
                                    // A change to one has to be made in the other, or leaves and
                                    // inner folders of the same name will be classed differently.
                                    if (path.ToLower().EndsWith(StringTable.Get(2263)))
                                    {
                                        folderInfo_Write = folderInfo_Write.AddSubFolder(path, StringTable.Get(9773));
                                    }
                                    else if (path.ToLower().EndsWith(StringTable.Get(2237)))
                                    {
                                        folderInfo_Write = folderInfo_Write.AddSubFolder(path, StringTable.Get(9802));
                                    }
                                    else if (path.ToLower().EndsWith(StringTable.Get(403)))
                                    {
                                        if (folderInfo_Write == this.outputPst.RootFolder)
                                        {
                                            try
                                            {
                                                folderInfo_Write = this.outputPst.CreatePredefinedFolder(path, StandardIpmFolder.Appointments);
                                            }
                                            catch
                                            {
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(path, StringTable.Get(9819));
                                            }
                                        }
                                        else
                                        {
                                            folderInfo_Write = folderInfo_Write.AddSubFolder(path, StringTable.Get(9819));
                                        }
                                    }
                                    else if (path.ToLower().EndsWith(StringTable.Get(2146)))
                                    {
                                        if (folderInfo_Write == this.outputPst.RootFolder)
                                        {
                                            try
                                            {
                                                folderInfo_Write = this.outputPst.CreatePredefinedFolder(path, StandardIpmFolder.Contacts);
                                            }
                                            catch
                                            {
                                                folderInfo_Write = this.outputPst.GetPredefinedFolder(StandardIpmFolder.Contacts);
                                            }
                                        }
                                        else
                                        {
                                            folderInfo_Write = folderInfo_Write.AddSubFolder(path, StringTable.Get(9819));
                                        }
                                    }
                                    else if (path.ToLower().EndsWith(StringTable.Get(2173)))
                                    {
                                        if (folderInfo_Write == this.outputPst.RootFolder)
                                        {
                                            try
                                            {
                                                folderInfo_Write = this.outputPst.CreatePredefinedFolder(path, StandardIpmFolder.DeletedItems);
                                            }
                                            catch
                                            {
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(path, StringTable.Get(9819));
                                            }
                                        }
                                        else
                                        {
                                            folderInfo_Write = folderInfo_Write.AddSubFolder(path, StringTable.Get(9819));
                                        }
                                    }
                                    else if (path.ToLower().EndsWith(StringTable.Get(2216)) || path.ToLower().EndsWith(StringTable.Get(2955)))
                                    {
                                        if (folderInfo_Write == this.outputPst.RootFolder)
                                        {
                                            try
                                            {
                                                folderInfo_Write = this.outputPst.CreatePredefinedFolder(path, StandardIpmFolder.Notes);
                                            }
                                            catch
                                            {
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(path, StringTable.Get(9819));
                                            }
                                        }
                                        else
                                        {
                                            folderInfo_Write = folderInfo_Write.AddSubFolder(path, StringTable.Get(9819));
                                        }
                                    }
                                    else if (path.ToLower().EndsWith(StringTable.Get(2203)))
                                    {
                                        if (folderInfo_Write == this.outputPst.RootFolder)
                                        {
                                            try
                                            {
                                                folderInfo_Write = this.outputPst.CreatePredefinedFolder(path, StandardIpmFolder.Tasks);
                                            }
                                            catch
                                            {
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(path, StringTable.Get(9819));
                                            }
                                        }
                                        else
                                        {
                                            folderInfo_Write = folderInfo_Write.AddSubFolder(path, StringTable.Get(9819));
                                        }
                                    }
                                    else if (path.ToLower().EndsWith(StringTable.Get(2186)))
                                    {
                                        folderInfo_Write = folderInfo_Write.AddSubFolder(path, StringTable.Get(9838));
                                    }
                                    else if (path.ToLower().EndsWith(StringTable.Get(2129)))
                                    {
                                        folderInfo_Write = folderInfo_Write.AddSubFolder(path, StringTable.Get(9869));
                                    }
                                    else
                                    {
                                        folderInfo_Write = folderInfo_Write.AddSubFolder(path);
                                    }
                                }
                                else
                                {
                                    // An existing leaf is reused, so its earlier messages stay and
                                    // the new ones are added beside them.
                                    folderInfo_Write = lastSubFolder;
                                }
                                // The loop ends after the final segment. folderInfo_Write is now
                                // the target of AddMessage for every message of this folder.
                                break;
                            }
                        }
                        else if (iSavingType == 11)
                        {
                            // Type 11 creates the folder on the Exchange mailbox in one call,
                            // under strExportPath below the mailbox root, instead of walking
                            // segment by segment.
                            try
                            {
                                string strFolderName = string.Empty;
                                // When the StringTable 9892 text occurs, only the text starting 12
                                // characters after its last occurrence is kept. Without it, the
                                // whole trimmed path is used.
                                int markerIndex = strCurrentFolder.LastIndexOf(StringTable.Get(9892));
                                if (markerIndex != -1)
                                {
                                    // Substring throws if the text is shorter than markerIndex +
                                    // 12. The catch below then swallows the error and leaves
                                    // exchangeFolder as the blank object made at the top of the
                                    // folder.
                                    strFolderName = strCurrentFolder.Substring(markerIndex + 12);
                                }
                                else
                                {
                                    strFolderName = strCurrentFolder;
                                }
                                try
                                {
                                    // Applies the same bracket removal as the progress text, this
                                    // time to the folder name that will be created on the server.
                                    while (true)
                                    {
                                        int index = strFolderName.IndexOf('(', 0);
                                        if (index == -1)
                                        {
                                            break;
                                        }
                                        int length = strFolderName.IndexOf(')', index);
                                        if (length != -1)
                                        {
                                            // Remove drops the group and both of its brackets, as
                                            // in the progress-text loop.
                                            strFolderName = strFolderName.Remove(index, (length - index) + 1);
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                                catch
                                {
                                }
                                // Backslashes are replaced by the same StringTable 3206 text that
                                // joins the name to strExportPath, so nested folders keep
                                // their nesting under that root.
                                strFolderName = strFolderName.Replace("\\", StringTable.Get(3206));
                                // With strExportPath "Export" and folder name "Inbox", the path is
                                // "Export", then the StringTable 3206 text, then "Inbox".
                                // CreateFolder returns the new folder's info, and its Uri is where
                                // AppendMessage puts each message of this folder. On failure
                                // exchangeFolder stays the blank object and the error is
                                // swallowed.
                                string newPath = this.strExportPath + StringTable.Get(3206) + strFolderName;
                                exchangeFolder = Client.CreateFolder(this.Mailbox.RootUri, newPath);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        else
                        {
                            // All other types write files, so each segment becomes a directory
                            // level under folderPath, created if it is missing.
                            while (true)
                            {
                                int index = path.IndexOf('\\');
                                if (index != -1)
                                {
                                    string subFolderName = path.Substring(0, index);
                                    try
                                    {
                                        // A segment without the StringTable 2979 text throws here
                                        // and is kept whole, the same rule as in the PST walk.
                                        subFolderName = subFolderName.Substring(0, subFolderName.LastIndexOf(StringTable.Get(2979)));
                                    }
                                    catch
                                    {
                                    }
                                    // Both branches extend folderPath the same way and differ only
                                    // in whether the directory gets created. An existing directory
                                    // is reused and the files already in it stay.
                                    if (!Directory.Exists(folderPath + @"\" + subFolderName))
                                    {
                                        folderPath = folderPath + @"\" + subFolderName;
                                        // CreateDirectory also makes any missing parent
                                        // directories, so the first segment does not need
                                        // folderPath to exist beforehand.
                                        Directory.CreateDirectory(folderPath);
                                    }
                                    else
                                    {
                                        folderPath = folderPath + @"\" + subFolderName;
                                    }
                                    // With folderPath "C:\Out" and path "Inbox\Work", the first
                                    // pass makes "C:\Out\Inbox" and leaves "Work" for the step
                                    // after the loop, which gives "C:\Out\Inbox\Work".
                                    path = path.Remove(0, index + 1);
                                    continue;
                                }
                                string folderName = path;
                                try
                                {
                                    folderName = folderName.Substring(0, folderName.LastIndexOf(StringTable.Get(2979)));
                                }
                                catch
                                {
                                }
                                // folderPath now names the directory that receives this folder's
                                // message files. It stays so until the next selected folder resets
                                // it.
                                if (!Directory.Exists(folderPath + @"\" + folderName))
                                {
                                    folderPath = folderPath + @"\" + folderName;
                                    Directory.CreateDirectory(folderPath);
                                }
                                else
                                {
                                    folderPath = folderPath + @"\" + folderName;
                                }
                                break;
                            }
                        }
                    }
                    catch
                    {
                    }
                    // Only type 4 uses a mailbox writer. The variable stays null for the other
                    // types, and the disposal checks after the page loop rely on that.
                    MboxrdStorageWriter MboxFile = null;
                    if (iSavingType == 4)
                    {
                        string path = string.Empty;
                        // The mailbox file is named after the last directory level and placed
                        // inside that directory: folderPath "C:\Out\Inbox" gives
                        // "C:\Out\Inbox\Inbox" plus the StringTable 9918 text. Without a backslash
                        // in folderPath the name part is empty.
                        int backIndex = folderPath.LastIndexOf('\\');
                        if (backIndex != -1)
                        {
                            path = folderPath.Substring(backIndex + 1);
                        }
                        string MBoxFileName = folderPath + @"\" + path + StringTable.Get(9918);
                        // The writer is opened before the IMAP folder is selected. If anything in
                        // the try below throws, its catch disposes the writer.
                        MboxFile = new MboxrdStorageWriter(MBoxFileName, false);
                    }
                    try
                    {
                        // Set when a message fails and the user chooses to go on. It tells the
                        // page loop to reconnect and resume instead of moving to the next page.
                        bool blImapError = false;
                        // The IMAP folder name is the tag entry cut at its last StringTable 2979
                        // text, the same rule as for the path. A tag without that text throws, and
                        // the catch skips the folder's messages.
                        string selectFolderPath = this.ListSelectedTags[i];
                        string folderTag = selectFolderPath.Substring(0, selectFolderPath.LastIndexOf(StringTable.Get(2979)));
                        client.SelectFolder(folderTag);
                        // Messages are listed 30 per page. MailCollection holds the current page's
                        // entries and is replaced page by page.
                        int MaximumPerPageListCount = 30;
                        // The listing returns message infos, not the messages themselves. Each
                        // message is fetched by its id further down.
                        Aspose.Email.Imap.ImapPageInfo PageList = client.ListMessagesByPage(MaximumPerPageListCount);
                        Aspose.Email.Imap.ImapMessageInfoCollection MailCollection = PageList.Items;
                        // MailCount numbers messages within this folder only. It starts at 1 for
                        // the first message tried and counts failed messages too. It feeds the
                        // progress counter, the file names and the resume skip count.
                        int MailCount = 0;
                        while (true)
                        {
                            // Stop is checked before each page and before each message. In demo
                            // mode at most 25 messages per folder are tried, because the check
                            // runs before the increment and stops once MailCount has reached 25.
                            if (this.Send2Stop || (this.blDemo && (MailCount >= 0x19)))
                            {
                                break;
                            }
                            // The enumerator is disposed in the finally, including when a break
                            // leaves the message loop early.
                            IEnumerator<Aspose.Email.Imap.ImapMessageInfo> enumerator = MailCollection.GetEnumerator();
                            try
                            {
                                while (enumerator.MoveNext())
                                {
                                    ImapMessageInfo objMessage = enumerator.Current;
                                    try
                                    {
                                        // Breaking here skips the rest of the page. The next page
                                        // is still listed before the page-level check ends the
                                        // folder.
                                        if (this.Send2Stop)
                                        {
                                            break;
                                        }
                                        if (this.blDemo && (MailCount >= 0x19))
                                        {
                                            break;
                                        }
                                        // The count is taken before the fetch, so a message that
                                        // fails still uses up its number. The resume step relies
                                        // on this when it skips MailCount messages.
                                        MailCount++;
                                        // Send1Count receives the number before the message is
                                        // fetched, so the counter shows the message in progress.
                                        this.Send1Count(MailCount);
                                        // Each message is fetched by its unique id from the
                                        // selected folder. A failure here goes to the prompt in
                                        // the catch below.
                                        MailMessage MailObject = client.FetchMessage(objMessage.UniqueId);
                                        // The MAPI form is what the PST branch adds. The other
                                        // branches work from MailObject or from a reloaded copy of
                                        // it.
                                        MapiMessage message = MapiMessage.FromMailMessage(MailObject);
                                        // The branches are chosen by iSavingType. A value with no
                                        // branch, such as 10, still fetches and counts every
                                        // message but writes nothing.
                                        if (iSavingType == 0)
                                        {
                                            // Adds the message to the PST folder reached by the
                                            // walk above.
                                            folderInfo_Write.AddMessage(message);
                                        }
                                        else if (iSavingType == 1)
                                        {
                                            // MSG output: one file per message, named by
                                            // getOutLookMessageName.
                                            string strFileName = string.Empty;
                                            // The base name comes from getOutLookMessageName. If
                                            // that file already exists, "_" and MailCount are
                                            // added, so "Report" at message 4 becomes "Report_4"
                                            // before the StringTable 9929 text. The suffixed name
                                            // is not checked for a clash again.
                                            string path = string.Empty;
                                            strFileName = this.getOutLookMessageName(MailObject, MailCount);
                                            path = folderPath + @"\" + strFileName + StringTable.Get(9929);
                                            if (File.Exists(path))
                                            {
                                                path = string.Empty;
                                                path = string.Concat(folderPath, @"\", strFileName, "_", MailCount.ToString(), StringTable.Get(9929));
                                            }
                                            // Probes the name by creating the file. If a file
                                            // exists afterwards, it is deleted and the name is
                                            // kept. If creation failed, the fallback below is
                                            // used.
                                            try
                                            {
                                                using (FileStream testStream = File.Create(path))
                                                {
                                                    File.Create(path).Close();
                                                }
                                            }
                                            catch
                                            {
                                            }
                                            // The deletion leaves the path free for the save that
                                            // follows.
                                            if (File.Exists(path))
                                            {
                                                File.Delete(path);
                                            }
                                            else
                                            {
                                                // The fallback needs no base name, so it also works
                                                // when getOutLookMessageName yields text that cannot
                                                // be a file name. Message 4 is then saved as "4"
                                                // plus the StringTable 9929 text.
                                                path = folderPath + @"\" + MailCount.ToString() + StringTable.Get(9929);
                                            }
                                            MailObject.Save(path, SaveOptions.DefaultMsgUnicode);
                                        }
                                        else if (iSavingType == 3)
                                        {
                                            // Type 3 has two forms. With iEmailFileFormat 8 the
                                            // message is saved as MHTML directly; otherwise an
                                            // HTML page with a header table is built.
                                            if (this.iEmailFileFormat == 8)
                                            {
                                                string strFileName = string.Empty;
                                                string path = string.Empty;
                                                strFileName = this.getOutLookMessageName(MailObject, MailCount);
                                                // Uses the same naming, clash suffix and probe as
                                                // the MSG branch, with the StringTable 9938 text as
                                                // the suffix.
                                                path = folderPath + @"\" + strFileName + StringTable.Get(9938);
                                                if (File.Exists(path))
                                                {
                                                    path = string.Empty;
                                                    path = string.Concat(folderPath, @"\", strFileName, "_", MailCount.ToString(), StringTable.Get(9938));
                                                }
                                                try
                                                {
                                                    using (FileStream testStream = File.Create(path))
                                                    {
                                                        File.Create(path).Close();
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                if (File.Exists(path))
                                                {
                                                    File.Delete(path);
                                                }
                                                else
                                                {
                                                    path = folderPath + @"\" + MailCount.ToString() + StringTable.Get(9938);
                                                }
                                                MailObject.Save(path, SaveOptions.DefaultMhtml);
                                            }
                                            else
                                            {
                                                // The temporary MSG name is folderPath joined
                                                // directly, with no backslash added, to the
                                                // StringTable 9947 text, MailCount and the 9929
                                                // text. Each message therefore gets its own
                                                // temporary name.
                                                string strTempMsgFile = folderPath + StringTable.Get(9947) + MailCount.ToString() + StringTable.Get(9929);
                                                // The message is saved and loaded back. The reloaded
                                                // copy, MailToConvert, is the one that gets rendered
                                                // and described in the header.
                                                MailObject.Save(strTempMsgFile, SaveOptions.DefaultMsgUnicode);
                                                try
                                                {
                                                    // From here on everything sits inside a catch-all. A
                                                    // failure leaves any temporary files written so far
                                                    // and moves on to the next message without a prompt.
                                                    MailMessage MailToConvert = MailMessage.Load(strTempMsgFile);
                                                    string strFileName = string.Empty;
                                                    string path = string.Empty;
                                                    strFileName = this.getOutLookMessageName(MailObject, MailCount);
                                                    // The final HTML name is chosen with the same rules
                                                    // as the MSG branch, using the StringTable 9956 text
                                                    // as the suffix.
                                                    path = folderPath + @"\" + strFileName + StringTable.Get(9956);
                                                    if (File.Exists(path))
                                                    {
                                                        path = string.Empty;
                                                        path = string.Concat(folderPath, @"\", strFileName, "_", MailCount.ToString(), StringTable.Get(9956));
                                                    }
                                                    try
                                                    {
                                                        using (FileStream testStream = File.Create(path))
                                                        {
                                                            File.Create(path).Close();
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    if (File.Exists(path))
                                                    {
                                                        File.Delete(path);
                                                    }
                                                    else
                                                    {
                                                        path = folderPath + @"\" + MailCount.ToString() + StringTable.Get(9956);
                                                    }
                                                    // strhtmlFile is the final file. The rendered HTML
                                                    // is saved here, read back, and then replaced by the
                                                    // wrapped page.
                                                    string strhtmlFile = path;
                                                    // The rendered HTML is written first at the final
                                                    // path. Its content is read back below and then
                                                    // overwritten with the wrapped page.
                                                    MailToConvert.Save(strhtmlFile, SaveOptions.DefaultHtml);
                                                    // The temporary MSG file is only needed for the
                                                    // reload, so it is removed once the HTML exists.
                                                    if (File.Exists(strTempMsgFile))
                                                    {
                                                        File.Delete(strTempMsgFile);
                                                    }
                                                    // The rendered HTML is read as bytes and later
                                                    // decoded as UTF-8 into the body of the wrapper
                                                    // page.
                                                    byte[] mailBytes = File.ReadAllBytes(strhtmlFile);
                                                    // This MAPI copy is used only to read the attachment
                                                    // list.
                                                    MapiMessage sentMessage = MapiMessage.FromMailMessage(MailToConvert);
                                                    string strAttachments = string.Empty;
                                                    // Names are collected as "name; " pairs, so two
                                                    // attachments give "a.pdf; b.jpg; " with the
                                                    // trailing separator kept. LongFileName is
                                                    // preferred, then DisplayName, then FileName. An
                                                    // attachment with none of them is left out.
                                                    IEnumerator<MapiAttachment> enumerator2 = sentMessage.Attachments.GetEnumerator();
                                                    try
                                                    {
                                                        while (enumerator2.MoveNext())
                                                        {
                                                            MapiAttachment item = enumerator2.Current;
                                                            string name = string.Empty;
                                                            if (item.LongFileName != null)
                                                            {
                                                                name = item.LongFileName;
                                                            }
                                                            else if (item.DisplayName != null)
                                                            {
                                                                name = item.DisplayName;
                                                            }
                                                            else if (item.FileName != null)
                                                            {
                                                                name = item.FileName;
                                                            }
                                                            if (name.Length > 0)
                                                            {
                                                                strAttachments = strAttachments + name;
                                                                strAttachments = strAttachments + "; ";
                                                            }
                                                        }
                                                    }
                                                    finally
                                                    {
                                                        if (enumerator2 != null)
                                                        {
                                                            enumerator2.Dispose();
                                                        }
                                                    }
                                                    // strPageHead stays empty if reading StringTable
                                                    // 9970 throws.
                                                    string strHTML = string.Empty;
                                                    string strPageHead = string.Empty;
                                                    try
                                                    {
                                                        strPageHead = StringTable.Get(9970);
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    // The page is assembled by plain concatenation: an
                                                    // opening block around the page head, one row per
                                                    // non-empty header field, the attachment row, then
                                                    // the rendered body between the 10332 and 10337
                                                    // texts.
                                                    strHTML = StringTable.Get(9981) + strPageHead + StringTable.Get(10125);
                                                    try
                                                    {
                                                        // Each field row sits in its own try, so a missing
                                                        // date or sender drops only that row. Date and the
                                                        // address fields appear as their ToString output,
                                                        // each between its label text and the StringTable
                                                        // 10177 text.
                                                        if (MailToConvert.Date.ToString().Length > 0)
                                                        {
                                                            strHTML = strHTML + StringTable.Get(10156) + MailToConvert.Date.ToString() + StringTable.Get(10177);
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    try
                                                    {
                                                        if (MailToConvert.From.ToString().Length > 0)
                                                        {
                                                            strHTML = strHTML + StringTable.Get(10198) + MailToConvert.From.ToString() + StringTable.Get(10177);
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    try
                                                    {
                                                        if (MailToConvert.To.ToString().Length > 0)
                                                        {
                                                            strHTML = strHTML + StringTable.Get(10219) + MailToConvert.To.ToString() + StringTable.Get(10177);
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    try
                                                    {
                                                        // CC and Bcc are tested by count rather than by text
                                                        // length, so an empty list adds no row.
                                                        if (MailToConvert.CC.Count > 0)
                                                        {
                                                            strHTML = strHTML + StringTable.Get(10236) + MailToConvert.CC.ToString() + StringTable.Get(10177);
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    try
                                                    {
                                                        if (MailToConvert.Bcc.Count > 0)
                                                        {
                                                            strHTML = strHTML + StringTable.Get(10253) + MailToConvert.Bcc.ToString() + StringTable.Get(10177);
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    try
                                                    {
                                                        if (MailToConvert.Subject.ToString().Length > 0)
                                                        {
                                                            strHTML = strHTML + StringTable.Get(10272) + MailToConvert.Subject.ToString() + StringTable.Get(10177);
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    // The attachment row is added only when at least one
                                                    // named attachment was found.
                                                    if (strAttachments.Length > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10299) + strAttachments.ToString() + StringTable.Get(10177);
                                                    }
                                                    strHTML = strHTML + StringTable.Get(10332);
                                                    // The rendered bytes are decoded as UTF-8, and the
                                                    // whole page is encoded as UTF-8 again and written
                                                    // over the HTML file at the final path.
                                                    strHTML = strHTML + Encoding.UTF8.GetString(mailBytes);
                                                    strHTML = strHTML + StringTable.Get(10337);
                                                    File.WriteAllBytes(strhtmlFile, Encoding.UTF8.GetBytes(strHTML));
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                        else if (iSavingType == 2)
                                        {
                                            // Type 2 writes one EML file per message, using the
                                            // MSG branch's naming and probe with the StringTable
                                            // 10366 text as the suffix.
                                            string strFileName = string.Empty;
                                            string path = string.Empty;
                                            strFileName = this.getOutLookMessageName(MailObject, MailCount);
                                            path = folderPath + @"\" + strFileName + StringTable.Get(10366);
                                            if (File.Exists(path))
                                            {
                                                path = string.Empty;
                                                path = string.Concat(folderPath, @"\", strFileName, "_", MailCount.ToString(), StringTable.Get(10366));
                                            }
                                            try
                                            {
                                                using (FileStream testStream = File.Create(path))
                                                {
                                                    File.Create(path).Close();
                                                }
                                            }
                                            catch
                                            {
                                            }
                                            if (File.Exists(path))
                                            {
                                                File.Delete(path);
                                            }
                                            else
                                            {
                                                // The fallback is chosen before the iEmailFileFormat
                                                // 4 suffix is added, so that suffix goes onto
                                                // whichever name was picked.
                                                path = folderPath + @"\" + MailCount.ToString() + StringTable.Get(10366);
                                            }
                                            // With iEmailFileFormat 4, the StringTable 10375 text
                                            // is appended after the probe, so the probed name and
                                            // the saved name differ by that text.
                                            if (this.iEmailFileFormat == 4)
                                            {
                                                path = path + StringTable.Get(10375);
                                            }
                                            MailObject.Save(path, SaveOptions.DefaultEml);
                                        }
                                        else if (iSavingType == 4)
                                        {
                                            // Type 4 appends every message of the folder to the
                                            // single writer opened before the page loop.
                                            MboxFile.WriteMessage(MailObject);
                                        }
                                        else if (iSavingType == 5)
                                        {
                                            // Type 5 produces a PDF. The message goes through a
                                            // temporary MSG file to a temporary HTML page, which
                                            // is wrapped like the HTML output and converted with
                                            // HtmlToPdfConverter. The attachments are then
                                            // embedded into the PDF with iTextSharp.
                                            string strTempMsgFile = folderPath + StringTable.Get(9947) + MailCount.ToString() + StringTable.Get(9929);
                                            MailObject.Save(strTempMsgFile, SaveOptions.DefaultMsgUnicode);
                                            try
                                            {
                                                MailMessage MailToConvert = MailMessage.Load(strTempMsgFile);
                                                // The temporary HTML name follows the temporary MSG
                                                // pattern with the 9956 text. It lives until the end
                                                // of this branch and is deleted there.
                                                string strTempHtmlFile = folderPath + StringTable.Get(9947) + MailCount.ToString() + StringTable.Get(9956);
                                                MailToConvert.Save(strTempHtmlFile, SaveOptions.DefaultHtml);
                                                if (File.Exists(strTempMsgFile))
                                                {
                                                    File.Delete(strTempMsgFile);
                                                }
                                                byte[] mailBytes = File.ReadAllBytes(strTempHtmlFile);
                                                // sentMessage is used twice: for the attachment
                                                // names in the header, and later for the files
                                                // embedded in the PDF.
                                                MapiMessage sentMessage = MapiMessage.FromMailMessage(MailToConvert);
                                                string strAttachments = string.Empty;
                                                // Uses the same name preference and "name; " list as
                                                // the HTML output. Nothing is saved at this point;
                                                // the files are embedded later.
                                                IEnumerator<MapiAttachment> enumerator3 = sentMessage.Attachments.GetEnumerator();
                                                try
                                                {
                                                    while (enumerator3.MoveNext())
                                                    {
                                                        MapiAttachment item = enumerator3.Current;
                                                        string name = string.Empty;
                                                        if (item.LongFileName != null)
                                                        {
                                                            name = item.LongFileName;
                                                        }
                                                        else if (item.DisplayName != null)
                                                        {
                                                            name = item.DisplayName;
                                                        }
                                                        else if (item.FileName != null)
                                                        {
                                                            name = item.FileName;
                                                        }
                                                        if (name.Length > 0)
                                                        {
                                                            strAttachments = strAttachments + name;
                                                            strAttachments = strAttachments + "; ";
                                                        }
                                                    }
                                                }
                                                finally
                                                {
                                                    if (enumerator3 != null)
                                                    {
                                                        enumerator3.Dispose();
                                                    }
                                                }
                                                string strHTML = string.Empty;
                                                string strPageHead = string.Empty;
                                                try
                                                {
                                                    strPageHead = StringTable.Get(9970);
                                                }
                                                catch
                                                {
                                                }
                                                // The wrapper is built exactly as in the HTML
                                                // output, and the attachment row again sits outside
                                                // any try.
                                                strHTML = StringTable.Get(9981) + strPageHead + StringTable.Get(10125);
                                                try
                                                {
                                                    if (MailToConvert.Date.ToString().Length > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10156) + MailToConvert.Date.ToString() + StringTable.Get(10177);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    if (MailToConvert.From.ToString().Length > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10198) + MailToConvert.From.ToString() + StringTable.Get(10177);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    if (MailToConvert.To.ToString().Length > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10219) + MailToConvert.To.ToString() + StringTable.Get(10177);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    if (MailToConvert.CC.Count > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10236) + MailToConvert.CC.ToString() + StringTable.Get(10177);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    if (MailToConvert.Bcc.Count > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10253) + MailToConvert.Bcc.ToString() + StringTable.Get(10177);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    if (MailToConvert.Subject.ToString().Length > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10272) + MailToConvert.Subject.ToString() + StringTable.Get(10177);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                if (strAttachments.Length > 0)
                                                {
                                                    strHTML = strHTML + StringTable.Get(10299) + strAttachments.ToString() + StringTable.Get(10177);
                                                }
                                                strHTML = strHTML + StringTable.Get(10332);
                                                strHTML = strHTML + Encoding.UTF8.GetString(mailBytes);
                                                strHTML = strHTML + StringTable.Get(10337);
                                                // The wrapped page replaces the temporary HTML file,
                                                // which is the converter's input.
                                                File.WriteAllBytes(strTempHtmlFile, Encoding.UTF8.GetBytes(strHTML));
                                                string strFileName = string.Empty;
                                                string path = string.Empty;
                                                // Naming uses MailToConvert here, the reloaded copy,
                                                // with the StringTable 10378 text as the suffix.
                                                strFileName = this.getOutLookMessageName(MailToConvert, MailCount);
                                                path = folderPath + @"\" + strFileName + StringTable.Get(10378);
                                                if (File.Exists(path))
                                                {
                                                    path = string.Empty;
                                                    path = string.Concat(folderPath, @"\", strFileName, "_", MailCount.ToString(), StringTable.Get(10378));
                                                }
                                                try
                                                {
                                                    using (FileStream testStream = File.Create(path))
                                                    {
                                                        File.Create(path).Close();
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                if (File.Exists(path))
                                                {
                                                    File.Delete(path);
                                                }
                                                else
                                                {
                                                    // The fallback keeps the same suffix. Without
                                                    // attachments, this is also the file the converter
                                                    // writes.
                                                    path = folderPath + @"\" + MailCount.ToString() + StringTable.Get(10378);
                                                }
                                                // Without attachments, the converter writes straight
                                                // to the final path. With attachments, it writes to
                                                // a fixed-name file in folderPath, and only the
                                                // stamped copy reaches the final path. That fixed
                                                // name is written again for every message that has
                                                // attachments.
                                                string renderedPdfFile = path;
                                                if (sentMessage.Attachments.Count > 0)
                                                {
                                                    renderedPdfFile = folderPath + @"\" + StringTable.Get(10387) + StringTable.Get(10378);
                                                }
                                                // One converter object serves both the first attempt
                                                // and the retry below.
                                                HtmlToPdfConverter pdfConverter = new HtmlToPdfConverter();
                                                try
                                                {
                                                    // A failed conversion is swallowed here and detected
                                                    // by the file check that follows.
                                                    pdfConverter.GeneratePdfFromFile(strTempHtmlFile, null, renderedPdfFile);
                                                }
                                                catch
                                                {
                                                }
                                                // The retry copies the HTML to a fixed name in the
                                                // temporary directory, converts it there, and copies
                                                // the PDF back over renderedPdfFile. If this retry
                                                // throws, the outer catch skips the rest of the
                                                // branch and this message's temporary HTML file
                                                // stays.
                                                if (!File.Exists(renderedPdfFile))
                                                {
                                                    string tempHtmlFile = Path.GetTempPath();
                                                    string tempPdfFile = Path.GetTempPath();
                                                    // Both retry files use the fixed StringTable 10387
                                                    // name in the temporary directory, so each retry
                                                    // overwrites the files of the previous one.
                                                    tempPdfFile = tempPdfFile + StringTable.Get(10387) + StringTable.Get(10378);
                                                    tempHtmlFile = tempHtmlFile + StringTable.Get(10387) + StringTable.Get(9956);
                                                    if (File.Exists(strTempHtmlFile))
                                                    {
                                                        // The copy overwrites, so files left by an earlier
                                                        // message do not block it.
                                                        File.Copy(strTempHtmlFile, tempHtmlFile, true);
                                                    }
                                                    pdfConverter.GeneratePdfFromFile(tempHtmlFile, null, tempPdfFile);
                                                    if (File.Exists(tempPdfFile))
                                                    {
                                                        // The copy back overwrites renderedPdfFile. If no
                                                        // PDF came out, renderedPdfFile stays missing and
                                                        // PdfReader below throws.
                                                        File.Copy(tempPdfFile, renderedPdfFile, true);
                                                    }
                                                    // Both temporary-directory files are removed after
                                                    // the retry, whether or not a PDF was produced.
                                                    File.Delete(tempHtmlFile);
                                                    File.Delete(tempPdfFile);
                                                }
                                                // The stamped output goes to a second fixed-name
                                                // file in folderPath. PdfStamper copies the rendered
                                                // PDF into it and adds the embedded files.
                                                string strAttachmentFilePath = folderPath + @"\" + StringTable.Get(10396) + StringTable.Get(10378);
                                                // PdfReader throws if no PDF was produced. The outer
                                                // catch then skips the rest of the branch.
                                                iTextSharp.text.pdf.PdfReader objPDFReader = new PdfReader(renderedPdfFile);
                                                // The output stream uses FileMode.Create, which
                                                // replaces the stamped file left by a previous
                                                // message.
                                                FileStream stream = new FileStream(strAttachmentFilePath, FileMode.Create);
                                                PdfStamper stamper = new PdfStamper(objPDFReader, stream);
                                                PdfWriter writer = stamper.Writer;
                                                // For each attachment: the name is sanitized, the
                                                // file is saved to folderPath, and then embedded
                                                // with its full path passed as the file to read, its
                                                // display name and the attachment description. The
                                                // saved copy is then deleted. Each attachment has
                                                // its own try, so one failing file does not stop the
                                                // others.
                                                IEnumerator<MapiAttachment> enumerator5 = sentMessage.Attachments.GetEnumerator();
                                                try
                                                {
                                                    while (enumerator5.MoveNext())
                                                    {
                                                        MapiAttachment item = enumerator5.Current;
                                                        string name = string.Empty;
                                                        if (item.LongFileName != null)
                                                        {
                                                            name = item.LongFileName;
                                                        }
                                                        else if (item.DisplayName != null)
                                                        {
                                                            name = item.DisplayName;
                                                        }
                                                        else if (item.FileName != null)
                                                        {
                                                            name = item.FileName;
                                                        }
                                                        try
                                                        {
                                                            // name is never null here, because it starts empty
                                                            // and only takes non-null values. An empty name
                                                            // gives a save path ending in a backslash; the save
                                                            // throws, and that attachment is skipped.
                                                            if (name != null)
                                                            {
                                                                name = AttachmentFileName(name);
                                                                item.Save(folderPath + @"\" + name);
                                                                string attchmentFilePath = folderPath + @"\" + name;
                                                                PdfFileSpecification fileAttachment = PdfFileSpecification.FileEmbedded(writer, attchmentFilePath, attchmentFilePath, null);
                                                                writer.AddFileAttachment(attchmentFilePath, fileAttachment);
                                                                // The saved copy is removed right after embedding.
                                                                // If embedding throws, the catch skips this step and
                                                                // the file stays in folderPath.
                                                                if (File.Exists(attchmentFilePath))
                                                                {
                                                                    File.Delete(attchmentFilePath);
                                                                }
                                                            }
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                }
                                                finally
                                                {
                                                    if (enumerator5 != null)
                                                    {
                                                        enumerator5.Dispose();
                                                    }
                                                }
                                                // Closing the stamper writes the stamped file. It
                                                // must come before the copy below, which reads that
                                                // file.
                                                stamper.Close();
                                                // With attachments, the rendered file is deleted and
                                                // the stamped one is copied to the final path. The
                                                // copy does not overwrite, and it succeeds because
                                                // the probe deleted the file at path. Without
                                                // attachments, the stamped file is discarded and
                                                // renderedPdfFile, which is path itself, remains as
                                                // the result.
                                                if (File.Exists(strAttachmentFilePath) && (sentMessage.Attachments.Count > 0))
                                                {
                                                    if (File.Exists(renderedPdfFile))
                                                    {
                                                        File.Delete(renderedPdfFile);
                                                    }
                                                    File.Copy(strAttachmentFilePath, path);
                                                    File.Delete(strAttachmentFilePath);
                                                }
                                                else if (File.Exists(strAttachmentFilePath))
                                                {
                                                    File.Delete(strAttachmentFilePath);
                                                }
                                                // The temporary HTML file is removed last, after
                                                // both conversion attempts.
                                                if (File.Exists(strTempHtmlFile))
                                                {
                                                    File.Delete(strTempHtmlFile);
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        else if (iSavingType == 6)
                                        {
                                            // Type 6 also produces a PDF, but it prints the
                                            // message with MailPrinter after putting the wrapped
                                            // page into its HtmlBody. Attachments are saved as
                                            // separate files instead of being embedded.
                                            string strTempEmlFile = folderPath + StringTable.Get(9947) + MailCount.ToString() + StringTable.Get(10366);
                                            // Here the temporary form is EML, not MSG as in types
                                            // 3 and 5. The temporary name uses the 10366 text.
                                            MailObject.Save(strTempEmlFile, SaveOptions.DefaultEml);
                                            try
                                            {
                                                MailMessage MailToConvert = MailMessage.Load(strTempEmlFile);
                                                string strTempHtmlFile = folderPath + StringTable.Get(9947) + MailCount.ToString() + StringTable.Get(9956);
                                                MailToConvert.Save(strTempHtmlFile, SaveOptions.DefaultHtml);
                                                if (File.Exists(strTempEmlFile))
                                                {
                                                    File.Delete(strTempEmlFile);
                                                }
                                                byte[] mailBytes = File.ReadAllBytes(strTempHtmlFile);
                                                MapiMessage sentMessage = MapiMessage.FromMailMessage(MailToConvert);
                                                string strAttachments = string.Empty;
                                                // Unlike type 5, the attachments are written out as
                                                // files, and the header lists them by the names they
                                                // were saved under.
                                                IEnumerator<MapiAttachment> enumerator6 = sentMessage.Attachments.GetEnumerator();
                                                try
                                                {
                                                    while (enumerator6.MoveNext())
                                                    {
                                                        MapiAttachment item = enumerator6.Current;
                                                        string name = string.Empty;
                                                        if (item.LongFileName != null)
                                                        {
                                                            name = item.LongFileName;
                                                        }
                                                        else if (item.DisplayName != null)
                                                        {
                                                            name = item.DisplayName;
                                                        }
                                                        else if (item.FileName != null)
                                                        {
                                                            name = item.FileName;
                                                        }
                                                        // Attachments are saved to a directory whose path is
                                                        // folderPath followed by a fixed suffix. It is
                                                        // created on the first attachment. A clash adds
                                                        // MailCount and "_" in front of the name: with
                                                        // MailCount 12, an existing "report.pdf" leads to
                                                        // "12_report.pdf". The list shows the name actually
                                                        // saved. An attachment without a name is not saved.
                                                        string attachmentDirPath = folderPath + StringTable.Get(10407);
                                                        // Only folderPath decides the attachment directory,
                                                        // so all messages of a folder share it. The
                                                        // existence check runs once per attachment.
                                                        if (!Directory.Exists(attachmentDirPath))
                                                        {
                                                            Directory.CreateDirectory(attachmentDirPath);
                                                        }
                                                        // The name is sanitized before the clash check, so
                                                        // the check and the save use the same name.
                                                        name = AttachmentFileName(name);
                                                        string attachmentFilePath = attachmentDirPath + @"\" + name;
                                                        if (File.Exists(attachmentFilePath))
                                                        {
                                                            name = MailCount.ToString() + "_" + name;
                                                            attachmentFilePath = attachmentDirPath + @"\" + name;
                                                        }
                                                        if (name.Length > 0)
                                                        {
                                                            item.Save(attachmentFilePath);
                                                            strAttachments = strAttachments + name;
                                                            strAttachments = strAttachments + "; ";
                                                        }
                                                    }
                                                }
                                                finally
                                                {
                                                    if (enumerator6 != null)
                                                    {
                                                        enumerator6.Dispose();
                                                    }
                                                }
                                                string strHTML = string.Empty;
                                                string strPageHead = string.Empty;
                                                try
                                                {
                                                    strPageHead = StringTable.Get(9970);
                                                }
                                                catch
                                                {
                                                }
                                                strHTML = StringTable.Get(9981) + strPageHead + StringTable.Get(10125);
                                                try
                                                {
                                                    if (MailToConvert.Date.ToString().Length > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10156) + MailToConvert.Date.ToString() + StringTable.Get(10177);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    if (MailToConvert.From.ToString().Length > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10198) + MailToConvert.From.ToString() + StringTable.Get(10177);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    if (MailToConvert.To.ToString().Length > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10219) + MailToConvert.To.ToString() + StringTable.Get(10177);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    if (MailToConvert.CC.Count > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10236) + MailToConvert.CC.ToString() + StringTable.Get(10177);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    if (MailToConvert.Bcc.Count > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10253) + MailToConvert.Bcc.ToString() + StringTable.Get(10177);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    if (MailToConvert.Subject.ToString().Length > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10272) + MailToConvert.Subject.ToString() + StringTable.Get(10177);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    if (strAttachments.Length > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10299) + strAttachments.ToString() + StringTable.Get(10177);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                strHTML = strHTML + StringTable.Get(10332);
                                                strHTML = strHTML + Encoding.UTF8.GetString(mailBytes);
                                                strHTML = strHTML + StringTable.Get(10337);
                                                // Setting HtmlBody is what carries the header table
                                                // into the PDF, because MailPrinter prints the
                                                // message object and not the file.
                                                MailToConvert.HtmlBody = strHTML;
                                                File.WriteAllBytes(strTempHtmlFile, Encoding.UTF8.GetBytes(strHTML));
                                                string strFileName = string.Empty;
                                                string path = string.Empty;
                                                strFileName = this.getOutLookMessageName(MailToConvert, MailCount);
                                                // The name is probed with the StringTable 10430
                                                // text. The fallback for an unusable base name ends
                                                // in the 10378 text instead.
                                                path = folderPath + @"\" + strFileName + StringTable.Get(10430);
                                                if (File.Exists(path))
                                                {
                                                    path = string.Empty;
                                                    path = string.Concat(folderPath, @"\", strFileName, "_", MailCount.ToString(), StringTable.Get(10430));
                                                }
                                                try
                                                {
                                                    using (FileStream testStream = File.Create(path))
                                                    {
                                                        File.Create(path).Close();
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                if (File.Exists(path))
                                                {
                                                    File.Delete(path);
                                                }
                                                else
                                                {
                                                    path = folderPath + @"\" + MailCount.ToString() + StringTable.Get(10378);
                                                }
                                                // FormattingFlags is set to None before Print, and
                                                // the PDF is written to the probed path.
                                                Aspose.Email.Printing.MailPrinter printer = new Aspose.Email.Printing.MailPrinter();
                                                printer.FormattingFlags = MessageFormattingFlags.None;
                                                // Print renders MailToConvert, whose HtmlBody now
                                                // holds the wrapped page.
                                                printer.Print(MailToConvert, path, PrintFormat.PDF);
                                                if (File.Exists(strTempHtmlFile))
                                                {
                                                    // The temporary HTML file is deleted after printing.
                                                    // An exception before this point leaves it in place.
                                                    File.Delete(strTempHtmlFile);
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        else if (iSavingType == 7)
                                        {
                                            // Type 7 follows the type 6 steps up to the wrapped
                                            // page. It then converts the temporary HTML file with
                                            // objUseOffice using HTML_to_DOC. Attachments go into
                                            // the shared attachment directory as in type 6.
                                            string strTempEmlFile = folderPath + StringTable.Get(9947) + MailCount.ToString() + StringTable.Get(10366);
                                            MailObject.Save(strTempEmlFile, SaveOptions.DefaultEml);
                                            try
                                            {
                                                MailMessage MailToConvert = MailMessage.Load(strTempEmlFile);
                                                string strTempHtmlFile = folderPath + StringTable.Get(9947) + MailCount.ToString() + StringTable.Get(9956);
                                                MailToConvert.Save(strTempHtmlFile, SaveOptions.DefaultHtml);
                                                if (File.Exists(strTempEmlFile))
                                                {
                                                    File.Delete(strTempEmlFile);
                                                }
                                                byte[] mailBytes = File.ReadAllBytes(strTempHtmlFile);
                                                MapiMessage sentMessage = MapiMessage.FromMailMessage(MailToConvert);
                                                string strAttachments = string.Empty;
                                                // Attachment handling matches type 6: sanitized
                                                // names, the shared attachment directory, and a
                                                // MailCount prefix on a clash.
                                                IEnumerator<MapiAttachment> enumerator8 = sentMessage.Attachments.GetEnumerator();
                                                try
                                                {
                                                    while (enumerator8.MoveNext())
                                                    {
                                                        MapiAttachment item = enumerator8.Current;
                                                        string name = string.Empty;
                                                        if (item.LongFileName != null)
                                                        {
                                                            name = item.LongFileName;
                                                        }
                                                        else if (item.DisplayName != null)
                                                        {
                                                            name = item.DisplayName;
                                                        }
                                                        else if (item.FileName != null)
                                                        {
                                                            name = item.FileName;
                                                        }
                                                        string attachmentDirPath = folderPath + StringTable.Get(10407);
                                                        if (!Directory.Exists(attachmentDirPath))
                                                        {
                                                            Directory.CreateDirectory(attachmentDirPath);
                                                        }
                                                        name = AttachmentFileName(name);
                                                        string attachmentFilePath = attachmentDirPath + @"\" + name;
                                                        if (File.Exists(attachmentFilePath))
                                                        {
                                                            name = MailCount.ToString() + "_" + name;
                                                            attachmentFilePath = attachmentDirPath + @"\" + name;
                                                        }
                                                        if (name.Length > 0)
                                                        {
                                                            item.Save(attachmentFilePath);
                                                            strAttachments = strAttachments + name;
                                                            strAttachments = strAttachments + "; ";
                                                        }
                                                    }
                                                }
                                                finally
                                                {
                                                    if (enumerator8 != null)
                                                    {
                                                        enumerator8.Dispose();
                                                    }
                                                }
                                                string strHTML = string.Empty;
                                                string strPageHead = string.Empty;
                                                try
                                                {
                                                    strPageHead = StringTable.Get(9970);
                                                }
                                                catch
                                                {
                                                }
                                                strHTML = StringTable.Get(9981) + strPageHead + StringTable.Get(10125);
                                                try
                                                {
                                                    if (MailToConvert.Date.ToString().Length > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10156) + MailToConvert.Date.ToString() + StringTable.Get(10177);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    if (MailToConvert.From.ToString().Length > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10198) + MailToConvert.From.ToString() + StringTable.Get(10177);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    if (MailToConvert.To.ToString().Length > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10219) + MailToConvert.To.ToString() + StringTable.Get(10177);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    if (MailToConvert.CC.Count > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10236) + MailToConvert.CC.ToString() + StringTable.Get(10177);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    if (MailToConvert.Bcc.Count > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10253) + MailToConvert.Bcc.ToString() + StringTable.Get(10177);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    if (MailToConvert.Subject.ToString().Length > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10272) + MailToConvert.Subject.ToString() + StringTable.Get(10177);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    if (strAttachments.Length > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10299) + strAttachments.ToString() + StringTable.Get(10177);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                strHTML = strHTML + StringTable.Get(10332);
                                                strHTML = strHTML + Encoding.UTF8.GetString(mailBytes);
                                                strHTML = strHTML + StringTable.Get(10337);
                                                // HtmlBody is set as in type 6, but the conversion
                                                // below reads the HTML file. The file written next
                                                // is therefore what gets converted.
                                                MailToConvert.HtmlBody = strHTML;
                                                File.WriteAllBytes(strTempHtmlFile, Encoding.UTF8.GetBytes(strHTML));
                                                string strFileName = string.Empty;
                                                string path = string.Empty;
                                                strFileName = this.getOutLookMessageName(MailToConvert, MailCount);
                                                // The name is probed with the StringTable 10439
                                                // text.
                                                path = folderPath + @"\" + strFileName + StringTable.Get(10439);
                                                if (File.Exists(path))
                                                {
                                                    path = string.Empty;
                                                    path = string.Concat(folderPath, @"\", strFileName, "_", MailCount.ToString(), StringTable.Get(10439));
                                                }
                                                try
                                                {
                                                    using (FileStream testStream = File.Create(path))
                                                    {
                                                        File.Create(path).Close();
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                if (File.Exists(path))
                                                {
                                                    File.Delete(path);
                                                }
                                                else
                                                {
                                                    // The fallback keeps the 10439 suffix, so the
                                                    // converter's target ends with it in either case.
                                                    path = folderPath + @"\" + MailCount.ToString() + StringTable.Get(10439);
                                                }
                                                // ConvertFile reads the wrapped page from the
                                                // temporary HTML file. That file must be written
                                                // before this call and deleted only after it.
                                                objUseOffice.ConvertFile(strTempHtmlFile, path, UseOffice.eDirection.HTML_to_DOC);
                                                if (File.Exists(strTempHtmlFile))
                                                {
                                                    // The temporary HTML file is removed after
                                                    // ConvertFile returns. A throw leaves it beside the
                                                    // output.
                                                    File.Delete(strTempHtmlFile);
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        else if (iSavingType == 8)
                                        {
                                            // Type 8 is the same as type 7, except that the
                                            // conversion is HTML_to_TEXT and the suffix is the
                                            // StringTable 10448 text.
                                            string strTempEmlFile = folderPath + StringTable.Get(9947) + MailCount.ToString() + StringTable.Get(10366);
                                            MailObject.Save(strTempEmlFile, SaveOptions.DefaultEml);
                                            try
                                            {
                                                MailMessage MailToConvert = MailMessage.Load(strTempEmlFile);
                                                string strTempHtmlFile = folderPath + StringTable.Get(9947) + MailCount.ToString() + StringTable.Get(9956);
                                                MailToConvert.Save(strTempHtmlFile, SaveOptions.DefaultHtml);
                                                if (File.Exists(strTempEmlFile))
                                                {
                                                    File.Delete(strTempEmlFile);
                                                }
                                                byte[] mailBytes = File.ReadAllBytes(strTempHtmlFile);
                                                MapiMessage sentMessage = MapiMessage.FromMailMessage(MailToConvert);
                                                string strAttachments = string.Empty;
                                                // Attachments are saved even though the output is
                                                // text, and the header row lists them by their saved
                                                // names.
                                                IEnumerator<MapiAttachment> enumerator10 = sentMessage.Attachments.GetEnumerator();
                                                try
                                                {
                                                    while (enumerator10.MoveNext())
                                                    {
                                                        MapiAttachment item = enumerator10.Current;
                                                        string name = string.Empty;
                                                        if (item.LongFileName != null)
                                                        {
                                                            name = item.LongFileName;
                                                        }
                                                        else if (item.DisplayName != null)
                                                        {
                                                            name = item.DisplayName;
                                                        }
                                                        else if (item.FileName != null)
                                                        {
                                                            name = item.FileName;
                                                        }
                                                        string attachmentDirPath = folderPath + StringTable.Get(10407);
                                                        if (!Directory.Exists(attachmentDirPath))
                                                        {
                                                            Directory.CreateDirectory(attachmentDirPath);
                                                        }
                                                        name = AttachmentFileName(name);
                                                        string attachmentFilePath = attachmentDirPath + @"\" + name;
                                                        if (File.Exists(attachmentFilePath))
                                                        {
                                                            name = MailCount.ToString() + "_" + name;
                                                            attachmentFilePath = attachmentDirPath + @"\" + name;
                                                        }
                                                        if (name.Length > 0)
                                                        {
                                                            item.Save(attachmentFilePath);
                                                            strAttachments = strAttachments + name;
                                                            strAttachments = strAttachments + "; ";
                                                        }
                                                    }
                                                }
                                                finally
                                                {
                                                    if (enumerator10 != null)
                                                    {
                                                        enumerator10.Dispose();
                                                    }
                                                }
                                                string strHTML = string.Empty;
                                                string strPageHead = string.Empty;
                                                try
                                                {
                                                    strPageHead = StringTable.Get(9970);
                                                }
                                                catch
                                                {
                                                }
                                                strHTML = StringTable.Get(9981) + strPageHead + StringTable.Get(10125);
                                                try
                                                {
                                                    if (MailToConvert.Date.ToString().Length > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10156) + MailToConvert.Date.ToString() + StringTable.Get(10177);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    if (MailToConvert.From.ToString().Length > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10198) + MailToConvert.From.ToString() + StringTable.Get(10177);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    if (MailToConvert.To.ToString().Length > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10219) + MailToConvert.To.ToString() + StringTable.Get(10177);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    if (MailToConvert.CC.Count > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10236) + MailToConvert.CC.ToString() + StringTable.Get(10177);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    if (MailToConvert.Bcc.Count > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10253) + MailToConvert.Bcc.ToString() + StringTable.Get(10177);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    if (MailToConvert.Subject.ToString().Length > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10272) + MailToConvert.Subject.ToString() + StringTable.Get(10177);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    if (strAttachments.Length > 0)
                                                    {
                                                        strHTML = strHTML + StringTable.Get(10299) + strAttachments.ToString() + StringTable.Get(10177);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                strHTML = strHTML + StringTable.Get(10332);
                                                strHTML = strHTML + Encoding.UTF8.GetString(mailBytes);
                                                strHTML = strHTML + StringTable.Get(10337);
                                                // HtmlBody is set on the message as in types 6 and
                                                // 7, but only the HTML file is converted here.
                                                MailToConvert.HtmlBody = strHTML;
                                                File.WriteAllBytes(strTempHtmlFile, Encoding.UTF8.GetBytes(strHTML));
                                                string strFileName = string.Empty;
                                                string path = string.Empty;
                                                strFileName = this.getOutLookMessageName(MailToConvert, MailCount);
                                                path = folderPath + @"\" + strFileName + StringTable.Get(10448);
                                                if (File.Exists(path))
                                                {
                                                    path = string.Empty;
                                                    path = string.Concat(folderPath, @"\", strFileName, "_", MailCount.ToString(), StringTable.Get(10448));
                                                }
                                                try
                                                {
                                                    using (FileStream testStream = File.Create(path))
                                                    {
                                                        File.Create(path).Close();
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                if (File.Exists(path))
                                                {
                                                    File.Delete(path);
                                                }
                                                else
                                                {
                                                    path = folderPath + @"\" + MailCount.ToString() + StringTable.Get(10448);
                                                }
                                                // ConvertFile writes the wrapped page, header rows
                                                // included, to the probed path using HTML_to_TEXT.
                                                objUseOffice.ConvertFile(strTempHtmlFile, path, UseOffice.eDirection.HTML_to_TEXT);
                                                if (File.Exists(strTempHtmlFile))
                                                {
                                                    File.Delete(strTempHtmlFile);
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        else if (iSavingType == 9)
                                        {
                                            // Type 9 writes EML files the way type 2 does, without
                                            // the iEmailFileFormat 4 suffix. It then sets each
                                            // file's last-write time to the message's Date.
                                            string strFileName = string.Empty;
                                            string path = string.Empty;
                                            strFileName = this.getOutLookMessageName(MailObject, MailCount);
                                            path = folderPath + @"\" + strFileName + StringTable.Get(10366);
                                            if (File.Exists(path))
                                            {
                                                path = string.Empty;
                                                path = string.Concat(folderPath, @"\", strFileName, "_", MailCount.ToString(), StringTable.Get(10366));
                                            }
                                            try
                                            {
                                                using (FileStream testStream = File.Create(path))
                                                {
                                                    File.Create(path).Close();
                                                }
                                            }
                                            catch
                                            {
                                            }
                                            if (File.Exists(path))
                                            {
                                                File.Delete(path);
                                            }
                                            else
                                            {
                                                path = folderPath + @"\" + MailCount.ToString() + StringTable.Get(10366);
                                            }
                                            MailObject.Save(path, SaveOptions.DefaultEml);
                                            DateTime sentDate = MailObject.Date;
                                            // Setting the time must follow the save, because
                                            // writing the file sets its time to the moment of
                                            // writing.
                                            File.SetLastWriteTime(path, sentDate);
                                        }
                                        else if (iSavingType == 11)
                                        {
                                            try
                                            {
                                                // Appends to the folder created during setup. A
                                                // failed append is swallowed and does not reach the
                                                // prompt.
                                                this.Client.AppendMessage(exchangeFolder.Uri, MailObject);
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        // Any exception not caught inside a branch, including a
                                        // failed fetch, lands here and asks the user whether to go
                                        // on.
                                        string messageBoxText = StringTable.Get(10457);
                                        MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                                        if (MessageBox.Show(messageBoxText, this.strMessageBoxCaption, buttons, MessageBoxIcon.Question) == DialogResult.No)
                                        {
                                            // Send2Stop is a field, so the stop also holds for the
                                            // later folders of this call. Their folder setup still
                                            // runs, but each ends before its first message.
                                            this.Send2Stop = true;
                                            break;
                                        }
                                        // Choosing Yes keeps MailCount as it is, and the resume
                                        // step skips that many messages.
                                        blImapError = true;
                                        break;
                                    }
                                }
                            }
                            finally
                            {
                                if (enumerator != null)
                                {
                                    enumerator.Dispose();
                                }
                            }
                            // After an error, the old connection is disposed and a new one is
                            // opened with the same settings. The folder is selected again and the
                            // listing resumes after the failed message.
                            if (blImapError)
                            {
                                try
                                {
                                    // Disposal errors are ignored, because the client is replaced
                                    // either way.
                                    client.Dispose();
                                }
                                catch
                                {
                                }
                                try
                                {
                                    // Same host setting, port 993, credentials and security setting
                                    // as the first connection.
                                    client = new ImapClient(ConfigurationManager.AppSettings["ImapServer"], 993, this.strMailUserName, this.strMailPassword);
                                    client.SecurityOptions = SecurityOptions.Auto;
                                }
                                catch
                                {
                                }
                                try
                                {
                                    // The folder must be selected on the new connection before any
                                    // listing. folderTag is the same name used for the first
                                    // selection.
                                    client.SelectFolder(folderTag);
                                    // Resuming works by position: one message per page, skipping
                                    // MailCount pages. With MailCount 7, seven pages are skipped
                                    // and the eighth message becomes the new collection, so
                                    // messages 1 to 7 are not tried again. After that the normal
                                    // loop moves on by NextPage from this one-message page.
                                    int intPageSize = 1;
                                    int intPagesSkipped = 0;
                                    PageList = client.ListMessagesByPage(intPageSize);
                                    while (true)
                                    {
                                        // blImapError is cleared, and the one-message page taken
                                        // as the new collection, when the skip count reaches
                                        // MailCount, the last page included. If the pages run out
                                        // first, the flag stays set.
                                        if (intPagesSkipped >= MailCount)
                                        {
                                            blImapError = false;
                                            MailCollection = PageList.Items;
                                            break;
                                        }
                                        if (PageList.NextPage == null)
                                        {
                                            break;
                                        }
                                        // Each skipped page holds one message, so intPagesSkipped
                                        // equals the number of messages passed over.
                                        intPagesSkipped++;
                                        PageList = client.ListMessagesByPage(PageList.NextPage);
                                    }
                                    // No message follows the failed one, so the folder is done.
                                    if (blImapError)
                                    {
                                        break;
                                    }
                                    // continue goes back to the stop checks and then enumerates
                                    // the one-message collection.
                                    continue;
                                }
                                catch
                                {
                                    // If reselecting or listing fails, the loop returns to the top
                                    // with the collection it already had, and blImapError is still
                                    // set at that point.
                                    continue;
                                }
                            }
                            // A null NextPage marks the last page and ends the folder. Otherwise
                            // the next entries replace the collection.
                            if (PageList.NextPage == null)
                            {
                                break;
                            }
                            PageList = client.ListMessagesByPage(PageList.NextPage);
                            MailCollection = PageList.Items;
                        }
                        // The mailbox writer is disposed once the folder's pages are done, whether
                        // they ran out or the loop stopped early.
                        if ((iSavingType == 4) && (MboxFile != null))
                        {
                            MboxFile.Dispose();
                        }
                    }
                    catch
                    {
                        // A folder that fails before its last page closes its mailbox file too.
                        if (MboxFile != null)
                        {
                            MboxFile.Dispose();
                        }
                    }
                }
            }
            // The connection left at the end, whether the first one or a rebuilt one, is disposed,
            // and a failure here is ignored.
            try
            {
                client.Dispose();
            }
            catch
            {
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Returns null or empty names unchanged. Every character from Path.GetInvalidFileNameChars
    /// becomes "_", so "a/b:c.txt" turns into "a_b_c.txt" on Windows. Since both path separators
    /// are replaced there, a name cannot add directory levels under the folder it is joined to.
    /// </summary>
    private static string AttachmentFileName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return name;
        }
        // The character set comes from Path.GetInvalidFileNameChars for the running platform. On
        // Windows it includes both slashes, the colon and the control characters.
        foreach (char c in Path.GetInvalidFileNameChars())
        {
            name = name.Replace(c, '_');
        }
        // A name of exactly "." or ".." would point at the folder itself or its parent. Replacing
        // its dots gives "_" or "__", while other dot sequences are kept as they are.
        if (name == "." || name == "..")
        {
            name = name.Replace('.', '_');
        }
        return name;
    }
}
}
