/*
 * Drives the drafts pages as a user would: opening a saved draft, copying and e-mailing it, saving
 * edits by toggling edit mode, exporting Word and PDF files, and deleting drafts singly, from a
 * row's context menu and all at once. Drafts are created with Draft.Save and checked through
 * DraftRepository, apart from what the list shows. Clipboard text and intents are read from the
 * lines printed after a Ui.Mark. Each test deletes the drafts it made in a finally block, and the
 * clear-all test also saves again any earlier drafts that it removed.
 */
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DynamicTemplateMaker.Logic.Database.Entities;
using DynamicTemplateMaker.Logic.Database.Repositories;
using DynamicTemplateMaker.Views;
using Xamarin.Forms;
using Xunit;

namespace DynamicTemplateMaker.Tests
{
    [Collection("App")]
    public class DraftsTests
    {
        /// <summary>
        /// Reads drafts from the database, to check what the pages saved independently of the list
        /// on screen.
        /// </summary>
        readonly DraftRepository repo = new DraftRepository();

        /// <summary>
        /// Goes home, taps the drafts icon label and returns the drafts page's list once that page
        /// is current.
        /// </summary>
        static ListView OpenDrafts()
        {
            Ui.Home();
            Ui.Tap(Ui.Find<Label>(Ui.Nav.CurrentPage, "iconDraft"));
            return Ui.Find<ListView>(Ui.WaitForPage<ManageDrafts>(), "listViewDrafts");
        }

        // The drafts the list shows (it is hidden behind "No drafts available" when there are none).
        static string[] Names(ListView list) => list.IsVisible ? list.ItemsSource.Cast<Draft>().Select(d => d.Name).ToArray() : new string[0];


        [Fact]
        public void DraftOpensEditsCopiesEmailsExportsAndDeletes()
        {
            // The content holds a newline, which the clipboard line prints escaped as a backslash
            // and n.
            var draft = new Draft { Name = "Drafts t2 letter", Content = "Dear t2,\nthe drafted text." };
            draft.Save();
            try
            {
                var list = OpenDrafts();
                // The row is picked by id, so a draft with the same name from another test cannot
                // be tapped by mistake.
                Ui.TapRow(list, x => ((Draft)x).Id == draft.Id);
                var page = Ui.WaitForPage<AddDraft>();
                var title = Ui.Find<Entry>(page, "txtTitle");
                var content = Ui.Find<Editor>(page, "txtContent");
                Assert.Equal(draft.Content, content.Text);

                // Only the lines printed from here on are checked.
                var lines = Ui.Mark();
                Ui.OptionsSheet(page, "Copy/Email");
                Assert.Contains("Clipboard: Dear t2,\\nthe drafted text.", lines());
                Assert.Contains(lines(), l => l.StartsWith("Intent: android.intent.action.SEND type=text/html"));

                // An empty title is refused: nothing is saved.
                title.Text = "";
                // With an empty title the toggle shows an error dialog, answered Ok here.
                Ui.OptionsSheet(page, "Edit/Readonly");
                Assert.Equal("Draft Title is required", Ui.Answer("Ok").Message);
                // The name is read from the database, not the page, to show that nothing was
                // saved.
                Assert.Equal("Drafts t2 letter", repo.GetItem(draft.Id).Name);

                Ui.OptionsSheet(page, "Edit/Readonly");
                title.Text = "Drafts t2 edited";
                content.Text = "Edited t2 text";
                // Leaving edit mode saves: the editor hides, the read-only label shows the new
                // text, and both the database and the drafts list already hold the change.
                Ui.OptionsSheet(page, "Edit/Readonly");
                Assert.False(content.IsVisible);
                Assert.Equal("Edited t2 text", Ui.Find<Label>(page, "lblContent").Text);
                Assert.Equal("Edited t2 text", repo.GetItem(draft.Id).Content);
                Assert.Contains("Drafts t2 edited", Names(list));
                // An edit of the letter case alone is saved too.
                Ui.OptionsSheet(page, "Edit/Readonly");
                content.Text = "EDITED T2 TEXT";
                Ui.OptionsSheet(page, "Edit/Readonly");
                Assert.Equal("EDITED T2 TEXT", repo.GetItem(draft.Id).Content);
                // Turns the content back to mixed case so the exports below can look for that
                // text.
                Ui.OptionsSheet(page, "Edit/Readonly");
                content.Text = "Edited t2 text";
                Ui.OptionsSheet(page, "Edit/Readonly");

                // Export answers the storage permission dialogs if permission is still missing,
                // waits for the viewer intent, and returns the file's path under the external
                // PrintOutput folder.
                var word = Ui.Export("Proposal.docx", () => Ui.OptionsSheet(page, "Export as Word"));
                using (var doc = WordprocessingDocument.Open(word, false))
                    Assert.Contains("Edited t2 text", doc.MainDocumentPart.Document.Body.InnerText);
                var pdf = Ui.Export("Proposal.pdf", () => Ui.OptionsSheet(page, "Export as Pdf"));
                // The second output of PdfText is not needed here.
                Assert.Contains("Edited t2 text", ProposalOutputTests.PdfText(pdf, out _));

                // A fresh mark, so only the Copy button's clipboard line is checked.
                lines = Ui.Mark();
                Ui.Click(Ui.All<Button>(page).First(b => b.Text == "Copy"));
                Assert.Contains("Clipboard: Edited t2 text", lines());
                // Copy also leaves the draft page and returns to the drafts list.
                Ui.WaitForPage<ManageDrafts>();

                Ui.TapRow(list, x => ((Draft)x).Id == draft.Id);
                Ui.Click(Ui.All<Button>(Ui.WaitForPage<AddDraft>()).First(b => b.Text == "Delete"));
                Ui.WaitForPage<ManageDrafts>();
                // After the page's Delete, the repository returns null for the id and the list no
                // longer shows the draft.
                Assert.Null(repo.GetItem(draft.Id));
                Assert.DoesNotContain("Drafts t2 edited", Names(list));
            }
            finally { draft.Delete(); }
        }

        [Fact]
        public void DraftRowDeleteAndClearAll()
        {
            // Drafts present before the test are kept aside because Clear All below removes every
            // draft, not just this test's.
            var others = repo.GetItems().ToList();
            var first = new Draft { Name = "Drafts t2 first", Content = "first" };
            var second = new Draft { Name = "Drafts t2 second", Content = "second" };
            first.Save();
            second.Save();
            try
            {
                var list = OpenDrafts();
                // Finds the cell bound to the first draft and activates its Delete context item,
                // as a long press and tap would.
                Ui.ContextAction(list, x => ((Draft)x).Id == first.Id, "Delete");
                Assert.Null(repo.GetItem(first.Id));
                Assert.DoesNotContain("Drafts t2 first", Names(list));
                Assert.Contains("Drafts t2 second", Names(list));

                // Clear All is on the drafts page's toolbar; afterwards no draft rows remain and
                // the list is hidden.
                Ui.Activate(Ui.Current.ToolbarItems, "Clear All");
                Assert.Empty(repo.GetItems());
                Assert.Empty(Names(list));
            }
            finally
            {
                first.Delete();
                second.Delete();
                // Drafts that existed before and are now gone are saved again as new drafts with
                // the same name and content; their ids are not kept.
                foreach (var d in others.Where(d => repo.GetItem(d.Id) == null).ToList()) new Draft { Name = d.Name, Content = d.Content }.Save();
            }
        }
    }
}
