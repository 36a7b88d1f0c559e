using System.Collections;
using System.IO;
using System.Xml;
using UnityEngine;
using PM;
using PM.Utils;

/// <summary>
/// Downloads a config XML; saves and loads config files under XmlLoader.GetXmlDirectoryPath().
/// </summary>
public class PMConfigDownloader : MonoBehaviour {

    public event PMAction<string, XmlDocument> ConfigDownloadedEvent;
    public event PMAction<string, string> ConfigDownloadFailedEvent;

    public void DownloadConfig(string url) {
        StartCoroutine(DownloadConfigCoroutine(url));
    }

    private IEnumerator DownloadConfigCoroutine(string url) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("DownloadConfig: " + url, this);
        }
        WWW www = new WWW(url);
        yield return www;

        if (!string.IsNullOrEmpty(www.error)) {
            OnConfigDownloadFailed(url, www.error);
            yield break;
        }

        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        try {
            doc.LoadXml(www.text);
        } catch (XmlException ex) {
            OnConfigDownloadFailed(url, "Invalid config XML: " + ex.Message);
            yield break;
        }

        if (ConfigDownloadedEvent != null) {
            ConfigDownloadedEvent(url, doc);
        }
    }

    private void OnConfigDownloadFailed(string url, string error) {
        if (ConfigDownloadFailedEvent != null) {
            ConfigDownloadFailedEvent(url, error);
        }
    }

    public void SaveConfigToFile(string fileName, string xml) {
        Directory.CreateDirectory(XmlLoader.GetXmlDirectoryPath());
        File.WriteAllText(ConfigFilePath(fileName), xml);
        if (PMLogger.DEBUG) {
            PMLogger.Log("Config saved to file: " + ConfigFilePath(fileName), this);
        }
    }

    public XmlDocument LoadConfigFromFile(string fileName) {
        string path = ConfigFilePath(fileName);
        if (!File.Exists(path)) {
            PMLogger.LogWarning("Config file not found: " + path, this);
            return null;
        }
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(File.ReadAllText(path));
        return doc;
    }

    private static string ConfigFilePath(string fileName) {
        return XmlLoader.GetXmlDirectoryPath() + "/" + fileName;
    }
}
