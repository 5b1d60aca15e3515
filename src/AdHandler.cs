/*
 * Runs MoPub banner and interstitial ads on Android for a Unity scene. Start begins SDK
 * initialization, and OnEnable subscribes to MoPubManager events. When the SDK reports it is
 * ready, the init callback marks it ready, picks phone or tablet ad unit IDs, loads plugins,
 * creates the banner and requests an interstitial. Callers use ShowBanner, HideBanner and
 * ShowInterstitial. Interstitial state moves through the callbacks: a loaded event allows a show,
 * a shown event blocks the next one, and a failure, dismissal or expiry requests a new ad one
 * second later. Rewarded video callbacks only log.
 */
using UnityEngine;

public class AdHandler : MonoBehaviour
{
    /// <summary>
    /// Cached instance that the Instance getter fills with FindObjectOfType the first time it is
    /// null. The getter stays null while no AdHandler is in the scene.
    /// </summary>
    private static AdHandler m_Instance;

    /// <summary>
    /// Minimum number of seconds between interstitial shows. IsInterstitialTimerExpired compares it
    /// against Time.time.
    /// </summary>
    private const float INTERSTITIAL_DELAY = 15f;

    /// <summary>
    /// Banner visibility as last asked for by ShowBanner or HideBanner. onAdLoadedEvent reapplies
    /// it after each banner load.
    /// </summary>
    private bool m_BannerShowing;

    /// <summary>
    /// Time.time of the last interstitial show. The SDK init callback sets it to -1.
    /// </summary>
    private float m_InterstitialShownTime;

    /// <summary>
    /// Set only in the SDK init callback. Until then it is false, so the ID getters return phone
    /// IDs.
    /// </summary>
    private bool m_IsTablet;

    /// <summary>
    /// True from the interstitial loaded event until the shown event.
    /// </summary>
    private bool m_InterstitialLoaded;

    /// <summary>
    /// Set only by the SDK init callback. Banner creation, banner showing, interstitial requests
    /// and interstitial showing all return early while it is false.
    /// </summary>
    private bool _sdkReady;

