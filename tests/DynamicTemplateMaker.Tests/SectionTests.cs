/*
 * Drives the Sections screens: adding with validation, deleting, moving up and down, editing, and
 * Clear All. Sections created here carry a "T3 " prefix, so the last check can drop them and
 * compare the rest with the list taken earlier. Clear All empties data that other App-collection
 * tests read, so that test calls RestoreContent and refreshes the home list in a finally block.
 */
using System.Collections.Generic;
using System.Linq;
using DynamicTemplateMaker.Logic;
using DynamicTemplateMaker.Logic.Database.Entities;
using DynamicTemplateMaker.Views;
using Xamarin.Forms;
using Xunit;

namespace DynamicTemplateMaker.Tests
{
    [Collection("App")]
    public class SectionTests
    {
        /// <summary>
        /// Returns the section names in the list's current order, used to compare orderings.
        /// </summary>
        static List<string> Names(ListView list) => Ui.Items<TemplateSection>(list).Select(x => x.Name).ToList();

        /// <summary>
        /// Saves a section with both fields filled and waits for the section list again.
        /// </summary>
        static void AddSection(ManageSections page, string title, string content)
        {
            Ui.Add(page);
            var add = Ui.WaitForPage<AddSection>();
            Ui.Find<Entry>(add, "txtTitle").Text = title;
            Ui.Find<Editor>(add, "txtContent").Text = content;
            Ui.Click(Ui.Button(add, "Save"));
            Ui.WaitForPage<ManageSections>();
        }

        [Fact]
        public void AddEditMoveAndDeleteSections()
        {
            Ui.Home();
            Ui.Menu("Sections");
            var page = Ui.WaitForPage<ManageSections>();
            var list = Ui.Find<ListView>(page, "listViewSections");
            Ui.Add(page);
            var add = Ui.WaitForPage<AddSection>();
            Ui.Find<Entry>(add, "txtTitle").Text = "T3 Gamma";
            Ui.Click(Ui.Button(add, "Save"));
            // A title with no content is refused with this alert, and the same page stays open for
            // the content to be added.
            Assert.Equal("Both Title and Content are required", Ui.Answer("Ok").Message);
            Ui.Find<Editor>(add, "txtContent").Text = "Gamma body";
            Ui.Click(Ui.Button(add, "Save"));
            Ui.WaitForPage<ManageSections>();
            AddSection(page, "T3 Delta", "Delta body");
            AddSection(page, "T3 Epsilon", "Epsilon body");
            // Deleting Delta leaves Gamma and Epsilon next to each other, which the moves below
            // depend on.
            Ui.ContextAction(list, x => ((TemplateSection)x).Name == "T3 Delta", "Delete");

            var before = Names(list);
            var gamma = before.IndexOf("T3 Gamma");
            Assert.Equal(gamma + 1, before.IndexOf("T3 Epsilon"));
            Ui.ContextAction(list, x => ((TemplateSection)x).Name == "T3 Epsilon", "Move Up");
            // Builds the order expected after Move Up, where the two entries trade places: [...,
            // Gamma, Epsilon] at gamma and gamma+1 becomes [..., Epsilon, Gamma]. Move Down should
            // then give back before.
            var swapped = before.ToList();
            swapped[gamma] = "T3 Epsilon";
            swapped[gamma + 1] = "T3 Gamma";
            Assert.Equal(swapped, Names(list));
            Ui.ContextAction(list, x => ((TemplateSection)x).Name == "T3 Epsilon", "Move Down");
            Assert.Equal(before, Names(list));

            Ui.TapRow(list, x => ((TemplateSection)x).Name == "T3 Gamma");
            var edit = Ui.WaitForPage<AddSection>();
            Assert.Equal("Gamma body", Ui.Find<Editor>(edit, "txtContent").Text);
            Ui.Find<Entry>(edit, "txtTitle").Text = "T3 Gamma Edited";
            Ui.Find<Editor>(edit, "txtContent").Text = "GAMMA BODY";
            Ui.Click(Ui.Button(edit, "Save"));
            Ui.WaitForPage<ManageSections>();
            Assert.Equal("GAMMA BODY", Ui.Items<TemplateSection>(list).Single(x => x.Name == "T3 Gamma Edited").Content);

            Ui.TapRow(list, x => ((TemplateSection)x).Name == "T3 Gamma Edited");
            Ui.Click(Ui.Button(Ui.WaitForPage<AddSection>(), "Delete"));
            Ui.WaitForPage<ManageSections>();
            Ui.ContextAction(list, x => ((TemplateSection)x).Name == "T3 Epsilon", "Delete");
            // Only sections without the "T3 " prefix remain, in their earlier order.
            Assert.Equal(before.Where(x => !x.StartsWith("T3 ")), Names(list));
        }

        [Fact]
        public void ClearAllEmptiesTheListAndANewSectionJoinsNoOldType()
        {
            Ui.Home();
            Ui.Menu("Sections");
            var page = Ui.WaitForPage<ManageSections>();
            try
            {
                Ui.Activate(page.ToolbarItems, "Clear All");
                Assert.Empty(Names(Ui.Find<ListView>(page, "listViewSections")));
                AddSection(page, "T3 Fresh Section", "Fresh body");
                Ui.Home();
                Ui.Menu("Section Types");
                Ui.TapRow(Ui.Find<ListView>(Ui.WaitForPage<ManageCategories>(), "listViewCategories"), x => ((TemplateCategory)x).Name == "Sales Manager - Introduction");
                var type = Ui.WaitForPage<AddCategory>();
                // The type's editor offers only the one new section, and the second Options call
                // lists nothing, so the type picked up no section.
                Assert.Equal(new[] { "T3 Fresh Section" }, Ui.Options(type));
                Assert.Empty(Ui.Options(type, true));
            }
            finally
            {
                // Runs even when an assertion fails, because later tests still look up bundled
                // sections, types and templates by name.
                Content.RestoreContent();
                App.StartPageRef.RefreshList();
            }
        }
    }
}
