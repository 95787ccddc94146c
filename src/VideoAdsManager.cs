/*
 * Keeps one persistent instance that, once the server list has downloaded, starts Heyzap when the
 * SettingsManager value equals "heyzap" and Unity Ads otherwise. Available and ShowAds route to
 * the same network by checking preferedAdsSystem, so calls made before Activate use Unity Ads.
 * ShowAds stores the caller's callback in a static field and calls it with true for an ad watched
 * to the end, and with false for a skip, a failure or an ad that isn't ready. The network result
 * handlers read that field.
 */
using System;
using System.Collections;
using Heyzap;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class VideoAdsManager : MonoBehaviour
{

    public string UnityAndroidAppID = string.Empty;
    public string UnityIOSAppID = string.Empty;


    /// <summary>
    /// Holds the callback of the latest ShowAds call that reached a network. It is never cleared,
    /// so it stays set after the result is delivered.
    /// </summary>
    private static Action<bool> _hadleShow;
    private static VideoAdsManager instance;

    void Awake()
    {
        // A second copy destroys its own GameObject, so only the first instance stays subscribed
        // and is used by the static methods.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(this);
        // Activate runs on every server list download, so the inited flag limits initialization to
        // the first one.
        GameBoard.ActionServerListDownloaded += Activate;
    }

    public static string preferedAdsSystem = string.Empty;

    private static bool inited = false;

    public void Activate()
    {
        if (inited)
        {
            return;
        }
        inited = true;
        Debug.Log("Video ads init");

        // The network is chosen once, and later changes to SettingsManager.VideoAdsSystem are not
        // read here.
        preferedAdsSystem = SettingsManager.VideoAdsSystem;

        if (preferedAdsSystem == "heyzap")
        {
            initHeyzap();
        }
        else
        {
            initUnity();
        }
    }

    void initHeyzap()
    {
        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
        HZIncentivizedAd.SetDisplayListener(HeyzapCallback);
        // The listener sends every state change to HeyzapCallback. Fetching right away lets
        // Available report true later.
        HZIncentivizedAd.Fetch();
    }


    public static void Test()
    {
        HeyzapAds.ShowMediationTestSuite();
    }
    public static bool Available()
    {
        if (preferedAdsSystem == "heyzap")
        {
            return AvailableHeyzap();
        }
        return AvailableUnity();
    }

    static bool AvailableHeyzap() { return HZIncentivizedAd.IsAvailable(); }
  static  bool AvailableUnity()
    {
        return Advertisement.IsReady();
    }

    public static void ShowAds(Action<bool> callBack)
    {
        if (preferedAdsSystem == "heyzap")
        {
            ShowAdsHeyzap(callBack);
        }
        else
        {
            ShowAdsUnity(callBack);
        }
    }

    static void ShowAdsHeyzap(Action<bool> callBack)
    {
        if (HZIncentivizedAd.IsAvailable())
        {
            _hadleShow = callBack;
            HZIncentivizedAd.Show();
        }
        else
        {
            // When no ad is ready, the callback gets false at once and _hadleShow keeps its
            // previous value.
            callBack(false);
        }
    }


    /// <summary>
    /// Events arrive as strings. "incentivized_result_complete" reports true, "failed" and
    /// "incentivized_result_incomplete" report false, and fetch events are only logged.
    /// </summary>
    static void HeyzapCallback(string adState, string adTag)
    {
        if (adState.Equals("failed"))
        {
            if (!ReferenceEquals(_hadleShow, null))
            {
                _hadleShow(false);
            }
        }
        if (adState.Equals("available"))
        {
            Debug.Log("Video ads fetched");
        }
        if (adState.Equals("fetch_failed"))
        {
            Debug.Log("Video ads failed to fetch: " + adTag);
        }
        if (adState.Equals("incentivized_result_complete"))
        {
            if (!ReferenceEquals(_hadleShow, null))
            {
                _hadleShow(true);
            }
        }
        if (adState.Equals("incentivized_result_incomplete"))
        {
            if (!ReferenceEquals(_hadleShow, null))
            {
                _hadleShow(false);
            }
        }
    }


    static void initUnity()
    {
        if (!Advertisement.isSupported)
        {
            Debug.LogWarning("Unity Ads is not supported on the current runtime platform.");
        }
        else if (Advertisement.isInitialized)
        {
            Debug.LogWarning("Unity Ads is already initialized.");
        }
        else if (string.IsNullOrEmpty(instance.UnityAndroidAppID) || string.IsNullOrEmpty(instance.UnityIOSAppID))
        {
            // Both IDs are required, even though only the one for the running platform is passed
            // to Initialize.
            Debug.LogError("The game ID value is not set. A valid game ID is required to initialize Unity Ads.");
        }
        else
        {
            if (!Advertisement.IsReady())
            {
                // iPhone players use the iOS ID, and every other platform, including the editor,
                // uses the Android ID.
                string appId = Application.platform == RuntimePlatform.IPhonePlayer ? instance.UnityIOSAppID : instance.UnityAndroidAppID;
                Advertisement.Initialize(appId);
            }
            // The coroutine polls every 0.1 seconds until initialization finishes and then logs
            // how long it took. Nothing waits on it.
            instance.StartCoroutine(instance.LogWhenUnityAdsIsInitialized());
        }
    }

    IEnumerator LogWhenUnityAdsIsInitialized()
    {
        var initStartTime = Time.time;

        do
        {
            yield return new WaitForSeconds(.1f);
        } while (!Advertisement.isInitialized);

        Debug.Log(string.Format("Unity Ads was initialized in {0:F1} seconds.", (Time.time - initStartTime)));
    }

    private static void ShowAdsUnity(Action<bool> callBack)
    {
        if (!Advertisement.isSupported || !Advertisement.IsReady())
        {
            Debug.Log("Ads unavailable, supported: " + Advertisement.isSupported + " ready: " + Advertisement.IsReady());
            callBack(false);
            return;
        }
        _hadleShow = callBack;

        var options = new ShowOptions { resultCallback = HandleShowResult };
        // HandleShowResult receives the outcome through the options.
        Advertisement.Show(null, options);

    }

    static void HandleShowResult(ShowResult result)
    {
        // Only Finished counts as watched. Skipped and Failed both report false.
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                if (!ReferenceEquals(_hadleShow, null))
                {
                    _hadleShow(true);
                }
                break;
            case ShowResult.Skipped:
                Debug.LogWarning("The ad was skipped before reaching the end.");
                if (!ReferenceEquals(_hadleShow, null))
                {
                    _hadleShow(false);
                }
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                if (!ReferenceEquals(_hadleShow, null))
                {
                    _hadleShow(false);
                }
                break;
        }

    }


}
