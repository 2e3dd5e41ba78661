/*
 * A login page that signs in with email and password through the IFirebaseAuthenticator platform
 * service and passes the resulting user id to a caller-supplied callback. Its web view shows the
 * configured demo site. Refresh binds the page to the newest stored AppData record. After a
 * successful login the page is popped from the home navigation stack before the callback runs, and
 * Register opens the configured sign-up page outside the app.
 */
using DynamicTemplateMaker.Interfaces;
using DynamicTemplateMaker.Logic;
using DynamicTemplateMaker.Logic.Database.Entities;
using DynamicTemplateMaker.Logic.Database.Repositories;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DynamicTemplateMaker.Views
{
    public partial class FirebaseLogin : ContentPage
    {
        AppDataRepository repo;
        AppData data;
        Action<string> callback;
        /// <summary>
        /// This constructor only builds the UI: repo, data and callback stay unset, and Refresh is
        /// not run.
        /// </summary>
        public FirebaseLogin()
        {
            InitializeComponent();
        }

        public FirebaseLogin(Action<string> callback)
        {
            InitializeComponent();

            repo = new AppDataRepository();
            this.Title = "Login";
            this.callback = callback;
            // Both the demo URL and the sign-up URL come from ConfigReader keys, not from code.
            webView.Source = ConfigReader.Keys["product-site-demo"];
            Refresh();
            if (string.IsNullOrEmpty(txtEmail.Text))
            {
                btnOk.IsEnabled = false;
            }
            else
            {
                btnOk.IsEnabled = true;
            }
            txtEmail.TextChanged += (sender, e) =>
            {
                if (string.IsNullOrEmpty(txtEmail.Text.Trim()))
                {
                    btnOk.IsEnabled = false;
                }
                else
                {
                    btnOk.IsEnabled = true;
                }
            };

        }

        public void Refresh()
        {
            var entries = repo.GetItems().OrderByDescending(x => x.Id);
            if (entries.Count() > 0)
            {
                data = entries.First();
            }
            else
            {
                data = new AppData();
            }

            // The binding context is set inside Refresh, so calling it again rebinds the page to
            // the current newest record.
            this.BindingContext = data;
        }

        private async void btnOk_Clicked(object sender, EventArgs e)
        {
            IDeviceFunction hud = DependencyService.Get<IDeviceFunction>();
            var email = txtEmail.Text.Trim();
            if (!string.IsNullOrEmpty(email) && email.Contains("@"))
            {
                hud.ShowHUD("Authenticating. Please wait...");

                IFirebaseAuthenticator authenticator = DependencyService.Get<IFirebaseAuthenticator>();
                // The reply is either the user's local id or a string starting with "error:".
                string userLocalId = await authenticator.LoginWithEmailPassword(email, txtPassword.Text);

                // The HUD is dismissed before the result is checked, so it is gone before any
                // alert appears.
                hud.DismissHUD();

                if (userLocalId.StartsWith("error:"))
                {
                    await DisplayAlert("Error", "Error occured", "Ok", "Cancel").ConfigureAwait(false);
                }
                else
                {
                    // The page is popped first, so the callback runs after this page has left the
                    // navigation stack.
                    await App.Home.HomeNavigation.PopAsync();
                    callback.Invoke(userLocalId);
                }
            }
            else
            {
                await DisplayAlert("Error", "Please enter valid Email.", "Ok", "Cancel").ConfigureAwait(false);
            }
        }

        private async void btnRegister_Clicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(ConfigReader.Keys["web-signup-page"]));
        }
    }
}
