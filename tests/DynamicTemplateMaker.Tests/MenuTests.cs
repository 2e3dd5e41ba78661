/*
 * Checks the side menu's entries through the UI: restoring defaults behind a warning dialog,
 * purchases, promo codes, feedback, the about box, the logs list and the website links. Each test
 * starts from the home page with Ui.Home, opens a menu row with Ui.Menu and then reads the
 * resulting dialog, page, database rows, mail in the device outbox or printed screen lines. Tests
 * that change stored data undo it in finally blocks, except the restore test, which leaves the
 * bundled database plus one added template.
 */
using System;
using System.IO;
using System.Linq;
using DynamicTemplateMaker.Logic;
using DynamicTemplateMaker.Logic.Database.Entities;
using DynamicTemplateMaker.Logic.Database.Repositories;
using DynamicTemplateMaker.Views;
using Newtonsoft.Json;
using Plugin.InAppBilling;
using Xamarin.Forms;
using Xunit;

namespace DynamicTemplateMaker.Tests
{
    [Collection("App")]
    public class MenuTests
    {
        /// <summary>
        /// Template names from the start page's list, in list order.
        /// </summary>
        static string[] HomeTemplates() => Ui.Items<Template>(Ui.Find<ListView>(App.StartPageRef, "listViewTemplates")).Select(x => x.Name).ToArray();

        [Fact]
        public void RestoreDefaultsPutsTheBundledDatabaseBackAfterYesOnly()
        {
            Ui.Home();
            // The app's live database file in the device folder; the bundled copy is read from the
            // Assets folder of the test output.
            var file = Path.Combine(Ui.Device, "Documents", "DTMSQLite.db3");
            var bundled = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Assets", "DTMSQLite.db3"));
            var bundledTemplates = new[] { "Sales Manager Cover Letter", "Software Developer Cover Letter" };
            // Registration, a profile phone value and a new template each change the database, so
            // the file differs from the bundled one before the restore.
            Ui.Register("restore@example.com");
            var phone = UserProfileManager.Fields.Single(x => x.FieldName == "Phone");
            phone.Value = "555-0101";
            UserProfileManager.UpdateField(phone);
            Ui.AddTemplate("Quarry Lease Offer");
            var before = File.ReadAllBytes(file);
            Assert.NotEqual(bundled, before);

            Ui.Menu("Restore Defaults");
            // Answering No must leave the file byte for byte as before and keep the added template
            // on the home list.
            var warning = Ui.Answer("No");
            Assert.Equal("Warning", warning.Title);
            Assert.Equal(before, File.ReadAllBytes(file));
            Assert.Contains("Quarry Lease Offer", HomeTemplates());

            Ui.Menu("Restore Defaults");
            Ui.Answer("Yes");
            // The home list is waited for rather than read at once, and must hold exactly the
            // bundled templates in order.
            Ui.WaitFor(() => HomeTemplates().SequenceEqual(bundledTemplates), 10, "the bundled templates on the home list");
            // After Yes the file equals the bundled bytes, so the registration, profile value and
            // added template are all gone and the side menu is back to its unregistered state.
            Assert.Equal(bundled, File.ReadAllBytes(file));
            Assert.Equal("Guest user", Ui.Find<Label>(App.LeftNavigationRef, "lblUserName").Text);
            Assert.True(Ui.Find<Button>(App.LeftNavigationRef, "btnRegister").IsVisible);
            Ui.Menu("Templates");
            Assert.Equal(bundledTemplates, Ui.Items<Template>(Ui.Find<ListView>(Ui.WaitForPage<ManageTemplates>(), "listViewTemplates")).Select(x => x.Name));
            Ui.Home();
            Ui.Click(Ui.Button(App.StartPageRef, "Profile"));
            var entries = Ui.All<Entry>(Ui.WaitForPage<UserProfileWizard>()).ToList();
            // The profile wizard shows six entries, all empty after the restore.
            Assert.Equal(6, entries.Count);
            Assert.All(entries, x => Assert.True(string.IsNullOrEmpty(x.Text)));

            Ui.Home();
            // A template added afterwards must appear after the bundled ones, both on the home
            // list and in the table.
            Ui.AddTemplate("Gravel Pricing");
            Assert.Equal(bundledTemplates.Append("Gravel Pricing"), HomeTemplates());
            Assert.Equal(bundledTemplates.Append("Gravel Pricing"), BaseRepository.connection.Table<Template>().ToList().Select(x => x.Name));
        }

