using UnityEngine;

public static class PMDeviceInfo {
    /// <summary>
    /// Font size for the PM GUIs: a 30th of the shorter screen side, at least 12 px.
    /// </summary>
    public static int GetFontSizeForGUI() {
        return Mathf.Clamp(System.Math.Min(Screen.width, Screen.height) / 30, 12, 200);
    }
}
