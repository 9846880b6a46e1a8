// Stand-in for Aspose.Email's MailPrinter (a paid library that is not served here, and a renderer): it writes
// the message's HtmlBody as a PDF through the shared plain renderer.
namespace Aspose.Email.Printing
{
    using Aspose.Email.Mail;
    using QuadeRio.Stubs;

    public enum PrintFormat
    {
        PDF
    }

    public enum MessageFormattingFlags
    {
        None
    }

    public class MailPrinter
    {
        public MessageFormattingFlags FormattingFlags { get; set; }

        public void Print(MailMessage message, string path, PrintFormat format)
        {
            PdfRenderer.Render(message.HtmlView, path);
        }
    }
}
