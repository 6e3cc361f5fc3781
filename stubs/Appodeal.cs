// Stand-in for the Appodeal ad SDK: no ad network is reached; it prints the ads it would show.
using UnityEngine;

namespace AppodealAds.Unity.Api
{
    public static class Appodeal
    {
        public const int INTERSTITIAL = 1;
        public const int REWARDED_VIDEO = 2;
        private static int _initialized;

        public static void initialize(string appKey, int adTypes)
        {
            _initialized |= adTypes;
            Debug.Log("Appodeal: " + Name(adTypes) + " initialized, app key " + appKey);
        }

        public static void setAutoCache(int adTypes, bool autoCache) => Debug.Log("Appodeal: " + Name(adTypes) + " auto-cache " + autoCache);

        // Only an initialized type is shown.
        public static bool show(int adTypes)
        {
            bool shown = (_initialized & adTypes) == adTypes;
            Debug.Log("Appodeal: " + Name(adTypes) + (shown ? " shown" : " not shown, not initialized"));
            return shown;
        }

        public static void onResume() => Debug.Log("Appodeal: resumed");

        private static string Name(int adTypes) => adTypes == INTERSTITIAL ? "interstitial" : "rewarded video";
    }
}

// AdManager names this namespace; nothing in it is called.
namespace AppodealAds.Unity.Enums { }
