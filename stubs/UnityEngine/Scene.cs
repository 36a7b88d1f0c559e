// Stand-in for the Unity engine's player loop: the scene's objects, messages (Awake, OnEnable, Start,
// Update, OnGUI, OnDisable, OnDestroy), coroutines, Invoke, deferred Destroy and native plug-ins' messages
// (UnitySendMessage: delivered on the next frame). Driven by UnityHost.Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Scene
    {
        internal class PendingInvoke { public MonoBehaviour owner; public string method; public float at; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        private static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
        internal static readonly List<Action> nativeMessages = new List<Action>();

        internal static void Clear()
        {
            objects.Clear(); coroutines.Clear(); invokes.Clear(); toDestroy.Clear(); nativeMessages.Clear();
        }

        internal static IEnumerable<Behaviour> Behaviours(GameObject root)
        {
            return root.GetComponentsInChildren<Behaviour>(true);
        }

        internal static IEnumerable<Behaviour> Live()
        {
            return objects.ToList().SelectMany(g => g.components.ToList()).OfType<Behaviour>().Where(b => b.isActiveAndEnabled && b.awoken);
        }

        internal static IEnumerable<Object> Find(Type type)
        {
            return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)).Cast<Object>().ToList();
        }

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
                if (m != null) return m;
            }
            return null;
        }

        internal static void Call(Component c, string name, object arg = null)
        {
            MethodInfo m = arg != null ? FindMethod(c.GetType(), name, 1) : null;
            object[] args = new[] { arg };
            if (m == null)
            {
                m = FindMethod(c.GetType(), name, 0);
                args = null;
                if (m == null && arg == null)
                {
                    m = FindMethod(c.GetType(), name, 1);
                    args = new object[] { null };
                }
            }
            if (m == null) return;
            object result;
            try
            {
                result = m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return;
            }
            if (result is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine, name);
        }

        internal static void Wake(Component c)
        {
            c.awoken = true;
            Call(c, "Awake");
            if (c is Behaviour b && b.isActiveAndEnabled && !c.destroyed) Call(b, "OnEnable");
        }

        internal static void DestroyLater(Object obj, float at)
        {
            toDestroy.Add(new KeyValuePair<Object, float>(obj, at));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.Skip(1).ToList()) DestroyNow(c);
                go.destroyed = true;
                go.transform.SetParent(null, false);
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is Behaviour b && b.isActiveAndEnabled && b.awoken) Call(b, "OnDisable");
                if (c.awoken) Call(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                coroutines.RemoveAll(r => r.owner == c);
                invokes.RemoveAll(i => i.owner == c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        internal static void FlushDestroyed()
        {
            List<KeyValuePair<Object, float>> due = toDestroy.Where(d => d.Value <= Time.time).ToList();
            foreach (var d in due)
            {
                toDestroy.Remove(d);
                DestroyNow(d.Key);
            }
        }

        // Instantiate: clones a GameObject tree (or a component's tree) with its components' field values;
        // references into the cloned tree point at the clones, as in Unity.
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original is ScriptableObject so)
            {
                ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType());
                CopyFields(so, copy, new Dictionary<Object, Object>());
                return copy;
            }
            GameObject source = original is Component comp ? comp.gameObject : (GameObject)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
            }
            if (clone.activeInHierarchy)
            {
                foreach (Component c in clone.GetComponentsInChildren<Component>(false).ToList()) if (!c.awoken) Wake(c);
            }
            return original is Component ? map[original] : clone;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.SetActiveSilently(source.activeSelf);
            map[source] = go;
            Transform t = source.transform is RectTransform ? go.AddComponent<RectTransform>() : go.transform;
            t.CopyLocal(source.transform);
            map[source.transform] = t;
            foreach (Component c in source.components.Skip(1))
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, map).transform.SetParent(t, false);
            }
            return go;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic) continue;
                    object value = f.GetValue(from);
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) value = mapped;
                    f.SetValue(to, value);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        private static void Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                c.done = true;
                coroutines.Remove(c);
                return;
            }
            c.waitFor = c.routine.Current;
            c.yieldFrame = Time.frameCount;
            if (c.waitFor is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
            if (c.waitFor is IEnumerator nested) c.waitFor = StartCoroutine(c.owner, nested, null);
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            if (c.waitFor is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (c.waitFor is WaitForSeconds) return Time.time >= c.resumeAt;
            if (c.waitFor is Coroutine inner) return inner.done;
            if (c.yieldFrame >= Time.frameCount) return false;
            if (c.waitFor is CustomYieldInstruction custom) return !custom.keepWaiting;
            return true;
        }

        internal static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!coroutines.Contains(c)) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); continue; }
                if (Ready(c, endOfFrame)) Step(c);
            }
        }

        internal static void RunInvokes()
        {
            foreach (PendingInvoke i in invokes.Where(x => x.at <= Time.time).ToList())
            {
                invokes.Remove(i);
                if (i.owner) Call(i.owner, i.method);
            }
        }

        internal static void Frame()
        {
            List<Action> messages = nativeMessages.ToList();
            nativeMessages.Clear();
            foreach (Action message in messages) message();
            foreach (Behaviour b in Live().Where(b => !b.started).ToList())
            {
                if (!b.isActiveAndEnabled || b.started) continue;
                b.started = true;
                Call(b, "Start");
            }
            foreach (Behaviour b in Live().Where(b => b.started).ToList()) if (b.isActiveAndEnabled) Call(b, "Update");
            RunInvokes();
            RunCoroutines(false);
            GUI.BeginPass();
            foreach (Behaviour b in Live().ToList()) if (b.isActiveAndEnabled && b.started && b is MonoBehaviour) Call(b, "OnGUI");
            GUI.EndPass();
            RunCoroutines(true);
            FlushDestroyed();
        }
    }
}
