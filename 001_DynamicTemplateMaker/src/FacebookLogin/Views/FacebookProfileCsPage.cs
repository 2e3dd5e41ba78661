/*
 * Runs a Facebook login inside a WebView and turns the result into a saved app user. The page
 * loads the OAuth dialog with response_type=token and checks every navigation for an access token
 * in the redirect URL. Once a token appears, the handler fetches the profile and sends it to the
 * IEmailVerification service. On success it stores the user locally as verified, refreshes the
 * calling LeftNavigation and closes two modal pages.
 */
using System;
using DynamicTemplateMaker.Logic.Database.Entities;
using FacebookLogin.ViewModels;
using Xamarin.Forms;
using DynamicTemplateMaker.Interfaces;
using DynamicTemplateMaker.Views;
using DynamicTemplateMaker;

namespace FacebookLogin.Views
{
    public class FacebookProfileCsPage : ContentPage
    {
        private LeftNavigation parent;
        private readonly string ClientId = "YOUR_FACEBOOK_APP_ID";
        public FacebookProfileCsPage(LeftNavigation parent)
        {
            this.parent = parent;
            BindingContext = new FacebookViewModel();
            Title = "Facebook Profile";
            BackgroundColor = Color.White;
            string authUrl = "https://www.facebook.com/dialog/oauth?scope=email&client_id=" +
                             ClientId +
                            "&display=popup&response_type=token&redirect_uri=https://www.facebook.com/connect/login_success.html";
            var webView = new WebView
            {
                Source = authUrl,
                HeightRequest = 1,
            };

            webView.Navigated += WebViewOnNavigated;
            Content = webView;
        }

        private async void WebViewOnNavigated(object sender, WebNavigatedEventArgs e)
        {
            // Navigations without a token, such as the login form itself, yield an empty string,
            // and the handler ignores them.
            var accessToken = ExtractAccessTokenFromUrl(e.Url);
            if (accessToken != String.Empty)
            {
                // A separate view model is used here rather than the page's BindingContext, so
                // this login does not update the bound profile.
                var vm = new FacebookViewModel();
                try
                {
                    await vm.SetFacebookUserProfileAsync(accessToken);
                }
                catch (Exception)
                {
                    // A failed profile request gets the same alert as a failed registration below.
                    await DisplayAlert("Error", "Error occured. Please make sure you are connected to internet and try again.", "Ok", "Cancel").ConfigureAwait(false);
                    return;
                }

                var appData = new AppData
                {
                    Email = vm.FacebookProfile.Email,
                    Name = vm.FacebookProfile.Name,
                    Provider = "Facebook",
                    ProviderKey = vm.FacebookProfile.Id
                };

                // The service returns the string "error" on failure. Any other value is taken as
                // the server-side key and replaces the Facebook id as ProviderKey before saving.
                var result = await DependencyService.Get<IEmailVerification>().SaveMobileUser(appData);

                if (result != "error")
                {
                    appData.IsVerified = true;
                    appData.ProviderKey = result;
                    appData.Save();
                    if (parent != null)
                        parent.RefreshControls();

                    // Pops twice, closing two stacked modal pages.
                    await App.Home.HomeNavigation.Navigation.PopModalAsync();
                    await App.Home.HomeNavigation.Navigation.PopModalAsync();
                }
                else
                {
                    await DisplayAlert("Error", "Error occured. Please make sure you are connected to internet and try again.", "Ok", "Cancel").ConfigureAwait(false);
                }
            }
        }

        private void SetPageContent(Models.FacebookProfile facebookProfile)
        {
            var stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };
            stackLayout.Padding = new Thickness(8, 30);
            stackLayout.Children.Add(new Label
            {
                Text = facebookProfile.Name,
                TextColor = Color.Black,
                FontSize = 22,
            });
            stackLayout.Children.Add(new Label
            {
                Text = facebookProfile.Id,
                TextColor = Color.Black,
                FontSize = 22
            });
            Content = stackLayout;
        }

        private string ExtractAccessTokenFromUrl(string url)
        {
            // A URL that lacks either marker gives an empty string.
            if (url.Contains("access_token") && url.Contains("&expires_in="))
            {
                var at = url.Replace("https://www.facebook.com/connect/login_success.html#access_token=",
                    "");

                // On Windows platforms the http prefix is stripped from the original URL instead,
                // overwriting the result above.
                if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows)
                {
                    at = url.Replace(
                        "http://www.facebook.com/connect/login_success.html#access_token=", "");
                }
                // Example: login_success.html#access_token=ABC&expires_in=5183 loses its prefix
                // and becomes ABC&expires_in=5183, and cutting at &expires_in= leaves ABC. If the
                // prefix does not match, the result is the whole URL up to &expires_in=.
                var accessToken = at.Remove(at.IndexOf("&expires_in="));
                return accessToken;
            }
            return string.Empty;
        }
    }
}
