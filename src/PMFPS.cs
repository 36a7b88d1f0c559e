using UnityEngine;

/// <summary>
/// FPS meter: measures frames per second over short intervals, keeps the minimum and can show both as a label.
/// </summary>
public class PMFPS : MonoBehaviour {

    private const float measureInterval = 0.5f;

    private static PMFPS instance;

    public static PMFPS Instance {
        get {
            if (instance == null) {
                instance = new GameObject("PMFPS").AddComponent<PMFPS>();
            }
            return instance;
        }
    }

    public static bool IsFpsShown { get; private set; }

    public float Fps { get; private set; }
    public float MinimumFps { get; private set; }

    private int frames;
    private float elapsed;
    private float minimumFrom;
    private int decimals = 1;

    public static void ShowFPS() {
        Instance.enabled = true;
        IsFpsShown = true;
    }

    public static void HideFPS() {
        IsFpsShown = false;
    }

    /// <summary>
    /// Restarts the minimum, measured again after warmUpSeconds; the label shows the given decimals.
    /// </summary>
    public static void ResetMinimumFPS(float warmUpSeconds, int decimals) {
        Instance.MinimumFps = 0;
        Instance.minimumFrom = Time.realtimeSinceStartup + warmUpSeconds;
        Instance.decimals = decimals;
    }

    /// <summary>
    /// Restarts the measurement and the minimum.
    /// </summary>
    public void Reset() {
        frames = 0;
        elapsed = 0;
        MinimumFps = 0;
        minimumFrom = Time.realtimeSinceStartup;
    }

    void Update() {
        frames++;
        elapsed += Time.unscaledDeltaTime;
        if (elapsed >= measureInterval) {
            Fps = frames / elapsed;
            frames = 0;
            elapsed = 0;
            if (Time.realtimeSinceStartup >= minimumFrom && (MinimumFps <= 0 || Fps < MinimumFps)) {
                MinimumFps = Fps;
            }
        }
    }

    void OnGUI() {
        if (IsFpsShown) {
            string format = "F" + decimals;
            GUI.Label(PluginManager.MakeRect(0.01f, 0.01f, 0.3f, 0.05f), "FPS: " + Fps.ToString(format) + " MIN: " + MinimumFps.ToString(format));
        }
    }
}
