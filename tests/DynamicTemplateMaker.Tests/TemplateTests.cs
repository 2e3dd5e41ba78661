/*
 * Covers templates: creating one from the home page with validation, editing and deleting it from
 * the Templates list, and adding a section type through the pencil while a template is being made.
 * Besides the lists on screen, results are checked in the database through
 * BaseRepository.connection. Stored finds a template row by name, and Mappings finds its
 * TemplateCategoryMapping rows, which link it to section types.
 */
using System.Linq;
using DynamicTemplateMaker.Logic.Database.Entities;
using DynamicTemplateMaker.Logic.Database.Repositories;
using DynamicTemplateMaker.Views;
using SQLite;
using Xamarin.Forms;
using Xunit;

namespace DynamicTemplateMaker.Tests
{
    [Collection("App")]
    public class TemplateTests
    {
        static SQLiteConnection Db => BaseRepository.connection;
        /// <summary>
        /// Loads the whole mapping table, then filters it in memory by TemplateId.
        /// </summary>
        static System.Collections.Generic.List<TemplateCategoryMapping> Mappings(int id) => Db.Table<TemplateCategoryMapping>().ToList().FindAll(x => x.TemplateId == id);
        /// <summary>
        /// Returns null when no row has the name; SingleOrDefault throws if two rows share it.
        /// </summary>
        static Template Stored(string name) => Db.Table<Template>().ToList().SingleOrDefault(x => x.Name == name);

        [Fact]
        public void AddFromHomeThenEditAndDeleteFromTemplateList()
        {
            Ui.Home();
            var home = Ui.WaitForPage<StartPage>();
            Ui.Add(home);
            var add = Ui.WaitForPage<AddTemplate>();
            Ui.Click(Ui.Button(add, "Save"));
            Assert.Equal("Template Title is required", Ui.Answer("Ok").Message);
            Ui.Find<Entry>(add, "txtTitle").Text = "T3 Tender";
            Ui.Click(Ui.Button(add, "Save"));
            // The title is validated before the category choice.
            Assert.Equal("Please select one or more category", Ui.Answer("Ok").Message);
            Ui.Toggle(add, x => ((TemplateCategory)x).Name == "Sales Manager - Closing Remarks");
            Ui.Find<Entry>(add, "txtTitle").Text = "T3 Tender Offer";
            Ui.Click(Ui.Button(add, "Save"));
            Ui.WaitForPage<StartPage>();
            var template = Stored("T3 Tender Offer");
            // Expects exactly one mapping row, pointing at the toggled category; the title was
            // changed after the toggle and is still stored.
            Assert.Equal("Sales Manager - Closing Remarks", Db.Find<TemplateCategory>(Mappings(template.Id).Single().CategoryId).Name);
            Assert.Contains("T3 Tender Offer", Ui.Items<Template>(Ui.Find<ListView>(home, "listViewTemplates")).Select(x => x.Name));

            // The edit icon on the home page leads to the Templates list rather than to an editor.
            Ui.Tap(Ui.Find<View>(home, "iconEdit"));
            var manage = Ui.WaitForPage<ManageTemplates>();
            var list = Ui.Find<ListView>(manage, "listViewTemplates");
            Ui.TapRow(list, x => ((Template)x).Name == "T3 Tender Offer");
            var edit = Ui.WaitForPage<AddTemplate>();
            // The same AddTemplate page serves editing, with the title Edit Template.
            Assert.Equal("Edit Template", edit.Title);
            Ui.Find<Entry>(edit, "txtTitle").Text = "T3 Tender Deal";
            Ui.Click(Ui.Button(edit, "Save"));
            Ui.WaitForPage<ManageTemplates>();
            Assert.Contains("T3 Tender Deal", Ui.Items<Template>(list).Select(x => x.Name));
            Assert.NotNull(Stored("T3 Tender Deal"));

            Ui.TapRow(list, x => ((Template)x).Name == "T3 Tender Deal");
            Ui.Click(Ui.Button(Ui.WaitForPage<AddTemplate>(), "Delete"));
            Ui.WaitForPage<ManageTemplates>();
            Assert.DoesNotContain("T3 Tender Deal", Ui.Items<Template>(list).Select(x => x.Name));
            Assert.Null(Stored("T3 Tender Deal"));
            // template.Id was read before the deletion, so this checks that the template's mapping
            // rows went with it.
            Assert.Empty(Mappings(template.Id));
        }

        [Fact]
        public void PencilOpensSectionTypesAndTheChoicesFollowItsChanges()
        {
            Ui.Home();
            Ui.Menu("Templates");
            var manage = Ui.WaitForPage<ManageTemplates>();
            Ui.Add(manage);
            var add = Ui.WaitForPage<AddTemplate>();
            Ui.Find<Entry>(add, "txtTitle").Text = "T3 Pitch";
            // The pencil opens Section Types over the unsaved template; its typed title is still
            // there when the test comes back and saves.
            Ui.Tap(Ui.Find<View>(add, "pencilIcon"));
            var types = Ui.WaitForPage<ManageCategories>();
            Ui.Add(types);
            var type = Ui.WaitForPage<AddCategory>();
            Ui.Find<Entry>(type, "txtTitle").Text = "T3 Pitch Type";
            Ui.Toggle(type, x => ((TemplateSection)x).Name == "Introduction - Motivation");
            Ui.Click(Ui.Button(type, "Save"));
            Ui.WaitForPage<ManageCategories>();
            Ui.Back();
            Ui.WaitForPage<AddTemplate>();
            Ui.Toggle(add, x => ((TemplateCategory)x).Name == "T3 Pitch Type");
            Ui.Click(Ui.Button(add, "Save"));
            var list = Ui.Find<ListView>(Ui.WaitForPage<ManageTemplates>(), "listViewTemplates");
            Assert.Contains("T3 Pitch", Ui.Items<Template>(list).Select(x => x.Name));
            // The new template also shows in the home page's list, reached through
            // App.StartPageRef.
            Assert.Contains("T3 Pitch", Ui.Items<Template>(Ui.Find<ListView>(App.StartPageRef, "listViewTemplates")).Select(x => x.Name));

            // The section type goes on Section Types while the template's editor waits below.
            Ui.TapRow(list, x => ((Template)x).Name == "T3 Pitch");
            var edit = Ui.WaitForPage<AddTemplate>();
            // The edit page shows the saved choice: only the section type created above.
            Assert.Equal(new[] { "T3 Pitch Type" }, Ui.Options(edit, true));
            Ui.Tap(Ui.Find<View>(edit, "pencilIcon"));
            Ui.ContextAction(Ui.Find<ListView>(Ui.WaitForPage<ManageCategories>(), "listViewCategories"), x => ((TemplateCategory)x).Name == "T3 Pitch Type", "Delete");
            Ui.Back();
            Ui.WaitForPage<AddTemplate>();
            // The options no longer include the deleted type.
            Assert.DoesNotContain("T3 Pitch Type", Ui.Options(edit));
            // Cancel leaves without saving, and the template is then removed through the list's
            // context action.
            Ui.Click(Ui.Button(edit, "Cancel"));

            Ui.ContextAction(list, x => ((Template)x).Name == "T3 Pitch", "Delete");
            Assert.DoesNotContain("T3 Pitch", Ui.Items<Template>(list).Select(x => x.Name));
            Assert.DoesNotContain("T3 Pitch", Ui.Items<Template>(Ui.Find<ListView>(App.StartPageRef, "listViewTemplates")).Select(x => x.Name));
            Assert.Null(Stored("T3 Pitch"));
        }
    }
}
