// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin, Event). Nothing is drawn:
// each OnGUI pass records the controls (kind, text, rect where given); a click or typed text that the host
// queued is returned by the matching control in the next pass.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { MiddleLeft = 3, MiddleCenter = 4 }
    public enum EventType { Repaint = 7 }

    public class Event
    {
        public EventType type = EventType.Repaint;
        public static Event current { get; internal set; }
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public TextAnchor alignment;
        public int fontSize;
        public float fixedWidth;
        public bool wordWrap;

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
            alignment = other.alignment;
            fontSize = other.fontSize;
            fixedWidth = other.fixedWidth;
            wordWrap = other.wordWrap;
        }
    }

    public class GUISkin : Object
    {
        public GUIStyle box = new GUIStyle(), button = new GUIStyle(), label = new GUIStyle(), textField = new GUIStyle();
        public GUIStyle verticalScrollbar = new GUIStyle(), verticalScrollbarThumb = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
        internal readonly string kind;
        internal readonly float value;
        internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
    }

    public static class GUI
    {
        public class Control
        {
            public string kind, text, name;
            public Rect? rect;
            public override string ToString() { return kind + ": " + text; }
        }

        internal class Pending { public string match, value; public int occurrence; public bool isClick; }

        private static readonly GUISkin defaultSkin = new GUISkin();
        private static GUISkin currentSkin;
        internal static List<Control> drawing = new List<Control>(), lastPass = new List<Control>();
        internal static readonly List<Pending> pending = new List<Pending>();
        private static List<Pending> active = new List<Pending>();
        internal static List<Pending> unmatched = new List<Pending>();
        private static readonly Dictionary<string, int> seen = new Dictionary<string, int>();
        private static string nextControlName;
        internal static string focused = string.Empty;

        public static GUISkin skin { get { return currentSkin ?? defaultSkin; } set { currentSkin = value; } }
        public static int depth { get; set; }

        internal static void BeginPass()
        {
            drawing = new List<Control>();
            seen.Clear();
            active = new List<Pending>(pending);
            pending.Clear();
            Event.current = new Event();
        }

        internal static void EndPass()
        {
            lastPass = drawing;
            unmatched = active;
        }

        internal static Control Record(string kind, string text, Rect? rect)
        {
            Control c = new Control { kind = kind, text = text, rect = rect, name = nextControlName };
            nextControlName = null;
            drawing.Add(c);
            return c;
        }

        private static Pending Match(string kind, string text, bool isClick)
        {
            string key = kind + "\n" + text;
            seen.TryGetValue(key, out int n);
            seen[key] = n + 1;
            Pending p = active.Find(x => x.isClick == isClick && x.match == text && x.occurrence == n);
            if (p != null) active.Remove(p);
            return p;
        }

        internal static bool DoButton(string text, Rect? rect)
        {
            Record("Button", text, rect);
            return Match("Button", text, true) != null;
        }

        internal static string DoTextField(string text, Rect? rect)
        {
            Control c = Record("TextField", text, rect);
            Pending p = Match("TextField", text, false);
            if (p == null) return text;
            if (c.name != null) focused = c.name;
            return p.value;
        }

        public static bool Button(Rect position, string text) { return DoButton(text, position); }
        public static bool Button(Rect position, string text, GUIStyle style) { return DoButton(text, position); }
        public static void Box(Rect position, string text) { Record("Box", text, position); }
        public static void Label(Rect position, string text) { Record("Label", text, position); }
        public static void DrawTexture(Rect position, Texture image) { Record("Texture", image == null ? string.Empty : image.name, position); }
        public static string TextField(Rect position, string text, GUIStyle style) { return DoTextField(text, position); }
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void SetNextControlName(string name) { nextControlName = name; }
        public static string GetNameOfFocusedControl() { return focused; }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
        public static GUILayoutOption MaxHeight(float height) { return new GUILayoutOption("MaxHeight", height); }

        public static void BeginArea(Rect screenRect) { }
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void EndArea() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(string style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(string style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }

        public static void Label(string text, params GUILayoutOption[] options) { GUI.Record("Label", text, null); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Record("Label", text, null); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoButton(text, null); }
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoTextField(text, null); }
    }
}
