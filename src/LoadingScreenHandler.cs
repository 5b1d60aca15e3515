/*
 * Loads the wanted level asynchronously, defaulting to Smalltown when Preferences has none, and
 * shows the progress as a percentage. When an interstitial ad is ready, scene activation is held
 * back and the ad is shown. Activation is released when the ad is dismissed, or after AD_TIMEOUT
 * seconds if no shown event arrived to cancel the timer.
 */
using TMPro;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

using Random = UnityEngine.Random;

public class LoadingScreenHandler : MonoBehaviour
{

    public TextMeshPro m_LoadingText;

    private AsyncOperation async;

    private static float AD_TIMEOUT = 3f;
    private float m_AdTimeoutTimer;

    void Start()
    {
        MoPubManager.OnInterstitialShownEvent += InterstitialShown;
        MoPubManager.OnInterstitialDismissedEvent += InterstitialDismissed;

        var nextLevel = Level.Smalltown;
        if (Preferences.Instance != null && Preferences.Instance.WantedLevel != Level.None)
        {
            nextLevel = Preferences.Instance.WantedLevel;
        }

        SyncLoadLevel(nextLevel.ToString(), AdHandler.Instance != null ? AdHandler.Instance.IsInterstitialReady() : false);
        m_AdTimeoutTimer = Time.time;
    }

    void Update()
    {
        // A progress of 0.45 shows "45%"; while activation is held, Unity stops progress at 0.9,
        // so the text stays at 90%.
        m_LoadingText.text = (int) (async.progress * 100) + "%";
        // A negative timer means the ad was shown, so from then on only dismissal releases the
        // scene.
        if (m_AdTimeoutTimer > 0 && (Time.time - m_AdTimeoutTimer) > AD_TIMEOUT)
        {
            DoLoad();
        }
    }

    void OnDestroy()
    {
        MoPubManager.OnInterstitialShownEvent -= InterstitialShown;
        MoPubManager.OnInterstitialDismissedEvent -= InterstitialDismissed;
    }

    void SyncLoadLevel(string levelName, bool canShowAd)
    {
        async = SceneManager.LoadSceneAsync(levelName);
        // Without a ready ad the scene activates as soon as it finishes loading.
        async.allowSceneActivation = !canShowAd;
        if (canShowAd)
        {
            AdHandler.Instance.ShowInterstitial();
        }

        Load();
    }

    IEnumerator Load()
    {
        yield return async;
    }

    void DoLoad()
    {
        if (async != null)
        {
            async.allowSceneActivation = true;
        }
    }

    void InterstitialShown(string adUnitId)
    {
        m_AdTimeoutTimer = -1f;
    }

    void InterstitialDismissed(string adUnitId)
    {
        DoLoad();
    }

}
