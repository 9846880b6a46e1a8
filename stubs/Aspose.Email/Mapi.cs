// Stand-in for Aspose.Email's MAPI message and attachment (a paid library that is not served here): only the
// members that QuadeRio calls, over the MimeKit message it wraps.
namespace Aspose.Email.Outlook
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Aspose.Email.Mail;
    using MimeKit;

    public class MapiAttachment
    {
        private readonly MimeEntity entity;

        internal MapiAttachment(MimeEntity entity)
        {
            this.entity = entity;
            MimePart part = entity as MimePart;
            this.LongFileName = part != null ? part.FileName : null;
            this.DisplayName = entity.ContentType.Name;
        }

        public string LongFileName { get; private set; }

        public string DisplayName { get; private set; }

        /// <summary>
        /// The 8.3 name; MIME attachments carry none.
        /// </summary>
        public string FileName
        {
            get { return null; }
        }

        public void Save(string path)
        {
            using (FileStream file = File.Create(path))
            {
                MimePart part = this.entity as MimePart;
                if (part != null)
                {
                    part.Content.DecodeTo(file);
                }
                else
                {
                    ((MessagePart)this.entity).Message.WriteTo(file);
                }
            }
        }
    }

    public class MapiMessage
    {
        private MapiMessage(MailMessage message)
        {
            this.Message = message;
            this.Attachments = message.Message.Attachments.Select(a => new MapiAttachment(a)).ToList();
        }

        internal MailMessage Message { get; private set; }

        /// <summary>
        /// A plain List here, where Aspose.Email returns a MapiAttachmentCollection.
        /// </summary>
        public List<MapiAttachment> Attachments { get; private set; }

        /// <summary>
        /// This stub only wraps the given message, unlike Aspose.Email, which converts it into MAPI
        /// properties.
        /// </summary>
        public static MapiMessage FromMailMessage(MailMessage message)
        {
            return new MapiMessage(message);
        }
    }
}
