using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using PM.Utils;

/// <summary>
/// Plugin Manager: the game's entry point to the local settings, the remote config and the providers
/// (ads, popups, push) of the running platform.
/// </summary>
public static class PluginManager {

    public static bool IsPluginManagerReady { get; private set; }

    /// <summary>
    /// True after a provider reported that the coming return from background is caused by an ad, not by the player.
    /// </summary>
    public static bool IsBackgroundAdActive { get; private set; }

    public static event AdAction PluginManagerIsReadyEvent;
    public static event AdAction BackFromBackgroundEvent;
    public static event AdAction EnableAllTouchesEvent;
    public static event AdAction DisableAllTouchesEvent;
    public static event AdActionString PopupButtonClickEvent;
    public static event AdActionInt VideoWatchedWithSuccessEvent;
    public static event AdAction FailWhileWathchingVideoEvent;
    public static event AdAction VideoWatchingCancelledEvent;

    private static PMConfigDownloader configDownloader;

    public static void StartPluginManager() {
        if (configDownloader != null) {
            if (PMLogger.DEBUG) {
                PMLogger.Log("Plugin Manager already started");
            }
            return;
        }

        PlatformPluginManager.LoadLocalParameters();
        string url = PlatformPluginManager.TakeStartConfigUrl();

        GameObject go = new GameObject("PluginManager");
        configDownloader = go.AddComponent<PMConfigDownloader>();
        configDownloader.ConfigDownloadedEvent += OnConfigDownloaded;
        configDownloader.ConfigDownloadFailedEvent += OnConfigDownloadFailed;
        configDownloader.DownloadConfig(url);
    }

    private static void OnConfigDownloaded(string url, XmlDocument doc) {
        Dictionary<string, string> remote = new Dictionary<string, string>();
        foreach (XmlNode node in doc.DocumentElement.ChildNodes) {
            if (node.NodeType == XmlNodeType.Element) {
                remote[node.Name] = node.InnerText;
            }
        }
        if (PMLogger.DEBUG) {
            PMLogger.Log("Config downloaded: " + url + ", parameters: " + remote.Count);
        }
        PlatformPluginManager.SetRemoteParameters(remote);
        SetReady();
    }

    private static void OnConfigDownloadFailed(string url, string error) {
        PMLogger.LogWarning("Config download failed: " + url + " - " + error);
        PlatformPluginManager.SetRemoteParameters(new Dictionary<string, string>());
        SetReady();
    }

    private static void SetReady() {
        IsPluginManagerReady = true;
        PMProvidersManager providersManager = new GameObject("PMProvidersManager").AddComponent<PMProvidersManager>();
        providersManager.Initialize(Application.platform);

        if (PMLogger.DEBUG) {
            PMLogger.Log("Plugin Manager is ready, providers: " + string.Join(", ", providersManager.GetProviders().Keys));
        }
        if (PluginManagerIsReadyEvent != null) {
            PluginManagerIsReadyEvent();
        }
    }

    public static void RefreshConfig(Dictionary<string, string> config) {
        PlatformPluginManager.SetRemoteParameters(config);
        PlatformPluginManager.OnConfigurationWasChanged();
    }

    #region parameters

    public static string GetRemoteParameter(string key) {
        return PlatformPluginManager.GetRemoteParameter(key);
    }

    public static string GetLocalParameter(string key) {
        string value;
        return PlatformPluginManager.GetLocalParameters().TryGetValue(key, out value) ? value : string.Empty;
    }

    /// <summary>
    /// The remote value of the key, else its local value.
    /// </summary>
    public static string GetParameter(string key) {
        string remote = GetRemoteParameter(key);
        return !string.IsNullOrEmpty(remote) ? remote : GetLocalParameter(key);
    }

    #endregion

    #region providers events

    internal static void OnFalseBackFromBackground() {
        IsBackgroundAdActive = true;
    }

    public static void TriggerBackFromBackground() {
        if (BackFromBackgroundEvent != null) {
            BackFromBackgroundEvent();
        }
        IsBackgroundAdActive = false;
    }

    internal static void OnEnableAllTouches() {
        if (EnableAllTouchesEvent != null) {
            EnableAllTouchesEvent();
        }
    }

    internal static void OnDisableAllTouches() {
        if (DisableAllTouchesEvent != null) {
            DisableAllTouchesEvent();
        }
    }

    internal static void OnPopupButtonClick(string button) {
        if (PopupButtonClickEvent != null) {
            PopupButtonClickEvent(button);
        }
    }

    internal static void OnVideoWatchedWithSuccess(int points) {
        if (VideoWatchedWithSuccessEvent != null) {
            VideoWatchedWithSuccessEvent(points);
        }
    }

    internal static void OnFailWhileWatchingVideo() {
        if (FailWhileWathchingVideoEvent != null) {
            FailWhileWathchingVideoEvent();
        }
    }

    internal static void OnVideoWatchingCancelled() {
        if (VideoWatchingCancelledEvent != null) {
            VideoWatchingCancelledEvent();
        }
    }

    #endregion

    #region popups, store and events

    public static void ShowPopup(string title, string message, string[] buttons) {
        AndroidEtceteraProvider popups = Object.FindObjectOfType<AndroidEtceteraProvider>();
        if (popups == null) {
            PMLogger.LogWarning("Can't show popup '" + title + "': Plugin Manager is not ready");
            return;
        }
        popups.ShowPopup(title, message, buttons);
    }

    public static void ShowPopup(string title, string message, string button) {
        ShowPopup(title, message, new string[] { button });
    }

    public static bool AppIsInstalled(string appId) {
        return !string.IsNullOrEmpty(appId) && InstalledApps.IsInstalled(appId);
    }

    public static void DisplayAppInStore(string appId, string source, string fromAppId) {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            Application.OpenURL("itms-apps://itunes.apple.com/app/id" + appId);
        } else {
            Application.OpenURL("market://details?id=" + appId + "&referrer=utm_source%3D" + source + "%26utm_campaign%3D" + fromAppId);
        }
    }

    public static void LogEvent(string eventName, Dictionary<string, string> parameters) {
        List<string> pairs = new List<string>();
        foreach (KeyValuePair<string, string> pair in parameters) {
            pairs.Add(pair.Key + "=" + pair.Value);
        }
        PMLogger.Log("Event: " + eventName + " {" + string.Join(", ", pairs) + "}");
    }

    #endregion

    /// <summary>
    /// Pixel rect from screen ratios; rounded to whole pixels when roundToPixels.
    /// </summary>
    public static Rect MakeRect(float x, float y, float width, float height, bool roundToPixels) {
        Rect rect = MakeRect(x, y, width, height);
        if (roundToPixels) {
            rect = new Rect(Mathf.RoundToInt(rect.x), Mathf.RoundToInt(rect.y), Mathf.RoundToInt(rect.width), Mathf.RoundToInt(rect.height));
        }
        return rect;
    }

    public static Rect MakeRect(float x, float y, float width, float height) {
        return new Rect(Screen.width * x, Screen.height * y, Screen.width * width, Screen.height * height);
    }
}