        [Fact]
        public void PurchaseIsStoredOnlyWhenPaid()
        {
            Ui.Home();
            try
            {
                Ui.Menu("Purchase");
                var page = Ui.WaitForPage<PurchaseView>();
                var email = Ui.Find<Entry>(page, "txtEmail");
                var buy = Ui.Find<Button>(page, "btnPurchaseAdFree");
                // Addresses lacking the @ or the dot in the domain are each refused with the same
                // dialog.
                foreach (var bad in new[] { "buyer.example.com", "buyer@example" })
                {
                    email.Text = bad;
                    Ui.Click(buy);
                    Assert.Equal("Please enter valid Email.", Ui.Answer("Ok").Message);
                }

                var lines = Ui.Mark();
                email.Text = "buyer@example.com";
                Ui.Click(buy);
                // Without a prepared success the purchase does not complete: a toast is printed
                // and no purchase row is stored.
                Ui.WaitFor(() => lines().Contains("Toast: The purchase did not complete."), 10, "the unpaid toast");
                Assert.Empty(new PurchaseItemRepository().GetItems());

                // Makes the next purchase succeed, after which the page shows its purchase list
                // holding the one ad-free product.
                CrossInAppBilling.SucceedNextPurchase();
                Ui.Click(buy);
                var list = Ui.Find<ListView>(page, "listViewPurchases");
                Ui.WaitFor(() => list.IsVisible, 10, "the purchase listed");
                Assert.Equal("quickproposal.adfree", list.ItemsSource.Cast<PurchaseItem>().Single().ProductId);
                // A paid purchase also mails the owner; the ?. with == true keeps polling while no
                // matching mail exists yet.
                Ui.WaitFor(() => Ui.Mail("owner@mailer.example")?.Contains("User Email -  buyer@example.com. Status - Purchased") == true, 10, "the owner's mail");
            }
            finally
            {
                // Removes the stored purchase even when an assert failed.
                new PurchaseItemRepository().Clear();
            }
        }

        [Fact]
        public void EnterPromoStoresAValidCodeAndShowsTheServersRefusals()
        {
            Ui.Home();
            var repo = new NameValueRepository();
            try
            {
                Ui.Menu("Enter Promo");
                var page = Ui.WaitForPage<EnterPromo>();
                var code = Ui.Find<Entry>(page, "txtPomoCode");
                var error = Ui.Find<Label>(page, "lblError");
                // An unknown code shows the invalid message in the error label.
                code.Text = "NOSUCHCODE";
                Ui.Click(Ui.Find<Button>(page, "btnOk"));
                Assert.True(error.IsVisible);
                Assert.Equal("Invalid promo code.", error.Text);
                // An expired code shows its expiry in the error label, and nothing is stored under
                // PromoCode.
                code.Text = "OLDPROMO";
                Ui.Click(Ui.Find<Button>(page, "btnOk"));
                Assert.Equal("Promo code expired on 2020-01-01.", error.Text);
                Assert.Null(repo.GetItemByFieldName("PromoCode"));

                // The valid code is typed with surrounding spaces; it is stored trimmed, as JSON
                // under PromoCode, together with its expiry date.
                code.Text = " WELCOME2027 ";
                Ui.Click(Ui.Find<Button>(page, "btnOk"));
                Assert.True(Ui.Find<Label>(page, "lblSuccess").IsVisible);
                Assert.False(error.IsVisible);
                var stored = JsonConvert.DeserializeObject<JsonPromoCode>(repo.GetItemByFieldName("PromoCode").FieldValue);
                Assert.Equal("WELCOME2027", stored.Code);
                Assert.Equal(new DateTime(2099, 12, 31), stored.ExpiryDate);
            }
            finally
            {
                // The ?. covers a run in which no code was stored.
                repo.GetItemByFieldName("PromoCode")?.Delete();
            }
        }

