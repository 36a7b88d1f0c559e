using System.Text.RegularExpressions;
using UnityEngine;

namespace PM.Utils {
    /// <summary>
    /// GUI helpers: pixel sizes from screen ratios, colour textures and style copies.
    /// </summary>
    public static class PMUtils {
        public static int GetPixelWidth(float screenWidthRatio) {
            return (int)(Screen.width * screenWidthRatio);
        }

        public static int GetPixelHeight(float screenHeightRatio) {
            return (int)(Screen.height * screenHeightRatio);
        }

        public static bool IsLandscape {
            get { return Screen.width > Screen.height; }
        }

        public static Texture2D CreateColorTexture(int width, int height, Color color) {
            Texture2D texture = new Texture2D(width, height);
            Color[] pixels = new Color[width * height];
            for (int i = 0; i < pixels.Length; i++) {
                pixels[i] = color;
            }
            texture.SetPixels(pixels);
            texture.Apply();
            return texture;
        }

        public static GUIStyle CreateStyle(GUIStyle baseStyle) {
            GUIStyle style = new GUIStyle(baseStyle);
            style.fontSize = PMDeviceInfo.GetFontSizeForGUI();
            return style;
        }

        public static GUIStyle CreateStyle(GUIStyle baseStyle, int fontSize, bool wordWrap) {
            GUIStyle style = new GUIStyle(baseStyle);
            style.fontSize = fontSize;
            style.wordWrap = wordWrap;
            return style;
        }

        public static GUIStyle CreateStyle(GUIStyle baseStyle, Color textColor, TextAnchor alignment) {
            GUIStyle style = CreateStyle(baseStyle);
            style.normal.textColor = textColor;
            style.alignment = alignment;
            return style;
        }

        public static GUIStyle CreateStyle(GUIStyle baseStyle, Color backgroundColor, Color textColor, TextAnchor alignment) {
            GUIStyle style = CreateStyle(baseStyle, textColor, alignment);
            style.normal.background = CreateColorTexture(1, 1, backgroundColor);
            return style;
        }
    }

    public static class PMNativeUtils {
        /// <summary>
        /// The OS version: the first number in SystemInfo.operatingSystem (e.g. "iPhone OS 9.3.2" gives 9.3), 0 when none.
        /// </summary>
        public static float GetOSVersion() {
            Match match = Regex.Match(SystemInfo.operatingSystem ?? string.Empty, @"\d+(\.\d+)?");
            float version = 0;
            if (match.Success) {
                float.TryParse(match.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out version);
            }
            return version;
        }
    }
}
