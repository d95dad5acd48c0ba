using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Wordprocessing;
using MaterialDesignThemes.Wpf;
using Unicode_Converter.Class;
using Xunit;

namespace Unicode_Converter.Tests
{
    public class GetFontsTests
    {
        public GetFontsTests() => Mapping.Load();

        [Fact]
        public void RecognizesEachFontInEachArea()
        {
            var file = Docx.Create(Docx.Run("Kruti Dev 010", "fgUnh"));
            using (var document = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(file, true))
            {
                var header = document.MainDocumentPart.AddNewPart<DocumentFormat.OpenXml.Packaging.HeaderPart>();
                header.Header = new Header(new Paragraph(Docx.Run("Kruti Dev 010", "Hkkjr")));
            }
            var fonts = new List<string>();

            var detail = Methods.GetFontsFromDocx(file, ref fonts, 1);

            Assert.Equal(PackIconKind.FormatFont, detail.Status);
            Assert.Equal("Fonts Are Recognized", detail.Message);
            Assert.Equal(new[] { "Paragraph", "Header" }, detail.FontSelection.Select(f => f.File));
            Assert.All(detail.FontSelection, f => Assert.Equal("Kruti Dev 010", f.Input));
            Assert.Equal(new[] { "Kruti Dev 010" }, fonts);
            File.Delete(file);
        }
    }
}
