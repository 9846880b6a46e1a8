// Stand-in for SautinSoft.UseOffice, which drives Microsoft Word: Word can't run here, so InitWord reports Word
// ready, HTML_to_TEXT writes the page's text and HTML_to_DOC an RTF document of that text, which Word opens.
// It makes and checks no serial.
namespace SautinSoft
{
    using System.IO;
    using System.Text;
    using QuadeRio.Stubs;

    public class UseOffice
    {
        public enum eDirection
        {
            HTML_to_DOC,
            HTML_to_TEXT
        }

        public string Serial { get; set; }

        /// <summary>
        /// 0: Word is ready; 4 would say that it is not available.
        /// </summary>
        public int InitWord()
        {
            return 0;
        }

        public void CloseWord()
        {
        }

        /// <summary>
        /// 0 on success.
        /// </summary>
        public int ConvertFile(string inputFilePath, string outputFilePath, eDirection direction)
        {
            string text = PdfRenderer.Text(File.ReadAllText(inputFilePath));
            if (direction == eDirection.HTML_to_TEXT)
            {
                File.WriteAllText(outputFilePath, text, Encoding.UTF8);
                return 0;
            }
            StringBuilder rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Times New Roman;}}\f0 ");
            foreach (char c in text)
            {
                if (c == '\\' || c == '{' || c == '}')
                {
                    rtf.Append('\\').Append(c);
                }
                else if (c == '\n')
                {
                    rtf.Append(@"\par ");
                }
                else if (c > 127)
                {
                    rtf.Append(@"\u").Append((int)(short)c).Append('?');
                }
                else
                {
                    rtf.Append(c);
                }
            }
            File.WriteAllText(outputFilePath, rtf.Append('}').ToString(), Encoding.ASCII);
            return 0;
        }
    }
}
