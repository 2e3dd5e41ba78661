/*
 * Drives the running app through its pages as a user would: registering an e-mail with a
 * verification code, and logging into an account to import one of its templates from the web
 * service. Both tests change state that other tests see: the local database, the navigation page's
 * controls and ConfigReader.Keys. Each test puts that state back, either in finally blocks or by
 * deleting the rows it created. The import test points nodejs-api-base at a local port it expects
 * to fail. It uses that address to check the failure toasts and that the HUD is dismissed, then
 * restores the real address for the download that succeeds.
 */
using System.Linq;
using System.Net.Http;
using System.Text;
using DynamicTemplateMaker.ContentProviders.Views;
using DynamicTemplateMaker.Logic.Database.Entities;
using DynamicTemplateMaker.Logic.Database.Repositories;
using DynamicTemplateMaker.Logic.Dtos;
using DynamicTemplateMaker.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using Template = DynamicTemplateMaker.Logic.Database.Entities.Template;

namespace DynamicTemplateMaker.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another. These tests share App's static
    /// pages, BaseRepository.connection and ConfigReader.Keys, so they must not overlap.
    /// </summary>
    [Collection("App")]
    public class AccountTests
    {
        [Fact]
        public void RegisterSendsCodeAndTheRightCodeRegistersTheUser()
        {
            Ui.Home();
            // Kept outside the try so that finally can refresh the same page after the user rows
            // are removed.
            var menu = App.LeftNavigationRef;
            try
            {
                Ui.Click(Ui.Find<Button>(menu, "btnRegister"));
                var page = Ui.WaitForPage<EnterEmail>();
                // An address without "@" must be refused before any code is sent.
                Ui.Find<Entry>(page, "txtEmail").Text = "reg.example.com";
                Ui.Click(Ui.Find<Button>(page, "btnOk"));
                Assert.Equal("Please enter valid Email.", Ui.Answer("Ok").Message);

                var code = Ui.SendCode(page, "reg@example.com");
                // Appending "1" makes the code differ from the one sent, so this first verify must
                // be rejected.
                Ui.Find<Entry>(page, "txtCode").Text = code + "1";
                Ui.Click(Ui.Find<Button>(page, "btnVerify"));
                Assert.Equal("Verification code is incorrect.", Ui.Answer("Ok").Message);

                Ui.Find<Entry>(page, "txtCode").Text = code;
                Ui.Click(Ui.Find<Button>(page, "btnVerify"));
                Ui.WaitFor(() => !(Ui.Current is EnterEmail), 10, "the e-mail page to close");
                // Single() also checks that registering stored exactly one AppData row.
                var user = new AppDataRepository().GetItems().Single();
                Assert.True(user.IsVerified);
                // The server's CreateMobileUser answers the same key again for an e-mail it
                // already knows. Posting it here therefore gives the key issued during
                // registration, which the stored ProviderKey must equal.
                var serverKey = new HttpClient().PostAsync("http://localhost:5080/MobileUsers/CreateMobileUser",
                    new StringContent("{\"email\":\"reg@example.com\"}", Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
                Assert.Equal(serverKey, user.ProviderKey);
                Assert.Equal("reg@example.com", Ui.Find<Label>(menu, "lblUserName").Text);
                Assert.False(Ui.Find<Button>(menu, "btnRegister").IsVisible);
            }
            finally
            {
                // Runs even when an assertion failed, so later tests start with no registered user
                // and with the register button shown again.
                new AppDataRepository().Clear();
                menu.RefreshControls();
            }
        }

        [Fact]
        public void ImportTemplatesFromAnAccount()
        {
            Ui.Home();
            var home = Ui.WaitForPage<StartPage>();
            Ui.Tap(Ui.Find<View>(home, "iconImportTemplate"));
            var login = Ui.WaitForPage<FirebaseLogin>();
            Ui.Find<Entry>(login, "txtEmail").Text = "alice@example.com";
            Ui.Find<Entry>(login, "txtPassword").Text = "wrong-pass";
            Ui.Click(Ui.Find<Button>(login, "btnOk"));
            // A wrong password must end in this alert, spelled as the app writes it, before the
            // right password is tried.
            Assert.Equal("Error occured", Ui.Answer("Ok").Message);
            Ui.Find<Entry>(login, "txtPassword").Text = "alice-pass-1";
            var service = ConfigReader.Keys["nodejs-api-base"];
            var lines = Ui.Mark();
            ListView list;
            Button download;
            try
            {
                // While the service can't be reached, the user is told and the HUD goes away, for the list and for a download.
                ConfigReader.Keys["nodejs-api-base"] = "http://localhost:9";
                Ui.Click(Ui.Find<Button>(login, "btnOk"));
                Ui.WaitFor(() => lines().Contains("Toast: The templates could not be loaded."), 10, "the failed list toast");
                Assert.Equal("HUD: dismissed", lines().Last(x => x.StartsWith("HUD")));
                Assert.False(Ui.Find<ListView>(Ui.WaitForPage<TemplateListGlobal>(), "listViewTemplates").IsVisible);
                // The address is restored before going back and logging in again, so the second
                // attempt loads the real list.
                ConfigReader.Keys["nodejs-api-base"] = service;
                Ui.Back();
                Ui.Click(Ui.Find<Button>(login, "btnOk"));

                list = Ui.Find<ListView>(Ui.WaitForPage<TemplateListGlobal>(), "listViewTemplates");
                Ui.WaitFor(() => list.IsVisible, 10, "the account's templates");
                var rows = list.ItemsSource.Cast<TemplateDetail>().ToList();
                Assert.Equal(new[] { "Website Redesign", "Mobile App Development" }, rows.Select(x => x.Name));
                // The first row holds "Website Redesign", following the order asserted just above,
                // so this is that template's download button.
                var cell = (ViewCell)((ITemplatedItemsView<Cell>)list).TemplatedItems[0];
                download = ((Grid)cell.View).Children.OfType<Button>().Single();
                // Only the download is made to fail here, because the list was already loaded from
                // the real address.
                ConfigReader.Keys["nodejs-api-base"] = "http://localhost:9";
                Ui.Click(download);
                Ui.WaitFor(() => lines().Contains("Toast: The template could not be downloaded."), 10, "the failed download toast");
                Assert.Equal("HUD: dismissed", lines().Last(x => x.StartsWith("HUD")));
            }
            finally
            {
                // Restored in finally so that a failed assertion does not leave later tests with
                // the failing address.
                ConfigReader.Keys["nodejs-api-base"] = service;
            }
            // The same button, now with the real address, performs the actual import.
            Ui.Click(download);
            var homeList = Ui.Find<ListView>(home, "listViewTemplates");
            Ui.WaitFor(() => homeList.ItemsSource.Cast<Template>().Any(x => x.Name == "Website Redesign"), 10, "home to list the import");

            // Reads the import straight from the database. The template's category mappings,
            // ordered by Sequence, give its section types, and each type's section mappings give
            // that type's sections.
            var db = BaseRepository.connection;
            var template = db.Table<Template>().ToList().Single(x => x.Name == "Website Redesign");
            var types = db.Table<TemplateCategoryMapping>().Where(x => x.TemplateId == template.Id).ToList().OrderBy(x => x.Sequence)
                .Select(m => db.Get<TemplateCategory>(m.CategoryId)).ToList();
            var sections = types.Select(t => db.Table<CategorySectionMapping>().Where(x => x.CategoryId == t.Id).ToList().OrderBy(x => x.Sequence)
                .Select(m => db.Get<TemplateSection>(m.SectionId)).ToList()).ToList();
            // The rows are deleted before the asserts, so a failing assert cannot leave the
            // imported template behind. RefreshList then drops it from the home list.
            template.Delete();
            types.ForEach(x => x.Delete());
            sections.SelectMany(x => x).ToList().ForEach(x => x.Delete());
            App.StartPageRef.RefreshList();

            // The server numbers section types and sections in the order its data file lists them.
            // So sections[1] holds the sections of the second type, "Pricing".
            Assert.Equal(new[] { "Introduction", "Pricing" }, types.Select(x => x.Name));
            Assert.Equal(new[] { "Fixed Price", "Hourly Rate" }, sections[1].Select(x => x.Name));
            Assert.StartsWith("The complete redesign is offered at a fixed price", sections[1][0].Content);
        }
    }
}
