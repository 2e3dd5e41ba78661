/*
 * Shows the stored purchase records and starts an ad-free purchase for an email through the
 * IInAppBilling platform service. The constructor fills the email box from the logged-in user
 * returned by AppAuth.Get. Without a logged-in user, the purchase button stays disabled until
 * non-blank text is typed. Any exception during setup is swallowed, so a failure can leave the
 * page partly set up.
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
    public partial class PurchaseView : ContentPage
    {
        PurchaseItemRepository repo;
        IInAppBilling inAppBilling;
        AppData loginUser;
        public PurchaseView()
        {
            // If a step throws, the later steps are skipped: for example, a failure in RefreshList
            // leaves the email unfilled and the text handler unattached.
            try
            {
                InitializeComponent();
                repo = new PurchaseItemRepository();
                this.Title = "Support this product";
                RefreshList();
                loginUser = AppAuth.Get();
                if (loginUser != null)
                {
                    txtEmail.Text = loginUser.Email;
                }
                else
                {
                    btnPurchaseAdFree.IsEnabled = false;
                }
                txtEmail.TextChanged += (sender, e) =>
                {
                    if (string.IsNullOrEmpty(txtEmail.Text.Trim()))
                    {
                        btnPurchaseAdFree.IsEnabled = false;
                    }
                    else
                    {
                        btnPurchaseAdFree.IsEnabled = true;
                    }
                };
            }
            catch (Exception)
            {

            }
        }

        public void RefreshList()
        {
            var purchasedItems = repo.GetItems().ToList();
            // Both branches keep the purchase button visible; only the list and the "no purchases"
            // label switch places.
            if (purchasedItems.Count() > 0)
            {
                listViewPurchases.ItemsSource = purchasedItems;
                listViewPurchases.IsVisible = true;
                btnPurchaseAdFree.IsVisible = true;
                lblNoPurchases.IsVisible = false;
            }
            else
            {
                lblNoPurchases.IsVisible = true;
                btnPurchaseAdFree.IsVisible = true;
                listViewPurchases.IsVisible = false;
            }
        }

        /// <summary>
        /// Clearing SelectedItem stops the tapped row from staying highlighted and lets the same
        /// row be tapped again.
        /// </summary>
        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            ((ListView)sender).SelectedItem = null;
        }

        private async void btnPurchaseAdFree_Clicked(object sender, EventArgs e)
        {
            var email = txtEmail.Text.Trim();
            // Both "@" and "." must appear somewhere in the email, in any order, so "a.b@c"
            // passes.
            if (!email.Contains("@") || !email.Contains("."))
            {
                await DisplayAlert("Error", "Please enter valid Email.", "Ok", "Cancel").ConfigureAwait(false);
                return;
            }
            AppAnalytics.LogActivity(AppAnalytics.AppEvent.PurchaseAdFreeButton);
            // The service is looked up on every click; if no platform implementation is
            // registered, nothing is purchased and no message is shown.
            inAppBilling = DependencyService.Get<IInAppBilling>();
            if (inAppBilling != null)
            {
                inAppBilling.Purchase(email);
            }
        }
    }
}
