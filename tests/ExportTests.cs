/*
 * Runs each saving option from the wizard's Next button on the seeded "Work" folder, then checks
 * the files that option leaves behind. Each export opens a fresh wizard for the test account and
 * picks the option by its index in the full option list. It writes to a new temporary folder and
 * requires the first message box to report success. File names are the message's layout-0 name
 * followed by a suffix specific to each option. The TAR.GZ test sets a static flag shared by every
 * Tar instance, which is only sound because the assembly turns off parallel tests.
 */
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Aspose.Email.Mail;
using Chilkat;
using Xunit;

namespace QuadeRio.Tests
{
    /// <summary>
    /// Each saving option run from Next on the seeded "Work" folder, whose one message has an attachment.
    /// </summary>
    public class ExportTests
    {
        /// <summary>
        /// Layout-0 name of the seeded message "Quarterly report" dated 4 March 2026. The subject
        /// is followed by " _day _month _year", so the test expects it to match that message's
        /// date.
        /// </summary>
        private const string Name = "Quarterly report _4 _3 _2026";

        /// <summary>
        /// Exports into a new empty temporary folder and returns it, so callers can append
        /// "/Work/..." to reach the files.
        /// </summary>
        private static string Export(int option, bool blProfessionalEd = true)
        {
            return Export(option, blProfessionalEd, Ui.NewFolder());
        }

        /// <summary>
        /// First() throws if no box was shown, so a silent export fails here as well. The wizard is
        /// disposed before the caller reads the files.
        /// </summary>
        private static string Export(int option, bool blProfessionalEd, string destination)
        {
            using (frmMainControl wizard = Ui.Wizard(false, blProfessionalEd))
            {
                Assert.Contains("Your Mailbox has been successfully exported", Ui.Export(wizard, option, destination, "Work").First());
            }
            return destination;
        }

        private static string Text(string path)
        {
            return File.ReadAllText(path);
        }

        /// <summary>
        /// Option 0 needs a sign-in first. A random address keeps earlier runs' messages out of the
        /// folder this test reads, and Assert.Single fails if the append happened more than once.
        /// </summary>
        [Fact]
        public void ExchangeOptionAppendsToTheSignedInMailbox()
        {
            using (frmMainControl wizard = Ui.Wizard(false, true))
            {
                string address = System.Guid.NewGuid().ToString("N") + "@example.com";
                Ui.Get<System.Windows.Forms.TextBox>(wizard, "txtEmailAddress").Text = address;
                Ui.Call(wizard, "btnAuth_Click", null, System.EventArgs.Empty);
                Ui.Export(wizard, 0, string.Empty, "Work");
                string[] messages = Directory.GetFiles("/tmp/quaderio-tests/exchange/" + address, "*.eml", SearchOption.AllDirectories);
                Assert.Contains("Quarterly report", Text(Assert.Single(messages)));
            }
        }

        [Fact]
        public void PstOptionWritesTheFolderAndItsMessage()
        {
            // The store is read back as a zip archive, and the test expects exactly a display-name
            // entry, a folder entry and one message.
            string pst = Path.Combine(Ui.NewFolder(), "backup.pst");
            using (frmMainControl wizard = Ui.Wizard(false, true))
            {
                Ui.Export(wizard, 1, pst, "Work");
            }
            using (ZipArchive store = ZipFile.OpenRead(pst))
            {
                Assert.Equal(new[] { ".displayname", "Work/", "Work/1.eml" }, store.Entries.Select(e => e.FullName).OrderBy(n => n));
            }
        }

        /// <summary>
        /// 0xD0 is the first byte of the OLE compound-file signature used by .msg files. The file
        /// is then loaded back to confirm that its subject survived.
        /// </summary>
        [Fact]
        public void MsgOptionWritesAnOutlookMessage()
        {
            string msg = Export(2) + "/Work/" + Name + "[9929]";
            Assert.Equal(0xD0, File.ReadAllBytes(msg)[0]);
            Assert.Equal("Quarterly report", MailMessage.Load(msg).Subject);
        }

        [Fact]
        public void EmlOptionsWriteMimeMessages()
        {
            // Options 3 and 4 share the first suffix, and option 4 adds a second one. Each call
            // exports into its own folder.
            Assert.Equal("Quarterly report", MailMessage.Load(Export(3) + "/Work/" + Name + "[10366]").Subject);
            Assert.True(File.Exists(Export(4) + "/Work/" + Name + "[10366][10375]"));
        }

