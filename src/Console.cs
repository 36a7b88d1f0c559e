using UnityEngine;
using PM.Utils;

/// <summary>
/// Debug console (Tester GUI: FORCE DEBUG): a DEBUG button in a screen corner that opens the recent PMLogger lines.
/// </summary>
public class Console : MonoBehaviour {

    public static bool isInstance = false;

    private static bool buttonAtRightTop = false;

    private bool showLog;

    public static void ChangeDebugButtonPosition(bool toRightTop) {
        buttonAtRightTop = toRightTop;
    }

    void OnGUI() {
        Rect buttonRect = buttonAtRightTop
            ? PluginManager.MakeRect(0.85f, 0f, 0.15f, 0.075f)
            : PluginManager.MakeRect(0f, 0.925f, 0.15f, 0.075f);

        if (GUI.Button(buttonRect, showLog ? "CLOSE DEBUG" : "DEBUG")) {
            showLog = !showLog;
        }

        if (showLog) {
            GUILayout.BeginArea(PluginManager.MakeRect(0f, 0.1f, 1f, 0.8f));
            GUILayout.BeginVertical("box");
            foreach (string line in PMLogger.RecentLines) {
                GUILayout.Label(line);
            }
            GUILayout.EndVertical();
            GUILayout.EndArea();
        }
    }

    void OnDestroy() {
        isInstance = false;
    }
}
