// Plain renderer stand-in shared by the MailPrinter and HtmlToPdfConverter stand-ins: it lays out an HTML
// page as a PDF with iTextSharp's HtmlWorker, and gives the page's text for the Word stand-in.
namespace QuadeRio.Stubs
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using iTextSharp.text;
    using iTextSharp.text.html.simpleparser;
    using iTextSharp.text.pdf;

    internal static class PdfRenderer
    {
        private static List<IElement> Parse(string html)
        {
            using (StringReader reader = new StringReader(html))
            {
                return HtmlWorker.ParseToList(reader, new StyleSheet());
            }
        }

        public static void Render(string html, string pdfPath)
        {
            List<IElement> elements = Parse(html);
            using (FileStream stream = File.Create(pdfPath))
            {
                Document document = new Document(PageSize.A4);
                PdfWriter.GetInstance(document, stream);
                document.Open();
                // A page with no content still needs something on it to be written.
                document.Add(new Paragraph(" "));
                foreach (IElement element in elements)
                {
                    document.Add(element);
                }
                document.Close();
            }
        }

        public static string Text(string html)
        {
            return string.Join("\n", Parse(html).Select(e => string.Concat(e.Chunks.Cast<Chunk>().Select(c => c.Content))));
        }
    }
}
