// Stand-in for Aspose.Email's MailMessage and SaveOptions (a paid library that is not served here): only the
// members that QuadeRio calls. Messages are MimeKit's; MSG files go through MsgKit's converters.
namespace Aspose.Email
{
    public class SaveOptions
    {
        private SaveOptions(string format)
        {
            this.Format = format;
        }

        internal string Format { get; private set; }

        public static SaveOptions DefaultEml
        {
            get { return new SaveOptions("eml"); }
        }

        public static SaveOptions DefaultMsgUnicode
        {
            get { return new SaveOptions("msg"); }
        }

        public static SaveOptions DefaultHtml
        {
            get { return new SaveOptions("html"); }
        }

        public static SaveOptions DefaultMhtml
        {
            get { return new SaveOptions("mhtml"); }
        }
    }
}

namespace Aspose.Email.Mail
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using MimeKit;

    public class MailMessage
    {
        /// <summary>
        /// An MSG file is an OLE compound file; anything else is read as MIME.
        /// </summary>
        private static readonly byte[] CompoundFileSignature = new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };

        public MailMessage(MimeMessage message)
        {
            this.Message = message;
        }

        internal MimeMessage Message { get; private set; }

        public string Subject
        {
            get { return this.Message.Subject; }
        }

        /// <summary>
        /// From, To, CC and Bcc give MimeKit's InternetAddressList in this stub, unlike
        /// Aspose.Email, where From is a single MailAddress and To, CC and Bcc are
        /// MailAddressCollection objects.
        /// </summary>
        public InternetAddressList From
        {
            get { return this.Message.From; }
        }

        public InternetAddressList To
        {
            get { return this.Message.To; }
        }

        public InternetAddressList CC
        {
            get { return this.Message.Cc; }
        }

        public InternetAddressList Bcc
        {
            get { return this.Message.Bcc; }
        }

        public DateTime Date
        {
            get { return this.Message.Date.DateTime; }
        }

        /// <summary>
        /// Setting it replaces the body with this HTML and keeps the attachments.
        /// </summary>
        public string HtmlBody
        {
            get
            {
                return this.Message.HtmlBody;
            }
            set
            {
                BodyBuilder builder = new BodyBuilder { HtmlBody = value };
                foreach (MimeEntity attachment in this.Message.Attachments.ToList())
                {
                    builder.Attachments.Add(attachment);
                }
                this.Message.Body = builder.ToMessageBody();
            }
        }

        /// <summary>
        /// The HTML body, or the text body as preformatted HTML where the message has no HTML.
        /// </summary>
        internal string HtmlView
        {
            get { return this.HtmlBody ?? "<pre>" + WebUtility.HtmlEncode(this.Message.TextBody ?? string.Empty) + "</pre>"; }
        }

        public static MailMessage Load(string path)
        {
            byte[] head = new byte[CompoundFileSignature.Length];
            int read;
            using (FileStream file = File.OpenRead(path))
            {
                read = file.Read(head, 0, head.Length);
            }
            if (read == head.Length && head.SequenceEqual(CompoundFileSignature))
            {
                using (FileStream msg = File.OpenRead(path))
                using (MemoryStream eml = new MemoryStream())
                {
                    MsgKit.Converter.ConvertMsgToEml(msg, eml);
                    eml.Position = 0;
                    return new MailMessage(MimeMessage.Load(eml));
                }
            }
            return new MailMessage(MimeMessage.Load(path));
        }

        public void Save(string path, SaveOptions options)
        {
            switch (options.Format)
            {
                case "msg":
                    using (MemoryStream eml = new MemoryStream())
                    using (FileStream msg = File.Create(path))
                    {
                        this.Message.WriteTo(eml);
                        eml.Position = 0;
                        MsgKit.Converter.ConvertEmlToMsg(eml, msg);
                    }
                    break;
                case "html":
                    File.WriteAllText(path, this.HtmlView, Encoding.UTF8);
                    break;
                case "mhtml":
                    MimeMessage page = new MimeMessage();
                    page.From.AddRange(this.Message.From);
                    page.To.AddRange(this.Message.To);
                    page.Cc.AddRange(this.Message.Cc);
                    page.Subject = this.Message.Subject;
                    page.Date = this.Message.Date;
                    BodyBuilder builder = new BodyBuilder { HtmlBody = this.HtmlView };
                    foreach (MimeEntity part in this.Message.BodyParts.Where(p => p.ContentId != null))
                    {
                        builder.LinkedResources.Add(part);
                    }
                    page.Body = builder.ToMessageBody();
                    page.WriteTo(path);
                    break;
                default:
                    this.Message.WriteTo(path);
                    break;
            }
        }
    }
}
