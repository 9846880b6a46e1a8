/*
 * Opens the demo wizard for the standard edition. Checks that it shows the account address, lists
 * the seeded folders and offers only the five standard saving options.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace QuadeRio.Tests
{
    public class WizardTests
    {
        [Fact]
        public void WizardOpensWithTheAddressTheFoldersAndTheStandardOptions()
        {
            using (frmMainControl wizard = Ui.Wizard(true, false))
            {
                Assert.Equal(Ui.User, Ui.Get<Label>(wizard, "lblMailBoxName").Text);
                string[] folders = Ui.Get<DataGridView>(wizard, "dgvFolders").Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[1].Value).ToArray();
                // The seeded folders must be among the listed ones, and other server folders may
                // appear too.
                Assert.Subset(folders.ToHashSet(), new[] { "INBOX", "Work", "Work/Projects", "Archive" }.ToHashSet());
                string[] standard = { "Office 365 / Exchange mailbox", "PST", "MSG", "EML", "TAR.GZ of EML files" };
                Assert.Equal(standard, Ui.Get<ComboBox>(wizard, "ddlSavingOption").Items.Cast<string>());
                // A second load keeps the standard options.
                Ui.Call(wizard, "btnLoad_Click", null, System.EventArgs.Empty);
                // Loading again must not add the options a second time.
                Assert.Equal(standard, Ui.Get<ComboBox>(wizard, "ddlSavingOption").Items.Cast<string>());
            }
        }
    }
}
