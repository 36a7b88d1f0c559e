using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using PM.Utils;

/// <summary>
/// Platform side of the Plugin Manager: the local settings (the "plist", Resources/PluginManager/PMSettings),
/// the remote parameters and the config url to start with.
/// </summary>
public static class PlatformPluginManager {

    private const string settingsResource = "PluginManager/PMSettings";
    private const string testConfigUrlKey = "PM_TEST_CONFIG_URL";
    private const string testConfigOnceKey = "PM_TEST_CONFIG_ONCE";

    private static Dictionary<string, string> localParameters;
    private static Dictionary<string, string> remoteParameters = new Dictionary<string, string>();
    private static string startConfigUrl;

    public static event AdAction ConfigurationWasChangedEvent;

    public static Dictionary<string, string> GetLocalParameters() {
        if (localParameters == null) {
            LoadLocalParameters();
        }
        return localParameters;
    }

    internal static void LoadLocalParameters() {
        localParameters = new Dictionary<string, string>();
        TextAsset settings = Resources.Load(settingsResource) as TextAsset;
        if (settings == null) {
            PMLogger.LogWarning("Local settings not found: " + settingsResource);
            return;
        }
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(settings.text);
        foreach (XmlNode node in doc.DocumentElement.ChildNodes) {
            if (node.NodeType == XmlNodeType.Element) {
                localParameters[node.Name] = node.InnerText.Trim();
            }
        }
    }

    internal static void SetRemoteParameters(Dictionary<string, string> parameters) {
        remoteParameters = new Dictionary<string, string>(parameters);
    }

    internal static string GetRemoteParameter(string key) {
        string value;
        return remoteParameters.TryGetValue(key, out value) ? value : string.Empty;
    }

    internal static void OnConfigurationWasChanged() {
        if (ConfigurationWasChangedEvent != null) {
            ConfigurationWasChangedEvent();
        }
    }

    /// <summary>
    /// The config url the Plugin Manager started with: a url saved for test, else the local xmlUrl.
    /// </summary>
    public static string XmlUrl {
        get {
            if (startConfigUrl != null) {
                return startConfigUrl;
            }
            return PlayerPrefs.HasKey(testConfigUrlKey) ? PlayerPrefs.GetString(testConfigUrlKey) : PluginManager.GetLocalParameter("xmlUrl");
        }
    }

    internal static string TakeStartConfigUrl() {
        startConfigUrl = XmlUrl;
        if (PlayerPrefs.GetInt(testConfigOnceKey, 0) == 1) {
            CancelNewStartConfigForTest();
        }
        return startConfigUrl;
    }

    /// <summary>
    /// Saves the config url to start with: on the next start only (once), or until cancelled.
    /// </summary>
    public static void SetNewStartConfigForTest(bool once, string url) {
        PlayerPrefs.SetString(testConfigUrlKey, url);
        PlayerPrefs.SetInt(testConfigOnceKey, once ? 1 : 0);
        PlayerPrefs.Save();
    }

    public static void CancelNewStartConfigForTest() {
        PlayerPrefs.DeleteKey(testConfigUrlKey);
        PlayerPrefs.DeleteKey(testConfigOnceKey);
        PlayerPrefs.Save();
    }

    public static void DisableTouchesforPMTesterGUI() {
        PluginManager.OnDisableAllTouches();
    }

    public static void EnableTouchesforPMTesterGUI() {
        PluginManager.OnEnableAllTouches();
    }
}
