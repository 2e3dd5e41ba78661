// Stand-in for Rg.Plugins.Popup: PopupPage is a ContentPage shown through Forms' own navigation
// (push/modal); a tap on the background (SendBackgroundClick) asks OnBackgroundClicked and closes the
// page when it answers true.
using System.Linq;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;

        protected virtual bool OnBackgroundClicked() => CloseWhenBackgroundIsClicked;

        public async void SendBackgroundClick()
        {
            if (!OnBackgroundClicked()) return;
            if (Navigation.ModalStack.LastOrDefault() == this) await Navigation.PopModalAsync();
            else if (Navigation.NavigationStack.LastOrDefault() == this) await Navigation.PopAsync();
        }
    }
}
