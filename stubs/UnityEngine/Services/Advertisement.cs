// Stand-in for Unity Ads (UnityEngine.Advertisements): initializes at once, is then always ready, and a shown
// ad displays nothing and reports ShowResult.Finished to its callback at once.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool isSupported => true;
        public static bool isInitialized { get; private set; }

        public static void Initialize(string appId, bool testMode = false)
        {
            Debug.Log("Advertisement.Initialize " + appId + (testMode ? " (test mode)" : ""));
            isInitialized = true;
        }

        public static bool IsReady() => isInitialized;

        public static void Show(string placementId = null, ShowOptions showOptions = null)
        {
            ShowResult result = isInitialized ? ShowResult.Finished : ShowResult.Failed;
            Debug.Log("Advertisement.Show " + (placementId ?? "(default placement)") + ": " + result);
            showOptions?.resultCallback?.Invoke(result);
        }
    }
}
