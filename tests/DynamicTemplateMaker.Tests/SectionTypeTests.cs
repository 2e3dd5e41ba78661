/*
 * Drives the Section Types screens: validation, adding a section through the pencil while a new
 * type is open, deleting, reordering, editing, and Clear All. A type is saved with a title and at
 * least one toggled section; AddType does this with one bundled section. Names with the "T3 "
 * prefix mark what the test created, so the final comparison with the earlier list ignores them.
 * Clear All is followed by RestoreContent in a finally block.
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
    public class SectionTypeTests
    {
        /// <summary>
        /// Returns the type names in list order.
        /// </summary>
        static List<string> Names(ListView list) => Ui.Items<TemplateCategory>(list).Select(x => x.Name).ToList();

        static void AddType(ManageCategories page, string title, string section)
        {
            Ui.Add(page);
            var add = Ui.WaitForPage<AddCategory>();
            Ui.Find<Entry>(add, "txtTitle").Text = title;
            Ui.Toggle(add, x => ((TemplateSection)x).Name == section);
            Ui.Click(Ui.Button(add, "Save"));
            Ui.WaitForPage<ManageCategories>();
        }

        [Fact]
        public void AddEditMoveAndDeleteSectionTypes()
        {
            Ui.Home();
            Ui.Menu("Section Types");
            var page = Ui.WaitForPage<ManageCategories>();
            var list = Ui.Find<ListView>(page, "listViewCategories");
            Ui.Add(page);
            var add = Ui.WaitForPage<AddCategory>();
            Ui.Click(Ui.Button(add, "Save"));
            // The title is checked first; the missing-section message appears only once a title is
            // given.
            Assert.Equal("Section Type Title is required", Ui.Answer("Ok").Message);
            Ui.Find<Entry>(add, "txtTitle").Text = "T3 Alph";
            Ui.Click(Ui.Button(add, "Save"));
            Assert.Equal("Please select one or more sections", Ui.Answer("Ok").Message);

            // The pencil opens Sections; a section added there is offered on coming back.
            Ui.Tap(Ui.Find<View>(add, "pencilIcon"));
            // Sections opens on top of the unsaved type, and the type's editor is found again
            // after going back.
            var sections = Ui.WaitForPage<ManageSections>();
            Ui.Add(sections);
            var section = Ui.WaitForPage<AddSection>();
            Ui.Find<Entry>(section, "txtTitle").Text = "T3 Alpha Section";
            Ui.Find<Editor>(section, "txtContent").Text = "Alpha body";
            Ui.Click(Ui.Button(section, "Save"));
            Ui.WaitForPage<ManageSections>();
            Ui.Back();
            Ui.WaitForPage<AddCategory>();
            Ui.Toggle(add, x => ((TemplateSection)x).Name == "T3 Alpha Section");
            // The toggle stored the section type; the title typed after it is stored too.
            Ui.Find<Entry>(add, "txtTitle").Text = "T3 Alpha";
            Ui.Click(Ui.Button(add, "Save"));
            Ui.WaitForPage<ManageCategories>();
            // Beta is added and then deleted so that Alpha and Gamma end up next to each other.
            AddType(page, "T3 Beta", "Introduction - Motivation");
            AddType(page, "T3 Gamma", "Introduction - Motivation");
            Ui.ContextAction(list, x => ((TemplateCategory)x).Name == "T3 Beta", "Delete");

            var before = Names(list);
            var alpha = before.IndexOf("T3 Alpha");
            Assert.Equal(alpha + 1, before.IndexOf("T3 Gamma"));
            Ui.ContextAction(list, x => ((TemplateCategory)x).Name == "T3 Gamma", "Move Up");
            // Builds the order expected after Move Up, where Gamma and Alpha trade places at alpha
            // and alpha+1; Move Down should then restore before.
            var swapped = before.ToList();
            swapped[alpha] = "T3 Gamma";
            swapped[alpha + 1] = "T3 Alpha";
            Assert.Equal(swapped, Names(list));
            Ui.ContextAction(list, x => ((TemplateCategory)x).Name == "T3 Gamma", "Move Down");
            Assert.Equal(before, Names(list));

            Ui.TapRow(list, x => ((TemplateCategory)x).Name == "T3 Alpha");
            var edit = Ui.WaitForPage<AddCategory>();
            // Reopening shows as chosen exactly the one section picked when the type was created.
            Assert.Equal(new[] { "T3 Alpha Section" }, Ui.Options(edit, true));
            Ui.Find<Entry>(edit, "txtTitle").Text = "T3 Alpha Edited";
            Ui.Click(Ui.Button(edit, "Save"));
            Ui.WaitForPage<ManageCategories>();
            Assert.Contains("T3 Alpha Edited", Names(list));

            // The section goes on Sections while the section type's editor waits below.
            Ui.TapRow(list, x => ((TemplateCategory)x).Name == "T3 Alpha Edited");
            edit = Ui.WaitForPage<AddCategory>();
            Ui.Tap(Ui.Find<View>(edit, "pencilIcon"));
            Ui.ContextAction(Ui.Find<ListView>(Ui.WaitForPage<ManageSections>(), "listViewSections"), x => ((TemplateSection)x).Name == "T3 Alpha Section", "Delete");
            Ui.Back();
            // The deleted section is no longer among the editor's options once the editor is shown
            // again.
            Assert.DoesNotContain("T3 Alpha Section", Ui.Options(Ui.WaitForPage<AddCategory>()));
            Ui.Click(Ui.Button(edit, "Delete"));
            Ui.WaitForPage<ManageCategories>();
            Ui.ContextAction(list, x => ((TemplateCategory)x).Name == "T3 Gamma", "Delete");
            // Only types without the "T3 " prefix remain, in their earlier order.
            Assert.Equal(before.Where(x => !x.StartsWith("T3 ")), Names(list));
        }

        [Fact]
        public void ClearAllEmptiesTheListAndANewTypeStartsWithoutOldLinks()
        {
            Ui.Home();
            Ui.Menu("Section Types");
            var page = Ui.WaitForPage<ManageCategories>();
            var list = Ui.Find<ListView>(page, "listViewCategories");
            try
            {
                Ui.Activate(page.ToolbarItems, "Clear All");
                // After Clear All, the empty-list label shows and the list is hidden.
                Assert.True(Ui.Find<Label>(page, "lblNoCategories").IsVisible);
                Assert.False(list.IsVisible);
                AddType(page, "T3 Fresh", "Introduction - Team leadership");
                Assert.Equal(new[] { "T3 Fresh" }, Names(list));
                Ui.TapRow(list, x => ((TemplateCategory)x).Name == "T3 Fresh");
                // The new type's editor lists only the section it was saved with, and nothing from
                // the cleared types.
                Assert.Equal(new[] { "Introduction - Team leadership" }, Ui.Options(Ui.WaitForPage<AddCategory>(), true));
            }
            finally
            {
                // Runs even when an assertion fails, because later tests look up bundled types and
                // sections by name.
                Content.RestoreContent();
                App.StartPageRef.RefreshList();
            }
        }
    }
}
