using UnityEngine;

public static class XmlLoader {
    /// <summary>
    /// Folder for the Plugin Manager's XML and tag files, under persistentDataPath.
    /// </summary>
    public static string GetXmlDirectoryPath() {
        return Application.persistentDataPath + "/PMXml";
    }
}
