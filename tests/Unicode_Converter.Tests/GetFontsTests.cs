/*
 * Checks Methods.GetFontsFromDocx on a five-area document. It must return a FileDetail with one
 * FontSelection row per font in each area and fill the fonts list. A file that is not a docx must
 * give an error status instead.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MaterialDesignThemes.Wpf;
using Unicode_Converter.Class;
using Unicode_Converter.Properties;
using Xunit;

namespace Unicode_Converter.Tests
{
    public class GetFontsTests
    {
        public GetFontsTests() => Mapping.Load();

        [Fact]
        public void GivesARowPerFontPerAreaWithItsOutputChoices()
        {
            var file = Docx.Create(new[] { Docx.Run("Kruti Dev 010", "fgUnh"), Docx.Run("Arial", "Hindi") },
                new[] { Docx.Run("Kruti Dev 010", "Hkkjr") }, new[] { Docx.Run("Kruti Dev 010", "fo|ky;") },
                new[] { Docx.Run("Gujarati MT", "µÝºÏÚÂ") }, new[] { Docx.Run("Gujarati MT", "¹á") });
            var fonts = new List<string>();
            // DevD is set to Mangal so the Devanagari rows must preselect it; Reload in the
            // finally block drops this unsaved change.
            Settings.Default.DevD = "Mangal";
            try
            {
                // The 3 passed here must come back as detail.No.
                var detail = Methods.GetFontsFromDocx(file, ref fonts, 3);

                Assert.Equal((3, PackIconKind.FormatFont, "Fonts Are Recognized"), (detail.No, detail.Status, detail.Message));
                // Format: area, running number within the area, input font, preselected output,
                // then choices. Arial has no map, so it only offers "No Map Available". Gujarati
                // MT rows keep the default Nirmala UI, with Shruti as the other choice. Endnotes
                // are listed before footnotes.
                Assert.Equal(new[]
                {
                    "Paragraph 1 Kruti Dev 010 Mangal [Nirmala UI,Mangal]",
                    "Paragraph 2 Arial No Map Available [No Map Available]",
                    "Header 1 Kruti Dev 010 Mangal [Nirmala UI,Mangal]",
                    "Footer 1 Kruti Dev 010 Mangal [Nirmala UI,Mangal]",
                    "EndNotes 1 Gujarati MT Nirmala UI [Nirmala UI,Shruti]",
                    "FootNotes 1 Gujarati MT Nirmala UI [Nirmala UI,Shruti]"
                }, detail.FontSelection.Select(f => $"{f.File} {f.No} {f.Input} {f.SelectedItem} [{string.Join(",", f.OutputF)}]"));
                Assert.All(detail.FontSelection, f => Assert.Equal(new[] { f.Input }, f.InputF));
                // Each font must appear once in fonts, in this order, across all areas.
                Assert.Equal(new[] { "Arial", "Gujarati MT", "Kruti Dev 010" }, fonts);
            }
            finally
            {
                Settings.Default.Reload();
                File.Delete(file);
            }
        }

        [Fact]
        public void AFileThatIsNotADocxGivesItsError()
        {
            // A plain text file that the Open XML package cannot open, so an AlertCircle status
            // with a message is expected rather than an exception.
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "fgUnh");
            var fonts = new List<string>();

            var detail = Methods.GetFontsFromDocx(file, ref fonts, 1);

            Assert.Equal(PackIconKind.AlertCircle, detail.Status);
            Assert.False(string.IsNullOrEmpty(detail.Message));
            File.Delete(file);
        }
    }
}
