/*
 * Implements the shared interstitial-ad interface on Android and registers it with the
 * Xamarin.Forms DependencyService. Creating an instance builds the full-screen ad, attaches a
 * listener and starts loading it. ShowAd displays the ad only if loading has finished, then
 * requests the next ad in either case, so a later call can find one ready. The ad object is held
 * in a static field, so all instances share it and each new construction replaces it.
 */
using Android.Gms.Ads;
using Android.App;
using Plugin.InAppBilling;
using System.Security.Cryptography;
using DynamicTemplateMaker.Controls;
using Android.Runtime;

using Android.OS;
using Android.Content;
using Xamarin.Forms;
using Android.Content.PM;
using Android.Gms.Common.Apis;
using Android.Gms.Common;
using Android.Gms.Auth.Api.SignIn;
using AndroidHUD;
using System.Net.Http;

[assembly: Dependency(typeof(DynamicTemplateMaker.Droid.AdInterstitial_Droid))]
namespace DynamicTemplateMaker.Droid
{
    public class AdInterstitial_Droid : Interfaces.IAdInterstitial
    {
        public AdInterstitial_Droid()
        {
            interstitialAd = new InterstitialAd(global::Android.App.Application.Context);
            interstitialAd.AdUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";           
            interstitialAd.AdListener = new CustomAdListener();
            LoadAd();
        }
 
        static InterstitialAd interstitialAd;
        private void LoadAd()
        {
            
            var ad = new AdRequest.Builder().AddTestDevice("TEST_DEVICE_ID_1").AddTestDevice("TEST_DEVICE_ID_2").Build();
            interstitialAd.LoadAd(ad);
        }
        public void ShowAd()
        {
            // If the load has not completed yet, this call shows nothing and the request below
            // restarts loading.
            if(interstitialAd.IsLoaded)
            {
                interstitialAd.Show();
            }
            LoadAd();
        }

        private class CustomAdListener : AdListener
        {
            public override void OnAdClosed()
            {
                base.OnAdClosed();
            }

            public override void OnAdFailedToLoad(int errorCode)
            {
                base.OnAdFailedToLoad(errorCode);
            }

            public override void OnAdLoaded()
            {
                base.OnAdLoaded();
            }

            public override void OnAdLeftApplication()
            {
                base.OnAdLeftApplication();
            }

            public override void OnAdOpened()
            {
                base.OnAdOpened();
            }
        }
    }
}
