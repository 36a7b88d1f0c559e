// Stand-ins for native iOS/Android plug-ins and device services that src/ calls:
// PMWKTagsBinding (native web-view tag player), PushNotificationsIOS (Pushwoosh push plug-in),
// InstalledApps (the device's installed apps), AndroidUtilitiesManager (native Android utilities: opens an
// installed app), AndroidBilling (Google Play billing: answers unpaid, owning
// nothing unless a test's own call adds a purchase) and exSpriteFont (ex2D's text sprite component).
// Their device-side actions come from the host through UnityHost.Device.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class PMWKTagsBinding
{
    internal static readonly Dictionary<string, string> readyTags = new Dictionary<string, string>();
    internal static readonly List<string> shownTags = new List<string>();

    // The native player answers on a later frame, after the call has returned.
    private static void Report(string message, string placement, Action before = null)
    {
        Scene.nativeMessages.Add(() =>
        {
            if (before != null) before();
            GameObject manager = GameObject.Find("PMWKTagsManager");
            if (manager != null) manager.SendMessage(message, placement);
        });
    }

    public static void LoadTag(string placement, string tag)
    {
        if (string.IsNullOrEmpty(tag))
        {
            Report("TagLoadFail", placement, () => readyTags.Remove(placement));
            return;
        }
        Report("TagLoadSuccess", placement, () => readyTags[placement] = tag);
    }

    public static bool IsTagReady(string placement) { return readyTags.ContainsKey(placement); }

    public static void ShowTag(string placement)
    {
        if (!readyTags.Remove(placement)) return;
        shownTags.Add(placement);
        Report("TagDisplaySuccess", placement);
    }
}

public class PushNotificationsIOS : MonoBehaviour
{
    internal static bool alertEnabled = true;

    public static event Action<string, string> ReceivePushEvent;
    public static event Action<string, string, string> ReceivePushWithParamsEvent;
    public static event Action<string, Dictionary<string, object>> ReceivedLocalNotifEvent;

    internal static void Reset()
    {
        alertEnabled = true;
        ReceivePushEvent = null;
        ReceivePushWithParamsEvent = null;
        ReceivedLocalNotifEvent = null;
    }

    internal static void DeliverPush(string json, string when) { if (ReceivePushEvent != null) ReceivePushEvent(json, when); }
    internal static void DeliverPushWithParams(string text, string data, string type) { if (ReceivePushWithParamsEvent != null) ReceivePushWithParamsEvent(text, data, type); }
    internal static void DeliverLocalNotification(string when, Dictionary<string, object> userInfo) { if (ReceivedLocalNotifEvent != null) ReceivedLocalNotifEvent(when, userInfo); }

    public static void SetPushnotificationAlertEnable(bool enable) { alertEnabled = enable; }
}

public static class InstalledApps
{
    internal static readonly HashSet<string> apps = new HashSet<string>();
    public static bool IsInstalled(string appId) { return apps.Contains(appId); }
}

public class AndroidUtilitiesManager
{
    internal static readonly List<string> launchedApps = new List<string>();
    public static readonly AndroidUtilitiesManager Instance = new AndroidUtilitiesManager();

    public void OpenApp(string appId) { if (InstalledApps.IsInstalled(appId)) launchedApps.Add(appId); }
}

public static class AndroidBilling
{
    internal static readonly List<string> owned = new List<string>();
    public static string[] GetOwnedProducts() { return owned.ToArray(); }
    public static bool ConsumeProduct(string sku) { return owned.Remove(sku); }
}

public class exSpriteFont : MonoBehaviour
{
    public string text = string.Empty;
    public Color topColor = Color.white;
    public Color botColor = Color.white;
}
