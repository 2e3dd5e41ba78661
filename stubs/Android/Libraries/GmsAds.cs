// Stand-in for Google Play services ads (Xamarin.GooglePlayServices.Ads, Android.Gms.Ads): there is no ad
// network here, so a load completes at once (OnAdLoaded) and showing an ad prints it.
using Android.Content;

namespace Android.Gms.Ads
{
    public abstract class AdListener
    {
        public virtual void OnAdClosed() { }
        public virtual void OnAdFailedToLoad(int errorCode) { }
        public virtual void OnAdLoaded() { }
        public virtual void OnAdLeftApplication() { }
        public virtual void OnAdOpened() { }
    }

    public class AdRequest
    {
        public class Builder
        {
            // Test devices only matter to the real ad network.
            public Builder AddTestDevice(string deviceId) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class InterstitialAd
    {
        public InterstitialAd(Context context) { }
        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }
        public bool IsLoaded { get; private set; }

        public void LoadAd(AdRequest request)
        {
            IsLoaded = true;
            AdListener?.OnAdLoaded();
        }

        // An interstitial is shown once; it must be loaded again before the next show.
        public void Show()
        {
            if (!IsLoaded) return;
            IsLoaded = false;
            AdListener?.OnAdOpened();
            Screen.Print("Ad: interstitial shown");
            AdListener?.OnAdClosed();
        }
    }

    public class AdView : Views.View
    {
        public AdView(Context context) : base(context) { }
        public AdSize AdSize { get; set; }
        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }

        public void LoadAd(AdRequest request)
        {
            Screen.Print("Ad: banner loaded");
            AdListener?.OnAdLoaded();
        }
    }
}
