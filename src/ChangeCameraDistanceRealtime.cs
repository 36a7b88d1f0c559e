/*
 * Adjusts the camera's far clip plane, and optionally the global LOD bias, to keep the frame rate
 * within a band. Half a second after Start, a game start or a restart, it samples PMFPS as a
 * baseline. Each frame after that, it eases the baseline toward the current reading. When the
 * smoothed value leaves the band, its ratio to the nearer threshold scales the target distance, so
 * low FPS shortens the view and high FPS lengthens it. A game finish pauses adjustment until the
 * next start or restart event runs SetInit again.
 */
using UnityEngine;
using System.Collections;
using ParkingGame.Gameplay;

public class ChangeCameraDistanceRealtime : MonoBehaviour {

    public float MinFPSThreshold, MaxFPSThreshold;
    public float MinDistance, MaxDistance;
    public float SpeedFactor;

    public float MinLODBias, MaxLODBias;
    public float BiasStep;
    public bool biasChangeEnabled = false;

    private Camera camera;
    private float distanceOffset;
    private float bias;
    private float distFactor;
    private float baseFPS;
    private bool notInitialized = true;

    void Start() {
        camera = GetComponent<Camera>();
        distanceOffset = 0;
        bias = MaxLODBias;

        PMFPS.Instance.Reset();
        StartCoroutine(SetInit());

        GameManager.Instance.GameFinished += GameManager_Instance_GameFinished;
        GameManager.Instance.GameStarted += GameManager_Instance_GameStarted;
        GameManager.Instance.GameRestart += GameManager_Instance_GameRestart;
    }

    void OnDestroy( ) {
        if ( GameManager.Instance != null ) {
            GameManager.Instance.GameFinished -= GameManager_Instance_GameFinished;
            GameManager.Instance.GameStarted -= GameManager_Instance_GameStarted;
            GameManager.Instance.GameRestart -= GameManager_Instance_GameRestart;
        }
    }

    void GameManager_Instance_GameRestart( ) {
        Debug.LogError("GameManager_Instance_GameRestart");
        notInitialized = true;
        StartCoroutine(SetInit());
    }

    void GameManager_Instance_GameStarted( ) {
        Debug.LogError("GameManager_Instance_GameStarted");
        notInitialized = true;
        StartCoroutine(SetInit());
    }

    void GameManager_Instance_GameFinished( ) {
        Debug.LogError("GameManager_Instance_GameFinished");
        // Unlike start and restart, finishing starts no new SetInit, so Update keeps returning
        // early until a later start or restart event.
        notInitialized = true;
    }

    private IEnumerator SetInit( ) {
        yield return new WaitForSeconds(0.5f);
        SetInitialDistance();
        notInitialized = false;
    }

    void SetInitialDistance( ) {
        baseFPS = PMFPS.Instance.Fps;
    }

    void Update() {

        if(notInitialized) {
            return;
        }

        // The baseline moves by at most 1 per frame, so a single FPS spike or drop barely changes
        // the distance factor.
        baseFPS = Mathf.MoveTowards(baseFPS, PMFPS.Instance.Fps, 1);

        if(baseFPS < MinFPSThreshold) {

            // Example: baseFPS 24 with MinFPSThreshold 30 gives distFactor 0.8, so the target is
            // 80% of the current far plane, clamped to the distance range.
            distFactor = baseFPS / MinFPSThreshold;

        } else if(baseFPS > MaxFPSThreshold) {

            distFactor = baseFPS / MaxFPSThreshold;

        } else {

            // Inside the band nothing is changed, and the last distFactor is left unused.
            return;
        }

        // The target is recomputed from the current value every frame, so the scaling compounds
        // while FPS stays outside the band; SpeedFactor caps the movement per frame.
        camera.farClipPlane = Mathf.MoveTowards(camera.farClipPlane, Mathf.Clamp(camera.farClipPlane * distFactor, MinDistance, MaxDistance), SpeedFactor);

        if (biasChangeEnabled) {
            QualitySettings.lodBias = Mathf.MoveTowards(QualitySettings.lodBias, Mathf.Clamp(QualitySettings.lodBias * distFactor, MinLODBias, MaxLODBias), BiasStep);
        }
    }

   
}
