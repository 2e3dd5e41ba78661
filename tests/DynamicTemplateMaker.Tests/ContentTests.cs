/*
 * Exercises the app's content calls against the shared app, reading the SQLite tables directly
 * through BaseRepository.connection to check what Content and the pages wrote. The first test
 * rebuilds the tables from the bundled asset folders and checks the order of templates, section
 * types and sections. The second registers a user, backs up, changes local data, then restores
 * from the server and compares the tables with what the server kept. Both tests put back shared
 * state in finally blocks, because every class in the "App" collection shares one running app and
 * database.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using DynamicTemplateMaker.Logic;
using DynamicTemplateMaker.Logic.Database.Entities;
using DynamicTemplateMaker.Logic.Database.Repositories;
using DynamicTemplateMaker.Views;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xunit;

namespace DynamicTemplateMaker.Tests
{
    /// <summary>
    /// Joining the "App" collection gives this class the single AppFixture instance, and xUnit runs
    /// its tests one at a time with the collection's other classes rather than in parallel.
    /// </summary>
    [Collection("App")]
    public class ContentTests
    {
        [Fact]
        public void RestoreContentRebuildsTheTablesFromTheAssetFolders()
        {
            // Closes dialogs and pages a previous test left open, so the test starts from the home
            // page.
            Ui.Home();
            var db = BaseRepository.connection;
            var stats = db.Table<AppStatistics>().ToList(); // RestoreContent empties this table too
            try
            {
                // Called directly rather than from a menu, so its effect can be read back table by
                // table.
                Content.RestoreContent();
                var templates = db.Table<Template>().ToList();
                // Assert.Equal compares sequences item by item, so the templates must come back in
                // this order, not just with these names.
                Assert.Equal(new[] { "Sales Manager Cover Letter", "Software Developer Cover Letter" }, templates.Select(x => x.Name));
                // The Wizard shows a template's section types in the order of the mapping's Sequence,
                // which is the number the asset folder starts with (Sales_Manager/2_Closing_Remarks: second).
                var types = templates.Select(t => db.Table<TemplateCategoryMapping>().Where(x => x.TemplateId == t.Id).ToList()
                    .OrderBy(x => x.Sequence).Select(m => (m.Sequence, db.Get<TemplateCategory>(m.CategoryId))).ToList()).ToList();
                // types[0] belongs to the first template above; its Sequence values 1 and 2 come
                // from the folder prefixes.
                Assert.Equal(new[] { (1, "Sales Manager - Introduction"), (2, "Sales Manager - Closing Remarks") },
                    types[0].Select(x => (x.Sequence, x.Item2.Name)));
                Assert.Equal(new[] { (1, "Software Developer - Introduction"), (2, "Software Developer - Skills"), (3, "Software Developer - Closing Remarks") },
                    types[1].Select(x => (x.Sequence, x.Item2.Name)));
                // The second section type of the first template, the closing remarks, whose
                // sections are checked next.
                var closingId = types[0][1].Item2.Id;
                var closing = db.Table<CategorySectionMapping>().Where(x => x.CategoryId == closingId).ToList()
                    .Select(m => db.Get<TemplateSection>(m.SectionId)).ToList();
                // The two sections must come back in this order, and the first is compared next
                // with the text of 1_thank_you.txt.
                Assert.Equal(new[] { "Closing Remarks - Thank you", "Closing Remarks - Contact details" }, closing.Select(x => x.Name));
                // The section's content must equal the asset file's text unchanged, read here from
                // the assets copied to the test output folder.
                Assert.Equal(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Assets", "content", "proposal",
                    "Sales_Manager", "2_Closing_Remarks", "1_thank_you.txt")), closing[0].Content);
            }
            finally
            {
                // The restore emptied the statistics table, so each saved row is written again as
                // a new object with only its count and last usage date; ids are not copied.
                stats.ForEach(x => new AppStatistics { ProposalCount = x.ProposalCount, LastUsageDate = x.LastUsageDate }.Save());
                // Refreshes the home page's list so later tests see the rebuilt templates.
                App.StartPageRef.RefreshList();
            }
        }

        [Fact]
        public void BackupSendsTheTablesAndRestoreFetchesThem()
        {
            Ui.Home();
            try
            {
                // The service refuses a backup without a user's key, and has no backup for a new
                // user: both are errors, not successes.
                Assert.ThrowsAny<HttpRequestException>(() => Content.Backup().GetAwaiter().GetResult());
                // Registration creates the single AppData row whose provider key the server knows,
                // read next.
                Ui.Register("backup@example.com");
                Assert.ThrowsAny<HttpRequestException>(() => Content.RestoreFromServer().GetAwaiter().GetResult());
                // Single() fails the test if registration left no AppData row or more than one.
                var key = new AppDataRepository().GetItems().Single().ProviderKey;
                // Added before the backup so it can be deleted locally later and the restore can
                // be seen to bring it back.
                Ui.AddTemplate("Ferry Charter Bid");

                Content.Backup().Wait();
                // The backup is fetched straight from the server's restore endpoint with the
                // user's key, so the asserts below compare against what the server stored, not
                // what the app reports.
                var kept = JsonConvert.DeserializeObject<SyncData>(new HttpClient()
                    .GetStringAsync("http://localhost:5080/api/DataSync/RestoreUserData?providerKey=" + key).Result);
                var db = BaseRepository.connection;
                Assert.Equal("backup@example.com", kept.AppData.Email);
                // Both sides are sorted because only the contents, not the order, of the kept rows
                // are checked here.
                Assert.Equal(db.Table<Template>().ToList().Select(x => x.Name).OrderBy(x => x), kept.Templates.Select(x => x.Name).OrderBy(x => x));
                Assert.Equal(db.Table<TemplateSection>().ToList().Select(x => x.Content).OrderBy(x => x), kept.Sections.Select(x => x.Content).OrderBy(x => x));
                Assert.Equal(db.Table<TemplateCategoryMapping>().Count(), kept.TemplateCategoryMappings.Count());
                Assert.Equal(db.Table<CategorySectionMapping>().Count(), kept.CategorySectionMappings.Count());

                // After the backup, local data diverges three ways: a backed-up template is
                // deleted, a new template is added, and a section's text is changed and saved.
                db.Table<Template>().ToList().Single(x => x.Name == "Ferry Charter Bid").Delete();
                Ui.AddTemplate("Scratch After Backup");
                var section = db.Table<TemplateSection>().ToList().First();
                var text = section.Content;
                section.Content = "Edited after the backup";
                section.Save();

                Content.RestoreFromServer().Wait();
                Ui.Menu("Templates");
                // The Templates page must list exactly the server's templates in the server's
                // order, so the template added after the backup is gone.
                Assert.Equal(kept.Templates.Select(x => x.Name), Ui.Items<Template>(Ui.Find<ListView>(Ui.WaitForPage<ManageTemplates>(), "listViewTemplates")).Select(x => x.Name));
                Assert.Contains("Ferry Charter Bid", kept.Templates.Select(x => x.Name));
                // The edited section gets back its text from before the backup.
                Assert.Equal(text, db.Get<TemplateSection>(section.Id).Content);
                // Mapping rows are compared by id, template, category and sequence, in id order on
                // the server side and table order locally, so the restore has to keep the server's
                // ids.
                Assert.Equal(kept.TemplateCategoryMappings.OrderBy(x => x.Id).Select(x => (x.Id, x.TemplateId, x.CategoryId, x.Sequence)),
                    db.Table<TemplateCategoryMapping>().ToList().Select(x => (x.Id, x.TemplateId, x.CategoryId, x.Sequence)));
                Assert.Equal(kept.CategorySectionMappings.Count(), db.Table<CategorySectionMapping>().Count());
                // The restore leaves the backed-up user logged in.
                Assert.True(AppAuth.IsLoggedIn);
                Assert.Equal("backup@example.com", AppAuth.Get().Email);
            }
            finally
            {
                // Removing the AppData rows drops the registration, and the side menu is refreshed
                // so its controls no longer show the registered user.
                new AppDataRepository().Clear();
                App.LeftNavigationRef.RefreshControls();
            }
        }
    }
}
