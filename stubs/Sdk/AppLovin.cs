// Stand-in for the AppLovin ad SDK's Unity plug-in (a native SDK; no ads can be served here). It answers
// the provider's calls by sending its event strings to the listener GameObject with
// SendMessage("onAppLovinEventReceived", evt). The player's actions (close, click, finish a video) and
// a no-fill come from the host through UnityHost.Device.
using UnityEngine;

public static class AppLovin
{
    internal static string sdkKey, listener;
    internal static bool initialized, canFill = true, bannerVisible;
    internal static Vector2 bannerPosition;

    internal static void Reset()
    {
        sdkKey = listener = null;
        initialized = bannerVisible = false;
        canFill = true;
        bannerPosition = Vector2.zero;
    }

    internal static void Send(string evt)
    {
        GameObject target = GameObject.Find(listener ?? string.Empty);
        if (target != null) target.SendMessage("onAppLovinEventReceived", evt);
    }

    public static void SetSdkKey(string key) { sdkKey = key; }
    public static void InitializeSdk() { initialized = true; }
    public static void SetVerboseLoggingOn(string verbose) { }
    public static void SetUnityAdListener(string gameObjectName) { listener = gameObjectName; }
    public static void PreloadInterstitial() { Send(canFill ? "LOADEDINTER" : "LOADINTERFAILED"); }
    public static void ShowInterstitial() { Send("DISPLAYEDINTER"); }
    public static void LoadRewardedInterstitial() { Send(canFill ? "LOADEDREWARDED" : "LOADREWARDEDFAILED"); }
    public static void ShowRewardedInterstitial() { Send("VIDEOBEGAN"); }

    public static void ShowAd(int x, int y)
    {
        bannerPosition = new Vector2(x, y);
        bannerVisible = canFill;
        Send(canFill ? "LOADEDBANNER" : "LOADFAILED");
    }

    public static void HideAd() { bannerVisible = false; }
}
