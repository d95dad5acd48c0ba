/*
 * Converts text written in legacy fonts into Unicode inside .docx packages and plain text files,
 * using the character maps and regex rule tables held in MainWindow.ClsGeneral. For a .docx,
 * GetFontsFromDocx runs first. It lists the ASCII font names used in the body, headers, footers,
 * endnotes and footnotes, and builds one FontSelection per font and area, with choices and a
 * default target filled from groupDt, UnicodeMeta and the settings. DocxConversion then takes
 * those selections, rewrites the matching runs area by area through CharReplace, and runs
 * ApplyCleanupRules over each area's text nodes. TxtConversion applies the same map and rule
 * tables to a whole text file, using the first selection only. The open package is held in one
 * static field shared by both .docx entry points.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using Microsoft.WindowsAPICodePack.Dialogs;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using MaterialDesignThemes.Wpf;
using Unicode_Converter.Model;
using Unicode_Converter.Properties;
using Settings = Unicode_Converter.Properties.Settings;
using System.Windows.Controls;
using System.Management;
using System.Windows.Interop;

namespace Unicode_Converter.Class
{
    public class Methods
    {
        /// <summary>
        /// Holds the package currently open by GetFontsFromDocx or DocxConversion. Both reset it to
        /// null before opening, so their catch blocks only close a package that this call opened.
        /// Only one document can be in work at a time through this field.
        /// </summary>
        private static WordprocessingDocument _document;

        /// <summary>
        /// Queries WMI for network adapters with IP enabled and sorts them by IPConnectionMetric in
        /// ascending order. It returns the MAC address of the first, so the adapter with the lowest
        /// metric wins; with no such adapter, FirstOrDefault yields null.
        /// </summary>
        public static string GetMacAddress()
        {
            var searcher = new ManagementObjectSearcher(
                "SELECT * FROM Win32_NetworkAdapterConfiguration where IPEnabled=true");
            var moc = searcher.Get();
            return (from o in moc.Cast<ManagementObject>()
                    orderby o["IPConnectionMetric"]
                    select o["MACAddress"].ToString())
                .FirstOrDefault();
        }

        /// <summary>
        /// Function To Return Font Used In Word Document
        /// </summary>
        /// <param name="fileName"></param>
        public static FileDetail GetFontsFromDocx(string fileName, ref List<string> fontlist, int fileNo)
        {
            // The result always carries the file name and number. Status and Message tell the
            // caller whether reading succeeded, because exceptions are caught here rather than
            // thrown.
            var metaData = new FileDetail
            {
                FileName = fileName,
                No = fileNo
            };
            try
            {
                // A failed Open must not leave the last, already closed document for the catch to close.
                _document = null;
                // Opened read-only, because this pass only inspects fonts and leaves the file
                // unchanged.
                _document = WordprocessingDocument.Open(fileName, false);
                // Searches the descendants of the whole main document, not only Body, so fonts
                // named on any element of document.xml are listed. Only the Ascii attribute is
                // read, so a font named only in EastAsia or HighAnsi is not listed here, although
                // the conversion passes match those attributes too. The ref list starts as the
                // body set and later collects every area's fonts.
                fontlist = _document.MainDocumentPart.Document
                    .Descendants<RunFonts>()
                    .Where(c => c.Ascii != null && c.Ascii.HasValue).Select(c => c.Ascii.InnerText)
                    .Distinct()
                    .ToList();
                metaData.FontSelection = new List<FontSelection>();
                // Each area adds its own entries with File set to the area name, so a font used in
                // both body and header appears twice. DocxConversion later filters by these exact
                // area strings.
                AddFontList("Paragraph", fontlist, ref metaData);

                if (_document.MainDocumentPart.HeaderParts != null)
                {
                    // Distinct works within each header part, but the same font in several headers
                    // still repeats in the flattened sequence, hence the second Distinct when the
                    // entries are added.
                    var headerFonts = _document.MainDocumentPart.HeaderParts.Select(x => x.Header)
                        .SelectMany(c => c.Descendants<RunFonts>()
                            .Where(f => f.Ascii != null && f.Ascii.HasValue).Select(f => f.Ascii.InnerText)
                            .Distinct().ToList());

                    // The combined list gains duplicates here; they are removed once, after all
                    // areas are read.
                    fontlist.AddRange(headerFonts);
                    AddFontList("Header", headerFonts.Distinct().ToList(), ref metaData);
                }

                if (_document.MainDocumentPart.FooterParts != null)
                {
                    var footerFonts = _document.MainDocumentPart.FooterParts.Select(x => x.Footer)
                        .SelectMany(c => c.Descendants<RunFonts>()
                            .Where(f => f.Ascii != null && f.Ascii.HasValue).Select(f => f.Ascii.InnerText)
                            .Distinct().ToList());

                    fontlist.AddRange(footerFonts);
                    AddFontList("Footer", footerFonts.Distinct().ToList(), ref metaData);
                }

                if (_document.MainDocumentPart.EndnotesPart != null)
                {
                    // Endnotes and footnotes are read from the root element of their single part,
                    // while headers and footers may span several parts.
                    var endnoteFonts = _document.MainDocumentPart.EndnotesPart.Endnotes.Elements<Endnote>()
                        .SelectMany(c => c.Descendants<RunFonts>()
                            .Where(f => f.Ascii != null && f.Ascii.HasValue).Select(f => f.Ascii.InnerText)
                            .Distinct().ToList());

                    fontlist.AddRange(endnoteFonts);
                    AddFontList("EndNotes", endnoteFonts.Distinct().ToList(), ref metaData);
                }

                if (_document.MainDocumentPart.FootnotesPart != null)
                {
                    var footnoteFonts = _document.MainDocumentPart.FootnotesPart.Footnotes.Elements<Footnote>()
                        .SelectMany(c => c.Descendants<RunFonts>()
                            .Where(f => f.Ascii != null && f.Ascii.HasValue).Select(f => f.Ascii.InnerText)
                            .Distinct().ToList());

                    fontlist.AddRange(footnoteFonts);
                    AddFontList("FootNotes", footnoteFonts.Distinct().ToList(), ref metaData);
                }

                // Example: body [B, A] plus header [A, C] gives [B, A, A, C], which becomes [A, B,
                // C] for the caller.
                fontlist = fontlist.Distinct().ToList();
                fontlist.Sort();

                // The package is closed on success here and by the catch on failure, so its handle
                // is released either way.
                _document.Close();
                _document.Dispose();
                metaData.Status = PackIconKind.FormatFont;
                metaData.Message = "Fonts Are Recognized";
                return metaData;
            }
            catch (Exception exception)
            {
                // Null-conditional because Open itself may have thrown, leaving the field null.
                _document?.Close();
                _document?.Dispose();
                metaData.Status = PackIconKind.AlertCircle;
                metaData.Message = exception.Message;
                return metaData;
            }
        }

        /// <summary>
        /// Appends one FontSelection per name, in order, and each entry starts selected. No counts
        /// from 1 within the area, so the numbering restarts for every area.
        /// </summary>
        private static void AddFontList(string area, List<string> fontlist, ref FileDetail detail)
        {
            for (var i = 0; i < fontlist.Count; i++)
            {
                detail.FontSelection.Add(new FontSelection
                {
                    InputF = InputFont(fontlist[i]),
                    OutputF = OutputFont(fontlist[i]),
                    SelectedItem = SetDefaultFont(fontlist[i]),
                    Select = true,
                    Input = fontlist[i],
                    No = i + 1,
                    File = area
                });
            }
        }

        /// <summary>
        /// A named font yields a one-item list holding itself. An empty name instead offers every
        /// distinct font whose Type is Devanagari or Gujarati in groupDt, for the user to pick
        /// from.
        /// </summary>
        private static ObservableCollection<string> InputFont(string font)
        {
            return !string.IsNullOrEmpty(font) ? new ObservableCollection<string>(new[] { font }) : new ObservableCollection<string>(
                (from s in MainWindow.ClsGeneral.groupDt.AsEnumerable()
                    where s.Field<string>("Type") == "Devanagari" || s.Field<string>("Type") == "Gujarati"
                    select s.Field<string>("Font")).Distinct().ToList());
        }

        /// <summary>
        /// Targets are the distinct OutFont values in UnicodeMeta for the input font's Type, found
        /// through the first groupDt row with that Font. Example: a font whose row has Type
        /// Gujarati gets all Gujarati OutFont entries. A font missing from groupDt, or of another
        /// Type, gets the single entry No Map Available.
        /// </summary>
        private static ObservableCollection<string> OutputFont(string font)
        {
            if (string.IsNullOrEmpty(font))
                return new ObservableCollection<string>(new[] { "No Need" });

            var outFonts = new List<string>();
            var group = (from s in MainWindow.ClsGeneral.groupDt.AsEnumerable()
                where s.Field<string>("Font") == font
                select s.Field<string>("Type")).FirstOrDefault();

            if (group == "Devanagari" || group == "Gujarati")
            {
                outFonts = (from s in MainWindow.ClsGeneral.UnicodeMeta.AsEnumerable()
                    where s.Field<string>("Type") == @group
                    select s.Field<string>("OutFont")).Distinct().ToList();
            }

            if (outFonts.Count == 0)
                outFonts.Add("No Map Available");

            return new ObservableCollection<string>(outFonts);
        }

        /// <summary>
        /// Picks the preselected target from the settings by the font's Type: DevD for Devanagari,
        /// GujD for Gujarati. An unknown font or an empty setting yields No Map Available, which
        /// DocxConversion excludes from conversion.
        /// </summary>
        private static string SetDefaultFont(string font)
        {
            var defaultFont = "";
            try
            {
                if (string.IsNullOrEmpty(font))
                    return "No Need";

                var group = (from s in MainWindow.ClsGeneral.groupDt.AsEnumerable()
                    where s.Field<string>("Font") == font
                    select s.Field<string>("Type")).FirstOrDefault();

                if (group == "Devanagari") defaultFont = Settings.Default.DevD;
                else if (group == "Gujarati") defaultFont = Settings.Default.GujD;
                // Side effect: every call with a non-empty name copies the Garbage setting into
                // UsrAccess.Garbage, which ApplyCleanupRules and TxtConversion read to choose
                // their rules.
                UsrAccess.Garbage = Settings.Default.Garbage;
                return string.IsNullOrEmpty(defaultFont) ? "No Map Available" : defaultFont;
            }
            catch (Exception ex)
            {
                // On error the message is shown and the value found so far is returned, which is
                // an empty string unless the settings lookup had already succeeded.
                MessageBox.Show(ex.Message);
            }

            return defaultFont;
        }

        /// <summary>
        /// Function For Running Conversions To Target Fonts
        /// </summary>
        /// <param name="oFile"></param>
        public static void DocxConversion(string oFile, ref FileDetail metaFont)
        {
            try
            {
                // A failed Open must not leave the last, already closed document for the catch to close.
                _document = null;
                // Opened editable, so the runs and text nodes are changed in the file itself, with
                // no separate output copy.
                _document = WordprocessingDocument.Open(oFile, true);

                // Only entries of this area that are still ticked and have a real target go on.
                // The area strings must match those written by GetFontsFromDocx. The five areas
                // run in a fixed order, and each does its own cleanup pass.
                var selectedFont = metaFont.FontSelection
                    .Where(c => c.File == "Paragraph" && c.Select && c.SelectedItem != "No Map Available").ToList();
                // _document is passed by ref, so ConversionProcessParagraph works on the same
                // package as the field it also uses directly.
                ConversionProcessParagraph(ref _document, selectedFont);

                selectedFont = metaFont.FontSelection
                    .Where(c => c.File == "Header" && c.Select && c.SelectedItem != "No Map Available").ToList();
                ConversionProcessHeader(ref _document, selectedFont);

                selectedFont = metaFont.FontSelection
                    .Where(c => c.File == "Footer" && c.Select && c.SelectedItem != "No Map Available").ToList();
                ConversionProcessFooter(ref _document, selectedFont);

                selectedFont = metaFont.FontSelection
                    .Where(c => c.File == "FootNotes" && c.Select && c.SelectedItem != "No Map Available").ToList();
                ConversionProcessFootNotes(ref _document, selectedFont);

                selectedFont = metaFont.FontSelection
                    .Where(c => c.File == "EndNotes" && c.Select && c.SelectedItem != "No Map Available").ToList();
                ConversionProcessEndNotes(ref _document, selectedFont);

                _document.Close();
                _document.Dispose();
                metaFont.Status = PackIconKind.CheckOutline;
                metaFont.Message = "Conversion Completed Successfully";
            }
            catch (Exception exception)
            {
                metaFont.Status = PackIconKind.AlertCircle;
                metaFont.Message = exception.Message;
                _document?.Close();
                _document?.Dispose();
                // Unlike GetFontsFromDocx, this method also shows failures to the user in a
                // message box after setting the status.
                MessageBox.Show(exception.Message);
            }
        }

        /// <summary>
        /// Rewrites the first Text of each given run from the input font's legacy codes into
        /// Unicode and sets four RunFonts attributes to the target. Callers must pass only runs
        /// that have a Text and RunProperties with RunFonts, which the conversion passes filter
        /// for.
        /// </summary>
        public static void CharReplace(ref List<Run> runs, string infont, string outfont)
        {
            // Uses the Group column, which names the table in mapDs that holds this font's map;
            // the Type column is used elsewhere to choose rules.
            var group = (from g in MainWindow.ClsGeneral.groupDt.AsEnumerable()
                where g["Font"].ToString() == infont
                select g["Group"].ToString()).FirstOrDefault();

            // Each map row becomes Legacy to Unicode. The Unicode value is first swapped for
            // charDt's CharOut when some charDt row has it as CharIn. Example: a row mapping a to
            // X, together with a charDt row X to Y, yields a to Y.
            var mapChars = MainWindow.ClsGeneral.mapDs.Tables[group].AsEnumerable().Select(p =>
                new KeyValuePair<string, string>(p["Legacy"].ToString(),
                    MainWindow.ClsGeneral.charDt.AsEnumerable().Where(x => p["Unicode"].ToString() == x["CharIn"].ToString()).Select(x => x["CharOut"].ToString())
                        .FirstOrDefault() ??
                    p["Unicode"].ToString())).ToList();
            foreach (var run in runs)
            {
                // Splits the text into one-character strings, so only map keys of a single
                // character can match.
                var characters = run.GetFirstChild<Text>().Text.Select(s => s.ToString()).ToArray();
                // All map values whose key equals the character are joined in map order. A
                // character with no entry makes DefaultIfEmpty give a single null, Aggregate
                // returns it, and string.Join writes nothing, so unmapped characters are dropped.
                // Example: with a to X and b to Y, ab becomes XY, and a character c without an
                // entry disappears.
                var output = string.Join("",
                    characters.Select(ch =>
                        mapChars.Where(x => x.Key == ch).Select(x => x.Value)
                            .DefaultIfEmpty().Aggregate((a, b) => a + b)).ToArray());

                run.GetFirstChild<Text>().Text = output;

                run.GetFirstChild<RunProperties>().RunFonts.Ascii = outfont;
                run.GetFirstChild<RunProperties>().RunFonts.ComplexScript = outfont;
                run.GetFirstChild<RunProperties>().RunFonts.EastAsia = outfont;
                run.GetFirstChild<RunProperties>().RunFonts.HighAnsi = outfont;
                run.GetFirstChild<RunProperties>().RunFonts.Ascii.InnerText = outfont;
            }

            // Only for the font named ved: the run texts are joined with 가 as a separator, so a
            // pattern can match across run boundaries, and then split back. Both replacements keep
            // the separator count, so each run gets back exactly one piece. Example: a run ending
            // in त्त followed by a run starting with क् becomes a run ending in क् followed by one
            // starting with त.
            if (infont == "ved")
            {
                var edit = string.Join("가", runs.Select(x => x.GetFirstChild<Text>().Text).ToList());
                edit = edit.Replace("त्त가क्", "क्가त").Replace("त्तक्", "क्त");
                var editList = edit.Split('가');
                var i = 0;
                foreach (var run in runs)
                {
                    run.GetFirstChild<Text>().Text = editList[i];
                    i++;
                }
            }
        }

        /// <summary>
        /// Applies the cleanup rules of the selected fonts' types across the text nodes of one .docx area
        /// </summary>
        /// <param name="textNodes"></param>
        /// <param name="selectedFont"></param>
        public static void ApplyCleanupRules(ref List<Text> textNodes, List<FontSelection> selectedFont)
        {
            // All text nodes of the area are joined with 가 so rules can match across node
            // boundaries, and the same separator splits the result back. Rules must therefore not
            // add or remove it, or the pieces shift onto the wrong nodes.
            var edit = string.Join("가", textNodes.Select(x => x.Text).ToList());
            var types = new List<string>();
            foreach (var font in selectedFont)
            {
                // Looks up each selected font's Type through the first groupDt row with that Font.
                // A font missing from groupDt adds null, which matches no rule row.
                var type = (from g in MainWindow.ClsGeneral.groupDt.AsEnumerable()
                    where g["Font"].ToString() == font.Input
                    select g["Type"].ToString()).FirstOrDefault();
                types.Add(type);
            }
            // Distinct keeps first-seen order and Reverse flips it, so the rules of the last
            // distinct type run first. Example: types [Gujarati, Devanagari, Gujarati] become
            // [Devanagari, Gujarati].
            types = types.Distinct().Reverse().ToList();

            var regexKeys = new List<KeyValuePair<string, string>>();
            foreach (var item in types)
            {
                // Rows with Garbage false always apply; rows with Garbage true apply only when
                // UsrAccess.Garbage is true. Within a type, the rules keep the table's row order.
                regexKeys.AddRange(MainWindow.ClsGeneral.regexDt.AsEnumerable()
                    .Where(p => p["Type"].ToString() == item && (!Convert.ToBoolean(p["Garbage"].ToString()) || Convert.ToBoolean(p["Garbage"].ToString()) == UsrAccess.Garbage))
                    .Select(p =>
                        new KeyValuePair<string, string>(p["Find"].ToString(),
                            p["Replace"].ToString())).ToList());
            }

            foreach (var regKey in regexKeys)
            {
                // Rules run in sequence over the whole string, so each one sees the result of
                // those before it. An empty Find is skipped.
                if(regKey.Key!="") { edit = Regex.Replace(edit, regKey.Key, regKey.Value); }
            }
            if (UsrAccess.Garbage)
            {
                // With Garbage on, a run of Devanagari or Gujarati signs and spaces that starts a
                // node is moved to the end of the previous node. Each pass moves such a run past
                // only one separator, so three passes let the signs cross up to three empty nodes.
                // Example: x가가ा becomes x가ा가 after one pass and xा가가 after the second.
                edit = Regex.Replace(edit, "가([ँ-ः़ा-्॒॑॓॔ॢॣઁંઃ઼ા-્ ]+)", "$1가");
                edit = Regex.Replace(edit, "가([ँ-ः़ा-्॒॑॓॔ॢॣઁંઃ઼ા-્ ]+)", "$1가");
                edit = Regex.Replace(edit, "가([ँ-ः़ा-्॒॑॓॔ॢॣઁંઃ઼ા-્ ]+)", "$1가");
            }
            // With the separator count unchanged, Split gives one piece per joined node, and i
            // walks the nodes in the same order they were joined.
            var editList = edit.Split('가');
            var i = 0;
            foreach (var text in textNodes)
            {
                // A piece ending in a space gets xml:space preserve, unless the node already sets
                // Space, so the trailing space is kept in the saved document.
                if (Regex.IsMatch(editList[i], " $") && text.Space == null)
                    text.Space = SpaceProcessingModeValues.Preserve;

                text.Text = editList[i];
                i++;
            }
        }

        /// <summary>
        /// For each selected font, converts the body runs that name it in Ascii, EastAsia or
        /// HighAnsi. It then runs the cleanup rules once over all body text nodes, even when no run
        /// matched.
        /// </summary>
        private static void ConversionProcessParagraph(ref WordprocessingDocument wordDocument,
            List<FontSelection> selectedFont)
        {
            foreach (var font in selectedFont)
            {
                // Only runs with a t child, run properties with RunFonts and non-empty text
                // qualify, which CharReplace relies on.
                var runs = wordDocument.MainDocumentPart.Document.Body.Descendants<Run>().Where(x =>
                    x.ChildElements.Count(c => c.LocalName == "t") != 0 &&
                    x.RunProperties != null &&
                    x.RunProperties.RunFonts != null && !string.IsNullOrEmpty(x.InnerText) &&
                    x.ChildElements.Count(c => c.LocalName == "rPr") != 0 &&
                    ((x.RunProperties.RunFonts.Ascii != null && x.RunProperties.RunFonts.Ascii.Value == font.Input) ||
                     (x.RunProperties.RunFonts.EastAsia != null && x.RunProperties.RunFonts.EastAsia.Value == font.Input) ||
                     (x.RunProperties.RunFonts.HighAnsi != null && x.RunProperties.RunFonts.HighAnsi.Value == font.Input))).ToList();
                if (runs.Count == 0) continue;

                CharReplace(ref runs, font.Input, font.SelectedItem);
                // Renames any Ascii attribute in the main document that still names the input
                // font, such as one in properties outside the converted runs. The Select performs
                // the assignment as a side effect, and ToList forces it to run. It uses the field
                // rather than the parameter, but both hold the same package here.
                _document.MainDocumentPart.Document.Descendants<RunFonts>().Where(c =>
                    c.Ascii != null && c.Ascii.HasValue && (string) c.Ascii == font.Input).Select(c => c.Ascii.InnerText =
                    font.SelectedItem).Distinct().ToList();
            }

            // Collected after all fonts are converted, so the cleanup sees the Unicode text.
            var textNodes = wordDocument.MainDocumentPart.Document.Body.Descendants<Text>().Where(x => x.Text != null)
                .ToList();
            ApplyCleanupRules(ref textNodes, selectedFont);
        }

        /// <summary>
        /// Follows the body pass for all header parts together, but without the document-wide
        /// rename of the remaining RunFonts, so only the matched runs get the new font.
        /// </summary>
        private static void ConversionProcessHeader(ref WordprocessingDocument wordDocument,
            List<FontSelection> selectedFont)
        {
            if (wordDocument.MainDocumentPart.HeaderParts != null)
            {
                var headers = wordDocument.MainDocumentPart.HeaderParts.Select(x => x.Header);

                foreach (var font in selectedFont)
                {
                    // Unlike the body pass, no separate rPr child count is checked; the
                    // RunProperties null check covers the same need.
                    var runs = headers.SelectMany(c => c.Descendants<Run>()).ToList().Where(c =>
                        c.ChildElements.Count(x => x.LocalName == "t") != 0 &&
                        c.RunProperties != null &&
                        c.RunProperties.RunFonts != null && !string.IsNullOrEmpty(c.InnerText) &&
                        ((c.RunProperties.RunFonts.Ascii != null && c.RunProperties.RunFonts.Ascii.Value == font.Input) ||
                         (c.RunProperties.RunFonts.EastAsia != null && c.RunProperties.RunFonts.EastAsia.Value == font.Input) ||
                         (c.RunProperties.RunFonts.HighAnsi != null &&
                          c.RunProperties.RunFonts.HighAnsi.Value == font.Input))).ToList();
                    if (runs.Count != 0)
                        CharReplace(ref runs, font.Input, font.SelectedItem);
                }

                // Text nodes of all headers form one sequence, so cleanup rules can match across
                // the boundary between two header parts.
                var textNodes = headers
                    .SelectMany(c => c.Descendants<Text>().Where(x => x.Text != null)).ToList();
                ApplyCleanupRules(ref textNodes, selectedFont);
            }
        }

        /// <summary>
        /// Mirrors the header pass for the footer parts.
        /// </summary>
        private static void ConversionProcessFooter(ref WordprocessingDocument wordDocument,
            List<FontSelection> selectedFont)
        {
            if (wordDocument.MainDocumentPart.FooterParts != null)
            {
                var footers = wordDocument.MainDocumentPart.FooterParts.Select(x => x.Footer);

                foreach (var font in selectedFont)
                {
                    var runs = footers.SelectMany(c => c.Descendants<Run>()).ToList().Where(c =>
                        c.ChildElements.Count(x => x.LocalName == "t") != 0 &&
                        c.RunProperties != null &&
                        c.RunProperties.RunFonts != null && !string.IsNullOrEmpty(c.InnerText) &&
                        ((c.RunProperties.RunFonts.Ascii != null && c.RunProperties.RunFonts.Ascii.Value == font.Input) ||
                         (c.RunProperties.RunFonts.EastAsia != null && c.RunProperties.RunFonts.EastAsia.Value == font.Input) ||
                         (c.RunProperties.RunFonts.HighAnsi != null &&
                          c.RunProperties.RunFonts.HighAnsi.Value == font.Input))).ToList();
                    if (runs.Count != 0)
                        CharReplace(ref runs, font.Input, font.SelectedItem);
                }

                var textNodes = footers
                    .SelectMany(c => c.Descendants<Text>().Where(x => x.Text != null)).ToList();
                ApplyCleanupRules(ref textNodes, selectedFont);
            }
        }

        /// <summary>
        /// Mirrors the header pass for the footnote elements of the footnotes part; it does nothing
        /// when the document has no such part.
        /// </summary>
        private static void ConversionProcessFootNotes(ref WordprocessingDocument wordDocument,
            List<FontSelection> selectedFont)
        {
            if (wordDocument.MainDocumentPart.FootnotesPart != null)
            {
                var footnotes = wordDocument.MainDocumentPart.FootnotesPart.Footnotes.Elements<Footnote>();

                foreach (var font in selectedFont)
                {
                    var runs = footnotes.SelectMany(c => c.Descendants<Run>()).ToList().Where(c =>
                        c.ChildElements.Count(x => x.LocalName == "t") != 0 &&
                        c.RunProperties != null &&
                        c.RunProperties.RunFonts != null && !string.IsNullOrEmpty(c.InnerText) &&
                        ((c.RunProperties.RunFonts.Ascii != null && c.RunProperties.RunFonts.Ascii.Value == font.Input) ||
                         (c.RunProperties.RunFonts.EastAsia != null && c.RunProperties.RunFonts.EastAsia.Value == font.Input) ||
                         (c.RunProperties.RunFonts.HighAnsi != null &&
                          c.RunProperties.RunFonts.HighAnsi.Value == font.Input))).ToList();
                    if (runs.Count != 0)
                        CharReplace(ref runs, font.Input, font.SelectedItem);
                }

                var textNodes = footnotes
                    .SelectMany(c => c.Descendants<Text>().Where(x => x.Text != null)).ToList();
                ApplyCleanupRules(ref textNodes, selectedFont);
            }
        }

        /// <summary>
        /// Mirrors the header pass for the endnote elements of the endnotes part; it does nothing
        /// when the document has no such part.
        /// </summary>
        private static void ConversionProcessEndNotes(ref WordprocessingDocument wordDocument,
            List<FontSelection> selectedFont)
        {
            if (wordDocument.MainDocumentPart.EndnotesPart != null)
            {
                var endnotes = wordDocument.MainDocumentPart.EndnotesPart.Endnotes.Elements<Endnote>();

                foreach (var font in selectedFont)
                {
                    var runs = endnotes.SelectMany(c => c.Descendants<Run>()).ToList().Where(c =>
                        c.ChildElements.Count(x => x.LocalName == "t") != 0 &&
                        c.RunProperties != null &&
                        c.RunProperties.RunFonts != null && !string.IsNullOrEmpty(c.InnerText) &&
                        ((c.RunProperties.RunFonts.Ascii != null && c.RunProperties.RunFonts.Ascii.Value == font.Input) ||
                         (c.RunProperties.RunFonts.EastAsia != null && c.RunProperties.RunFonts.EastAsia.Value == font.Input) ||
                         (c.RunProperties.RunFonts.HighAnsi != null &&
                          c.RunProperties.RunFonts.HighAnsi.Value == font.Input))).ToList();
                    if (runs.Count != 0)
                        CharReplace(ref runs, font.Input, font.SelectedItem);
                }

                var textNodes = endnotes
                    .SelectMany(c => c.Descendants<Text>().Where(x => x.Text != null)).ToList();
                ApplyCleanupRules(ref textNodes, selectedFont);
            }
        }

        /// <summary>
        /// Function To Save Converted Text Files From Text Converter
        /// </summary>
        /// <param name="oFile"></param>
        public static void TxtConversion(string oFile, ref FileDetail metaFont)
        {
            try
            {
                // Text files use only the first FontSelection. An empty input font stops here with
                // an alert status, leaving the file untouched.
                if (metaFont.FontSelection[0].Input == "")
                {
                    metaFont.Status = PackIconKind.AlertCircle;
                    metaFont.Message = "Select Input Font First !!!";
                    return;
                }

                // Read access with FileShare.ReadWrite lets File.WriteAllText below reopen the
                // same file for writing while this stream is still open.
                using (var fs = new FileStream(oFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // Encoding.Default decodes the bytes, while the result is written back with
                    // File.WriteAllText's default UTF-8 encoding, so the file's encoding can
                    // change.
                    using (var sr = new StreamReader(fs, Encoding.Default))
                    {
                        var editAllText = sr.ReadToEnd();
                        var input = metaFont.FontSelection[0].Input;
                        // Group selects the map table in mapDs and Type selects the rule rows,
                        // both taken from the first groupDt row for the font. A missing Type falls
                        // back to Devanagari.
                        var group = (from g in MainWindow.ClsGeneral.groupDt.AsEnumerable()
                            where g["Font"].ToString() == input
                            select g["Group"].ToString()).FirstOrDefault();

                        var type = (from g in MainWindow.ClsGeneral.groupDt.AsEnumerable()
                            where g["Font"].ToString() == input
                            select g["Type"].ToString()).FirstOrDefault();
                        if (type == null) type = "Devanagari";
                        // Plain string replacement in map order, so keys of any length match, and
                        // a later key can match text produced by an earlier replacement. Unlike
                        // CharReplace, characters with no entry stay unchanged. Example: with a to
                        // X and then X to Y, a becomes Y.
                        foreach (var charMap in MainWindow.ClsGeneral.mapDs.Tables[group].AsEnumerable()
                            .Select(p =>
                                new KeyValuePair<string, string>(p["Legacy"].ToString(),
                                    MainWindow.ClsGeneral.charDt.AsEnumerable().Where(x => p["Unicode"].ToString() == x["CharIn"].ToString()).Select(x => x["CharOut"].ToString())
                                        .FirstOrDefault() ??
                                    p["Unicode"].ToString())).ToList())
                        {
                            editAllText = editAllText.Replace(charMap.Key, charMap.Value);
                        }

                        // Rules of the single type are filtered by Garbage as in ApplyCleanupRules
                        // and applied in table order over the whole file text.
                        foreach (var regMap in MainWindow.ClsGeneral.regexDt.AsEnumerable()
                            .Where(p => p["Type"].ToString() == type && (!Convert.ToBoolean(p["Garbage"].ToString()) || Convert.ToBoolean(p["Garbage"].ToString()) == UsrAccess.Garbage))
                            .Select(p =>
                                new KeyValuePair<string, string>(p["Find"].ToString(), p["Replace"].ToString()))
                            .ToList())
                        {
                            // Blank Find rows are skipped, as in ApplyCleanupRules.
                            if (regMap.Key != "") editAllText = Regex.Replace(editAllText, regMap.Key, regMap.Value);
                        }

                        // Overwrites the input file in place with the converted text.
                        File.WriteAllText(oFile, editAllText);
                    }
                }
            }
            catch (Exception exception)
            {
                metaFont.Status = PackIconKind.AlertCircle;
                metaFont.Message = exception.Message;
                // Returning from the catch skips the success status set below.
                return;
            }

            metaFont.Status = PackIconKind.CheckOutline;
            metaFont.Message = "Conversion Completed Successfully";
        }
    }
}