    public static AdHandler Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<AdHandler>();
            }
            return m_Instance;
        }
    }

    // Use this for initialization
    private void Start()
    {
        // Initialization finishes asynchronously through OnSdkInitializedEvent. Unity runs
        // OnEnable before Start on an enabled object, so the handler is already subscribed when
        // the event arrives.
        MoPubAndroid.InitializeSdk(new MoPubBase.SdkConfiguration { AdUnitId = "YOUR_MOPUB_AD_UNIT_ID" });
    }

    /// <summary>
    /// Picks the phone or tablet banner ID from DefaultSettings using m_IsTablet. Creating, showing
    /// and hiding the banner all use this same ID.
    /// </summary>
    public string GetBannerID()
    {
        string bannerId = null;
        if (!this.m_IsTablet)
        {
            bannerId = DefaultSettings.ADAndroidBannerPhone;
        }
        else
        {
            bannerId = DefaultSettings.ADAndroidBannerTablet;
        }
        return bannerId;
    }

    /// <summary>
    /// Picks the phone or tablet interstitial ID from DefaultSettings using m_IsTablet. Requesting
    /// and showing the interstitial both use this ID.
    /// </summary>
    public string GetInterstitialID()
    {
        string interstitialId = null;
        if (!this.m_IsTablet)
        {
            interstitialId = DefaultSettings.ADAndroidInterstitialPhone;
        }
        else
        {
            interstitialId = DefaultSettings.ADAndroidInterstitialTablet;
        }
        return interstitialId;
    }


    #region Ad requests and display

    /// <summary>
    /// Creates the banner at the top-left. It is called only from the SDK init callback.
    /// </summary>
    private void LoadBanner()
    {
        if (!_sdkReady)
            return;
        MoPubAndroid.CreateBanner(GetBannerID(), MoPubBase.AdPosition.TopLeft);
   }

    /// <summary>
    /// Invoke finds its target by its method name string, so renaming DoLoadInterstitial would stop
    /// every interstitial request without a compile error.
    /// </summary>
    private void LoadInterstitial()
    {
        base.Invoke("DoLoadInterstitial", 1f);
    }

    /// <summary>
    /// Requests an interstitial. m_InterstitialLoaded becomes true only when
    /// onInterstitialLoadedEvent arrives later.
    /// </summary>
    private void DoLoadInterstitial()
    {
        if (!_sdkReady)
            return;
        MoPubAndroid.RequestInterstitialAd(GetInterstitialID(), string.Empty, string.Empty);
    }

    /// <summary>
    /// Records the wish to show the banner, so a later banner load keeps it visible.
    /// </summary>
    public void ShowBanner()
    {
        if (!_sdkReady)
            return;
        MoPubAndroid.ShowBanner(GetBannerID(), true);
        m_BannerShowing = true;
    }

    /// <summary>
    /// Records the wish to hide the banner, so a later banner load keeps it hidden.
    /// </summary>
    public void HideBanner()
    {
        MoPubAndroid.ShowBanner(GetBannerID(), false);
        m_BannerShowing = false;
    }

    /// <summary>
    /// Does nothing unless the SDK is ready, an ad has loaded and 15 seconds have passed since the
    /// last show. The loaded flag is cleared later by onInterstitialShownEvent, not here.
    /// </summary>
    public void ShowInterstitial()
    {
        if (!_sdkReady)
            return;
        if (this.IsInterstitialReady())
        {
            MoPubAndroid.ShowInterstitialAd(GetInterstitialID());
            this.m_InterstitialShownTime = Time.time;
        }
    }

    /// <summary>
    /// For example, after a load with no earlier show (shown time -1), this returns true. Right
    /// after a show, it returns false until both a new ad has loaded and the delay has passed.
    /// </summary>
    public bool IsInterstitialReady()
    {
        return this.IsInterstitialLoaded() && this.IsInterstitialTimerExpired();
    }

    private bool IsInterstitialLoaded()
    {
        return this.m_InterstitialLoaded;
    }

    private bool IsInterstitialTimerExpired()
    {
        // A negative m_InterstitialShownTime means no interstitial has been shown since the SDK
        // started, so the first one is never held back. Otherwise more than 15 seconds must have
        // passed since the last show. Shown at 100s, it is ready again only once Time.time passes
        // 115s.
        return this.m_InterstitialShownTime < 0f || Time.time - this.m_InterstitialShownTime > INTERSTITIAL_DELAY;
    }

    #endregion
    #region callbacks


    /// <summary>
    /// Each subscription here is matched by a removal in OnDisable, so re-enabling the object never
    /// adds a handler twice.
    /// </summary>
    void OnEnable()
    {
        // These events are dispatched from MoPubManager.
        MoPubManager.OnSdkInitializedEvent += MoPubManager_OnSdkInitializedEvent;
        MoPubManager.OnAdLoadedEvent += onAdLoadedEvent;
        MoPubManager.OnAdFailedEvent += onAdFailedEvent;
        MoPubManager.OnAdClickedEvent += onAdClickedEvent;
        MoPubManager.OnAdExpandedEvent += onAdExpandedEvent;
        MoPubManager.OnAdCollapsedEvent += onAdCollapsedEvent;

        MoPubManager.OnInterstitialLoadedEvent += onInterstitialLoadedEvent;
        MoPubManager.OnInterstitialFailedEvent += onInterstitialFailedEvent;
        MoPubManager.OnInterstitialShownEvent += onInterstitialShownEvent;
        MoPubManager.OnInterstitialClickedEvent += onInterstitialClickedEvent;
        MoPubManager.OnInterstitialDismissedEvent += onInterstitialDismissedEvent;
        MoPubManager.OnInterstitialExpiredEvent += onInterstitialExpiredEvent;

        MoPubManager.OnRewardedVideoLoadedEvent += onRewardedVideoLoadedEvent;
        MoPubManager.OnRewardedVideoFailedEvent += onRewardedVideoFailedEvent;
        MoPubManager.OnRewardedVideoExpiredEvent += onRewardedVideoExpiredEvent;
        MoPubManager.OnRewardedVideoShownEvent += onRewardedVideoShownEvent;
        MoPubManager.OnRewardedVideoFailedToPlayEvent += onRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += onRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent += onRewardedVideoClosedEvent;
        MoPubManager.OnRewardedVideoLeavingApplicationEvent += onRewardedVideoLeavingApplicationEvent;
    }

    /// <summary>
    /// Removes every handler that OnEnable added, so a disabled or destroyed AdHandler gets no SDK
    /// callbacks.
    /// </summary>
    void OnDisable()
    {
        // Remove event handlers
        MoPubManager.OnSdkInitializedEvent -= MoPubManager_OnSdkInitializedEvent;

        MoPubManager.OnAdLoadedEvent -= onAdLoadedEvent;
        MoPubManager.OnAdFailedEvent -= onAdFailedEvent;
        MoPubManager.OnAdClickedEvent -= onAdClickedEvent;
        MoPubManager.OnAdExpandedEvent -= onAdExpandedEvent;
        MoPubManager.OnAdCollapsedEvent -= onAdCollapsedEvent;

        MoPubManager.OnInterstitialLoadedEvent -= onInterstitialLoadedEvent;
        MoPubManager.OnInterstitialFailedEvent -= onInterstitialFailedEvent;
        MoPubManager.OnInterstitialShownEvent -= onInterstitialShownEvent;
        MoPubManager.OnInterstitialClickedEvent -= onInterstitialClickedEvent;
        MoPubManager.OnInterstitialDismissedEvent -= onInterstitialDismissedEvent;
        MoPubManager.OnInterstitialExpiredEvent -= onInterstitialExpiredEvent;

        MoPubManager.OnRewardedVideoLoadedEvent -= onRewardedVideoLoadedEvent;
        MoPubManager.OnRewardedVideoFailedEvent -= onRewardedVideoFailedEvent;
        MoPubManager.OnRewardedVideoExpiredEvent -= onRewardedVideoExpiredEvent;
        MoPubManager.OnRewardedVideoShownEvent -= onRewardedVideoShownEvent;
        MoPubManager.OnRewardedVideoFailedToPlayEvent -= onRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent -= onRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent -= onRewardedVideoClosedEvent;
        MoPubManager.OnRewardedVideoLeavingApplicationEvent -= onRewardedVideoLeavingApplicationEvent;
    }

    /// <summary>
    /// The order matters. _sdkReady must be true before LoadBanner and DoLoadInterstitial run, or
    /// they return early. m_IsTablet must be set before them because they read the ad unit IDs.
    /// </summary>
    private void MoPubManager_OnSdkInitializedEvent(string adUnitId)
    {
        _sdkReady = true;
        m_InterstitialShownTime = -1.0f;
        m_IsTablet = SystemHandeler.Instance.IsTablet(6);

        // Plugins are loaded for both the phone and tablet IDs of each format, whatever kind of
        // device this is.
        string[] bannerIds = new string[2] { DefaultSettings.ADAndroidBannerPhone, DefaultSettings.ADAndroidBannerTablet };
        string[] interstitialIds = new string[2] { DefaultSettings.ADAndroidInterstitialPhone, DefaultSettings.ADAndroidInterstitialTablet };
        string[] rewardedIds = new string[2] { DefaultSettings.ADAndroidRewardedPhone, DefaultSettings.ADAndroidRewardedTablet };

        
        MoPubAndroid.LoadBannerPluginsForAdUnits(bannerIds);
        MoPubAndroid.LoadInterstitialPluginsForAdUnits(interstitialIds);
        MoPubAndroid.LoadRewardedVideoPluginsForAdUnits(rewardedIds);
        // The banner is created at once, and the interstitial request follows one second later
        // through Invoke.
        LoadBanner();
        LoadInterstitial();
    }

    #region Banner callback handlers

    /// <summary>
    /// Reapplies the requested banner visibility after a load: the banner is hidden unless
    /// ShowBanner was called.
    /// </summary>
    private void onAdLoadedEvent(string data, float height)
    {
        Debug.LogError("onAdLoadedEvent. height: " + height);

        if (!m_BannerShowing) {
            HideBanner();
        }else {
            ShowBanner();
        }
    }

    /// <summary>
    /// Banner failures are only logged, and no new banner is created.
    /// </summary>
    private void onAdFailedEvent(string data, string adUnitId)
    {
        Debug.LogError("onAdFailedEvent. id: " + adUnitId);
    }

    private void onAdClickedEvent(string adUnitId)
    {
        Debug.LogError("onAdClickedEvent. id: " + adUnitId);
    }

    private void onAdExpandedEvent(string adUnitId)
    {
        Debug.LogError("onAdExpandedEvent. id: " + adUnitId);
    }

    private void onAdCollapsedEvent(string adUnitId)
    {
        Debug.LogError("onAdCollapsedEvent. id: " + adUnitId);
    }

    #endregion

    #region Interstitial callback handlers

    /// <summary>
    /// Together with the 15-second delay, this lets IsInterstitialReady return true.
    /// </summary>
    private void onInterstitialLoadedEvent(string adUnitId)
    {
        m_InterstitialLoaded = true;
        Debug.Log("onInterstitialLoadedEvent: " + adUnitId);
    }

    /// <summary>
    /// Requests another interstitial one second after each failure.
    /// </summary>
    private void onInterstitialFailedEvent(string data, string adUnitId)
    {
        Debug.Log("onInterstitialFailedEvent: " + adUnitId);
        LoadInterstitial();
    }

    /// <summary>
    /// Blocks further shows until a new ad loads. That new request is made when the ad is
    /// dismissed.
    /// </summary>
    private void onInterstitialShownEvent(string adUnitId)
    {
        Debug.Log("onInterstitialShownEvent: " + adUnitId);
        m_InterstitialLoaded = false;

    }

    private void onInterstitialClickedEvent(string adUnitId)
    {
        Debug.Log("onInterstitialClickedEvent: " + adUnitId);
    }

    /// <summary>
    /// Requests the next interstitial after the user closes the current one.
    /// </summary>
    void onInterstitialDismissedEvent(string adUnitId)
    {
        Debug.Log("onInterstitialDismissedEvent2: " + adUnitId);
        LoadInterstitial();
    }

    /// <summary>
    /// Requests a fresh interstitial when the loaded one expires.
    /// </summary>
    void onInterstitialExpiredEvent(string adUnitId)
    {
        Debug.Log("onInterstitialExpiredEvent: " + adUnitId);
        LoadInterstitial();
    }

    #endregion

    #region Rewarded video callback handlers

    /// <summary>
    /// Nothing in this class requests or shows rewarded video, and these handlers only log.
    /// </summary>
    void onRewardedVideoLoadedEvent(string adUnitId)
    {
        Debug.Log("onRewardedVideoLoadedEvent: " + adUnitId);
    }

    void onRewardedVideoFailedEvent(string data, string adUnitId)
    {
        Debug.Log("onRewardedVideoFailedEvent: " + adUnitId);
    }

    void onRewardedVideoExpiredEvent(string adUnitId)
    {
        Debug.Log("onRewardedVideoExpiredEvent: " + adUnitId);
    }

    void onRewardedVideoShownEvent(string adUnitId)
    {
        Debug.Log("onRewardedVideoShownEvent: " + adUnitId);
    }

    void onRewardedVideoFailedToPlayEvent(string data, string adUnitId)
    {
        Debug.Log("onRewardedVideoFailedToPlayEvent: " + adUnitId);
    }

    /// <summary>
    /// Logs only the first argument.
    /// </summary>
    void onRewardedVideoReceivedRewardEvent(string rewardedVideoData, string otherData, float floatData)
    {
        Debug.Log("onRewardedVideoReceivedRewardEvent: " + rewardedVideoData);
    }

    void onRewardedVideoClosedEvent(string adUnitId)
    {
        Debug.Log("onRewardedVideoClosedEvent: " + adUnitId);
    }

    void onRewardedVideoLeavingApplicationEvent(string adUnitId)
    {
        Debug.Log("onRewardedVideoLeavingApplicationEvent: " + adUnitId);
    }

    #endregion

    #endregion
}
