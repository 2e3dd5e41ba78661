/*
 * A Label whose constructors both set its font family to the shared FontAwesome name; one of them
 * also sets the initial text from its argument.
 */
namespace DynamicTemplateMaker.Controls
{
    using Xamarin.Forms;

    public class FontAwesomeLabel : Label
    {
        public static readonly string FontAwesomeName = "FontAwesome";

        public FontAwesomeLabel()
        {
            this.FontFamily = FontAwesomeName;
        }

        public FontAwesomeLabel(string fontAwesomeLabel = null)
        {
            this.FontFamily = FontAwesomeName;
            this.Text = fontAwesomeLabel;
        }
    }
}
