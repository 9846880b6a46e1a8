/*
 * Drives the PasswordCaption sign-in dialog through its private validate handler and checks its
 * outcome and the boxes it shows. Validation runs while the form keeps working, so tests wait
 * until the user name field is enabled again or the dialog is disposed.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace QuadeRio.Tests
{
    public class SignInTests
    {
        private static PasswordCaption Open(string name, string password)
        {
            // The answerer must run before Show, so boxes shown while loading are closed.
            // TakeBoxes then discards them.
            Ui.AnswerBoxes();
            PasswordCaption dialog = new PasswordCaption();
            dialog.Show();
            Ui.Get<TextBox>(dialog, "txt_UserName").Text = name;
            Ui.Get<TextBox>(dialog, "txt_Password").Text = password;
            Ui.TakeBoxes();
            return dialog;
        }

        [Fact]
        public void SignInFailsOnAWrongPasswordAndSucceedsWithTheDomainAdded()
        {
            PasswordCaption dialog = Open("backup", "wrong");
            Ui.Call(dialog, "DoValidate", null, EventArgs.Empty);
            // After a failure the user name field is enabled again, which marks the end of
            // validation.
            Ui.WaitFor(() => Ui.Get<TextBox>(dialog, "txt_UserName").Enabled);
            Assert.False(dialog.blSuccessAuth);
            Assert.Equal(new[] { "[R414]" }, Ui.TakeBoxes());

            Ui.Get<TextBox>(dialog, "txt_Password").Text = Ui.Password;
            Ui.Call(dialog, "DoValidate", null, EventArgs.Empty);
            // On success the dialog closes itself, and the domain has been added to the bare
            // "backup" name.
            Ui.WaitFor(() => dialog.IsDisposed);
            Assert.True(dialog.blSuccessAuth);
            Assert.Equal(Ui.User, dialog.strMailUserName);
            Assert.Empty(Ui.TakeBoxes());
        }

        [Fact]
        public void SignInWarnsOfEmptyFieldsAndClosingAsksFirst()
        {
            using (PasswordCaption dialog = Open(string.Empty, string.Empty))
            {
                Ui.Call(dialog, "DoValidate", null, EventArgs.Empty);
                // An empty user name is reported first. With a name but no password, a different
                // box follows.
                Assert.Equal(new[] { "[R283]" }, Ui.TakeBoxes());
                Ui.Get<TextBox>(dialog, "txt_UserName").Text = "backup";
                Ui.Call(dialog, "DoValidate", null, EventArgs.Empty);
                Assert.Equal(new[] { "[R314]" }, Ui.TakeBoxes());

                dialog.Close();
                // Closing asks first. Once that box is answered, the dialog is still open.
                Assert.Equal(new[] { "[R1]" }, Ui.TakeBoxes());
                Assert.False(dialog.IsDisposed);
            }
        }
    }
}