        [Fact]
        public void FeedbackShowsTheRatingPrompt()
        {
            Ui.Home();
            Ui.Menu("Feedback");
            // Feedback opens a dialog of kind "Rating prompt", answered with "No thanks".
            Assert.Equal("Rating prompt", Ui.Answer("No thanks").Kind);
        }

        [Fact]
        public void AboutShowsVersionAndDate()
        {
            Ui.Home();
            Ui.Menu("About");
            var about = Ui.Answer("Cancel");
            Assert.Equal("About", about.Title);
            // The message puts the name and version line and the date line together, joined by the
            // platform's newline.
            Assert.Equal("QuickProposal 1.0" + Environment.NewLine + "Date: 2018-01-01", about.Message);
        }

        [Fact]
        public void LogsListShowAndClearWhatTheAppLogged()
        {
            Ui.Home();
            try
            {
                // The user service refuses a registration without an e-mail, and the app logs it.
                App.Home.IsPresented = true;
                Ui.Click(Ui.Find<Button>(App.LeftNavigationRef, "btnRegister"));
                var register = Ui.WaitForPage<EnterEmail>();
                // A code is first sent to a valid e-mail, then the e-mail box is emptied before
                // Verify, so the registration goes out without an e-mail.
                Ui.Find<Entry>(register, "txtCode").Text = Ui.SendCode(register, "logs@example.com");
                Ui.Find<Entry>(register, "txtEmail").Text = "";
                Ui.Click(Ui.Find<Button>(register, "btnVerify"));
                Assert.StartsWith("Error occured.", Ui.Answer("Ok").Message);
            }
            finally
            {
                // Removes any registration data even when an assert failed.
                new AppDataRepository().Clear();
            }
            Ui.Home();
            Ui.Menu("Logs");
            var page = Ui.WaitForPage<LogView>();
            var list = Ui.Find<ListView>(page, "listViewLogs");
            // The first listed log must be the one the failed registration call wrote.
            var entry = list.ItemsSource.Cast<LogItem>().First();
            Assert.EndsWith(" - Something unexpected happened in CreateMobileUser api call", entry.Content);
            // Tapping a log row shows its full content in a dialog answered with OK.
            Ui.TapRow(list, x => x == entry);
            Assert.Equal(entry.Content, Ui.Answer("OK").Message);

            // Clear removes every log row and swaps the list for the no-logs label.
            Ui.Click(Ui.Find<Button>(page, "btnClear"));
            Assert.Empty(new LogItemRepository().GetItems());
            Assert.True(Ui.Find<Label>(page, "lblNoLogs").IsVisible);
            Assert.False(list.IsVisible);
        }

        [Fact]
        public void WebsiteLinkAndCompanyLogoOpenTheBrowser()
        {
            Ui.Home();
            var lines = Ui.Mark();
            // The website button is found among the side menu's direct children, and the logo
            // image is tapped on the start page; each opening prints a Browser line.
            Ui.Click(((StackLayout)App.LeftNavigationRef.Content).Children.OfType<Button>().Single(x => x.Text == "Visit website"));
            Ui.Tap(Ui.Find<Image>(Ui.WaitForPage<StartPage>(), "imgSydaVexlogo"));
            // Exactly these two browser lines must be printed, in this order.
            Assert.Equal(new[] { "Browser: https://www.example.com/quickproposal", "Browser: https://www.example.org/" },
                lines().Where(x => x.StartsWith("Browser: ")));
        }
    }
}
