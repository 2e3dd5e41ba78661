/*
 * Lets the user rename a wizard draft: the box starts with the Wizard's DraftTitle, Save writes
 * the edited text back to that Wizard and runs the callback before popping the page, and every
 * other exit pops the page without touching the title.
 */
using DynamicTemplateMaker.Logic.Database.Repositories;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DynamicTemplateMaker.Views {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DraftTitlePopup : Rg.Plugins.Popup.Pages.PopupPage {

		private Wizard parent;
		private Action callback;

		public DraftTitlePopup(Wizard parent, Action callback) {

			InitializeComponent();
			
			this.parent = parent;
			this.callback = callback;

			txtDraftName.Text = this.parent.DraftTitle;
		}

		protected override void OnAppearing() {

			base.OnAppearing();
		}

		private async void OnSave(object sender, EventArgs e) {

			var value = txtDraftName.Text;

			parent.DraftTitle = value;

			callback.Invoke();

			await App.Home.HomeNavigation.Navigation.PopAsync();
		}
		private void OnCloseButtonTapped(object sender, EventArgs e) {

			CloseAllPopup();
		}

		private void OnCancel(object sender, EventArgs e) {

			CloseAllPopup();
		}

		/// <summary>
		/// Returning false tells the popup library not to close the page itself, so CloseAllPopup's
		/// navigation pop is the only dismissal.
		/// </summary>
		protected override bool OnBackgroundClicked() {

			CloseAllPopup();

			return false;
		}

		private async void CloseAllPopup() {

			await App.Home.HomeNavigation.Navigation.PopAsync();
		}

	}
}
