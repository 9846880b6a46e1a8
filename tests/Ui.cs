using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MailKit;
using MimeKit;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuadeRio.Tests
{
    /// <summary>
    /// Drives the program's forms as a user would: shows them, answers every message box (keeping its
    /// text), reaches their private members by name, and seeds the local IMAP server.
    /// </summary>
    internal static class Ui
    {
        public const string User = "backup@zoho.com";
        public const string Password = "quaderio-demo";
        private const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        private static readonly List<string> boxes = new List<string>();
        private static readonly HashSet<Form> answered = new HashSet<Form>();
        [ThreadStatic]
        private static System.Windows.Forms.Timer answerer;

        /// <summary>
        /// The texts of the message boxes shown since the last call, in order.
        /// </summary>
        public static List<string> TakeBoxes()
        {
            lock (boxes)
            {
                List<string> seen = boxes.ToList();
                boxes.Clear();
                return seen;
            }
        }

        /// <summary>
        /// Answers the boxes from a timer of this thread's window loop: Mono's window code is not safe to
        /// drive from a thread that runs no loop.
        /// </summary>
        public static void AnswerBoxes()
        {
            if (answerer == null)
            {
                answerer = new System.Windows.Forms.Timer { Interval = 200 };
                answerer.Tick += delegate { AnswerBoxes(); };
                answerer.Start();
            }
            try
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (form.GetType().Name == "MessageBoxForm" && form.IsHandleCreated && answered.Add(form))
                    {
                        lock (boxes)
                        {
                            boxes.Add((string)form.GetType().GetField("msgbox_text", Members).GetValue(form));
                        }
                                form.BeginInvoke(new MethodInvoker(form.Close));
                    }
                }
            }
            catch (Exception)
            {
                // The form list changes under the loop; the next tick looks again.
            }
        }

        public static void WaitFor(Func<bool> done)
        {
            AnswerBoxes();
            DateTime end = DateTime.Now.AddMinutes(2);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public static object Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, Members).Invoke(target, args);
        }

        public static T Get<T>(object target, string name)
        {
            FieldInfo field = target.GetType().GetField(name, Members);
            return (T)(field != null ? field.GetValue(target) : target.GetType().GetProperty(name, Members).GetValue(target));
        }

        public static void Set(object target, string name, object value)
        {
            target.GetType().GetField(name, Members).SetValue(target, value);
        }

        public static string NewFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "quaderio-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// The wizard as the program opens it for the seeded account.
        /// </summary>
        public static frmMainControl Wizard(bool blDemo, bool blProfessionalEd)
        {
            frmMainControl wizard = new frmMainControl();
            wizard.strMailUserName = User;
            wizard.strMailPassword = Password;
            wizard.blDemo = blDemo;
            wizard.blProfessionalEd = blProfessionalEd;
            AnswerBoxes();
            wizard.Show();
            Application.DoEvents();
            return wizard;
        }

        /// <summary>
        /// Ticks the folders, picks the saving option (its index in the full list) and destination, presses Next and waits for the export
        /// to end; gives the message boxes it showed.
        /// </summary>
        public static List<string> Export(frmMainControl wizard, int option, string destination, params string[] folders)
        {
            foreach (DataGridViewRow row in Get<DataGridView>(wizard, "dgvFolders").Rows)
            {
                row.Cells[0].Value = folders.Contains((string)row.Cells[1].Value);
            }
            Get<ComboBox>(wizard, "ddlSavingOption").SelectedItem = Get<string[]>(wizard, "strSavingOptions")[option];
            Get<TextBox>(wizard, "txtOutLoc").Text = destination;
            TakeBoxes();
            Call(wizard, "btnNext_Click", null, EventArgs.Empty);
            WaitFor(() => !Get<Thread>(wizard, "New_Thread").IsAlive);
            return TakeBoxes();
        }

        public static MimeMessage Mail(string subject, string attachmentName)
        {
            MimeMessage message = new MimeMessage();
            message.From.Add(new MailboxAddress("Ann Lee", "ann@example.com"));
            message.To.Add(new MailboxAddress(string.Empty, User));
            message.Subject = subject;
            message.Date = new DateTimeOffset(2026, 3, 9, 9, 5, 7, TimeSpan.Zero);
            BodyBuilder body = new BodyBuilder { HtmlBody = "<p>Body of " + subject + "</p>" };
            if (attachmentName != null)
            {
                body.Attachments.Add(attachmentName, new byte[] { 65, 66, 67 });
            }
            message.Body = body.ToMessageBody();
            return message;
        }

        /// <summary>
        /// Makes the folder anew on the local server with these messages.
        /// </summary>
        public static void Seed(string folderName, IEnumerable<MimeMessage> messages)
        {
            using (MailKit.Net.Imap.ImapClient client = new MailKit.Net.Imap.ImapClient())
            {
                client.Connect("localhost", 993, MailKit.Security.SecureSocketOptions.SslOnConnect);
                client.Authenticate(User, Password);
                IMailFolder root = client.GetFolder(client.PersonalNamespaces[0]);
                IMailFolder folder = root.GetSubfolders().FirstOrDefault(f => f.Name == folderName);
                if (folder != null)
                {
                    folder.Delete();
                }
                folder = root.Create(folderName, true);
                foreach (MimeMessage message in messages)
                {
                    folder.Append(message);
                }
                client.Disconnect(true);
            }
        }
    }
}
