// Stand-in for the mobile ad SDK: it fetches and shows no ad. It only keeps whether the banner
// is shown and whether the interstitial is loaded and how often it was shown, so that a run can show it.
namespace GoogleMobileAds.Api
{
    public class BannerView
    {
        public bool IsShown { get; private set; }

        // A banner shows as soon as its ad is loaded.
        public void LoadAd() => IsShown = true;

        public void Show() => IsShown = true;

        public void Hide() => IsShown = false;
    }

    public class InterstitialAd
    {
        bool loaded;

        public int TimesShown { get; private set; }

        public void LoadAd() => loaded = true;

        public bool IsLoaded() => loaded;

        // An interstitial is shown once; another must be loaded for the next time.
        public void Show()
        {
            loaded = false;
            TimesShown++;
        }
    }
}
