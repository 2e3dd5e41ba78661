/*
 * Lets the user register an email by sending a random verification code and then confirming the
 * code the user types in. Refresh loads the newest stored AppData record into data, which becomes
 * the page's binding context, and shows the code-entry controls whenever such a record exists.
 * Pressing OK sends a new code through the IEmailVerification platform service. Pressing Verify
 * checks the typed code against the first stored record, saves the user remotely, marks the record
 * verified, refreshes the parent navigation and closes the modal page.
 */
using DynamicTemplateMaker.Interfaces;
using DynamicTemplateMaker.Logic;
using DynamicTemplateMaker.Logic.Database.Entities;
using DynamicTemplateMaker.Logic.Database.Repositories;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DynamicTemplateMaker.Views
{
    public partial class EnterEmail : ContentPage
    {
        AppDataRepository repo;
        AppData data;

        /// <summary>
        /// Can be null, so it is null-checked before RefreshControls is called after a successful
        /// verification.
        /// </summary>
        LeftNavigation parent;

        public EnterEmail(LeftNavigation parent)
        {
            InitializeComponent();
            this.parent = parent;
            repo = new AppDataRepository();
            this.Title = "Register Email";
            // Refresh has to run before the binding context is set, because it is what assigns
            // data; binding first would bind to null.
            Refresh();

            this.BindingContext = data;

            // This check runs after BindingContext is assigned, so any text already in the box
            // decides whether OK starts enabled.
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
                // Trim makes whitespace-only input count as empty, so "   " keeps OK disabled.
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
            // Records are sorted by Id from high to low, so First picks the record with the
            // highest Id.
            var entries = repo.GetItems().OrderByDescending(x => x.Id);
            if (entries.Count() > 0)
            {
                data = entries.First();
                // If any record exists, the code-entry controls show at once, even if no code was
                // sent in this session.
                VerifyMode();
            }
            else
            {
                data = new AppData();
                InitialMode();
            }
        }

        private async void btnOk_Clicked(object sender, EventArgs e)
        {
            lblCodeSent.IsVisible = false;
            lblInfo.IsVisible = false;

            IDeviceFunction hud = DependencyService.Get<IDeviceFunction>();

            var email = txtEmail.Text.Trim();
            // The check only needs a non-empty value that contains "@", so "a@b" passes.
            if (!string.IsNullOrEmpty(email) && email.Contains("@"))
            {
                hud.ShowHUD("Sending verification code. Please wait...");
                IEmailVerification emailVerification = DependencyService.Get<IEmailVerification>();
                // The code is sent as an unpadded number string, so 42 is sent as "42", not
                // "0042".
                string result = await emailVerification.EmailVerificationCode(email, GenerateRandomNo().ToString());
                // Only the exact string "success" counts as sent; any other reply shows the
                // connection error.
                if (result == "success")
                {
                    lblCodeSent.IsVisible = true;
                    lblInfo.IsVisible = true;
                    VerifyMode();
                }
                else
                {
                    await DisplayAlert("Error", "Error occured. Please make sure you are connected to internet and try again.", "Ok", "Cancel").ConfigureAwait(false);
                }
                // The HUD is only dismissed after the alert is closed or the labels are shown.
                hud.DismissHUD();
            }
            else
            {
                await DisplayAlert("Error", "Please enter valid Email.", "Ok", "Cancel").ConfigureAwait(false);
            }
        }

        void InitialMode()
        {
            lblCodeSent.IsVisible = false;
            lblInfo.IsVisible = false;
            boxVerify.IsVisible = false;
            lblEnterCode.IsVisible = false;
            txtCode.IsVisible = false;
            btnVerify.IsVisible = false;
        }

        void VerifyMode()
        {
            boxVerify.IsVisible = true;
            lblEnterCode.IsVisible = true;
            txtCode.IsVisible = true;
            btnVerify.IsVisible = true;
        }

        /// <summary>
        /// Random.Next excludes the upper bound, so codes run from 0 to 9998.
        /// </summary>
        int GenerateRandomNo()
        {
            int _min = 0;
            int _max = 9999;
            Random _rdm = new Random();
            return _rdm.Next(_min, _max);
        }

        private async void btnVerify_Clicked(object sender, EventArgs e)
        {
            // The check uses the first record as the repository returns it, which is not always
            // the highest-Id record that Refresh chose.
            var appData = repo.GetItems().FirstOrDefault();
            if (appData != null)
            {
                // A null code counts as empty, and spaces are trimmed, so " 1234 " matches a
                // stored "1234".
                if (appData.Code == (txtCode.Text ?? string.Empty).Trim())
                {
                    appData.Email = txtEmail.Text.Trim();

                    IEmailVerification emailVerification = DependencyService.Get<IEmailVerification>();
                    string providerKey = await emailVerification.SaveMobileUser(appData);

                    // "error" is the failure reply from SaveMobileUser; any other reply is stored
                    // as the provider key.
                    if (providerKey != "error")
                    {
                        appData.IsVerified = true;
                        appData.ProviderKey = providerKey;
                        repo.Update(appData);

                        // The parent is refreshed before the modal closes, so it shows the
                        // verified state once it is visible again.
                        if(parent != null)
                        {
                            parent.RefreshControls();
                        }
                        await App.Home.HomeNavigation.Navigation.PopModalAsync();
                    }
                    else
                    {
                        await DisplayAlert("Error", "Error occured. Please make sure you are connected to internet and try again.", "Ok", "Cancel").ConfigureAwait(false);
                    }
                }
                else
                {
                    await DisplayAlert("Error", "Verification code is incorrect.", "Ok", "Cancel").ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Closes the page without saving anything; the pop is not awaited.
        /// </summary>
        private void btnLater_Clicked(object sender, EventArgs e)
        {
            App.Home.HomeNavigation.Navigation.PopModalAsync();
        }
    }
}
