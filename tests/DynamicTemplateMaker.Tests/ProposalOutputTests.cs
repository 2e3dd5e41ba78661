/*
 * Checks the proposal output page: saving a draft through the title popup, and exporting the
 * edited text as Word and PDF. Icon finds an action on the current page by its FontAwesomeLabel
 * glyph. PdfText reads an exported PDF back as text. For each page it builds a glyph-to-character
 * map from the fonts' ToUnicode streams, walks the page content through Strings, and decodes each
 * shown string as two-byte glyph ids.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml.Packaging;
using DynamicTemplateMaker.Controls;
using DynamicTemplateMaker.Logic.Database.Repositories;
using DynamicTemplateMaker.Views;
using PdfSharpCore.Pdf.Content;
using PdfSharpCore.Pdf.Content.Objects;
using PdfSharpCore.Pdf.IO;
using Xamarin.Forms;
using Xunit;

namespace DynamicTemplateMaker.Tests
{
    [Collection("App")]
    public class ProposalOutputTests
    {
        /// <summary>
        /// Returns the first FontAwesomeLabel on the current page whose text is the given glyph;
        /// First throws if none matches.
        /// </summary>
        static Label Icon(Wizard wizard, string icon) => Ui.All<FontAwesomeLabel>(wizard.CurrentPage).First(x => x.Text == icon);


        [Fact]
        public void SaveDraftStoresTheTypedTitleOnlyOnSave()
        {
            var wizard = Ui.OutputPage();
            var text = Ui.All<Editor>(wizard.CurrentPage).First().Text;
            var repo = new DraftRepository();
            var before = repo.GetItems().Count();

            Ui.Tap(Icon(wizard, Controls.Icon.FAFileO));
            var popup = Ui.WaitForPage<DraftTitlePopup>();
            var title = Ui.Find<Entry>(popup, "txtDraftName");
            // The popup proposes "Draft - " followed by exactly 14 digits.
            Assert.Matches(@"^Draft - \d{14}$", title.Text);
            title.Text = "";
            var save = Ui.Find<Button>(popup, "SaveButton");
            // A blank title disables Save, and clicking it anyway leaves the popup as the current
            // page.
            Assert.False(save.IsEnabled);
            Ui.Click(save);
            Assert.Same(popup, Ui.Current);
            Ui.Click(Ui.Find<Button>(popup, "CancelButton"));
            Ui.WaitForPage<Wizard>();
            Assert.Equal(before, repo.GetItems().Count());

            Ui.OptionsSheet(wizard, "Save Draft");
            popup = Ui.WaitForPage<DraftTitlePopup>();
            Ui.Find<Entry>(popup, "txtDraftName").Text = "Output draft t2";
            Ui.Click(Ui.Find<Button>(popup, "SaveButton"));
            Ui.WaitForPage<Wizard>();
            var draft = repo.GetItems().Single(d => d.Name == "Output draft t2");
            // The draft is deleted before the content check, so a failing assertion leaves no
            // draft behind; its content must equal the editor text read at the start.
            draft.Delete();
            Assert.Equal(text, draft.Content);
        }

        [Fact]
        public void ExportAsWordAndPdfWriteTheEditedProposal()
        {
            var wizard = Ui.OutputPage();
            Ui.Tap(Icon(wizard, Controls.Icon.FAPencil));
            // Ninety lines are enough to make the PDF run past one page, which is asserted below.
            var lines = Enumerable.Range(1, 90).Select(i => $"Line {i} of the exported proposal").ToList();
            Ui.All<Editor>(wizard.CurrentPage).First().Text = string.Join("\n", lines);

            var word = Ui.Export("Proposal.docx", () => Ui.OptionsSheet(wizard, "Export as Word"));
            using (var doc = WordprocessingDocument.Open(word, false))
            {
                var body = doc.MainDocumentPart.Document.Body.InnerText;
                Assert.Contains("Sample proposal", body);
                Assert.Contains("Date: " + DateTime.Now.ToString("d"), body);
                // InnerText runs paragraph texts together with no separator, so the lines are
                // expected concatenated.
                Assert.Contains(string.Concat(lines), body);
            }

            var pdf = Ui.Export("Proposal.pdf", () => Ui.Tap(Icon(wizard, Controls.Icon.FAFilePdfO)));
            var text = PdfText(pdf, out var pages);
            Assert.True(pages > 1);
            // PdfText ends every shown string with a newline; after TrimEnd, the split should give
            // the short date alone, then each line as its own string.
            Assert.Equal(new[] { DateTime.Now.ToString("d") }.Concat(lines), text.TrimEnd().Split('\n'));

            // The other way to each: the Word icon and the sheet's Pdf entry write them again.
            Ui.Export("Proposal.pdf", () => Ui.OptionsSheet(wizard, "Export as Pdf"));
            // This reads the path from the first export, so the second export is expected to
            // rewrite the same file; pages is overwritten and not checked again.
            Assert.Contains(lines[0], PdfText(pdf, out pages));
            Ui.Export("Proposal.docx", () => Ui.Tap(Icon(wizard, Controls.Icon.FAFileWordO)));
            using (var doc = WordprocessingDocument.Open(word, false))
                Assert.Contains(lines[0], doc.MainDocumentPart.Document.Body.InnerText);
        }

        /// <summary>The PDF's text, one shown string a line (glyphs read back through the fonts' ToUnicode maps).</summary>
        internal static string PdfText(string file, out int pages)
        {
            using (var doc = PdfReader.Open(file, PdfDocumentOpenMode.ReadOnly))
            {
                pages = doc.PageCount;
                var text = new StringBuilder();
                foreach (var page in doc.Pages)
                {
                    // Maps each glyph id to a Unicode code point. It is rebuilt for each page, and
                    // all of that page's fonts write into it, so a later font wins on a shared id.
                    var map = new Dictionary<int, int>();
                    var fonts = page.Resources.Elements.GetDictionary("/Font");
                    foreach (var key in fonts.Elements.Keys)
                    {
                        var cmap = Encoding.ASCII.GetString(fonts.Elements.GetDictionary(key).Elements.GetDictionary("/ToUnicode").Stream.UnfilteredValue);
                        // Each match is one range "<from><to><dest>": ids from..to map to
                        // consecutive code points starting at dest, so <0003><0005><0041> gives
                        // 3→0x41, 4→0x42, 5→0x43.
                        foreach (Match m in Regex.Matches(cmap, "<(\\w+)><(\\w+)><(\\w+)>"))
                            for (int from = Hex(m, 1), g = from; g <= Hex(m, 2); g++) map[g] = Hex(m, 3) + g - from;
                    }
                    foreach (var s in Strings(ContentReader.ReadContent(page)))
                    {
                        // Reads the bytes in pairs as big-endian glyph ids, so 0x00,0x03 gives 3.
                        // A trailing odd byte is skipped, and an id missing from the map throws
                        // KeyNotFoundException.
                        for (int i = 0; i + 1 < s.Length; i += 2) text.Append((char)map[s[i] << 8 | s[i + 1]]);
                        text.Append('\n');
                    }
                }
                return text.ToString();
            }
        }

        /// <summary>
        /// Parses a captured group as hexadecimal, so "0041" gives 65.
        /// </summary>
        static int Hex(Match m, int group) => Convert.ToInt32(m.Groups[group].Value, 16);

        /// <summary>
        /// Flattens a content tree into its string operands in order: a string yields itself, an
        /// operator its operands, a sequence each element in turn, and anything else nothing.
        /// </summary>
        static IEnumerable<string> Strings(CObject o) =>
            o is CString s ? new[] { s.Value } : o is COperator op ? Strings(op.Operands) : o is CSequence seq ? Enumerable.Range(0, seq.Count).SelectMany(i => Strings(seq[i])) : Enumerable.Empty<string>();
    }
}
