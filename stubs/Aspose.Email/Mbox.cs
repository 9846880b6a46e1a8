// Stand-in for Aspose.Email's mbox storage types (a paid library that is not served here): the writer writes
// real mboxrd, each message after a "From " line, with every line that starts with '>'s and "From " quoted by
// one more '>'. The reader is only the type that QuadeRio names.
namespace Aspose.Email.Formats.Mbox
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;
    using Aspose.Email.Mail;
    using MimeKit;

    public class MboxrdStorageReader
    {
    }

    public class MboxrdStorageWriter : IDisposable
    {
        private static readonly Regex FromLine = new Regex("^>*From ", RegexOptions.Multiline);
        private readonly StreamWriter writer;

        public MboxrdStorageWriter(string path, bool append)
        {
            this.writer = new StreamWriter(path, append, new UTF8Encoding(false));
            this.writer.NewLine = "\n";
        }

        public void WriteMessage(MailMessage message)
        {
            FormatOptions options = FormatOptions.Default.Clone();
            options.NewLineFormat = NewLineFormat.Unix;
            string text;
            using (MemoryStream stream = new MemoryStream())
            {
                message.Message.WriteTo(options, stream);
                text = Encoding.UTF8.GetString(stream.ToArray());
            }
            string sender = message.Message.From.Mailboxes.Select(m => m.Address).FirstOrDefault() ?? "MAILER-DAEMON";
            DateTime date = message.Message.Date.UtcDateTime;
            this.writer.WriteLine("From " + sender + " " + date.ToString("ddd MMM d HH:mm:ss yyyy", CultureInfo.InvariantCulture));
            this.writer.Write(FromLine.Replace(text, ">$0"));
            if (!text.EndsWith("\n"))
            {
                this.writer.WriteLine();
            }
            this.writer.WriteLine();
        }

        public void Dispose()
        {
            this.writer.Dispose();
        }
    }
}
