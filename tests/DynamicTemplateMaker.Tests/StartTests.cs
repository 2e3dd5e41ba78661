/*
 * Checks the home page on arrival: its screen line, the two bundled cover letter templates in
 * listViewTemplates, and a Company Name field among the user profile fields.
 */
using System.Linq;
using DynamicTemplateMaker.Logic;
using DynamicTemplateMaker.Logic.Database.Entities;
using DynamicTemplateMaker.Views;
using Xamarin.Forms;
using Xunit;

namespace DynamicTemplateMaker.Tests
{
    [Collection("App")]
    public class StartTests
    {
        [Fact]
        public void StartShowsHomeWithBundledTemplatesAndProfileFields()
        {
            Ui.Home();
            var home = Ui.WaitForPage<StartPage>();
            Assert.Contains("Page: Quick Proposal Home", Android.Screen.Lines);
            // ItemsSource is read and cast directly, so every item in it must be a Template.
            var names = Ui.Find<ListView>(home, "listViewTemplates").ItemsSource.Cast<Template>().Select(x => x.Name).ToList();
            Assert.Contains("Sales Manager Cover Letter", names);
            Assert.Contains("Software Developer Cover Letter", names);
            Assert.Contains("Company Name", UserProfileManager.Fields.Select(x => x.FieldName));
        }
    }
}
