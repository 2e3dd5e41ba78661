/*
 * Exercises the proposal wizard: its pages, navigation buttons, output text built from the
 * selected sections, and profile placeholders. It also covers copy, edit and email, the
 * registration prompt, the By Sections and By Section Type starts, and interstitial ads. Select
 * and Content work on a page's only list of wrapped sections. Output, Editor and Icon find
 * controls on the last page, where the proposal text is shown. Some tests change shared state,
 * such as a profile value or a stored promo code.
 */
using System.IO;
using System.Linq;
using DynamicTemplateMaker.Controls;
using DynamicTemplateMaker.Logic.Database.Entities;
using DynamicTemplateMaker.Logic.Database.Repositories;
using DynamicTemplateMaker.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace DynamicTemplateMaker.Tests
{
    [Collection("App")]
    public class WizardTests
    {
        /// <summary>
        /// Separator the output places after every selected section, the last one included:
        /// sections A and B give A + Nl2 + B + Nl2.
        /// </summary>
        static string Nl2 => System.Environment.NewLine + System.Environment.NewLine;

        /// <summary>
        /// Rows are WrappedSelection items around a TemplateSection; picking a selected row again
        /// clears it, as the tests below rely on.
        /// </summary>
        static void Select(Page page, string section) =>
            Ui.TapRow(Ui.All<ListView>(page).Single(), x => ((MultiSelectView<TemplateSection>.WrappedSelection<TemplateSection>)x).Item.Name == section);

        /// <summary>
        /// Skips FontAwesomeLabel icons, so the first plain label, the page heading, is returned.
        /// </summary>
        static string Title(Page page) => Ui.All<Label>(page).First(x => !(x is FontAwesomeLabel)).Text;
        /// <summary>
        /// The output label is the third child of the layout that also holds the editor; the two
        /// swap visibility in edit mode.
        /// </summary>
        static Label Output(Wizard wizard) => (Label)((StackLayout)Editor(wizard).Parent).Children[2];
        static Editor Editor(Wizard wizard) => Ui.All<Editor>(wizard.Children.Last()).Single();
        /// <summary>
        /// Searches the last page, the output page, whichever page is current.
        /// </summary>
        static Label Icon(Wizard wizard, string icon) => Ui.All<FontAwesomeLabel>(wizard.Children.Last()).First(x => x.Text == icon);

        static string Content(Page page, string section) =>
            Ui.All<ListView>(page).Single().ItemsSource.Cast<MultiSelectView<TemplateSection>.WrappedSelection<TemplateSection>>().Single(x => x.Item.Name == section).Item.Content;

        // Through the home page's Profile button: the user profile wizard's entry under the field's heading.
        static void SetProfile(string field, string value)
        {
            Ui.Click(Ui.Button(Ui.Nav.RootPage, "Profile"));
            var page = Ui.WaitForPage<UserProfileWizard>();
            // The profile wizard's current page wraps a StackLayout; each field's entry is two
            // views after its heading label.
            var views = ((StackLayout)((ScrollView)((ContentPage)page.CurrentPage).Content).Content).Children;
            ((Entry)views[views.IndexOf(views.First(x => x is Label l && l.Text == field)) + 2]).Text = value;
            Ui.Click(Ui.Button(page, "Save"));
        }

        [Fact]
        public void TemplateWizardHasAPagePerSectionTypeAndBuildsTextInPageOrder()
        {
            Ui.Home();
            var wizard = Ui.OpenTemplate("Sales Manager Cover Letter");
            // Two section-type pages from the bundled template come first, then the output page.
            Assert.Equal(new[] { "Sales Manager - Introduction", "Sales Manager - Closing Remarks", "Proposal content" },
                wizard.Children.Select(Title));
            // The first page has Next only, middle pages have Previous and Next, and the last page
            // has Previous only.
            Assert.Equal(new[] { "Next" }, wizard.ToolbarItems.Select(x => x.Text));

            Ui.Activate(wizard.ToolbarItems, "Next");
            Assert.Equal(new[] { "Previous", "Next" }, wizard.ToolbarItems.Select(x => x.Text));
            Select(wizard.CurrentPage, "Closing Remarks - Contact details");
            Ui.Activate(wizard.ToolbarItems, "Previous");
            Select(wizard.CurrentPage, "Introduction - Opening");
            Select(wizard.CurrentPage, "Introduction - Motivation");
            Select(wizard.CurrentPage, "Introduction - Opening");
            // Contact details was picked first, and Opening was picked twice, so it is off. The
            // output still lists page one's Motivation before page two's Contact details,
            // following page order rather than pick order.
            Assert.Equal(Content(wizard.Children[0], "Introduction - Motivation") + Nl2 + Content(wizard.Children[1], "Closing Remarks - Contact details") + Nl2, Output(wizard).Text);

            Ui.Activate(wizard.ToolbarItems, "Next");
            Ui.Activate(wizard.ToolbarItems, "Next");
            Assert.Same(wizard.Children.Last(), wizard.CurrentPage);
            Assert.Equal(new[] { "Previous" }, wizard.ToolbarItems.Select(x => x.Text));
            Ui.Activate(wizard.ToolbarItems, "Previous");
            Assert.Equal(new[] { "Previous", "Next" }, wizard.ToolbarItems.Select(x => x.Text));

            // HOME closes this wizard: the next wizard's navigation no longer reaches it.
            Ui.Activate(wizard.ToolbarItems, "Next");
            Ui.Click(Ui.Button(wizard.CurrentPage, "HOME"));
            Ui.WaitForPage<StartPage>();
            Ui.OpenTemplate("Sales Manager Cover Letter");
            Assert.Empty(wizard.ToolbarItems);
        }

        [Fact]
        public void RegisterPromptAfterRegistrationCountLaterGoesOnRegisterOpensEmailPage()
        {
            Ui.Home();
            var templates = Ui.Find<ListView>(Ui.Nav.RootPage, "listViewTemplates");
            // Each wizard counts a proposal; once registration-count (3) are made, the user is asked first.
            for (var i = 0; i < 4 && !Dialogs.Open.Any(); i++)
            {
                Ui.Home();
                Ui.TapRow(templates, x => ((Template)x).Name == "Sales Manager Cover Letter");
            }
            Assert.Equal("Register with us using your Email.", Ui.Answer("Later").Message);
            // Answering Later still opens the wizard at its first page.
            Assert.Equal("Sales Manager - Introduction", Title(Ui.WaitForPage<Wizard>().CurrentPage));

            Ui.Home();
            Ui.TapRow(templates, x => ((Template)x).Name == "Sales Manager Cover Letter");
            Ui.Answer("Register");
            Ui.WaitForPage<EnterEmail>();
            // After Register, the EnterEmail page appears while the main stack stays at its root,
            // so no wizard was pushed.
            Assert.Same(Ui.Nav.RootPage, Ui.Nav.CurrentPage);
        }

        [Fact]
        public void ProposalBySectionsAndBySectionType()
        {
            Ui.Home();
            Ui.Click(Ui.Button(Ui.Nav.RootPage, "By Sections"));
            var wizard = Ui.WaitForPage<Wizard>();
            Assert.Equal(new[] { "Choose Sections", "Proposal content" }, wizard.Children.Select(Title));
            Select(wizard.CurrentPage, "Skills - Languages");
            Select(wizard.CurrentPage, "Introduction - Key accounts");
            // Languages was chosen first, yet Key accounts comes first in the output, so the order
            // does not follow the picks.
            Assert.Equal(Content(wizard.CurrentPage, "Introduction - Key accounts") + Nl2 + Content(wizard.CurrentPage, "Skills - Languages") + Nl2, Output(wizard).Text);

            Ui.Home();
            Ui.Click(Ui.Button(Ui.Nav.RootPage, "By Section Type"));
            var types = Ui.WaitForPage<CategoriesList>();
            Ui.TapRow(Ui.Find<ListView>(types, "listViewCategories"), x => ((TemplateCategory)x).Name == "Software Developer - Skills");
            wizard = Ui.WaitForPage<Wizard>();
            // Nothing is left on the modal stack, so the type list is gone once the wizard opens.
            Assert.Empty(Ui.Nav.Navigation.ModalStack);
            Assert.Equal(new[] { "Software Developer - Skills", "Proposal content" }, wizard.Children.Select(Title));
            Select(wizard.CurrentPage, "Skills - Practices");
            Assert.Equal(Content(wizard.CurrentPage, "Skills - Practices") + Nl2, Output(wizard).Text);
        }

        [Fact]
        public void OutputPageFillsProfileFieldsThatHaveValues()
        {
            Ui.Home();
            SetProfile("Company Name", "Initech Test Ltd");
            var wizard = Ui.OpenTemplate("Sales Manager Cover Letter");
            Select(wizard.CurrentPage, "Introduction - Opening");
            // The selection page still shows the raw placeholder; only the last page fills in the
            // stored value.
            Assert.Contains("<<Company Name>>", Output(wizard).Text);
            wizard.CurrentPage = wizard.Children.Last();
            var text = Output(wizard).Text;
            // <<Title>> stays as written while Company Name is filled in.
            Assert.Contains("As <<Title>> at Initech Test Ltd, I have", text);
            Assert.DoesNotContain("<<Company Name>>", text);

            Ui.Home();
            // Sets Company Name back to empty for the tests that follow.
            SetProfile("Company Name", "");
        }

        [Fact]
        public void OutputPageCopyEditAndEmailUseTheEditedText()
        {
            Ui.Home();
            Ui.Click(Ui.Button(Ui.Nav.RootPage, "By Sections"));
            var wizard = Ui.WaitForPage<Wizard>();
            Select(wizard.CurrentPage, "Skills - Languages");
            Ui.Activate(wizard.ToolbarItems, "Next");
            var lines = Ui.Mark();
            Ui.Click(Ui.Button(wizard, "COPY"));
            // In the logged clipboard text, the two trailing newlines after the content appear as
            // backslash-n pairs.
            Assert.Contains("Clipboard: " + Content(wizard.Children[0], "Skills - Languages") + "\\n\\n", lines());
            Assert.Contains("Toast: Content copied to clipboard.", lines());

            var edit = Icon(wizard, Controls.Icon.FAPencil);
            Ui.Tap(edit);
            // While editing, the pencil becomes a lock, the editor shows and the output label
            // hides.
            Assert.Equal(Controls.Icon.FALock, edit.Text);
            Assert.True(Editor(wizard).IsVisible);
            Assert.False(Output(wizard).IsVisible);
            Editor(wizard).Text = "Edited proposal for Globex";
            lines = Ui.Mark();
            Ui.Click(Ui.Button(wizard, "COPY"));
            Assert.Contains("Clipboard: Edited proposal for Globex", lines());

            Editor(wizard).Text = "Edited again for Globex";
            // Edit/Readonly from the options sheet leaves edit mode: the label takes the editor's
            // latest text and the pencil comes back.
            Ui.OptionsSheet(wizard, "Edit/Readonly");
            Assert.False(Editor(wizard).IsVisible);
            Assert.Equal("Edited again for Globex", Output(wizard).Text);
            Assert.Equal(Controls.Icon.FAPencil, edit.Text);

            lines = Ui.Mark();
            Ui.OptionsSheet(wizard, "Copy/Email");
            Assert.Contains("Clipboard: Edited again for Globex", lines());
            // Copy/Email copies the edited text, and the log then shows a SEND intent with type
            // text/html.
            Assert.Contains(lines(), x => x.StartsWith("Intent: android.intent.action.SEND type=text/html"));

        }

        [Fact]
        public void NoSectionSelectedKeepsCopyAndOptionsDisabled()
        {
            Ui.Home();
            Ui.Click(Ui.Button(Ui.Nav.RootPage, "By Sections"));
            var wizard = Ui.WaitForPage<Wizard>();
            Select(wizard.CurrentPage, "Skills - Languages");
            Assert.True(Ui.Button(wizard, "COPY").IsEnabled);
            Select(wizard.CurrentPage, "Skills - Languages");
            Ui.Activate(wizard.ToolbarItems, "Next");
            // Selecting and then clearing the only section leaves nothing selected, so the output
            // shows this message and COPY and Options are disabled.
            Assert.Equal("No section selected.", Output(wizard).Text);
            Assert.False(Ui.Button(wizard, "COPY").IsEnabled);
            Assert.False(Ui.Button(wizard, "Options").IsEnabled);
        }

        [Fact]
        public void InterstitialAdWhenHomeShowsAfterOutputPageButNotWithValidPromoCode()
        {
            Ui.Home();
            var lines = Ui.Mark();
            Ui.Click(Ui.Button(Ui.Nav.RootPage, "By Sections"));
            Ui.Home();
            // Going home from a wizard that never reached the output page shows no interstitial.
            Assert.DoesNotContain("Ad: interstitial shown", lines());
            Ui.Click(Ui.Button(Ui.Nav.RootPage, "By Sections"));
            Ui.Activate(Ui.WaitForPage<Wizard>().ToolbarItems, "Next");
            Ui.Home();
            // Reaching the output page first makes the next return home show one.
            Assert.Contains("Ad: interstitial shown", lines());

            Ui.TapRow(Ui.Find<ListView>(App.LeftNavigationRef, "listViewMenus"), x => (string)x == "Enter Promo");
            var promo = Ui.WaitForPage<EnterPromo>();
            Ui.Find<Entry>(promo, "txtPomoCode").Text = "WELCOME2027";
            Ui.Click(Ui.Find<Button>(promo, "btnOk"));
            // The promo page reports success, and the code is stored under the field name
            // PromoCode through NameValueRepository.
            Assert.True(Ui.Find<Label>(promo, "lblSuccess").IsVisible);
            var repo = new NameValueRepository();
            // The finally block deletes the stored PromoCode entry, so it does not outlast this
            // test even when an assertion fails.
            try
            {
                Ui.Home();
                lines = Ui.Mark();
                Ui.Click(Ui.Button(Ui.Nav.RootPage, "By Sections"));
                Ui.Activate(Ui.WaitForPage<Wizard>().ToolbarItems, "Next");
                Ui.Home();
                // With the promo code stored, the same path shows no interstitial.
                Assert.DoesNotContain("Ad: interstitial shown", lines());
            }
            finally { repo.DeleteItem(repo.GetItemByFieldName("PromoCode").Id); }
        }
    }
}
