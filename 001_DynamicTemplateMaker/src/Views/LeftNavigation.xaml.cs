/*
 * Side menu of the master-detail shell. It shows the signed-in user or a guest label, lists the
 * menu entries, and sends each tapped entry to a page or action. Menu labels are string constants
 * used both as list items and as switch cases, so a label must match exactly for its action to
 * run. Most page actions push onto the home navigation stack and then close the flyout by clearing
 * IsPresented. Backup and restore from the server check sign-in first and offer a login page
 * instead. The constructor stores itself in App.LeftNavigationRef.
 */
using DynamicTemplateMaker.Interfaces;
using DynamicTemplateMaker.Logic;
using DynamicTemplateMaker.Logic.Database.Entities;
using DynamicTemplateMaker.Logic.Database.Repositories;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;

namespace DynamicTemplateMaker.Views
{
    public partial class LeftNavigation : ContentPage
    {
        private const string manageTemplates = "Templates";
        private const string manageSectionTypes = "Section Types";
        private const string manageSections = "Sections";
        private const string restoreDefaults = "Restore Defaults";
        private const string backupOnServer = "Backup";
        private const string restoreFromServer = "Restore";
        private const string purchase = "Purchase";
        private const string logs = "Logs";
        private const string about = "About";
        private const string feedback = "Feedback";
        private const string enterPromo = "Enter Promo";

        /// <summary>
        /// Read once from the "logging-enabled" config key. It decides whether the Logs entry is
        /// listed.
        /// </summary>
        private bool logEnabled;

        /// <summary>
        /// After RefreshControls this is never null, because a missing or unverified user is
        /// replaced by a guest placeholder.
        /// </summary>
        public AppData loginUser { get; set; }

        public LeftNavigation()
        {
            InitializeComponent();
            RefreshControls();
            // RefreshControls has already replaced a null user, so loginUser is set here.
            lblUserName.Text = loginUser.Name ?? loginUser.Email;
            // Convert.ToBoolean accepts "True" or "False" in any letter case and throws
            // FormatException on any other text.
            logEnabled = Convert.ToBoolean(ConfigReader.Keys["logging-enabled"]);
            SetupMenus();
            App.LeftNavigationRef = this;
        }

        /// <summary>
        /// Reads the current user again. A missing or unverified user shows as "Guest user" with
        /// the Register button visible.
        /// </summary>
        public void RefreshControls ()
        {
            loginUser = AppAuth.Get();
            if (loginUser == null || !loginUser.IsVerified)
            {
                loginUser = new AppData { Email = "Guest user" };
                btnRegister.IsVisible = true;
            }
            else btnRegister.IsVisible = false;
            // Falls back to the email when the name is null, so the guest placeholder shows "Guest
            // user".
            lblUserName.Text = loginUser.Name ?? loginUser.Email;
        }

        void SetupMenus()
        {
            // The order here is the order on screen. Logs is appended last, and only when logging
            // is enabled.
            var data = new List<string>
            {
                manageTemplates,
                manageSectionTypes,
                manageSections,
                restoreDefaults,
                purchase,
                enterPromo,
                feedback,
                about
        };
            if (logEnabled) data.Add(logs);
            listViewMenus.ItemsSource = data;
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e == null) return;
            // The tapped item is the menu label string, which is compared against the constants.
            switch (Convert.ToString(e.Item))
            {
                case manageSections:
                    ManageSections();
                    break;
                case manageSectionTypes:
                    ManageCategories();
                    break;
                case manageTemplates:
                    ManageTemplates();
                    break;
                case restoreDefaults:
                    RestoreDefaults();
                    break;
                case backupOnServer:
                    Backup();
                    break;
                case restoreFromServer:
                    RestoreFromServer();
                    break;
                case purchase:
                    Purchase();
                    break;
                case about:
                    ShowAboutPage();
                    break;
                case logs:
                    ViewLogs();
                    break;
                case enterPromo:
                    // EnterPromo gets this page as a reference back.
                    App.Home.HomeNavigation.PushAsync(new EnterPromo(this));
                    App.Home.IsPresented = false;
                    break;
                case feedback:
                    // If no platform registers an IRateMyApp implementation, the tap does nothing.
                    var rater = DependencyService.Get<IRateMyApp>();
                    if (rater != null) rater.ShowDialog();
                    break;
            }
            ((ListView)sender).SelectedItem = null;
        }

