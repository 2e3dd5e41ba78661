/*
 * Starts the Xamarin.Forms app on Android and carries out device actions for the shared code.
 * OnCreate stores the activity and its asset manager in static fields before Forms starts, so code
 * built during startup, such as RateMyApp_Droid, can reach them. A storage export parked in
 * PrintData is finished once the permission is granted. Purchase and sign-in each show a toast and
 * return on failure, and save a local record only on success.
 */
using System;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Common.Apis;
using Android.OS;
using Android.Widget;
using DynamicTemplateMaker.Interfaces;
using DynamicTemplateMaker.Logic.Database.Entities;
using DynamicTemplateMaker.Logic.Database.Repositories;
using DynamicTemplateMaker.Views;
using Plugin.InAppBilling;
using Xamarin.Forms;

namespace DynamicTemplateMaker.Droid
{
    /// <summary>
    /// Declaring screen size and orientation changes means rotating the device does not recreate
    /// the activity, so OnCreate and LoadApplication do not run again.
    /// </summary>
    [Activity(Label = "QuickProposal", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        const string AdFreeProductId = "quickproposal.adfree";

        /// <summary>
        /// Null until OnCreate runs; static so code with no activity reference can open the app's
        /// assets.
        /// </summary>
        public static AssetManager AppAssets;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            MainActivitySingleton.AppActivity = this;
            AppAssets = Assets;
            global::Xamarin.Forms.Forms.Init(this, bundle);
            LoadApplication(new App());
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // Only the first grant result is checked; an empty result array leaves the export in
            // PrintData waiting.
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // The export that asked for the storage permission waits in PrintData and goes on once it is granted.
            if (grantResults.Length > 0 && grantResults[0] == Permission.Granted && PrintData.FileMemoryStream != null)
                DependencyService.Get<IDeviceFunction>().SaveTextAsync(PrintData.FileName, PrintData.ContentType, PrintData.FileMemoryStream);
        }

        /// <summary>
        /// Buys the ad-free subscription for the given email, keeps the purchase and tells the owner.
        /// </summary>
        public async void PurchaseAdFreeSubscription(string email)
        {
            var billing = CrossInAppBilling.Current;
            // Stays null if the store cannot be connected or any billing step throws, and the
            // check below then reports a failed purchase.
            InAppBillingPurchase purchase = null;
            try
            {
                if (await billing.ConnectAsync(ItemType.Subscription))
                    purchase = await billing.PurchaseAsync(AdFreeProductId, ItemType.Subscription, email);
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed, so the method still reaches the disconnect
                // and the null check.
                new LogItemRepository().Insert("Purchase failed: " + ex);
            }
            finally
            {
                await billing.DisconnectAsync();
            }
            if (purchase == null)
            {
                Toast.MakeText(ApplicationContext, "The purchase did not complete.", ToastLength.Short).Show();
                return;
            }
            // The "u" pattern gives yyyy-MM-dd HH:mm:ssZ; this one string is both stored and
            // hashed into the checksum, so the two agree.
            var purchaseTime = purchase.TransactionDateUtc.ToString("u");
            // Saved locally with a checksum over the package name and purchase time; the purchase
            // list is then refreshed only if it is the page on screen.
            new PurchaseItem
            {
                OrderId = purchase.Id,
                PackageName = PackageName,
                ProductId = purchase.ProductId,
                PurchaseState = (int)purchase.State,
                PurchaseToken = purchase.PurchaseToken,
                PurchaseTime = purchaseTime,
                PurchaseTimeLong = new DateTimeOffset(purchase.TransactionDateUtc).ToUnixTimeMilliseconds(),
                Checksum = DependencyService.Get<ICrypto>().CreateChecksum(PackageName, purchaseTime)
            }.Save();
            (App.Home.HomeNavigation.CurrentPage as PurchaseView)?.RefreshList();
            await DependencyService.Get<IEmailVerification>().EmailPurchaseAction(email, purchase.State.ToString());
        }

        /// <summary>
        /// Signs in with the device's Google account and saves it as the verified user.
        /// </summary>
        public async void GoogleSigninClick()
        {
            var options = new GoogleSignInOptions.Builder(GoogleSignInOptions.DefaultSignIn).RequestEmail().Build();
            GoogleSignInAccount account;
            try
            {
                // Silent sign-in shows no account picker; when it cannot sign in without one it
                // throws ApiException, caught below.
                account = await GoogleSignIn.GetClient(this, options).SilentSignInAsync();
            }
            catch (ApiException ex)
            {
                Toast.MakeText(ApplicationContext, "Google sign-in failed: " + ex.StatusCode, ToastLength.Short).Show();
                return;
            }
            // ProviderKey starts as the Google account id and is replaced by the key
            // SaveMobileUser returns.
            var appData = new AppData { Email = account.Email, Name = account.DisplayName, Provider = "Google", ProviderKey = account.Id };
            var providerKey = await DependencyService.Get<IEmailVerification>().SaveMobileUser(appData);
            // The literal "error" is how SaveMobileUser reports failure; nothing is saved locally
            // then.
            if (providerKey == "error")
            {
                Toast.MakeText(ApplicationContext, "Error occured. Please make sure you are connected to internet and try again.", ToastLength.Short).Show();
                return;
            }
            // The user is marked verified and stored only after the server call succeeded.
            appData.IsVerified = true;
            appData.ProviderKey = providerKey;
            appData.Save();
            App.LeftNavigationRef?.RefreshControls();
            App.SuccessfulLoginAction();
        }
    }

    public static class MainActivitySingleton
    {
        public static MainActivity AppActivity;
    }

    /// <summary>
    /// The export kept while the storage permission is asked for.
    /// </summary>
    public static class PrintData
    {
        public static string FileName;
        public static string ContentType;
        /// <summary>
        /// A non-null stream marks an export waiting for the storage permission; the file name and
        /// content type go with it to SaveTextAsync.
        /// </summary>
        public static MemoryStream FileMemoryStream;
    }
}
