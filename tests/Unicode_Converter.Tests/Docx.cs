/*
 * Builds small Word documents with DocumentFormat.OpenXml and reads their runs back as font:text
 * strings, so a test can compare a whole document with one array. In Create, the using declaration
 * disposes the WordprocessingDocument at the end of the method, which writes the package to the
 * file. Read opens the file read-only.
 */
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Unicode_Converter.Tests
{
    /// <summary>
    /// Makes and reads the .docx files of the tests: one paragraph in each area that is given runs.
    /// </summary>
    public static class Docx
    {
        /// <summary>
        /// Sets both the Ascii and HighAnsi fonts so the run uses that font across both character
        /// ranges; Read reports only Ascii.
        /// </summary>
        public static Run Run(string font, string text) =>
            new(new RunProperties(new RunFonts { Ascii = font, HighAnsi = font }), new Text(text));

        public static string Create(Run[] body, Run[] header = null, Run[] footer = null, Run[] footnote = null, Run[] endnote = null)
        {
            var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".docx");
            using var document = WordprocessingDocument.Create(file, WordprocessingDocumentType.Document);
            var main = document.AddMainDocumentPart();
            // Each area gets a single paragraph made from the given runs; a null array leaves that
            // part out of the package.
            main.Document = new Document(new Body(new Paragraph(body)));
            if (header != null) main.AddNewPart<HeaderPart>().Header = new Header(new Paragraph(header));
            if (footer != null) main.AddNewPart<FooterPart>().Footer = new Footer(new Paragraph(footer));
            // Both the footnote and the endnote are given Id 1.
            if (footnote != null) main.AddNewPart<FootnotesPart>().Footnotes = new Footnotes(new Footnote(new Paragraph(footnote)) { Id = 1 });
            if (endnote != null) main.AddNewPart<EndnotesPart>().Endnotes = new Endnotes(new Endnote(new Paragraph(endnote)) { Id = 1 });
            return file;
        }

        /// <summary>
        /// The runs of each area as "font:text", areas in the order body, header, footer,
        /// footnotes, endnotes.
        /// </summary>
        public static string[][] Read(string file)
        {
            using var document = WordprocessingDocument.Open(file, false);
            var main = document.MainDocumentPart;
            // Only the first header and footer parts are read. Parts that are missing give null
            // here and are dropped by the Where, so the result has one array per area present.
            OpenXmlElement[] areas =
            {
                main.Document.Body, main.HeaderParts.FirstOrDefault()?.Header, main.FooterParts.FirstOrDefault()?.Footer,
                main.FootnotesPart?.Footnotes, main.EndnotesPart?.Endnotes
            };
            // Each run must have RunProperties with RunFonts.Ascii set, otherwise this throws;
            // runs made by Run always do.
            return areas.Where(a => a != null).Select(a => a.Descendants<Run>()
                .Select(r => r.RunProperties.RunFonts.Ascii.Value + ":" + r.InnerText).ToArray()).ToArray();
        }
    }
}
