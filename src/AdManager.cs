/*
 * Wraps Appodeal interstitial and rewarded ads in static calls. One persistent instance sets up
 * the SDK at start with interstitial auto-caching, and tells the SDK to resume when the app
 * regains focus.
 */
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Enums;
using UnityEngine;

public class AdManager : MonoBehaviour
{
    private static AdManager Instance;
    void Awake()
    {
        // Only the first instance is kept; any later copy destroys itself.
        if(Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        Appodeal.initialize("YOUR_APPODEAL_APP_KEY", Appodeal.INTERSTITIAL);
        Appodeal.setAutoCache(Appodeal.INTERSTITIAL, true);
        DontDestroyOnLoad(gameObject);
    }

    public static void ShowInter()
    {
        Appodeal.show(Appodeal.INTERSTITIAL);
    }

    public static void ShowVideo()
    {
    }

    public static void ShowRewarded()
    {
        Appodeal.show(Appodeal.REWARDED_VIDEO);
    }

    void OnApplicationFocus(bool hasFocus)
    {
        if(hasFocus)
        {
            Appodeal.onResume();
        }
    }
}
