// The host driver: plays the Unity engine's part for tests and the example (not Unity API; nothing in
// src/ uses it). It resets the scene, runs frames, delivers mouse/touch input, IMGUI clicks and typed
// text, UI clicks, sets screen, platform and OS, and reads back opened URLs, logs and drawn controls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityHost
{
    public static class Host
    {
        /// <summary>A new run of the game on a new device: everything is cleared.</summary>
        public static void Reset()
        {
            Restart();
            SetScreen(1280, 720, ScreenOrientation.LandscapeLeft);
            SetPlatform(RuntimePlatform.Android);
            Application.isEditor = false;
            if (Application.persistentDataPath != null && Directory.Exists(Application.persistentDataPath)) Directory.Delete(Application.persistentDataPath, true);
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-host", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Application.persistentDataPath);
            PlayerPrefs.DeleteAll();
            UnityEngine.Resources.registered.Clear();
            SystemInfo.operatingSystem = "Android OS 9 / API-28";
            Device.Reset();
        }

        /// <summary>The game quits and starts again on the same device: the scene and time start anew;
        /// prefs, files, registered assets and the device keep their state.</summary>
        public static void Restart()
        {
            foreach (GameObject go in Scene.objects.ToList()) go.destroyed = true;
            Scene.Clear();
            Time.time = Time.realtimeSinceStartup = Time.deltaTime = 0;
            Time.frameCount = 0;
            Application.openedUrls.Clear();
            Application.quitRequested = false;
            UnityEngine.Debug.logs.Clear();
            UnityEngine.Random.InitState(0);
            QualitySettings.lodBias = 1f;
            Input.touches.Clear();
            Input.mouseHeld = Input.mouseDownThisFrame = false;
            GUI.pending.Clear();
            GUI.lastPass = new List<GUI.Control>();
            GUI.focused = string.Empty;
            GUI.skin = null;
        }

        public static void SetScreen(int width, int height, ScreenOrientation orientation)
        {
            Screen.width = width;
            Screen.height = height;
            Screen.orientation = orientation;
        }

        public static void SetPlatform(RuntimePlatform platform) { Application.platform = platform; }
        public static void SetEditor(bool isEditor) { Application.isEditor = isEditor; }
        public static void SetOperatingSystem(string os) { SystemInfo.operatingSystem = os; }
        public static void EchoLogs(bool echo) { UnityEngine.Debug.echo = echo; }
        public static void RegisterResource(string path, UnityEngine.Object asset) { UnityEngine.Resources.registered[path] = asset; }

        /// <summary>Makes a GameObject tree a prefab asset under a Resources path: out of the scene, instantiated active.</summary>
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            foreach (Transform t in prefab.GetComponentsInChildren<Transform>(true)) Scene.objects.Remove(t.gameObject);
            prefab.SetActiveSilently(true);
            RegisterResource(path, prefab);
        }

        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            Scene.Frame();
            Input.mouseDownThisFrame = false;
            for (int i = 0; i < Input.touches.Count; i++)
            {
                if (Input.touches[i].phase == TouchPhase.Began) Input.touches[i] = new Touch { phase = TouchPhase.Stationary, position = Input.touches[i].position };
            }
        }

        public static void Frames(int count, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count; i++) Frame(deltaTime);
        }

        public static void RunFor(float seconds, float deltaTime = 1f / 60f)
        {
            float end = Time.time + seconds - deltaTime / 2;
            while (Time.time < end) Frame(deltaTime);
        }

        public static bool RunUntil(Func<bool> condition, int maxFrames = 600, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < maxFrames && !condition(); i++) Frame(deltaTime);
            return condition();
        }

        /// <summary>Clicks the n-th IMGUI button with this text in the next OnGUI pass; true when it was drawn.</summary>
        public static bool Click(string text, int occurrence = 0)
        {
            GUI.pending.Add(new GUI.Pending { match = text, occurrence = occurrence, isClick = true });
            Frame();
            return GUI.unmatched.Count == 0;
        }

        /// <summary>Types into the n-th IMGUI text field that shows currentText; true when it was drawn.</summary>
        public static bool Type(string currentText, string newText, int occurrence = 0)
        {
            GUI.pending.Add(new GUI.Pending { match = currentText, value = newText, occurrence = occurrence });
            Frame();
            return GUI.unmatched.Count == 0;
        }

        public static IList<GUI.Control> Drawn { get { return GUI.lastPass; } }
        public static bool IsDrawn(string text) { return GUI.lastPass.Any(c => c.text == text); }

        public static void ClickUI(GameObject target)
        {
            foreach (IPointerClickHandler h in target.GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData(null));
        }

        public static void SetMouse(Vector2 position, bool pressed)
        {
            Input.mouseDownThisFrame = pressed && !Input.mouseHeld;
            Input.mouseHeld = pressed;
            Input.mousePosition = position;
        }

        public static void SetTouch(Vector2 position, TouchPhase phase)
        {
            Input.touches.Clear();
            if (phase != TouchPhase.Ended) Input.touches.Add(new Touch { phase = phase, position = position });
        }

        public static IList<string> OpenedUrls { get { return Application.openedUrls; } }
        public static bool QuitRequested { get { return Application.quitRequested; } }
        public static bool Logged(string part) { return UnityEngine.Debug.logs.Any(l => l.Contains(part)); }
    }
}
