/*
 * Sets the rules the exports depend on: paging, the demo limit, resuming after a failed message,
 * cancel, name layouts, path parsing, PST folder reuse and name clashes. Some tests go through
 * Ui.Export. Others set the wizard's selected paths and tags and call ReadFolderStructure
 * directly, as Next does. Tests that need particular messages reseed their own IMAP folder, which
 * Seed deletes and rebuilds so each run starts from known contents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Aspose.Email.Mail;
using MimeKit;
using Xunit;

namespace QuadeRio.Tests
{
    /// <summary>
    /// The rules that the exports rest on, through ReadFolderStructure and the option handlers.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Lists only file names, sorted and not recursive. Blocking directories made by a test are
        /// therefore never counted.
        /// </summary>
        private static string[] Files(string folder)
        {
            return Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n).ToArray();
        }

        /// <summary>
        /// Runs ReadFolderStructure on these selected paths and IMAP folder tags, as Next fills them.
        /// </summary>
        private static string Read(frmMainControl wizard, int iSavingType, string[] paths, string[] tags)
        {
            return Read(wizard, iSavingType, paths, tags, Ui.NewFolder());
        }

        /// <summary>
        /// The third argument carries a PST folder only in the PST walk test, and file-based
        /// options get null.
        /// </summary>
        private static string Read(frmMainControl wizard, int iSavingType, string[] paths, string[] tags, string destination)
        {
            wizard.ListSelectedPath = paths.ToList();
            wizard.ListSelectedTags = tags.ToList();
            wizard.ReadFolderStructure(iSavingType, null, null, destination, string.Empty, string.Empty);
            return destination;
        }

        [Fact]
        public void MessagesArePagedThirtyAtATimeAndDemoModeStopsAt25()
        {
            // 32 messages are more than one page of 30, so the export must fetch a second page to
            // write them all.
            Ui.Seed("Bulk", Enumerable.Range(1, 32).Select(n => Ui.Mail("Bulk " + n, null)));
            using (frmMainControl wizard = Ui.Wizard(false, false))
            {
                string destination = Ui.NewFolder();
                // The full edition shows only the success box and writes all 32 files.
                Assert.Single(Ui.Export(wizard, 3, destination, "Bulk"));
                Assert.Equal(32, Files(destination + "/Bulk").Length);
            }
            using (frmMainControl wizard = Ui.Wizard(true, false))
            {
                string destination = Ui.NewFolder();
                List<string> boxes = Ui.Export(wizard, 3, destination, "Bulk");
                // Demo mode stops at 25 messages, and its last box is the wizard's demo text.
                Assert.Equal(25, Files(destination + "/Bulk").Length);
                Assert.Equal(Ui.Get<string>(wizard, "DemoMessageText"), boxes.Last());
            }
        }

        [Fact]
        public void AFailedMessageAsksAndTheExportResumesAfterIt()
        {
            Ui.Seed("Resume", new[] { Ui.Mail("First", null), Ui.Mail("Second", null), Ui.Mail("Third", null) });
            // Folders in the way of the first message's name and of its fallback make its save fail.
            string destination = Ui.NewFolder();
            // A folder with the message's name, and one with its fallback name (its position 1
            // plus the suffix), make both attempts to create the file fail.
            Directory.CreateDirectory(destination + "/Resume/First _9 _3 _2026[10366]");
            Directory.CreateDirectory(destination + "/Resume/1[10366]");
            using (frmMainControl wizard = Ui.Wizard(false, true))
            {
                Read(wizard, 2, new[] { "Resume[2979]" }, new[] { "Resume[2979]" }, destination);
                // One box per failed message. The two later messages are still written.
                Assert.Equal(new[] { "[10457]" }, Ui.TakeBoxes());
                Assert.Equal(new[] { "Second _9 _3 _2026[10366]", "Third _9 _3 _2026[10366]" }, Files(destination + "/Resume"));
            }
            // Failures on the last two messages: the export resumes at the last one, then ends the folder.
            destination = Ui.NewFolder();
            foreach (string name in new[] { "Second _9 _3 _2026[10366]", "2[10366]", "Third _9 _3 _2026[10366]", "3[10366]" })
            {
                Directory.CreateDirectory(destination + "/Resume/" + name);
            }
            using (frmMainControl wizard = Ui.Wizard(true, true))
            {
                Read(wizard, 2, new[] { "Resume[2979]" }, new[] { "Resume[2979]" }, destination);
                Assert.Equal(new[] { "[10457]", "[10457]" }, Ui.TakeBoxes());
                // Both failures get a box, and the first message is still saved.
                Assert.Equal(new[] { "First _9 _3 _2026[10366]" }, Files(destination + "/Resume"));
            }
        }

        [Fact]
        public void CancelStopsTheExportBeforeItsMessages()
        {
            using (frmMainControl wizard = Ui.Wizard(false, true))
            {
                // Cancel before the walk: the folder is still created (Files would throw
                // otherwise) but gets no messages.
                Ui.Call(wizard, "btnCancel_Click", null, EventArgs.Empty);
                string destination = Read(wizard, 2, new[] { "Work[2979]" }, new[] { "Work[2979]" });
                Assert.Empty(Files(destination + "/Work"));
            }
        }

        [Fact]
        public void MessageNamesFollowTheChosenLayout()
        {
            MimeMessage mime = Ui.Mail("Hi: <there>", null);
            MailMessage message = new MailMessage(mime);
            using (frmMainControl wizard = Ui.Wizard(true, false))
            {
                Func<int, string> name = layout =>
                {
                    Ui.Set(wizard, "iMessageNameLayout", layout);
                    // The message and the count 7 are passed as its position in the folder.
                    return (string)Ui.Call(wizard, "getOutLookMessageName", message, 7);
                };
                // Layout 0 for "Hi: <there>" on 9 March 2026: the colon and angle brackets become
                // "_", then " _9 _3 _2026" is added.
                Assert.Equal("Hi_ _there_ _9 _3 _2026", name(0));
                Assert.Equal("2026 _3 _9 9 _5 _7 __Ann Lee_ _ann@example.com_ _Hi_ _there_", name(4));
                // Layout 9 gives only the count, and layout 10 an empty name.
                Assert.Equal("2026 _3 _9 _95", name(5));
                Assert.Equal("7", name(9));
                Assert.Equal(string.Empty, name(10));
            }
        }

        [Fact]
        public void SelectedPathsAreCutAtTheMarkerAndTheStatusDropsGroups()
        {
            using (frmMainControl wizard = Ui.Wizard(true, false))
            {
                // The path is cut at the marker, so the folder keeps "Work (3)". The status text
                // drops the bracketed count, leaving "Work " with its space.
                string destination = Read(wizard, 2, new[] { "Work (3)[2979]" }, new[] { "Work[2979]" });
                Assert.Equal("Work ", wizard.ProgressText);
                Assert.Single(Files(destination + "/Work (3)"));

                string longName = new string('x', 50);
                Read(wizard, 2, new[] { longName + "[2979]" }, new[] { "Work[2979]" });
                // A 50-character name is shortened to its first 40 characters after the status
                // prefix.
                Assert.Equal("[9766]" + new string('x', 40), wizard.ProgressText);

                // Without the marker the path is not walked: the messages land in the base folder.
                destination = Read(wizard, 2, new[] { "Work" }, new[] { "Work[2979]" });
                // One file directly in the destination shows that no subfolder was made.
                Assert.Single(Files(destination));
            }
        }

        [Fact]
        public void PstWalkReusesFoldersAndFallsBackToThePredefinedOne()
        {
            using (frmMainControl wizard = Ui.Wizard(true, false))
            {
                string pst = Path.Combine(Ui.NewFolder(), "walk.pst");
                Aspose.Email.Outlook.Pst.PersonalStorage store = Aspose.Email.Outlook.Pst.PersonalStorage.Create(pst, Aspose.Email.Outlook.Pst.FileFormatVersion.Unicode);
                Ui.Set(wizard, "outputPst", store);
                // Backslashes in paths nest folders, and both Archive selections carry the same
                // tag.
                wizard.ListSelectedPath = new List<string> { "Work[2979]", "Work\\Projects[2979]", "A[2146][2979]", "B[2146][2979]" };
                wizard.ListSelectedTags = new List<string> { "Work[2979]", "Work/Projects[2979]", "Archive[2979]", "Archive[2979]" };
                wizard.ReadFolderStructure(0, null, store.RootFolder, string.Empty, string.Empty, string.Empty);
                // The store is disposed before being read as a zip, so its contents are on disk.
                store.Dispose();
                using (ZipArchive archive = ZipFile.OpenRead(pst))
                {
                    string[] entries = archive.Entries.Select(e => e.FullName).OrderBy(n => n).ToArray();
                    // "Work/Projects" goes under the existing Work folder. Both Archive selections
                    // end up in the first one's folder "A[2146]", and no "B" folder is made.
                    Assert.Equal(new[] { "A[2146]/", "A[2146]/1.eml", "A[2146]/2.eml", "Work/", "Work/1.eml", "Work/Projects/", "Work/Projects/1.eml" }, entries);
                }
            }
        }

        [Fact]
        public void ClashingNamesGetTheCountAndUnusableNamesOnlyTheCount()
        {
            Ui.Seed("Clash", new[] { Ui.Mail("Same", "a.txt"), Ui.Mail("Same", "a.txt"), Ui.Mail(new string('y', 300), null) });
            using (frmMainControl wizard = Ui.Wizard(true, true))
            {
                string destination = Read(wizard, 3, new[] { "Clash[2979]" }, new[] { "Clash[2979]" });
                // The second "Same" gets "_2". The 300-character subject can't be used, so only
                // its position 3 is kept.
                Assert.Equal(new[] { "3[9956]", "Same _9 _3 _2026[9956]", "Same _9 _3 _2026_2[9956]" }, Files(destination + "/Clash"));

                destination = Read(wizard, 6, new[] { "Clash[2979]" }, new[] { "Clash[2979]" });
                // Matching attachment names get the count as a prefix, here "2_".
                Assert.Equal(new[] { "2_a.txt", "a.txt" }, Files(destination + "/Clash[10407]"));
            }
        }
    }
}
