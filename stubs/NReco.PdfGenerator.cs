// Stand-in for NReco.PdfGenerator (not served here, and a renderer): it renders the HTML file to a PDF through
// the shared plain renderer, with iTextSharp's HtmlWorker.
namespace NReco.PdfGenerator
{
    using System.IO;
    using QuadeRio.Stubs;

    public class HtmlToPdfConverter
    {
        /// <summary>
        /// The cover page, where given, is rendered before the page.
        /// </summary>
        public void GeneratePdfFromFile(string htmlFilePath, string coverHtml, string outputPdfFilePath)
        {
            PdfRenderer.Render((coverHtml ?? string.Empty) + File.ReadAllText(htmlFilePath), outputPdfFilePath);
        }
    }
}
