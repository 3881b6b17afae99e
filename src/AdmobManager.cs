using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// Manages the banner and the interstitial ads
/// </summary>
public class AdmobManager : MonoBehaviour
{
    /// <summary>
    /// Singleton instance for the AdmobManager class
    /// </summary>
    private static AdmobManager instance = null;
    public static AdmobManager Instance
    {
        get { return instance; }
    }

    private BannerView bannerView = null;
    public BannerView BannerView
    {
        get { return bannerView; }
    }

    private InterstitialAd interstitial = null;
    public InterstitialAd Interstitial
    {
        get { return interstitial; }
    }

    private void Awake()
    {
        // Only one manager survives scene loads, so the ads loaded in one scene serve the next.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
    }

    /// <summary>
    /// Creates the banner and requests its ad
    /// </summary>
    public void LoadBanner()
    {
        bannerView = new BannerView();
        bannerView.LoadAd();
    }

    /// <summary>
    /// Creates the interstitial and requests its ad for the next game over
    /// </summary>
    public void LoadInterstitial()
    {
        interstitial = new InterstitialAd();
        interstitial.LoadAd();
    }
}
