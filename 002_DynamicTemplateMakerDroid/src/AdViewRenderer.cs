/*
 * Renders the shared AdView control as a native Android banner ad. When Xamarin.Forms attaches an
 * element and no native control exists yet, OnElementChanged builds the banner through
 * CreateNativeControl and hands that same view to SetNativeControl. CreateNativeControl sets the
 * banner's size, unit id and wrap-content layout, then sends the ad request. The banner is cached
 * in a field, so a second call on the same renderer returns the existing view without issuing
 * another request.
 */
using DynamicTemplateMaker.Controls;
using Android.Gms.Ads;
using Xamarin.Forms.Platform.Android;
using Android.Runtime;
using Android.Webkit;
using Android.Content;
using Android.OS;
using Android.App;
using Android.Widget;
using Android.Views;
using System.Security.Cryptography;

[assembly: Xamarin.Forms.ExportRenderer(typeof(DynamicTemplateMaker.Controls.AdView), typeof(DynamicTemplateMaker.Droid.AdViewRenderer))]
namespace DynamicTemplateMaker.Droid
{
    public class AdViewRenderer : ViewRenderer<Controls.AdView, global::Android.Gms.Ads.AdView>
    {
        string adUnitId = string.Empty;
        AdSize adSize = AdSize.Banner;
        global::Android.Gms.Ads.AdView adView;
        /// <summary>
        /// This is not an override of the base renderer's creator and is called only from
        /// OnElementChanged. Its return value is ignored there, because the adView field already
        /// holds the view.
        /// </summary>
        global::Android.Gms.Ads.AdView CreateNativeControl()
        {
            if (adView != null)
                return adView;
           
            adUnitId = "YOUR_BANNER_AD_UNIT_ID";
            adView = new global::Android.Gms.Ads.AdView(Context);
            adView.AdSize = adSize;
            adView.AdUnitId = adUnitId;

            LinearLayout.LayoutParams layout = new LinearLayout.LayoutParams(global::Android.Widget.LinearLayout.LayoutParams.WrapContent, global::Android.Widget.LinearLayout.LayoutParams.WrapContent);
            adView.LayoutParameters = layout;
            var ad = new AdRequest.Builder().AddTestDevice("TEST_DEVICE_ID_1").AddTestDevice("TEST_DEVICE_ID_2").Build();
            adView.LoadAd(ad);
            adView.AdListener = new CustomAdListener();
            return adView;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Controls.AdView> e)
        {
            base.OnElementChanged(e);
            // Control stays null until SetNativeControl runs, so later element changes keep the
            // existing banner instead of building another.
            if (Control == null)
            {
                CreateNativeControl();
                SetNativeControl(adView);
            }
          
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
