// Stand-in for the Heyzap ads SDK (namespace Heyzap): nothing is shown; an incentivized ad is always
// available and a shown one reports a complete view to the display listener.
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;

        public static void Start(string publisherId, int flags)
        {
            Debug.Log("Heyzap stand-in: started");
        }

        public static void ShowMediationTestSuite()
        {
            Debug.Log("Heyzap stand-in: mediation test suite");
        }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        private const string Tag = "default";

        private static AdDisplayListener listener;
        private static bool fetched;

        public static void SetDisplayListener(AdDisplayListener displayListener)
        {
            listener = displayListener;
        }

        public static void Fetch()
        {
            fetched = true;
            Report("available");
        }

        public static bool IsAvailable()
        {
            return fetched;
        }

        public static void Show()
        {
            Debug.Log("Heyzap stand-in: incentivized ad watched to the end");
            Report("incentivized_result_complete");
        }

        private static void Report(string state)
        {
            if (listener != null)
            {
                listener(state, Tag);
            }
        }
    }
}
