// Stand-in for the MoPub ads SDK (MoPubBase, MoPubAndroid, MoPubManager): a device with no ad network.
// The SDK initialises (that part is local), but ad requests reach no ad server: they stay unanswered,
// so no banner or interstitial ever loads or shows. (Answering "no fill" would make the game re-request
// an interstitial every second for ever.)
using System;

public class MoPubBase
{
    public enum AdPosition
    {
        TopLeft
    }

    public struct SdkConfiguration
    {
        public string AdUnitId;
    }
}

public class MoPubAndroid : MoPubBase
{
    public static void InitializeSdk(SdkConfiguration config)
    {
        MoPubManager.SdkInitialized(config.AdUnitId);
    }

    public static void LoadBannerPluginsForAdUnits(string[] adUnitIds)
    {
    }

    public static void LoadInterstitialPluginsForAdUnits(string[] adUnitIds)
    {
    }

    public static void LoadRewardedVideoPluginsForAdUnits(string[] adUnitIds)
    {
    }

    public static void CreateBanner(string adUnitId, AdPosition position)
    {
    }

    public static void ShowBanner(string adUnitId, bool shouldShow)
    {
    }

    public static void RequestInterstitialAd(string adUnitId, string keywords, string userDataKeywords)
    {
    }

    public static void ShowInterstitialAd(string adUnitId)
    {
    }
}

public static class MoPubManager
{
#pragma warning disable 67
    public static event Action<string> OnSdkInitializedEvent;

    public static event Action<string, float> OnAdLoadedEvent;
    public static event Action<string, string> OnAdFailedEvent;
    public static event Action<string> OnAdClickedEvent;
    public static event Action<string> OnAdExpandedEvent;
    public static event Action<string> OnAdCollapsedEvent;

    public static event Action<string> OnInterstitialLoadedEvent;
    public static event Action<string, string> OnInterstitialFailedEvent;
    public static event Action<string> OnInterstitialShownEvent;
    public static event Action<string> OnInterstitialClickedEvent;
    public static event Action<string> OnInterstitialDismissedEvent;
    public static event Action<string> OnInterstitialExpiredEvent;

    public static event Action<string> OnRewardedVideoLoadedEvent;
    public static event Action<string, string> OnRewardedVideoFailedEvent;
    public static event Action<string> OnRewardedVideoExpiredEvent;
    public static event Action<string> OnRewardedVideoShownEvent;
    public static event Action<string, string> OnRewardedVideoFailedToPlayEvent;
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
    public static event Action<string> OnRewardedVideoClosedEvent;
    public static event Action<string> OnRewardedVideoLeavingApplicationEvent;
#pragma warning restore 67

    internal static void SdkInitialized(string adUnitId)
    {
        if (OnSdkInitializedEvent != null)
        {
            OnSdkInitializedEvent(adUnitId);
        }
    }
}
