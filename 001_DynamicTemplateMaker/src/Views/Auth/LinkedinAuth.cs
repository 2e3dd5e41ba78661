/*
 * Content page whose empty constructor adds no content or behavior.
 */
namespace DynamicTemplateMaker.Views.Auth
{
    using Xamarin.Forms;

    public class LinkedinAuth : ContentPage
    {
        public LinkedinAuth()
        {
            
        }
    }
}
