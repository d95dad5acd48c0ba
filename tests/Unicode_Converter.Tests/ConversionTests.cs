/*
 * Checks the text and Word conversions end to end. Each test writes legacy-font text to a
 * temporary file, runs Methods.TxtConversion or DocxConversion on it, and compares the rewritten
 * content with the expected Unicode. The constructor makes sure the mapping tables are loaded
 * first. UsrAccess.Garbage and regexDt are shared static state, so tests that change them set them
 * back, and Mapping turns off parallel runs so tests do not race.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml.Wordprocessing;
using MaterialDesignThemes.Wpf;
using Unicode_Converter.Class;
using Unicode_Converter.Model;
using Xunit;

namespace Unicode_Converter.Tests
{
    public class ConversionTests
    {
        public ConversionTests() => Mapping.Load();

        /// <summary>
        /// Builds a FileDetail whose single FontSelection row is ticked with the given input font;
        /// an empty font is how TxtWithoutAnInputFontIsLeftAsItWas gives no input font.
        /// </summary>
        private static FileDetail TextFile(string file, string font) => new()
        {
            FileName = file,
            FontSelection = new List<FontSelection> { new() { Input = font, Select = true, File = "Select a font for the Text file" } }
        };

        /// <summary>
        /// Writes legacy with Encoding.Default and converts the file in place. It fails unless the
        /// status is CheckOutline with the success message, then returns the file's new text and
        /// deletes the file.
        /// </summary>
        private static string ConvertTxt(string legacy, string font)
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, legacy, Encoding.Default);
            var detail = TextFile(file, font);
            Methods.TxtConversion(file, ref detail);
            Assert.Equal((PackIconKind.CheckOutline, "Conversion Completed Successfully"), (detail.Status, detail.Message));
            var text = File.ReadAllText(file);
            File.Delete(file);
            return text;
        }

        /// <summary>
        /// Builds a docx with one body run in the given font and lets GetFontsFromDocx make its
        /// FontSelection rows, which keep the output font it preselects. It then converts with
        /// Garbage off and returns that body run as font:text.
        /// </summary>
        private static string ConvertDocx(string legacy, string font)
        {
            var file = Docx.Create(new[] { Docx.Run(font, legacy) });
            var fonts = new List<string>();
            var detail = Methods.GetFontsFromDocx(file, ref fonts, 1);
            UsrAccess.Garbage = false;
            Methods.DocxConversion(file, ref detail);
            Assert.Equal(PackIconKind.CheckOutline, detail.Status);
            // Index 0 is the body area; Single fails if the conversion split the run or added
            // another one.
            var text = Docx.Read(file)[0].Single();
            File.Delete(file);
            return text;
        }

        /// <summary>
        /// Each row is one legacy font, its legacy text and the Unicode it must become. Both the
        /// text path and the Word path are checked, and the Word run must also switch to the
        /// default output font Nirmala UI.
        /// </summary>
        [Theory]
        [InlineData("Kruti Dev 010", "fgUnh", "हिन्दी")]
        [InlineData("Kruti Dev 010", "Hkkjr", "भारत")]
        [InlineData("Kruti Dev 010", "vkidk uke", "आपका नाम")]
        [InlineData("Kruti Dev 010", "fo|ky;", "विद्यालय")]
        [InlineData("Kruti Dev 010", "dk;Z", "कार्य")]
        [InlineData("Kruti Dev 010", "fLFkfr", "स्थिति")]
        [InlineData("Gujarati MT", "¡é µÝºÏÚÂ ÏÚºèÍ ×Ý¢ÄÏ ¹á.", "ૐ ગુજરાત રાજ્ય સુંદર છે.")]
        public void EachFontsMapGivesTheUnicodeText(string font, string legacy, string unicode)
        {
            UsrAccess.Garbage = false;
            Assert.Equal(unicode, ConvertTxt(legacy, font));
            Assert.Equal("Nirmala UI:" + unicode, ConvertDocx(legacy, font));
        }

        [Fact]
        public void DocxConvertsEveryTickedAreaAndLeavesTheRest()
        {
            // The footer's page-number field code is in the input font but has no text to convert.
            var pageField = new Run(new RunProperties(new RunFonts { Ascii = "Kruti Dev 010" }), new FieldCode(" PAGE "));
            // Body holds a Kruti Dev run and an Arial run; header, footer, footnote and endnote
            // each hold one run, with the footer also carrying the field-code run.
            var file = Docx.Create(new[] { Docx.Run("Kruti Dev 010", "fgUnh "), Docx.Run("Arial", "Hindi") },
                new[] { Docx.Run("Kruti Dev 010", "Hkkjr") }, new[] { Docx.Run("Kruti Dev 010", "fo|ky;"), pageField },
                new[] { Docx.Run("Gujarati MT", "µÝºÏÚÂ") }, new[] { Docx.Run("Kruti Dev 010", "dk;Z") });
            var fonts = new List<string>();
            var detail = Methods.GetFontsFromDocx(file, ref fonts, 1);
            // The body's Kruti Dev row is moved to Mangal and the header row is unticked. So the
            // header keeps its legacy text, the Arial run stays as it is, and the other areas take
            // Nirmala UI.
            detail.FontSelection.Single(f => f.File == "Paragraph" && f.Input == "Kruti Dev 010").SelectedItem = "Mangal";
            detail.FontSelection.Single(f => f.File == "Header").Select = false;

            Methods.DocxConversion(file, ref detail);

            Assert.Equal((PackIconKind.CheckOutline, "Conversion Completed Successfully"), (detail.Status, detail.Message));
            // The field-code run keeps both its input font and its " PAGE " text, since it has no
            // Text element to convert.
            Assert.Equal(new[]
            {
                new[] { "Mangal:हिन्दी ", "Arial:Hindi" },
                new[] { "Kruti Dev 010:Hkkjr" },
                new[] { "Nirmala UI:विद्यालय", "Kruti Dev 010: PAGE " },
                new[] { "Nirmala UI:ગુજરાત" },
                new[] { "Nirmala UI:कार्य" }
            }, Docx.Read(file));
            File.Delete(file);
        }

        [Fact]
        public void TxtWithoutAnInputFontIsLeftAsItWas()
        {
            var file = Path.GetTempFileName();
            // WriteAllText here uses its own default encoding, which is enough because the test
            // only checks that the file comes back unchanged.
            File.WriteAllText(file, "fgUnh");
            var detail = TextFile(file, "");

            Methods.TxtConversion(file, ref detail);

            Assert.Equal((PackIconKind.AlertCircle, "Select Input Font First !!!"), (detail.Status, detail.Message));
            Assert.Equal("fgUnh", File.ReadAllText(file));
            File.Delete(file);
        }

        [Fact]
        public void GarbageRulesRunOnlyWhileGarbageIsOn()
        {
            UsrAccess.Garbage = false;
            // With Garbage off, the output keeps the anusvara before the ai sign (हंै). With it
            // on, the Garbage-flagged rules reorder them into हैं.
            Assert.Equal("हंै", ConvertTxt("gaS", "Kruti Dev 010"));
            UsrAccess.Garbage = true;
            Assert.Equal("हैं", ConvertTxt("gaS", "Kruti Dev 010"));
            // Reset so later tests, which share this static flag, see it off.
            UsrAccess.Garbage = false;
        }

        [Fact]
        public void ARuleWithABlankFindIsSkipped()
        {
            // Appends a Devanagari rule with an empty Find to the shared regexDt. Both conversions
            // must still give the normal result, and the finally block removes the rule so other
            // tests see the loaded table.
            var blank = MainWindow.ClsGeneral.regexDt.NewRow();
            blank["Type"] = "Devanagari";
            blank["Find"] = "";
            blank["Replace"] = "x";
            blank["Garbage"] = "False";
            MainWindow.ClsGeneral.regexDt.Rows.Add(blank);
            try
            {
                Assert.Equal("हिन्दी", ConvertTxt("fgUnh", "Kruti Dev 010"));
                Assert.Equal("Nirmala UI:हिन्दी", ConvertDocx("fgUnh", "Kruti Dev 010"));
            }
            finally
            {
                MainWindow.ClsGeneral.regexDt.Rows.Remove(blank);
            }
        }
    }
}
