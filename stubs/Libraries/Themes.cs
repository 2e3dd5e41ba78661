// Stand-in for Xamarin.Forms.Themes (Light theme): a ResourceDictionary holding the theme's styles
// that the app's pages ask for, i.e. the "Primary" button style class.
namespace Xamarin.Forms.Themes
{
    public class LightThemeResources : ResourceDictionary
    {
        public LightThemeResources()
        {
            var primary = new Style(typeof(Button)) { Class = "Primary", ApplyToDerivedTypes = true };
            primary.Setters.Add(new Setter { Property = Button.BackgroundColorProperty, Value = Color.FromHex("#2196F3") });
            primary.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.White });
            Add(primary);
        }
    }
}
