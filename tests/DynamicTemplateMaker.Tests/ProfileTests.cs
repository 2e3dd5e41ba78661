/*
 * Exercises user profile fields from two places: the Insert Profile Field list opened from an
 * unsaved new section, and the home page's Profile wizard. NewSection and OpenFields set up the
 * section editor and the field list, and Value reads UserProfileManager.Fields, the same list the
 * screens change. These fields outlive a single test, and xUnit runs the App collection one test
 * at a time. So the tests that rewrite the fields restore the earlier values in finally blocks.
 */
using System.Linq;
using DynamicTemplateMaker.Controls;
using DynamicTemplateMaker.Logic;
using DynamicTemplateMaker.Logic.Database.Entities;
using DynamicTemplateMaker.Logic.Database.Repositories;
using DynamicTemplateMaker.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace DynamicTemplateMaker.Tests
{
    [Collection("App")]
    public class ProfileTests
    {
        /// <summary>
        /// Leaves an unsaved AddSection page showing, with the given text typed into its txtContent
        /// editor; no test here saves it.
        /// </summary>
        static AddSection NewSection(string content)
        {
            Ui.Home();
            Ui.Menu("Sections");
            Ui.Add(Ui.WaitForPage<ManageSections>());
            var add = Ui.WaitForPage<AddSection>();
            Ui.Find<AdvancedEditor>(add, "txtContent").Text = content;
            return add;
        }

        /// <summary>
        /// Returns the list on the ProfileFieldList page opened from the section; callers reach
        /// that page's entries and buttons through list.Parent.
        /// </summary>
        static ListView OpenFields(AddSection add)
        {
            Ui.Click(Ui.Button(add, "Insert Profile Field"));
            return Ui.Find<ListView>(Ui.WaitForPage<ProfileFieldList>(), "listViewFields");
        }

        /// <summary>
        /// Returns null when no field has that name, which is how deletion is checked;
        /// SingleOrDefault throws if two fields share the name.
        /// </summary>
        static string Value(string field) => UserProfileManager.Fields.SingleOrDefault(x => x.FieldName == field)?.Value;

        [Fact]
        public void InsertProfileFieldPutsItAtTheCursor()
        {
            var add = NewSection("Call me. Regards, <<Name>>");
            var editor = Ui.Find<AdvancedEditor>(add, "txtContent");
            editor.Focus();
            ((EditorRenderer)Platform.GetRenderer(editor)).Control.SetSelection(8);
            var list = OpenFields(add);
            Ui.TapRow(list, x => ((UserProfileSection)x).FieldName == "Phone");
            Ui.Click(Ui.Button(list.Parent, "OK"));
            Ui.WaitForPage<AddSection>();
            Assert.Equal("Call me.<<Phone>> Regards, <<Name>>", editor.Text);
        }

        [Fact]
        public void ProfileFieldListAddsEditsAndDeletesFields()
        {
            var add = NewSection("Body ");
            var list = OpenFields(add);
            // Add New with a name and a value, then OK, both stores the field and inserts its
            // <<name>> placeholder into the section text.
            Ui.Click(Ui.Button(list.Parent, "Add New"));
            Ui.Find<Entry>(list.Parent, "txtNewFieldName").Text = "T3 Field";
            Ui.Find<Entry>(list.Parent, "txtNewFieldValue").Text = "first value";
            Ui.Click(Ui.Button(list.Parent, "OK"));
            Ui.WaitForPage<AddSection>();
            Assert.Equal("first value", Value("T3 Field"));
            Assert.Contains("<<T3 Field>>", Ui.Find<AdvancedEditor>(add, "txtContent").Text);

            list = OpenFields(add);
            // Tapping an existing row loads its value into the value entry; OK then replaces the
            // stored value rather than adding a second field with the same name.
            Ui.TapRow(list, x => ((UserProfileSection)x).FieldName == "T3 Field");
            Assert.Equal("first value", Ui.Find<Entry>(list.Parent, "txtNewFieldValue").Text);
            Ui.Find<Entry>(list.Parent, "txtNewFieldValue").Text = "FIRST VALUE";
            Ui.Click(Ui.Button(list.Parent, "OK"));
            Ui.WaitForPage<AddSection>();
            Assert.Equal("FIRST VALUE", Value("T3 Field"));

            list = OpenFields(add);
            Assert.Equal("FIRST VALUE", Ui.Items<UserProfileSection>(list).Single(x => x.FieldName == "T3 Field").Value);
            Ui.ContextAction(list, x => ((UserProfileSection)x).FieldName == "T3 Field", "Delete");
            Assert.DoesNotContain("T3 Field", Ui.Items<UserProfileSection>(list).Select(x => x.FieldName));
            Assert.Null(Value("T3 Field"));

            // With no fields at all, OK adds the typed field without Add New.
            var original = UserProfileManager.Fields.Select(x => (x.FieldName, x.Value)).ToList();
            // original keeps name and value pairs rather than the entities, so the finally block
            // can rebuild the fields after their rows are deleted.
            try
            {
                foreach (var field in original)
                    Ui.ContextAction(list, x => ((UserProfileSection)x).FieldName == field.FieldName, "Delete");
                // Closes the field list without animation so it can be opened again once every
                // field is gone.
                Ui.Nav.Navigation.PopModalAsync(false).Wait();
                list = OpenFields(add);
                // With no fields the list itself is hidden, and the name and value entries are
                // used directly.
                Assert.False(list.IsVisible);
                Ui.Find<Entry>(list.Parent, "txtNewFieldName").Text = "T3 Only Field";
                Ui.Find<Entry>(list.Parent, "txtNewFieldValue").Text = "only value";
                Ui.Click(Ui.Button(list.Parent, "OK"));
                Ui.WaitForPage<AddSection>();
                Assert.Equal(new[] { ("T3 Only Field", "only value") }, UserProfileManager.Fields.Select(x => (x.FieldName, x.Value)));
                Assert.Contains("<<T3 Only Field>>", Ui.Find<AdvancedEditor>(add, "txtContent").Text);
            }
            finally
            {
                // Runs even when an assertion fails: it removes whatever fields exist, then
                // re-adds each saved pair through UpdateField.
                UserProfileManager.Fields.ForEach(x => x.Delete());
                original.ForEach(x => UserProfileManager.UpdateField(new UserProfileSection { FieldName = x.FieldName, Value = x.Value }));
            }
        }

        [Fact]
        public void ProfileWizardShowsEveryFieldAndSaveFeedsTheProposal()
        {
            Ui.Home();
            Ui.Click(Ui.Button(App.StartPageRef, "Profile"));
            var wizard = Ui.WaitForPage<UserProfileWizard>();
            // The wizard holds one ContentPage whose ScrollView wraps a layout; its children are
            // the headings, the entries and, last, the Save button.
            var views = ((Layout<View>)((ScrollView)((ContentPage)wizard.Children.Single()).Content).Content).Children.ToList();
            var original = Value("Company Name");
            foreach (var field in UserProfileManager.Fields)
            {
                var heading = views.FindIndex(x => (x as Label)?.Text == field.FieldName);
                // Each field's entry sits two views after the Label that carries its name; a null
                // value is compared as an empty string.
                Assert.Equal(field.Value ?? "", ((Entry)views[heading + 2]).Text ?? "");
            }
            Assert.Equal("Save", ((Button)views.Last()).Text);
            Assert.Empty(wizard.ToolbarItems);
            try
            {
                ((Entry)views[views.FindIndex(x => (x as Label)?.Text == "Company Name") + 2]).Text = "T3 Widgets Ltd";
                Ui.Click((Button)views.Last());
                Ui.WaitForPage<StartPage>();
                // Reads straight from the SQLite table, so the check covers the stored row and not
                // only the in-memory field list.
                Assert.Equal("T3 Widgets Ltd", BaseRepository.connection.Table<UserProfileSection>().ToList().Single(x => x.FieldName == "Company Name").Value);

                var proposal = Ui.OpenTemplate("Sales Manager Cover Letter");
                Ui.Toggle(proposal.Children[0], x => ((TemplateSection)x).Name == "Introduction - Opening");
                proposal.CurrentPage = proposal.Children.Last();
                // With Introduction - Opening chosen, the last wizard page should show the newly
                // saved company name inside "at ...,".
                Assert.Contains(((IElementController)proposal.CurrentPage).Descendants().OfType<Label>(), x => x.Text?.Contains("at T3 Widgets Ltd,") == true);
            }
            finally
            {
                var field = UserProfileManager.Fields.Single(x => x.FieldName == "Company Name");
                field.Value = original;
                UserProfileManager.UpdateField(field);
            }
        }
    }
}
