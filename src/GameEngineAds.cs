// Stand-in for the ad service (interstitial and banner ads), which can't be had here: no ad is
// shown. An interstitial raises OnShowInterstitial and then OnHideInterstitial, as if it was shown
// and closed; the banner is plain state (shown, size, side) whose changes raise OnAdBannerChanged.
using UnityEngine;

public class GameEngineAds : GameEngineSingleton<GameEngineAds>
{
    public delegate void AdDelegate();
    public static event AdDelegate OnShowInterstitial;
    public static event AdDelegate OnHideInterstitial;
    public static event AdDelegate OnAdBannerChanged;

    public bool bannerShown;
    public bool bannerOnTop;
    public Rect bannerDimensions;
    public bool bannerForcedHidden;
    public bool interstitialExpected;

    public void ShowInterstitial(string placement)
    {
        Debug.Log("GameEngineAds: interstitial " + placement);
        if (OnShowInterstitial != null)
        {
            OnShowInterstitial();
        }
        if (OnHideInterstitial != null)
        {
            OnHideInterstitial();
        }
    }

    public void WillShowInterstitial()
    {
        interstitialExpected = true;
    }

    public void WillHideInterstitial()
    {
        interstitialExpected = false;
    }

    /// <summary>
    /// Shows a banner of the given size (pixels) at the top or bottom of the screen.
    /// </summary>
    public void ShowBanner(Rect dimensions, bool onTop)
    {
        bannerShown = true;
        bannerDimensions = dimensions;
        bannerOnTop = onTop;
        BannerChanged();
    }

    public void HideBanner()
    {
        bannerShown = false;
        BannerChanged();
    }

    public void ForceHideBanner(bool hide)
    {
        bannerForcedHidden = hide;
        BannerChanged();
    }

    /// <summary>
    /// True with the banner's size while a banner is visible.
    /// </summary>
    public bool GetCurrentBannerDimensions(out Rect rc)
    {
        rc = bannerDimensions;
        return bannerShown && !bannerForcedHidden;
    }

    private void BannerChanged()
    {
        if (OnAdBannerChanged != null)
        {
            OnAdBannerChanged();
        }
    }
}
