using Android.Gms.Ads;
using Android.App;
using Plugin.InAppBilling;
using Android.Gms.Ads.Identifier;
using System.Security.Cryptography;
using DynamicTemplateMaker.Models;
using Android.Gms.Ads.Purchase;
using DynamicTemplateMaker.Controls;
using Android.Runtime;

using Android.OS;
using Android.Support.V7.App;
using Com.Android.Vending.Billing;
using Org.Json;
using Android.Content;
using Xamarin.Forms;
using Android.Content.PM;
using Android.Service.Wallpaper;
using Android.Gms.Common.Apis;
using Android.Gms.Common;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Auth.Api.Signin;
using Java.Util;
using AndroidHUD;
using System.Net.Http;

namespace DynamicTemplateMaker.Droid
{
    public class AdInterstitial_Droid : Interfaces.IAdInterstitial
    {
        public AdInterstitial_Droid()
        {
            interstitialAd = new InterstitialAd(global::Android.App.Application.Context);
            interstitialAd.AdUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";           
            interstitialAd.AdListener = new CustomAddListener();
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
            if(interstitialAd.IsLoaded)
            {
                interstitialAd.Show();
            }
            LoadAd();
        }

        private class CustomAddListener : AdListener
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
