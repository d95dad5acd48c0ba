using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Unicode_Converter.Tests
{
    /// <summary>
    /// Makes and reads the .docx files of the tests.
    /// </summary>
    public static class Docx
    {
        public static Run Run(string font, string text) =>
            new(new RunProperties(new RunFonts { Ascii = font, HighAnsi = font }), new Text(text));

        public static string Create(params Run[] body)
        {
            var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".docx");
            using var document = WordprocessingDocument.Create(file, DocumentFormat.OpenXml.WordprocessingDocumentType.Document);
            document.AddMainDocumentPart().Document = new Document(new Body(new Paragraph(body)));
            return file;
        }

        public static string BodyText(string file)
        {
            using var document = WordprocessingDocument.Open(file, false);
            return string.Concat(document.MainDocumentPart.Document.Body.Descendants<Text>().Select(t => t.Text));
        }
    }
}