        void ViewLogs()
        {
            App.Home.HomeNavigation.PushAsync(new LogView());
            App.Home.IsPresented = false;
        }

        void ManageSections()
        {
            App.Home.HomeNavigation.PushAsync(new ManageSections());
            App.Home.IsPresented = false;
            AppAnalytics.LogActivity(AppAnalytics.AppEvent.ManageSections);
        }

        void ManageCategories()
        {
            App.Home.HomeNavigation.PushAsync(new ManageCategories());
            App.Home.IsPresented = false;
            AppAnalytics.LogActivity(AppAnalytics.AppEvent.ManageSectionTypes);
        }

        void ManageTemplates()
        {
            App.Home.HomeNavigation.PushAsync(new ManageTemplates());
            App.Home.IsPresented = false;
            AppAnalytics.LogActivity(AppAnalytics.AppEvent.ManageTemplates);
        }

        /// <summary>
        /// Asks first because the platform reset erases user data. The database is reset before the
        /// start page, the user display and the profile fields are refreshed, so they read the
        /// restored data.
        /// </summary>
        async void RestoreDefaults()
        {
            bool proceed = await DisplayAlert("Warning", "This will erase all user created data. Do you want to continue?", "Yes", "No");
            if (!proceed) return;
            DependencyService.Get<ISQLite>().RestoreDefaults();
            App.StartPageRef.RefreshList();
            RefreshControls();
            UserProfileManager.RefreshFields();
            AppAnalytics.LogActivity(AppAnalytics.AppEvent.RestoreDefaults);
        }

        /// <summary>
        /// Pops the home stack to its root and closes the flyout.
        /// </summary>
        void GoToHome()
        {
            App.Home.HomeNavigation.PopToRootAsync();
            App.Home.IsPresented = false;
        }

        void VisitWebsite(object sender, EventArgs e)
        {
            // new Uri throws UriFormatException if the product-site key is not an absolute URI.
            Device.OpenUri(new Uri(ConfigReader.Keys["product-site"]));
            AppAnalytics.LogActivity(AppAnalytics.AppEvent.VisitOurWebsite);
        }

        async void Backup()
        {
            // When the user is not signed in, they may open the login page, but the backup itself
            // is not started in that branch. The message asks them to try again.
            if (!AppAuth.IsLoggedIn)
            {
                var answer = await DisplayAlert("Warning", "This feature needs Google authentication. Please login and try again?", "Login", "Cancel")
                    .ConfigureAwait(false);
                if (answer == false) return;

                await App.Home.HomeNavigation.Navigation.PushModalAsync(new LoginPage());
            }
            else
                await Logic.Content.Backup();
        }

        /// <summary>
        /// Uses the same sign-in check as Backup, then restores through Logic.Content.
        /// </summary>
        async void RestoreFromServer()
        {
            if (!AppAuth.IsLoggedIn)
            {
                var answer = await DisplayAlert("Warning", "This feature needs Google authentication. Please login and try again?", "Login", "Cancel")
                    .ConfigureAwait(false);
                if (answer == false) return;

                await App.Home.HomeNavigation.Navigation.PushModalAsync(new LoginPage());
            }
            else
                await Logic.Content.RestoreFromServer();
        }

        /// <summary>
        /// Closes the flyout only after the push of the purchase page completes.
        /// </summary>
        async void Purchase()
        {
            await App.Home.HomeNavigation.Navigation.PushAsync(new PurchaseView());
            App.Home.IsPresented = false;
            AppAnalytics.LogActivity(AppAnalytics.AppEvent.Purchase);
        }


        /// <summary>
        /// EnterEmail is shown modally and gets this page as a reference back.
        /// </summary>
        async void Register(object sender, EventArgs e)
        {
            await App.Home.HomeNavigation.Navigation.PushModalAsync(new EnterEmail(this));
            AppAnalytics.LogActivity(AppAnalytics.AppEvent.RegisterLink);
        }

        /// <summary>
        /// Builds a two-line message from the appversion and appversiondate config keys.
        /// </summary>
        void ShowAboutPage ()
        {
            string message = $"QuickProposal {ConfigReader.Keys["appversion"]}{Environment.NewLine}Date: {ConfigReader.Keys["appversiondate"]}";
            DisplayAlert(about, message, "Cancel");
        }
    }
}
