namespace QuadeRio
{
    using System;
    using System.Threading;
    using System.Windows.Forms;

    internal static class Program
    {
        /// <summary>
        /// Signs in first; only a signed-in account opens the wizard, always in demo mode, since the program
        /// holds no licence code.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Without a handler Mono ends the program on an exception in the window loop, such as its own
            // failure to paint a focused LinkLabel; the trace is written out and the program goes on.
            Application.ThreadException += delegate (object sender, ThreadExceptionEventArgs e)
            {
                Console.Error.WriteLine(e.Exception);
            };
            string strCaption = "QuadeRio Zoho Mail Backup";
            PasswordCaption passwordCaption = new PasswordCaption();
            passwordCaption.strMessageBoxCaption = strCaption;
            passwordCaption.ShowDialog();
            if (passwordCaption.blSuccessAuth)
            {
                frmMainControl mainControl = new frmMainControl();
                mainControl.strMailUserName = passwordCaption.strMailUserName;
                mainControl.strMailPassword = passwordCaption.strMailPassword;
                mainControl.strApplicationTitle = strCaption;
                mainControl.strMessageBoxCaption = strCaption;
                mainControl.Text = strCaption;
                mainControl.blDemo = true;
                Application.Run(mainControl);
            }
        }
    }
}
