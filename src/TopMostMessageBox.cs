namespace QuadeRio
{
    using System.Windows.Forms;

    /// <summary>
    /// A message box above all windows, owned by a hidden top-most form.
    /// </summary>
    internal static class TopMostMessageBox
    {
        public static DialogResult Show(string text, string caption)
        {
            using (Form topMostForm = new Form())
            {
                topMostForm.TopMost = true;
                return MessageBox.Show(topMostForm, text, caption);
            }
        }
    }
}