        [Fact]
        public void MboxOptionWritesMboxrd()
        {
            string destination = Ui.NewFolder();
            using (frmMainControl wizard = Ui.Wizard(false, true))
            {
                Ui.Export(wizard, 5, destination, "Work/Projects");
            }
            // Only the subfolder is ticked, yet its full path is rebuilt under the destination and
            // the file is named after its last part.
            string mbox = Text(destination + "/Work/Projects/Projects[9918]");
            Assert.StartsWith("From dan@example.com Thu Mar 5 08:00:00 2026\n", mbox);
            Assert.Contains("\n>From the plan: step one.", mbox);
        }

        [Fact]
        public void HtmlOptionWritesThePageWithItsHeaderBlock()
        {
            string page = Text(Export(6) + "/Work/" + Name + "[9956]");
            // The header block puts the subject and the attachment names, each followed by "; ",
            // between its labels.
            Assert.Contains("[10272]Quarterly report[10177]", page);
            Assert.Contains("[10299]report.txt; [10177]", page);
            Assert.Contains("The report is attached.", page);
        }

        [Fact]
        public void PdfOptionEmbedsTheAttachment()
        {
            string destination = Export(7);
            // The raw bytes are searched as ASCII, so the attachment name must appear unencoded
            // somewhere in the file.
            string pdf = Encoding.ASCII.GetString(File.ReadAllBytes(destination + "/Work/" + Name + "[10378]"));
            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("report.txt", pdf);
            // Only the PDF is in the folder: the attachment goes inside it, not beside it.
            Assert.Equal(new[] { Name + "[10378]" }, Directory.GetFiles(destination + "/Work").Select(Path.GetFileName));
        }

        [Fact]
        public void MhtmlOptionWritesAWebArchive()
        {
            string page = Text(Export(8) + "/Work/" + Name + "[9938]");
            Assert.Contains("Subject: Quarterly report", page);
            Assert.Contains("The report is attached.", page);
        }

        [Fact]
        public void PrintedPdfOptionPutsTheAttachmentBesideIt()
        {
            // Unlike option 7, the attachment is written to a sibling folder named after the mail
            // folder with a suffix.
            string destination = Export(9);
            Assert.StartsWith("%PDF", Text(destination + "/Work/" + Name + "[10430]"));
            Assert.Equal("Revenue went up.", Text(destination + "/Work[10407]/report.txt").Trim());
        }

        [Fact]
        public void WordOptionsWriteTheDocumentAndItsText()
        {
            // The Word document is checked only for its RTF header, and the text export only for
            // the body line.
            Assert.StartsWith(@"{\rtf1", Text(Export(10) + "/Work/" + Name + "[10439]"));
            Assert.Contains("The report is attached.", Text(Export(11) + "/Work/" + Name + "[10448]"));
        }

        /// <summary>
        /// Index 12 is TAR.GZ in the full list, the option the standard edition offers. Without the
        /// unlock, the files stay in a "_FILES" folder next to the destination.
        /// </summary>
        [Fact]
        public void TarGzOptionOfTheStandardEditionPacksOnlyWhenUnlocked()
        {
            // The archive goes beside the folder after the last backslash, as on Windows.
            string locked = Export(12, false, Ui.NewFolder() + "\\Mail");
            Assert.True(File.Exists(locked + "_FILES\\Work\\" + Name + "[10366]"));
            Assert.False(File.Exists(locked + "_FILES.tar.gz"));
            // The flag is static, so the finally block resets it and later tests see Tar locked
            // again.
            Tar.Unlocked = true;
            try
            {
                string unlocked = Export(12, false, Ui.NewFolder() + "\\Mail");
                // After packing, the loose folder is gone, so only the archive holds the files.
                Assert.False(Directory.Exists(unlocked + "_FILES"));
                // What the archive's name says it is: tar lists it as a gzip tar.
                ProcessStartInfo list = new ProcessStartInfo("tar", "-tzf \"" + unlocked.Replace('\\', '/') + "_FILES.tar.gz\"") { RedirectStandardOutput = true, UseShellExecute = false };
                // The archive's root entry takes the name after the last backslash of the folder
                // path, so entries start with "Mail_FILES/".
                Assert.Contains("Mail_FILES/Work/" + Name + "[10366]\n", Process.Start(list).StandardOutput.ReadToEnd());
            }
            finally
            {
                Tar.Unlocked = false;
            }
        }
    }
}
