/*
 * An empty view type with no properties or behavior of its own.
 */
namespace DynamicTemplateMaker.Controls
{
    using Xamarin.Forms;

    public class AdView : View
    {
        public AdView()
        {

        }
    }
}
