/*
 * Lists the two floating action button sizes, Normal and Mini.
 */
using Xamarin.Forms;

namespace DynamicTemplateMaker.Views
{
    public enum FloatingActionButtonSize
    {
        Normal, Mini
    }
}
