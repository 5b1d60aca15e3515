// Stand-in for the MoPub ads SDK (MoPubBase, MoPubAndroid, MoPubManager): an ad network that prints what the game asks of it.
// A created banner is filled k_LoadSeconds later, and banners are shown and hidden (printed). An
// interstitial request is filled k_LoadSeconds later; a shown one is closed by its viewer k_ViewSeconds later. As the SDK does, the
// manager object sends its events on a later frame, never inside the call that asked for them.
using System;
using System.Collections.Generic;
using UnityEngine;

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
    private const float k_LoadSeconds = 2f;
    private const float k_ViewSeconds = 2f;
    private const float k_BannerHeight = 50f;

    private static readonly HashSet<string> s_Loaded = new HashSet<string>();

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
        Engine.Output("[ads] banner created " + adUnitId + " at " + position);
        MoPubManager.Later(k_LoadSeconds, "banner loaded " + adUnitId + " height " + k_BannerHeight, () => MoPubManager.AdLoaded(adUnitId, k_BannerHeight));
    }

    public static void ShowBanner(string adUnitId, bool shouldShow)
    {
        Engine.Output("[ads] banner " + (shouldShow ? "shown " : "hidden ") + adUnitId);
    }

    public static void RequestInterstitialAd(string adUnitId, string keywords, string userDataKeywords)
    {
        Engine.Output("[ads] interstitial requested " + adUnitId);
        MoPubManager.Later(k_LoadSeconds, "interstitial loaded " + adUnitId, () =>
        {
            s_Loaded.Add(adUnitId);
            MoPubManager.InterstitialLoaded(adUnitId);
        });
    }

    public static void ShowInterstitialAd(string adUnitId)
    {
        if (!s_Loaded.Remove(adUnitId))
        {
            return;
        }
        MoPubManager.Later(0f, "interstitial shown " + adUnitId, () => MoPubManager.InterstitialShown(adUnitId));
        MoPubManager.Later(k_ViewSeconds, "interstitial dismissed " + adUnitId, () => MoPubManager.InterstitialDismissed(adUnitId));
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

    internal static void SdkInitialized(string adUnitId) => OnSdkInitializedEvent?.Invoke(adUnitId);
    internal static void AdLoaded(string adUnitId, float height) => OnAdLoadedEvent?.Invoke(adUnitId, height);
    internal static void InterstitialLoaded(string adUnitId) => OnInterstitialLoadedEvent?.Invoke(adUnitId);
    internal static void InterstitialShown(string adUnitId) => OnInterstitialShownEvent?.Invoke(adUnitId);
    internal static void InterstitialDismissed(string adUnitId) => OnInterstitialDismissedEvent?.Invoke(adUnitId);

    // After the seconds given (at least a frame), as the SDK's hidden object does: prints the note and sends the event.
    internal static void Later(float seconds, string note, Action send)
    {
        Engine.Later(seconds, () =>
        {
            Engine.Output("[ads] " + note);
            send();
        });
    }
}
